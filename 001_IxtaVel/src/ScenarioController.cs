/// <summary>
/// Holds what the scenario hands back to the game: the skinship result and the skip switch.
/// </summary>
public class ScenarioController
{
	/// <summary>
	/// lastMode is the deepest skinship stage reached: 0 opening only, 1 normal, 2 reach, 3 heaven.
	/// </summary>
	public class SkinshipResultParam
	{
		public int lastMode;
	}

	private SkinshipResultParam m_ssResult;

	public SkinshipResultParam SSResult
	{
		get { return m_ssResult; }
		set { m_ssResult = value; }
	}

	public void SetSkip(bool skip)
	{
		ScenarioCore core = ScenarioCore.GetInstance();
		if (core == null) {
			return;
		}
		core.Skipping = skip;
	}
}
