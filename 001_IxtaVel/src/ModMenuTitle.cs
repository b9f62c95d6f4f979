/*
 * Shows a menu category's label animation on a sprite and takes the module's size from that
 * sprite.
 */
using UnityEngine;


/// <summary>
/// モジュール：メニュー タイトル表示
/// </summary>
public class ModMenuTitle : ModuleBase {
	public class Param {
		public Menu.CATEGORY category;
	}

	private PackedSprite		m_title;

	//=========================================================================
	//	シーケンス
	//=========================================================================
	void Awake() {
		m_title = GetComponentInChildren<PackedSprite>();
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public override void Init(System.Object param) {
		Param parameter = param as Param;
		SetTitle(parameter.category);
	}

	/// <summary>
	/// タイトル設定
	/// </summary>
	public void SetTitle(Menu.CATEGORY category) {
		string anim = MenuParams.MenuCategoryLabel(category);
		// An empty label leaves the sprite's current animation in place, but Width and Height are
		// still read from the sprite.
		if (!string.IsNullOrEmpty(anim)) {
			m_title.PlayAnim(anim);
		}

		Width = m_title.width;
		Height = m_title.height;
	}
}
