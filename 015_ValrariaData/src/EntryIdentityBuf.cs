/*
 * Packs the buffered ID/number pairs into one byte array of fixed 26-byte records in insertion
 * order, with entries added through either Add overload.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Data
{
    [Serializable]
    internal class EntryIdentityBuf
    {
        public List<EntryIdentity> Buffer;
        public EntryIdentityBuf()
        {
            this.Buffer = new List<EntryIdentity>();
        }

        public void Add(string ID, int Number)
        {
            this.Buffer.Add(new EntryIdentity(ID, Number));
        }
        public void Add(EntryIdentity id)
        {
            this.Buffer.Add(id);
        }
        public byte[] ToArray()
        {
            // Each record holds up to 24 ID bytes, then the number in bytes 24 and 25; unused ID
            // bytes stay zero.
            byte[] arrb = new byte[this.Buffer.Count * 26];
            // recordEnd always points at the last byte of the current 26-byte record.
            int recordEnd = 25;
            foreach (EntryIdentity @entryIdentity in this.Buffer)
            {
                for (int i = 0; i < @entryIdentity.ID.Length; i++)
                {
                    byte b = (byte)@entryIdentity.ID[i];
                    arrb[i + recordEnd - 25] = b;
                    // Stops after index 23, so longer IDs are cut to 24 bytes.
                    if (i >= 23)
                    {
                        break;
                    }
                }
                int number = @entryIdentity.Number;
                // The number is stored low byte first, so 300 becomes 44 then 1; Convert.ToByte
                // throws for values outside 0 to 65535.
                byte highByte = Convert.ToByte(number / 256);
                byte lowByte = Convert.ToByte(number % 256);
                arrb[recordEnd - 1] = lowByte;
                arrb[recordEnd] = highByte;
                recordEnd += 26;
            }
            return arrb;
        }
    }
}
