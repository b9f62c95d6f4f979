/*
 * Builds an idol's comment table from MessagePack bytes. Each key of the unpacked map becomes a
 * UInt32 table key, and each value is read as an array of comment records that are turned into
 * IdolCommentInfo objects. The parameterless constructor leaves an empty table to be filled by
 * other code.
 */
using System;
using System.Collections.Generic;
using MsgPack;

namespace Restaurant
{
    public class IdolCommentInfo
    {
        public UInt32 id;
        public string comment;
        public UInt32 pri;
        public UInt32 weight;
        public UInt32 ctrl_flg;
    }

    public class IdolCommentData
    {
        public int idol_id;
        public Dictionary<UInt32, List<IdolCommentInfo>> tbl;

        public IdolCommentData()
        {
            this.tbl = new Dictionary<UInt32, List<IdolCommentInfo>>();
        }

        public IdolCommentData(int idol, byte[] data)
        {
            this.idol_id = idol;
            this.tbl = new Dictionary<UInt32, List<IdolCommentInfo>>();

            MsgPack.BoxingPacker packer = new MsgPack.BoxingPacker();
            // The packed data must be a map at the top level, or this cast throws.
            Dictionary<object, object> hashtbl = (Dictionary<object, object>)packer.Unpack(data);
            foreach (KeyValuePair<object, object> kv in hashtbl)
            {
                UInt32 finger = ObjectUtil.ToUInt(kv.Key);
                List<IdolCommentInfo> list = new List<IdolCommentInfo>();

                Object[] obs = (Object[])kv.Value;
                foreach (Object ob in obs)
                {
                    IdolCommentInfo info = new IdolCommentInfo();

                    // Fields are read by position within each record: id, UTF-8 comment bytes,
                    // pri, weight, ctrl_flg. Positions past 4 are ignored, and a shorter record
                    // leaves the remaining fields at zero or null.
                    int count = 0;
                    Object[] per_data = (Object[])ob;
                    foreach (Object per_ob in per_data)
                    {
                        switch (count)
                        {
                            case 0:
                                info.id = ObjectUtil.ToUInt(per_ob);
                                break;
                            case 1:
                                info.comment = System.Text.Encoding.UTF8.GetString((byte[])per_ob);
                                break;
                            case 2:
                                info.pri = ObjectUtil.ToUInt(per_ob);
                                break;
                            case 3:
                                info.weight = ObjectUtil.ToUInt(per_ob);
                                break;
                            case 4:
                                info.ctrl_flg = ObjectUtil.ToUInt(per_ob);
                                break;
                        }

                        count++;
                    }

                    list.Add(info);
                }

                // Add throws if two map keys convert to the same number, so keys must stay
                // distinct after conversion.
                this.tbl.Add(finger, list);
            }
        }
    }
}
