/*
 * Holds a favorite list key as an integer Id plus a Revision, and stores Value as URL-safe base64
 * of "FavoriteList|id" or "FavoriteList|id|revision". Assign builds that string, and TryParse
 * reads it back. CopyTo passes a key on by parsing its Value again.
 */
using System;

namespace Valraria.Model
{
    /// <summary>
    /// Class that contains the key of a favorite list entity.
    /// </summary>
    public class FavoriteListKey : MxInt32KeyBase
    {
        /// <summary>
        /// <see cref="MxKey"/>
        /// </summary>
        public FavoriteListKey() : base(EntityType.FavoriteList) { }
        /// <summary>
        /// <see cref="MxKey"/>
        /// </summary>
        public FavoriteListKey(KeySchema schema) : base(schema, EntityType.FavoriteList) { }
        
        /// <summary>
        /// <see cref="MxInt32KeyBase.Assign(int)"/>
        /// </summary>
        /// <param name="id"></param>
        public override void Assign(int id)
        {
            // A Revision of 1 or lower leaves out the third token; e.g. id 7 with Revision 2
            // encodes "FavoriteList|7|2", and with Revision 1 it encodes "FavoriteList|7".
            if (Revision > 1) { Value = MxKey.EncodeUrlSafeBase64("FavoriteList|" + Convert.ToString(id) + "|" + Convert.ToString(Revision)); }
            else { Value = MxKey.EncodeUrlSafeBase64("FavoriteList|" + Convert.ToString(id)); }
            Id = id;
        }
        /// <summary>
        /// <see cref="MxInt32KeyBase.TryParse(string)"/>
        /// </summary>
        /// <param name="skey"></param>
        /// <returns></returns>
        public override bool TryParse(string skey)
        {
            // Convert.ToInt32 throws on a non-numeric or out-of-range token, and the catch turns
            // that into false.
            try
            {
                if (MxKey.TryDecodeTokens(out string[] parts, skey) == false) { return false; }
                // Two tokens means the revision is missing; this is read as revision 1 below.
                if (parts.Length < 2 || parts.Length > 3) { return false; }
                if (MxKey.FirstKeyEquals(parts, "FavoriteList") == false) { return false; }
                var id = Convert.ToInt32(parts[1]);
                var r = 0;
                if (parts.Length == 3) { r = Convert.ToInt32(parts[2]); } else { r = 1; }
                // Id 0 and any revision other than 1 or 2 are rejected. Value, Id and Revision
                // change only after all checks pass, so a failed parse leaves the key as it was.
                if (id == 0) { return false; }
                // The string is stored as given, not re-encoded.
                switch (r) { case 1: case 2: Value = skey; break; default: return false; }
                Id = id;
                Revision = r;
                return true;
            }
            catch (Exception) { return false; }
        }
        /// <summary>
        /// <see cref="IValue.CopyTo(IValue)"/>
        /// </summary>
        /// <param name="o"></param>
        public override void CopyTo(IValue o)
        {
            var key = o as FavoriteListKey;
            if (key == null) { throw new MxInvalidCastException(o, "FavoriteList"); }
            // The target gets its Id and Revision from this Value, not from this key's fields.
            if (HasValue) { key.TryParse(Value); }
            else { key.Clear(); }
        }
    }
}
