/*
 * Shows the player's recipe list as a paged scroll list, with a saved sort order applied to
 * obtained recipes. ShowFunc or RegenerateView reads the sort type from UserData and sets which
 * buttons are visible. ResetTab then clears the bookmark and page numbers and rebuilds the list
 * through ResetTabFunc, which creates a new scroll helper and calls one list setter. That setter
 * sets m_itemNum, which ResetTab uses afterwards to decide on the butler message. Lists with more
 * than 30 entries are split into pages stored in m_tabPageInfos, with per-genre page state in
 * array slots 0 to 6 and the favorites list in slot 7.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// レシピ一覧表示画面（ソート機能付き）
/// </summary>
public class MenuRecipeViewWithSort : MenuRecipeView
{
    /// <summary>
    /// Used by both list setters and by the sort button animation. ShowFunc and RegenerateView
    /// reload it from UserData, so a value assigned directly lasts only until the next refresh.
    /// </summary>
    public MenuRecipeSortSelectView.SORT_TYPE SortType { get; set; }

    public MenuRecipeViewWithSort() : base() { }

    /// <summary>
    /// Rebuilds the current tab in place. It re-reads the saved sort type and refreshes the
    /// buttons, then ResetTab sends the genre tabs back to their first page; unlike ShowFunc, it
    /// restores no bookmarked page.
    /// </summary>
    public void RegenerateView()
    {
        SortType = (MenuRecipeSortSelectView.SORT_TYPE)UserData.GetRecipeSortType();
        this.ButtonSetting();

        this.ResetTab();
    }

    protected override void ShowFunc()
    {
        base.gameObject.SetActive(true);

        // Read before ButtonSetting runs, so the sort button animation matches the stored order as
        // soon as the view appears.
        SortType = (MenuRecipeSortSelectView.SORT_TYPE) UserData.GetRecipeSortType();

        //初期化
        m_arnAllPageNum = new int[8];
        m_arnCurrentPageNum = new int[8];
        // Only slots 0 to 6 are filled here: each genre starts with one page and its bookmarked
        // page, or page 0 if none is saved. Slot 7, used by the favorites list, stays at 0 in both
        // arrays until SetMyFavoriteRecipeList writes it.
        for (int nIndex = 0; nIndex < 7; nIndex++)
        {
            m_arnAllPageNum[nIndex] = 1;

            //以前見たページを復元
            int nCurNum = 0;
            // The cast treats each index 0 to 6 as a RECIPE_GENRE value, which matches how the
            // list setters index these arrays with (int)genre.
            if (m_bookmark.m_dicCurrentPageNums.TryGetValue((Restaurant.RECIPE_GENRE)nIndex, out nCurNum))
            {
                m_arnCurrentPageNum[nIndex] = nCurNum;
            }
            else
            {
                m_arnCurrentPageNum[nIndex] = 0;
            }
        }

        SetupTabMenu();

        m_msgObj = null;

        this.ButtonSetting();

        //すでに開かれたタブが再度呼ばれて、何もしないのを防止する
        Menu.CATEGORY tempCategory = m_currentTab;
        m_currentTab = Menu.CATEGORY.NONE;
        this.SetTab(tempCategory);
    }

    /// <summary>
    /// ボタンの状態の設定
    /// </summary>
    protected void ButtonSetting()
    {
        // FindChild returns null when no child has that name, so BtnComposition, ExpComposition
        // and BtnSort must all exist under this transform, or the .gameObject access throws.
        GameObject btnComposition = this.transform.FindChild("BtnComposition").gameObject;
        GameObject expComposition = this.transform.FindChild("ExpComposition").gameObject;

        PackedSprite sortButton = this.transform.FindChild("BtnSort").gameObject.GetComponent<PackedSprite>();
        // The animation is set whatever the type, so the button already shows the current order
        // when SetTabFunc later makes it visible.
        sortButton.PlayAnim(this.GetSortAnimName(this.SortType));

        // MINE shows the composition and sort buttons; COMPOSITION shows only the explanation
        // object; OTHERS and QUEST hide all three. An unknown type logs and leaves the three
        // objects as they were.
        switch (m_type)
        {
            case MenuRecipeView.TYPE.MINE:
                btnComposition.gameObject.SetActive(true);
                expComposition.gameObject.SetActive(false);

                sortButton.gameObject.SetActive(true);
                break;
            case MenuRecipeView.TYPE.OTHERS:
                btnComposition.gameObject.SetActive(false);
                expComposition.gameObject.SetActive(false);

                sortButton.gameObject.SetActive(false);
                break;
            case MenuRecipeView.TYPE.COMPOSITION:
                btnComposition.gameObject.SetActive(false);
                expComposition.gameObject.SetActive(true);

                sortButton.gameObject.SetActive(false);
                break;
            case MenuRecipeView.TYPE.QUEST:
                btnComposition.gameObject.SetActive(false);
                expComposition.gameObject.SetActive(false);

                sortButton.gameObject.SetActive(false);
                break;
            default:
                DebugUtil.LogError("MenuRecipeViewWithSort/ShowFunc: unsupported type -> " + m_type);
                break;
        }
    }

    /// <summary>
    /// タブのセットアップ
    /// </summary>
    /// <param name="tab">カテゴリ</param>
    protected override void SetTabFunc(Menu.CATEGORY tab)
    {
        PackedSprite sortButton = this.transform.FindChild("BtnSort").gameObject.GetComponent<PackedSprite>();

        switch (m_type)
        {
            case MenuRecipeView.TYPE.MINE:
                // In MINE mode the sort button is hidden only on the cook-history tab, because
                // SetMyRecipeList fills that tab through SetCookHistory without applying SortType.
                if (tab == Menu.CATEGORY.RECIPE_HISTORY)
                {
                    sortButton.gameObject.SetActive(false);
                }
                else
                {
                    sortButton.gameObject.SetActive(true);
                }
                break;
            case MenuRecipeView.TYPE.OTHERS:
                sortButton.gameObject.SetActive(false);
                break;
            case MenuRecipeView.TYPE.COMPOSITION:
                sortButton.gameObject.SetActive(false);
                break;
            case MenuRecipeView.TYPE.QUEST:
                sortButton.gameObject.SetActive(false);
                break;
            default:
                DebugUtil.LogError("MenuRecipeViewWithSort/ShowFunc: unsupported type -> " + m_type);
                break;
        }

        // Visibility is settled first, then the base class carries out the tab change.
        base.SetTabFunc(tab);
    }

    /// <summary>
    /// タブ切替時の処理
    /// </summary>
    protected void ResetTab()
    {
        // The order matters. The bookmark and page numbers are reset before ResetTabFunc reads
        // them to pick a scroll position and page, and m_itemNum is only current once ResetTabFunc
        // has filled the list.
        this.ResetBookmark();
        this.ResetPage();
        this.ResetTabFunc();

        this.HideOpenRequirement();

        if (0 == m_itemNum)
        {
            // Starts from a default message id and swaps it by type and tab. QUEST, and MINE genre
            // tabs other than history and favorites, keep the default.
            uint text_id = 327683u;
            switch (m_type)
            {
                case TYPE.MINE:
                    if (Menu.CATEGORY.RECIPE_HISTORY == m_currentTab ||
                        Menu.CATEGORY.RECIPE_FAVORITE == m_currentTab)
                        text_id = 7u;
                    break;
                case TYPE.OTHERS:
                    text_id = 7u;
                    break;
                case TYPE.COMPOSITION:
                    text_id = 655364u;
                    break;
            }
            // The message appears only when the list setter left m_itemNum at 0. Any listed item
            // hides it.
            m_tabMenu.ShowButlerMessage(TextResource.GetText(text_id));
        }
        else
        {
            m_tabMenu.HideButlerMessage();
        }
    }

    /// <summary>
    /// 続きから見る情報（しおり）のリセット
    /// </summary>
    protected void ResetBookmark()
    {
        // Clearing drops the saved pages and positions. The category is then set so the bookmark
        // names the tab it now belongs to.
        m_bookmark.Clear();
        m_bookmark.category = m_currentTab;
    }

    /// <summary>
    /// ページリセット
    /// </summary>
    protected void ResetPage()
    {
        //ページを最初に戻す
        for (int nCounter = 0; nCounter < 7; nCounter++)
        {
            // Only slots 0 to 6 are zeroed. Slot 7 keeps its page, so rebuilding the favorites tab
            // stays on the same page unless that page no longer exists.
            m_arnCurrentPageNum[nCounter] = 0;
        }
    }

    protected void ResetTabFunc()
    {
        //リスト生成中の処理があればキャンセルする
        StopAllCoroutines();
        // Coroutines are stopped before the old helper is disposed, so no pending item creation
        // from the previous list runs against it.
        if (null != m_helper)
        {
            m_helper.Dispose();
            m_helper = null;
        }

        if (m_type == MenuRecipeView.TYPE.QUEST)
        {
            // クエストで使用する場合は個別メッセージ
            ModMenuTitle modMenuTitle = GetComponentInChildren<ModMenuTitle>();
            // Quest use makes the Title child of the ModMenuTitle visible and shows the NORMAL
            // category title instead of the tab's. A ModMenuTitle must exist among the children,
            // or the FindChild call throws.
            Transform titleTransform = modMenuTitle.transform.FindChild("Title");
            titleTransform.gameObject.SetActive(true);
            m_tabMenu.SetTitle(Menu.CATEGORY.NORMAL);
        }
        else
        {
            m_tabMenu.SetTitle(m_currentTab);
        }

        // The prefab and its cache key are always chosen as a pair and passed to the helper
        // together.
        UnityEngine.Object prefabItem = m_prefabItem;
        MenuItemCache.KEY menuItemCacheKey = MenuItemCache.KEY.RECIPE_MINE;
        if (IsOthers)
        {
            prefabItem = m_prefabOtherItem;
            menuItemCacheKey = MenuItemCache.KEY.RECIPE_OTHERS;
        }

        // This check runs after the IsOthers one, so in MINE mode the favorite-tab prefab and key
        // win whatever IsOthers returns. The other types keep the plain or others pair.
        if (m_type == TYPE.MINE)
        {
            prefabItem = m_prefabItemFavoriteTab;
            menuItemCacheKey = MenuItemCache.KEY.RECIPE_MINE_FAVORITE_TAB;
        }

        // タブごとにスクロールアイテムの数が違うのでスクロールヘルパーを作り直す
        if (m_currentTab == Menu.CATEGORY.RECIPE_HISTORY)
        {
            // The history tab has no pages, so it always restores the bookmark position saved for
            // page 0.
            m_helper = new ScrollMenuHelper2(prefabItem, menuItemCacheKey, m_list,
                m_bookmark.positions[m_currentTab, 0],
                8,
                RECIPE_ITEM_WIDTH, 156f);
        }
        else
        {
            // Genre tabs restore the bookmark position for the genre's current page. When reached
            // through ResetTab, ResetPage has already made that page 0.
            Restaurant.RECIPE_GENRE eGenre = TabToRecipeGenre(m_currentTab);
            m_helper = new ScrollMenuHelper2(
                prefabItem,
                menuItemCacheKey,
                m_list, m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[(int)eGenre]],
                8,
                RECIPE_ITEM_WIDTH, 156f);
        }

        // All three handlers are registered before the list setters below queue anything with
        // DelayAddItem.
        m_helper.SetAllocHandler(new ScrollMenuHelper2.ItemHandler(AllocItem));
        m_helper.SetReleaseHandler(new ScrollMenuHelper2.ItemHandler(ReleaseItem));
        m_helper.SetDelayCreateItem(new ScrollMenuHelper2.CreateItemHandler(CreateItem));

        // Only SetMyRecipeList is overridden in this class; the other three setters come from the
        // base view unchanged.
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
                DebugUtil.LogError("MenuRecipeView/ResetTabFunc: unsupported type -> " + m_type);
                break;
        }
    }

    /// <summary>
    /// 持っているレシピ一覧の設定（検索条件）
    /// </summary>
    protected override void SetMyRecipeList()
    {
        // A null dictionary returns before m_itemNum is assigned, so ResetTab then works with
        // whatever count the previous fill left.
        Dictionary<int, Restaurant.RecipeInfo> recipe_dictionary = RestaurantWork.Instance.GetRecipeDictionary();
        if (null == recipe_dictionary)
        {
            return;
        }

        // 調理履歴（HISTORY）
        if (m_currentTab == Menu.CATEGORY.RECIPE_HISTORY)
        {
            // The history list is never paged, so its page buttons are hidden before
            // SetCookHistory fills it.
            m_tabMenu.HidePageSwitchButton();
            SetCookHistory();
            return;
        }
        else if (m_currentTab == Menu.CATEGORY.RECIPE_FAVORITE)
        {
            // Favorites span every genre, so they bypass the genre filtering below and use page
            // slot 7.
            this.SetMyFavoriteRecipeList(recipe_dictionary);
            return;
        }

        // 現在のジャンル
        Restaurant.RECIPE_GENRE genre = TabToRecipeGenre(m_currentTab);

        // レシピ未取得時のクエスト名テーブルを作成しておく
        m_unknownRecipeToQuestNameTbl = CreateUnknownRecipeToQuestNameTbl(genre);

        // 現在のジャンルかつ取得済の未ソートコレクション
        var recipeNeedSortList = from info in recipe_dictionary.Values
                                 where info.genre == genre
                                 where info.known
                                 select info;

        // ソートの実施
        switch (this.SortType)
        {
            // These LINQ queries are deferred. The filter and the chosen OrderBy run again each
            // time the sequence is enumerated, here once for Count() and again in the foreach that
            // queues or pages the items.
            case MenuRecipeSortSelectView.SORT_TYPE.DEFAULT:
                recipeNeedSortList = recipeNeedSortList.OrderBy(info => info, new CompareByDefault());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.COST:
                recipeNeedSortList = recipeNeedSortList.OrderBy(info => info, new CompareByCost());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.NEW:
                recipeNeedSortList = recipeNeedSortList.OrderBy(info => info, new CompareByNew());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.GOURMET:
                recipeNeedSortList = recipeNeedSortList.OrderBy(info => info, new CompareByGourmet());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.RARELITY:
                recipeNeedSortList = recipeNeedSortList.OrderBy(info => info, new CompareByRarelity());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.LEVEL:
                recipeNeedSortList = recipeNeedSortList.OrderBy(info => info, new CompareByLevel());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.RICH:
                recipeNeedSortList = recipeNeedSortList.OrderBy(info => info, new CompareByRich());
                break;

            default:
                DebugUtil.LogWarning("Unknown Sort Type");
                // An unrecognized sort value logs a warning and uses the default comparer, so the
                // obtained list is still ordered.
                recipeNeedSortList = recipeNeedSortList.OrderBy(info => info, new CompareByDefault());
                break;
        }

        // 現在のジャンルかつ未取得コレクション
        var unknownRecipeList = from info in recipe_dictionary.Values
                                where info.genre == genre // 現在のジャンル
                                where !info.known
                                select info;

        // レベル制限があるレシピのコレクション（レベル制限順）
        var limitLevelRecipeList = from info in unknownRecipeList
                                   where info.limit_level > UserData.GetLevel() // レベル制限がある
                                   orderby info.limit_level
                                   select info;

        // 次に解放されるレベル
        int next_limit_level = 0;
        // Count() and ElementAt(0) each re-run the query, including UserData.GetLevel() for every
        // recipe. With no recipe above the user's level, next_limit_level stays 0 and the level
        // group below is empty.
        if (limitLevelRecipeList.Count() > 0)
        {
            // Example: unobtained recipes limited to levels 12, 12 and 15, with the user at level
            // 10, give next_limit_level 12. Only the two level-12 recipes are listed; the level-15
            // one is not.
            next_limit_level = limitLevelRecipeList.ElementAt(0).limit_level;
        }

        // 次のレベルで解放されるレシピのコレクション
        var unknownWithLimitLevel = (from info in limitLevelRecipeList
                                     where info.limit_level == next_limit_level
                                     select info).ToList();

        // 現在のジャンルかつ未取得かつクエスト受注中のレシピのコレクション
        var unknownWithQuest = (from info in unknownRecipeList
                                where m_unknownRecipeToQuestNameTbl.ContainsKey(info.id) // このレシピがクエスト報酬として表示されている
                                where !unknownWithLimitLevel.Contains(info) // 次のレベルで解放されるレシピとして表示済みでない
                                select info).ToList();

        // 対象リストの件数
        m_itemNum = recipeNeedSortList.Count()
                  + unknownWithLimitLevel.Count()
                  + unknownWithQuest.Count();

        // 対象が0件？
        if (0 >= m_itemNum)
        {
            // 調理履歴と持っているレシピがない？
            return;
        }
        // 規定数以内（ページング無し）なら
        else if (m_itemNum <= 30)
        {
            //ページ操作ボタン非表示
            m_tabMenu.HidePageSwitchButton();

            // ソート済リスト全てをリストに追加
            foreach (Restaurant.RecipeInfo sortedInfo in recipeNeedSortList)
            {
                // Without paging, items are queued in three groups: sorted obtained recipes, then
                // recipes unlocked at the next level, then quest-reward recipes not already
                // listed. A recipe in both unknown groups therefore appears once, in the level
                // group.
                m_helper.DelayAddItem(sortedInfo, RECIPE_ITEM_WIDTH, 156f);
            }

            // レベル制限のあるもの
            foreach (Restaurant.RecipeInfo unknownInfo in unknownWithLimitLevel)
            {
                // Example: 25 obtained plus 5 unknown totals 30 and stays on one unpaged list; one
                // more item switches to paging.
                m_helper.DelayAddItem(unknownInfo, RECIPE_ITEM_WIDTH, 156f);
            }

            // クエスト受注中
            foreach (Restaurant.RecipeInfo unknownInfo in unknownWithQuest)
            {
                m_helper.DelayAddItem(unknownInfo, RECIPE_ITEM_WIDTH, 156f);
            }

            // リストを並び替える
            m_helper.RepositionItems();
        }
        // 規定数以上（ページング表示）なら
        else
        {
            //ページ操作ボタン表示
            m_tabMenu.ShowPageSwitchButton(RECIPE_ITEM_WIDTH, new Module.Handler(PageSwitchButtonListener));

            //ページ情報構築
            // tab毎の生成予定レシピ情報一覧
            m_tabPageInfos = new List<List<Restaurant.RecipeInfo>>();
            // 1ページに表示するレシピ情報一覧
            List<Restaurant.RecipeInfo> pageElementList = new List<Restaurant.RecipeInfo>();

            // 取得済みアイテムを分割して、tabの生成予定レシピ情報一覧に追加
            foreach (Restaurant.RecipeInfo sortedInfo in recipeNeedSortList)
            {
                // 1ページの上限数に達していなければ、1ページの表示用リストに追加
                if (pageElementList.Count < 30)
                {
                    // Obtained recipes are cut into pages in sorted order. A new page starts only
                    // when the next recipe would be the 31st, so no empty page is ever added.
                    pageElementList.Add(sortedInfo);
                }
                // 1ページの上限数に達していれば、tabの生成予定レシピ情報一覧に追加して、次の1ページの表示用のリストを作成する
                else
                {
                    m_tabPageInfos.Add(pageElementList);
                    pageElementList = new List<Restaurant.RecipeInfo>();
                    pageElementList.Add(sortedInfo);
                }
            }
            // 1ページの表示用のリストにレシピがあれば、tabの生成予定レシピ情報一覧に追加する（もっともレシピが取得済み0件だった場合はタブリストに追加されないように）
            if (pageElementList.Count > 0)
            {
                // Example: 65 obtained recipes give pages of 30, 30 and 5.
                m_tabPageInfos.Add(pageElementList);
            }

            // 未取得レシピ情報をtabの生成予定レシピ情報一覧に追加
            pageElementList = new List<Restaurant.RecipeInfo>();
            //      レベル制限のあるもの
            foreach (Restaurant.RecipeInfo unknownInfo in unknownWithLimitLevel)
            {
                // Unknown recipes always get a page of their own after the obtained pages, never
                // merged into a partly filled last page. This page has no 30-item cap.
                pageElementList.Add(unknownInfo);
            }
            //      クエスト受注中
            foreach (Restaurant.RecipeInfo unknownInfo in unknownWithQuest)
            {
                pageElementList.Add(unknownInfo);
            }
            //      tabの生成予定レシピ情報一覧に追加
            if (pageElementList.Count > 0)
            {
                // Example: 28 obtained and 3 unknown total 31, so paging is used and there are two
                // pages: 28 obtained, then 3 unknown.
                m_tabPageInfos.Add(pageElementList);
            }

            // 全ページ数を記録する
            m_arnAllPageNum[(int)genre] = m_tabPageInfos.Count;

            // ページ番号がページ数を超えていた場合、1ページ目にする
            if (m_arnCurrentPageNum[(int)genre] >= m_tabPageInfos.Count)
            {
                // A remembered page past the new count falls back to the first page; for instance,
                // page index 3 after the list shrank to 2 pages. m_tabPageInfos holds at least one
                // page here, because this branch needs more than 30 items.
                m_arnCurrentPageNum[(int)genre] = 0;
            }

            // ページビューに状態を反映する
            m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[(int)genre] + 1) + "/" + m_arnAllPageNum[(int)genre]);

            // 生成予定情報からアイテムを生成してページをめくる
            foreach (Restaurant.RecipeInfo info in m_tabPageInfos[m_arnCurrentPageNum[(int)genre]])
            {
                // Only the current page is queued; the other pages stay in m_tabPageInfos. The
                // label above is one-based, so page index 0 of 4 pages reads 1/4.
                m_helper.DelayAddItem(info, RECIPE_ITEM_WIDTH, 156f);
            }

            // リストを並び替える
            m_helper.RepositionItems();
        }
    }

    /// <summary>
    /// Lists every recipe whose id is in the user's favorites, from all genres, with no check on
    /// known. UserData.GetFavoriteRecipes() is called for each recipe on every enumeration. Paging
    /// works as in the genre list, but state is kept in slot 7 and there is no separate unknown
    /// page.
    /// </summary>
    protected void SetMyFavoriteRecipeList(Dictionary<int, Restaurant.RecipeInfo> recipe_dictionary)
    {
        //お気に入りに登録されているレシピのコレクションを作る
        var favoriteKnownRecipeList = from info in recipe_dictionary.Values
                               where UserData.GetFavoriteRecipes().Contains(info.id) // お気に入りに登録されている
                               select info;

        // Uses the same sort choice and the same default fallback as the genre tabs.
        switch (this.SortType)
        {
            case MenuRecipeSortSelectView.SORT_TYPE.DEFAULT:
                favoriteKnownRecipeList = favoriteKnownRecipeList.OrderBy(info => info, new CompareByDefault());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.COST:
                favoriteKnownRecipeList = favoriteKnownRecipeList.OrderBy(info => info, new CompareByCost());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.NEW:
                favoriteKnownRecipeList = favoriteKnownRecipeList.OrderBy(info => info, new CompareByNew());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.GOURMET:
                favoriteKnownRecipeList = favoriteKnownRecipeList.OrderBy(info => info, new CompareByGourmet());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.RARELITY:
                favoriteKnownRecipeList = favoriteKnownRecipeList.OrderBy(info => info, new CompareByRarelity());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.LEVEL:
                favoriteKnownRecipeList = favoriteKnownRecipeList.OrderBy(info => info, new CompareByLevel());
                break;

            case MenuRecipeSortSelectView.SORT_TYPE.RICH:
                favoriteKnownRecipeList = favoriteKnownRecipeList.OrderBy(info => info, new CompareByRich());
                break;

            default:
                DebugUtil.LogWarning("Unknown Sort Type");
                favoriteKnownRecipeList = favoriteKnownRecipeList.OrderBy(info => info, new CompareByDefault());
                break;
        }
        // 対象リストの件数
        m_itemNum = favoriteKnownRecipeList.Count();

        // 対象が0件？
        if (0 >= m_itemNum)
        {
            //ページ操作ボタン非表示
            m_tabMenu.HidePageSwitchButton();
            // Unlike the genre path, the empty case also hides the page buttons. m_itemNum is 0
            // here, so ResetTab goes on to show the butler message.
            return;
        }
        // 規定数以内（ページング無し）なら
        if (m_itemNum <= 30)
        {
            //ページ操作ボタン非表示
            m_tabMenu.HidePageSwitchButton();

            // ソート済リスト全てをリストに追加
            foreach (Restaurant.RecipeInfo sortedInfo in favoriteKnownRecipeList)
            {
                // At most 30 favorites are queued directly in sorted order, with no page label.
                m_helper.DelayAddItem(sortedInfo, RECIPE_ITEM_WIDTH, 156f);
            }

            // リストを並び替える
            m_helper.RepositionItems();
        }
        // 規定数以上（ページング表示）なら
        else
        {
            //ページ操作ボタン表示
            m_tabMenu.ShowPageSwitchButton(RECIPE_ITEM_WIDTH, new Module.Handler(PageSwitchButtonListener));

            //ページ情報構築
            // tab毎の生成予定レシピ情報一覧
            m_tabPageInfos = new List<List<Restaurant.RecipeInfo>>();
            // 1ページに表示するレシピ情報一覧
            List<Restaurant.RecipeInfo> pageElementList = new List<Restaurant.RecipeInfo>();

            // 取得済みアイテムを分割して、tabの生成予定レシピ情報一覧に追加
            foreach (Restaurant.RecipeInfo sortedInfo in favoriteKnownRecipeList)
            {
                // 1ページの上限数に達していなければ、1ページの表示用リストに追加
                if (pageElementList.Count < 30)
                {
                    pageElementList.Add(sortedInfo);
                }
                // 1ページの上限数に達していれば、tabの生成予定レシピ情報一覧に追加して、次の1ページの表示用のリストを作成する
                else
                {
                    m_tabPageInfos.Add(pageElementList);
                    pageElementList = new List<Restaurant.RecipeInfo>();
                    pageElementList.Add(sortedInfo);
                }
            }
            // 1ページの表示用のリストにレシピがあれば、tabの生成予定レシピ情報一覧に追加する（もっともレシピが取得済み0件だった場合はタブリストに追加されないように）
            if (pageElementList.Count > 0)
            {
                // Example: 61 favorites give pages of 30, 30 and 1.
                m_tabPageInfos.Add(pageElementList);
            }

            // 全ページ数を記録する
            m_arnAllPageNum[7] = m_tabPageInfos.Count;

            // ページ番号がページ数を超えていた場合、1ページ目にする
            if (m_arnCurrentPageNum[7] >= m_tabPageInfos.Count)
            {
                // ResetPage does not zero slot 7, so this check is what pulls the page back after
                // removing favorites reduces the page count.
                m_arnCurrentPageNum[7] = 0;
            }

            // ページビューに状態を反映する
            m_tabMenu.SetPageNum(string.Empty +
                (m_arnCurrentPageNum[7] + 1) +
                "/" +
                m_arnAllPageNum[7]);

            // 生成予定情報からアイテムを生成してページをめくる
            foreach (Restaurant.RecipeInfo info in m_tabPageInfos[m_arnCurrentPageNum[7]])
            {
                // Only the current favorites page is queued; the label above is one-based, as in
                // the genre list.
                m_helper.DelayAddItem(info, RECIPE_ITEM_WIDTH, 156f);
            }

            // リストを並び替える
            m_helper.RepositionItems();
        }
    }

    /// <summary>
    /// The base class records the favorite change first. On the favorites tab the list is then
    /// rebuilt, so an unfavorited recipe disappears and a page emptied by the removal is dropped
    /// through the slot 7 check.
    /// </summary>
    protected override void OnTappedToFavoriteButton(int nRecipeId, bool bActive)
    {
        base.OnTappedToFavoriteButton(nRecipeId, bActive);
        if (m_currentTab == Menu.CATEGORY.RECIPE_FAVORITE)
        {
            RegenerateView();
        }
    }

    /// <summary>
    /// ソートボタンが押された際の処理
    /// </summary>
    protected void OnTappedSort()
    {
        // Only plays the touch sound and raises the event. Opening the sort selector and storing
        // the new choice are left to whoever receives TAP_OPEN_RECIPE_SORT_SELECT.
        Sound.PlaySe("SE_SYS_TOUCH", 0f);
        NotifyUIEvent(UI_EVENT.TAP_OPEN_RECIPE_SORT_SELECT);
    }

    /// <summary>
    /// ソートに応じたアニメ名を返します
    /// </summary>
    protected string GetSortAnimName(MenuRecipeSortSelectView.SORT_TYPE eType)
    {
        // Maps each sort type to the sort button's animation name. An unrecognized value logs an
        // error and shows the default animation.
        switch (eType)
        {
            case MenuRecipeSortSelectView.SORT_TYPE.DEFAULT:
                return "Default";
            case MenuRecipeSortSelectView.SORT_TYPE.COST:
                return "Cost";
            case MenuRecipeSortSelectView.SORT_TYPE.NEW:
                return "New";
            case MenuRecipeSortSelectView.SORT_TYPE.GOURMET:
                return "Gourmet";
            case MenuRecipeSortSelectView.SORT_TYPE.RARELITY:
                return "Rarelity";
            case MenuRecipeSortSelectView.SORT_TYPE.LEVEL:
                return "Level";
            case MenuRecipeSortSelectView.SORT_TYPE.RICH:
                return "Rich";
            default:
                DebugUtil.LogError("Unknown Sort Type");
                return "Default";
        }
    }

    #region STATIC_PRIVATE_CLASS

    /// <summary>
    /// The base order sorts ascending by genre, then sub-genre, then id. Each subclass overrides
    /// Compare and calls this version on ties, so recipes with an equal primary key still come out
    /// in a fixed order.
    /// </summary>
    protected class CompareByDefault : IComparer<Restaurant.RecipeInfo>
    {
        public virtual int Compare(Restaurant.RecipeInfo infoA, Restaurant.RecipeInfo infoB)
        {
            // ジャンル1 < ジャンル2
            if (infoA.genre < infoB.genre) return -1;
            // ジャンル1 > ジャンル2
            if (infoA.genre > infoB.genre) return 1;
            // サブジャンル1 < サブジャンル2
            if (infoA.sub_genre < infoB.sub_genre) return -1;
            // サブジャンル1 > サブジャンル2
            if (infoA.sub_genre > infoB.sub_genre) return 1;
            // ID1 < ID2
            if (infoA.id < infoB.id) return -1;
            // ID1 > ID2
            if (infoA.id > infoB.id) return 1;
            // すべて等しい
            return 0;
        }
    }

    protected class CompareByCost : CompareByDefault
    {
        public override int Compare(Restaurant.RecipeInfo infoA, Restaurant.RecipeInfo infoB)
        {
            // Both costs are recomputed on every comparison, so CalcRecipeCost runs many times
            // during one sort. Equal costs fall back to the default keys.
            int costA = RestaurantWork.Instance.CalcRecipeCost(infoA);
            int costB = RestaurantWork.Instance.CalcRecipeCost(infoB);

            // 降順に並び替える。（とりあえずCost高い方が価値があるのでは、と思ったので）
            if (costA > costB) return -1;
            if (costA < costB) return 1;

            return base.Compare(infoA, infoB);
        }
    }

    protected class CompareByNew : CompareByDefault
    {
        /// <summary>
        /// A larger get_date sorts earlier; equal dates fall back to genre, sub-genre and id.
        /// </summary>
        public override int Compare(Restaurant.RecipeInfo infoA, Restaurant.RecipeInfo infoB)
        {
            // get_date1 > get_date2
            if (infoA.get_date > infoB.get_date) return -1;
            // get_date1 < get_date2
            if (infoA.get_date < infoB.get_date) return 1;

            return base.Compare(infoA, infoB);
        }
    }

    protected class CompareByGourmet : CompareByDefault
    {
        public override int Compare(Restaurant.RecipeInfo infoA, Restaurant.RecipeInfo infoB)
        {
            // 美味しさはレベルに過度に依存するためCalcRecipeDeliciousnessByLevelを利用する
            int deliciousnessA = Mathf.FloorToInt((float)RestaurantWork.Instance.CalcRecipeDeliciousnessByLevel(infoA, infoA.level));
            int deliciousnessB = Mathf.FloorToInt((float)RestaurantWork.Instance.CalcRecipeDeliciousnessByLevel(infoB, infoB.level));

            // The values are floored to int before comparing. Example: deliciousness 12.3 and 12.9
            // both become 12 and are then ordered by the default keys.
            if (deliciousnessA > deliciousnessB) return -1;
            if (deliciousnessA < deliciousnessB) return 1;

            return base.Compare(infoA, infoB);
        }
    }

    protected class CompareByRarelity : CompareByDefault
    {
        /// <summary>
        /// Higher rarelity comes first; equal rarelity falls back to the default keys.
        /// </summary>
        public override int Compare(Restaurant.RecipeInfo infoA, Restaurant.RecipeInfo infoB)
        {
            // rarelity1 > rarelity2
            if (infoA.rarelity > infoB.rarelity) return -1;
            // rarelity1 < rarelity2
            if (infoA.rarelity < infoB.rarelity) return 1;

            return base.Compare(infoA, infoB);
        }
    }

    protected class CompareByLevel : CompareByDefault
    {
        /// <summary>
        /// Higher level comes first; equal levels fall back to genre, sub-genre and id.
        /// </summary>
        public override int Compare(Restaurant.RecipeInfo infoA, Restaurant.RecipeInfo infoB)
        {
            // level1 > level2
            if (infoA.level > infoB.level) return -1;
            // level1 < level2
            if (infoA.level < infoB.level) return 1;

            return base.Compare(infoA, infoB);
        }
    }

    protected class CompareByRich : CompareByDefault
    {
        public override int Compare(Restaurant.RecipeInfo infoA, Restaurant.RecipeInfo infoB)
        {
            // Prices are recomputed on each comparison, as in CompareByCost. The higher price
            // sorts first, and equal prices use the default order.
            int priceA = RestaurantWork.Instance.CalcRecipePrice(infoA);
            int priceB = RestaurantWork.Instance.CalcRecipePrice(infoB);

            // 値段降順
            if (priceA > priceB) return -1;
            if (priceA < priceB) return 1;

            return base.Compare(infoA, infoB);
        }
    }

    #endregion
}
