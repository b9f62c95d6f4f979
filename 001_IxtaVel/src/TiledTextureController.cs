using UnityEngine;

/// <summary>
/// 1 枚のテクスチャに並べた絵 (表情など) を, 絵ごとに用意したマテリアルで切り替える.
/// </summary>
public class TiledTextureController : MonoBehaviour
{
	private Material[] m_materials;

	public void SetMaterials(Material[] materials)
	{
		m_materials = materials;
		SetTextureOffset(0);
	}

	/// <summary>
	/// index 番目の絵にする. 範囲外なら何もしない
	/// </summary>
	public void SetTextureOffset(int index)
	{
		if (m_materials == null || index < 0 || index >= m_materials.Length || renderer == null) {
			return;
		}
		renderer.sharedMaterial = m_materials[index];
	}
}
