/*
 * Collects messages in a StringBuilder, each one prefixed and ending with a newline, echoes them
 * to DebugUtil.Log, and hands the whole text back on request.
 */
using System.Text;

/// <summary>
/// 課金処理の記録. 行ごとに前置きを付けて貯め, エラー報告で送る.
/// </summary>
public class Logger
{
	private string m_prefix;
	private StringBuilder m_log = new StringBuilder();

	public Logger() : this(string.Empty)
	{
	}

	public Logger(string prefix)
	{
		// A null prefix becomes an empty string, so Append adds nothing for it.
		m_prefix = prefix ?? string.Empty;
	}

	public void AddLog(string message)
	{
		m_log.Append(m_prefix).Append(message).Append('\n');
		DebugUtil.Log(m_prefix + message);
	}

	public void ClearLog()
	{
		// Setting Length to 0 empties the builder but keeps it for reuse.
		m_log.Length = 0;
	}

	public string GetLog()
	{
		return m_log.ToString();
	}
}
