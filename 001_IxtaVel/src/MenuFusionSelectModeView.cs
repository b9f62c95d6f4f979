/// <summary>
/// Declares a view type with no members of its own.
/// </summary>
public class MenuFusionSelectModeView : ViewBase {
}
