/*
 * Lets the player pick up to four material recipes from a scrollable, genre-filtered grid to feed
 * into a base recipe, and previews the cost, the experience gained and the resulting status. Show
 * restores the bookmarked genre, copies the ids, then calls Init, UpdateAddRecipes and SetList in
 * that order, because the later two use widgets that Init creates. m_param.add_ids is the shared
 * selection. Grid taps write an id into the first zero slot, slot taps write zero back, and every
 * change re-runs UpdateAddRecipes. Grid rows are built lazily through ScrollMenuHelper, and its
 * alloc and release handlers load and unload the icon textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuFusionSelectAddView : ViewBase {
	/// <summary>
	/// Number of material slots. UpdateAddRecipes indexes m_add_icon_infos by position in
	/// m_param.add_ids, so that array must be no longer than this.
	/// </summary>
	private const int ADDITIONAL_RECIPE_MAX_NUM = 4;
	private const int ELECTIVE_RECIPE_NUM_IN_ROW = 4;
	private const int ICON_FRAME_W = 128;
	private const int ICON_SPACE = 16;
	/// <summary>
	/// X position of the first icon in a row. CreateItem places icon i at -192 + i * 128, giving
	/// -192, -64, 64 and 192, which centres four icons on the 512-wide list.
	/// </summary>
	private const float ICON_BASE_X = -192f;
	/// <summary>
	/// Edge length of every icon sprite, set by LoadAndAttachImage once the texture has loaded.
	/// </summary>
	private const float ICON_SIZE = 96f;
	/// <summary>
	/// Four 128-wide frames give a width of 512. The height below is two frames plus 84, which is
	/// 340.
	/// </summary>
	private const float LIST_WIDTH = ICON_FRAME_W * ELECTIVE_RECIPE_NUM_IN_ROW;
	private const float LIST_HEIGHT = ICON_FRAME_W * 2 + 84;
	private const float LIST_SPACE = 18f;
	private const float RECIPE_NAME_MAX_WIDTH = 360f;
	private const float RECIPE_EXP_BAR_WIDTH = 300f;

	/// <summary>
	/// Returns the selection array itself rather than a copy, so callers see later slot changes.
	/// </summary>
	public int[] AddRecipeIDs {
		get { return m_param.add_ids; }
	}

	[SerializeField]
	private GameObject[] m_add_recipes_anchors;
	[SerializeField]
	private UnityEngine.Object m_prefabRecipeIcon;

	/// <summary>
	/// One entry per fixed material slot, filled in Init. UpdateAddRecipes compares each entry's
	/// recipe id with the selection to skip slots that have not changed.
	/// </summary>
	private IconInfo[] m_add_icon_infos = new IconInfo[ADDITIONAL_RECIPE_MAX_NUM];
	/// <summary>
	/// Maps a recipe id to the first grid icon created for it. Only rows built so far are present,
	/// and the map is emptied on every genre change. UpdateElectiveRecipe uses it to refresh a
	/// count after a slot is cleared.
	/// </summary>
	private Dictionary<int, IconInfo> m_elective_icon_infos = new Dictionary<int, IconInfo>();
	private UIScrollList m_scrollList;
	private ScrollMenuHelper m_helper;
	private ModText m_mod_msg_in_list;
	private ModRecipeStatus m_mod_recipe_status;
	private Restaurant.RecipeInfo m_base_recipe;
	/// <summary>
	/// Deferred LINQ query over the recipe dictionary, evaluated again by every Count and ElementAt
	/// call in SetList and CreateItem.
	/// </summary>
	private IEnumerable<Restaurant.RecipeInfo> m_elective_recipes;
	private Restaurant.RECIPE_GENRE m_recipe_genre;
	private UINumber m_numRich;
	private ModExpBar m_modExpBar;
	private UIButton m_btnStart;
	/// <summary>
	/// Objects whose materials LoadAndAttachImage created, kept so DestroyMaterials can destroy
	/// exactly those materials. There is one list for the slots and one for the grid.
	/// </summary>
	private List<GameObject> m_newMtrlObjsAdditional = new List<GameObject>();
	private List<GameObject> m_newMtrlObjsElective = new List<GameObject>();
	/// <summary>
	/// Set by UpdateRecipeIcon and consumed by LateUpdate, so several icon changes in one frame
	/// cost a single clipping update.
	/// </summary>
	private bool m_needsCalcClipping;
	private Composition.PowerUpParam m_param;

	private class IconInfo {
		public Restaurant.RecipeInfo recipe;
		public RecipeIconButton icon;
		public SimpleSprite sprite;
	}

	private Bookmark m_bookmark;

	/// <summary>
	/// Stored in GameWork under COMPOSITION_PW_SELECTADD, so the last genre and the scroll position
	/// for each genre persist across Show calls.
	/// </summary>
	private class Bookmark {
		public Restaurant.RECIPE_GENRE genre = Restaurant.RECIPE_GENRE.GENRE_JAPANESE;
		public Menu.ListPositions<Restaurant.RECIPE_GENRE> positions = new Menu.ListPositions<Restaurant.RECIPE_GENRE>();
		public void Clear() {
			genre = Restaurant.RECIPE_GENRE.GENRE_JAPANESE;
			positions = new Menu.ListPositions<Restaurant.RECIPE_GENRE>();
		}
	}

	/// <summary>
	/// add_ids is copied with CopyTo, so a null array, or one longer than m_param.add_ids, throws
	/// before anything is built.
	/// </summary>
	public void Show(int base_id, int[] add_ids) {
		// The "as" cast yields null for a missing entry or an entry of another type, and either
		// case is replaced by a fresh bookmark.
		m_bookmark = GameWork.Bookmark(Menu.TYPE.COMPOSITION_PW_SELECTADD) as Bookmark;
		if(m_bookmark == null) {
			m_bookmark = new Bookmark();
			GameWork.SetBookmark(Menu.TYPE.COMPOSITION_PW_SELECTADD, m_bookmark);
		}
		// Set before Init because Init picks the initially shown tab from this genre.
		m_recipe_genre = m_bookmark.genre;

		m_param = new Composition.PowerUpParam();
		m_param.base_id = base_id;
		add_ids.CopyTo(m_param.add_ids, 0);
		m_base_recipe = RestaurantWork.Instance.GetRecipeInfo(base_id);
		Init();
		UpdateAddRecipes();
		SetList(m_recipe_genre);
	}

	public void Hide() {
		// ブックマーク
		if(m_recipe_genre != Restaurant.RECIPE_GENRE.GENRE_NONE) {
			// The position is saved only while a helper exists, meaning a list has been built.
			if(m_helper != null) {
				m_bookmark.genre = m_recipe_genre;
				m_bookmark.positions[m_recipe_genre] = m_helper.LastPos();
			}
		}

		DestroyMaterials(m_newMtrlObjsAdditional);
		DestroyMaterials(m_newMtrlObjsElective);

		// Releases the textures loaded for occupied slots. Empty slots, with a null recipe or id
		// 0, loaded nothing.
		foreach(IconInfo info in m_add_icon_infos) {
			if(info.recipe != null && info.recipe.id != 0) {
				uint crc = RestaurantWork.Instance.GetRecipeIconCrc(info.recipe.id);
				ResourceMgr.Unload(crc);
			}
		}
		if(m_helper != null) {
			m_helper.Dispose();
			m_helper = null;
		}

		if(m_scrollList != null) {
			m_scrollList.ClearList(true);	// テクスチャの解放はここじゃなくResourceMgr.Reset()で行いたいので、falseにしない
		}

		gameObject.SetActive(false);
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	private void Update() {
		if(m_helper != null)
			m_helper.Update();
	}

	/// <summary>
	/// Runs after every Update, so the camera and clipping are recalculated once, after all icon
	/// changes made in the frame.
	/// </summary>
	void LateUpdate() {
		if(m_needsCalcClipping) {
			m_needsCalcClipping = false;
			if(m_scrollList != null)
				m_scrollList.UpdateCamera();
		}
	}

	private void Init() {
		// ScrollList
		GameObject anchor = transform.FindChild("RecipeSelector/AnchorScrollList").gameObject;
		ModScrollList.Param scroll_param = new ModScrollList.Param();
		scroll_param.width = LIST_WIDTH;
		scroll_param.height = LIST_HEIGHT;
		scroll_param.space = LIST_SPACE;
		ModScrollList mod = ModuleFactory.Create(Module.TYPE.SCROLL_LIST, scroll_param, anchor, null) as ModScrollList;
		m_scrollList = mod.ScrollList;

		// 「リストが空っぽです」メッセージ
		ModText.Param text_param = new ModText.Param();
		{
			text_param.width = 0f;
			text_param.align = ModText.ALIGN.CENTER;
			text_param.text = TextResource.GetText((uint)Menu.TEXT_NUMBER.COMPOSITION_NO_ITEM_IN_LIST);
		}
		m_mod_msg_in_list = ModuleFactory.Create(Module.TYPE.TEXT, text_param, anchor, null) as ModText;
		m_mod_msg_in_list.gameObject.SetActive(false);

		// 進化対象
		ModIcon.Param icon_param = new ModIcon.Param();
		{
			icon_param.tex_id = m_base_recipe.ui_tex_id;
		}
		GameObject anchor_base = transform.FindChild("RecipeBase/AnchorImage").gameObject;
		ModuleFactory.Create(Module.TYPE.ICON, icon_param, anchor_base, null);

		// 進化対象名
		ModFitText.Param fit_param = new ModFitText.Param();
		{
			fit_param.text = TextResource.GetRecipeName(m_base_recipe.id);
			fit_param.width = RECIPE_NAME_MAX_WIDTH;
		}
		GameObject anchor_name = transform.FindChild("RecipeBase/AnchorRecipeName").gameObject;
		ModuleFactory.Create(Module.TYPE.FIT_TEXT, fit_param, anchor_name, null);

		// 進化対象ステータス
		ModRecipeStatus.Param status_param = new ModRecipeStatus.Param();
		{
			status_param.level = m_base_recipe.level;
			status_param.level_max = m_base_recipe.level_cap;
			status_param.rich = RestaurantWork.Instance.CalcRecipePriceByLevel(m_base_recipe, (int)m_base_recipe.level);
			status_param.stamina = RestaurantWork.Instance.CalcRecipeCostByLevel(m_base_recipe, (int)m_base_recipe.level);
			status_param.delicious = RestaurantWork.Instance.CalcRecipeDeliciousnessByLevel(m_base_recipe, (int)m_base_recipe.level);
			status_param.rarity = m_base_recipe.rarelity;
		}
		GameObject anchor_status = transform.FindChild("RecipeBase/AnchorRecipeStatus").gameObject;
		m_mod_recipe_status = ModuleFactory.Create(Module.TYPE.RECIPE_STATUS, status_param, anchor_status, null) as ModRecipeStatus;

		// 経験値バー
		float exp_rate = 1f / m_base_recipe.next_exp;
		ModExpBar.Param exp_param = new ModExpBar.Param();
		{
			exp_param.width = RECIPE_EXP_BAR_WIDTH;
			exp_param.base_rate = m_base_recipe.now_exp * exp_rate;
			exp_param.add_rates[0] = CompositionWork.CalcPowerUpGainExp(m_param.base_id, m_param.add_ids[0]) * exp_rate;
			exp_param.add_rates[1] = CompositionWork.CalcPowerUpGainExp(m_param.base_id, m_param.add_ids[1]) * exp_rate;
			exp_param.add_rates[2] = CompositionWork.CalcPowerUpGainExp(m_param.base_id, m_param.add_ids[2]) * exp_rate;
			exp_param.add_rates[3] = CompositionWork.CalcPowerUpGainExp(m_param.base_id, m_param.add_ids[3]) * exp_rate;
		}
		GameObject anchor_exp = transform.FindChild("RecipeBase/AnchorExpBar").gameObject;
		m_modExpBar = ModuleFactory.Create(Module.TYPE.EXP_BAR, exp_param, anchor_exp, null) as ModExpBar;

		// 追加素材のRecipeIconButton。プールみたいな事をして更新する
		for(int i = 0; i < ADDITIONAL_RECIPE_MAX_NUM; ++i) {
			int k = i;	// この行を削除しちゃダメ！！ラムダ式で破綻してしまう
			GameObject obj = Instantiate(m_prefabRecipeIcon) as GameObject;
			obj.transform.localPosition = new Vector3(0f, 0f, -0.01f);
			GameObjectUtil.Attatch(obj, m_add_recipes_anchors[k], true);
			UIButton btn = obj.GetComponentInChildren<UIButton>();
			// Tapping an occupied slot clears it, refreshes the slots, then refreshes the grid
			// icon of the removed id so its available count rises again.
			btn.SetInputDelegate(
				(ref POINTER_INFO ptr) => {
					if(ptr.evt == btn.whenToInvoke) {
						Sound.PlaySe("SE_SYS_TOUCH_CAN", 0f);
						int id = m_param.add_ids[k];
						m_param.add_ids[k] = 0;
						UpdateAddRecipes();
						UpdateElectiveRecipe(id);
					}
				}
			);

			IconInfo info = new IconInfo();
			info.recipe = null;
			info.icon = obj.GetComponentInChildren<RecipeIconButton>();
			info.sprite = obj.GetComponentInChildren<SimpleSprite>();
			m_add_icon_infos[i] = info;
			obj.SetActive(false);
		}

		// 所持リッチ
		Transform t = transform.FindChild("RecipeAdd/CurRichNum");
		SpriteText num_rich_current = t.GetComponent<SpriteText>();
		// The owned amount is written once here and is not refreshed while the view is open.
		num_rich_current.Text = UserData.GetRich().ToString();

		// 消費リッチ
		t = transform.FindChild("RecipeAdd/RichNum");
		m_numRich = t.GetComponent<UINumber>();
		m_numRich.SetValue(0);

		// Startボタン
		t = transform.FindChild("RecipeAdd/BtnStart");
		m_btnStart = t.GetComponent<UIButton>();

		// タブ切り替え時アニメーションを無効化するために、最初に表示しているタブのpanelShowingAtStartを演出いらないよフラグONにする
		string width_name = "MenuTabJp";
		switch(m_recipe_genre) {
			case Restaurant.RECIPE_GENRE.GENRE_JAPANESE:	width_name = "MenuTabJp";	break;
			case Restaurant.RECIPE_GENRE.GENRE_EUROPEAN:	width_name = "MenuTabEu";	break;
			case Restaurant.RECIPE_GENRE.GENRE_CHINA:		width_name = "MenuTabCh";	break;
			case Restaurant.RECIPE_GENRE.GENRE_OTHER:		width_name = "MenuTabEtc";	break;
			case Restaurant.RECIPE_GENRE.GENRE_DRINK:		width_name = "MenuTabDr";	break;
			case Restaurant.RECIPE_GENRE.GENRE_MATERIAL:	width_name = "MenuTabMat";	break;
		}
		UIPanelTab tab = transform.FindChild("RecipeSelector/MenuTabs/" + width_name).GetComponent<UIPanelTab>();
		tab.panelShowingAtStart = true;
	}

	private void SetList(Restaurant.RECIPE_GENRE genre) {
		m_scrollList.StopAllCoroutines();
		// Stops running scroll coroutines and snaps an overscrolled position back into the range 0
		// to 1 before the current genre's position is saved below.
		float start_pos = Mathf.Clamp01(m_scrollList.ScrollPosition);
		m_scrollList.ScrollListTo(start_pos);
		if(m_recipe_genre != Restaurant.RECIPE_GENRE.GENRE_NONE) {
			if(m_helper != null) {
				m_bookmark.positions[m_recipe_genre] = m_helper.LastPos();
			}
		}
		// Changing the genre here, before the early return, means a later Hide or SetList saves
		// positions under the new genre.
		m_recipe_genre = genre;

		// ジャンルで更新
		Dictionary<int, Restaurant.RecipeInfo> dic = RestaurantWork.Instance.GetRecipeDictionary();
		if(dic == null) return;
		m_elective_recipes = dic.Values.Where(info => info.genre == genre).Where(info => info.nums > 1);		// nums（所持数）が1以下のレシピは進化用素材として使えないので除外する

		DestroyMaterials(m_newMtrlObjsElective);

		if(m_helper != null) {
			m_helper.Dispose();
			m_helper = null;
		}

		m_elective_icon_infos.Clear();

		m_scrollList.ClearList(true);	// テクスチャの解放はここじゃなくResourceMgr.Reset()で行いたいので、falseにしない
		if(m_helper == null) {
			m_helper = new ScrollMenuHelper(m_scrollList, m_bookmark.positions[genre], 100/*ダミー値*/, ELECTIVE_RECIPE_NUM_IN_ROW);
			m_helper.SetDelayCreateItem(CreateItem);
			m_helper.SetAllocHandler(AllocItem);
			m_helper.SetReleaseHandler(ReleaseItem);
		}
		int num = m_elective_recipes.Count();
		// Adds one item per row, identified by its first index. With 10 recipes, the rows start at
		// 0, 4 and 8, and the last row holds two icons.
		for(int i = 0; i < num; i += ELECTIVE_RECIPE_NUM_IN_ROW) {
			m_helper.DelayAddItem(i);
		}

		// The "list is empty" text is shown only when the genre has no usable recipe.
		m_mod_msg_in_list.gameObject.SetActive(num == 0);
	}

	/// <summary>
	/// Builds one row from its first index. Positions past the end of the list leave null entries
	/// in the row's IconInfo array, and AllocItem and ReleaseItem skip them.
	/// </summary>
	private IUIListObject CreateItem(object param) {
		int beginPos = (int)param;
		GameObject obj = new GameObject("item");
		var container = obj.AddComponent<UIListItemContainer>();
		IconInfo[] infos = new IconInfo[ELECTIVE_RECIPE_NUM_IN_ROW];
		container.Data = infos;

		int recipe_num = m_elective_recipes.Count();
		for(int i = 0; i < ELECTIVE_RECIPE_NUM_IN_ROW; ++i) {
			if(beginPos + i >= recipe_num) continue;
			Restaurant.RecipeInfo recipe = m_elective_recipes.ElementAt(beginPos + i);

			GameObject e = Instantiate(m_prefabRecipeIcon) as GameObject;
			e.transform.localPosition = new Vector3(ICON_BASE_X + i * ICON_FRAME_W, e.transform.localPosition.y, e.transform.localPosition.z);
			GameObjectUtil.Attatch(e, obj, true);
			RecipeIconButton icon_btn = e.GetComponentInChildren<RecipeIconButton>();
			UIButton btn = e.GetComponentInChildren<UIButton>();

			btn.SetInputDelegate(
				(ref POINTER_INFO ptr) => {
					if(ptr.evt == btn.whenToInvoke) {
						// Only the first empty slot is considered, and with no empty slot the tap
						// does nothing. With nums 3, a recipe can be added twice: after two picks,
						// 3 - 2 = 1 stops a third, leaving the displayed count at 0.
						for(int k = 0; k < m_param.add_ids.Length; ++k) {
							if(m_param.add_ids[k] == 0) {
								int added_num = 0;
								foreach(int id in m_param.add_ids) if(id == recipe.id) ++added_num;
								if(recipe.nums - added_num <= 1) break;	// 強化用に使われてしまっていたら、 所持数を無くす
								Sound.PlaySe("SE_SYS_TOUCH", 0f);
								m_param.add_ids[k] = recipe.id;
								UpdateAddRecipes();
								// Refreshes this icon so its shown count drops by the copy just
								// selected.
								UpdateRecipeIcon(recipe, icon_btn, RecipeIconButton.TYPE.SELECT);
								break;
							}
						}
					}
				}
			);

			container.AddChild(e);

			// Recipeを渡して、レシピに応じて表示を切り替えていく
			UpdateRecipeIcon(recipe, icon_btn, RecipeIconButton.TYPE.SELECT);

			IconInfo info = new IconInfo();
			info.recipe = recipe;
			info.icon = icon_btn;
			info.sprite = e.GetComponentInChildren<SimpleSprite>();
			infos[i] = info;

			// If the same id is met again, only the first icon stays registered.
			if(m_elective_icon_infos.ContainsKey(recipe.id) == false)
				m_elective_icon_infos.Add(recipe.id, info);
		}
		return container;
	}

	private void AllocItem(IUIListObject item) {
		IconInfo[] infos = item.Data as IconInfo[];
		for(int i = 0; i < ELECTIVE_RECIPE_NUM_IN_ROW; ++i) {
			if(infos[i] == null) continue;
			// Loads are started on the scroll list, so they run on that object rather than on the
			// row.
			m_scrollList.StartCoroutine(LoadAndAttachImage(infos[i].recipe, infos[i].sprite, m_newMtrlObjsElective));
		}
	}

	/// <summary>
	/// Called when a row leaves use. It hides each icon by shrinking it to zero and unloads its
	/// texture, and AllocItem loads it again on reuse.
	/// </summary>
	private void ReleaseItem(IUIListObject item) {
		IconInfo[] infos = item.Data as IconInfo[];
		for(int i = 0; i < ELECTIVE_RECIPE_NUM_IN_ROW; ++i) {
			if(infos[i] == null) continue;
			SimpleSprite sprite = infos[i].sprite;
			if(sprite.gameObject != null) {
				sprite.SetSize(0, 0);
			}

			uint crc = RestaurantWork.Instance.GetRecipeIconCrc(infos[i].recipe.id);
			ResourceMgr.Unload(crc);
		}
	}

	/// <summary>
	/// Polls the load once per frame. On an error, or when the result is not a Texture, it stops
	/// without changing the sprite.
	/// </summary>
	private System.Collections.IEnumerator LoadAndAttachImage(Restaurant.RecipeInfo recipe, SimpleSprite sprite, List<GameObject> new_mtrl_objs) {
		uint crc = RestaurantWork.Instance.GetRecipeIconCrc(recipe.id);
		int handle = ResourceMgr.Load(crc, true);
		while(!ResourceMgr.IsDone(handle)) yield return 0;
		if(ResourceMgr.IsError(handle)) yield break;
		Texture tex = ResourceMgr.GetObject(handle) as Texture;
		if(tex == null) yield break;
		// A material is created only when the sprite has none, and its object is recorded so the
		// material can later be destroyed with DestroyMaterials.
		if(sprite.renderer.sharedMaterial == null) {
			sprite.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
			new_mtrl_objs.Add(sprite.gameObject);
		}
		sprite.renderer.sharedMaterial.mainTexture = tex;
		Vector2 textureSize = new Vector2(ICON_SIZE, ICON_SIZE);
		if(tex != null) {
			// Shows the whole texture at 96 by 96, using the texture's height as the UV origin.
			sprite.Setup(textureSize.x, textureSize.y, new Vector2(0f, tex.height), new Vector2(tex.width, tex.height));
			sprite.UpdateUVs();
		}
		else {
			sprite.Setup(0, 0, Vector2.zero, Vector2.zero);
		}
	}

	/// <summary>
	/// Refreshes only the slots whose id changed. For each one it stops the old load, hides the
	/// sprite and unloads the old texture, then shows and loads the new recipe or hides an empty
	/// slot.
	/// </summary>
	private void UpdateAddRecipes() {
		// 進化用素材
		for(int i = 0; i < m_param.add_ids.Length; ++i) {
			int recipe_id = m_param.add_ids[i];
			IconInfo info = m_add_icon_infos[i];
			Restaurant.RecipeInfo recipe = RestaurantWork.Instance.GetRecipeInfo(recipe_id);
			if(info.recipe != null && info.recipe.id == recipe_id) continue;

			RecipeIconButton icon = info.icon;
			icon.StopAllCoroutines();		// 前のgameObjectの処理を止める
			if(info.sprite != null && info.sprite.gameObject != null) {
				info.sprite.SetSize(0, 0);
			}
			if(info.recipe != null && info.recipe.id != 0) {
				uint crc = RestaurantWork.Instance.GetRecipeIconCrc(info.recipe.id);
				ResourceMgr.Unload(crc);
			}
			info.recipe = recipe;

			// An empty slot is treated the same whether the lookup returned null or a recipe with
			// id 0.
			if(recipe == null || recipe.id == 0) {
				icon.gameObject.SetActive(false);
			}
			else {
				icon.gameObject.SetActive(true);
				UpdateRecipeIcon(recipe, icon, RecipeIconButton.TYPE.ADD);
				icon.StartCoroutine(LoadAndAttachImage(recipe, info.sprite, m_newMtrlObjsAdditional));
			}
		}

		// 実行可能?
		bool can_start = CompositionWork.IsValidPowerUpParam(m_param);
		if(m_btnStart != null) {
			m_btnStart.controlIsEnabled = can_start;
		}

		// 消費リッチ
		if(m_numRich != null) {
			if(can_start) {
				m_numRich.SetValue(CompositionWork.CalcPowerUpRichCost(m_param));
			}
			else {
				m_numRich.SetValue(0);
			}
		}

		if(m_modExpBar != null) {
			// 進化するかもしれないので、経験値レート、ステータスを変化させる
			float exp_rate = 1f / m_base_recipe.next_exp;
			int add_exp_total = 0;
			for(int i = 0; i < m_param.add_ids.Length; ++i) {
				int recipe_id = m_param.add_ids[i];
				int add_exp = CompositionWork.CalcPowerUpGainExp(m_param.base_id, recipe_id);
				float add_rate = 0f;
				// A non-positive gain, as for an empty slot, draws no bar segment and adds nothing
				// to the total.
				if(add_exp > 0) {
					add_rate = add_exp * exp_rate;
					add_exp_total += add_exp;
				}
				m_modExpBar.SetAddRate(i, add_rate);
			}
		
			// レベルアップする？
			bool is_level_up = add_exp_total + m_base_recipe.now_exp >= m_base_recipe.next_exp;
			int level = m_base_recipe.level;
			if(is_level_up) {
				level = Mathf.Min(level + 1, (int)m_base_recipe.level_cap);
			}
			m_mod_recipe_status.SetLevel(level);
			m_mod_recipe_status.SetRich(RestaurantWork.Instance.CalcRecipePriceByLevel(m_base_recipe, level));
			m_mod_recipe_status.SetStamina(RestaurantWork.Instance.CalcRecipeCostByLevel(m_base_recipe, level));
			m_mod_recipe_status.SetDelicious(RestaurantWork.Instance.CalcRecipeDeliciousnessByLevel(m_base_recipe, level));
		}
	}

	/// <summary> 進化材料の選択状態が変わったので、レシピ合成一覧の方も更新する</summary>
	private void UpdateElectiveRecipe(int recipe_id) {
		// Ids with no registered grid icon, such as 0 or a recipe from another genre, are ignored.
		if(m_elective_icon_infos.ContainsKey(recipe_id) == false) return;
		Restaurant.RecipeInfo recipe = RestaurantWork.Instance.GetRecipeInfo(recipe_id);
		UpdateRecipeIcon(recipe, m_elective_icon_infos[recipe_id].icon, RecipeIconButton.TYPE.SELECT);
	}

	/// <summary>
	/// レシピに応じた表示をする
	/// </summary>
	/// <param name="type">ADD：Add用の表示。SELECT：素材選択用の表示</param>
	private void UpdateRecipeIcon(Restaurant.RecipeInfo recipe, RecipeIconButton recipe_icon, RecipeIconButton.TYPE type) {
		int added_num = 0;
		// The shown count is the owned number minus one, minus the copies already selected. With
		// nums 4 and one copy selected, it shows 2.
		foreach(int id in m_param.add_ids) if(id == recipe.id) ++added_num;		// AddsのIDをもとに
		recipe_icon.SetRecipe(recipe.rarelity, recipe.nums - 1/*強化中のレシピの分を引く*/ - added_num, false, type);

		// 次のフレームでスクロールリストのクリップ計算とか出来るように
		m_needsCalcClipping = true;
	}

	/// <summary>
	/// Destroys the recorded materials and empties the list, so each material is destroyed once. A
	/// null list is ignored.
	/// </summary>
	private void DestroyMaterials(List<GameObject> new_mtrl_objs) {
		if(new_mtrl_objs == null) return;
		foreach(GameObject o in new_mtrl_objs) {
			if(o.renderer.sharedMaterial != null) {
				Destroy(o.renderer.sharedMaterial);
				o.renderer.sharedMaterial = null;
			}
		}
		new_mtrl_objs.Clear();
	}

	private void OnTappedTabJp(){ TapTab(Restaurant.RECIPE_GENRE.GENRE_JAPANESE); }
	private void OnTappedTabEu(){ TapTab(Restaurant.RECIPE_GENRE.GENRE_EUROPEAN); }
	private void OnTappedTabCh(){ TapTab(Restaurant.RECIPE_GENRE.GENRE_CHINA); }
	private void OnTappedTabEtc(){ TapTab(Restaurant.RECIPE_GENRE.GENRE_OTHER); }
	private void OnTappedTabDr(){ TapTab(Restaurant.RECIPE_GENRE.GENRE_DRINK); }
	private void OnTappedTabMat(){ TapTab(Restaurant.RECIPE_GENRE.GENRE_MATERIAL); }

	private void TapTab(Restaurant.RECIPE_GENRE genre) {
		// Tapping the tab that is already shown does nothing, with no sound and no rebuild.
		if(m_recipe_genre == genre) return;
		Sound.PlaySe("SE_SYS_TAB", 0f);
		SetList(genre);
	}

	private void OnTappedStart() {
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		NotifyUIEvent(UI_EVENT.TAP_COMPOSITION_START);
	}

	private void OnTappedClose() {
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}
}
