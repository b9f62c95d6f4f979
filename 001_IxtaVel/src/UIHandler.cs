/// <summary>
/// Callback a view or dialog uses to report a UI_EVENT to its owner; arg is the argument the owner
/// gave with the handler.
/// </summary>
public delegate void UIHandler( object sender, UI_EVENT ui_event, object arg );
