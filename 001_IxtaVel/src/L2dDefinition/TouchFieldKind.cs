namespace L2dDefinition
{
	/// <summary>
	/// タッチ領域の種類。値はConstants.TOUCH_FIELD_LABELSの添字。
	/// </summary>
	public enum TouchFieldKind
	{
		Head = 0,	// 頭
		Eye,		// 目
		Mouth,		// 口
		Body,		// 胴体
		LeftArm,	// 左腕
		RightArm,	// 右腕
	}
}
