// Stand-in for EZ GUI's PackedSprite: an animated sprite cut from a packed atlas.
public class PackedSprite : AutoSpriteBase
{
	public CSpriteFrame staticFrameInfo = new CSpriteFrame();
}
