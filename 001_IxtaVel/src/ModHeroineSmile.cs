///////////////////////////////////////////////////////////////////////////////
///　モウロク装飾物
///　看板娘表示
///////////////////////////////////////////////////////////////////////////////

using UnityEngine;

/// <summary>
/// モウロク装飾物：看板娘
/// </summary>
public class ModHeroineSmile : ModImage {
	/// <summary>
	/// The image size is taken from ModImage.Init, and then 20 units are trimmed from the reported
	/// height.
	/// </summary>
	public override void Init(object param) {
		base.Init(param);
		this.Height -= 20;
	}
}
