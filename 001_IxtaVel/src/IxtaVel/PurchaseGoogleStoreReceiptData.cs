/*
 * Packs a Google store receipt and its signature into one byte array for the Google confirm
 * request, which sends it with getPackSize as its length. The layout is a 20-byte ticket field,
 * then the signature length and the receipt length as big-endian 4-byte values at offsets 20 and
 * 24, then the signature from offset 28 and the receipt directly after it. An overlong ticket
 * makes getPackData return null.
 */
using System;
using UnityEngine;


namespace IxtaVel
{
    public class PurchaseGoogleStoreReceiptData
    {
        private byte[] p_reserve_ticket_id;
        private byte[] p_signature;
        private byte[] p_receiptData;
        private uint p_signature_size;
        private uint p_receiptData_size;


        public PurchaseGoogleStoreReceiptData(byte[] _reserve_ticket_id, byte[] _signature, byte[] _receiptData)
        {
            p_reserve_ticket_id = _reserve_ticket_id;
            p_signature_size = (uint)( _signature.Length );
            p_signature = _signature;
            p_receiptData_size = (uint)(_receiptData.Length);
            p_receiptData = _receiptData;
        }

        public uint getPackSize()
        {
            // A 344-byte signature and a 600-byte receipt give 20+4+4+344+600 = 972 bytes, with
            // the receipt starting at 28+344 = 372.
            return 20 + 4 + 4 + p_signature_size + p_receiptData_size;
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


            size_byte = BitConverter.GetBytes((uint)(System.Net.IPAddress.HostToNetworkOrder((int)p_signature_size)));
            pPacket[pi] = size_byte[0]; pPacket[pi + 1] = size_byte[1];
            pPacket[pi + 2] = size_byte[2]; pPacket[pi + 3] = size_byte[3];
            pi += 4;

	
            // Both lengths are written before either payload, so the two variable-length blocks
            // can be split apart by reading the header alone.
            size_byte = BitConverter.GetBytes((uint)(System.Net.IPAddress.HostToNetworkOrder((int)p_receiptData_size)));
            pPacket[pi] = size_byte[0]; pPacket[pi + 1] = size_byte[1];
            pPacket[pi + 2] = size_byte[2]; pPacket[pi + 3] = size_byte[3];
            pi += 4;



            len = (int)p_signature_size;
            Array.Copy(p_signature, 0, pPacket, pi, len);
            pi += len;
            
            len = (int)p_receiptData_size;
            Array.Copy(p_receiptData, 0, pPacket, pi, len);
           
            pi += len;

            return pPacket;
        }
    }
}
