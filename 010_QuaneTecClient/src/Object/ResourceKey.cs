/*
 * Key for a resource, packed as "Resource" and a uid, with Number always 0. Assign packs and
 * TryParse unpacks, and both return false on bad input.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class ResourceKey : MxEntityKeyBase
    {
        #region Properties

        public String Uid { get; protected set; }

        #endregion

        #region Constructor / Cleaner

        public ResourceKey() : base("Resource")
        {
            EntityType = MX.EntityType.Resource;
            Uid = null;
        }

        /// <summary>
        /// Throws InvalidProgramException for a null or empty uid.
        /// </summary>
        public ResourceKey(String uid) : base("Resource")
        {
            EntityType = MX.EntityType.Resource;
            if (!Assign(uid))
                throw new System.InvalidProgramException();
            return;
        }

        /// <summary>
        /// EntityType is set back to Resource after the base clear.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            EntityType = MX.EntityType.Resource;
        }

        #endregion

        #region Interface

        public override bool Assign(String uid)
        {
            return Assign("Resource", uid);
        }

        /// <summary>
        /// The name is matched without case but packed as given, so Assign("resource", "r9") packs
        /// "resource\tr9". An empty uid returns false.
        /// </summary>
        protected bool Assign(String ent, String uid)
        {
            if (MX.CaselessSysCompare(ent, "Resource") != 0) return false;
            if (string.IsNullOrEmpty(uid)) return false;

            Value = MxKey.Pack(ent + "\t" + uid);
            Uid = uid;
            Number = 0;
            return true;
        }

        /// <summary>
        /// Needs exactly two tokens for Resource; any exception while unpacking is caught and
        /// reported as false.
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

                // Verify it's Resource key
                if (!MxKey.IsForObject(tokens, "Resource")) return false;

                // Store
                Value = value; Uid = tokens[1]; Number = 0;

            }
            catch { re = false; }
            return re;
        }

        #endregion
    }
}
