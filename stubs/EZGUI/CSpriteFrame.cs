// Stand-in for EZ GUI's CSpriteFrame: one frame of a packed sprite (its UV rectangle).
using UnityEngine;

public class CSpriteFrame
{
	public Rect uvs = new Rect(0f, 0f, 1f, 1f);
}
