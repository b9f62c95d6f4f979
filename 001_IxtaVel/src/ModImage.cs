///////////////////////////////////////////////////////////////////
// 画像装飾物
///////////////////////////////////////////////////////////////////

using UnityEngine;


/// <summary>
/// モウロクの装飾物
/// 画像
/// </summary>
public class ModImage : ModuleBase {

    /// <summary>
    /// This is the first PackedSprite found among the children.
    /// </summary>
    PackedSprite    m_sprite;

    /// <summary>
	/// 初期化
	/// <summary>
    void Awake() {
        m_sprite            = gameObject.GetComponentInChildren<PackedSprite>();
    }

    /// <summary>
    /// The parameter is ignored, and the module size equals the sprite's size.
    /// </summary>
    public override void Init(object param) {
        this.Width  = m_sprite.width;
        this.Height = m_sprite.height;
    }
}
