/*
 * Decodes one MessagePack value from a byte array into boxed .NET objects. Unpack(byte[]) wraps
 * the buffer in a MemoryStream and MsgPackReader. The private Unpack reads one header and
 * dispatches on its type, calling itself for each array element and for each map key and value.
 * Only the first top-level value is read, and any bytes after it are ignored. Subclasses may
 * override UnpackRaw to change what raw items become.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MsgPack
{
    /// <summary>
    /// Unpacks like BoxingPacker, except that every integer up to 32 bits comes back as int
    /// (whatever its header), so callers can unbox numbers and map keys with (int). Raws stay
    /// byte[]; 64-bit integers stay long/ulong.
    /// </summary>
    public class CustomBoxingPacker
    {
        public object Unpack(byte[] buf)
        {
            object ret;
            using (var ms = new MemoryStream(buf, 0, buf.Length))
            {
                ret = Unpack(new MsgPackReader(ms));
            }
            return ret;
        }

        /// <summary>
        /// What a raw item becomes.
        /// </summary>
        protected virtual object UnpackRaw(byte[] raw)
        {
            return raw;
        }

        object Unpack(MsgPackReader reader)
        {
            if (!reader.Read())
            {
                // If no item is left to read, for example in an empty buffer or an array cut
                // short, the method throws FormatException.
                throw new FormatException();
            }

            switch (reader.Type)
            {
                case TypePrefixes.Nil:
                    return null;
                case TypePrefixes.True:
                    return true;
                case TypePrefixes.False:
                    return false;
                case TypePrefixes.Float:
                    return reader.ValueFloat;
                case TypePrefixes.Double:
                    return reader.ValueDouble;
                case TypePrefixes.UInt8:
                case TypePrefixes.UInt16:
                case TypePrefixes.UInt32:
                    // unchecked stops values above int.MaxValue from throwing, so a UInt32 of
                    // 4294967295 comes back as -1.
                    return unchecked((int)reader.ValueUnsigned);
                case TypePrefixes.UInt64:
                    // 64-bit unsigned values stay ulong, so callers must not unbox them as int.
                    return reader.ValueUnsigned64;
                case TypePrefixes.Int8:
                case TypePrefixes.Int16:
                case TypePrefixes.Int32:
                case TypePrefixes.PositiveFixNum:
                case TypePrefixes.NegativeFixNum:
                    // Fix numbers take this path too, so 5 and -3 come back the same way as Int8
                    // to Int32 values.
                    return reader.ValueSigned;
                case TypePrefixes.Int64:
                    return reader.ValueSigned64;
                case TypePrefixes.Raw16:
                case TypePrefixes.Raw32:
                case TypePrefixes.FixRaw:
                    {
                        // reader.Length is the raw's byte count; the bytes are read into a new
                        // array, which is passed to UnpackRaw.
                        var buf = new byte[reader.Length];
                        reader.ReadValueRaw(buf, 0, buf.Length);
                        return UnpackRaw(buf);
                    }
                case TypePrefixes.Array16:
                case TypePrefixes.Array32:
                case TypePrefixes.FixArray:
                    // Elements are decoded in order by recursion, so nested arrays and maps come
                    // back as object[] and Dictionary.
                    var items = new object[reader.Length];
                    for (var i = 0; i < items.Length; i++)
                    {
                        items[i] = Unpack(reader);
                    }
                    return items;
                case TypePrefixes.Map16:
                case TypePrefixes.Map32:
                case TypePrefixes.FixMap:
                    var maxIndex = (int)reader.Length;
                    // Keys and values alternate in the stream; a duplicate key makes
                    // Dictionary.Add throw ArgumentException, and a nil key throws because
                    // Dictionary refuses null keys.
                    var table = new Dictionary<object, object>(maxIndex);
                    for (var i = 0; i < maxIndex; ++i)
                    {
                        var k = Unpack(reader);
                        var v = Unpack(reader);
                        table.Add(k, v);
                    }
                    return table;
                default:
                    throw new FormatException();
            }
        }
    }
}
