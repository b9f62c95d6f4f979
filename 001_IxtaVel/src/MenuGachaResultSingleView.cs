/*
 * Shows the result of a single gacha draw. Show hides every child and loads the smoke appearance
 * effect. When that coroutine ends, whether or not it succeeded, it reactivates the children and
 * builds a recipe or furniture info module. It then puts an optional looped rarity effect on the
 * module's icon and fades the menu layer in. Effect load handles are collected so Hide can unload
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuGachaResultSingleView : ViewBase
{
	private const float FADE_IN_DELAY = 0.5f;
	private const float FADE_IN_TIME = 0.5f;

	// リソース関連
	private List<int>				m_load_handles;
	[SerializeField] private Object m_prefabEftRecipeSR;
	[SerializeField] private Object m_prefabEftRecipeSSR;
	[SerializeField] private Object m_prefabEftRecipeSSSR;

	private SoundEffectPlayer m_player = null;
	private UIController m_uiController;


	// ******************************************************
	// パブリック メソッド
	// ******************************************************

	public void Show(SoundEffectPlayer player, UIController ui_controller, Gacha.Reward reward, int eft_id, bool next)
	{
		m_player = player;
		m_uiController = ui_controller;

		m_load_handles = new List<int>();

		// Children stay hidden until the appearance effect attempt finishes; the callback below
		// turns them back on.
		foreach(Transform t in gameObject.transform)
		{
			t.gameObject.SetActive(false);
		}
		gameObject.SetActive(true);

		GameObject anchor = transform.FindChild("Root/AnchorEftSmoke").gameObject;

		// Runs from the finally block of LoadAndShowEffectFunc, so it also runs when the effect
		// cannot be found or loaded.
		System.Action func_effect_done = ()=>{

			foreach(Transform t in gameObject.transform)
			{
				t.gameObject.SetActive(true);
			}
			gameObject.SetActive(true);

			//Set Title
			var panel = GetComponentInChildren<UIPanel>();
			panel.BringIn();
			var title = transform.FindChild("Root/Title").GetComponent<PackedSprite>();

			//レシピ描画
			GameObject anchor_recipe = transform.FindChild("Root/AnchorRecipeInfo").gameObject;
			GameObject eftAnchor = null;

			switch(reward.type)
			{
			case IxtaVel.GACHA_PACK_REWARD_TYPE.RECIPE:
				{
					var mod_description = new ModRecipeInfo.Param();
					mod_description.recipe_id = reward.id;
					mod_description.new_flag = reward.new_flag != 0;
					ModRecipeInfo mod = ModuleFactory.Create(Module.TYPE.RECIPE_INFO, mod_description, anchor_recipe) as ModRecipeInfo;
					eftAnchor = mod.Icon;
					title.PlayAnim("recipe");
				}
				break;

			case IxtaVel.GACHA_PACK_REWARD_TYPE.FURNITURE:
				{
					// Furniture details come from several lookups: name and description text, idol
					// element, rarity, and the exchange rate and cost for that rarity, both
					// truncated to int.
					Restaurant.FurnitureInfo recipe = RestaurantWork.Instance.GetFurnitureInfo(reward.id);
					var mod_description = new ModIdolGoodsInfo.Param();
					mod_description.name = TextResource.GetFurnitureName(reward.id);
					mod_description.text = TextResource.GetFurnitureDescription(reward.id);
					mod_description.idol_flag = recipe.idol_element;
					mod_description.rarity = RestaurantWork.Instance.GetRarity(Restaurant.Item.TYPE.FURNITURE, reward.id);
					mod_description.unit_num = (int)RestaurantWork.Instance.GetExchangeRate(mod_description.rarity);
					mod_description.rate = (int)RestaurantWork.Instance.GetExchangeCost(mod_description.rarity);
					mod_description.tex_id = recipe.ui_tex_id;
					mod_description.new_flag = reward.new_flag != 0;
					ModIdolGoodsInfo mod = ModuleFactory.Create(Module.TYPE.IDOL_GOODS_INFO, mod_description, anchor_recipe) as ModIdolGoodsInfo;
					eftAnchor = mod.Icon;
					title.PlayAnim("goods");
				}
				break;
			}

			//レアリティに応じてエフェクトを出す
			if(reward.effect_id != 0)
			{
				StartCoroutine(LoadAndShowRareEffectFunc(reward.effect_id, eftAnchor));
			}

			// With next set the return button is hidden, otherwise the next button.
			string btn_name = "Root/BtnNext";
			if(next)
			{
				btn_name = "Root/BtnReturn";
			}

			GameObject button = transform.FindChild(btn_name).gameObject;
			button.active = false;

			if (m_player != null)
			{
				m_player.PlayTrack(Const.SE_TRACK.MENUSCREEN);
			}
			StartCoroutine(FadeIn());		
		};

		StartCoroutine(LoadAndShowEffectFunc(eft_id, anchor, func_effect_done));
	}


	/// <summary>
	/// Same flow as in the multi-result view: the finally block calls complete on every exit,
	/// including the two logged failures.
	/// </summary>
	private IEnumerator LoadAndShowEffectFunc(int eft_id, GameObject anchor, System.Action complete)
	{
		try
		{
			uint eft_crc = GameWork.GetEffectNameCrc(eft_id);
			if (eft_crc == 0)
			{
				UnityEngine.Debug.LogError("MenuGachaResultSingleView.LoadAndShowEffectFunc: not found effect: " + eft_crc);
				yield break;
			}

			int loadHandle = ResourceMgr.Load(eft_crc, false);
			while (!ResourceMgr.IsDone(loadHandle)) yield return null;

			Object prefab = ResourceMgr.GetObject(loadHandle);
			if (prefab == null)
			{
				UnityEngine.Debug.LogError("MenuGachaResultSingleView.LoadAndShowEffectFunc: not loaded effect: " + eft_crc.ToString("x8"));
				yield break;
			}

			// Recorded only after a successful load, for Hide to unload.
			m_load_handles.Add(loadHandle);

			var eftAppear = (Instantiate(prefab) as GameObject);

			GameObjectUtil.Attatch(eftAppear, anchor, true);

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
	/// Loads the rarity effect and loops it under the icon at local z -0.1, turned 180 degrees
	/// about Y and scaled by 500; nothing waits on it.
	/// </summary>
	private IEnumerator LoadAndShowRareEffectFunc(int eft_id, GameObject anchor)
	{
		uint eft_crc = GameWork.GetEffectNameCrc(eft_id);
		if (eft_crc == 0)
		{
			UnityEngine.Debug.LogError("MenuGachaResultSingleView.LoadAndShowRareEffectFunc: not found effect: " + eft_id);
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
			UnityEngine.Debug.LogError("MenuGachaResultSingleView.LoadAndShowRareEffectFunc: not loaded effect: " + eft_crc.ToString("x8"));
			yield break;
		}
		
		m_load_handles.Add(loadHandle);
		
		GameObject eft_rare = Instantiate(eft_prefab) as GameObject;

		GameObjectUtil.Attatch(eft_rare, anchor, true);

		eft_rare.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		eft_rare.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		eft_rare.transform.localScale = new Vector3(500f, 500f, 500f);

		eft_rare.animation.wrapMode = WrapMode.Loop;
		eft_rare.animation.Play();
	}

	/// <summary>
	/// Unloads recorded handles and raises CLOSE. It then stops all coroutines so a pending fade or
	/// effect load cannot run later, and completes the menu fade instantly.
	/// </summary>
	public void Hide()
	{
		if (m_load_handles != null)
		{
			foreach(int handle in m_load_handles)
			{
				ResourceMgr.Unload(handle);
			}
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

	private void OnTappedReturn()
	{
		// Unlike the multi-result view, taps here are not blocked while an effect plays.
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}

	/// <summary>
	/// Does nothing without a controller or when the fade is not visible; otherwise it sets the
	/// menu layer, waits FADE_IN_DELAY and fades in over FADE_IN_TIME.
	/// </summary>
	private IEnumerator	FadeIn()
	{
		if (m_uiController == null) yield break;
		if (!m_uiController.IsFadeVisible()) yield break;

		m_uiController.SetFadeLayer(UIFade.LAYER.MENU_SCREEN);
	
		yield return new WaitForSeconds(FADE_IN_DELAY);

		m_uiController.FadeIn(FADE_IN_TIME, UIFade.LAYER.MENU_SCREEN);
	}

}
