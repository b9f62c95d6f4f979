// Stand-in for the scroll bar of the game's own copy of EZ GUI (UIScrollList.slider is one). It
// is the game's own class, but UIScrollList names it, so it stands here; it keeps size and
// colour, nothing is drawn.
public class UIScrollBar : SpriteRoot
{
	public float Value;
}
