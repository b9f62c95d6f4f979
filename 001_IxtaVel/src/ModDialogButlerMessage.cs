/*
 * Shows a text message next to a butler face sprite inside a window and sizes the module to cover
 * both.
 */
using UnityEngine;

public class ModDialogButlerMessage : ModuleBase 
{
	public class Param
	{
		public string msg;
	}
	
	private SpriteText m_spText;
	private PackedSprite m_butler;
	private UIBaseWindow m_window;
	
	void Awake()
	{
		m_butler = transform.FindChild("ButlerFace").GetComponent<PackedSprite>();
		m_spText = GetComponentInChildren<SpriteText>();
		m_window = GetComponentInChildren<UIBaseWindow>();
	}
	
	public override void Init(object param)
	{
		Param p = param as Param;
		
		if (string.IsNullOrEmpty(p.msg)) {
			m_spText.Text = string.Empty;
		} else {
			m_spText.Text = p.msg;
		}
		
		// モジュール全体のサイズ調整
		Width = m_window.transform.localPosition.x + m_window.width * 0.5f - (m_butler.transform.localPosition.x - m_butler.width * 0.5f);
		// Width runs from the butler sprite's left edge to the window's right edge, and Height is
		// the taller of the two.
		Height = Mathf.Max(m_window.height, m_butler.height);
	}
}
