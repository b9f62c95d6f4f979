namespace MsgPack
{
    /// <summary>
    /// Packer for local save data (Storage). It packs with BoxingPacker's rules, whose writer
    /// keeps signed numbers signed and unsigned numbers unsigned, so int keys come back as int
    /// and a saved map can be looked up again with the same keys. Strings come back as byte[].
    /// </summary>
    public class StrictTypePacker
    {
        public byte[] Pack(object o)
        {
            return new BoxingPacker().Pack(o);
        }

        public object Unpack(byte[] buf, int offset, int size)
        {
            return new BoxingPacker().Unpack(buf, offset, size);
        }
    }
}
