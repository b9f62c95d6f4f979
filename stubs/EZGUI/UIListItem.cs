// Stand-in for EZ GUI's UIListItem: a list button made in code for a UIScrollList.
using UnityEngine;

public class UIListItem : UIListButton
{
	public static UIListItem Create(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		return go.AddComponent<UIListItem>();
	}
}
