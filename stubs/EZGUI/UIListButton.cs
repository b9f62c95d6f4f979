// Stand-in for EZ GUI's UIListButton: a button that is an item of a UIScrollList.
public class UIListButton : UIButton, IUIListObject
{
}
