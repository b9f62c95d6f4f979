/*
 * Keeps one shared store of present records keyed by present_id, plus a separately set maximum,
 * and applies received presents to other game state. Every static method goes through Instance,
 * which builds the single object and calls init on first use, so the dictionary exists before any
 * other call reaches it. Storing and receiving are separate paths: SetPresentInfo only files a
 * record, while ReceivePresents and ReceivePresent only act on the item type and never touch the
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class PresentWork
{
    /// <summary>
    /// Registers itself as the shared instance only when none exists; a second construction logs an
    /// error and leaves the first in place. The dictionary is created by init, not here.
    /// </summary>
    public PresentWork()
    {
        if (null != s_Instance)
        {
            DebugUtil.LogError("PresentWork : Cannot have two instances.");
        }
        else
        {
            s_Instance = this;
            return;
        }
    }

    private void init()
    {
        m_dicPresentInfo = new Dictionary<int, IxtaVel.PresentInfo>();
    }

    private void clear()
    {
        this.m_present_max = 0;
        this.m_dicPresentInfo.Clear();
    }

    private int count()
    {
        return this.m_dicPresentInfo.Count;
    }

    private void setPresentInfo(IxtaVel.PresentInfo info)
    {
        // When a present_id is already stored, the first record is kept and the later one is
        // dropped.
        if (!this.m_dicPresentInfo.ContainsKey(info.present_id))
        {
            this.m_dicPresentInfo.Add(info.present_id, info);
        }
    }

    private bool getPresentInfo(int present_id, out IxtaVel.PresentInfo info)
    {
        return this.m_dicPresentInfo.TryGetValue(present_id, out info);
    }

    private void removePresentInfo(int present_id)
    {
        this.m_dicPresentInfo.Remove(present_id);
    }

    /// <summary>
    /// Fills the array in dictionary enumeration order from index 0. The array must hold at least
    /// Count() entries or writing past its end throws, and slots after the last record keep their
    /// old values.
    /// </summary>
    private void getPresentInfoList(ref IxtaVel.PresentInfo[] infos)
    {
        int num = 0;
        foreach (KeyValuePair<int, IxtaVel.PresentInfo> keyValuePair in this.m_dicPresentInfo)
        {
            infos[num] = keyValuePair.Value;
            num++;
        }
    }

    private void recvPresentInfos(IxtaVel.PresentInfo[] infos)
    {
        // A null array is ignored and nothing is applied.
        if (null == infos)
        {
            return;
        }
        int num = 0;
        while (num < infos.Length)
        {
            this.recvPresentInfo(ref infos[num]);
            num++;
        }
    }

    private void recvPresentInfo(ref IxtaVel.PresentInfo info)
    {
        // The int is cast to the enum unchecked, so values outside the named cases fall to default
        // and only log a warning. For example, RECIPE with item_id 5 and item_num 3 calls
        // AddRecipe(5, 3).
        Present.TYPE item_type = (Present.TYPE)info.item_type;
        Present.TYPE type = item_type;
        switch (type)
        {
            case Present.TYPE.NONE:
                break;
            case Present.TYPE.RECIPE:
                RestaurantWork.Instance.AddRecipe(info.item_id, info.item_num);
                break;
            // These types, like NONE, have no effect here.
            case Present.TYPE.FURNITURE:
            case Present.TYPE.ACHIEVEMENT:
            case Present.TYPE.ITEM:
            case Present.TYPE.EVENT:
                break;
            case Present.TYPE.RICH:
                UserData.AddRich((uint)info.item_num);
                break;
            case Present.TYPE.JEWEL:
                UserData.AddJewel((uint)info.item_num, 2);
                break;
            case Present.TYPE.BGM:
                // item_id and item_num are not used for BGM.
                RestaurantWork.Instance.BGMListUpdateFlag = true;
                break;
            default:
                DebugUtil.LogWarning("PresentWork : unkown present type -> " + item_type);
                break;
        }
    }

    private void setPresentNum(int max_num)
    {
        this.m_present_max = max_num;
    }

    /// <summary>
    /// Unlike count(), this returns 0 when the dictionary was never created.
    /// </summary>
    private int getPresentNum()
    {
        if (null == this.m_dicPresentInfo)
        {
            return 0;
        }
        return this.m_dicPresentInfo.Count;
    }

    private int getPresentMax()
    {
        return this.m_present_max;
    }

    public static PresentWork Instance
    {
        get
        {
            // The constructor stores itself in s_Instance, so no assignment is needed; init must
            // follow to create the dictionary.
            if (null == s_Instance)
            {
                new PresentWork();
                s_Instance.init();
            }
            return s_Instance;
        }
    }

    public static void Clear()
    {
        Instance.clear();
    }

    public static int Count()
    {
        return Instance.count();
    }

    public static void SetPresentInfo(IxtaVel.PresentInfo info)
    {
        Instance.setPresentInfo(info);
    }

    public static bool GetPresentInfo(int present_id, out IxtaVel.PresentInfo info)
    {
        return Instance.getPresentInfo(present_id, out info);
    }

    public static void RemovePresentInfo(int present_id)
    {
        Instance.removePresentInfo(present_id);
    }

    public static void GetPresentInfoList(ref IxtaVel.PresentInfo[] infos)
    {
        Instance.getPresentInfoList(ref infos);
    }

    public static void ReceivePresents(IxtaVel.PresentInfo[] infos)
    {
        Instance.recvPresentInfos(infos);
    }

    /// <summary>
    /// Builds a record with present_id left at its default and applies it without storing it.
    /// </summary>
    public static void ReceivePresent(int type, int id, int num)
    {
        IxtaVel.PresentInfo presentInfo = default(IxtaVel.PresentInfo);
        presentInfo.item_type = type;
        presentInfo.item_id = id;
        presentInfo.item_num = num;
        IxtaVel.PresentInfo info = presentInfo;
        Instance.recvPresentInfo(ref info);
    }

    public static void SetPresentMax(int max_num)
    {
        Instance.setPresentNum(max_num);
    }

    public static int GetPresentNum()
    {
        return Instance.getPresentNum();
    }

    public static int GetPresentMax()
    {
        return Instance.getPresentMax();
    }

    private static PresentWork s_Instance;

    private Dictionary<int, IxtaVel.PresentInfo> m_dicPresentInfo;

    private float m_updateTime;

    /// <summary>
    /// Changed only by SetPresentMax and reset to 0 by Clear; it does not limit how many records
    /// are stored.
    /// </summary>
    private int m_present_max;
}
