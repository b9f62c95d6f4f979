// INCLUDES =====

using System.Collections;
using System.Collections.Generic;
using IxtaVel;
using Restaurant;


// PUBLIC STATES ================================================================

// passed from game work to UI.
public static class CompositionWork
{
    /// <summary>
    /// True only after CompositionInfoCbFunc has built all three lookup tables from a successful
    /// response; Clear sets it back to false, and a failed load leaves it unchanged.
    /// </summary>
    public static bool IsLoaded { get; private set; }


    // 前回の合成の生値
    private static ResActRecipePowerUp s_raw_pw_res = null;


    // このコードをstatic.contructorにしない理由: いまはgame.workのロード処理において、
    // ゲーム開始時はローディング中などにローカルから生成できるようにしたくて、
    // このデータも、game.workのロード通信処理においてロードしてる
    public static void Clear()
    {
        // Only the lookup tables are reset; a pending power-up result in s_raw_pw_res is kept, so
        // GetPowerUpResult and UpdateGameWorkByPowerUpResult still see it after Clear.
        IsLoaded = false;

        s_powerup_rich_cost_by_base_level = null;
        s_powerup_rich_cost_by_rarity = null;
        s_powerup_gain_exp_by_rarity = null;
        s_powerup_gain_exp_by_genre = null;
    }


    /// <summary>
    /// Cost is the base recipe's level cost plus one rarity cost per non-zero add slot, or -1 on
    /// any failure. Example: if base level 3 maps to 100 and add_ids {12, 0, 40} have rarities
    /// costing 20 and 50, the result is 100 + 20 + 50 = 170.
    /// </summary>
    public static int CalcPowerUpRichCost( Composition.PowerUpParam param )
    {
        if( !IsValidPowerUpParam( param ) ) {
            DebugUtil.LogError( "CalcPowerUpRichCost: invalid param." );
            return -1;
        }

        // The tables stay null until a successful RequestLoadInfos, and Clear makes them null
        // again.
        if( s_powerup_rich_cost_by_base_level == null ) {
            DebugUtil.LogError( "CalcPowerUpRichCost: not loaded params for level." );
            return -1;
        }
        if( s_powerup_rich_cost_by_rarity == null ) {
            DebugUtil.LogError( "CalcPowerUpRichCost: not loaded params for rarity." );
            return -1;
        }

        RecipeInfo base_recipe = RestaurantWork.Instance.GetRecipeInfo( param.base_id );
        if( base_recipe == null || base_recipe.id == 0 ) {
            DebugUtil.LogError( "CalcPowerUpRichCost: not found base recipe." );
            return -1;
        }

        // A base level missing from this table cannot be powered up at all.
        // IsAvailableRecipeLevelForPowerUpBase uses the same test.
        if( !s_powerup_rich_cost_by_base_level.ContainsKey( base_recipe.level ) ) {
            DebugUtil.LogError( "CalcPowerUpRichCost: not found param by base level." );
            return -1;
        }
        int cost = s_powerup_rich_cost_by_base_level[ base_recipe.level ];

        // Zero ids mark empty slots and add nothing to the cost.
        foreach( int id in param.add_ids ) {
            if( id == 0 ) {
                continue;
            }

            RecipeInfo add_recipe = RestaurantWork.Instance.GetRecipeInfo( id );
            if( add_recipe == null || add_recipe.id == 0 ) {
                DebugUtil.LogError( "CalcPowerUpRichCost: not found add recipe." );
                // One unknown add recipe makes the whole result -1 rather than a partial sum.
                return -1;
            }

            if( !s_powerup_rich_cost_by_rarity.ContainsKey( add_recipe.rarelity ) ) {
                DebugUtil.LogError( "CalcPowerUpRichCost: not found param by rarity." );
                return -1;
            }

            cost += s_powerup_rich_cost_by_rarity[ add_recipe.rarelity ];
        }

        return cost;
    }


    /// <summary>
    /// Total exp starts at 0 and adds calcPowerUpGainExp for each non-zero add slot. The base
    /// recipe affects the result only through its genre row. Any missing recipe or table entry
    /// gives -1.
    /// </summary>
    public static int CalcPowerUpGainExp( Composition.PowerUpParam param )
    {
        if( !IsValidPowerUpParam( param ) ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: invalid param." );
            return -1;
        }

        if( s_powerup_gain_exp_by_genre == null ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not loaded params for genre." );
            return -1;
        }
        if( s_powerup_gain_exp_by_rarity == null ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not loaded params for rarity." );
            return -1;
        }

        RecipeInfo base_recipe = RestaurantWork.Instance.GetRecipeInfo( param.base_id );
        if( base_recipe == null || base_recipe.id == 0 ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not found base recipe." );
            return -1;
        }
        // Gain exp uses a two-level table: the base genre picks a row, then the add genre picks
        // the bonus inside it.
        if( !s_powerup_gain_exp_by_genre.ContainsKey( base_recipe.genre ) ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not found param by base genre(0)." );
            return -1;
        }
        var param_by_genre = s_powerup_gain_exp_by_genre[ base_recipe.genre ];
        if( param_by_genre == null ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not found param by base genre(1)." );
            return -1;
        }

        int result = 0;

        foreach( int id in param.add_ids ) {
            if( id == 0 ) {
                continue;
            }

            RecipeInfo add_recipe = RestaurantWork.Instance.GetRecipeInfo( id );
            if( add_recipe == null || add_recipe.id == 0 ) {
                return -1;
            }

            // Both keys are checked here because calcPowerUpGainExp indexes the tables directly
            // and does no checks of its own.
            if( !param_by_genre.ContainsKey( add_recipe.genre ) ) {
                DebugUtil.LogError( "CalcPowerUpGainExp: not found param by add genre." );
                return -1;
            }
            if( !s_powerup_gain_exp_by_rarity.ContainsKey( add_recipe.rarelity ) ) {
                DebugUtil.LogError( "CalcPowerUpGainExp: not found param by raritry." );
                return -1;
            }

            result += calcPowerUpGainExp( base_recipe, add_recipe );
        }

        return result;
    }


    // 豪華版の経験値計算
    public static int CalcPowerUpGainExp( int base_id, int add_id )
    {
        // Runs the same lookup checks as the array overload, for a single base/add pair, but skips
        // IsValidPowerUpParam.
        if( s_powerup_gain_exp_by_genre == null ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not loaded params for genre." );
            return -1;
        }
        if( s_powerup_gain_exp_by_rarity == null ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not loaded params for rarity." );
            return -1;
        }

        RecipeInfo base_recipe = RestaurantWork.Instance.GetRecipeInfo( base_id );
        if( base_recipe == null || base_recipe.id == 0 ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not found base recipe." );
            return -1;
        }
        if( !s_powerup_gain_exp_by_genre.ContainsKey( base_recipe.genre ) ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not found param by base genre(0)." );
            return -1;
        }
        var param_by_genre = s_powerup_gain_exp_by_genre[ base_recipe.genre ];
        if( param_by_genre == null ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not found param by base genre(1)." );
            return -1;
        }

        RecipeInfo add_recipe = RestaurantWork.Instance.GetRecipeInfo( add_id );
        if( add_recipe == null || add_recipe.id == 0 ) {
            return -1;
        }
        if( !param_by_genre.ContainsKey( add_recipe.genre ) ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not found param by add genre." );
            return -1;
        }
        if( !s_powerup_gain_exp_by_rarity.ContainsKey( add_recipe.rarelity ) ) {
            DebugUtil.LogError( "CalcPowerUpGainExp: not found param by raritry." );
            return -1;
        }

        return calcPowerUpGainExp( base_recipe, add_recipe );
    }


    /// <summary>
    /// Callers must have confirmed every key first, because the dictionary indexers throw
    /// KeyNotFoundException on a missing one. Example: rarity gain 10, genre bonus 5 and
    /// composition_bonus 3 give 18.
    /// </summary>
    static int calcPowerUpGainExp( RecipeInfo base_recipe, RecipeInfo add_recipe )
    {
        // baseGenre, addGenre -> bonus
        var param_by_genre = s_powerup_gain_exp_by_genre[ base_recipe.genre ];

        // rarity
        // bonus for composition type
        return s_powerup_gain_exp_by_rarity[ add_recipe.rarelity ]
            + param_by_genre[ add_recipe.genre ]
            + add_recipe.composition_bonus;
    }


    // 必要なIDが設定されているか
    public static bool IsValidPowerUpParam( Composition.PowerUpParam param )
    {
        // A base id of 0 means no base recipe is chosen.
        if( param.base_id == 0 ) {
            return false;
        }
        // RequestPowerup reads add_ids[0] through add_ids[3] and sends 0 for any slot past the end
        // of a shorter array; valid params have at most four entries, some of
        // which may be 0 for empty slots.
        if( param.add_ids == null || param.add_ids.Length > 4 ) {
            // A null array or one with more than four slots is rejected here, so RequestPowerup
            // can read up to four slots.
            return false;
        }
        // At least one slot must be non-zero. For example {0, 7, 0} is valid, while {} or {0, 0}
        // is not.
        foreach( int id in param.add_ids ) {
            if( id != 0 ) {
                return true;
            }
        }
        return false;
    }


    // 強化可能なレシピレベルかどうか
    public static bool IsAvailableRecipeLevelForPowerUpBase( int level )
    {
        // Returns false before the tables are loaded, so no level counts as powerable until then.
        if( s_powerup_rich_cost_by_base_level == null ) {
            return false;
        }

        return s_powerup_rich_cost_by_base_level.ContainsKey( level );
    }


    // 今回の合成結果を取得
    public static Composition.PowerUpResult GetPowerUpResult()
    {
        // The result is null when no successful power-up response is pending, or after
        // UpdateGameWorkByPowerUpResult has used it.
        if( s_raw_pw_res == null ) {
            return null;
        }

        // Builds a new UI-side object on each call and leaves the raw response in place, so this
        // can be called repeatedly before the work update.
        Composition.PowerUpResult result = new Composition.PowerUpResult();
        result.next_exp = s_raw_pw_res.next_exp;
        result.now_exp = s_raw_pw_res.now_exp;
        result.now_level = s_raw_pw_res.now_level;
        result.pre_level = s_raw_pw_res.pre_level;
        result.recipe_id = s_raw_pw_res.recipe_id;

        // Translates the server's result enum into the UI enum one case at a time.
        switch( s_raw_pw_res.result ) {
            #region 失敗
            case RECIPE_POWER_UP_RESULT.POWER_UP_FAILED:
            result.result = Composition.POWERUP_RESULT.FAILED;
            break;
            #endregion

            #region 成功
            case RECIPE_POWER_UP_RESULT.POWER_UP_SUCCESS:
            result.result = Composition.POWERUP_RESULT.SUCCESS;
            break;
            #endregion

            #region 豪華成功
            case RECIPE_POWER_UP_RESULT.POWER_UP_SO_GOOD:
            result.result = Composition.POWERUP_RESULT.SO_GOOD;
            break;
            #endregion
        
            // An unmapped server result returns null, which callers cannot tell apart from having
            // no result.
            default:
            DebugUtil.LogError( "GetPowerUpResult: unsupported result -> " + s_raw_pw_res.result );
            return null;
        }

        return result;
    }


    // 強化結果を各ゲームワークへ反映
    // ※ ※ ※ 強化失敗時、allUpdate は無視してください
    public static void UpdateGameWorkByPowerUpResult( Composition.PowerUpParam param )
    {
        // Expects one call after each successful RequestPowerup. The raw result is cleared at the
        // end, so a second call only logs this error.
        if( s_raw_pw_res == null ) {
            DebugUtil.LogError( "UpdateGameWorkByPowerUpResult: not completed powerup or already updated work." );
            return;
        }

        // get information for ingredient materials costed.
        var base_recipe = RestaurantWork.Instance.GetRecipeInfo( s_raw_pw_res.recipe_id );
        // If the base recipe is missing, the method returns before any work is changed, and the
        // raw result stays pending.
        if( base_recipe == null || base_recipe.id == 0 ) {
            DebugUtil.LogError( "UpdateGameWorkByPowerUpResult: not found base recipe. id -> " + s_raw_pw_res.recipe_id );
            return;
        }

        // update level and exp for target recipe.
        RestaurantWork.Instance.UpdateRecipeLevel( s_raw_pw_res.recipe_id, s_raw_pw_res.now_level );
        // Level and exp are written straight from the server values, not worked out on the client.
        RestaurantWork.Instance.UpdateRecipeExp( s_raw_pw_res.recipe_id, s_raw_pw_res.now_exp, s_raw_pw_res.next_exp );

        // update recipe info work.
        foreach( AddRecipeInfo add in s_raw_pw_res.add_info ) {
            // Add slots with id 0 are empty and skipped. An unknown recipe is logged and skipped,
            // so the other slots are still applied.
            if( add.recipe_id == 0 ) {
                continue;
            }

            var recipe = RestaurantWork.Instance.GetRecipeInfo( add.recipe_id );
            if( recipe == null || recipe.id == 0 ) {
                DebugUtil.LogError( "UpdateGameWorkByPowerUpResult: not found add recipe. id -> " + add.recipe_id );
                continue;
            }

            // The held count is overwritten with the server's remaining count, not decremented
            // locally.
            recipe.nums = add.nums;
        }

        // Update user status
        UserData.SetRich( (uint)s_raw_pw_res.now_rich );

        // update theme cooking data.
        UserData.SetThemeCookingEventPoint( s_raw_pw_res.now_theme_cooking_user_data.m_uEventPoint );
        // Idol types 1 to 6 map to array indices 0 to 5, so the point array must hold at least six
        // entries.
        for( int idol_type = 1; idol_type < 7; idol_type++ ) {
            UserData.SetThemeCookingIdolPoint( idol_type, s_raw_pw_res.now_theme_cooking_user_data.m_arusIdolPoints[ idol_type - 1 ] );
        }

        // リッチを再計算
        RestaurantManager.Instance.FloorMaster.CorrectRichByFoodsCurrentlyEating();

        // 生値はクリア
        s_raw_pw_res = null;
    }


    #region ==== Load infos & power up recipe. ====

    // ロードのリクエスト処理
    public static IEnumerator RequestLoadInfos()
    {
        // The coroutine queues a GET_COMPOSITION_INFO request and waits frame by frame until it is
        // queued, started and the manager is idle. The tables are filled by CompositionInfoCbFunc,
        // not here.
        int nIndex = CommunicateManager.StartCreateRequest();

        CommunicateManager.AddRequest( nIndex, Communicate.GET_COMPOSITION_INFO );

        CommunicateManager.SetCallback( nIndex, new CommunicateManager.GetCompsitionInfoCallback( CompositionInfoCbFunc ) );

        RequestData request = CommunicateManager.FinishCreateRequest( nIndex, false );

        // AddRequest returning false is retried every frame until the manager accepts the request.
        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }

        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }

        // IsBusy takes no request id, so this waits until the manager as a whole is idle.
        while( HttpRequestManager.IsBusy() )
        {
            yield return 0;
        }

        // An error is only logged and the coroutine ends normally. Callers should check IsLoaded
        // to learn whether the tables were built.
        if( HttpRequestManager.IsError() )
        {
            DebugUtil.LogWarning( string.Format( "CompositionWork.RequestLoadInfos: "
                + "ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode() ) );
        }
    }


    // 合成処理のリクエスト
    // pw_param: 強化プレイヤー情報（ベースレシピとその合成に使うレシピ）
    public static IEnumerator RequestPowerup( Composition.PowerUpParam pw_param )
    {
        // Sends base_id plus exactly four add slots; add_ids must be non-null, as
        // IsValidPowerUpParam checks. The response is stored by PowerupCbFunc for GetPowerUpResult
        // and UpdateGameWorkByPowerUpResult.
        int nIndex = CommunicateManager.StartCreateRequest();

        Dictionary<string, object> dicParam = new Dictionary<string, object>();
        dicParam.Add( "base_recipe", pw_param.base_id );
        // Missing slots are padded with 0. For example, add_ids {5, 9} is sent as 5, 9, 0, 0.
        dicParam.Add( "add_recipe00", pw_param.add_ids.Length > 0 ? pw_param.add_ids[ 0 ] : 0 );
        dicParam.Add( "add_recipe01", pw_param.add_ids.Length > 1 ? pw_param.add_ids[ 1 ] : 0 );
        dicParam.Add( "add_recipe02", pw_param.add_ids.Length > 2 ? pw_param.add_ids[ 2 ] : 0 );
        dicParam.Add( "add_recipe03", pw_param.add_ids.Length > 3 ? pw_param.add_ids[ 3 ] : 0 );

        CommunicateManager.AddRequest( nIndex, Communicate.ACT_RECIPE_POWER_UP, dicParam );

        CommunicateManager.SetCallback( nIndex, new CommunicateManager.ActRecipePowerUpCallback( PowerupCbFunc ) );

        RequestData request = CommunicateManager.FinishCreateRequest( nIndex, false );

        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }

        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }

        while( HttpRequestManager.IsBusy() )
        {
            yield return 0;
        }

        if( HttpRequestManager.IsError() )
        {
            // Only logged here; the error code also reaches PowerupCbFunc, which clears any
            // pending result.
            DebugUtil.LogWarning( string.Format( "CompositionWork.RequestPowerup: "
                + "ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode() ) );
        }
    }


    // ロード応答のコールバック
    static void CompositionInfoCbFunc( uint error, ResCompositionInfoList list )
    {
        // On a non-zero error the old tables are kept and IsLoaded is not set.
        if( error == 0 ) {
            s_powerup_rich_cost_by_base_level = new Dictionary<int, int>( list.level_info.Length );
            foreach( var item in list.level_info ) {
                // For duplicate levels the first entry wins.
                if( s_powerup_rich_cost_by_base_level.ContainsKey( item.level ) ) {
                    DebugUtil.LogError( "CompositionInfoCbFunc: already exists key. level -> " + item.level );
                    continue;
                }

                s_powerup_rich_cost_by_base_level.Add( item.level, item.rich_cost );
            }

            // Both rarity tables are filled from the same entries. The duplicate check on one
            // table keeps their key sets identical.
            s_powerup_gain_exp_by_rarity = new Dictionary<RECIPE_RARELITY, int>( list.rarelity_info.Length );
            s_powerup_rich_cost_by_rarity = new Dictionary<RECIPE_RARELITY, int>( list.rarelity_info.Length );
            foreach( var item in list.rarelity_info ) {
                if( s_powerup_gain_exp_by_rarity.ContainsKey( item.rarelity ) ) {
                    DebugUtil.LogError( "CompositionInfoCbFunc: already exists key. rarity -> " + item.rarelity );
                    continue;
                }

                s_powerup_gain_exp_by_rarity.Add( item.rarelity, item.gain_exp );
                s_powerup_rich_cost_by_rarity.Add( item.rarelity, item.rich_cost );
            }

            // Two passes are used: the first creates an empty row for every base genre, so the
            // second can index that row before adding each add-genre bonus.
            s_powerup_gain_exp_by_genre = new Dictionary<RECIPE_GENRE, Dictionary<RECIPE_GENRE, int>>();
            foreach( var item in list.genre_info ) {
                if( !s_powerup_gain_exp_by_genre.ContainsKey( item.base_genre ) ) {
                    s_powerup_gain_exp_by_genre.Add( item.base_genre, new Dictionary<RECIPE_GENRE, int>() );
                }
            }
            foreach( var item in list.genre_info ) {
                if( !s_powerup_gain_exp_by_genre.ContainsKey( item.base_genre ) ) {
                    DebugUtil.LogError( "CompositionCbFun: not contains key." );
                }

                Dictionary<RECIPE_GENRE, int> dic = s_powerup_gain_exp_by_genre[ item.base_genre ];
                // For a duplicate base/add genre pair the first bonus wins.
                if( dic.ContainsKey( item.add_genre ) ) {
                    DebugUtil.LogError( "CompositionInfoCbFunc: already exists key. genre -> " + item.add_genre );
                    continue;
                }

                dic.Add( item.add_genre, item.bonus_exp );
            }

            // Set last, after all three tables are built.
            IsLoaded = true;
        }
    }


    // 合成結果のコールバック
    static void PowerupCbFunc( uint error, ResActRecipePowerUp res )
    {
        // A success stores the response. A failure clears it, which also discards any earlier
        // result not yet applied.
        if( error == 0 ) {
            s_raw_pw_res = res;
        }
        else {
            s_raw_pw_res = null;
        }
    }


    /// <summary>
    /// Maps base recipe level to rich cost. Its keys also define which levels may serve as a
    /// power-up base.
    /// </summary>
    static Dictionary<int, int> s_powerup_rich_cost_by_base_level = null;
    /// <summary>
    /// Maps add recipe rarity to rich cost. It has the same keys as s_powerup_gain_exp_by_rarity.
    /// </summary>
    static Dictionary<RECIPE_RARELITY, int> s_powerup_rich_cost_by_rarity = null;
    static Dictionary<RECIPE_RARELITY, int> s_powerup_gain_exp_by_rarity = null;
    /// <summary>
    /// Maps base genre, then add genre, to bonus exp.
    /// </summary>
    static Dictionary<RECIPE_GENRE, Dictionary<RECIPE_GENRE, int>> s_powerup_gain_exp_by_genre = null;

    #endregion
}
