/*
 * Keeps one process-wide store of notice data fetched from the server and builds the requests that
 * fill or change it. Each Create* entry point queues a request through CommunicateManager and
 * attaches a callback, and that callback later writes the parsed response into the shared
 * dictionaries or the important-notice queue. The normal list fills the basic-info dictionary and
 * the detail request fills the detail dictionary. The forced ("important") list fills a queue of
 * unread notices, and forced detail requests fill a separate important-data dictionary. Delete and
 * read requests remove or update entries after the server succeeds. Every static member goes
 * through Instance, which creates and initializes the store on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxtaVel;
using static IxtaVel.ReqCommunicate;
using static IxtaVel.NotifyInfo;
using static IxtaVel.ResGetNotifyInfoData;
using CM = CommunicateManager;

/// <summary>
/// お知らせ情報
/// </summary>
public class NotifyInfoWork
{
    /// <summary>
    /// データセットクラス
    /// </summary>
    /// <remarks>
    /// <para>INFO_LIST、INFO_GET共に取得するデータがバラバラのものを同時に取得</para>
    /// <para>両方の取得完了後に表示に影響のあるものを格納</para>
    /// </remarks>
    public class NotifyInfoData
    {
        public NotifyInfo info;
        public ResGetNotifyInfoData data;

        /// <summary>
        /// Stores both references exactly as passed, with no null check.
        /// </summary>
        public NotifyInfoData(NotifyInfo info, ResGetNotifyInfoData data)
        {
            this.info = info;
            this.data = data;
        }
    }

    #region static

    /// <summary>
    /// Assigned only by the constructor; the Instance getter relies on that assignment.
    /// </summary>
    private static NotifyInfoWork s_Instance;

    #region 重要なお知らせ
    /// <summary>
    /// Holds only important notices whose new_flg was set, in the order the server listed them;
    /// getNotifyDataImportant consumes it from the front.
    /// </summary>
    private Queue<NotifyInfo> m_queueImportantInfo;
    /// <summary>
    /// 重要なお知らせデータディクショナリ
    /// </summary>
    private Dictionary<int, ResGetNotifyInfoData> m_dicImportantData;
    #endregion
    /// <summary>
    /// 基本情報ディクショナリ
    /// </summary>
    private Dictionary<int, NotifyInfo> m_dicNotifyInfo;
    /// <summary>
    /// 詳細情報ディクショナリ
    /// </summary>
    private Dictionary<int, ResGetNotifyInfoData> m_dicNotifyData;

    /// <summary>
    /// インスタンス
    /// </summary>
    public static NotifyInfoWork Instance
    {
        get
        {
            // The constructor stores itself in s_Instance, so the discarded new expression is
            // enough to register it; init must follow because the constructor leaves all four
            // collections null.
            if (s_Instance == null)
            {
                new NotifyInfoWork();
                s_Instance.init();
            }
            return s_Instance;
        }
    }

	/// <summary>
	/// 重要なお知らせリスト取得
	/// </summary>
	public static Dictionary<int, ResGetNotifyInfoData> NotifyDataDictionaryImportant { get { return Instance.m_dicImportantData; } }

    /// <summary>
    /// 基本情報リスト取得
    /// </summary>
    public static Dictionary<int, NotifyInfo> NotifyInfoDictionary { get { return Instance.m_dicNotifyInfo; } }
	
    /// <summary>
    /// 詳細情報リスト取得
    /// </summary>
    public static Dictionary<int, ResGetNotifyInfoData> NotifyDataDictionary { get { return Instance.m_dicNotifyData; } }

    /// <summary>
    /// 未読表示数
    /// </summary>
    /// <returns>未読数</returns>
    public static int CountNewNotifyInfo()
    {
        int count = 0;

        // Counts entries whose new_flg is set, e.g. three stored notices flagged true, false, true
        // give 2.
        foreach(var pair in NotifyInfoDictionary)
        {
            if(pair.Value.new_flg)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// 基本情報取得リクエストを作成する
    /// </summary>
    /// <returns>RequestData</returns>
    public static RequestData CreateRequestNotifyInfoList()
    {
        // A non-important list request whose handler rebuilds the basic-info dictionary.
        return Instance.createRequestNotifyInfoList(false, Instance.getNotifyInfoListHandler);
    }

    /// <summary>
    /// 重要なお知らせ取得
    /// </summary>
    /// <returns></returns>
    public static RequestData CreateRequestNotifyInfoListForced()
    {
        // The same list request with important set; its handler refills the important queue
        // instead of the basic-info dictionary.
        return Instance.createRequestNotifyInfoList(true, Instance.getNotifyInfoListForcedHandler);
    }

    public static RequestData CreateRequestNotifyInfoData(int[] ids)
    {
        // Results replace any existing detail entry with the same id in the detail dictionary.
        return Instance.createRequestNotifyInfoData(ids, false);
    }

    public static RequestData CreateRequestNotifyInfoDataForced(int[] ids)
    {
        // Results go to the important-data dictionary, where the first entry stored for an id is
        // kept.
        return Instance.createRequestNotifyInfoData(ids, true);
    }

    public static RequestData CreateRequestDeleteData(int[] ids)
    {
        // On success, the callback removes the ids from both the basic and detail dictionaries but
        // leaves the important collections untouched.
        return Instance.createRequestDeleteData(ids);
    }

    public static RequestData CreateRequestReadData(int[] ids, Action<uint> callback)
    {
        // The callback receives the server error code whether or not the read succeeded.
        return Instance.createRequestReadData(ids, callback);
    }

    public static IEnumerable<NotifyInfo> GetInfosForced(Predicate<NotifyInfo> pred = null)
    {
        if(pred == null)
        {
            // A missing predicate accepts every queued notice.
            pred = (NotifyInfo obj) => { return true; };
        }
        // The queue reference is taken at call time but filtered lazily, so the result must be
        // enumerated before the queue is dequeued or cleared, or enumeration fails.
        return Instance.m_queueImportantInfo.Where(i => pred(i));
    }

    /// <summary>
    /// 重要なお知らせ情報クリア
    /// </summary>
    public static void ClearImportantInfo()
    {
        // Empties both important collections in place, so an earlier lazy result of GetInfosForced
        // then yields nothing.
        Instance.m_dicImportantData.Clear();
        Instance.m_queueImportantInfo.Clear();
    }

    /// <summary>
    /// 重要なお知らせ情報クリア
    /// </summary>
    public static void ClearImportantInfo(List<int> deleteIds, Queue<NotifyInfo> newQueue)
    {
        // Only the listed ids lose their fetched data; other ids stay available for pairing.
        foreach (var id in deleteIds)
        {
            Instance.m_dicImportantData.Remove(id);
        }
        // The old queue object is emptied before the field moves to a copy of newQueue, so later
        // changes to the caller's queue do not reach the store.
        Instance.m_queueImportantInfo.Clear();
        Instance.m_queueImportantInfo = new Queue<NotifyInfo>(newQueue);
    }

    #endregion

    #region Instance

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public NotifyInfoWork()
    {
        // A second construction only logs and leaves the first instance registered; the new object
        // is never initialized.
        if(s_Instance != null)
        {
            DebugUtil.LogError("NotifyImportantInfoWork : Cannot have two instances.");
            return;
        }
        s_Instance = this;
    }

    /// <summary>
    /// 実体の初期化
    /// </summary>
    private void init()
    {
        m_queueImportantInfo = new Queue<NotifyInfo>();
        m_dicImportantData = new Dictionary<int, ResGetNotifyInfoData>();
        m_dicNotifyInfo = new Dictionary<int, NotifyInfo>();
        m_dicNotifyData = new Dictionary<int, ResGetNotifyInfoData>();
    }

    /// <summary>
    /// 重要なお知らせ情報取得
    /// </summary>
    /// <param name="infos"></param>
    private void setNotifyInfoImportant(NotifyInfo[] infos)
    {
        // Fetched important data is dropped along with the old queue, so forced detail requests
        // must come after a forced list response to be paired.
        m_queueImportantInfo.Clear();
        m_dicImportantData.Clear();
        for (int i = 0; i < infos.Length; i++)
        {
            m_queueImportantInfo.Enqueue(infos[i]);
        }
    }

    /// <summary>
    /// 重要なお知らせデータ設定
    /// </summary>
    /// <param name="data"></param>
    private void setNotifyDataImportant(int id, ResGetNotifyInfoData data)
    {
        // Keeps the first data received for an id; later forced detail responses for that id are
        // ignored until the dictionary is cleared.
        if (!m_dicImportantData.ContainsKey(id))
        {
            m_dicImportantData.Add(id, data);
        }
    }

    /// <summary>
    /// 重要なお知らせ 公開用
    /// </summary>
    /// <returns></returns>
    private NotifyInfoData getNotifyDataImportant()
    {
        // Dequeues until it finds a notice whose detail has arrived; notices with no detail are
        // discarded. For example, with queue [4, 7] and data only for 7, notice 4 is dropped and
        // the pair for 7 is returned.
        while(m_queueImportantInfo.Count > 0)
        {
            var info = m_queueImportantInfo.Dequeue();
            ResGetNotifyInfoData data;
            
            if (m_dicImportantData.TryGetValue(info.id, out data))
            {
                var retData = new NotifyInfoData(info, data);
                return retData;
            }
        }

        // Reached only when the queue is empty, so leftover data that matched no queued notice is
        // discarded.
        m_dicImportantData.Clear();
        return null;
    }

    /// <summary>
    /// リクエストデータ設定
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    private RequestData createRequestNotifyInfoList(bool important, CompCbFunc callback)
    {
        // The request is built in order: start, add the call with its parameters, attach the
        // callback, then finish to get the RequestData.
        var id = CM.StartCreateRequest();
        var param = new Dictionary<string, object>();
        param.Add("important", important);

        CM.AddRequest(id, Communicate.INFO_LIST, param);
        // The same request shape serves both lists; only the handler passed in decides where the
        // results are stored.
        CM.SetCallback(id, new CommunicateManager.InfoListCallback(callback));
        return CM.FinishCreateRequest(id);
    }

    /// <summary>
    /// お知らせ一覧取得
    /// </summary>
    /// <param name="error"></param>
    /// <param name="res"></param>
    private void getNotifyInfoListHandler(uint error, ResCommunicateData res)
    {
        // On success the basic-info dictionary is cleared before parsing, so a response without a
        // table, or one that fails later, leaves it empty or partly filled.
        if (error == 0)
        {
            // 基本情報格納
            NotifyInfoDictionary.Clear();

            if (res.tbl != null)
            {
                object obj = null;
                if (res.tbl.TryGetValue((uint)Communicate_Results.INFO_LIST, out obj))
                {
                    var src = obj as object[];

                    if (src == null)
                    {
                        // 取得できず
                        DebugUtil.LogError("NotifyInfoWork: getNotifyInfoListHandler INFO_LIST is null.");
                        return;
                    }

                    // Parsing stops at the first unparsable entry, keeping the notices added so
                    // far; Dictionary.Add throws if the response repeats an id.
                    foreach (var data in src)
                    {
                        var notify = parseNotifyInfo(data);
                        if (notify == null)
                            return;

                        NotifyInfoDictionary.Add(notify.id, notify);
                    }
                }
                else
                {
                    // エラー
                    DebugUtil.LogError("NotifyInfoWork: getNotifyInfoListHandler INFO_LIST not found in response data.");
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 重要なお知らせ一覧取得
    /// </summary>
    /// <param name="error"></param>
    /// <param name="res"></param>
    private void getNotifyInfoListForcedHandler(uint error, ResCommunicateData res)
    {
        if (error == 0)
        {
            // Collects new notices separately so the stored queue is only replaced after the whole
            // list has been read.
            Queue<NotifyInfo> newQueue = new Queue<NotifyInfo>();

            if (res.tbl != null)
            {
                object obj = null;
                if (res.tbl.TryGetValue((uint)Communicate_Results.INFO_LIST, out obj))
                {
                    var src = obj as object[];

                    if (src == null)
                    {
                        // 取得できず
                        DebugUtil.LogError("NotifyInfoWork: getNotifyInfoListForcedHandler INFO_LIST is null.");
                        return;
                    }

                    foreach (var data in src)
                    {
                        // Unlike the normal handler, an unparsable entry is skipped and the rest
                        // of the list is still read.
                        var notify = parseNotifyInfo(data);
                        if (notify == null)
                        {
                            continue;
                        }
                        // Notices already read are not queued, so only unread important notices
                        // can pop up.
                        if (notify.new_flg)
                        {
                            newQueue.Enqueue(notify);
                        }
                    }

                }
                else
                {
                    // エラー
                    DebugUtil.LogError("NotifyInfoWork: getNotifyInfoListForcedHandler INFO_LIST not found in response data.");
                    return;
                }

                // When no unread important notice arrives, the existing queue and its fetched data
                // are kept unchanged.
                if (newQueue.Count > 0)
                {
                    Instance.setNotifyInfoImportant(newQueue.ToArray());
                }
            }
        }
    }

    /// <summary>
    /// INFO_LIST要素をパースする
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private NotifyInfo parseNotifyInfo(object data)
    {
        // Each list entry is a positional array indexed by NotifyInfo.ResultIndex, with NUM as the
        // expected length.
        var src = data as object[];

        if (src == null)
        {
            // 取得できず 0
            DebugUtil.LogError("NotifyInfoWork: parseNotifyInfo INFO_LIST data null.");
            return null;
        }
        // A shorter array is rejected, while a longer one is only warned about and parsed from its
        // leading fields.
        if (src.Length < (int)NotifyInfo.ResultIndex.NUM)
        {
            // 取得できず 1
            DebugUtil.LogError("NotifyInfoWork: parseNotifyInfo INFO_LIST data size not match. " + src.Length + " <-> " + (int)NotifyInfo.ResultIndex.NUM);
            return null;
        }
        else if (src.Length > (int)NotifyInfo.ResultIndex.NUM)
        {
            DebugUtil.LogWarning("NotifyInfoWork: parseNotifyInfo INFO_LIST data size not match. " + src.Length + " <-> " + (int)NotifyInfo.ResultIndex.NUM);
        }


        var result = new NotifyInfo();

        // 基本データ格納
        result.id = ObjectUtil.ToInt(src[(int)NotifyInfo.ResultIndex.ID]);
        // The title arrives as UTF-8 bytes; a wrong type at any index throws on the cast instead
        // of returning null.
        result.title = Encoding.UTF8.GetString((byte[])src[(int)NotifyInfo.ResultIndex.TITLE]);
        result.stamp = ObjectUtil.ToInt(src[(int)NotifyInfo.ResultIndex.STAMP]);
        result.all_announce = (bool)src[(int)NotifyInfo.ResultIndex.ALL_ANNOUNCE];
        result.new_flg = (bool)src[(int)NotifyInfo.ResultIndex.NEW_FLG];
        result.important = (bool)src[(int)NotifyInfo.ResultIndex.IMPORTAT];

        // 色指定
        result.color = (bool)src[(int)NotifyInfo.ResultIndex.COLOR];
        // Each colour channel is narrowed from int to byte, so values outside 0–255 wrap, e.g. 256
        // becomes 0 and 300 becomes 44.
        result.r = (byte)ObjectUtil.ToInt(src[(int)NotifyInfo.ResultIndex.R]);
        result.g = (byte)ObjectUtil.ToInt(src[(int)NotifyInfo.ResultIndex.G]);
        result.b = (byte)ObjectUtil.ToInt(src[(int)NotifyInfo.ResultIndex.B]);

        // 削除ボタン表示
        result.disp_del_btn = (bool)src[(int)NotifyInfo.ResultIndex.DISP_DEL_BTN];

        return result;
    }

    /// <summary>
    /// お知らせ詳細取得
    /// </summary>
    /// <param name="ids"></param>
    /// <param name="important"></param>
    private RequestData createRequestNotifyInfoData(int[] ids, bool important)
    {
        var id = CM.StartCreateRequest();
        var param = new Dictionary<string, object>();
        // The whole id array is sent in one request; "jump" is always true.
        param.Add("id", ids);
        param.Add("jump", true);

        CM.AddRequest(id, Communicate.INFO_GET, param);
        CM.SetCallback(id, new CommunicateManager.InfoGetCallback((uint error, ResCommunicateData res) =>
        {
            if (error != 0)
            {
                // エラー 0
                return;
            }

            if (res.tbl == null)
            {
                // エラー 1
                return;
            }

            object obj = null;
            if (res.tbl.TryGetValue((uint)Communicate_Results.INFO_GET, out obj))
            {
                // The response maps each notice id to its raw detail bytes, which are stored
                // undecoded in chunk.
                var src = obj as Dictionary<object, object>;

                if(src == null)
                {
                    // 取得できず
                    DebugUtil.LogError("NotifyInfoWork: getNotifyInfoDataHandler INFO_GET data not match type -> " + obj.GetType());
                    return;
                }

                foreach(var item in src)
                {
                    var notifyId = ObjectUtil.ToInt(item.Key);

                    ResGetNotifyInfoData set = new ResGetNotifyInfoData();
                    set.chunk = (byte[])(item.Value);

                    // The important flag captured from the caller picks the target dictionary; the
                    // normal path removes before adding so a refetch replaces old detail instead
                    // of throwing.
                    if (important)
                    {
                        Instance.setNotifyDataImportant(notifyId, set);
                    }
                    else
                    {
                        // 生成済みなら削除して作り直す。
                        if (Instance.m_dicNotifyData.ContainsKey(notifyId))
                        {
                            Instance.m_dicNotifyData.Remove(notifyId);
                        }

                        Instance.m_dicNotifyData.Add(notifyId, set);
                    }
                }

            }
            else
            {
                // エラー 7
                DebugUtil.LogError("NotifyInfoWork: getNotifyInfoDataHandler INFO_GET not found in response data.");
            }
        }));

        return CM.FinishCreateRequest(id);
    }

    /// <summary>
    /// 削除
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    private RequestData createRequestDeleteData(int[] ids)
    {
        var id = CM.StartCreateRequest();
        var param = new Dictionary<string, object>();
        param.Add("id", ids);

        CM.AddRequest(id, Communicate.INFO_DELETE, param);
        CM.SetCallback(id, new CommunicateManager.InfoDeleteCallback((uint error, ResCommunicateData res) =>
        {
            if (error != 0)
            {
                return;
            }
            
            // Uses the ids array captured when the request was built, so changing that array
            // before the response arrives changes what is removed.
            foreach(var infoId in ids)
            {
                if(Instance.m_dicNotifyData.ContainsKey(infoId))
                {
                    Instance.m_dicNotifyData.Remove(infoId);
                }
                if (Instance.m_dicNotifyInfo.ContainsKey(infoId))
                {
                    Instance.m_dicNotifyInfo.Remove(infoId);
                }
            }
        }));

        var data = CM.FinishCreateRequest(id);

        return data;
    }

    /// <summary>
    /// 既読化
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    private RequestData createRequestReadData(int[] ids, Action<uint> callback)
    {
        var id = CM.StartCreateRequest();
        var param = new Dictionary<string, object>();
        param.Add("id", ids);

        CM.AddRequest(id, Communicate.INFO_READ, param);
        CM.SetCallback(id, new CommunicateManager.InfoReadCallback((uint error, ResCommunicateData res) =>
        {
            if(error == 0)
            {
                // Clears new_flg on the stored NotifyInfo objects themselves, so
                // CountNewNotifyInfo drops by one for each read id found in the dictionary.
                foreach (var infoId in ids)
                {
                    if (Instance.m_dicNotifyInfo.ContainsKey(infoId))
                    {
                        Instance.m_dicNotifyInfo[infoId].new_flg = false;
                    }
                }
            }

            // Called after the local update, so the callback already sees the cleared flags on
            // success.
            if(callback != null)
            {
                callback.Invoke(error);
            }
        }));

        var data = CM.FinishCreateRequest(id);

        return data;
    }
    #endregion
}
