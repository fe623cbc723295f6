/*
 * Key for appointments, stored as one packed tab-separated value: "Appointment", an id, a number
 * and optionally a uid. Assign builds the packed Value from its parts, and TryParse rebuilds the
 * parts from a packed Value. Both return false on bad input.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class AppointmentKey : MxEntityKeyBase
    {
        #region Properties

        /// <summary>
        /// Set only by the four-argument Assign or by TryParse on a four-token value; null
        /// otherwise.
        /// </summary>
        public String Uid { get; protected set; }

        #endregion

        #region Constructor / Cleaner

        public AppointmentKey() : base("Appointment")
        {
            EntityType = MX.EntityType.Appointment;
            Uid = null;
        }

        /// <summary>
        /// Throws InvalidProgramException when id is null or empty, because Assign then returns
        /// false.
        /// </summary>
        public AppointmentKey(String id, Int32 number) : base("Appointment")
        {
            EntityType = MX.EntityType.Appointment;
            if (!Assign(id, number))
                throw new System.InvalidProgramException();
            return;
        }

        /// <summary>
        /// EntityType is set again after base.Clear, so a cleared key is still an appointment key.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            EntityType = MX.EntityType.Appointment;
        }

        #endregion

        #region Interface

        public override bool Assign(String id, Int32 number)
        {
            return Assign("Appointment", id, number);
        }

        /// <summary>
        /// keyType must equal "Appointment" ignoring case and is packed as given. For example,
        /// ("appointment", "A7", 3) packs "appointment\tA7\t3" and clears any earlier Uid.
        /// </summary>
        public bool Assign(String keyType, String id, Int32 no)
        {
            // Arguments
            if (MX.CaselessSysCompare(keyType, "Appointment") != 0) return false;
            if (string.IsNullOrEmpty(id)) return false;

            // Store
            Id = id; Number = no; Uid = null;
            Value = MxKey.Pack(keyType + '\t' + id + '\t' + Convert.ToString(no));
            return true;
        }

        public bool Assign(String keyType, String id, Int32 no, String uid)
        {
            // Arguments
            if (MX.CaselessSysCompare(keyType, "Appointment") != 0) return false;
            if (string.IsNullOrEmpty(id)) return false;
            if (string.IsNullOrEmpty(uid)) return false;

            // Store
            Id = id; Number = no; Uid = uid;
            Value = MxKey.Pack(keyType + '\t' + id + '\t' + Convert.ToString(no) + '\t' + uid);
            return true;
        }

        /// <summary>
        /// Accepts three tokens (no uid) or four (with uid). A non-numeric number token makes
        /// Convert.ToInt32 throw, and the catch turns that into false.
        /// </summary>
        public override bool TryParse(String value)
        {
            Boolean re = true;
            try
            {
                // Try parse
                String[] tokens;
                if (!MxKey.Unpack(out tokens, value)) return false;
                if (tokens.Length != 4 && tokens.Length != 3) return false;

                // Verify it's Appointment key
                if (!MxKey.IsForObject(tokens, "Appointment")) return false;

                // Store, with the uid when present
                if (tokens.Length == 4)
                {
                    Value = value; Id = tokens[1]; Number = Convert.ToInt32(tokens[2]); Uid = tokens[3];
                }
                else if (tokens.Length == 3)
                {
                    Value = value; Id = tokens[1]; Number = Convert.ToInt32(tokens[2]); Uid = null;
                }
            }
            catch { re = false; }
            return re;
        }

        #endregion

    }
}
