// Stand-in for EZ GUI's SimpleSprite: a sprite showing one rectangle of its texture.
using UnityEngine;

public class SimpleSprite : SpriteRoot
{
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;

	public void Setup(float w, float h, Vector2 lowerleftPixel, Vector2 pixeldimensions)
	{
		SetSize(w, h);
		lowerLeftPixel = lowerleftPixel;
		pixelDimensions = pixeldimensions;
	}
}
