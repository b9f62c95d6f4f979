/*
 * Scenario worker that passes fade requests on to the global Fade. It is shared through
 * ScenarioCore under one key and keeps no state of its own, so everything it reports comes from
 * Fade.
 */
using UnityEngine;

/// <summary>
/// シナリオ用のフェード。ScenarioCoreに登録され、画面のフェード（Fade）を白か黒で行う。
/// </summary>
public class FadeController : IScenarioWorker
{
	public static string SCENARIO_WORKER_KEY = "FadeController";

	public enum Type
	{
		Black,
		White,
	}

	private static IScenarioWorker GetInstance()
	{
		return new FadeController();
	}

	public static FadeController GetRegisteredInstance()
	{
		// RegisterWorker receives GetInstance as a factory for this key, and the result is cast
		// back to FadeController.
		return ScenarioCore.GetInstance().RegisterWorker(SCENARIO_WORKER_KEY, GetInstance) as FadeController;
	}

	/// <summary>
	/// 指定の色へsec秒かけてフェードアウト
	/// </summary>
	public void FadeOut(float sec, Type type)
	{
		// Only White picks white. Every other Type value fades to black.
		Fade.FadeOut(type == Type.White ? Color.white : Color.black, sec);
	}

	/// <summary>
	/// sec秒かけてフェードイン（色は直前のフェードアウトのもの）
	/// </summary>
	public void FadeIn(float sec, Type type)
	{
		Fade.FadeIn(sec);
	}

	public bool IsFading()
	{
		return Fade.IsFading();
	}

	public void InitAsScenarioWorker(ScenarioCore core)
	{
	}

	public void TermAsScenarioWorker()
	{
	}

	/// <summary>
	/// Matches IsFading, so it reports blocking for exactly as long as the screen fade runs.
	/// </summary>
	public bool IsBlockInterpret()
	{
		return Fade.IsFading();
	}

	public object GetRetValue()
	{
		return null;
	}
}
