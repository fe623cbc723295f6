/*
 * Describes a field by its table type, identifiers, return type and access setting, builds string
 * keys from those identifiers, and decides whether a user may fully access the field.
 * HasFullAccess grants access to everyone when the setting is blank or "public". Otherwise it
 * grants access when the setting names the user or a group the user belongs to, and administrators
 * are always granted access.
 */
using System;
using BridaTix;

namespace Valraria.SharedUtilities.Calculation
{
    class Field
    {
        public TableID fieldClientType;
        public int client_type;
        public string fieldDesc;
        public TokenType fieldReturnType;
        public uint dataMachineID;	// field is either in a data machine file
        public uint sequenceNumber;	//   or in a MMF
        public ushort typeID;
        public uint styleID;
        public uint fieldID;
        public uint fieldCustomizationID;
        public string fullAccess;
        // copy constructor
        public Field(Field a)
        {
            this.fieldClientType = a.fieldClientType;
            this.client_type = a.client_type;
            this.fieldDesc = a.fieldDesc;
            this.fieldReturnType = a.fieldReturnType;
            this.dataMachineID = a.dataMachineID;
            this.sequenceNumber = a.sequenceNumber;
            this.typeID = a.typeID;
            this.styleID = a.styleID;
            this.fieldID = a.fieldID;
            this.fieldCustomizationID = a.fieldCustomizationID;
            this.fullAccess = a.fullAccess;
        }
        /// <summary>
        /// Return type starts as FIELD_UNKNOWN and every identifier as zero, and the empty
        /// fullAccess makes HasFullAccess grant access to everyone.
        /// </summary>
        public Field(TableID type, string desc)
        {
            this.fieldClientType = type;
            this.client_type = 0;
            this.fieldDesc = desc;
            this.fieldReturnType = TokenType.FIELD_UNKNOWN;
            this.dataMachineID = 0;
            this.sequenceNumber = 0;
            this.typeID = 0;
            this.styleID = 0;
            this.fieldID = 0;
            this.fieldCustomizationID = 0;
            this.fullAccess = "";
        }
        public Field(TableID type, uint id, string desc, TokenType returnType, uint customizationID)
        {
            this.fieldClientType = type;
            this.client_type = 0;
            this.fieldID = id;
            this.fieldDesc = desc;
            this.fieldReturnType = returnType;
            this.fieldCustomizationID = customizationID;
            // With sequenceNumber also zero, numericKey produces the "B" form built from the table
            // type and fieldID.
            this.dataMachineID = 0;	// not a DM or MMF-based FIELD
            this.sequenceNumber = 0;
            this.typeID = 0;
            this.styleID = 0;
            this.fullAccess = "";
        }
        /// <summary>
        /// Either identifier being nonzero selects the second form: table type 3 with fieldID 42
        /// gives "B 3 42", while dataMachineID 5 with sequenceNumber 0 gives "5 0".
        /// </summary>
        public string numericKey()
        {
            string s = "";
            if ((this.dataMachineID == 0) && (this.sequenceNumber == 0))
            {	// non-data machine, non-MMF field
                s = "B " + ((int)(this.fieldClientType)).ToString() + " " + this.fieldID.ToString();
            }
            else
            {
                s = this.dataMachineID.ToString() + " " + this.sequenceNumber.ToString();
            }
            return s;
        }

        public string typeIDKey()
        {
            // A typeID of 7 gives "T 7".
            return "T " + this.typeID.ToString();
        }

        /// <summary>
        /// Checks run from cheapest to costliest, and the first match returns true. sUserId is
        /// compared case-insensitively and must be non-null once the blank or public check fails.
        /// </summary>
        public bool HasFullAccess(string loginString, BridaTix.MaHost MaHost, string sUserId)
        {
            if (this.fullAccess.Length == 0 || this.fullAccess.ToLowerInvariant().Equals("public"))
            {	// blank, PUBLIC 
                return true;
            }
            if (this.fullAccess.ToUpperInvariant().Equals(sUserId.ToUpperInvariant()))
            {	// user specified
                return true;
            }
            // fullAccess is known to be non-empty here, so reading index 0 cannot go out of range.
            if (this.fullAccess[(0)] == '.')
            {	// group specified
                GroupMembers members = (GroupMembers)MaHost.CreateObject("GroupMembers", loginString);
                members.Clear();
                members.Group_Id = this.fullAccess;
                members.User_Id = sUserId;
                // A true result from Select(1) means a membership row exists for this user in the
                // named group, and EndSelect runs on both paths.
                if (members.Select(1))
                {
                    members.EndSelect();
                    return true;
                }
                members.EndSelect();
            }
            // check if user is the data administrator
            Users user = (Users)MaHost.CreateObject("Users", loginString);
            user.Clear();
            user.User_Id = sUserId;
            if (user.Select(1))
            {		// found user
                int flag = 0x200;	// data administrator flag
                // Only that one bit is tested: Rights_Client 0x201 gives 0x201 & 0x200 = 0x200, so
                // access is granted.
                if ((user.Rights_Client & flag) == flag)
                {
                    user.EndSelect();
                    return true;
                }
            }
            // EndSelect also runs when Select found no user.
            user.EndSelect();
            return false;
        }
    }
}
