/*
 * Holds the client's quest data in a static dictionary keyed by quest id, with filtered views and
 * status checks over it. Three coroutines queue server requests on HttpRequestManager: the full
 * list, an update check and progress. Their response handlers rebuild or merge the dictionary, set
 * the shared IsLoading, IsLoadError, IsCancel, ErrorCode, IsUpdated and IsOpened flags, and clear
 * IsLoading last. Outside tutorial mode the handler calls the stored callback itself. In tutorial
 * mode the coroutine waits for IsLoading to drop and then calls the callback. The dictionary stays
 * null until Clear or a list response runs, and several queries assume it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxtaVel;

/// <summary>
/// クエスト機能のワーク.
/// </summary>
public static class QuestWork
{
    /// <summary>ホワイトストーブクエストのID.</summary>
    private const int WhiteStoveQuestID = 2;
    /// <summary>キッチンキャビネットクエストのID.</summary>
    private const int WhiteCabinetQuestID = 4;

    /// <summary>ホワイトストーブの家具ID.</summary>
    public const int WhiteStoveFurnitureID = 1008;

    /// <summary>キッチンキャビネットの家具ID.</summary>
    public const int WhiteCabinetFurnitureID = 1006;

    /// <summary>
    /// クエスト画像のパスを返す.
    /// </summary>
    /// <returns>アンダーバーを含むクエスト画像のパス.</returns>
    /// <param name="quest_id">クエストID.</param>
    public static string GetQuestImagePath(int quest_id) {
        // D3 pads to at least three digits, so id 7 gives quest_img_007 and id 1234 stays 1234.
        return string.Format("Textures/Managed/quest_img_{0:D3}", quest_id);
    }

    /// <summary>
    /// クエストデータを返す.
    /// </summary>
    /// <returns>クエストデータ.</returns>
    /// <param name="quest_id">クエストID.</param>
    public static Quest.QuestData GetQuestData(int quest_id) {
        // Returns null both before any load and for an unknown id, so callers cannot tell these
        // two cases apart.
        if( QuestDictionary == null ) {
            return null;
        }

        if( !QuestDictionary.ContainsKey(quest_id) ) {
            return null;
        }

        return QuestDictionary[ quest_id ];
    }

    /// <summary>
    /// クエスト情報の有無.
    /// </summary>
    /// <value>true 有り / false 無し.</value>
    public static bool Existence {
        get {
            // True after Clear even when no quest has been added.
            return(QuestDictionary != null);
        }
    }

    /// <summary>
    /// 非公開依頼の情報.
    /// </summary>
    /// <value>非公開依頼の情報.</value>
    public static StageQuest StageQuest { get; private set; }

    /// <summary>
    /// クエスト情報を読み込み中のフラグ.
    /// </summary>
    /// <value>読み込み中なら true.</value>
    public static bool IsLoading { get; private set; }

    /// <summary>
    /// クエスト情報を読み込み中に失敗したフラグ.
    /// </summary>
    /// <value>失敗していたら true.</value>
    public static bool IsLoadError { get; private set; }

    /// <summary>
    /// クエスト情報を読み込み中にキャンセルされたフラグ.
    /// </summary>
    /// <value>キャンセルされていたら true.</value>
    public static bool IsCancel { get; private set; }

    /// <summary>
    /// クエスト情報が途中で更新されたフラグ.
    /// </summary>
    /// <value>更新されたなら true.</value>
    public static bool IsUpdated { get; private set; }

    /// <summary>
    /// 途中で新規受付開始されたフラグ.
    /// </summary>
    /// <value>新規受付開始なら true.</value>
    public static bool IsOpened { get; private set; }

    /// <summary>
    /// 通信エラーのエラーコード.
    /// </summary>
    /// <value>通信エラーのエラーコード.</value>
    public static uint ErrorCode { get; private set; }

    /// <summary>
    /// チュートリアルフラグ.
    /// </summary>
    /// <value>チュートリアルなら true.</value>
    private static bool IsTutorial { get; set; }

    /// <summary>
    /// クエスト情報のコールバックデリゲート.
    /// </summary>
    /// <param name="error"></param>
    public delegate void QuestLoadCallback(uint error);

    /// <summary>
    /// クエスト情報のコールバック.
    /// </summary>
    /// <value>コールバック.</value>
    private static QuestLoadCallback QuestLoadCb { get; set; }

    /// <summary>
    /// クエスト情報の更新チェックのコールバックデリゲート.
    /// </summary>
    /// <param name="error"></param>
    /// <param name="updated"></param>
    public delegate void QuestCheckCallback(uint error, bool updated);

    /// <summary>
    /// クエスト情報の更新チェックのコールバック.
    /// </summary>
    /// <value>コールバック.</value>
    private static QuestCheckCallback QuestCheckCb { get; set; }

    /// <summary>
    /// クエスト進捗情報のコールバックデリゲート.
    /// </summary>
    /// <param name="error"></param>
    public delegate void QuestCheckProgressCallback(uint error);

    /// <summary>
    /// クエスト進捗情報のコールバック.
    /// </summary>
    /// <value>コールバック.</value>
    private static QuestCheckProgressCallback QuestCheckProgressCb { get; set; }

    /// <summary>
    /// タイプ/ステータスが一致するクエスト指定でのフィルタリング取得.
    /// </summary>
    /// <returns>フィルタリングされた Enumerable クエスト情報.</returns>
    /// <param name="type">Type.</param>
    /// <param name="status">Status.</param>
    public static IEnumerable<Quest.QuestData> GetQuestList(Quest.Type type, Quest.Status status) 
    {
        // These queries are deferred LINQ, filtered when enumerated, and need QuestDictionary to
        // be non-null when called.
        return QuestDictionary.Values.Where(
                q => ( (q.type == type) && (q.status == status) )
            );
    }

    /// <summary>
    /// ステータスが一致するクエスト指定でのフィルタリング取得.
    /// </summary>
    /// <returns></returns>
    /// <param name="status">Status.</param>
    public static IEnumerable<Quest.QuestData> GetQuestList(Quest.Status status) 
    {
        return QuestDictionary.Values.Where(
                q => q.status == status
            );
    }

    /// <summary>
    /// 条件が一致するクエスト指定でのフィルタリング取得
    /// </summary>
    /// <param name="pred">Predicate条件指定</param>
    /// <returns>フィルタリングされた Enumerable クエスト情報.条件が null なら null.</returns>
    public static IEnumerable<Quest.QuestData> GetQuestList(System.Predicate<Quest.QuestData> pred) 
    {
        // A null predicate gives null, not an empty sequence.
        if( pred == null ) {
            return null;
        }

        return QuestDictionary.Values.Where(
                q => pred(q)
            );
    }

    /// <summary>
    /// タイプ/ステータスが一致しないクエスト指定でのフィルタリング取得.
    /// </summary>
    /// <returns>フィルタリングされた Enumerable クエスト情報.</returns>
    /// <param name="type">Type.</param>
    /// <param name="status">Status.</param>
    public static IEnumerable<Quest.QuestData> GetQuestListNotType(Quest.Type type, Quest.Status status) 
    {
        // Matches every type except the given one, while still requiring the exact status.
        return QuestDictionary.Values.Where(
                q => ( (q.type != type) && (q.status == status) )
            );
    }

    /// <summary>
    /// 更新表示が必要なクエスト情報の取得.未更新のフラグは含まれない.
    /// </summary>
    /// <returns>Enumerableのクエスト情報.</returns>
    public static IEnumerable<Quest.QuestData> GetUpdatedQuestList() {
        // Sorted by id so display order is stable; the other lists follow dictionary enumeration
        // order.
        return QuestDictionary.Values.Where(
                q => ( q.updated == true )
            ).OrderBy( q => q.id );
    }

    /// <summary>
    /// クエスト情報を表示する為に順番にリストをたどる.
    /// </summary>
    /// <param name="action">取得結果を使用するコールバック関数.</param>
    public static void TraverseList(System.Action<Quest.QuestData> action) {
        if( action == null ) {
            return;
        }

        // Visits entries in dictionary order, not sorted by id, and needs the dictionary to be
        // set.
        foreach( var q in QuestDictionary ) {
            action( q.Value );
        }
    }

    /// <summary>クエストの依頼状態一覧を取得.</summary>
    /// <param name="action">取得結果を使用するコールバック関数.</param>
    public static void TraverseStageList(System.Action<Stage.StageQuestInfo> action)
    {
        if (action == null) {
            return;
        }
        // Reads the stage manager's quest info, not QuestDictionary, with a predicate that keeps
        // every entry.
        var quests = RestaurantManager.Instance.StageManager.GetQuestList(q => true);
        foreach( var q in quests ) {
            action(q);
        }
    }

    /// <summary>
    /// クエストの有無を取得.
    /// </summary>
    /// <returns>true 有り　false 無し.</returns>
    /// <param name="quest_id">クエストID.</param>
    public static bool Exists(int quest_id) {
        if( QuestDictionary == null ) {
            return false;
        }

        return QuestDictionary.ContainsKey(quest_id);
    }

    /// <summary>
    /// クエストの成功状態を取得.
    /// </summary>
    /// <returns>true 成功　false それ以外.</returns>
    /// <param name="quest_id">クエストID.</param>
    public static bool IsSuccess(int quest_id) {
        Quest.QuestData quest = GetQuestData(quest_id);
        if( quest == null ) {
            return false;
        }

        // Both Complete and CompletedStart count as success.
        return( (quest.status == Quest.Status.Complete) || (quest.status == Quest.Status.CompletedStart) );
    }

    /// <summary>
    /// クエストの受諾状態を取得.
    /// </summary>
    /// <returns>true 受諾中　false それ以外.</returns>
    /// <param name="quest_id">クエストID.</param>
    public static bool Accepted(int quest_id)
    {
        Quest.QuestData quest = GetQuestData(quest_id);
        if( quest == null ) {
            return false;
        }

        // Only Start counts; completed or other states give false.
        return( quest.status == Quest.Status.Start );
    }

    /// <summary>
    /// ホワイトストーブクエストの受理中フラグを返す.
    /// </summary>
    /// <returns>ホワイトストーブクエスト受理中なら true.</returns>
    public static bool QuestWhiteStoveAcccepted() {
        return Accepted(WhiteStoveQuestID);
    }

    /// <summary>
    /// キッチンキャビネットクエストの受理中フラグを返す.
    /// </summary>
    /// <returns>キッチンキャビネットクエスト受理中なら true.</returns>
    public static bool QuestWhiteCabinetAcccepted() {
        return Accepted(WhiteCabinetQuestID);
    }

    /// <summary>
    /// 新規受領中クエストの有無を返す
    /// </summary>
    /// <returns>新規受領中クエストがあれば true.</returns>
    /// <param name="tab">クエストのタブ指定</param>
    public static bool NewQuestAcccepted(Quest.TabType tab)
    {
        var quests = GetQuestList(dat => ( (dat.status == Quest.Status.Start) && (dat.new_flag) && (dat.tab == tab) ) );
        // Count walks the whole filtered sequence; any one match gives true.
        return( quests.Count() > 0 );
    }

    /// <summary>クエスト情報初期化.</summary>
    public static void Clear() {
        // Replaces the dictionary instead of emptying it, so a GetQuestList sequence made earlier
        // still filters the old dictionary's values.
        QuestDictionary = new Dictionary<int, Quest.QuestData>();
        IsUpdated = false;
    }

    /// <summary>
    /// クエスト新規受領中フラグの全リセット.
    /// </summary>
    public static void ClearAllNewFlags() {
        foreach( var q in QuestDictionary ) {
            // Only entries whose new_flag is set are reset.
            if( q.Value.new_flag ) {
                q.Value.ResetNewFlag();
            }
        }
    }

    /// <summary>
    /// クエスト情報の追加.
    /// </summary>
    /// <param name="data">クエスト情報.</param>
    public static void Add(Quest.QuestData data) {
        if( data == null ) {
            return;
        }

        // A duplicate id overwrites the stored entry; null data was already ignored above.
        if( QuestDictionary.ContainsKey(data.id) ) {
            QuestDictionary[ data.id ] = data;
        }
        else {
            QuestDictionary.Add( data.id, data );
        }
    }

    /// <summary>
    /// クエスト情報更新フラグのリセット.
    /// </summary>
    private static void ResetUpdatedFlag() {
        // Called at the start of each update-check response so that only quests in that response
        // end up flagged.
        foreach( var q in QuestDictionary.Values ) {
            q.ResetUpdatedFlag();
        }

        IsUpdated = false;
    }

    /// <summary>
    /// チュートリアル時にクエスト情報更新フラグの設定.
    /// </summary>
    public static void SetUpdatedFlagAtTutorial() {
        foreach( var q in QuestDictionary.Values ) {
            // Ids 2 and above are flagged and lower ids are cleared, and IsUpdated is set to true
            // even if no quest qualifies.
            if( q.id >= 2 ) {
                q.SetUpdatedFlag();
            }
            else {
                q.ResetUpdatedFlag();
            }
        }

        IsUpdated = true;
    }

    /// <summary>
    /// パーセント目安の計算.
    /// </summary>
    /// <returns>0 から 100.</returns>
    /// <param name="rate">0.0 から 1.0.</param>
    public static int CalcPercentage(float rate) {
        // Only exact 0 and 1 map to 0 and 100, and anything between is held to 1–99. For example,
        // 0.004 gives 0.4, which is rounded by MathUtil.FloatToNearestInt and then raised to 1. In
        // the same way, 0.996 gives 99.6, which is capped at 99.
        rate = UnityEngine.Mathf.Clamp01(rate);
        int val = 0;
        if( rate == 1.0f ) {
            val = 100;
        }
        else if( rate == 0.0f ) {
            val = 0;
        }
        else {
            val = UnityEngine.Mathf.Clamp( MathUtil.FloatToNearestInt(rate * 100), 1, 99 );
        }

        return val;
    }

    /// <summary>
    /// クエスト情報のリクエスト.
    /// </summary>
    /// <returns>コルーチンイテレータ.</returns>
    /// <param name="cb_func">取得後に呼ばれるコールバック.</param>
    /// <param name="reboot">再起動後のリクエスト時には true.</param>
    /// <param name="tutorial">チュートリアル時には true.</param>
    public static IEnumerator RequestLoad(QuestLoadCallback cb_func, bool reboot, bool tutorial) {
        // Resets the shared status; IsLoading stays true until QuestListCbFunc clears it.
        IsLoading = true;
        IsLoadError = false;
        IsCancel = false;
        ErrorCode = 0;
        //チュートリアル中フラグ
        IsTutorial = tutorial;
        // Stored for QuestListCbFunc, which calls it only when IsTutorial is false.
        QuestLoadCb = cb_func;
        IsOpened = false;

        //リクエスト作成
        int nIndex = CommunicateManager.StartCreateRequest();
        Dictionary<string, object> dic = new Dictionary<string, object>();
        //引数セット
        CommunicateManager.AddRequest(nIndex, Communicate.GET_QUEST_LIST, dic);
        //返り値関数指定
        CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetQuestListCallback(QuestListCbFunc));

        //リクエスト完了作成
        RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
        request.Reboot = reboot;
        // AddRequest returns false while the request list is full, so this yields a frame and
        // retries.
        while( !HttpRequestManager.AddRequest(request) ) {
            //リストが満杯の場合は入るまで毎フレーム待つ
            yield return 0;
        }

        // In tutorial mode the handler skips the callback, so this coroutine waits for the
        // response, yields one more frame and then calls cb_func with ErrorCode. Otherwise the
        // coroutine ends once the request is queued.
        if( IsTutorial ) {
            while( IsLoading ) {
                //終了待ち
                yield return 0;
            }

            if( tutorial ) {
                yield return 0;
            }

            if( cb_func != null ) {
                cb_func( ErrorCode );
            }
        }
    }

    /// <summary>
    /// クエスト情報の更新チェック.
    /// </summary>
    /// <returns>コルーチンイテレータ.</returns>
    /// <param name="cb_func">取得後に呼ばれるコールバック.</param>
    /// <param name="reboot">再起動後のリクエスト時には true.</param>
    /// <param name="tutorial">チュートリアル時には true.</param>
    public static IEnumerator RequestCheck(QuestCheckCallback cb_func, bool reboot, bool tutorial) {
        // Same shared status as in RequestLoad; QuestCheckCbFunc is the one that clears IsLoading.
        IsLoading = true;
        IsLoadError = false;
        IsCancel = false;
        ErrorCode = 0;
        //チュートリアル中フラグ
        IsTutorial = tutorial;
        QuestCheckCb = cb_func;
        IsOpened = false;

        //リクエスト作成
        int nIndex = CommunicateManager.StartCreateRequest();
        Dictionary<string, object> dic = new Dictionary<string, object>();
        //引数セット
        CommunicateManager.AddRequest(nIndex, Communicate.CHECK_QUEST, dic);
        //返り値関数指定
        CommunicateManager.SetCallback(nIndex, new CommunicateManager.CheckQuestCallback(QuestCheckCbFunc));

        //リクエスト完了作成
        RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
        request.Reboot = reboot;
        while( !HttpRequestManager.AddRequest(request) ) {
            //リストが満杯の場合は入るまで毎フレーム待つ
            yield return 0;
        }

        // Unlike RequestLoad, this waits for the response in both modes, so a caller yielding on
        // this coroutine resumes only after the check has been handled.
        while( IsLoading ) {
            //終了待ち
            yield return 0;
        }

        // In tutorial mode ErrorCode and IsUpdated are delivered from here after one extra frame;
        // otherwise QuestCheckCbFunc has already called cb_func.
        if( IsTutorial ) {
            if( tutorial ) {
                yield return 0;
            }

            if( cb_func != null ) {
                cb_func( ErrorCode, IsUpdated );
            }
        }
    }

    /// <summary>
    /// クエスト進捗情報の更新チェック.
    /// </summary>
    /// <returns>コルーチンイテレータ.</returns>
    /// <param name="cb_func">取得後に呼ばれるコールバック.</param>
    public static IEnumerator RequestCheckProgress(QuestCheckProgressCallback cb_func) {
        IsLoading = true;
        IsLoadError = false;
        IsCancel = false;
        ErrorCode = 0;
        //チュートリアル中フラグ
        IsTutorial = false;
        // IsTutorial is false here, so QuestCheckProgressCbFunc passes the result to this
        // callback.
        QuestCheckProgressCb = cb_func;
        IsOpened = false;

        //リクエスト作成
        int nIndex = CommunicateManager.StartCreateRequest();
        Dictionary<string, object> dic = new Dictionary<string, object>();
        //引数セット
        CommunicateManager.AddRequest(nIndex, Communicate.GET_QUEST_PROGRESS, dic);
        //返り値関数指定
        CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetQuestProgressCallback(QuestCheckProgressCbFunc));

        //リクエスト完了作成
        RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
        // No Reboot flag is set on this request, unlike in the other two; the queue-full retry
        // works as in RequestLoad.
        while( !HttpRequestManager.AddRequest(request) ) {
            //リストが満杯の場合は入るまで毎フレーム待つ
            yield return 0;
        }

        if( IsTutorial )
        {
            while( IsLoading ) {
                //終了待ち
                yield return 0;
            }

            if( cb_func != null ) {
                cb_func( ErrorCode );
            }
        }
    }

    /// <summary>
    /// クエスト情報のコールバック.
    /// </summary>
    /// <param name="error">エラーコード.</param>
    /// <param name="list">クエスト情報のリスト構造体参照.</param>
    private static void QuestListCbFunc(uint error, ref QuestInfoList list) {
        //クエスト情報の格納
        Clear();
        // Clear has already run, so a failed request leaves an empty dictionary rather than the
        // previous quests.
        ErrorCode = error;
        if( error == 0 ) {
            if( list.nums > 0 ) {
                // Each server entry becomes a fresh QuestData, and entries are read only when nums
                // is positive.
                foreach( var quest in list.infos ) {
                    Add( new Quest.QuestData(quest) );
                }
            }
        }
        else {
            IsLoadError = true;
            // Error 1 marks a cancel from the communication error dialog; other nonzero codes are
            // logged in hex, so 500 appears as 01f4.
            if( error == 1 ) {    //キャンセル（通信エラー時のダイアログ）
                IsCancel = true;
            }
            else {
                DebugUtil.LogWarning("QuestList : communicate error " + error.ToString("x4") );
            }
        }
        // The callback runs while IsLoading is still true; clearing it last means a waiting
        // tutorial coroutine resumes only after the dictionary is filled.
        if( !IsTutorial  && QuestLoadCb != null ) {
            QuestLoadCb( ErrorCode );
        }
        IsLoading = false;
    }

    /// <summary>
    /// クエスト情報更新チェックのコールバック.
    /// </summary>
    /// <param name="error">エラーコード.</param>
    /// <param name="list">クエスト情報の更新チェックのリスト構造体参照.</param>
    private static void QuestCheckCbFunc(uint error, ref CheckQuestList list) {
        //クエスト情報の更新
        ResetUpdatedFlag();
        // ResetUpdatedFlag has already cleared the per-quest flags and IsUpdated, so only entries
        // in this response are marked; it also needs the dictionary to be set.
        ErrorCode = error;
        if( error == 0 ) {
            DebugUtil.Log("Quest s:" + list.success_nums + " f:" + list.failure_nums + " o:" + list.open_nums);
            if( list.success_nums > 0 ) {
                foreach( var quest in list.success ) {
                    // The stored entry for the id, or null for an unseen id, goes into the new
                    // QuestData, which then replaces that entry.
                    Add( new Quest.QuestData(quest, GetQuestData(quest.qid)) );
                }
                IsUpdated = true;
            }
            if( list.failure_nums > 0 ) {
                foreach( var quest in list.failure ) {
                    Add( new Quest.QuestData(quest, GetQuestData(quest.qid)) );
                }
                IsUpdated = true;
            }
            if( list.open_nums > 0 ) {
                foreach( var quest in list.open ) {
                    Add( new Quest.QuestData(quest, GetQuestData(quest.qid)) );
                }
                IsUpdated = true;
                // IsOpened is set only when the response contains newly opened quests.
                IsOpened = true;
            }
            // StageQuest is replaced only on success; happening stage quests or a nonzero
            // end_quest_id also count as an update.
            StageQuest = list.stage_quest;
            if( (list.stage_quest.happen_nums > 0) || (StageQuest.end_quest_id > 0) ) {
                IsUpdated = true;
            }
        }
        else {
            IsLoadError = true;
            if( error == 1 ) {    //キャンセル（通信エラー時のダイアログ）
                IsCancel = true;
            }
            else {
                DebugUtil.LogWarning("QuestCheck : communicate error " + error.ToString("x4") );
            }
        }
        // The callback receives the final IsUpdated, and in tutorial mode RequestCheck reads the
        // same value after IsLoading clears.
        if( !IsTutorial && QuestCheckCb != null ) {
            QuestCheckCb( ErrorCode, IsUpdated );
        }
        IsLoading = false;
    }

    /// <summary>
    /// クエスト進捗チェックのコールバック.
    /// </summary>
    /// <param name="error">エラーコード.</param>
    /// <param name="list">進捗情報のリスト構造体参照.</param>
    private static void QuestCheckProgressCbFunc(uint error, ref QuestProgressList list) {
        //クエスト情報の更新
        ErrorCode = error;
        // Unlike the other handlers, nothing is cleared or reset first: progress entries merge
        // into the existing dictionary, and updated flags stay as they were.
        if( error == 0 ) {
            DebugUtil.Log("Quest p:" + list.nums);
            if( list.nums > 0 ) {
                foreach( var progress in list.infos ) {
                    // Passing the stored entry for the id lets the new QuestData build on earlier
                    // data when there is any.
                    Add( new Quest.QuestData(progress, GetQuestData(progress.qid)) );
                }
            }
        }
        else {
            IsLoadError = true;
            if( error == 1 ) {    //キャンセル（通信エラー時のダイアログ）
                IsCancel = true;
            }
            else {
                DebugUtil.LogWarning("QuestProgress : communicate error " + error.ToString("x4") );
            }
        }
        if( !IsTutorial && QuestCheckProgressCb != null ) {
            QuestCheckProgressCb( ErrorCode );
        }
        // Cleared after the callback, as in the other two handlers.
        IsLoading = false;
    }

    /// <summary>
    /// クエスト情報の辞書.
    /// </summary>
    private static Dictionary<int, Quest.QuestData> QuestDictionary = null;
}
