/*
 * Turns a restaurant layout (serving tables, furniture, grid size and floor furniture IDs) into
 * one byte array held in binary_data, rebuilds a MapSystem.LayoutData from that array, and
 * exchanges it with the server through CommunicateManager and HttpRequestManager. MakeBinaryData
 * and the Restore methods share binary_data with the network calls. Save and SaveLayoutSaveLoad
 * send whatever array was last built or loaded, while the Get callbacks and the SetLayoutData
 * methods replace it. Save can first send a restaurant event for discarded food and send the
 * layout only from that request's callback. If parsing fails, the layout falls back to the default
 * from Resources and the player is offered a reboot.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using IxtaVel;

public class RestaurantLayoutSaveLoad
{
    /// <summary>
    /// One discarded-food entry queued by AddTrashFood; Save drops any entry whose num is zero or
    /// less.
    /// </summary>
    class TrashFood
    {
        public int id;
        public int num;
        public TrashFood(int id,int num)
        {
            this.id = id;
            this.num = num;
        }
    }
	//タプル配置,家具配置を保存するデータ列
	byte[] binary_data;

	public uint StageId
	{
		get;
		private set;
	}

	//============================
	//--データBIN化
	//============================
    int tmp_uid;
    UIController m_ctrl;
    /// <summary>
    /// Looks up the UIController under "HUDCamera/Root" on first use and caches it; in this class
    /// only the parse-error path of RestoreBinaryData uses it.
    /// </summary>
    protected UIController Controller
    {
        get
        {
            if (m_ctrl == null)
            {
                GameObject uic = GameObject.Find("HUDCamera/Root");
                m_ctrl = uic.GetComponent<UIController>();
            }
            return m_ctrl;
        }
    }
    /// <summary>
    /// Stays null until AddTrashFood is called, and Save and ClearTrashFood set it back to null, so
    /// null means no food is pending.
    /// </summary>
    Queue<TrashFood> m_TrashFoodQueue = null;

    public void AddTrashFood(int id,int num)
    {
        if(m_TrashFoodQueue == null)
            m_TrashFoodQueue = new Queue<TrashFood>();
        DebugUtil.Log("Trash Food : " + id + ", num " + num);
        m_TrashFoodQueue.Enqueue(new TrashFood(id, num));
    }

    public void ClearTrashFood()
    {
        if (m_TrashFoodQueue != null)
        {
            m_TrashFoodQueue.Clear();
            m_TrashFoodQueue = null;
        }
    }

    /// <summary>
    /// Kept so that NotifyRestaurantCbFunc and LoadLayoutSaveLoad, which take no reboot argument,
    /// pass FinishCreateRequest the same flag as the last save call.
    /// </summary>
    bool m_Reboot = false;

    /// <summary>
    /// Sends one request now. If pending food has a positive num, the restaurant event goes first
    /// and the layout PUT follows from NotifyRestaurantCbFunc; otherwise the layout PUT is sent
    /// here directly. binary_data must be set beforehand, since its Length is read.
    /// </summary>
    public void Save(bool reboot = false)
    {
        m_Reboot = reboot;

        bool notify = false;
        RequestData request = null;
        // The queue is emptied even when no entry has a positive num; notify then stays false and
        // the direct layout path below runs.
        if (m_TrashFoodQueue != null)
        {
            request = new RequestData(RequestData.TYPE.RESTAURANT);
            ReqNotifyRestaurantEvent req = request.Request as ReqNotifyRestaurantEvent;
            foreach (TrashFood food in m_TrashFoodQueue)
            {
                if (food.num > 0)
                {
                    DebugUtil.Log("AddFoodData : " + food.id + ", num " + food.num);
                    req.AddFoodData(food.id, food.num, true);
                    notify = true;
                }
            }
            m_TrashFoodQueue.Clear();
            m_TrashFoodQueue = null;
            if (notify)
            {
                request.SetCallback(NotifyRestaurantCbFunc);
                request.Reboot = m_Reboot;
                HttpRequestManager.ClearError();
                HttpRequestManager.AddRequest(request);
            }
        }
        // Example: a queue holding only (id 5, num 0) sends no event and reaches this branch, so
        // the layout is still saved.
        if (!notify)
        {
            int nIndex = CommunicateManager.StartCreateRequest();
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam.Add("layout", binary_data);
            dicParam.Add("size", binary_data.Length);
            dicParam.Add("chairs", RestaurantManager.Instance.GetRestaurantStatus(RestaurantManager.RestaurantStatusType.AvailableSeatsCount));
            dicParam.Add("idol_support_point", RestaurantManager.Instance.IsoMap.IdolSupportPointByIdolId);
            CommunicateManager.AddRequest(nIndex, IxtaVel.Communicate.PUT_LAYOUT_DATA, dicParam);
            CommunicateManager.SetCallback(nIndex, PutLayoutDataCbFunc);
            request = CommunicateManager.FinishCreateRequest(nIndex, m_Reboot);
            HttpRequestManager.ClearError();
            HttpRequestManager.AddRequest(request);
        }
    }
    /// <summary>
    /// Only on success is the action control data refreshed from the response; an error code leaves
    /// it unchanged.
    /// </summary>
    public void PutLayoutDataCbFunc(uint error, ResPutLayoutData res)
    {
        if (error == 0)
        {
            //レストラン覗き見権限-データ更新
            RestaurantWork.Instance.UpdateActionCtrlData(res.action_data);
        }
    }

    /// <summary>
    /// Sends the layout only after the food event succeeded; if the event fails, this class sends
    /// no layout PUT for that save.
    /// </summary>
    public void NotifyRestaurantCbFunc(uint error, ResNotifyRestaurantEvent res)
    {
        if (error == 0)
        {
            int nIndex = CommunicateManager.StartCreateRequest();
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam.Add("layout", binary_data);
            dicParam.Add("size", binary_data.Length);
            dicParam.Add("chairs", RestaurantManager.Instance.GetRestaurantStatus(RestaurantManager.RestaurantStatusType.AvailableSeatsCount));
            dicParam.Add("idol_support_point", RestaurantManager.Instance.IsoMap.IdolSupportPointByIdolId);

            CommunicateManager.AddRequest(nIndex, IxtaVel.Communicate.PUT_LAYOUT_DATA, dicParam);
            CommunicateManager.SetCallback(nIndex, PutLayoutDataCbFunc);
            RequestData request = CommunicateManager.FinishCreateRequest(nIndex, m_Reboot);
            HttpRequestManager.AddRequest(request);
        }
    }
    
    /// <summary>
    /// Saves binary_data into a numbered layout slot under a name, using the save/load endpoint
    /// instead of the main layout one; this path sends no idol support points.
    /// </summary>
    public void SaveLayoutSaveLoad(int isLayoutSelectNum, string layoutName, bool reboot = false)
    {
        m_Reboot = reboot;

        int nIndex = CommunicateManager.StartCreateRequest();
        Dictionary<string, object> dicParam = new Dictionary<string, object>();
        dicParam.Add("layout_id", isLayoutSelectNum);
        dicParam.Add("layout_name", layoutName);
        dicParam.Add("layout", binary_data);
        dicParam.Add("size", binary_data.Length);
        dicParam.Add("chairs", RestaurantManager.Instance.GetRestaurantStatus(RestaurantManager.RestaurantStatusType.AvailableSeatsCount));

        CommunicateManager.AddRequest(nIndex, IxtaVel.Communicate.PUT_LAYOUT_DATA_SAVE_LOAD, dicParam);
        CommunicateManager.SetCallback(nIndex, PutLayoutDataSaveLoadCbFunc);
        RequestData request = CommunicateManager.FinishCreateRequest(nIndex, m_Reboot);
        HttpRequestManager.ClearError();
        HttpRequestManager.AddRequest(request);
    }

    public void PutLayoutDataSaveLoadCbFunc(uint error, ResPutLayoutDataSaveLoad res)
    {
        if (error == 0)
        {
            RestaurantWork.Instance.UpdateActionCtrlData(res.action_data);
        }
    }

	//============================
	//--データ読み込み
	//============================
	public IEnumerator Load(int uid)
	{
        // tmp_uid records whose layout is being fetched, so that GetLayoutDataCbFunc can tell the
        // player's own restaurant from another user's.
        tmp_uid = uid;
		StageId = 0;    // ステージが選択されていない
		int nIndex = CommunicateManager.StartCreateRequest();
		Dictionary<string, object> dicParam = new Dictionary<string, object>();
		dicParam.Add("uid", uid);
		CommunicateManager.AddRequest(nIndex, IxtaVel.Communicate.GET_LAYOUT_DATA, dicParam);
		CommunicateManager.SetCallback(nIndex, GetLayoutDataCbFunc);
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
        HttpRequestManager.ClearError();
        // AddRequest returns false while the manager cannot take the request, so the coroutine
        // yields a frame and tries again. It ends once the request is queued, not when the
        // response arrives.
        while (!HttpRequestManager.AddRequest(request))
        {
            yield return 0;
        }
	}

	/// <summary>
	/// Replaces binary_data with the server layout and sets StageId. Action control data is updated
	/// only when the fetched uid is the current user's.
	/// </summary>
	public void GetLayoutDataCbFunc(uint error, ResGetLayoutData res)
	{
		// 正常終了時のみ
		if (error == 0)
		{
			binary_data = res.layout;
            StageId = res.stage_id;     // ステージ情報を取得

            if (tmp_uid == (int)UserData.GetUserID())
            {
                RestaurantWork.Instance.UpdateActionCtrlData(res.action_data);
            }
		}
	}

	/// <summary>
	/// Fetches a user's saved layout slots. The result goes to GameWork through
	/// GetLayoutDataSaveLoadCbFunc, not into binary_data, and the request uses the stored m_Reboot.
	/// </summary>
	public void LoadLayoutSaveLoad(int uid)
	{
        tmp_uid = uid;
		StageId = 0; //ステージが選択されていない
        int nIndex = 0;
		Dictionary<string, object> dicParam = new Dictionary<string, object>();
	
		nIndex = CommunicateManager.StartCreateRequest();
		dicParam.Clear();
        dicParam.Add("uid", uid);
		CommunicateManager.AddRequest(nIndex, IxtaVel.Communicate.GET_LAYOUT_DATA_SAVE_LOAD, dicParam);
        CommunicateManager.SetCallback(nIndex, GetLayoutDataSaveLoadCbFunc);
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, m_Reboot);

        HttpRequestManager.ClearError();
        HttpRequestManager.AddRequest(request);
	}

	public void GetLayoutDataSaveLoadCbFunc(uint error,ResGetLayoutDataSaveLoad res)
	{
        // 正常終了時のみ
        if (error == 0)
        {
            GameWork.Instance.m_layoutDataSaveLoad = null;

            // The whole response is kept so that SetLayoutDataToNowLayout can read slot flags and
            // layouts from it.
            GameWork.Instance.m_layoutDataSaveLoad = res;
        }
	}

	public void SetLayoutDataToInitLayout()
	{
		binary_data = LoadDefaultData();
	}

	/// <summary>
	/// iSelectLayoutNum is 1-based, so slot 2 reads array entry 1. A slot above iLayoutUserUseNum
	/// leaves binary_data unchanged, and a slot without saved data gets the default layout. The
	/// LoadLayoutSaveLoad response must already be stored.
	/// </summary>
	public void SetLayoutDataToNowLayout(int iSelectLayoutNum)
	{
		if(iSelectLayoutNum <= GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum)
		{
			if(GameWork.Instance.m_layoutDataSaveLoad.isLayoutData[iSelectLayoutNum-1])
			{
				binary_data = GameWork.Instance.m_layoutDataSaveLoad.layoutData[iSelectLayoutNum-1].layout;
			}
			else
			{//デフォルト
				binary_data = LoadDefaultData();
			}
		}
	}

	public bool IsBusy()
	{
		return HttpRequestManager.IsBusy();
	}

    /// <summary>
    /// Writes the format that RestoreBinaryData reads. Each serving table takes 9 bytes: ushort
    /// recipe ID, ushort servings, ushort furniture ID, then one byte each for rotation, X and Y.
    /// Next come one byte each for grid width and height, a ushort furniture count, 5 bytes per
    /// furniture, and one ushort floor furniture ID per grid point. BitConverter writes in the
    /// machine's byte order. The casts truncate, so a recipe ID of 70000 is stored as 4464.
    /// </summary>
    public byte[] MakeBinaryData(MapSystem.LayoutData layout_data)
    {
        MemoryStream ms = new MemoryStream();
        
        foreach (MapSystem.LayoutData.ServingTable table in layout_data.ServingTables)
        {
            if (table != null)
            {
                // sizeof(ushort) == 2
                byte[] recipe_id_bytes = System.BitConverter.GetBytes((ushort)table.RecipeID);
                ms.Write(recipe_id_bytes, 0, recipe_id_bytes.Length);

                // sizeof(ushort) == 2
                byte[] serving_bytes = System.BitConverter.GetBytes((ushort)table.NumServings);
                ms.Write(serving_bytes, 0, serving_bytes.Length);

                // sizeof(ushort) == 2
                byte[] furniture_id_bytes = System.BitConverter.GetBytes((ushort)table.FurnitureID);
                ms.Write(furniture_id_bytes, 0, furniture_id_bytes.Length);

                // sizeof(byte) == 1
                byte[] rotation_bytes = new byte[] { (byte)table.Rotation };
                ms.Write(rotation_bytes, 0, rotation_bytes.Length);

                // sizeof(byte) == 1
                byte[] x_bytes = new byte[] { (byte)table.X };
                ms.Write(x_bytes, 0, x_bytes.Length);

                // sizeof(byte) == 1
                byte[] y_bytes = new byte[] { (byte)table.Y };
                ms.Write(y_bytes, 0, y_bytes.Length);
            }
            else
            {
                // 台が置かれていない箇所は0で埋める
                byte[] empty_bytes = new byte[TABLE_SIZE];
                // An empty slot is TABLE_SIZE zero bytes, so its furniture ID reads back as 0 and
                // RestoreBinaryData leaves that slot empty.
                ms.Write(empty_bytes, 0, empty_bytes.Length);
            }
        }

        // 1バイト
        byte[] grid_x_bytes = new byte[] { (byte)layout_data.NumGridsX };
        ms.Write(grid_x_bytes, 0, grid_x_bytes.Length);

        // 1バイト
        byte[] grid_y_bytes = new byte[] { (byte)layout_data.NumGridsY };
        ms.Write(grid_y_bytes, 0, grid_y_bytes.Length);

        // 配置している家具の数
        byte[] num_furnitures_bytes = System.BitConverter.GetBytes((ushort)layout_data.Furnitures.Count);
        ms.Write(num_furnitures_bytes, 0, num_furnitures_bytes.Length);

        foreach (MapSystem.LayoutData.Furniture furniture in layout_data.Furnitures)
        {
            // sizeof(ushort) == 2
            byte[] furniture_id_bytes = System.BitConverter.GetBytes((ushort)furniture.FurnitureID);
            ms.Write(furniture_id_bytes, 0, furniture_id_bytes.Length);

            // sizeof(byte) == 1
            byte[] rotation_bytes = new byte[] { (byte)furniture.Rotation };
            ms.Write(rotation_bytes, 0, rotation_bytes.Length);

            // sizeof(byte) == 1
            byte[] x_bytes = new byte[] { (byte)furniture.X };
            ms.Write(x_bytes, 0, x_bytes.Length);

            // sizeof(byte) == 1
            byte[] y_bytes = new byte[] { (byte)furniture.Y };
            ms.Write(y_bytes, 0, y_bytes.Length);
        }

        // Both bounds are inclusive, so a 10 by 8 grid writes 11 × 9 = 99 entries, or 198 bytes.
        for (int i = 0; i <= layout_data.NumGridsX; ++i)
        {
            for (int j = 0; j <= layout_data.NumGridsY; ++j)
            {
                byte[] floor_furniture_id_bytes = System.BitConverter.GetBytes((ushort)layout_data.FloorFurnitureID[i, j]);
                ms.Write(floor_furniture_id_bytes, 0, floor_furniture_id_bytes.Length);
            }
        }

        // The result also replaces binary_data, so a later Save sends this layout.
        binary_data = ms.ToArray();
        ms.Close();

        return binary_data;
    }

    /// <summary>
    /// Expects exactly 50 table records ahead of the grid bytes. A null binary_data is replaced by
    /// the default layout first.
    /// </summary>
    public MapSystem.LayoutData RestoreBinaryData()
    {
        if (binary_data == null)
        {
            binary_data = LoadDefaultData();
        }

        // バイナリデータからレイアウトを復元
        MapSystem.LayoutData data = new MapSystem.LayoutData(binary_data[50 * TABLE_SIZE], binary_data[(50 * TABLE_SIZE) + 1]);
        int byte_pos = 0;
        try
        {
            for (int i = 0; i < 50; ++i)
            {
                // sizeof(ushort) == 2
                int recipe_id = System.BitConverter.ToUInt16(binary_data, byte_pos);
                byte_pos += 2;

                // sizeof(ushort) == 2
                int serving = System.BitConverter.ToUInt16(binary_data, byte_pos);
                byte_pos += 2;

                // sizeof(ushort) == 2
                int furniture_id = System.BitConverter.ToUInt16(binary_data, byte_pos);
                byte_pos += 2;

                // sizeof(byte) == 1
                int rotation = binary_data[byte_pos];
                byte_pos += 1;

                // sizeof(byte) == 1
                int x = binary_data[byte_pos];
                byte_pos += 1;

                // sizeof(byte) == 1
                int y = binary_data[byte_pos];
                byte_pos += 1;

                // 0は台が置かれていない箇所
                if (furniture_id != 0)
                {
                    data.ServingTables[i] = new MapSystem.LayoutData.ServingTable(furniture_id, x, y, rotation, recipe_id, serving);
                }
            }

            // Skips the two grid size bytes that were already passed to the LayoutData
            // constructor; the furniture count is then read at byte 452.
            byte_pos += 2;
            int num_furnitures = System.BitConverter.ToUInt16(binary_data, byte_pos);
            byte_pos += 2;
            for (int i = 0; i < num_furnitures; ++i)
            {
                int id = System.BitConverter.ToUInt16(binary_data, byte_pos);
                byte_pos += 2;
                int rotation = binary_data[byte_pos] ;
                byte_pos += 1;
                // Furniture X and Y are read as signed, so a stored 255 becomes -1, while serving
                // table coordinates are read unsigned as 0 to 255.
                int x = (sbyte)binary_data[byte_pos];
                byte_pos += 1;
                int y = (sbyte)binary_data[byte_pos];
                byte_pos += 1;

                data.Furnitures.Add(new MapSystem.LayoutData.Furniture(id, x, y, rotation));
            }

            for (int i = 0; i <= data.NumGridsX; ++i)
            {
                for (int j = 0; j <= data.NumGridsY; ++j)
                {
                    int floor_furniture_id = System.BitConverter.ToUInt16(binary_data, byte_pos);
                    byte_pos += 2;

                    data.FloorFurnitureID[i, j] = floor_furniture_id;
                }
            }
        }
        catch(Exception e)
        {
            // Any exception in parsing, such as an array shorter than its counts imply, replaces
            // the result with the default layout. The map is then reloaded from it, and a dialog
            // appears whose OK reboots the restaurant. The recursive call also sets binary_data to
            // the default array.
            DebugUtil.Log(e.Message);
            // 初期レイアウトの配置
            data = RestoreBinaryData(LoadDefaultData());
            GameObject.Find("Map").GetComponent<IsometricMap>().LoadResources(data);
            Controller.ShowDialogOK(Dialog.TYPE.NORMAL, TextResource.GetText(2228269), ErrorDialogHandler);
        }
        return data;
    }
    /// <summary>
    /// Only TAP_OK reboots through RestaurantManager; other events are ignored.
    /// </summary>
    void ErrorDialogHandler(System.Object sender, UI_EVENT ui_event, System.Object arg)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_OK:
                RestaurantManager.Instance.Reboot();
                break;
        }
    }

    /// <summary>
    /// Sets binary_data to the given array before parsing, so the array becomes the current layout
    /// even if parsing later falls back.
    /// </summary>
    public MapSystem.LayoutData RestoreBinaryData(byte[] data)
    {
        binary_data = data;
        return RestoreBinaryData();
    }

    public byte[] GetBinaryData()
    {
        return binary_data;
    }

    /// <summary>
    /// Loads the bundled default layout asset and unloads it after reading its bytes; callers store
    /// the returned array directly in binary_data.
    /// </summary>
    public static byte[] LoadDefaultData()
    {
        byte[] data;

        TextAsset load_data = (TextAsset)Resources.Load(GameWork.DefaultLayoutPath, typeof(TextAsset));
        data = load_data.bytes;
        Resources.UnloadAsset(load_data);

        return data;
    }

    //--定数定義
    private const int TABLE_SIZE = 9;
}
