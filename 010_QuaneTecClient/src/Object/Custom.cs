/*
 * Entry and key for independent custom-table records. The key packs "CustomIndependent", an id and
 * a number into one tab-separated value. Assign validates and packs, TryParse validates and
 * unpacks, and the entry prints its key for debugging.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class Custom : MxEntry<CustomSchema, CustomKey>
    {
        public Custom(CustomSchema sch) : base(sch)
        {
        }

        #region Debug support

        public override String ToString()
        {

            if (HasValue)
            {
                if (HasPropertyValue("key")) return "Key=" + Key.ToString();
            }
            return base.ToString();
        }

        #endregion
    }

    /// <summary>
    /// Uses the key type name "CustomIndependent" with EntityType CustomTable, which is reapplied
    /// on Clear.
    /// </summary>
    public class CustomKey : MxEntityKeyBase
    {
        #region Consructor / Cleaner

        public CustomKey() : base("CustomIndependent")
        {
            EntityType = MX.EntityType.CustomTable;
        }

        /// <summary>
        /// Throws InvalidProgramException when Assign rejects the id or the number.
        /// </summary>
        public CustomKey(String id, Int32 number) : base("CustomIndependent")
        {
            EntityType = MX.EntityType.CustomTable;
            if (!Assign(id, number))
                throw new System.InvalidProgramException();
            return;
        }

        public override void Clear()
        {
            base.Clear();
            EntityType = MX.EntityType.CustomTable;
        }

        #endregion

        #region Interface

        public override bool Assign(String id, Int32 number)
        {
            return Assign("CustomIndependent", id, number);
        }

        /// <summary>
        /// Number must lie in 0..59999. For example, ("CustomIndependent", "T1", 59999) packs
        /// "CustomIndependent\tT1\t59999", while 60000 or -1 returns false with nothing stored.
        /// </summary>
        public bool Assign(String keyType, String id, Int32 no)
        {
            // Arguments
            if (MX.CaselessSysCompare(keyType, "CustomIndependent") != 0) return false;
            if (string.IsNullOrEmpty(id)) return false;
            if (no < 0 || no >= 60000) return false;

            // Store
            Id = id;
            Number = no;
            Value = MxKey.Pack(keyType + '\t' + id + '\t' + Convert.ToString(no));
            return true;
        }

        /// <summary>
        /// Needs exactly three tokens; a failed Convert.ToInt32 on the number token is caught as
        /// false. The 0..59999 range that Assign applies is not checked here.
        /// </summary>
        public override bool TryParse(String value)
        {
            Boolean re = true;
            try
            {
                // Try parse
                String[] tokens;
                if (!MxKey.Unpack(out tokens, value)) return false;
                if (tokens.Length != 3) return false;

                // Verify it's CustomIndependent key
                if (!MxKey.IsForObject(tokens, "CustomIndependent")) return false;

                // Store
                Value = value; Id = tokens[1]; Number = Convert.ToInt32(tokens[2]);

            }
            catch { re = false; }
            return re;
        }

        #endregion

    }
}
