/*
 * Shows wrapped text within a given width and alignment, with DEFAULT treated as center, and
 * measures its height from the number of displayed lines.
 */
using UnityEngine;


/// <summary>
/// テキスト
/// </summary>
public class ModText : ModuleBase {
	public enum ALIGN {
		DEFAULT,
		LEFT,
		CENTER,
		RIGHT
	}

	public class Param {
		public string	text;
		public float	width;
		public ALIGN	align;
		public float	margin_h;
	}

	SpriteText	m_spText;

	void Awake() {
		m_spText = GetComponentInChildren<SpriteText>();
	}

	public override void Init(System.Object param) {
		Param param_ = param as Param;
		m_spText.maxWidth = param_.width;
		switch (param_.align) {
		case ALIGN.LEFT:
			m_spText.SetAlignment(SpriteText.Alignment_Type.Left);
			break;
		case ALIGN.DEFAULT:
		case ALIGN.CENTER:
			m_spText.SetAlignment(SpriteText.Alignment_Type.Center);
			break;
		case ALIGN.RIGHT:
			m_spText.SetAlignment(SpriteText.Alignment_Type.Right);
			break;
		default:
			break;
		}
		m_spText.Text = param_.text;
		int line_count = m_spText.GetDisplayLineCount();
		float lines_span = m_spText.LineSpan - m_spText.characterSize;
		// Line spacing beyond the character size is added only between lines. Three lines with a
		// size of 24 and a span of 30 give 72 + 2*6 = 84, and a margin of 8 makes Height 100.
		float height = m_spText.characterSize * line_count + lines_span * (line_count - 1);

		Width  = param_.width;
		Height = height + param_.margin_h * 2f;
	}
}
