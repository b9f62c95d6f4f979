namespace L2dDefinition
{
	/// <summary>
	/// モデルの表示距離。値はL2dModelConf.posInfoの添字(far, middle, near, nearest)。
	/// </summary>
	public enum DistanceLv
	{
		Far = 0,
		Middle,
		Near,
		Nearest,

		Num
	}
}
