using BridaTix;
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

namespace Valraria.Data
{
    [Serializable]
    public class Right : MxAbObject
    {
        /// <summary>
        /// Reset puts -1 here, so -1 means no right code has been set.
        /// </summary>
        internal int m_RightCode;  // Defined by the Enumeration Type BridaTix.MA_RIGHT
        internal int m_GrantCode;  // Defined by the Enumeration Type BridaTix.MA_RIGHTS_ENUM
        internal int m_DenyCode;   // Defined by the Enumeration Type BridaTix.MA_RIGHTS_ENUM

        internal enum Types
        {
            RT_USER = 0,
            RT_ROLE = 1,
            RT_PERMISSION = 2,
            RT_PRIVILEGE = 3,
            RT_PRINTING = 4,
        };

        /// <summary>
        /// Resets the right
        /// </summary>
        public virtual void Reset()
        {
            this.m_RightCode = -1;
            this.m_GrantCode = 0;
            this.m_DenyCode = 0;
        }

        internal virtual bool WriteToMaTbl(BridaTix.IRightsTbl RightTbl)
        {
            return false;
        }

        internal virtual bool ReadFromMaTbl(BridaTix.IRightsTbl RightTbl, string User, [MarshalAs(UnmanagedType.U1)] bool Grant, ref bool Granted)
        {
            return false;
        }

        internal virtual void Validate()
        {
        }

        internal virtual String GetMaName(int SName)
        {
            return getObjectName(SName);
        }

        // The right kinds (MaOLESecurity.cs, SecurityPermissions.cs) override these: read the
        // row's grant and deny codes, write them back, build the key from m_RightCode, and name
        // the right of a code.
        internal virtual bool Reset(BridaTix.IRightsTbl right)
        {
            m_GrantCode = right.Access_Rights;
            m_DenyCode = right.Deny_Rights;
            updateKeyFromRight();
            return true;
        }

        internal virtual bool UpdateSecurity(BridaTix.IRightsTbl right, string objectName, [MarshalAs(UnmanagedType.U1)] bool teardown, ref bool changed)
        {
            return WriteToMaTbl(right);
        }

        internal virtual void updateKeyFromRight()
        {
        }

        internal virtual string getObjectName(int rightCode)
        {
            return "";
        }

        /// <summary>
        /// Builds the header from this right's own key; see the static overload for the accepted
        /// key types.
        /// </summary>
        internal void WriteMaHeader(ref BridaTix.IRightsTbl RightsTbl, string User)
        {
            WriteMaHeader(ref RightsTbl, User, m_key.ToString());
        }

        internal static void WriteMaHeader(ref BridaTix.IRightsTbl RightsTbl, string sUser, string sKey)
        {
            Right RightObj;
            MxKey Key = new MxKey(sKey);

            // The object type prefix of the key selects which right subclass supplies the right
            // name; any other prefix is rejected.
            if (Key.IsForObject("Secu"))
            {
                RightObj = new SecurityPermissions();
            }
            else if (Key.IsForObject("SecR"))
            {
                RightObj = new SecurityRole();
            }
            else if (Key.IsForObject("SecP"))
            {
                RightObj = new SecurityPrinting();
            }
            else if (Key.IsForObject("SecV"))
            {
                RightObj = new SecurityPrivilege();
            }
            else
                // Unknown key type
                throw new MxKeyTypeException(sKey);

            // The key value must parse as a 16-bit integer, otherwise Convert throws a format or
            // overflow exception before the header is written.
            String Right_Name = RightObj.GetMaName(Convert.ToInt16(Key.Value));
            // An empty name means the subclass does not know the code, which is treated as an
            // invalid key.
            if (String.Compare(Right_Name, "") == 0)
                throw new MxKeyTypeException(sKey);

            // Both header fields are written only after the key has been validated, so a rejected
            // key leaves the table unchanged.
            RightsTbl.Right_Code = Right_Name;
            RightsTbl.Owner_Id = User.GetUserIdFromKey(sUser);
        }

        /// <summary>
        /// Resets the key for the object
        /// </summary>
        /// <remarks>
        /// This function should never be called. It is required to satisfy the abstract base-class
        /// </remarks>
        /// <param name="sKey"></param>
        public override void ResetKey(string sKey)
        {
        }

        public virtual String GetDisplayName()
        {
            return "";
        }
    }
}
