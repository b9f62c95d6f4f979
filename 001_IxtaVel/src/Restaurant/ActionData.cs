/*
 * ActionCtrlData gathers a list of ActionData binary payloads and a list of ActionInfo records;
 * the code here only creates and copies these lists.
 */
using System;
using System.Collections.Generic;

namespace Restaurant
{
    public class ActionData
    {
        public int action_id;
        public byte[] bin;
    }

    public class ActionInfo
    {
        public int id;
        public ACTION_TYPE type;
        public int target;
        public int core;
        public int priority;
        public UInt32 weight;
        public UInt32 ctrl_flg;
        public int action_id;
    }

    public class ActionCtrlData
    {
        public List<ActionData> dataList;
        public List<ActionInfo> infoList;

        public ActionCtrlData()
        {
            this.dataList = new List<ActionData>();
            this.infoList = new List<ActionInfo>();
        }

        /// <summary>
        /// Copies the lists, not their items: both objects then share the same ActionData and
        /// ActionInfo instances, so editing an item shows in both, while adding or removing items
        /// does not.
        /// </summary>
        public ActionCtrlData(ActionCtrlData src_data)
        {
            this.dataList = new List<ActionData>(src_data.dataList);
            this.infoList = new List<ActionInfo>(src_data.infoList);
        }
    }
}
