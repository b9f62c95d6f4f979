/*
 * Shows a quest result as a centred text box with a success or failure mark in its top-left
 * corner, and takes the text box's size as its own.
 */
using UnityEngine;

public class ModDialogQuestTextBox : ModuleBase 
{
	public class Param
	{
		public string title;
		public string tips;
		public bool success;
	}
	
	const float TEXT_BOX_WIDTH = 410f;
	const float TEXT_BOX_HEIGHT = 160f;
	const float TEXT_BOX_MARGIN = 5f;
	const float TEXT_BOX_CHAR_SIZE = 27f;
	const float TEXT_BOX_CHAR_SIZE_WITH_TIPS = 22f;
	const float MARK_INNNER = 5f;
	
	public override void Init(object param)
	{
		Param p = param as Param;
		
		// テキストボックスを生成
		ModTextBox.Param text_box_param = new ModTextBox.Param();
		text_box_param.align = ModTextBox.ALIGN.CENTER;
		text_box_param.width = TEXT_BOX_WIDTH;
		text_box_param.height = TEXT_BOX_HEIGHT;
		text_box_param.margin = TEXT_BOX_MARGIN;
		// If tips are given, they follow the title after a blank line and the character size drops
		// from 27 to 22 within the fixed 410 by 160 box.
		if(string.IsNullOrEmpty(p.tips)) {
			text_box_param.text = p.title;
			text_box_param.char_size = TEXT_BOX_CHAR_SIZE;
		} else {
			text_box_param.text = p.title + "\n\n" + p.tips;
			text_box_param.char_size = TEXT_BOX_CHAR_SIZE_WITH_TIPS;
		}
		
		ModuleBase mod = ModuleFactory.Create(Module.TYPE.DLG_TEXT_BOX, text_box_param, gameObject, m_handler);

		// 結果マークをセットする
		PackedSprite result_mark = transform.FindChild("ResultMark").GetComponent<PackedSprite>();
		// The mark is inset 5 from the box's top-left corner. For a 410 by 160 box and a 40 by 40
		// mark it sits at x = -180, y = 55.
		result_mark.transform.localPosition = new Vector3(-mod.Width * 0.5f + result_mark.width * 0.5f + MARK_INNNER, mod.Height * 0.5f - result_mark.height * 0.5f - MARK_INNNER, -0.01f);
		if(p.success) {
			result_mark.PlayAnim("QuestSuccess");
		} else {
			result_mark.PlayAnim("QuestFailure");
		}
		
		// サイズ調整
		Width = mod.Width;
		Height = mod.Height;
	}
}
