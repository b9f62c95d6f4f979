/*
 * Shows a scrollable, tabbed list of recipes in one of four modes, each picked by its own Show
 * entry point: the player's own recipes, a supplied set of recipe IDs, recipes that can serve as a
 * composition base, or the recipes a quest asks for. Each entry point sets m_type and that mode's
 * inputs, then calls ShowFunc. ShowFunc builds the tab menu and calls SetTab, which saves the old
 * tab's scroll position into a Bookmark, builds a new ScrollMenuHelper2 and fills it from the list
 * builder for the mode. Lists longer than PAGE_BREAK_THRESHORD are split into pages that the page
 * buttons cycle through. Rows load their icon texture when allocated and unload it when released,
 * and locked rows open a popup that explains how to unlock them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Restaurant;

public class MenuRecipeView : ViewBase {

    /// <summary>
    /// Every mode passes MENU_WIDTH and MENU_HEIGHT to TabMenuView.Show, and in QUEST mode
    /// MENU_WIDTH is also the width of the quest text box.
    /// </summary>
    protected const float MENU_WIDTH = 512f;
    protected const float MENU_HEIGHT = 816f;
    /// <summary>
    /// The three QUEST_* margins are used only in the ModTextBoxWithMemo parameters that
    /// SetupTabMenu builds for QUEST mode.
    /// </summary>
    protected Vector2 QUEST_MEMO_MIRGIN = new Vector2(0,10);
    protected Vector2 QUEST_WINDOW_MIRGIN = new Vector2(40,10);
    protected Vector2 QUEST_LIST_MIRGIN = new Vector2(31,5);

    /// <summary>
    /// Spacing passed to AddTab when the history tab is appended after the genre tabs, which
    /// happens only in MINE mode.
    /// </summary>
    protected const float HISTORY_TAB_SPACE = 0.0f;
    /// <summary>
    /// SetCookHistory shows at most this many entries, taken from the start of the saved cook
    /// history list.
    /// </summary>
    protected const int HISTORY_MAX_NUM = 15;

    /// <summary>  [MenuRecipeView] 依頼タブのターゲットリストの高さ </summary>
    protected const float QUEST_TARGET_HEIGHT = 220f;

    /// <summary>
    /// Protect Constants.
    /// </summary>
    /// <summary>ページ分割にする閾値.</summary>
    protected const int PAGE_BREAK_THRESHORD = 30;
    /// <summary>リストに並べるアイテムの横方向の有効幅</summary>
    protected const float RECIPE_ITEM_WIDTH = 420.0f;

    /// <summary>
    /// Chooses the list builder, the row prefab, the tab set and the tap behaviour. Show sets MINE,
    /// ShowOtherRecipe sets OTHERS, ShowMyRecipesForComposition sets COMPOSITION and
    /// ShowNormalQuestRecipe sets QUEST.
    /// </summary>
    protected enum TYPE
    {
        MINE,
        OTHERS,
        COMPOSITION,
        QUEST,
    }

    /// <summary>
    /// SetupTabMenu instantiates this prefab every time the view is shown and attaches it under the
    /// AnchorTabMenu child.
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object m_prefabTabMenu;
    /// <summary>
    /// Row prefab for COMPOSITION and QUEST. OTHERS uses m_prefabOtherItem and MINE uses
    /// m_prefabItemFavoriteTab, as chosen in SetTabFunc.
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object m_prefabItem;
    [SerializeField]
    protected UnityEngine.Object m_prefabOtherItem;
    /// <summary>
    /// Popup that ShowOpenRequirement instantiates under a locked row's mask to show the unlock
    /// condition.
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object m_prefabMsg;
    [SerializeField]
    protected UnityEngine.Object m_prefabItemFavoriteTab;

    protected TabMenuView m_tabMenu = null;
    protected UIScrollList m_list = null;
    /// <summary>
    /// NONE means no list has been built for any tab yet. SetTabFunc returns early when asked for
    /// the tab already shown, and it skips saving the old position while the value is NONE.
    /// </summary>
    protected Menu.CATEGORY m_currentTab;
    /// <summary>
    /// Only Show sets this, and the other modes set it to null, which makes IsServedRecipe return
    /// false for every recipe.
    /// </summary>
    protected int[] m_servedRecipeIDs;
    protected TYPE m_type;
    /// <summary>
    /// Recipe IDs listed in OTHERS mode. SetOtherRecipeList and GetOtherRecipeDefaultTab search it
    /// with Contains, so it must be set before either of them runs.
    /// </summary>
    protected int[] m_otherRecipeIDs;
    protected ScrollMenuHelper2 m_helper;
    /// <summary>
    /// Item count from the last list builder that reached its count step. SetTab reads it after
    /// SetTabFunc and shows the butler message when it is zero.
    /// </summary>
    protected int m_itemNum = 0;
    /// <summary>
    /// The one requirement popup that may be open at a time, or null. HideOpenRequirement destroys
    /// it and clears the field.
    /// </summary>
    protected GameObject m_msgObj;
    /// <summary>
    /// Passed to RecipeInfo.IsCookedWith to decide locks and messages. Show and
    /// ShowNormalQuestRecipe take it from the caller, ShowOtherRecipe uses 0 and
    /// ShowMyRecipesForComposition uses int.MaxValue.
    /// </summary>
    protected int m_counterCategoryParam;
    /// <summary>
    /// Maps an unknown recipe ID to the name of a quest that rewards it. The MINE and QUEST list
    /// builders rebuild it and ShowOpenRequirement reads it. Only the QUEST version of the table
    /// can hold null names.
    /// </summary>
    protected Dictionary<int, string> m_unknownRecipeToQuestNameTbl;
    protected int m_nQuestID;
    /// <summary>
    /// IDs of quest recipes whose progress has reached 100. SetRecipeListForNormalQuest rebuilds
    /// it, and SetupRecipeItem and ShowOpenRequirement use it to style those rows and pick their
    /// message.
    /// </summary>
    protected List<int> m_clearedRecipeIDs;

    protected bool IsOthers
    {
        get
        {
            return m_type == TYPE.OTHERS;
        }
    }

    /// <summary>
    /// OnSelected sets this just before it raises TAP_RECIPE_ITEM, so listeners of that event can
    /// read which recipe was tapped.
    /// </summary>
    public int LastSelectedRecipeID { get; private set; }

    /// <summary>
    /// Pages of the current tab only, each a list of at most PAGE_BREAK_THRESHORD recipes. A paged
    /// list build replaces it, and PageSwitchNext and PageSwitchPrev read it.
    /// </summary>
    protected List<List<RecipeInfo>> m_tabPageInfos = null;
    /// <summary>
    /// Both arrays have 8 slots indexed by (int)RECIPE_GENRE, so every genre used as an index must
    /// cast to a value below 8. ShowFunc sets every total to 1 and restores each current page from
    /// the bookmark. A paged build then sets the real total.
    /// </summary>
    protected int[] m_arnAllPageNum = null;
    protected int[] m_arnCurrentPageNum = null;

    /// <summary>
    /// Holds the last tab, the scroll position for each tab and page, and the current page of each
    /// genre. MINE and COMPOSITION keep theirs in GameWork so it survives closing the menu, while
    /// OTHERS and QUEST create a new one on each show.
    /// </summary>
    protected Bookmark m_bookmark = null;

    // スクロールリスト更新
    protected void Update()
    {
        // The helper is null while the view is hidden and briefly while tabs or pages are rebuilt,
        // so the per-frame update runs only while a list exists.
        if (m_helper != null)
        {
            m_helper.Update();
        }
    }

    /// <summary>
    /// Entry point for MINE mode. The served IDs mark rows with the served icon, and the genre
    /// picks the first tab. GENRE_NONE or any unlisted genre reopens the tab saved in the bookmark.
    /// </summary>
    public void Show(int counter_category_param, int[] served_recipe_ids, RECIPE_GENRE genre)
    {
        // ブックマーク
        {
            // Looked up under MY_RECIPE and registered on first use, so later openings get the
            // same instance back with its tab, positions and pages.
            m_bookmark = (GameWork.Bookmark(Menu.TYPE.MY_RECIPE) as Bookmark);
            if (m_bookmark == null)
            {
                m_bookmark = new Bookmark();
                GameWork.SetBookmark(Menu.TYPE.MY_RECIPE, m_bookmark);
            }
        }

        m_type = TYPE.MINE;
        m_otherRecipeIDs = null;
        m_counterCategoryParam = counter_category_param;
        m_servedRecipeIDs = served_recipe_ids;
        // Maps each genre to its tab the same way TabToRecipeGenre maps back. GENRE_NUM goes to
        // the favorite tab, so the two methods stay consistent with each other.
        switch (genre)
        {
            case RECIPE_GENRE.GENRE_JAPANESE:
                m_currentTab = Menu.CATEGORY.RECIPE_JAPANESE;
                break;
            case RECIPE_GENRE.GENRE_EUROPEAN:
                m_currentTab = Menu.CATEGORY.RECIPE_EUROPEAN;
                break;
            case RECIPE_GENRE.GENRE_CHINA:
                m_currentTab = Menu.CATEGORY.RECIPE_CHINESE;
                break;
            case RECIPE_GENRE.GENRE_OTHER:
                m_currentTab = Menu.CATEGORY.RECIPE_ETC;
                break;
            case RECIPE_GENRE.GENRE_DRINK:
                m_currentTab = Menu.CATEGORY.RECIPE_DRINK;
                break;
            case RECIPE_GENRE.GENRE_MATERIAL:
                m_currentTab = Menu.CATEGORY.RECIPE_MATERIAL;
                break;
            case RECIPE_GENRE.GENRE_NUM:
                m_currentTab = Menu.CATEGORY.RECIPE_FAVORITE;
                break;
            case RECIPE_GENRE.GENRE_NONE:
            default:
                m_currentTab = m_bookmark.category;
                break;
        }
        // A bookmark whose category was saved as NONE would leave the menu with no tab, so
        // Japanese is used in that case.
        if (m_currentTab == Menu.CATEGORY.NONE)
        {
            m_currentTab = Menu.CATEGORY.RECIPE_JAPANESE;
        }
        ShowFunc();
    }

    /// <summary>
    /// Entry point for OTHERS mode. Only recipes whose IDs are in recipe_ids are listed, and there
    /// is no favorite tab, history tab or page splitting.
    /// </summary>
    public void ShowOtherRecipe(int[] recipe_ids)
    {
        m_type = TYPE.OTHERS;
        m_otherRecipeIDs = recipe_ids;
        m_counterCategoryParam = 0;
        m_servedRecipeIDs = null;
        // Must run after m_otherRecipeIDs is set on the line above, because it counts the matching
        // recipes in each genre. For example, if the IDs match only drink recipes, the drink tab
        // opens first.
        m_currentTab = GetOtherRecipeDefaultTab();

        // ブックマーク : このメニューにブックマーク機能無し

        m_bookmark = new Bookmark();
        // The fresh bookmark is never stored, so scroll positions in this mode last only until the
        // view is shown again.
        ShowFunc();
    }

    /// <summary>
    /// Entry point for COMPOSITION mode. It keeps its own bookmark under COMPOSITION_PW_SELECTBASE,
    /// separate from the one MINE mode uses.
    /// </summary>
    public void ShowMyRecipesForComposition()
    {
        // ブックマーク
        {
            m_bookmark = (GameWork.Bookmark(Menu.TYPE.COMPOSITION_PW_SELECTBASE) as Bookmark);
            if (m_bookmark == null)
            {
                m_bookmark = new Bookmark();
                GameWork.SetBookmark(Menu.TYPE.COMPOSITION_PW_SELECTBASE, m_bookmark);
            }
        }

        m_type = TYPE.COMPOSITION;
        m_otherRecipeIDs = null;
        // int.MaxValue is the counter parameter passed to IsCookedWith for every row in this mode.
        m_counterCategoryParam = int.MaxValue;
        m_servedRecipeIDs = null;
        // On first use this is RECIPE_JAPANESE, from the Bookmark field initializer.
        m_currentTab = m_bookmark.category;
        ShowFunc();
    }

    /// <summary> 通常クエストから呼ばれるメニュー表示 </summary>
    /// <param name="counter_category_param">カウンターカテゴリーパラメーター</param>
    /// <param name="quest_id">クエストID</param>
    public void ShowNormalQuestRecipe(int counter_category_param, int quest_id)
    {
        // m_currentTab is not assigned here, so it keeps its previous value. SetupTabMenu turns
        // NONE into Japanese, and that tab keys the bookmark positions even though the quest list
        // does not depend on it.
        m_type = TYPE.QUEST;
        m_counterCategoryParam = counter_category_param;
        m_bookmark = new Bookmark();
        m_nQuestID = quest_id;
        ShowFunc();
    }

    /// <summary>
    /// 表示処理
    /// </summary>
    protected virtual void ShowFunc()
    {
        // The object is activated before the list is built because AllocItem starts coroutines,
        // and Unity does not start coroutines on an inactive object.
        gameObject.SetActive(true);

        // Eight slots, indexed by genre. Every tab starts on one page until its list build counts
        // the real pages.
        m_arnAllPageNum = new int[8];
        m_arnCurrentPageNum = new int[8];

        for (var i = 0; i < 8; i++)
        {
            m_arnAllPageNum[i] = 1;

            int nNum;
            // Restores the page each genre was on when the bookmark was last saved, or page 0 if
            // nothing was saved. A page past the new total is reset to 0 during the list build.
            if (m_bookmark.m_dicCurrentPageNums.TryGetValue((Restaurant.RECIPE_GENRE)i, out nNum))
            {
                m_arnCurrentPageNum[i] = nNum;
            }
            else
            {
                m_arnCurrentPageNum[i] = 0;
            }
        }

        // Must run before SetTab, because SetTab and the list builders use m_tabMenu and m_list,
        // which SetupTabMenu assigns.
        SetupTabMenu();
        m_msgObj = null;
        // Both children must exist under this view. FindChild returns null for a missing child,
        // and the .gameObject access would then throw.
        var btnComposition = transform.FindChild("BtnComposition").gameObject;
        var expComposition = transform.FindChild("ExpComposition").gameObject;
        switch (m_type)
        {
            case TYPE.MINE:
                btnComposition.gameObject.SetActive(true);
                expComposition.gameObject.SetActive(false);
                break;

            case TYPE.OTHERS:
                btnComposition.gameObject.SetActive(false);
                expComposition.gameObject.SetActive(false);
                break;

            case TYPE.COMPOSITION:
                btnComposition.gameObject.SetActive(false);
                expComposition.gameObject.SetActive(true);
                break;

            case TYPE.QUEST:
                btnComposition.gameObject.SetActive(false);
                expComposition.gameObject.SetActive(false);
                break;

            default:
                DebugUtil.LogError("MenuRecipeView/ShowFunc: unsupported type -> " + m_type);
                break;
        }

        // m_currentTab is set to NONE before SetTab so that SetTabFunc does not return early when
        // the saved tab is the same one, and so that it does not save a position for a helper that
        // belongs to an earlier show.
        var tab = m_currentTab;
        m_currentTab = Menu.CATEGORY.NONE;
        SetTab(tab);
    }

    /// <summary>
    /// Saves the bookmark state, disposes the list and deactivates the view, then raises CLOSE. If
    /// the view is already inactive it does nothing and raises no event.
    /// </summary>
    public void Hide()
    {
        // キャッシュの時にiPhoneへ通知が飛んで
        // 閉じないとメニューに戻れなくなるのを対策
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }

        // The popup is closed first because it is a child of a row that the helper is about to
        // dispose.
        HideOpenRequirement();

        // Positions are saved only while a list exists. After a list is built, m_currentTab is
        // never NONE, so the NONE check guards only the time before the first SetTab.
        if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null)
        {
            m_bookmark.category = m_currentTab;

            // The history tab has no genre and no pages, so only its position entry is reset to 0,
            // which makes it reopen at the top.
            if (m_currentTab == Menu.CATEGORY.RECIPE_HISTORY)
            {
                m_bookmark.positions[Menu.CATEGORY.RECIPE_HISTORY, 0] = 0.0f;
            }
            else
            {
                RECIPE_GENRE recipe_genre = TabToRecipeGenre( m_currentTab );
                // Position is stored under the tab and the genre's current page. For example,
                // leaving page 2 of the Japanese tab at offset 340 stores 340 under
                // (RECIPE_JAPANESE, 1).
                m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[(int)recipe_genre]] = m_helper.LastPos();
                // The history position is reset here too, so history always opens at the top
                // whichever tab was last shown.
                m_bookmark.positions[Menu.CATEGORY.RECIPE_HISTORY, 0] = 0.0f;
                // The dictionary is created if a bookmark somehow has none, and the current page
                // is then added or overwritten. This is the same save logic as in SetTabFunc and
                // the page switches.
                if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(recipe_genre))
                {
                    m_bookmark.m_dicCurrentPageNums[recipe_genre] = m_arnCurrentPageNum[(int)recipe_genre];
                }
                else
                {
                    if (m_bookmark.m_dicCurrentPageNums == null)
                    {
                        m_bookmark.m_dicCurrentPageNums = new Dictionary<RECIPE_GENRE, int>();
                    }
                    m_bookmark.m_dicCurrentPageNums.Add(recipe_genre, m_arnCurrentPageNum[(int)recipe_genre]);
                }
            }
        }

        if (m_helper != null)
        {
            // Disposing the helper presumably releases its rows, which calls ReleaseItem to unload
            // each row's texture.
            m_helper.Dispose();
            m_helper = null;
        }

        gameObject.SetActive(false);
        // Listeners are told only after the view is inactive, so they see it as already closed.
        NotifyUIEvent(UI_EVENT.CLOSE);
    }

    /// <summary>
    /// Maps each genre tab event to its tab. Every event, including ones not matched here, is then
    /// forwarded through NotifyUIEvent so that outer listeners also receive it.
    /// </summary>
    protected void TabMenuListener(UI_EVENT ui_event)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_TAB_RECIPE_JAPANESE:
                SetTab(Menu.CATEGORY.RECIPE_JAPANESE);
                break;

            case UI_EVENT.TAP_TAB_RECIPE_EUROPEAN:
                SetTab(Menu.CATEGORY.RECIPE_EUROPEAN);
                break;

            case UI_EVENT.TAP_TAB_RECIPE_CHINESE:
                SetTab(Menu.CATEGORY.RECIPE_CHINESE);
                break;

            case UI_EVENT.TAP_TAB_RECIPE_ETC:
                SetTab(Menu.CATEGORY.RECIPE_ETC);
                break;

            case UI_EVENT.TAP_TAB_RECIPE_DRINK:
                SetTab(Menu.CATEGORY.RECIPE_DRINK);
                break;

            case UI_EVENT.TAP_TAB_RECIPE_MATERIAL:
                SetTab(Menu.CATEGORY.RECIPE_MATERIAL);
                break;

            case UI_EVENT.TAP_TAB_RECIPE_HISTORY:
                SetTab(Menu.CATEGORY.RECIPE_HISTORY);
                break;

            case UI_EVENT.TAP_TAB_RECIPE_FAVORITE:
                SetTab(Menu.CATEGORY.RECIPE_FAVORITE);
                break;
        }

        NotifyUIEvent(ui_event);
    }

    /// <summary>
    /// Builds a new tab menu for the current mode. It must run before any SetTab because it assigns
    /// m_tabMenu and m_list. A NONE current tab becomes Japanese here so the menu opens with a tab
    /// selected.
    /// </summary>
    protected void SetupTabMenu()
    {
        if (m_currentTab == Menu.CATEGORY.NONE)
        {
            m_currentTab = Menu.CATEGORY.RECIPE_JAPANESE;
        }

        // レシピ展開時間短縮のためタブメニュー内にタブ部分を展開
        var obj = Instantiate(m_prefabTabMenu, Vector3.zero, Quaternion.identity) as GameObject;
        // The instance is attached under AnchorTabMenu on each show.
        GameObjectUtil.Attatch(obj, transform.FindChild("AnchorTabMenu").gameObject);

        // QUEST keeps tabs null, so the tab menu is shown without genre tabs, and keeps the CLOSE
        // button and no subtitle.
        var tabs = (Menu.CATEGORY[])null;
        var type = ModMenuBtn.BUTTON_TYPE.CLOSE;
        var subMenuTitleText = (string)null;
        switch (m_type)
        {
            case TYPE.MINE:
                tabs = new Menu.CATEGORY[]
                {
                    Menu.CATEGORY.RECIPE_JAPANESE,
                    Menu.CATEGORY.RECIPE_EUROPEAN,
                    Menu.CATEGORY.RECIPE_CHINESE,
                    Menu.CATEGORY.RECIPE_ETC,
                    Menu.CATEGORY.RECIPE_DRINK,
                    Menu.CATEGORY.RECIPE_MATERIAL,
                    Menu.CATEGORY.RECIPE_FAVORITE,
                };
                break;

            case TYPE.OTHERS:
                tabs = new Menu.CATEGORY[]
                {
                    Menu.CATEGORY.RECIPE_JAPANESE,
                    Menu.CATEGORY.RECIPE_EUROPEAN,
                    Menu.CATEGORY.RECIPE_CHINESE,
                    Menu.CATEGORY.RECIPE_ETC,
                    Menu.CATEGORY.RECIPE_DRINK,
                    Menu.CATEGORY.RECIPE_MATERIAL,
                };
                break;

            case TYPE.COMPOSITION:
                tabs = new Menu.CATEGORY[]
                {
                    Menu.CATEGORY.RECIPE_JAPANESE,
                    Menu.CATEGORY.RECIPE_EUROPEAN,
                    Menu.CATEGORY.RECIPE_CHINESE,
                    Menu.CATEGORY.RECIPE_ETC,
                    Menu.CATEGORY.RECIPE_DRINK,
                };
                // Composition uses a return button and a subtitle taken from the text table
                // instead of the default close button.
                type = ModMenuBtn.BUTTON_TYPE.RETURN;
                subMenuTitleText = TextResource.GetText(655366u);
                break;

            case TYPE.QUEST:
                // With no tab column in QUEST mode, the anchor's x is moved to 0 so the menu lines
                // up with the quest text box.
                var anchorTabMenu = transform.FindChild("AnchorTabMenu").gameObject;
                var localPos = anchorTabMenu.transform.localPosition;
                localPos.x = 0;
                anchorTabMenu.transform.localPosition = localPos;
                break;
        }

        // Cache TabMenu Component for perfomance reason
        m_tabMenu = obj.GetComponent<TabMenuView>();

        // In QUEST mode a text box holding the quest description is created and passed into Show,
        // which places it in the menu, with its height fixed at QUEST_TARGET_HEIGHT.
        if (m_type == TYPE.QUEST)
        {
            ModTextBoxWithMemo.Param param = new ModTextBoxWithMemo.Param();
            param.text = TextResource.GetQuestDescription(m_nQuestID);
            param.height = QUEST_TARGET_HEIGHT;
            param.width = MENU_WIDTH;
            param.align = ModTextBoxWithMemo.ALIGN.LEFT;
            param.listMargin = QUEST_LIST_MIRGIN;
            param.memoMargin = QUEST_MEMO_MIRGIN;
            param.windowMargin = QUEST_WINDOW_MIRGIN;
            param.scrollbar_shift = 2;

            var _module = ModuleFactory.Create(Module.TYPE.TEXE_BOX_WITH_MEMO, param, gameObject) as ModTextBoxWithMemo;
            m_tabMenu.Show(m_currentTab, tabs, TabMenuListener, MENU_WIDTH, MENU_HEIGHT, subMenuTitleText, type, _module);
        }
        else
        {
            m_tabMenu.Show(m_currentTab, tabs, TabMenuListener, MENU_WIDTH, MENU_HEIGHT, subMenuTitleText, type);
        }

        if (m_type == TYPE.COMPOSITION)
        {
            // メニューのベースカラーを変更する :
            m_tabMenu.SetBaseColor(MenuParams.MenuBaseColorComposition);
        }

        // Every ScrollMenuHelper2 made later in SetTabFunc or the page switches is built on this
        // list.
        m_list = m_tabMenu.ScrollList;

        // スクロール時にメッセージを隠す処理
        m_list.SetScrollingDelegate(() => { HideOpenRequirement(); });

        // The history tab exists only in MINE mode and starts selected when the restored tab is
        // history.
        if (m_type == TYPE.MINE)
        {
            m_tabMenu.AddTab(Menu.CATEGORY.RECIPE_HISTORY, m_currentTab == Menu.CATEGORY.RECIPE_HISTORY, HISTORY_TAB_SPACE);
        }
    }

    /// <summary>
    /// Switches to a tab, closes any popup and then shows the butler message when the new list is
    /// empty. When the tab is already current, SetTabFunc returns at once and m_itemNum keeps its
    /// earlier value.
    /// </summary>
    protected void SetTab(Menu.CATEGORY tab)
    {
        SetTabFunc(tab);

        HideOpenRequirement();

        if (m_itemNum == 0)
        {
            // Text for an empty list. QUEST mode, and MINE genre tabs other than history and
            // favorite, keep this default. Other OTHERS lists, MINE history and favorite, and
            // composition each get their own text.
            uint text_id = 327683u;
            switch (m_type)
            {
                case TYPE.MINE:
                    if (tab == Menu.CATEGORY.RECIPE_HISTORY || tab == Menu.CATEGORY.RECIPE_FAVORITE)
                    {
                        text_id = 7u;
                    }
                    break;

                case TYPE.OTHERS:
                    text_id = 7u;
                    break;

                case TYPE.COMPOSITION:
                    text_id = 655364u;
                    break;
            }
            m_tabMenu.ShowButlerMessage(TextResource.GetText(text_id));
        }
        else
        {
            m_tabMenu.HideButlerMessage();
        }
    }

    /// <summary>
    /// Saves the old tab's position and page, builds a new helper for the new tab at its saved
    /// position, then calls the list builder for the mode.
    /// </summary>
    protected virtual void SetTabFunc(Menu.CATEGORY tab)
    {
        if (m_currentTab == tab) { return; }

        // 旧タブでのリスト位置を保持
        if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null)
        {
            // Same save rule as Hide: history has no genre or page, and its position is always
            // reset to 0.
            if (m_currentTab == Menu.CATEGORY.RECIPE_HISTORY)
            {
                m_bookmark.positions[Menu.CATEGORY.RECIPE_HISTORY, 0] = 0.0f;
            }
            else
            {
                RECIPE_GENRE recipe_genre = TabToRecipeGenre(m_currentTab);
                m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[(int)recipe_genre]] = m_helper.LastPos();
                m_bookmark.positions[Menu.CATEGORY.RECIPE_HISTORY, 0] = 0.0f;
                if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(recipe_genre))
                {
                    m_bookmark.m_dicCurrentPageNums[recipe_genre] = m_arnCurrentPageNum[(int)recipe_genre];
                }
                else
                {
                    if (m_bookmark.m_dicCurrentPageNums == null)
                    {
                        m_bookmark.m_dicCurrentPageNums = new Dictionary<RECIPE_GENRE, int>();
                    }
                    m_bookmark.m_dicCurrentPageNums.Add(recipe_genre, m_arnCurrentPageNum[(int)recipe_genre]);
                }
            }
        }

        m_currentTab = tab;
        // Stops LoadAndAttachImage coroutines that are still running for the old rows before the
        // helper that owns those rows is disposed.
        StopAllCoroutines();
        if (m_helper != null)
        {
            m_helper.Dispose();
            m_helper = null;
        }

        // In QUEST mode the Title child under ModMenuTitle is made visible and the NORMAL category
        // title is used instead of a genre title.
        if (m_type == TYPE.QUEST)
        {
            var titlemsg = GetComponentInChildren<ModMenuTitle>();
            var message = titlemsg.transform.FindChild("Title");
            message.gameObject.SetActive(true);
            m_tabMenu.SetTitle(Menu.CATEGORY.NORMAL);
        }
        else
        {
            m_tabMenu.SetTitle(tab);
        }

        // COMPOSITION and QUEST keep the default prefab and cache key. OTHERS and MINE each swap
        // to their own, and MINE's prefab includes the favorite button.
        UnityEngine.Object prefab = m_prefabItem;
        MenuItemCache.KEY cacheKey = MenuItemCache.KEY.RECIPE_MINE;
        if (IsOthers)
        {
            prefab = m_prefabOtherItem;
            cacheKey = MenuItemCache.KEY.RECIPE_OTHERS;
        }
        if (m_type == TYPE.MINE)
        {
            prefab = m_prefabItemFavoriteTab;
            cacheKey = MenuItemCache.KEY.RECIPE_MINE_FAVORITE_TAB;
        }

        // History is never paged, so its position is always read from page slot 0.
        if(m_currentTab == Menu.CATEGORY.RECIPE_HISTORY)
        {
            // [menu.array length][item.original width][item.offset]
            m_helper = new ScrollMenuHelper2(prefab, cacheKey, m_list, m_bookmark.positions[tab, 0], 8, RECIPE_ITEM_WIDTH, 156);
        }
        else
        {
            // [menu.array length][item.original width][item.offset]
            RECIPE_GENRE recipe_genre = TabToRecipeGenre(m_currentTab);
            // The starting offset comes from the bookmark for this tab and its current page, which
            // puts the list back where the player left it.
            m_helper = new ScrollMenuHelper2(prefab, cacheKey, m_list, m_bookmark.positions[tab, m_arnCurrentPageNum[(int)recipe_genre]], 8, RECIPE_ITEM_WIDTH, 156);
        }
        // Handlers are registered before the list builder queues items. Rows are filled by
        // CreateItem after a delay, get their textures loaded in AllocItem and unloaded in
        // ReleaseItem.
        m_helper.SetAllocHandler(AllocItem);
        m_helper.SetReleaseHandler(ReleaseItem);
        m_helper.SetDelayCreateItem(CreateItem);

        switch (m_type)
        {
            case TYPE.MINE:
                SetMyRecipeList();
                break;

            case TYPE.OTHERS:
                SetOtherRecipeList();
                break;

            case TYPE.COMPOSITION:
                SetRecipeListForComposition();
                break;

            case TYPE.QUEST:
                SetRecipeListForNormalQuest();
                break;

            default:
                DebugUtil.LogError("MenuRecipeView/SetTabFunc: unsupported type -> " + m_type);
                break;
        }
    }

    /// <summary>
    /// Reverses the genre mapping in Show. History and any other tab not listed return GENRE_NONE,
    /// and favorite returns GENRE_NUM, which is also used as an index into the page arrays.
    /// </summary>
    protected RECIPE_GENRE TabToRecipeGenre(Menu.CATEGORY tab)
    {
        var genre = RECIPE_GENRE.GENRE_NONE;
        switch (tab)
        {
            case Menu.CATEGORY.RECIPE_JAPANESE:
                genre = RECIPE_GENRE.GENRE_JAPANESE;
                break;

            case Menu.CATEGORY.RECIPE_EUROPEAN:
                genre = RECIPE_GENRE.GENRE_EUROPEAN;
                break;

            case Menu.CATEGORY.RECIPE_CHINESE:
                genre = RECIPE_GENRE.GENRE_CHINA;
                break;

            case Menu.CATEGORY.RECIPE_ETC:
                genre = RECIPE_GENRE.GENRE_OTHER;
                break;

            case Menu.CATEGORY.RECIPE_DRINK:
                genre = RECIPE_GENRE.GENRE_DRINK;
                break;

            case Menu.CATEGORY.RECIPE_MATERIAL:
                genre = RECIPE_GENRE.GENRE_MATERIAL;
                break;

            case Menu.CATEGORY.RECIPE_FAVORITE:
                genre = RECIPE_GENRE.GENRE_NUM;
                break;
        }
        return genre;
    }

    /// <summary>
    /// Lists the player's recipes for the current genre in three groups: known recipes, unknown
    /// recipes that unlock at the next level above the player, and unknown recipes that a pending
    /// quest rewards. It splits them into pages when there are more than PAGE_BREAK_THRESHORD.
    /// </summary>
    protected virtual void SetMyRecipeList()
    {
        var tbl = RestaurantWork.Instance.GetRecipeDictionary();
        // With no recipe table, the builder returns before assigning m_itemNum, so it keeps its
        // earlier value.
        if (tbl == null)
        {
            m_tabMenu.HidePageSwitchButton();
            return;
        }

        if (m_currentTab == Menu.CATEGORY.RECIPE_HISTORY)
        {
            m_tabMenu.HidePageSwitchButton();
            SetCookHistory();
            return;
        }

        var genre = TabToRecipeGenre( m_currentTab );

        // The table must be built before questUnknowns is counted, because the query reads this
        // field lazily when it is enumerated.
        m_unknownRecipeToQuestNameTbl = CreateUnknownRecipeToQuestNameTbl(genre);
        var knowns = tbl.Values.Where(info => info.genre == genre).Where(info => info.known == true).ToList();
        var unknowns = tbl.Values.Where(info => info.genre == genre).Where(info => info.known == false);
        // Only unknown recipes above the player's level are kept, and they are ordered by limit
        // level. For example, at level 10 with locked recipes at levels 12, 12 and 15,
        // nextLimitLevel becomes 12 and only the two level 12 recipes are listed.
        var unknownsWithLevel = unknowns.Where(info => info.limit_level > UserData.GetLevel()).OrderBy(info => info.limit_level);
        var nextLimitLevel = 0;
        if (unknownsWithLevel.Count() > 0)
        {
            nextLimitLevel = unknownsWithLevel.ElementAt(0).limit_level;
        }
        var unknownsWithNextestLevel = unknownsWithLevel.Where(info => info.limit_level == nextLimitLevel);
        var questUnknowns = unknowns.Where(info => m_unknownRecipeToQuestNameTbl.ContainsKey(info.id));
        // The unknown queries are deferred LINQ, so each Count and each later foreach reruns the
        // filter, including the UserData.GetLevel calls. Unknown recipes at or below the player's
        // level that no pending quest rewards are not listed.
        m_itemNum = knowns.Count() + unknownsWithNextestLevel.Count() + questUnknowns.Count();

        // The page buttons are hidden when the list is empty and when it fits on one page. They
        // are shown only on the paged path.
        if (m_itemNum <= 0) { m_tabMenu.HidePageSwitchButton(); return; }

        // ページを分ける必要がなければそのまま表示する
        if (m_itemNum <= PAGE_BREAK_THRESHORD)
        {
            m_tabMenu.HidePageSwitchButton();

            foreach (var recipe in knowns)
            {
                m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
            }
            foreach (var recipe in unknownsWithNextestLevel)
            {
                m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
            }
            foreach (var recipe in questUnknowns)
            {
                m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
            }
            m_helper.RepositionItems();
        }
        // ページの分割が必要そうなので分割して表示する
        else
        {
            // Known recipes fill pages of up to 30, and all unknown recipes then go on one final
            // page of their own. For example, 65 known and 3 unknown give pages of 30, 30, 5 and
            // 3, labelled 1/4.
            m_tabMenu.ShowPageSwitchButton(RECIPE_ITEM_WIDTH, PageSwitchButtonListener);

            m_tabPageInfos = new List<List<RecipeInfo>>();
            var tempList = new List<RecipeInfo>();
            foreach (var recipe in knowns)
            {
                if (tempList.Count < PAGE_BREAK_THRESHORD)
                {
                    tempList.Add(recipe);
                }
                else
                {
                    m_tabPageInfos.Add(tempList);
                    tempList = new List<RecipeInfo>();
                    tempList.Add(recipe);
                }
            }
            // Adds the last partial page of known recipes. It is skipped when there are no known
            // recipes at all.
            if (tempList.Count > 0) { m_tabPageInfos.Add(tempList); }

            // The unknown page is not split by the threshold, so it can hold more than 30 rows.
            tempList = new List<RecipeInfo>();
            foreach (var recipe in unknownsWithNextestLevel)
            {
                tempList.Add(recipe);
            }
            foreach (var recipe in questUnknowns)
            {
                tempList.Add(recipe);
            }
            if (tempList.Count > 0) { m_tabPageInfos.Add(tempList); }

            m_arnAllPageNum[(int)genre] = m_tabPageInfos.Count;
            // A saved page can be past the end when the recipe count has dropped since the
            // bookmark was saved. For example, a saved page 3 with only 2 pages now falls back to
            // page 0.
            if (m_arnCurrentPageNum[(int)genre] >= m_tabPageInfos.Count)
            {
                // 有効で無いページを指していた場合は先頭ページを表示しておく
                m_arnCurrentPageNum[(int)genre] = 0;
            }
            // The label is 1-based. With current page 0 of 4 it reads 1/4.
            m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[(int)genre] + 1) + "/" + m_arnAllPageNum[(int)genre]);

            foreach (var recipe in m_tabPageInfos[m_arnCurrentPageNum[(int)genre]])
            {
                m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
            }
            m_helper.RepositionItems();
        }
    }

    /// <summary>
    /// Lists recipes from the start of the saved cook history, at most HISTORY_MAX_NUM of them.
    /// Zero IDs, and IDs whose recipe info has id 0, are skipped.
    /// </summary>
    protected void SetCookHistory()
    {
        RestaurantLocalSaveData local_save_data = RestaurantWork.Instance.LocalSaveData;
        // m_itemNum is the full history length, not the number of rows added, so the empty message
        // appears only when the history has no entries at all.
        m_itemNum = local_save_data.m_cook_history.Count;
        if (m_itemNum <= 0) { return; }

        int hist_num = Mathf.Min(HISTORY_MAX_NUM, local_save_data.m_cook_history.Count);
        for (int i = 0; i < hist_num; ++i)
        {
            int recipe_id = local_save_data.m_cook_history[i];
            if (recipe_id == 0) { continue; }
            RecipeInfo recipe = RestaurantWork.Instance.GetRecipeInfo(recipe_id);
            if (recipe.id == 0) { continue; }
            m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
        }
        m_helper.RepositionItems();
    }

    /// <summary>
    /// Lists, for the current genre, every recipe whose ID is in m_otherRecipeIDs, all on one page.
    /// Contains is a linear search of that array for each recipe in the table.
    /// </summary>
    protected void SetOtherRecipeList()
    {
        var tbl = RestaurantWork.Instance.GetRecipeDictionary();
        if (tbl == null) { return; }

        var genre = TabToRecipeGenre(m_currentTab);

        var recipes = tbl.Values.Where(info => info.genre == genre).Where(info => m_otherRecipeIDs.Contains(info.id));
        m_itemNum = recipes.Count();

        if (m_itemNum <= 0) { return; }

        foreach (var recipe in recipes)
        {
            m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
        }
        m_helper.RepositionItems();
    }

    protected void SetRecipeListForComposition()
    {
        var tbl = RestaurantWork.Instance.GetRecipeDictionary();
        if (tbl == null)
        {
            m_tabMenu.HidePageSwitchButton();
            return;
        }

        var genre = TabToRecipeGenre( m_currentTab );

        // Keeps known recipes below their level cap whose current level CompositionWork accepts as
        // a power-up base.
        var recipes = tbl.Values.Where(info => info.genre == genre).Where(info => info.known == true).Where(info => info.level < info.level_cap).Where(info => CompositionWork.IsAvailableRecipeLevelForPowerUpBase(info.level));

        m_itemNum = recipes.Count();

        if (m_itemNum <= 0)
        {
            m_tabMenu.HidePageSwitchButton();
            return;
        }

        // Paged the same way as SetMyRecipeList, but with no separate page for unknown recipes,
        // since only known recipes pass the filter.
        if (m_itemNum <= PAGE_BREAK_THRESHORD)
        {
            m_tabMenu.HidePageSwitchButton();

            foreach (var recipe in recipes)
            {
                m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
            }
            m_helper.RepositionItems();
        }
        else
        {
            m_tabMenu.ShowPageSwitchButton(RECIPE_ITEM_WIDTH, PageSwitchButtonListener);

            m_tabPageInfos = new List<List<RecipeInfo>>();

            var tempList = new List<RecipeInfo>();

            foreach (var recipe in recipes)
            {
                if (tempList.Count < PAGE_BREAK_THRESHORD)
                {
                    tempList.Add(recipe);
                }
                else
                {
                    m_tabPageInfos.Add(tempList);
                    tempList = new List<RecipeInfo>();
                    tempList.Add(recipe);
                }
            }

            if (tempList.Count > 0) { m_tabPageInfos.Add(tempList); }

            m_arnAllPageNum[(int)genre] = m_tabPageInfos.Count;
            if (m_arnCurrentPageNum[(int)genre] >= m_tabPageInfos.Count)
            {
                // 有効で無いページを指していた場合は先頭ページを表示しておく
                m_arnCurrentPageNum[(int)genre] = 0;
            }
            m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[(int)genre] + 1) + "/" + m_arnAllPageNum[(int)genre]);

            foreach (var recipe in m_tabPageInfos[m_arnCurrentPageNum[(int)genre]])
            {
                m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
            }
            m_helper.RepositionItems();
        }
    }

    /// <summary>
    /// Lists the recipes attached to the current quest, grouped by progress. The list is built only
    /// for quests that require cooking and have at least one recipe entry.
    /// </summary>
    protected void SetRecipeListForNormalQuest()
    {
        var recipeInfos = new Dictionary<int, RecipeInfo>();
        var clearedRecipeInfos = new Dictionary<int, RecipeInfo>();
        m_clearedRecipeIDs = new List<int>();

        var recipeData = QuestWork.GetQuestData(m_nQuestID).recipe_data;
        if (recipeData.recipeProgress.Count == 0 || recipeData.requireCook == false)
        {
            DebugUtil.Log("SetRecipeListForNormalQuest:This is Normal Quest without Cooking.");
            return;
        }

        foreach (KeyValuePair<int, int> recipeProgress in recipeData.recipeProgress)
        {
            // Progress below 100 puts the recipe in the pending group. 100 or more marks it
            // cleared, and its ID is also kept for styling and for the popup message.
            if (recipeProgress.Value < 100)
            {
                recipeInfos.Add(recipeProgress.Key, RestaurantWork.Instance.GetRecipeInfo(recipeProgress.Key));
            }
            else
            {
                clearedRecipeInfos.Add(recipeProgress.Key, RestaurantWork.Instance.GetRecipeInfo(recipeProgress.Key));
                m_clearedRecipeIDs.Add(recipeProgress.Key);
            }
        }

        // This overload adds every pending recipe to the table and gives a null name to each one
        // no pending quest rewards. So the ContainsKey test below holds for every pending recipe.
        m_unknownRecipeToQuestNameTbl = CreateUnknownRecipeToQuestNameTbl(recipeInfos);
        var knowns = recipeInfos.Values.Where(info => info.known == true);
        var unknowns = recipeInfos.Values.Where(info => info.known == false);
        // Unlike MINE mode, every pending unknown recipe above the player's level is listed,
        // sorted by level, not only those at the next level.
        var unknownsWithLevel = unknowns.Where(info => info.limit_level > UserData.GetLevel()).OrderBy(info => info.limit_level);
        var questUnknowns = unknowns.Where(info => info.limit_level <= UserData.GetLevel()).Where(info => m_unknownRecipeToQuestNameTbl.ContainsKey(info.id));
        var clearedRecipes = clearedRecipeInfos.Values.Select(info => info);
        // Cleared recipes come last, after known, level-locked and quest-locked rows, in that
        // order.
        m_itemNum = knowns.Count() + unknownsWithLevel.Count() + questUnknowns.Count() + clearedRecipes.Count();

        if (m_itemNum <= 0) { return; }

        foreach (var recipe in knowns)
        {
            m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
        }
        foreach (var recipe in unknownsWithLevel)
        {
            m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
        }
        foreach (var recipe in questUnknowns)
        {
            m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
        }
        foreach (var recipe in clearedRecipes)
        {
            m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
        }
        m_helper.RepositionItems();
    }

    /// <summary>
    /// Fills one row from a recipe: icon, name, tap handling and either the OTHERS fields or the
    /// full set of stats, flags, lock mask and favorite button. The order matters because QUEST
    /// handling at the end overrides the lock mask set up earlier.
    /// </summary>
    protected void SetupRecipeItem(RecipeInfo recipe, IUIListObject item)
    {
        // The small negative z places the row slightly in front of its parent, and the rotation is
        // reset.
        item.transform.localPosition = new Vector3(0f, 0f, -0.01f);
        item.transform.localRotation = Quaternion.identity;

        var image = item.transform.Find("Image").GetComponent<SimpleSprite>();

        var container = item.gameObject.GetComponent<UIListItemContainer>();
        // Slot 0 holds the loader and slot 1 the attacher. LoadAndAttachImage and ReleaseItem read
        // the slots by these positions.
        container.Data = new object[] {
            new TextureLoader(ResourceMgr, recipe.ui_tex_id),
            new TextureAttacher(image),
        };

        var recipe_name = item.transform.FindChild("Name").GetComponent<SpriteTextAdjuster>();
        recipe_name.Text = TextResource.GetRecipeName(recipe.id);

        // レシピボタンを登録
        var recipe_btn = item.transform.FindChild("Base").GetComponent<UIButton>();
        recipe_btn.SetInputDelegate(delegate(ref POINTER_INFO ptr)
        {
            // Taps are ignored while the helper is not ready.
            if (m_helper != null && m_helper.IsReady == false)
            {// アイテムをタップ出来るかどうか
                return;
            }
            if (ptr.evt == recipe_btn.whenToInvoke)
            {
                OnSelected(recipe.id);
            }
        });

        // OTHERS rows show revive as the cost and only the rarity. They return here before any of
        // the lock, favorite or quest handling.
        if (IsOthers)
        {
            var cost_num = item.transform.FindChild("CostNum").GetComponent<UINumber>();
            cost_num.Value = recipe.revive;

            var rarity = item.transform.FindChild("RarityBase").GetComponent<PackedSprite>();
            rarity.gameObject.SetActive(true);
            rarity.PlayAnim(MenuParams.RecipeRarityLabel(recipe.rarelity));

            return;
        }

        var create_num = item.transform.FindChild("CreateNum").GetComponent<SpriteText>();
        create_num.Text = string.Format(TextResource.GetText(10u), recipe.unit);

        var cost_num_ = item.transform.FindChild("CostNum").GetComponent<UINumber>();
        // The cost is shown as a negative value and the price as a positive one.
        cost_num_.Value = -RestaurantWork.Instance.CalcRecipeCost(recipe);

        var price_num_ = item.transform.FindChild("PriceNum").GetComponent<UINumber>();
        price_num_.Value = RestaurantWork.Instance.CalcRecipePrice(recipe);

        var level = item.transform.FindChild("Level").GetComponent<UINumber>();
        level.SetValue(recipe.level);

        var level_max = item.transform.FindChild("LevelMax").GetComponent<UINumber>();
        level_max.SetUnsignedValue(recipe.level_cap);

        var taste_num_ = item.transform.FindChild("TasteNum").GetComponent<UINumber>();
        taste_num_.SetValue(Mathf.FloorToInt((float)RestaurantWork.Instance.CalcRecipeDeliciousnessByLevel(recipe, recipe.level)));

        var rarity_ = item.transform.FindChild("RarityBase").GetComponent<PackedSprite>();
        rarity_.gameObject.SetActive(true);
        rarity_.PlayAnim(MenuParams.RecipeRarityLabel(recipe.rarelity));

        var new_icon = item.transform.FindChild("NewIcon").gameObject;
        GameObjectUtil.SetFakeVisible(new_icon, recipe.new_flg);
        var ichi_icon = item.transform.FindChild("RecommendIcon").gameObject;
        var recommend_ids = RestaurantWork.Instance.PopularRecipes;
        bool recommend_flg = recommend_ids != null && recommend_ids.Contains(recipe.id);
        GameObjectUtil.SetFakeVisible(ichi_icon, recommend_flg);
        var served_icon = item.transform.FindChild("ServedIcon").gameObject;
        GameObjectUtil.SetFakeVisible(served_icon, IsServedRecipe(recipe.id));
        var tens_ = item.transform.FindChild("BackW").GetComponent<PackedSprite>();
        var one_ = item.transform.FindChild("BackH").GetComponent<PackedSprite>();
        var position_num = item.transform.FindChild("PosNum").GetComponent<SpriteText>();
        // The count label and its two backgrounds appear only when nums is at least 2 and the mode
        // is not QUEST. For example, nums 3 shows "3" through text 10.
        bool point = recipe.nums >= 2 && !(m_type == TYPE.QUEST);
        if (point)
        {
            position_num.Text = string.Format(TextResource.GetText(10u), recipe.nums);
        }

        GameObjectUtil.SetFakeVisible(tens_.gameObject, point);
        GameObjectUtil.SetFakeVisible(one_.gameObject, point);
        GameObjectUtil.SetFakeVisible(position_num.gameObject, point);

        var tmp_recipe = recipe;
        var btn_mask = item.transform.FindChild("LockMask").GetComponent<UIButton>();
        var lock_icon = item.transform.FindChild("LockMask/LockIcon").GetComponent<PackedSprite>();
        // A row is locked when the recipe is unknown or when IsCookedWith rejects
        // m_counterCategoryParam.
        bool is_lock = (recipe.known == false || !recipe.IsCookedWith(m_counterCategoryParam));
        if (is_lock)
        {
            btn_mask.SetInputDelegate(delegate(ref POINTER_INFO ptr)
            {
                if (m_helper != null && m_helper.IsReady == false)
                {// アイテムをタップ出来るかどうか
                    return;
                }
                if (ptr.evt == btn_mask.whenToInvoke)
                {
                    ToggleOpenRequirement(btn_mask.gameObject, tmp_recipe);
                    Sound.PlaySe( "SE_HEAD_UP" , 0.0f);
                }
            });

            if (recipe.known)
            {
                // A known recipe that fails the cookware check gets a fully transparent mask, so
                // the row looks normal but a tap on it still opens the requirement popup. Unknown
                // recipes get an opaque mask.
                btn_mask.SetColor(new Color(btn_mask.color.r, btn_mask.color.g, btn_mask.color.b, 0.0f));
            }
            else
            {
                btn_mask.SetColor(new Color(btn_mask.color.r, btn_mask.color.g, btn_mask.color.b, 1.0f));
            }
        }
        else
        {
            // The delegate is set to null so that no tap handler set earlier on this row object is
            // left in place.
            btn_mask.SetInputDelegate(null);
        }
        GameObjectUtil.SetFakeVisible(btn_mask.gameObject, is_lock);
        GameObjectUtil.SetFakeVisible(lock_icon.gameObject, is_lock);

        // お気に入りボタンの設定(自分のレシピのみ)
        if (m_type == TYPE.MINE)
        {
            // The favorite toggle appears only on unlocked rows in MINE mode. Its state comes from
            // UserData's favorite list.
            Transform favoriteBtnTrans = item.transform.FindChild("ToFavoriteBtn");

            if (is_lock)
            {
                favoriteBtnTrans.gameObject.SetActive(false);
            }
            else
            {
                favoriteBtnTrans.gameObject.SetActive(true);

                UIStateToggleBtn uiFavoriteBtn = favoriteBtnTrans.FindChild("Btn").GetComponent<UIStateToggleBtn>();
                PackedSprite imgFavoriteBtn = favoriteBtnTrans.FindChild("Image").GetComponent<PackedSprite>();

                if (UserData.GetFavoriteRecipes().Contains(recipe.id))
                {
                    uiFavoriteBtn.SetToggleState("True");
                    imgFavoriteBtn.PlayAnim("True");
                }
                else
                {
                    uiFavoriteBtn.SetToggleState("False");
                    imgFavoriteBtn.PlayAnim("False");
                }

                // Sprite画像を隠す
                uiFavoriteBtn.renderer.enabled = false;

                // Reads StateName when the tap arrives. True means the recipe is currently a
                // favorite, so the tap removes it and switches the image to False, and the reverse
                // when it is False.
                uiFavoriteBtn.SetInputDelegate(delegate(ref POINTER_INFO ptr)
                {
                    if (ptr.evt == uiFavoriteBtn.whenToInvoke)
                    {
                        Sound.PlaySe( "SE_SYS_TOUCH" , 0.0f);
                        if (uiFavoriteBtn.StateName == "True")
                        {
                            OnTappedToFavoriteButton(recipe.id, false);
                            imgFavoriteBtn.PlayAnim("False");
                        }
                        else
                        {
                            OnTappedToFavoriteButton(recipe.id, true);
                            imgFavoriteBtn.PlayAnim("True");
                        }
                    }
                });
            }
        }

        // 依頼消失レシピ表示
        if (m_type == TYPE.QUEST)
        {
            // A cleared quest recipe gets a half-transparent, visible mask whose tap opens the
            // requirement popup, whatever the lock check decided above.
            foreach (int questClearedRecipeID in m_clearedRecipeIDs)
            {
                if (recipe.id == questClearedRecipeID)
                {
                    tmp_recipe = recipe;
                    var btn_mask_cleared = item.transform.FindChild("LockMask").GetComponent<UIButton>();
                    var lock_icon_cleared = item.transform.FindChild("LockMask/LockIcon").GetComponent<PackedSprite>();

                    btn_mask_cleared.SetInputDelegate(delegate(ref POINTER_INFO ptr)
                    {
                        if (m_helper != null && m_helper.IsReady == false)
                        {// アイテムをタップ出来るかどうか
                            return;
                        }
                        if (ptr.evt == btn_mask_cleared.whenToInvoke)
                        {
                            ToggleOpenRequirement(btn_mask_cleared.gameObject, tmp_recipe);
                            Sound.PlaySe( "SE_HEAD_UP" , 0.0f);
                        }
                    });

                    // 解放済みだが依頼には表示しないレシピのエフェクト
                    btn_mask_cleared.SetColor(new Color(btn_mask_cleared.color.r, btn_mask_cleared.color.g, btn_mask_cleared.color.b, 0.5f));

                    GameObjectUtil.SetFakeVisible(btn_mask_cleared.gameObject, true);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Linear search of the served IDs. It returns false when the list is null.
    /// </summary>
    protected bool IsServedRecipe(int recipe_id)
    {
        if (m_servedRecipeIDs == null) { return false; }

        foreach (var id in m_servedRecipeIDs)
        {
            if (id == recipe_id) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Outside OTHERS mode, a tap on an unknown recipe is ignored. Otherwise the ID is stored,
    /// TAP_RECIPE_ITEM is raised and a sound plays.
    /// </summary>
    protected void OnSelected(int recipe_id)
    {
        if (IsOthers == false)
        {
            var recipe = RestaurantWork.Instance.GetRecipeInfo(recipe_id);
            if (recipe.known == false) { return; }
        }

        LastSelectedRecipeID = recipe_id;
        NotifyUIEvent(UI_EVENT.TAP_RECIPE_ITEM);
        Sound.PlaySe( "SE_SYS_TOUCH" , 0.0f);
    }

    /// <summary>
    /// お気に入りボタンをタップしたときの処理です。
    /// </summary>
    /// <param name="nRecipeId">ボタンに設定されていたレシピのID</param>
    /// <param name="bActive">今ボタンをアクティブ(お気に入り)にするか、それとも非アクティブ(非お気に入り)にするか</param>
    protected virtual void OnTappedToFavoriteButton(int nRecipeId, bool bActive)
    {
        // The favorite list is saved right after each change, so a toggle takes effect even if the
        // menu is never closed normally.
        if (bActive)
        {
            UserData.AddFavoriteRecipe(nRecipeId);
        }
        else
        {
            UserData.RemoveFavoriteRecipe(nRecipeId);
        }

        UserData.Save();
    }

    /// <summary>
    /// LockMask already has LockIcon as a child, so more than one child means the popup is attached
    /// to this mask. In that case the tap closes it, and otherwise it opens one.
    /// </summary>
    protected void ToggleOpenRequirement(GameObject prnt, RecipeInfo recipe)
    {
        if (prnt.transform.GetChildCount() > 1)
        {
            HideOpenRequirement();
            return;
        }
        ShowOpenRequirement(prnt, recipe);
    }

    /// <summary>
    /// Closes any open popup, attaches a new one to the tapped mask and fills it with the first
    /// matching condition in this order: cleared quest recipe, cookware mismatch, player level too
    /// low, then quest reward.
    /// </summary>
    protected void ShowOpenRequirement(GameObject prnt, RecipeInfo recipe)
    {
        HideOpenRequirement();

        m_msgObj = Instantiate(m_prefabMsg) as GameObject;
        m_msgObj.name = "Pop";
        GameObjectUtil.Attatch(m_msgObj, prnt);
        var pos = m_msgObj.transform.localPosition;
        // The popup is moved 0.2 toward the camera so it draws in front of the row and its lock
        // icon.
        pos.z -= 0.2f;
        m_msgObj.transform.localPosition = pos;

        bool isClearQuestRecipe = false;
        if (m_type == TYPE.QUEST)
        {
            foreach (int questClearedRecipeID in m_clearedRecipeIDs)
            {
                if (questClearedRecipeID == recipe.id)
                {
                    isClearQuestRecipe = true;
                    break;
                }
            }
        }

        var text = m_msgObj.GetComponentInChildren<SpriteText>();

        // 依頼クリア済みレシピのメッセージ出力
        if (m_type == TYPE.QUEST && isClearQuestRecipe != false)
        {
            text.Text = TextResource.GetText(327687u);
        }
        /* 調理器具の条件を満たしていないレシピのメッセージ出力 */
        else if (recipe.known && recipe.IsCookedWith(m_counterCategoryParam) == false)
        {
            // Each cookware has its own message. Counter and oven/stove are handled, and any other
            // cookware logs an error and keeps the default text ID.
            uint msg_id = 327680u;
            if (recipe.cookware == RECIPE_COOKWARE.COOKWARE_COUNTER)
            {
                msg_id = 327685u;
            }
            else if (recipe.cookware == RECIPE_COOKWARE.COOKWARE_OVEN ||
                    recipe.cookware == RECIPE_COOKWARE.COOKWARE_COOKING_STOVE)
            {
                msg_id = 327684u;
            }
            else
            {
                DebugUtil.LogError("MenuRecipe: Unsupported cookware -> " + recipe.cookware);
            }
            text.Text = TextResource.GetText(msg_id);
        }
        // レシピのレベル制限を満たしていない
        else if (recipe.limit_level > UserData.GetLevel())
        {
            // The required level is put into the message. For example, a limit_level of 12 fills
            // the placeholder with 12.
            text.Text = string.Format(TextResource.GetText(327682u), recipe.limit_level);
        }
        // 依頼名入りの条件メッセージ
        else if (m_unknownRecipeToQuestNameTbl != null && m_unknownRecipeToQuestNameTbl.ContainsKey(recipe.id))
        {
            var questName = m_unknownRecipeToQuestNameTbl[recipe.id];
            // A null quest name comes only from the QUEST table, where it marks a recipe no
            // pending quest rewards, so a separate text without a name is used.
            if (m_type == TYPE.QUEST && questName == null)
            {
                text.Text = TextResource.GetText(327686u);
            }
            else
            {
                text.Text = string.Format(TextResource.GetText(327681u), questName);
            }
        }
        else
        {
            // Reached when none of the conditions above apply. The popup is left with empty text
            // and an error is logged.
            DebugUtil.LogError("MenuRecipe: Recipe Open Condition Error.");
            text.Text = string.Empty;
        }
    }

    /// <summary>
    /// Safe to call when no popup is open. It is also called while the list scrolls and on every
    /// tab change.
    /// </summary>
    protected void HideOpenRequirement()
    {
        if (m_msgObj != null)
        {
            Destroy(m_msgObj);
        }
        m_msgObj = null;
    }

    /// <summary>Delay create item. Callback function.</summary>
    protected IUIListObject CreateItem(System.Object param, IUIListObject item)
    {
        // Called by the helper for each queued recipe. A param that is not a RecipeInfo returns
        // null and fills nothing.
        var recipe = param as RecipeInfo;
        if (recipe == null) { return null; }
        SetupRecipeItem(recipe, item);
        return item;
    }

    /// <summary>Alloc item. Callback function.</summary>
    protected void AllocItem(IUIListObject item)
    {
        // Loading runs as a coroutine on this view, so StopAllCoroutines in SetTabFunc and the
        // page switches cancels loads still in progress.
        StartCoroutine(LoadAndAttachImage(item));
    }

    /// <summary>Release item. Callback function.</summary>
    protected void ReleaseItem(IUIListObject item)
    {
        // Relies on the Data array that SetupRecipeItem set up. The texture is detached from the
        // sprite before it is unloaded.
        var dat = item.Data as object[];
        var loader = dat[0] as TextureLoader;
        var attacher = dat[1] as TextureAttacher;

        attacher.Detach();
        loader.Unload();
    }

    /// <summary>
    /// Starts the load, waits one frame at a time until the loader reports done, then attaches the
    /// texture at the default icon size.
    /// </summary>
    protected IEnumerator LoadAndAttachImage(IUIListObject item)
    {
        var dat = item.Data as object[];
        var loader = dat[0] as TextureLoader;
        var attacher = dat[1] as TextureAttacher;

        loader.Load();
        while (!loader.IsDone)
        {
            yield return 0;
        }
        attacher.Attach(loader.Tex, UIParams.DefaultIconSize, false);
    }

    /// <summary>
    /// Plays the touch sound and raises TAP_RECIPE_COMPOSITION for outer listeners.
    /// </summary>
    protected void OnTappedComposition()
    {
        Sound.PlaySe( "SE_SYS_TOUCH" , 0.0f);
        NotifyUIEvent(UI_EVENT.TAP_RECIPE_COMPOSITION);
    }

    #region Unknown recipe to quest name Inner method
    /// <summary>
    /// Maps each unknown recipe of the given genre to the name of the first pending quest or
    /// uncleared stage quest that rewards it. Normal quests are scanned before stage quests, so
    /// when both reward a recipe the normal quest's name is kept.
    /// </summary>
    protected Dictionary<int, string> CreateUnknownRecipeToQuestNameTbl(Restaurant.RECIPE_GENRE genre)
    {
        var tbl = new Dictionary<int, string> ();   // <レシピID, クエスト名>(依頼報酬からしか解放できないレシピのみ登録する)

        // Accepts an ID only when recipe info exists, its id is not 0, the recipe is still unknown
        // and it belongs to the genre.
        Predicate<int> predicate = (int id) =>
        {
            var recipeInfo = RestaurantWork.Instance.GetRecipeInfo(id);
            return recipeInfo != null && recipeInfo.id != 0 && recipeInfo.known == false && recipeInfo.genre == genre;
        };

        QuestWork.TraverseList((q) =>
        {
            // クリア報酬がレシピで、しかもまだ入手していないレシピの場合
            if (q.status == Quest.Status.Complete || q.status == Quest.Status.CompletedStart )
            {
                // Completed quests, and quests in CompletedStart status, are skipped because their
                // rewards can no longer be earned.
                return;
            }

            foreach (var reward in q.reward_list)
            {
                if (reward.reward_type == Quest.RewardType.Recipe)
                {
                    int unlockRecipeId = reward.reward;

                    if (predicate(unlockRecipeId))
                    {
                        // The first quest found for a recipe wins. Later quests with the same
                        // reward are ignored, which also avoids a duplicate-key exception from
                        // Add.
                        if (tbl.ContainsKey(unlockRecipeId) == false)
                        {
                            tbl.Add(unlockRecipeId, TextResource.GetQuestName(q.id));
                        }
                    }
                }
            }
        });

        // パスエディットのクエスト報酬もここで取得してセットしておく
        QuestWork.TraverseStageList((q) =>
        {
            // Stage quests are skipped once cleared or when they have no first-clear rewards.
            if (q.clear_flg) { return; }
            if (q.first_reward_data == null) { return; }
            foreach (var reward in q.first_reward_data)
            {
                if (reward.reward == Stage.STAGE_QUEST_REWARD.STAGE_QUEST_REWARD_RECIPE)
                {
                    int unlockRecipeId = (int)reward.id;
                    if (predicate(unlockRecipeId))
                    {
                        if (tbl.ContainsKey(unlockRecipeId) == false)
                        {
                            tbl.Add(unlockRecipeId, TextResource.GetBossQuestName((int)q.quest_id));
                        }
                    }
                }
            }
        });

        return tbl;
    }

    /// <summary>
    /// QUEST-mode version that is limited to the given recipe table instead of a genre. Afterwards
    /// every recipe in the table gets an entry, with null as the name for those no quest rewards.
    /// </summary>
    protected Dictionary<int, string> CreateUnknownRecipeToQuestNameTbl(Dictionary<int, RecipeInfo> recipeTbl)
    {
        var tbl = new Dictionary<int, string> ();   // <レシピID, クエスト名>

        // A linear scan of the table for each reward. It accepts an ID only when the recipe is in
        // the table, not null, has a nonzero key and is still unknown.
        Predicate<int> predicate = (int id) =>
        {
            foreach (KeyValuePair<int, RecipeInfo> recipe in recipeTbl)
            {
                if (recipe.Key == id && recipe.Value != null && recipe.Key != 0 && recipe.Value.known == false)
                {
                    return true;
                }
            }
            return false;
        };

        QuestWork.TraverseList((q) =>
        {
            // クリア報酬がレシピで、しかもまだ入手していないレシピの場合
            if (q.status == Quest.Status.Complete || q.status == Quest.Status.CompletedStart )
            {
                return;
            }

            foreach (var reward in q.reward_list)
            {
                if (reward.reward_type == Quest.RewardType.Recipe)
                {
                    int unlockRecipeId = reward.reward;

                    if (predicate(unlockRecipeId))
                    {
                        if (tbl.ContainsKey(unlockRecipeId) == false)
                        {
                            tbl.Add(unlockRecipeId, TextResource.GetQuestName(q.id));
                        }
                    }
                }
            }
        });

        // パスエディットのクエスト報酬もここで取得してセットしておく
        QuestWork.TraverseStageList((q) =>
        {
            if (q.clear_flg) { return; }
            if (q.first_reward_data == null) { return; }
            foreach (var reward in q.first_reward_data)
            {
                if (reward.reward == Stage.STAGE_QUEST_REWARD.STAGE_QUEST_REWARD_RECIPE)
                {
                    int unlockRecipeId = (int)reward.id;
                    if (predicate(unlockRecipeId))
                    {
                        if (tbl.ContainsKey(unlockRecipeId) == false)
                        {
                            tbl.Add(unlockRecipeId, TextResource.GetBossQuestName((int)q.quest_id));
                        }
                    }
                }
            }
        });

        // Adds the remaining recipes with a null name. ShowOpenRequirement relies on this null to
        // choose the message that has no quest name.
        foreach (KeyValuePair<int, RecipeInfo> recipe in recipeTbl)
        {
            if (tbl.ContainsKey(recipe.Key) == false)
            {
                tbl.Add(recipe.Key, null);
            }
        }

        return tbl;
    }
    #endregion

    #region PageSwitchButton Event.
    /// <summary>
    /// Handles only next and previous. Any other event from the page buttons is ignored.
    /// </summary>
    protected void PageSwitchButtonListener(UI_EVENT ui_event)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_NEXT:
                PageSwitchNext();
                break;

            case UI_EVENT.TAP_PREV:
                PageSwitchPrev();
                break;
        }
    }

    /// <summary>
    /// Saves the current page's position, moves forward with wraparound and rebuilds the helper for
    /// the new page. Only MINE and COMPOSITION lists show the page buttons, so m_tabPageInfos has
    /// been filled for the current tab.
    /// </summary>
    protected void PageSwitchNext()
    {
        var recipe_genre = TabToRecipeGenre(m_currentTab);

        // 今のページ位置を保存する
        if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null)
        {
            m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[(int)recipe_genre]] = m_helper.LastPos();
            if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(recipe_genre))
            {
                m_bookmark.m_dicCurrentPageNums[recipe_genre] = m_arnCurrentPageNum[(int)recipe_genre];
            }
            else
            {
                if (m_bookmark.m_dicCurrentPageNums == null)
                {
                    m_bookmark.m_dicCurrentPageNums = new Dictionary<RECIPE_GENRE, int>();
                }
                m_bookmark.m_dicCurrentPageNums.Add(recipe_genre, m_arnCurrentPageNum[(int)recipe_genre]);
            }
        }

        // Wraps at the end. With 4 pages, page index 3 goes to (3 + 1) % 4 = 0.
        m_arnCurrentPageNum[(int)recipe_genre] = (m_arnCurrentPageNum[(int)recipe_genre] + 1) % m_arnAllPageNum[(int)recipe_genre];

        StopAllCoroutines();
        if (m_helper != null)
        {
            m_helper.Dispose();
            m_helper = null;
        }

        // Must choose the same prefab and cache key that SetTabFunc used for the mode. MINE uses
        // the favorite-tab prefab and COMPOSITION the default one.
        UnityEngine.Object prefab = m_prefabItem;
        MenuItemCache.KEY cacheKey = MenuItemCache.KEY.RECIPE_MINE;
        if (m_type == TYPE.MINE)
        {
            prefab = m_prefabItemFavoriteTab;
            cacheKey = MenuItemCache.KEY.RECIPE_MINE_FAVORITE_TAB;
        }

        // Opens at the position last saved for the new page, so each page keeps its own scroll
        // offset.
        m_helper = new ScrollMenuHelper2(prefab, cacheKey, m_list, m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[(int)recipe_genre]], 8, RECIPE_ITEM_WIDTH, 156);

        m_helper.SetAllocHandler(AllocItem);
        m_helper.SetReleaseHandler(ReleaseItem);
        m_helper.SetDelayCreateItem(CreateItem);

        m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[(int)recipe_genre] + 1) + "/" + m_arnAllPageNum[(int)recipe_genre]);

        foreach (var recipe in m_tabPageInfos[m_arnCurrentPageNum[(int)recipe_genre]])
        {
            m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
        }
        m_helper.RepositionItems();
    }

    /// <summary>
    /// Same as PageSwitchNext, but moves back one page.
    /// </summary>
    protected void PageSwitchPrev()
    {
        var recipe_genre = TabToRecipeGenre(m_currentTab);

        // 今のページ位置を保存する
        if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null)
        {
            m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[(int)recipe_genre]] = m_helper.LastPos();
            if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(recipe_genre))
            {
                m_bookmark.m_dicCurrentPageNums[recipe_genre] = m_arnCurrentPageNum[(int)recipe_genre];
            }
            else
            {
                if (m_bookmark.m_dicCurrentPageNums == null)
                {
                    m_bookmark.m_dicCurrentPageNums = new Dictionary<RECIPE_GENRE, int>();
                }
                m_bookmark.m_dicCurrentPageNums.Add(recipe_genre, m_arnCurrentPageNum[(int)recipe_genre]);
            }
        }

        // Adding the total before the modulo keeps the result non-negative. With 4 pages, page 0
        // goes to (0 - 1 + 4) % 4 = 3.
        m_arnCurrentPageNum[(int)recipe_genre] = (m_arnCurrentPageNum[(int)recipe_genre] - 1 + m_arnAllPageNum[(int)recipe_genre]) % m_arnAllPageNum[(int)recipe_genre];

        StopAllCoroutines();
        if (m_helper != null)
        {
            m_helper.Dispose();
            m_helper = null;
        }

        UnityEngine.Object prefab = m_prefabItem;
        MenuItemCache.KEY cacheKey = MenuItemCache.KEY.RECIPE_MINE;
        if (m_type == TYPE.MINE)
        {
            prefab = m_prefabItemFavoriteTab;
            cacheKey = MenuItemCache.KEY.RECIPE_MINE_FAVORITE_TAB;
        }

        m_helper = new ScrollMenuHelper2(prefab, cacheKey, m_list, m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[(int)recipe_genre]], 8, RECIPE_ITEM_WIDTH, 156);

        m_helper.SetAllocHandler(AllocItem);
        m_helper.SetReleaseHandler(ReleaseItem);
        m_helper.SetDelayCreateItem(CreateItem);

        m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[(int)recipe_genre] + 1) + "/" + m_arnAllPageNum[(int)recipe_genre]);

        foreach (var recipe in m_tabPageInfos[m_arnCurrentPageNum[(int)recipe_genre]])
        {
            m_helper.DelayAddItem(recipe, RECIPE_ITEM_WIDTH, 156);
        }
        m_helper.RepositionItems();
    }
    #endregion

    /// <summary>
    /// Returns the first tab, in display order, that contains at least one of the listed recipes,
    /// so the other recipe list does not open on an empty genre. With no recipe table, or no
    /// matches at all, it falls back to Japanese.
    /// </summary>
    protected Menu.CATEGORY GetOtherRecipeDefaultTab()
    {
        var tbl = RestaurantWork.Instance.GetRecipeDictionary();
        if (tbl == null) { return Menu.CATEGORY.RECIPE_JAPANESE; }

        var tabs = new Menu.CATEGORY[]
        {
            Menu.CATEGORY.RECIPE_JAPANESE,
            Menu.CATEGORY.RECIPE_EUROPEAN,
            Menu.CATEGORY.RECIPE_CHINESE,
            Menu.CATEGORY.RECIPE_ETC,
            Menu.CATEGORY.RECIPE_DRINK,
            Menu.CATEGORY.RECIPE_MATERIAL,
        };
        foreach (var tab in tabs)
        {
            var genre = TabToRecipeGenre(tab);
            var recipes = tbl.Values.Where(info => info.genre == genre).Where(info => m_otherRecipeIDs.Contains(info.id));
            int itemNum = recipes.Count();
            if (itemNum <= 0) { continue; }
            return tab;
        }
        return Menu.CATEGORY.RECIPE_JAPANESE;
    }

    /// <summary>
    /// Menu state kept between openings: last tab, scroll offset per tab and page, and current page
    /// per genre. For MINE and COMPOSITION, GameWork holds the instance under their menu type, so
    /// changes made here are what the next Show reads.
    /// </summary>
    protected class Bookmark
    {
        public Menu.CATEGORY category = Menu.CATEGORY.RECIPE_JAPANESE;
        public Menu.ListPositionsWithPage<Menu.CATEGORY> positions = new Menu.ListPositionsWithPage<Menu.CATEGORY>();
        public Dictionary<RECIPE_GENRE, int> m_dicCurrentPageNums = new Dictionary<RECIPE_GENRE, int>();

        /// <summary>
        /// Resets to the same state as a newly created bookmark: Japanese tab, no saved positions
        /// and no saved pages.
        /// </summary>
        public void Clear()
        {
            category = Menu.CATEGORY.RECIPE_JAPANESE;
            positions = new Menu.ListPositionsWithPage<Menu.CATEGORY>();
            m_dicCurrentPageNums = new Dictionary<RECIPE_GENRE, int>();
        }
    }
}
