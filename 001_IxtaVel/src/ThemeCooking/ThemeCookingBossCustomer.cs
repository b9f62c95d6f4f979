using Restaurant;

namespace ThemeCooking
{
	/// <summary>
	/// テーマ料理のボス: a customer made from the theme cooking settings' boss data; its entry is
	/// told to the server, and its rating when it has eaten (a full rating defeats it).
	/// </summary>
	public class ThemeCookingBossCustomer : Customer
	{
		private Stage.StageBossData m_bossData;

		/// <summary>Set once the server has heard the boss entered.</summary>
		public bool IsEndNotifyEnter { get; set; }

		protected override void Initialize(CustomerInfo customerInfo)
		{
			m_bossData = ThemeCookingManager.Instance.GetBossData(customerInfo.bossId) ?? new Stage.StageBossData();
			base.Initialize(customerInfo);

			ThemeCookingManager.Instance.ShowBossEnterEffect();
			StartCoroutine(ThemeCookingManager.Instance.NotifyThemeCookingBossEnter(this));
		}

		protected override float DeliciousnessAttenuationCoeff
		{
			get { return (float)m_bossData.boredom_rate / 10000f; }
		}

		protected override int InitialRemainingCombos
		{
			get { return (int)m_bossData.eat_count; }
		}

		protected override CustomerBehaviour.CustomerState OnEatingSequenceFinished()
		{
			ThemeCookingManager.Instance.SetBossResult(CustomerInfo, FoodRating);
			return base.OnEatingSequenceFinished();
		}
	}
}
