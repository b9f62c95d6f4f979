/*
 * Packs an App Store purchase receipt into one byte array for the confirm request, which sends
 * getPackData's bytes with getPackSize as their length. Fields sit at fixed offsets: ticket at 0,
 * transaction id at 20, date at 36, the receipt length at 55 and the receipt bytes from 59.
 * Shorter values leave the zeros of the fresh array as padding, and any overlong field makes
 * getPackData return null.
 */
using System;
using UnityEngine;



namespace IxtaVel
{
    public class PurchaseAppStoreReceiptData
    {
        private byte[] p_reserve_ticket_id;
        private byte[] p_transactionId;
        private string p_transactionDate;
        private uint p_receiptData_size;
        private byte[] p_receiptData;

        public PurchaseAppStoreReceiptData(byte[] _reserve_ticket_id, byte[] _transactionId, string _transactionDate, byte[] _receiptData)
        {
            p_reserve_ticket_id = _reserve_ticket_id;
            p_transactionId = _transactionId;
            p_transactionDate = _transactionDate;
            p_receiptData_size = (uint)(_receiptData.Length);
            p_receiptData = _receiptData;
        }

        public uint getPackSize()
        {
            // Four fixed fields plus the receipt itself: a 1000-byte receipt gives 20+16+19+4+1000
            // = 1059 bytes.
            return 20 + 16 + 19 + 4 + p_receiptData_size;
        }

        public byte[] getPackData()
        {
            uint pack_size = getPackSize();
            byte[] pPacket = new byte[pack_size];
            int pi = 0;

            int len = 0;
            byte[] size_byte = new byte[4];

            // An overlong field aborts the whole pack instead of being truncated, and the confirm
            // request treats null as a failed start.
            if (p_reserve_ticket_id.Length > 20)
            {
                return null;
            }

            len = Math.Min(p_reserve_ticket_id.Length, 20);
            Array.Copy(p_reserve_ticket_id, 0, pPacket, pi, len);
            pi += 20;

            if (p_transactionId.Length > 16)
            {
                return null;
            }

            len = Math.Min(p_transactionId.Length, 16);
            Array.Copy(p_transactionId, 0, pPacket, pi, len);
            pi += 16;

            if (p_transactionDate.Length > 19)
            {
                return null;
            }

            len = Math.Min(p_transactionDate.Length, 19);
            Array.Copy(System.Text.Encoding.UTF8.GetBytes(p_transactionDate), 0, pPacket, pi, len);
            pi += 19;


	

            // HostToNetworkOrder followed by BitConverter.GetBytes yields big-endian bytes on any
            // host, so a 300-byte receipt is written as 00 00 01 2C.
            size_byte = BitConverter.GetBytes((uint)(System.Net.IPAddress.HostToNetworkOrder((int)p_receiptData_size)));
            pPacket[pi] = size_byte[0]; pPacket[pi + 1] = size_byte[1];
            pPacket[pi + 2] = size_byte[2]; pPacket[pi + 3] = size_byte[3];
            pi += 4;

            len = (int)p_receiptData_size;
            Array.Copy(p_receiptData, 0, pPacket, pi, len);
            
            pi += len;

           

            return pPacket;
        }
    }
}
