/*
 * Sizes and tints the child window from a Param and reports the window's resulting size as the
 * module's own.
 */
using UnityEngine;

public class ModDialogBase : ModuleBase 
{
	public static readonly Color BaseColor = new Color32(247, 247, 215, 255);
	public static readonly Color InfoColor = new Color32(255, 207, 165, 255);

	public class Param
	{
		public float width;
		public float height;
		public Color color = BaseColor;
	}
	
	public override void Init(object param)
	{
		Param p = param as Param;
		
		// スプライトサイズ調整
		UIBaseWindow window = GetComponentInChildren<UIBaseWindow>();
		// Module size is read back from the window after SetSize and SetColor, not copied from the
		// Param.
		window.SetSize(p.width, p.height);
		window.SetColor(p.color);
		
		// モジュール全体のサイズ調整
		Width = window.width;
		Height = window.height;
	}

}
