/*
 * Packs a Kiwi store purchase into a fixed 91-byte array for the Kiwi confirm request. getPackData
 * writes the 20-byte ticket, the 32-byte payment id, the 4-byte app id, the 16-byte uid and the
 * 19-byte ordered time, in that order. No field has a variable length. Shorter values are
 * zero-padded, and any value longer than its slot makes getPackData return null.
 */
using System;
using UnityEngine;



namespace IxtaVel
{
    public class PurchaseKiwiStoreReceiptData
    {
        private byte[] p_reserve_ticket_id;
        private byte[] p_paymentId;
		private uint   p_kiwi_appId;
		private byte[] p_kiwi_uid;
        private string p_orderedTime;
        

        public PurchaseKiwiStoreReceiptData(byte[] _reserve_ticket_id, byte[] _paymentId,
											uint _kiwi_appId, byte[] _kiwi_uid, string _orderedTime)
        {
            p_reserve_ticket_id = _reserve_ticket_id;
            p_paymentId = _paymentId;
			p_kiwi_appId = _kiwi_appId;
			p_kiwi_uid = _kiwi_uid;
            p_orderedTime = _orderedTime;
        }

        public uint getPackSize()
        {
            // 20+32+4+16+19 = 91, which puts the fields at offsets 0, 20, 52, 56 and 72.
            return 20 + 32 + 4 + 16 + 19;
        }

        public byte[] getPackData()
        {
            uint pack_size = getPackSize();
        	byte[] pPacket = new byte[pack_size];
            int pi = 0;

            int len = 0;
            byte[] size_byte = new byte[4];
			
	
            if (p_reserve_ticket_id.Length > 20)
            {
                return null;
            }

            len = Math.Min(p_reserve_ticket_id.Length, 20);
            Array.Copy(p_reserve_ticket_id, 0, pPacket, pi, len);
            pi += 20;

			
            if (p_paymentId.Length > 32)
            {
                return null;
            }

            len = Math.Min(p_paymentId.Length, 32);
            Array.Copy(p_paymentId, 0, pPacket, pi, len);
            pi += 32;
				
			// The app id is a plain value, not a length, but it is written in the same big-endian
			// way: 1 becomes 00 00 00 01.
			size_byte = BitConverter.GetBytes((uint)(System.Net.IPAddress.HostToNetworkOrder((int)p_kiwi_appId)));
            pPacket[pi] = size_byte[0]; pPacket[pi + 1] = size_byte[1];
            pPacket[pi + 2] = size_byte[2]; pPacket[pi + 3] = size_byte[3];
            pi += 4;

            if (p_kiwi_uid.Length > 16)
            {
                return null;
            }

            len = Math.Min(p_kiwi_uid.Length, 16);
            Array.Copy(p_kiwi_uid, 0, pPacket, pi, len);
            pi += 16;

            // This check counts the string's characters, and the copy below takes that many bytes
            // of its UTF-8 encoding into the 19-byte slot.
            if (p_orderedTime.Length > 19)
            {
                return null;
            }

            len = Math.Min(p_orderedTime.Length, 19);
            Array.Copy(System.Text.Encoding.UTF8.GetBytes(p_orderedTime), 0, pPacket, pi, len);
            pi += 19;

           

            return pPacket;
        }
    }
}
