/*
 * Keeps at most one smoke object per cooking furniture piece, keyed by that furniture. CreateSmoke
 * spawns the smoke under this object at the furniture's floor position, and Stop destroys it. A
 * furniture piece can get smoke again only after Stop has removed its entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 調理中の調理台から出す煙. Map/CookerEffect に付いていて, 調理台ごとに 1 つ出す.
/// </summary>
public class CookerEffect : MonoBehaviour
{
	[SerializeField]
	private GameObject m_prefabSmoke;

	private Dictionary<MapSystem.Furniture, GameObject> m_smokes = new Dictionary<MapSystem.Furniture, GameObject>();

	public void CreateSmoke(MapSystem.Furniture furniture)
	{
		// A null or already-smoking furniture piece is ignored, so repeated calls never stack
		// smoke.
		if (furniture == null || m_smokes.ContainsKey(furniture)) {
			return;
		}
		// Without a prefab, an empty GameObject still stands in, so the dictionary entry and Stop
		// work the same way.
		GameObject smoke = (m_prefabSmoke != null) ? Instantiate(m_prefabSmoke) as GameObject : new GameObject("CookerSmoke");
		GameObjectUtil.Attatch(smoke, gameObject);
		// The position is local, because the smoke was just attached under this object.
		smoke.transform.localPosition = Restaurant.FloorLayout.ToWorldPos(furniture.X, furniture.Y);
		m_smokes[furniture] = smoke;
	}

	public void Stop(MapSystem.Furniture furniture)
	{
		GameObject smoke;
		// Unknown or null furniture is a no-op.
		if (furniture != null && m_smokes.TryGetValue(furniture, out smoke)) {
			m_smokes.Remove(furniture);
			Destroy(smoke);
		}
	}
}
