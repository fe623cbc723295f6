/*
 * Key for an appointment location, packed as the two tokens "Location" and a uid, with Number
 * fixed at 0. Assign packs and TryParse unpacks, and both return false on bad input.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class ApptLocationKey : MxEntityKeyBase
    {
        #region Properties

        public String Uid { get; protected set; }

        #endregion

        #region Constructor / Cleaner

        public ApptLocationKey() : base("Location")
        {
            EntityType = MX.EntityType.Location;
            Uid = null;
        }

        /// <summary>
        /// Throws InvalidProgramException for a null or empty uid.
        /// </summary>
        public ApptLocationKey(String uid) : base("Location")
        {
            EntityType = MX.EntityType.Location;
            if (!Assign(uid))
                throw new System.InvalidProgramException();
            return;
        }

        /// <summary>
        /// Restores EntityType after the base clear, so the key remains a location key.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            EntityType = MX.EntityType.Location;
        }

        #endregion

        #region Interface

        public override bool Assign(String uid)
        {
            return Assign("Location", uid);
        }

        /// <summary>
        /// For example, Assign("Location", "u1") packs "Location\tu1". Any other entity name
        /// returns false, as does an empty uid.
        /// </summary>
        protected bool Assign(String ent, String uid)
        {
            if (MX.CaselessSysCompare(ent, "Location") != 0) return false;
            if (string.IsNullOrEmpty(uid)) return false;

            Value = MxKey.Pack(ent + "\t" + uid);
            Uid = uid;
            Number = 0;
            return true;
        }

        /// <summary>
        /// Exactly two tokens are required. An unpack failure, a wrong count or tokens not for
        /// Location return false before anything is stored.
        /// </summary>
        public override bool TryParse(String value)
        {
            Boolean re = true;
            try
            {
                // Try parse
                String[] tokens;
                if (!MxKey.Unpack(out tokens, value)) return false;
                if (tokens.Length != 2) return false;

                // Verify it's Location key
                if (!MxKey.IsForObject(tokens, "Location")) return false;

                // Store
                Value = value; Uid = tokens[1]; Number = 0;

            }
            catch { re = false; }
            return re;
        }

        #endregion
    }
}
