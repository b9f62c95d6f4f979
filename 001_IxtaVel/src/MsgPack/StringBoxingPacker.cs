using System.Text;

namespace MsgPack
{
    /// <summary>
    /// CustomBoxingPacker for data whose raws are all text: raws come back as UTF-8 strings, so
    /// maps can be looked up by string keys.
    /// </summary>
    public class StringBoxingPacker : CustomBoxingPacker
    {
        protected override object UnpackRaw(byte[] raw)
        {
            return Encoding.UTF8.GetString(raw);
        }
    }
}
