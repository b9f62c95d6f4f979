/// <summary>
/// マルチボタンの一つ分の設定：表示する文章と、押されたときに送るイベント。
/// </summary>
public struct MultiButtonParam
{
	public string text;
	public UI_EVENT ui_event;
}
