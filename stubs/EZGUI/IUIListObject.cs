// Stand-in for EZ GUI's IUIListObject: an item held by a UIScrollList.
public interface IUIListObject : IUIObject
{
	void Hide(bool tf);
}
