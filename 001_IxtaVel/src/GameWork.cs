/*
 * Holds game-wide state in a lazily created singleton and exposes it through static wrappers that
 * forward to private instance methods. A resource-table response is turned into four id-to-CRC
 * lookups (textures, models, effects, sounds), and later calls translate ids through them, getting
 * 0 whenever a lookup cannot answer. It also keeps script launch parameters, menu bookmarks, a
 * boot flag, a layout byte cache, system data and jewel sale/use switches. init resets several of
 * these, and Clear also drops the lookup tables and layout data. Per-idol free-action messages are
 * kept in a main set and an additional set, keyed by idol id and then by a uint key.
 * ChooseFreeActionMessage, GetMessage and OnUseFreeActionMessage work together to pick a message,
 * fetch its text and retire one-shot messages by zeroing their weight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// ゲーム全体で使われる、永続的なデータを保持するクラス
/// </summary>
public class GameWork
{
    #region Property

    /// <summary>
    /// LayoutのDefaultファイルを指定
    /// </summary>
    public static readonly string DefaultLayoutPath = "Data/defaultLayout";

    #endregion

    #region コンストラクタ＆インスタンス

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <remarks>;デフォルトコンストラクタは
    /// 単体テストで初期化したかったのでグループ外でアクセス可能はんい
    /// に変更した
    /// </remarks>
    public GameWork()
    {
        //シングルトンにおけるインスタンスのきまり
        if (s_Instance != null)
        {
            // A second construction only logs; the new object is not registered, so Instance keeps
            // returning the first one.
            DebugUtil.LogError("GameWork : Cannot have two instances.");
            return;
        }
        //以後Instanceプロパティが渡された時
        //こっちのインスタンスが返されるようになりました
        s_Instance = this;
    }

    /// <summary>
    /// Lazily creates the monitor object that the locked free-action methods synchronise on; they
    /// all reach it through this property rather than the field.
    /// </summary>
    public object LockFreeAction
    {
        get
        {
            if (m_lockFreeAction == null)
            { 
                m_lockFreeAction = new object();
            }
            return m_lockFreeAction;
        }
    }

    /// <summary>
    /// ゲッター実装
    /// </summary>
    public static GameWork Instance//これで叩かれる。
    {
        get
        {
            //インスタンスが生成されてないようなら生成する
            if (s_Instance == null)
            {
                // The constructor stores itself in s_Instance, so the result of new can be
                // discarded and init is then called through the field. init is run here and from
                // clear, not by the constructor, so a GameWork built directly with new keeps
                // default field values until Clear is called.
                new GameWork();
                s_Instance.init();
            }
            return s_Instance;
        }
    }

    #endregion

    #region 初期化

    /// <summary>
    /// コンストラクタ時の共通初期化方針
    /// </summary>
    private void init()
    {
        // Resets the script type to Boot and replaces the three script parameter objects with
        // fresh ones, so references handed out earlier stop seeing later changes. The boot flag,
        // system data, layout cache and free-action messages are not touched here.
        m_scrType = ScriptType.Boot;
        m_scrParamForBoot = new ScriptParamForBoot();
        m_scrParamForSkinship = new ScriptParamForSkinship();
        m_scrParamFromAlbum = new ScriptParamFromAlbum();
        // init is only reached through Instance, so Instance is this same object and these writes
        // match the unqualified ones.
        Instance.m_menuBookmarks = new Dictionary<Menu.TYPE, object>();
        m_stopJewelSelling = false;
        m_stopJewelUsing = false;
        Instance.m_isLayoutSaveLoadData = false;
    }

    /// <summary>
    /// dispose method
    /// </summary>
    private void clear()
    {
        // Runs init first, then drops the four lookup tables so isSetTextureTable reports false
        // until setTextureTable runs again, and discards both cached layout forms.
        init();
        m_dictTexTbl = null;
        m_dictModelTbl = null;
        m_dictEffectTbl = null;
        m_dictSoundTbl = null;
        m_layoutCache = null;
        Instance.m_layoutDataSaveLoad = null;
        CompositionWork.Clear();
    }

    #endregion

    #region プロパティ

    /// <summary>
    /// Private wrappers around the script parameter fields; the static Get/Set methods below are
    /// the public route to them.
    /// </summary>
    private ScriptParamForBoot ScrParamForBoot
    {
        get { return m_scrParamForBoot; }
        set
        {
            m_scrParamForBoot = value;
        }
    }

    private ScriptParamForSkinship ScrParamForSkinship
    {
        get { return m_scrParamForSkinship; }
        set
        {
            m_scrParamForSkinship = value;
        }
    }

    private ScriptParamFromAlbum ScrParamFromAlbum
    {
        get { return m_scrParamFromAlbum; }
        set
        {
            m_scrParamFromAlbum = value;
        }
    }

    #endregion

    #region 書き込みメソッド 

    /// <summary>
    /// リソーステーブル：静的リソース構成返答
    /// テクスチャ名取得処理用
    /// </summary>
    /// <param name="tex_tbl">
    /// 静的リソース構成返答
    /// </param>
    public void setTextureTable(IxtaVel.ResGetTextureTbl tex_tbl)
    {
        // A null response leaves any previously built tables untouched.
        if (tex_tbl == null) { return; }
        
        //テクスチャテーブル生成
        if (m_dictTexTbl == null)
        {
            // Each table is created on first use and emptied in place afterwards, so a new
            // response fully replaces the previous one.
            m_dictTexTbl = new Dictionary<int, uint>();
        }
        else
        {
            m_dictTexTbl.Clear();
        }
        // Tracks the largest texture id seen, starting from 1. For example, ids 3 and 7 leave it
        // at 7, and a table whose ids are all 0 or less leaves it at 1.
        m_maxTexId = 1;
        foreach (IxtaVel.TextureInfo tex_info in tex_tbl.infos)
        {
            // When an id appears more than once, the first entry wins and later ones are skipped,
            // including for the largest-id count.
            if (!m_dictTexTbl.ContainsKey(tex_info.id))
            {
                //NOTE この時点で"Textures/Managed/"を付加してリソース名を生成する
                uint tex_crc = (uint)StringCRC.Calc("Textures/Managed/" + tex_info.name);
                // The stored value is the CRC of the prefixed path, so lookups return a hash of
                // the full resource name rather than the name itself.
                m_dictTexTbl.Add(tex_info.id, tex_crc);
                m_maxTexId = Mathf.Max(m_maxTexId, tex_info.id);
            }
        }

        //モデルテーブル生成
        if (m_dictModelTbl == null)
        {
            m_dictModelTbl = new Dictionary<int, uint>();
        }
        else
        {
            m_dictModelTbl.Clear();
        }
        // Same largest-id tracking as for textures, starting at 1.
        m_maxMdlId = 1;
        foreach (IxtaVel.ModelInfo mdl_info in tex_tbl.models)
        {
            if (!m_dictModelTbl.ContainsKey(mdl_info.id))
            {
                //NOTE この時点で"Models/Managed/"を付加してリソース名を生成する
                uint mdl_crc = (uint)StringCRC.Calc("Models/Managed/" + mdl_info.name);
                m_dictModelTbl.Add(mdl_info.id, mdl_crc);
                m_maxMdlId = Mathf.Max(m_maxMdlId, mdl_info.id);
            }
        }

        //エフェクトテーブル生成
        if (m_dictEffectTbl == null)
        {
            m_dictEffectTbl = new Dictionary<int, uint>();
        }
        else
        {
            m_dictEffectTbl.Clear();
        }
        // Effects and sounds follow the same first-id-wins rule but keep no largest-id counter.
        foreach (IxtaVel.EffectInfo eft_info in tex_tbl.effects)
        {
            if (!m_dictEffectTbl.ContainsKey(eft_info.id))
            {
                //NOTE この時点で"Effects/Managed/"を付加してリソース名を生成する
                uint eft_crc = (uint)StringCRC.Calc("Effects/Managed/" + eft_info.name);
                m_dictEffectTbl.Add(eft_info.id, eft_crc);
            }
        }

        //SEテーブル生成
        if (m_dictSoundTbl == null)
        {
            m_dictSoundTbl = new Dictionary<int, uint>();
        }
        else
        {
            m_dictSoundTbl.Clear();
        }
        foreach (IxtaVel.SeInfo se_tbl_info in tex_tbl.ses)
        {
            if (!m_dictSoundTbl.ContainsKey(se_tbl_info.id))
            {
                //NOTE この時点で"Sound/Managed/"を付加してリソース名を生成する
                uint se_crc = (uint)StringCRC.Calc("Sound/Managed/" + se_tbl_info.name);
                m_dictSoundTbl.Add(se_tbl_info.id, se_crc);
            }
        }
    }

    /// <summary>
    /// リソーステーブルから名前CRCを取得
    /// </summary>
    public uint getTextureNameCrc(int tex_id)
    {
        // All four getters return 0 in three separate cases: the table was never received, the id
        // is 0 (an empty name, logged only as information), or the id is absent. The return value
        // alone does not tell these cases apart.
        if (m_dictTexTbl == null)
        {
            // The texture lookup logs problems as warnings; the model, effect and sound lookups
            // log the same cases as errors.
            DebugUtil.LogWarning("GameWork : not set texture table.");
            return 0;
        }

        if (tex_id == 0)
        {
            DebugUtil.Log("GameWork : empty name -> tex_id:0");
            //CRC初期値
            return 0;
        }

        uint crc;
        if (m_dictTexTbl.TryGetValue(tex_id, out crc))
        {
            return crc;
        }

        //NOTE エラーのログを残す
        DebugUtil.LogWarning("GameWork : not found texture name -> id:" + tex_id);
 
        //CRC初期値
        return 0;
    }
    public uint getModelNameCrc(int mdl_id)
    {
        if (m_dictModelTbl == null)
        {
            DebugUtil.LogError("GameWork : not set model table.");
            return 0;
        }

        if (mdl_id == 0)
        {
            DebugUtil.Log("GameWork : empty name -> mdl_id:0");
            //CRC初期値
            return 0;
        }

        uint crc;
        if (m_dictModelTbl.TryGetValue(mdl_id, out crc))
        {
            return crc;
        }

        //NOTE エラーのログを残す
        DebugUtil.LogError("GameWork : not found model name -> id:" + mdl_id);
        
        //CRC初期値
        return 0;
    }

    public uint getEffectNameCrc(int eft_id)
    {
        if (m_dictEffectTbl == null)
        {
            DebugUtil.LogError("GameWork : not set effect table.");
            return 0;
        }

        if (eft_id == 0)
        {
            DebugUtil.Log("GameWork : empty name -> eft_id:0");
            //CRC初期値
            return 0;
        }

        uint crc;
        if (m_dictEffectTbl.TryGetValue(eft_id, out crc))
        {
            return crc;
        }

        //NOTE エラーのログを残す
        DebugUtil.LogError("GameWork : not found effect name -> id:" + eft_id);
        
        //CRC初期値
        return 0;
    }
    /// <summary>
    /// リソーステーブルからSE名CRCを取得
    /// </summary>
    public uint getSoundNameCrc(int snd_id)
    {
        if (m_dictSoundTbl == null)
        {
            DebugUtil.LogError("GameWork : not set se table.");
            return 0;
        }

        if (snd_id == 0)
        {
            DebugUtil.Log("GameWork : empty name -> snd_id:0");
            //CRC初期値
            return 0;
        }

        uint crc;
        if (m_dictSoundTbl.TryGetValue(snd_id, out crc))
        {
            return crc;
        }

        //NOTE エラーのログを残す
        DebugUtil.LogError("GameWork : not found se name -> id:" + snd_id);

        //CRC初期値
        return 0;
    }

    /// <summary>
    /// テクスチャテーブルを受け取っているかどうか
    /// </summary>
    /// <returns></returns>
    public bool isSetTextureTable()
    {
        // True only when all four tables exist. setTextureTable with a non-null response creates
        // all four, and clear nulls all four, so they are set or unset as a group.
        if (m_dictTexTbl != null
            && m_dictModelTbl != null
            && m_dictEffectTbl != null
            && m_dictSoundTbl != null)
        {
            return true;
        }
        return false;
    }

    public void setTextureTableToMap(IsometricMap map)
    {

    }

    /// <summary>
    /// Boot済みであることを保存する
    /// </summary>
    private void setBoot()
    {
        // Neither init nor clear resets this flag, so the boot state survives Clear.
        m_Boot = true;
    }

    /// <summary>
    /// BootState.csから
    /// Boot済みかどうかを通知する
    /// </summary>
    /// <returns></returns>
    private bool isBooted()
    {
        return m_Boot;
    }

    private void cacheLayoutData(byte[] layout)
    {
        // Stores the array reference as given; clear and clearLayoutChache both drop it.
        m_layoutCache = layout;
    }

    private void clearLayoutChache()
    {
        m_layoutCache = null;
    }

    private byte[] getLayoutCache()
    {
        return m_layoutCache;
    }

    #endregion

    #region staticメソッド

    /// <summary>
    /// dispose method
    /// </summary>
    public static void Clear()
    {
        // Goes through Instance, so calling Clear before anything else first creates and
        // initialises the singleton and then resets it.
        Instance.clear();
    }

    /// <summary>
    /// リソーステーブル：静的リソース構成返答
    /// テクスチャ名取得処理用
    /// </summary>
    /// <param name="tex_tbl">
    /// 静的リソース構成返答
    /// </param>
    public static void SetTextureTable(IxtaVel.ResGetTextureTbl tex_tbl)
    {
        Instance.setTextureTable(tex_tbl);
    }

    /// <summary>
    /// リソーステーブルからテクスチャ名CRCを取得
    /// </summary>
    /// <param name="tex_id">テクスチャID</param>
    /// <returns>テクスチャ名CRC</returns>
    public static uint GetTextureNameCrc(int tex_id)
    {
        return Instance.getTextureNameCrc(tex_id);
    }

    /// <summary>
    /// リソーステーブルからモデル名CRCを取得
    /// </summary>
    /// <param name="mdl_id">モデルID</param>
    /// <returns>モデル名CRC</returns>
    public static uint GetModelNameCrc(int mdl_id)
    {
        return Instance.getModelNameCrc(mdl_id);
    }

    public static uint GetEffectNameCrc(int eft_id)
    {
        return Instance.getEffectNameCrc(eft_id);
    }

    /// <summary>
    /// リソーステーブルからSE名CRCを取得
    /// </summary>
    /// <param name="se_tbl_id">SEID</param>
    /// <returns>SE名CRC</returns>
    public static uint GetSETableNameCrc(int se_tbl_id)
    {
        return Instance.getSoundNameCrc(se_tbl_id);
    }

    /// <summary>
    /// リソーステーブルを受け取っているかどうか
    /// </summary>
    /// <returns>受け取っていればTrue</returns>
    public static bool IsSetTextureTable()
    {
        return Instance.isSetTextureTable();
    }

    public static void SetTextureTableToMap(IsometricMap map)
    {
        Instance.setTextureTableToMap(map);
    }

    /// <summary>
    /// ParamForBootクラス情報を取得
    /// </summary>
    /// <returns>スクリプトのパラメータ</returns>
    public static ScriptParamForBoot GetScriptParamForBoot()
    {
        // Returns the live object, so field changes made by one caller are seen by every later
        // caller until init replaces it.
        return Instance.ScrParamForBoot;
    }

    /// <summary>
    /// 副作用 : ParamForBootクラス情報をセット
    /// </summary>
    /// <param name="param">スクリプトのパラメータ</param>
    public static void SetScriptParamForBoot(ScriptParamForBoot param)
    {
        // A null set here makes GetScriptParamForBoot return null until Clear runs init again.
        Instance.ScrParamForBoot = param;
    }

    /// <summary>
    /// m_scrTypeを取得
    /// </summary>
    /// <returns></returns>
    public static ScriptType GetScriptType()
    {
        return Instance.m_scrType;
    }

    /// <summary>
    /// 副作用 : m_scrTypeをセット
    /// </summary>
    /// <param name="type"></param>
    public static void SetScriptType(ScriptType type)
    {
        Instance.m_scrType = type;
    }

    public static ScriptParamForSkinship GetScriptParamForSkinship()
    {
        return Instance.ScrParamForSkinship;
    }

    public static void SetScriptParamForSkinship(ScriptParamForSkinship param)
    {
        Instance.ScrParamForSkinship = param;
    }

    public static ScriptParamFromAlbum GetScriptParamFromAlbum()
    {
        return Instance.ScrParamFromAlbum;
    }

    public static void SetScriptParamFromAlbum(ScriptParamFromAlbum param)
    {
        Instance.ScrParamFromAlbum = param;
    }

    public static void ClearScriptParamFromAlbum()
    {
        // Clear resets idolId and the three flags but leaves eventId as it was.
        if (Instance.ScrParamFromAlbum != null)
        {
            Instance.ScrParamFromAlbum.Clear();
        }
    }

    public static object Bookmark(Menu.TYPE menu)
    {
        // Returns null both when nothing was stored for the menu and when null itself was stored.
        if (Instance.m_menuBookmarks == null) { return null; }
        if (!Instance.m_menuBookmarks.ContainsKey(menu)) { return null; }
        return Instance.m_menuBookmarks[menu];
    }

    public static void SetBookmark(Menu.TYPE menu, object bookmark)
    {
        // Recreates the dictionary if it is missing, then adds or overwrites the entry for this
        // menu.
        if (Instance.m_menuBookmarks == null)
        {
            Instance.m_menuBookmarks = new Dictionary<Menu.TYPE, object>();
        }
        if (Instance.m_menuBookmarks.ContainsKey(menu))
        {
            Instance.m_menuBookmarks[menu] = bookmark;
        }
        else
        {
            Instance.m_menuBookmarks.Add(menu, bookmark);
        }
    }

    public static void Boot()
    {
        Instance.setBoot();
    }

    public static bool IsBooted()
    {
        return Instance.isBooted();
    }

    public static void CacheLayoutData(byte[] layout)
    {
        Instance.cacheLayoutData(layout);
    }

    public static void ClearLayoutCache()
    {
        Instance.clearLayoutChache();
    }

    public static byte[] GetLayoutCache()
    {
        return Instance.getLayoutCache();   
    }

    //初回起動時のみ最新情報を取得
    public static IxtaVel.SystemData SystemData
    {
        // Plain storage; neither init nor clear resets it.
        get{ return Instance.m_SystemData; }
        set{ Instance.m_SystemData = value; }
    }

    //ストアURL
    public static string StoreURL
    {
        get{ return STORE_URL; }
    }
    
    //ストアに飛ぶ
    public static void OpenStore()
    {
        WebViewKiwi.OpenBrowser(STORE_URL);
    }
    #endregion messageStatic

    #region Restaurant idol free-message

    /// <summary>
    /// Ensures the path idolId then crc exists by creating the outer dictionary, the idol's inner
    /// dictionary and an empty list as needed. The outer dictionary is passed by ref so that a null
    /// field receives the new dictionary. Other methods index messages[idolId][crc] directly and
    /// rely on this having run first.
    /// </summary>
    public static void CreateFreeActionMessagesIfNotExists(ref Dictionary<int, Dictionary<uint, List<Msg>>> messages, int idolId, uint crc)
    {
        if (messages == null)
        { 
            messages = new Dictionary<int, Dictionary<uint, List<Msg>>>();
        }

        if (!messages.ContainsKey(idolId))
        {
            messages[idolId] = new Dictionary<uint, List<Msg>>();
        }

        if (!messages[idolId].ContainsKey(crc))
        {
            messages[idolId][crc] = new List<Msg>();
        }
    }

    public static void CreateFreeActionMessagesIfNotExists(int idolId, uint crc)
    { 
        // Takes no lock itself; the locked callers below call it while already holding
        // LockFreeAction.
        CreateFreeActionMessagesIfNotExists(ref Instance.FreeActionMessages, idolId, crc);
    }

    public static void CreateAdditionalFreeActionMessagesIfNotExists(int idolId, uint crc)
    { 
        CreateFreeActionMessagesIfNotExists(ref Instance.AdditionalFreeActionMessages, idolId, crc);
    }

    private static void ClearFreeActionMessages(ref Dictionary<int, Dictionary<uint, List<Msg>>> messages)
    { 
        if (messages != null)
        {
            // Empties the outer dictionary in place instead of setting it to null, so this set
            // counts as empty for IsFreeActionMessageExists.
            messages.Clear();
        }
    }

    public static void ClearFreeActionMessages()
    { 
        ClearFreeActionMessages(ref Instance.FreeActionMessages);
    }

    public static void ClearAdditionalFreeActionMessages()
    { 
        ClearFreeActionMessages(ref Instance.AdditionalFreeActionMessages);
    }

    private static void ClearFreeActionMessages(ref Dictionary<int, Dictionary<uint, List<Msg>>> messages, int idolId)
    {
        if (messages != null && messages.ContainsKey(idolId))
        {
            // Only the idol's inner dictionary is emptied; the idol id stays as a key, which still
            // makes IsFreeActionMessageExists true.
            messages[idolId].Clear();
        }
    }

    public static void ClearFreeActionMessages(int idolId)
    { 
        ClearFreeActionMessages(ref Instance.FreeActionMessages, idolId);
    }

    private static void SetFreeActionMessage(ref Dictionary<int, Dictionary<uint, List<Msg>>> messages, int idolId, uint crc, uint id, uint weight, uint priority, object text, bool once)
    {
        // Requires messages[idolId][crc] to exist already, because the indexers throw otherwise.
        // An entry with the same id always gets the new text and priority. Its weight is replaced
        // only when both the stored and the incoming message are repeatable, so a one-shot message
        // zeroed by OnUseFreeActionMessage stays at weight 0 across updates.
        foreach (Msg msg in messages[idolId][crc])
        {
            if (msg.id == id)
            {
                msg.text = text;
                msg.priority = priority;
                if (!msg.once && !once)
                { 
                    msg.weight = weight;
                }
                return;
            }
        }
        // No entry has this id yet, so the new message is appended at the end of the list.
        messages[idolId][crc].Add(new Msg(id, weight, priority, text,once));
    }

    public static void SetFreeActionMessage(int idolId, uint crc, uint id, uint weight, uint priority, object text, bool once)
    {
        // Creating the path and updating the entry happen under one lock, so no other locked
        // method sees the list between the two steps.
        lock (Instance.LockFreeAction)
        {
            CreateFreeActionMessagesIfNotExists(idolId, crc);
            SetFreeActionMessage(ref Instance.FreeActionMessages, idolId, crc, id, weight, priority, text, once);
        }
    }

    private static void SetFreeActionMessage(ref Dictionary<int, Dictionary<uint, List<Msg>>> messages, int idolId, Dictionary<uint, List<Msg>> msgs)
    {
        if (messages == null)
        {
            messages = new Dictionary<int, Dictionary<uint, List<Msg>>>();
        }
        // Replaces the idol's whole inner dictionary with the caller's object, stored by
        // reference, so later edits by either side are shared.
        messages[idolId] = msgs;
    }

    public static void SetFreeActionMessage(int idolId, Dictionary<uint, List<Msg>> msgs)
    { 
        lock (Instance.LockFreeAction)
        {
            SetFreeActionMessage(ref Instance.FreeActionMessages, idolId, msgs);
        }
    }

    private static void SetFreeActionMessages(ref Dictionary<int, Dictionary<uint, List<Msg>>> messages, List<Restaurant.IdolCommentData> data_list, bool clear)
    {
        lock (Instance.LockFreeAction)
        {
            // With clear true, every idol in this set is dropped before loading. With clear false,
            // incoming entries are merged into the existing ones and matches by id are updated.
            if (clear)
            {
                ClearFreeActionMessages(ref messages);
            }

            foreach (var data in data_list)
            {
                foreach (var item in data.tbl)
                {
                    foreach (var info in item.Value)
                    {
                        // The bit with value 4 in ctrl_flg marks a message as repeatable; without
                        // it the message is one-shot. For example, ctrl_flg 5 gives 5 & 4 = 4, so
                        // once is false, while ctrl_flg 3 gives 0, so once is true.
                        bool once = (info.ctrl_flg & 4) == 0;
                        CreateFreeActionMessagesIfNotExists(ref messages, data.idol_id, item.Key);
                        SetFreeActionMessage(ref messages, data.idol_id, item.Key, info.id, info.weight, info.pri, info.comment, once);
                    }
                }
            }
        }
    }

    private static void SetAdditionalFreeActionMessages(ref Dictionary<int, Dictionary<uint, List<Msg>>> messages, List<Restaurant.IdolCommentData> data_list)
    { 
        lock (Instance.LockFreeAction)
        {
            // Snapshots the current additional set before it is cleared. The dictionaries and
            // lists are new, but they hold the same Msg objects, so earlier weights stay readable
            // after the clear below.
            Dictionary<int, Dictionary<uint, List<Msg>>> o_msgs = new Dictionary<int, Dictionary<uint, List<Msg>>>();
            if (messages != null)
            {
                foreach (var m in messages)
                {
                    o_msgs[m.Key] = new Dictionary<uint, List<Msg>>();
                    // An idol with a null inner dictionary is kept as an empty entry, and null
                    // lists are skipped.
                    if (m.Value == null) continue;
                    foreach (var im in m.Value)
                    {
                        if (im.Value == null) continue;
                        o_msgs[m.Key][im.Key] = new List<Msg>(im.Value);
                    }
                }
            }

            // The additional set is always rebuilt from scratch; unlike SetFreeActionMessages,
            // there is no merge option.
            ClearFreeActionMessages(ref messages);
            foreach (var data in data_list)
            {
                foreach (var item in data.tbl)
                {
                    foreach (var info in item.Value)
                    {
                        bool once = (info.ctrl_flg & 4) == 0;
                        CreateFreeActionMessagesIfNotExists(ref messages, data.idol_id, item.Key);
                        // overwrite preserved previous setting
                        int i_idol = data.idol_id;
                        uint i_act = item.Key;
                        uint i_msg = info.id;
                        uint i_wght = info.weight;
                        uint i_pri = info.pri;
                        object i_txt = info.comment;
                        // A consumed message stays consumed: if the snapshot holds the same id as
                        // a one-shot with weight 0, and the incoming message is also one-shot,
                        // weight 0 is kept. For example, id 12 was used earlier and now has weight
                        // 0; arriving again with weight 10 and no repeat bit, it is stored with
                        // weight 0, but with the repeat bit it gets weight 10.
                        if (o_msgs.ContainsKey(data.idol_id) && o_msgs[data.idol_id].ContainsKey(item.Key))
                        {
                            foreach (var p_info in o_msgs[data.idol_id][item.Key])
                            {
                                if (p_info.id == info.id && p_info.once)
                                {
                                    if (once && p_info.weight == 0)
                                    {
                                        i_wght = p_info.weight;
                                        break;
                                    }
                                }
                            }
                        }

                        // The set was just cleared, so SetFreeActionMessage finds an existing
                        // entry only when the same id repeats within this batch.
                        SetFreeActionMessage(ref messages, i_idol, i_act, i_msg, i_wght, i_pri, i_txt, once);
                    }
                }
            }
        }
    }

    public static void SetFreeActionMessages(List<Restaurant.IdolCommentData> data_list, bool clear=true)
    {
        // clear defaults to true, which replaces the whole main set.
        SetFreeActionMessages(ref Instance.FreeActionMessages, data_list, clear);
    }
    
    public static void SetAdditionalFreeActionMessages(List<Restaurant.IdolCommentData> add_list)
    {
        SetAdditionalFreeActionMessages(ref Instance.AdditionalFreeActionMessages, add_list);
    }

    public static Dictionary<uint, List<Msg>> CloneFreeActionMessages(int idolId)
    {
        // This reads FreeActionMessages without the lock. It returns null if the table has never
        // been created.
        if (Instance.FreeActionMessages == null || !Instance.FreeActionMessages.ContainsKey(idolId))
        { 
            return null;
        }

        // Each key gets a new list, but the Msg objects are shared, so a later
        // OnUseFreeActionMessage zeroing a weight is visible through the clone.
        var result = new Dictionary<uint, List<Msg>>();
        foreach (var item in Instance.FreeActionMessages[idolId])
        { 
            result[item.Key] = new List<Msg>(item.Value);
        }

        return result;
    }

    public static void CopyFreeActionMessage(int idolId, uint srcCrc, uint dstCrc)
    {
        // Both lists are created if missing, so copying from an unknown key appends nothing.
        // Messages are appended by reference and existing destination entries are kept, so
        // repeating the call adds the same messages again.
        CreateFreeActionMessagesIfNotExists(idolId, srcCrc);
        CreateFreeActionMessagesIfNotExists(idolId, dstCrc);
        var src = Instance.FreeActionMessages[idolId][srcCrc];
        foreach (var m in src)
        {
            Instance.FreeActionMessages[idolId][dstCrc].Add(m);
        }
    }

    /// <summary>
    /// Puts messages with nonzero weight before those with weight 0, and orders each group by
    /// ascending priority value. The smallest priority number among drawable messages therefore
    /// comes first. Messages equal on both counts compare as 0.
    /// </summary>
    private class MsgComparer : IComparer<Msg>
    {
        public int Compare(Msg x, Msg y)
        {
            if (x.weight == 0 && y.weight > 0)
            {
                return 1;
            }
            if (x.weight > 0 && y.weight == 0)
            {
                return -1;
            }
            if (x.priority > y.priority)
            {
                return 1;
            }
            if (x.priority < y.priority)
            {
                return -1;
            }
            return 0;
        }
    }

    public static uint ChooseFreeActionMessage(int idolId, uint crc)
    {
        lock (Instance.LockFreeAction)
        {
            CreateFreeActionMessagesIfNotExists(idolId, crc);
            CreateAdditionalFreeActionMessagesIfNotExists(idolId, crc);
            // Both sets are merged into a new list, so sorting it leaves the stored lists in their
            // original order.
            List<Msg> msg_list = new List<Msg>(Instance.FreeActionMessages[idolId][crc]);
            msg_list.AddRange(Instance.AdditionalFreeActionMessages[idolId][crc]);
            int n = msg_list.Count;
            if (n > 0)
            {
                MsgComparer comparer = new MsgComparer();
                msg_list.Sort(comparer);
                // If msg_list[0] has weight 0, then every message has weight 0, weighs stays
                // empty, and 0 is returned.
                uint priority = msg_list[0].priority;
                List<int> weighs = new List<int>();
                // After the sort, the entries gathered here are exactly msg_list[0] to
                // msg_list[k-1], so an index into weighs is also an index into msg_list. Example:
                // (pri 1, w 3), (pri 2, w 5), (pri 1, w 1), (pri 0, w 0) sorts with the two pri 1
                // entries first, then pri 2 w 5, then pri 0 w 0. priority becomes 1, and weighs
                // holds the two pri 1 weights.
                for (int i = 0; i < n; ++i)
                {
                    if (priority == msg_list[i].priority && msg_list[i].weight != 0)
                    {
                        weighs.Add((int)msg_list[i].weight);
                    }
                }
                if (weighs.Count > 0)
                {
                    // Only a non-negative result is used as an index; any other result falls
                    // through to returning 0.
                    int result = RandomUtil.RandomWeights(weighs.ToArray());
                    if (result >= 0)
                    {
                        return msg_list[result].id;
                    }
                }
            }
        }

        // 0 serves as the no-message id; GetMessage and OnUseFreeActionMessage return at once for
        // it.
        return 0;
    }

    public static object GetMessage(int idolId, uint crc, uint id)
    {
        object retValue = null;
        // Id 0 is ChooseFreeActionMessage's no-choice result, so it maps straight to null without
        // creating any entries.
        if (id == 0)
        {
            return retValue;
        }
        
        lock (Instance.LockFreeAction)
        {
            // The main set is searched before the additional set, so an id present in both yields
            // the main set's text. Looking up also creates empty entries for unknown idol ids or
            // keys.
            CreateFreeActionMessagesIfNotExists(idolId, crc);
            foreach (var msg in Instance.FreeActionMessages[idolId][crc])
            {
                if (msg.id == id)
                {
                    return msg.text;
                }
            }
            CreateAdditionalFreeActionMessagesIfNotExists(idolId, crc);
            foreach (var msg in Instance.AdditionalFreeActionMessages[idolId][crc])
            {
                if (msg.id == id)
                {
                    return msg.text;
                }
            }
        }

        return retValue;
    }

    public static void OnUseFreeActionMessage(int idolId, uint crc, uint id)
    {
        if (id == 0)
        {
            return;
        }
        
        lock (Instance.LockFreeAction)
        {
            CreateFreeActionMessagesIfNotExists(idolId, crc);
            foreach (var msg in Instance.FreeActionMessages[idolId][crc])
            {
                if (msg.id == id)
                {
                    // Only one-shot messages are retired. Weight 0 moves them behind all weighted
                    // messages in MsgComparer and keeps them out of ChooseFreeActionMessage's
                    // draw, while repeatable messages are left unchanged.
                    if (msg.once)
                    { 
                        msg.weight = 0;
                    }
                    
                    return;
                }
            }
            // Reached only when the main set has no such id, so at most one message is changed per
            // call.
            CreateAdditionalFreeActionMessagesIfNotExists(idolId, crc);
            foreach (var msg in Instance.AdditionalFreeActionMessages[idolId][crc])
            {
                if (msg.id == id)
                {
                    if (msg.once)
                    { 
                        msg.weight = 0;
                    }
                    return;
                }
            }
        }
    }

    public static bool IsFreeActionMessageExists()
    { 
        // Counts idol entries, not messages: an idol key with only empty lists, as left by the
        // Create and per-idol Clear methods, already makes this true.
        if (Instance.FreeActionMessages != null && Instance.FreeActionMessages.Count > 0)
        { 
            return true;
        }

        if (Instance.AdditionalFreeActionMessages != null && Instance.AdditionalFreeActionMessages.Count > 0)
        { 
            return true;
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Launch settings for a boot script; GetScriptParamForBoot hands out the instance GameWork
    /// holds.
    /// </summary>
    public class ScriptParamForBoot
    {
        public int idolId = 0;
        public uint eventId = 0;        //TASK_1577 and TASK_1521 for manzai only
        public string scriptName;
        public bool skipReqReadEvent = false;
        public bool enableQuit = false; // can quit by touch. This is the player who started the event player provides
        public bool replay = false; //TASK_1612 Replays for events
    }

    /// <summary>
    /// スキンシップスクリプトパラメータクラス
    /// </summary>
    public class ScriptParamForSkinship
    {
        //TASK_548
        public int idolId = 0;
        public string scriptName;
        public int friendship = 0;
    }

    /// <summary>
    /// アルバムからのスクリプトパラメータクラス
    /// </summary>
    public class ScriptParamFromAlbum
    {
        public int eventId = 0;
        public int idolId = 0;
        public bool isFromAlbum { get; set; }  //アルバムからのスクリプト再生かどうか
        public bool isFromMenu { get; set; }  //TASK_648 Play from the menu
        public bool isFromLimited { get; set; }  //限定スクリプト拡張

        /// <summary>
        /// Resets idolId and the three flags; eventId keeps its value.
        /// </summary>
        public void Clear()
        {
            idolId = 0;
            isFromAlbum = false;
            isFromMenu = false;
            isFromLimited = false;
        }
    }

    /// <summary>
    /// One selectable message line. Weight 0 keeps it out of ChooseFreeActionMessage's draw, and
    /// once marks it to be set to weight 0 after first use. Fields are public and changed in place,
    /// so every list holding the same object sees the change.
    /// </summary>
    public class Msg
    {
        public Msg(uint id, uint weight, uint priority, object text, bool once)
        {
            this.id = id;
            this.weight = weight;
            this.priority = priority;
            this.text = text;
            this.once = once;
        }
        //メッセージ行ID: iip_comment_textのind
        public uint id;
        //メッセージ行ウェイト: iip_comment_textのweight
        public uint weight;
        //メッセージ行優先度: iip_comment_textのpri
        public uint priority;
        //メッセージテキスト1行分: iip_comment_textのtext
        public object text;
        //単発再生: iip_comment_textのctrl_flgから判定
        public bool once;
    }

    /// <summary>
    /// init sets Boot, and SetScriptType switches it.
    /// </summary>
    public enum ScriptType
    {
        Boot,
        Skinship,
    }

    /// <summary>
    /// Set by the first constructor call and never reset, since Clear re-initialises the same
    /// object rather than replacing it.
    /// </summary>
    static private GameWork s_Instance;
    /// <summary>
    /// Maps each id to the CRC of its prefixed resource path; null until setTextureTable receives a
    /// non-null response, and null again after Clear.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, uint> m_dictTexTbl;
    private System.Collections.Generic.Dictionary<int, uint> m_dictModelTbl;
    private System.Collections.Generic.Dictionary<int, uint> m_dictEffectTbl;
    private System.Collections.Generic.Dictionary<int, uint> m_dictSoundTbl;
    /// <summary>
    /// Largest texture and model id seen by the last setTextureTable call, never below 1.
    /// </summary>
    private int m_maxTexId;
    private int m_maxMdlId;
    private byte[] m_layoutCache;

    /// <summary>
    /// Public and reset directly: init sets the flag to false and clear nulls the data.
    /// </summary>
    public IxtaVel.ResGetLayoutDataSaveLoad m_layoutDataSaveLoad;
    public bool m_isLayoutSaveLoadData;

    //ゲーム周り記録プロパティ
    public ScriptType m_scrType;
    private ScriptParamForBoot m_scrParamForBoot;
    private ScriptParamForSkinship m_scrParamForSkinship;
    private ScriptParamFromAlbum m_scrParamFromAlbum;
    /// <summary>
    /// Recreated empty by init, so Clear forgets all bookmarks.
    /// </summary>
    private Dictionary<Menu.TYPE, object> m_menuBookmarks;
    private bool m_Boot;
    private IxtaVel.SystemData m_SystemData;
    private bool m_stopJewelSelling;
    private bool m_stopJewelUsing;

    private object m_lockFreeAction;

    /// <summary>
    /// Maps idol id to a uint key to that key's messages. Both sets start null, are created by the
    /// Create methods, and are not touched by init or clear.
    /// </summary>
    public Dictionary<int,Dictionary<uint,List<Msg>>> FreeActionMessages = null;
    public Dictionary<int, Dictionary<uint, List<Msg>>> AdditionalFreeActionMessages = null;

    private const string STORE_URL = "market://details?id=com.example.storeapp";

    /// <summary>
    /// Both switches are replaced together; init and clear set both back to false.
    /// </summary>
    public static void StopJewelSellingAndUsing(bool stop_selling, bool stop_using)
    {
        Instance.m_stopJewelSelling = stop_selling;
        Instance.m_stopJewelUsing = stop_using;
    }

    public static bool JewelDiscontinued()
    {
        // Reports the selling switch set by StopJewelSellingAndUsing.
        return Instance.m_stopJewelSelling;
    }

    public static bool JewelUnusable()
    {
        return Instance.m_stopJewelUsing;
    }
}
