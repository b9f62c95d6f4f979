/*
 * Switches scenes through a fixed sequence: fade to black, load an "Empty" level and wait for it,
 * collect garbage, then load the target level and wait again. Each public Start or Return method
 * wraps its load coroutine in ExecStartCoroutine, so Transitioning stays true from the start until
 * the target level has loaded. Script sequences store their type and parameters in GameWork before
 * loading. Update sleeps the main thread each frame in large restaurant maps on one device model.
 */
using UnityEngine;
using System.Collections;
using ThemeCooking;
using System.Threading;

public class SceneManager : MonoBehaviour
{
	private const float DRAG_THRESHOLD = 12.0f;
	private const int FORCE_GC_SIZE = 100;

	public bool Transitioning { get; private set; }

	private IEnumerator ExecStartCoroutine(IEnumerator func)
	{
		// Reset only after the inner coroutine runs to its end.
		Transitioning = true;

		yield return StartCoroutine(func);

		Transitioning = false;
	}

	// レストランへ
	public void StartRestaurant()
	{
		StartCoroutine(ExecStartCoroutine(LoadRestaurant()));
	}
	private IEnumerator LoadRestaurant()
	{
		// A zero-duration fade, followed by a one-frame wait before the level load.
		Fade.FadeOut(Color.black, 0f, false);


		yield return 0;



		// Bossシーン準備中なら中断する
		ThemeCookingManager.Instance.CancelBoss();

		// 空のレベルをロード
		Application.LoadLevel("Empty");

		// ロード待ち
		while (Application.isLoadingLevel)
		{
			yield return 0;
		}

		// Runs while only the empty level is loaded, after the previous scene's objects have been
		// released by the level change.
		HeapInfo.GC();

		// レストランレベルをロード
		Application.LoadLevel("Restaurant");

		// ロード待ち
		while (Application.isLoadingLevel)
		{
			yield return 0;
		}

		// Only the Restaurant and ScriptSequence paths set the drag threshold.
		SetDragThreshold();
	}

	// スクリプトシーケンス開始
	public void StartScriptSequence(GameWork.ScriptParamForBoot param, System.Action onFinish = null)
	{
		// チューニング
		ConditionWork.Instance.ConditionCheck( 0x112, 0, 0, 0);	// 音ゲーしおり
		// Saved before the transition begins.
		ConditionWork.Instance.Save();

		GameWork.SetScriptType(GameWork.ScriptType.Boot);
		// The type and parameters are stored in GameWork before the load starts.
		GameWork.SetScriptParamForBoot(param);

		StartCoroutine(ExecStartCoroutine(LoadScriptSequence(onFinish)));
	}
	private IEnumerator LoadScriptSequence(System.Action onFinish = null)
	{
			// A half-second wait before the instant fade.
			yield return new WaitForSeconds(0.5f);
		
			Fade.FadeOut(Color.black, 0f, false);

		

		yield return 0;



		// 空のレベルをロード
		Application.LoadLevel("Empty");

		// ロード待ち
		while (Application.isLoadingLevel)
		{
			yield return 0;
		}

		HeapInfo.GC();

		// スクリプトシーケンスレベルをロード
		Application.LoadLevel("ScriptSequence");

		// ロード待ち
		while (Application.isLoadingLevel)
		{
			yield return 0;
		}

		// ドラッグ判定の閾値を設定する
		SetDragThreshold();

		// Called after the level has loaded and the drag threshold is set.
		if (onFinish != null)
			onFinish();
	}


	public void StartScriptSequenceToSkinship(GameWork.ScriptParamForSkinship param)
	{
		// チューニング
		ConditionWork.Instance.ConditionCheck( 0x112, 0, 0, 0);	// 音ゲーしおり
		ConditionWork.Instance.Save();

		GameWork.SetScriptType(GameWork.ScriptType.Skinship);
		GameWork.SetScriptParamForSkinship(param);
		
		StartCoroutine(ExecStartCoroutine(LoadScriptSequence()));
	}

	public void StartIdolTV()
	{
		// チューニング
		ConditionWork.Instance.Save();

		StartCoroutine(ExecStartCoroutine(LoadIdolTV()));
	}

	private IEnumerator LoadIdolTV()
	{
		Fade.FadeOut(Color.black, 0.5f, false);

		// Here the fade lasts 0.5 s, and the level load waits until it finishes.
		while( Fade.IsFading() )
		{
			yield return 0;
		}

		// 空のレベルをロード
		Application.LoadLevel("Empty");

		// ロード待ち
		while (Application.isLoadingLevel)
		{
			yield return 0;
		}

		HeapInfo.GC();

		// IdolTVレベルをロード
		Application.LoadLevel("IdolTV");

		// ロード待ち
		while (Application.isLoadingLevel)
		{
			yield return 0;
		}
	}

	public void ReturnBoot()
	{
		StartCoroutine(ExecStartCoroutine(LoadBoot()));
	}

	private IEnumerator LoadBoot()
	{
		Fade.FadeOut(Color.black, 0.5f, false);

		while( Fade.IsFading() )
		{
			yield return 0;
		}

		// 空のレベルをロード
		Application.LoadLevel("Empty");

		// ロード待ち
		while (Application.isLoadingLevel)
		{
			yield return 0;
		}

		HeapInfo.GC();

		// Bootレベルをロード
		Application.LoadLevel("Boot");

		// ロード待ち
		while (Application.isLoadingLevel)
		{
			yield return 0;
		}
	}

	private void OnLevelWasLoaded(int level)
	{
		DebugUtil.Log("Loaded Level(" + level + ") : " + Application.loadedLevelName);
	}
	
	private void SetDragThreshold()
	{
		// A missing UIManager object or component is skipped silently.
		GameObject uiManager = GameObject.Find("UIManager");

		if( uiManager != null)
		{
			UIManager manager = uiManager.GetComponent<UIManager>();

			if( manager != null)
			{
				manager.dragThreshold = DRAG_THRESHOLD;
			}
		}
	}

	private void Update()
	{
		if (DeviceInfo.GetModelName() == "SBM104SH" && Application.loadedLevelName == "Restaurant")
		{
			// Sleeps 12 ms per frame when the map has more than 100 grid cells; for example, an 11
			// by 10 grid gives 110.
			if( RestaurantManager.Instance != null && RestaurantManager.Instance.MapGridX * RestaurantManager.Instance.MapGridY > FORCE_GC_SIZE)
			{
				Thread.Sleep(12);
			}
		}
	}
}
