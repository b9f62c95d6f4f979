/*
 * Builds a vertical card of title/text rows under a category header, sizing the "Base" window to
 * fit and stacking instantiated row and separator prefabs from the top down. Setup first computes
 * the whole card height, then walks a running Y position downward: it places the category header,
 * centres each row in its own slot, and adds a separator between consecutive rows. Rows and
 * separators switch to their edit prefabs around rows that carry an edit action. Taps on a
 * separator's Button child call that row's action. Base and CategoryBase are found in Start or
 * lazily in Setup, so Setup also works before Start has run.
 */
using UnityEngine;

public class ProfileItem : MonoBehaviour {

	[SerializeField] private Object m_prefabLine = null;
	[SerializeField] private Object m_prefabLineEdit = null;
	[SerializeField] private Object m_prefabText = null;
	[SerializeField] private Object m_prefabTextEdit = null;

	private UIBaseWindow m_base = null;
	private UIBaseWindow m_categoryBase = null;
	private readonly float text_height = 45.0f;
	private readonly float title_space = 10.0f;
	private readonly float category_space = 4.0f;
	private readonly float line_height = 10.0f;

	public class Param {
		public string title;
		public string text;
		public System.Action edit;
	}

	public void Setup(string category_name, Param[] param) {
		int size = param.Length;
		if(size == 0) {
			return;
		}
		if(m_base == null) {
			m_base = transform.FindChild("Base").GetComponent<UIBaseWindow>();
		}
		if(m_categoryBase == null) {
			m_categoryBase = transform.FindChild("CategoryBase").GetComponent<UIBaseWindow>();
		}
		// Header plus spacing above and below it, every row, and one separator gap between each
		// pair of rows. For example, 3 rows with a 40-high header give 40 + 8 + 135 + 20 = 203.
		float height = m_categoryBase.height + category_space * 2.0f + text_height * size + line_height * (size - 1);
		m_base.SetSize(m_base.width, height);

		// Centres the header half its height below the base's top edge, then drops it by the
		// spacing. For example, base 203 and header 40 give 0.5 * 163 - 4 = 77.5.
		float posY = 0.5f * (m_base.height - m_categoryBase.height) - category_space;
		m_categoryBase.transform.localPosition = new Vector3(0, posY, -0.01f);
		SpriteText category = m_categoryBase.transform.FindChild("Category").GetComponent<SpriteText>();
		if(string.IsNullOrEmpty(category_name)) {
			category.Text = string.Empty;
		}
		else {
			category.Text = category_name;
		}

		// Moves posY from the header centre down to its bottom edge plus one spacing, which is the
		// top of the first row.
		posY -= m_categoryBase.height * 0.5f + category_space;
		bool edit = false;
		for(int i = 0; i < param.Length; ++i) {
			Param p = param[i];
			Object prefab = m_prefabText;
			// edit still holds the previous row's flag here, so a row uses the edit prefab if it
			// or the row above has an action.
			if(p.edit != null || edit) {
				prefab = m_prefabTextEdit;
			}
			edit = p.edit != null;
			posY -= text_height * 0.5f;
			GameObject textObj = Instantiate(prefab) as GameObject;
			AttachObject(textObj, new Vector3(0, posY, -0.01f), this.gameObject);
			SpriteText title = textObj.transform.FindChild("Title").GetComponent<SpriteText>();
			if(string.IsNullOrEmpty(p.title)) {
				title.Text = string.Empty;
			}
			else {
				title.Text = p.title;
			}
			SpriteText text = textObj.transform.FindChild("Text").GetComponent<SpriteText>();
			if(string.IsNullOrEmpty(p.text)) {
				text.Text = string.Empty;
			}
			else {
				text.Text = p.text;
			}
			Vector3 textPos = text.transform.localPosition;
			// The room for the text is the gap between the title's right end plus title_space and
			// the text's origin. Wider text is shrunk uniformly to fit, and narrower text keeps
			// scale 1.
			float size_x = textPos.x - title.transform.localPosition.x - title.TotalWidth - title_space;
			if(text.TotalWidth > size_x) {
				float scaling = size_x / text.TotalWidth;
				text.transform.localScale = new Vector3(scaling, scaling, 1.0f);
			}

			// Separators go only between rows, so n rows get n - 1 lines, which matches the height
			// formula.
			if(i != param.Length - 1) {
				Object prefabLine = m_prefabLine;
				if(p.edit != null) {
					prefabLine = m_prefabLineEdit;
				}
				posY -= (text_height + line_height) * 0.5f;
				GameObject lineObj = Instantiate(prefabLine) as GameObject;
				AttachObject(lineObj, new Vector3(0, posY, -0.01f), this.gameObject);
				Transform button = lineObj.transform.FindChild("Button");
				if(button != null) {
					UIButton uiButton = button.GetComponent<UIButton>();
					// p is declared inside the loop body, so each closure captures its own row and
					// a tap calls that row's edit action.
					uiButton.SetInputDelegate((ref POINTER_INFO ptr) => {
						if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
							p.edit();
						}
					});
				}
				posY -= line_height * 0.5f;
			}
		}
	}

	// Use this for initialization
	void Start () {
		m_base = transform.FindChild("Base").GetComponent<UIBaseWindow>();
		m_categoryBase = transform.FindChild("CategoryBase").GetComponent<UIBaseWindow>();
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Rotation and scale are reset after parenting, so the instance sits at local_pos with
	/// identity rotation and unit scale, whatever the prefab or parent carried.
	/// </summary>
	private void AttachObject(GameObject obj, Vector3 local_pos, GameObject to) {
		obj.transform.parent = to.transform;
		obj.transform.localPosition = local_pos;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
	}

	private void TestEdit() {
		DebugUtil.Log("TestEdit");
	}
}
