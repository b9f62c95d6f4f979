/*
 * Converts boxed .NET values to MessagePack and back without any schema, choosing the encoding
 * from each value's runtime type. Packing maps null to nil, primitives to the matching writer
 * overloads, dictionaries and KeyValuePair arrays to maps, other arrays to arrays, and strings to
 * strings, recursing into nested elements; any other type throws NotSupportedException. Unpacking
 * reads one value per call and rebuilds it as boxed numbers, bools, byte arrays, object arrays and
 * Dictionary<object, object>, recursing for containers. The public stream and byte-array overloads
 * only wrap the private writer- and reader-based cores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MsgPack
{
    /// <summary>
    /// 装箱类型的packer 
    /// 支持bool, Int, Long, Float, Double, String, Array, Dictionary
    /// </summary>
    public class BoxingPacker
    {
        /// <summary>
        /// Caches the open KeyValuePair&lt;,&gt; definition so that array element types can be
        /// matched whatever their type arguments are.
        /// </summary>
        static BoxingPacker()
        {
            KeyValuePairDefinitionType = typeof(KeyValuePair<object, object>).GetGenericTypeDefinition();
        }

        /// <summary>
        /// A new writer is made per call and the stream is not disposed here, so several values can
        /// be packed one after another into the same stream.
        /// </summary>
        public void Pack(Stream strm, object o)
        {
            var writer = new MsgPackWriter(strm);
            Pack(writer, o);
        }

        public byte[] Pack(object o)
        {
            byte[] ret;
            // ToArray is taken inside the using block so the bytes are copied out before the
            // MemoryStream is disposed.
            using (var ms = new MemoryStream())
            {
                Pack(ms, o);
                ret = ms.ToArray();
            }
            return ret;
        }

        void Pack(MsgPackWriter writer, object o)
        {
            if (o == null)
            {
                writer.WriteNil();
                return;
            }

            Type oType = o.GetType();
            // IsPrimitive is also true for char, IntPtr and UIntPtr, which match no branch below
            // and reach the NotSupportedException.
            if (oType.IsPrimitive)
            {
                if (oType.Equals(typeof(int)))
                {
                    writer.Write((int)o);
                }
                else if (oType.Equals(typeof(uint)))
                {
                    writer.Write((uint)o);
                }
                else if (oType.Equals(typeof(float)))
                {
                    writer.Write((float)o);
                }
                else if (oType.Equals(typeof(double)))
                {
                    writer.Write((double)o);
                }
                else if (oType.Equals(typeof(long)))
                {
                    writer.Write((long)o);
                }
                else if (oType.Equals(typeof(ulong)))
                {
                    writer.Write((ulong)o);
                }
                else if (oType.Equals(typeof(bool)))
                {
                    writer.Write((bool)o);
                }
                else if (oType.Equals(typeof(byte)))
                {
                    writer.Write((byte)o);
                }
                else if (oType.Equals(typeof(sbyte)))
                {
                    writer.Write((sbyte)o);
                }
                else if (oType.Equals(typeof(short)))
                {
                    writer.Write((short)o);
                }
                else if (oType.Equals(typeof(ushort)))
                {
                    writer.Write((ushort)o);
                }
                else
                {
                    throw new NotSupportedException();
                }
                return;
            }

            // Any IDictionary, generic Dictionary included, is caught before the array and string
            // checks; the count header is written first, then each entry as its key followed by
            // its value.
            var dic = o as IDictionary;
            if (dic != null)
            {
                writer.WriteMapHeader(dic.Count);
                foreach (DictionaryEntry kv in dic)
                {
                    Pack(writer, kv.Key);
                    Pack(writer, kv.Value);
                }
                return;
            }

            if (oType.IsArray)
            {
                var a = (Array)o;
                var et = oType.GetElementType();
                // Arrays of KeyValuePair<K,V> are packed as maps, so a KeyValuePair<string,int>[2]
                // writes map header 2 then key, value, key, value. Key and Value are read through
                // reflection because K and V vary.
                if (et.IsGenericType && et.GetGenericTypeDefinition().Equals(KeyValuePairDefinitionType))
                {
                    var pk = et.GetProperty("Key");
                    var pv = et.GetProperty("Value");
                    writer.WriteMapHeader(a.Length);
                    for (var i = 0; i < a.Length; i++)
                    {
                        var obj = a.GetValue(i);
                        Pack(writer, pk.GetValue(obj, null));
                        Pack(writer, pv.GetValue(obj, null));
                    }
                }
                else
                {
                    // Every other array, byte[] included, is packed as a MessagePack array with
                    // each element boxed by GetValue and packed on its own.
                    writer.WriteArrayHeader(a.Length);
                    for (var i = 0; i < a.Length; i++)
                    {
                        Pack(writer, a.GetValue(i));
                    }
                }
                return;
            }

            var str = o as string;
            if (str != null)
            {
                writer.Write(str);
                return;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Consumes exactly one top-level value, with all of its nested elements, from the stream.
        /// </summary>
        public object Unpack(Stream strm)
        {
            var reader = new MsgPackReader(strm);
            return Unpack(reader);
        }

        /// <summary>
        /// The MemoryStream covers only the given segment of buf, so reading never goes past offset
        /// + size.
        /// </summary>
        public object Unpack(byte[] buf, int offset, int size)
        {
            object ret;
            using (var ms = new MemoryStream(buf, offset, size))
            {
                ret = Unpack(ms);
            }
            return ret;
        }

        public object Unpack(byte[] buf)
        {
            return Unpack(buf, 0, buf.Length);
        }

        object Unpack(MsgPackReader reader)
        {
            // Nested elements recurse through here as well, so a stream that ends inside a
            // container also raises FormatException.
            if (!reader.Read())
            {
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
                // The boxed type returned is whatever these reader properties carry, so it follows
                // the encoded width rather than the type that was originally packed.
                case TypePrefixes.UInt8:
                case TypePrefixes.UInt16:
                case TypePrefixes.UInt32:
                    return reader.ValueUnsigned;
                case TypePrefixes.UInt64:
                    return reader.ValueUnsigned64;
                case TypePrefixes.Int8:
                case TypePrefixes.Int16:
                case TypePrefixes.Int32:
                    return reader.ValueSigned;
                case TypePrefixes.Int64:
                    return reader.ValueSigned64;
                case TypePrefixes.Raw16:
                case TypePrefixes.Raw32:
                case TypePrefixes.FixRaw:
                    {
                        // Raw data always comes back as a byte[] sized from the header, so a
                        // string packed above is returned as bytes, not as a string.
                        var buf = new byte[reader.Length];
                        reader.ReadValueRaw(buf, 0, buf.Length);
                        return buf;
                    }
                case TypePrefixes.Array16:
                case TypePrefixes.Array32:
                case TypePrefixes.FixArray:
                    // The header length gives the element count, and the elements are unpacked
                    // recursively in stream order.
                    var items = new object[reader.Length];
                    for (var i = 0; i < items.Length; i++)
                    {
                        items[i] = Unpack(reader);
                    }
                    return items;

                case TypePrefixes.Map16:
                case TypePrefixes.Map32:
                case TypePrefixes.FixMap:
                    // Capacity is preset from the header. Add throws on a duplicate key, and on a
                    // nil key, which unpacks to null.
                    var table = new Dictionary<object, object>((int)reader.Length);
                    var maxIndex = (int)reader.Length;
                    for (var i = 0; i < maxIndex; ++i)
                    {
                        var k = Unpack(reader);
                        var v = Unpack(reader);
                        table.Add(k, v);
                    }
                    return table;

                // Positive and negative fixnums both come back through ValueSigned.
                case TypePrefixes.PositiveFixNum:
                case TypePrefixes.NegativeFixNum:
                    return reader.ValueSigned;
                default:
                    throw new FormatException();
            }

        }

        /// <summary>
        /// Assigned once, by the static constructor.
        /// </summary>
        private static readonly Type KeyValuePairDefinitionType;
    }
}
