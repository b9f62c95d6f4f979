// Stand-in for EZ GUI's SpriteText: a text label. It keeps its text, size, anchor, alignment and
// colour, and measures lines from the character size; nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	public enum Alignment_Type
	{
		Left,
		Center,
		Right
	}

	static readonly Regex s_colorTag = new Regex(@"\[#[0-9A-Fa-f]{6,8}\]");

	public string text = "";
	public float characterSize = 1f;
	public float characterSpacing = 1f;
	public float lineSpacing = 1.1f;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Alignment_Type alignment = Alignment_Type.Left;
	public Color color = Color.white;
	public float maxWidth;
	public bool multiline = true;
	public bool parseColorTags = true;

	bool m_hidden;

	/// <summary>Like EZ GUI's text, a label has a mesh filter and a mesh renderer.</summary>
	protected virtual void Awake()
	{
		if (GetComponent<MeshFilter>() == null) {
			gameObject.AddComponent<MeshFilter>();
		}
		if (GetComponent<Renderer>() == null) {
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	/// <summary>The text as shown: colour tags taken out when they are parsed.</summary>
	public string DisplayString
	{
		get { return parseColorTags ? s_colorTag.Replace(text ?? "", "") : (text ?? ""); }
	}

	/// <summary>Distance from one line's baseline to the next.</summary>
	public float LineSpan
	{
		get { return characterSize * lineSpacing; }
	}

	/// <summary>Width of the widest shown line; a character is taken as half the character size wide.</summary>
	public float TotalWidth
	{
		get
		{
			float widest = 0f;
			foreach (string line in DisplayString.Split('\n')) {
				widest = Mathf.Max(widest, LineWidth(line));
			}
			return (maxWidth > 0f && multiline) ? Mathf.Min(widest, maxWidth) : widest;
		}
	}

	float LineWidth(string line)
	{
		return line.Length * characterSize * 0.5f * characterSpacing;
	}

	public int GetDisplayLineCount()
	{
		int count = 0;
		foreach (string line in DisplayString.Split('\n')) {
			float w = LineWidth(line);
			if (multiline && maxWidth > 0f && w > maxWidth) {
				count += Mathf.CeilToInt(w / maxWidth);
			} else {
				++count;
			}
		}
		return count;
	}

	public void SetAlignment(Alignment_Type a)
	{
		alignment = a;
	}

	public void SetAnchor(Anchor_Pos a)
	{
		anchor = a;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetLineSpacing(float spacing)
	{
		lineSpacing = spacing;
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void Hide(bool tf)
	{
		m_hidden = tf;
		if (renderer != null) {
			renderer.enabled = !tf;
		}
	}

	public bool IsHidden()
	{
		return m_hidden;
	}
}
