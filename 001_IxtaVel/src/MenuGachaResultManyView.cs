/*
 * Shows the result of a multi-item gacha draw as a scrolling grid of reward icons, three per row.
 * Show records the inputs, picks the title animation from the first reward's type and starts
 * loading the appearance effect. When that coroutine ends, whether or not it succeeded, FadeIn
 * builds the list, may load and play a second looped effect, and fades the menu layer in.
 * ScrollMenuHelper creates rows lazily through three callbacks: one builds a row's icons, one
 * starts their texture loads and one frees them. Effect load handles are collected in one list so
 * Hide can unload them when the view closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuGachaResultManyView : ViewBase
{
	private const float FADE_IN_DELAY = 0.5f;
	private const float FADE_IN_TIME = 0.5f;
	/// <summary>
	/// Seconds FadeIn waits, once the list is ready, before playing effects and bringing the panel
	/// in.
	/// </summary>
	private const float ANIM_DELAY = 0.5f;
	/// <summary>
	/// Rewards per list row; also the length of each RowWork array and the stride used when adding
	/// rows.
	/// </summary>
	private const int ICONS_IN_ROW = 3;
	private const int ICON_FRAME_W = 128;
	private const int ICON_SPACE = 16;
	/// <summary>
	/// X of the first icon in a row; with the 128-wide frame and 16 gap the step is 144, so the
	/// three icons land at -144, 0 and 144.
	/// </summary>
	private const float ICON_BASE_X = -144f;
	private const float ICON_SIZE = 96f;
	private const float LIST_WIDTH = 512f;
	private const float LIST_HEIGHT = 560f;
	private const float LIST_SPACE = -13f;

	// リソース関連
	private UIScrollList	m_scrollList;
	// リソース関連
	private List<int>	m_eft_load_handles;

	/// <summary>
	/// Appearance effect instance; while its animation plays, icon taps and return taps are
	/// ignored.
	/// </summary>
	private GameObject m_eftAppear;

	private int m_eft_heroine_id;
	private GameObject m_eft_heroine;

	/// <summary>
	/// Created once in SetupRecipeList and disposed in Hide; Update forwards each frame to it so
	/// delayed row creation can proceed.
	/// </summary>
	private ScrollMenuHelper m_helper;

	/// <summary>
	/// All rewards of the draw; the row starting at index i shows entries i to i+2.
	/// </summary>
	private Gacha.Reward[] m_reward_ids;

	// 行データ
	private class RowWork
	{
		/// <summary>
		/// Slots past the end of the reward array stay null; AllocItem and ReleaseItem skip those
		/// indices.
		/// </summary>
		public TextureLoader[] loaders = new TextureLoader[ICONS_IN_ROW];
		public TextureAttacher[] attachers = new TextureAttacher[ICONS_IN_ROW];
	}

	private SoundEffectPlayer m_player = null;
	private UIController m_uiController;

	/// <summary>
	/// Reward of the most recently tapped icon, set just before TAP_GACHA_RECIPE_ICON is raised so
	/// listeners can read it.
	/// </summary>
	public Gacha.Reward LastSelectedRecipeID { get; private set; }

	// ******************************************************
	// パブリック メソッド
	// ******************************************************

	/* MonoBehaviour's methods */


	private void Update()
	{
		if (m_helper != null) m_helper.Update();
	}


	/// <summary>
	/// reward_ids must hold at least one entry, since its first element picks the title; a type
	/// other than recipe or furniture leaves the title animation unchanged.
	/// </summary>
	public void Show(SoundEffectPlayer player, UIController ui_controller, Gacha.Reward[] reward_ids, int eft_id, bool next, int eft_heroine_id)
	{
		m_player = player;
		m_uiController = ui_controller;
		m_reward_ids = reward_ids;

		m_eft_heroine_id = eft_heroine_id;

		m_eft_load_handles = new List<int>();

		var title = transform.FindChild("Root/Title").GetComponent<PackedSprite>();
		switch(reward_ids[0].type)
		{
		case IxtaVel.GACHA_PACK_REWARD_TYPE.RECIPE:
			title.PlayAnim("recipe");
			break;
		case IxtaVel.GACHA_PACK_REWARD_TYPE.FURNITURE:
			title.PlayAnim("goods");
			break;
		}

		//レアリティに応じてエフェクトを出す
		GameObject anchor = transform.FindChild("Root/AnchorEftSmoke").gameObject;
		// FadeIn is only started from the completion callback, so the list is built after the
		// smoke effect attempt has finished.
		StartCoroutine(LoadAndShowEffectFunc(eft_id, anchor, () => { StartCoroutine(FadeIn(next));}));
	}


	/// <summary>
	/// Loads the effect named by eft_id and attaches it under the anchor; the finally block calls
	/// complete on success and on both early exits, so a missing or unloadable effect still lets
	/// the view go on.
	/// </summary>
	private IEnumerator LoadAndShowEffectFunc(int eft_id, GameObject anchor, System.Action complete)
	{
		try
		{
			uint eft_crc = GameWork.GetEffectNameCrc(eft_id);
			// A CRC of zero means no effect name is known for this id.
			if (eft_crc == 0)
			{
				UnityEngine.Debug.LogError("MenuGachaResultManyView.LoadAndShowEffectFunc: not found effect: " + eft_id);
				yield break;
			}

			int loadHandle = ResourceMgr.Load(eft_crc, false);
			while (!ResourceMgr.IsDone(loadHandle)) yield return null;

			Object prefab = ResourceMgr.GetObject(loadHandle);
			if (prefab == null)
			{
				UnityEngine.Debug.LogError("MenuGachaResultManyView.LoadAndShowEffectFunc: not loaded effect: " + eft_crc.ToString("x8"));
				yield break;
			}

			// The handle is recorded only once the prefab exists; on failure it is not added, so
			// Hide does not unload it.
			m_eft_load_handles.Add(loadHandle);

			m_eftAppear = Instantiate(prefab) as GameObject;

			GameObjectUtil.Attatch(m_eftAppear, anchor, true);
		}
		finally
		{
			//complete()相当の処理
			if (complete != null)
			{
				complete();
			}
		}
	}

	/// <summary>
	/// Loads a per-reward rarity effect and loops it on the icon; unlike the appearance effect
	/// nothing waits for it, and failures only log.
	/// </summary>
	private IEnumerator LoadAndShowRareEffectFunc(int eft_id, GameObject anchor)
	{
		uint eft_crc = GameWork.GetEffectNameCrc(eft_id);
		if (eft_crc == 0)
		{
			DebugUtil.LogError("MenuGachaResultManyView.LoadAndShowRareEffectFunc: not found effect: " + eft_id);
			yield break;
		}

		int loadHandle = ResourceMgr.Load(eft_crc, false);
		while (!ResourceMgr.IsDone(loadHandle))
		{
			yield return null;
		}

		Object eft_prefab = ResourceMgr.GetObject(loadHandle);
		if (eft_prefab == null)
		{
			DebugUtil.LogError("MenuGachaResultManyView.LoadAndShowRareEffectFunc: not loaded effect: " + eft_crc.ToString("x8"));
			yield break;
		}

		m_eft_load_handles.Add(loadHandle);

		GameObject eft_rare = Instantiate(eft_prefab) as GameObject;
		var renderers = eft_rare.GetComponentsInChildren<Renderer>();

		GameObjectUtil.Attatch(eft_rare, anchor, true);

		// Placed at -0.1 on the local z axis, turned 180 degrees about Y and scaled by 500
		// relative to the icon.
		eft_rare.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		eft_rare.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		eft_rare.transform.localScale = new Vector3(500f, 500f, 500f);

		eft_rare.animation.wrapMode = WrapMode.Loop;
		eft_rare.animation.Play();
	}
	
	// 料理リストをセットする
	private void SetupRecipeList(bool next)
	{
		// スクロールリスト生成
		ModScrollList.Param param = new ModScrollList.Param();
		param.width = LIST_WIDTH;
		param.height = LIST_HEIGHT;
		param.space = LIST_SPACE;

		// スクロールリスト生成
		GameObject root = transform.FindChild("Root/RecipeResults/AnchorScrollList").gameObject;
		ModScrollList mod = ModuleFactory.Create(Module.TYPE.SCROLL_LIST, param, root) as ModScrollList;
		m_scrollList = mod.ScrollList;

		// When next is true the return button is hidden, otherwise the next button, so the other
		// one stays available.
		string btn_name = "Root/BtnNext";
		if(next)
		{
			btn_name = "Root/BtnReturn";
		}
		GameObject button = transform.FindChild(btn_name).gameObject;
		button.active = false;

		// An existing helper is kept, so it keeps the reward count it was built with.
		if (m_helper == null)
		{
			var helper = new ScrollMenuHelper(m_scrollList, 0.0f, m_reward_ids.Length, 5);
			helper.SetDelayCreateItem(new ScrollMenuHelper.CreateItemHandler(CreateItem));
			helper.SetAllocHandler(new ScrollMenuHelper.ItemHandler(AllocItem));
			helper.SetReleaseHandler(new ScrollMenuHelper.ItemHandler(ReleaseItem));
			m_helper = helper;
		}

		// One delayed row per three rewards, keyed by the row's first reward index; 10 rewards
		// give rows 0, 3, 6 and 9, the last holding one icon.
		for (int i = 0; i < m_reward_ids.Length; i += ICONS_IN_ROW)
		{
			m_helper.DelayAddItem(i);
		}
	}

	/// <summary>
	/// Places the second effect under its anchor with its looping animation stopped; PlayEffect
	/// starts it later.
	/// </summary>
	private void PutEffect(Object prefab)
	{
		var	anchor0 = transform.FindChild("Root/AnchorEftHeroine").gameObject;

		m_eft_heroine = Instantiate(prefab, new Vector3(0, 0, -0.01f), Quaternion.identity) as GameObject;

		GameObjectUtil.Attatch(m_eft_heroine, anchor0, true);

		m_eft_heroine.animation.wrapMode = WrapMode.Loop;
		m_eft_heroine.animation.Stop();
	}


	/// <summary>
	/// Starts the effect placed by PutEffect, if any, and switches the sound player to the menu
	/// track.
	/// </summary>
	private void PlayEffect()
	{
		if (m_eft_heroine != null)
		{
			m_eft_heroine.animation.Play();
		}
		if (m_player != null)
		{
			m_player.PlayTrack(Const.SE_TRACK.MENUSCREEN);
		}
	}

	/// <summary>
	/// Unloads every recorded effect handle, tears down the helper and list, and raises CLOSE. It
	/// then stops all coroutines so no pending FadeIn or load runs afterward, and snaps the menu
	/// fade layer in with zero duration.
	/// </summary>
	public void Hide()
	{
		if (m_eft_load_handles != null)
		{
			foreach(int handle in m_eft_load_handles)
			{
				ResourceMgr.Unload(handle);
			}
		}
		if (m_helper != null)
		{
			m_helper.Dispose();
			m_helper = null;
		}
		if (m_scrollList != null)
		{
			m_scrollList.ClearList(true);
		}
		NotifyUIEvent(UI_EVENT.CLOSE);

		//UIの非表示を確実にするためにキャンセル
		StopAllCoroutines();
		if (m_uiController != null)
		{
			m_uiController.FadeIn(0f, UIFade.LAYER.MENU_SCREEN);
		}
	}


	// ******************************************************
	// プライベート メソッド
	// ******************************************************

	private IUIListObject CreateItem(object param)
	{
		// param is the row's first reward index as passed to DelayAddItem.
		int index = (int)param;
		GameObject obj = new GameObject("item");

		UIListItemContainer item = obj.AddComponent<UIListItemContainer>();
		RowWork work = new RowWork();
		item.Data = work;

		for (int	idx = 0; idx < ICONS_IN_ROW; ++idx)
		{
			// Stops filling the row at the end of the array, leaving later RowWork slots null.
			if(index + idx >= m_reward_ids.Count())
			{
				break;
			}

			// Furniture rewards keep a count of zero; only recipes read one.
			int recipe_nums = 0;
			int ui_tex_id = 0;
			var reward = m_reward_ids[index+idx];
			switch(reward.type)
			{
			case IxtaVel.GACHA_PACK_REWARD_TYPE.RECIPE:
				{
					var recipe_info = RestaurantWork.Instance.GetRecipeInfo(reward.id);
					recipe_nums = recipe_info.nums;
					ui_tex_id = recipe_info.ui_tex_id;
				}
				break;
			case IxtaVel.GACHA_PACK_REWARD_TYPE.FURNITURE:
				{
					var recipe_info = RestaurantWork.Instance.GetFurnitureInfo (reward.id);
					ui_tex_id = recipe_info.ui_tex_id;
				}
				break;
			}

				// RecipeIconButton のパス
			GameObject go = Instantiate(Resources.Load("UI/Menu/RecipeIconButton")) as GameObject;
			go.transform.localPosition = new Vector3(ICON_BASE_X + idx * (ICON_FRAME_W + ICON_SPACE), go.transform.localPosition.y, go.transform.localPosition.z);
			GameObjectUtil.Attatch(go, item.gameObject , true);
			
			RecipeIconButton icon = go.GetComponentInChildren<RecipeIconButton>();

			UIButton btn = go.GetComponentInChildren<UIButton>();;
			btn.SetInputDelegate(
				(ref POINTER_INFO ptr) =>
				{
					// Only the button's configured trigger event counts, and taps are ignored
					// while the appearance effect is still animating.
					if(ptr.evt == btn.whenToInvoke)
					{
						if (m_eftAppear != null && m_eftAppear.animation.isPlaying) return;
						Sound.PlaySe("SE_SYS_TOUCH");
						LastSelectedRecipeID = reward;
						NotifyUIEvent(UI_EVENT.TAP_GACHA_RECIPE_ICON);
					}
				}
			);
			if (reward.effect_id != 0)
			{
				StartCoroutine(LoadAndShowRareEffectFunc(reward.effect_id, go));
			}
			// アイテムを登録する
			item.AddChild(go);

			icon.SetRecipe(reward.rare, recipe_nums, reward.new_flag != 0, RecipeIconButton.TYPE.GACHA_RESULT);
			
			// The texture is only described here; loading starts in AllocItem when the helper
			// allocates the row and is freed in ReleaseItem.
			work.loaders[idx] = new TextureLoader(ResourceMgr, ui_tex_id);
			work.attachers[idx] = new TextureAttacher(go.GetComponentInChildren<SimpleSprite>());
		}
		
		return item;
	}

	private void AllocItem(IUIListObject item)
	{
		var work = (RowWork)item.Data;

		for (int	idx = 0; idx < ICONS_IN_ROW; ++idx)
		{
			if (work.loaders[idx] == null) continue;

			StartCoroutine(LoadAndAttachImage(work.loaders[idx], work.attachers[idx]));
		}
	}

	/// <summary>
	/// Starts the load, polls it once per frame, then attaches the texture at 96 by 96.
	/// </summary>
	private IEnumerator LoadAndAttachImage(TextureLoader loader, TextureAttacher attacher)
	{
		loader.Load();
		while (!loader.IsDone)
		{
			yield return null;
		}
		attacher.Attach(loader.Tex, new Vector2(ICON_SIZE, ICON_SIZE), false);
	}

	/// <summary>
	/// Detaches each sprite before unloading its texture, skipping empty slots.
	/// </summary>
	private void ReleaseItem(IUIListObject item)
	{
		var work = (RowWork)item.Data;
		for (int	idx = 0; idx < ICONS_IN_ROW; ++idx)
		{
			if (work.loaders[idx] == null) continue;

			work.attachers[idx].Detach();
			work.loaders[idx].Unload();
		}
	}

	/// <summary>
	/// Ignored while the appearance effect animation is playing.
	/// </summary>
	private void OnTappedReturn()
	{
		if (m_eftAppear != null && m_eftAppear.animation.isPlaying) return;
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}

	/// <summary>
	/// Builds the list, then, when m_eft_heroine_id is positive, loads that effect, recording the
	/// handle before waiting so Hide can unload it even mid-load. After ANIM_DELAY it plays effects
	/// and brings in the panel. The menu layer is faded in only when the controller reports the
	/// fade as visible.
	/// </summary>
	private IEnumerator	FadeIn(bool next)
	{
		if (m_uiController == null) yield break;

		SetupRecipeList (next);

		if(m_eft_heroine_id > 0)
		{
			int handle = ResourceMgr.Load(GameWork.GetEffectNameCrc(m_eft_heroine_id), false);
			m_eft_load_handles.Add(handle);
			while (!ResourceMgr.IsDone(handle)) yield return null;
			Object prefab_eft = ResourceMgr.GetObject(handle);
			PutEffect(prefab_eft);
		}

		// Yields a single extra frame when the helper is not ready yet.
		if (m_helper != null && !m_helper.IsReady) yield return null;

		yield return new WaitForSeconds(ANIM_DELAY);

		PlayEffect();

		var panel = GetComponentInChildren<UIPanel>();
		if (panel != null)
		{
			panel.BringIn();
		}

		if (!m_uiController.IsFadeVisible()) yield break;

		m_uiController.SetFadeLayer(UIFade.LAYER.MENU_SCREEN);

		yield return new WaitForSeconds(FADE_IN_DELAY);

		m_uiController.FadeIn(FADE_IN_TIME, UIFade.LAYER.MENU_SCREEN);
	}
}
