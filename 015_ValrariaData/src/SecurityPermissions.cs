using System;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for SecurityPermissions.
	/// </summary>
	[Serializable]
	public class SecurityPermissions : Right
	{
		#region Valraria Fields
		// rightrights.right_rights right ints for comparison
		private int m_ReadMask;
		/// <summary>
		/// Masks are single bits: Read 1, Insert 2, Modify 4, Delete 8. Both grant and deny codes
		/// use them.
		/// </summary>
		private int m_InsertMask;
		private int m_ModifyMask;
		private int m_DeleteMask;
		#endregion

		#region Constructors/Destructors
		/// <summary>
		/// Constructor
		/// </summary>
		public SecurityPermissions () : base()
		{
			// Masks must be set before Reset, because Reset and the set methods depend on them.
			m_ReadMask   = 1;
			m_InsertMask = 2;
			m_ModifyMask = 4;
			m_DeleteMask = 8;
			// If Reset throws, the object is disposed before the exception leaves the constructor.
			bool _ = false;
			try
			{
				Reset();
				_ = true;
			}
			finally
			{
				if ( !_ )
					Dispose( true );
			}
		}
		#endregion

		#region Disposing functions
		/// <summary>
		/// Virtual dispose function used to destroy the current COM
		/// object and all told interfaces.  Derived classes instead
		/// overload their own equivalent dispose function and then
		/// call this one here manually since we are calling this
		/// function from the base class
		/// </summary>
		/// <param name="disposing">
		/// Boolean flag set to "true" to manually destroy interfaces, "false"
		/// when the garbage collector is destroying the interfaces
		/// </param>
		[HandleProcessCorruptedStateExceptions]
        override protected void Dispose( bool disposing )
		{
			if ( disposing )
			{
				try
				{
					// Manually destroy all interfaces here

				}
				finally
				{
					// Call the base class Dispose to free the COM object
					base.Dispose(true);
				}
			}
			else
			{
				// Call the base class Dispose to free the COM object
				base.Dispose(false);
			}
		}
		#endregion

		#region Wrapper Functions
		/// <summary>
		/// Read() function
		/// </summary>
		/// <param name="iRightsTbl">RightsTbl object to transfer from</param>
		/// <returns>True if successful, false if invalid object</returns>
		internal override bool Reset(BridaTix.IRightsTbl iRightsTbl)
		{
            // Transfer data to object
            m_GrantCode = iRightsTbl.Access_Rights;
            // Grant and deny codes are copied unchanged; the key follows m_RightCode, not these
            // values.
            m_DenyCode = iRightsTbl.Deny_Rights;
            updateKeyFromRight();

            // Success
            return true;
        }

        /// <summary>
        /// Write() function
        /// </summary>
        /// <param name="iRightsTbl">RightsTbl object to transfer to</param>
        /// <param name="groupId">Group the rights belong to</param>
        /// <param name="bForceAdd">True to force add operation</param>
        /// <param name="sendNotification">Set to true when a value has changed, false otherwise</param>
        /// <returns>True if successful, false if invalid object</returns>
        internal override bool UpdateSecurity(BridaTix.IRightsTbl iRightsTbl, string groupId, bool bForceAdd, ref bool sendNotification)
		{
			// Transfer data to object
			if (iRightsTbl.Access_Rights != m_GrantCode || iRightsTbl.Deny_Rights != m_DenyCode)
			{
				// sendNotification is always overwritten here, unlike Group.Write, which only sets
				// it when a value changes.
				sendNotification = true;
				iRightsTbl.Access_Rights = m_GrantCode;
				iRightsTbl.Deny_Rights = m_DenyCode;
			}
			else
				sendNotification = false;

            // Success
            return true;
        }

        /// <summary>
        /// Update the key for the current object since this happens
        /// in a few places and we want to have consistency
        /// </summary>
        internal override void updateKeyFromRight()
		{
			// Update the key, convert to uppercase as keys will always be in uppercase
			m_key.ObjectName = GlobalDefines.sOBJTYPE_RIGHTSTBL;
			// Key value is the right code as a number, for example "7" for
			// GROUP_ACCESS_CATEGORIES.
			m_key.Value = Convert.ToString( m_RightCode );
		}
		#endregion

		/// <summary>
		/// Codes 0 to 19 map to method names that SetMethod accepts; any other code returns an
		/// empty string.
		/// </summary>
		internal override string getObjectName(int right)
		{
			switch (right)
			{
				case 0:
                    return "Group name";

                case 1:
                    return "Group security";

                case 2:
                    return "Group messages";

                case 3:
                    return "Group setup reports";

                case 4:
                    return "Group access addresses";

                case 5:
                    return "Group access attachments";

                case 6:
                    return "Group history items";

                case 7:
                    return "Group access categories";

                case 8:
                    return "Group closed opps";

                case 9:
                    return "Group documents";

                case 10:
                    return "Group copy documents";

                case 11:
                    return "Group files";

                case 12:
                    return "Group access broadcasts";

                case 13:
                    return "Group create broadcast";

                case 14:
                    return "Group create files";

				case 15:
                    return "Group key-value pairs template";

                case 16:
                    return "Group tasks";

                case 17:
                    return "Use group calendar";

                case 18:
                    return "Group send email";

                case 19:
                    return "Group attend mailings";
			}
			return "";
		}

		internal void SetMethod(string method)
		{
            // Exact, case-sensitive match; an unknown name throws and leaves the key unchanged.
            // Names must stay in step with getObjectName.
            if (method.CompareTo("Group name") == 0)
                m_RightCode = 0; else
            if (method.CompareTo("Group security") == 0)
                m_RightCode = 1; else
            if (method.CompareTo("Group messages") == 0)
                m_RightCode = 2; else 
            if (method.CompareTo("Group setup reports") == 0)
                m_RightCode = 3; else 
            if (method.CompareTo("Group access addresses") == 0)
                m_RightCode = 4; else 
            if (method.CompareTo("Group access attachments") == 0)
                m_RightCode = 5; else 
            if (method.CompareTo("Group history items") == 0)
                m_RightCode = 6; else 
            if (method.CompareTo("Group closed opps") == 0)
                m_RightCode = 8; else 
            if (method.CompareTo("Group access categories") == 0)
                m_RightCode = 7; else 
            if (method.CompareTo("Group documents") == 0)
                m_RightCode = 9; else 
            if (method.CompareTo("Group copy documents") == 0)
                m_RightCode = 10; else 
            if (method.CompareTo("Group files") == 0)
                m_RightCode = 11; else 
            if (method.CompareTo("Group access broadcasts") == 0)
                m_RightCode = 12; else 
            if (method.CompareTo("Group create broadcast") == 0)
                m_RightCode = 13; else 
            if (method.CompareTo("Group create files") == 0)
                m_RightCode = 14; else 
            if (method.CompareTo("Group key-value pairs template") == 0)
                m_RightCode = 15; else 
            if (method.CompareTo("Group tasks") == 0)
                m_RightCode = 16; else 
            if (method.CompareTo("Use group calendar") == 0)
                m_RightCode = 17; else 
            if (method.CompareTo("Group send email") == 0)
                m_RightCode = 18; else 
            if (method.CompareTo("Group attend mailings") == 0)
                m_RightCode = 19; else 
			throw new MxException("Group security method invalid");

            // The key is rebuilt from the new right code.
            updateKeyFromRight();
		}

		/// <summary>
		/// Right enum reference
		/// </summary>
		public RightCodePermissions RightCode
		{
			get 
			{
				// Cast without range check; codes outside the enum pass through.
				return (RightCodePermissions)m_RightCode;
			}
			set
			{
				m_RightCode = (int)value;
                updateKeyFromRight();
            }
		}

		/// <summary>
		/// Read Allow/Deny
		/// </summary>
		public RightValues Read
		{
			get { return GetReadValue(); }
			set { SetReadValue(value); }
		}

        /// <summary>
        /// Insert Allow/Deny
        /// </summary>
        public RightValues Insert
		{
			get { return GetInsertValue(); }
			set { SetInsertValue(value); }
		}

		/// <summary>
		/// Modify Allow/Deny
		/// </summary>
		public RightValues Modify
		{
			get { return GetModifyValue(); }
			set { SetModifyValue(value); }
		}

		/// <summary>
		/// Delete Allow/Deny
		/// </summary>
		public RightValues Delete
		{
			get { return GetDeleteValue(); }
			set { SetDeleteValue(value); }
		}

		/// <summary>
		/// Get the display name for this security permission
		/// </summary>
		/// <returns>Class name</returns>
		public override string GetDisplayName()
		{
			// Get the individual class name
			string sResourceName;
			// Resource names are not all derived from the method names (code 6 maps to
			// GROUP_ACCESS_CALLS); an unknown code gives an empty name.
			switch (m_RightCode)
			{
				case 0:
					sResourceName = "GROUP_NAME";
					break;
				case 1:
					sResourceName = "GROUP_SECURITY";
					break;
				case 2:
					sResourceName = "GROUP_SETUP_MESSAGES";
					break;
				case 3:
					sResourceName = "GROUP_SETUP_REPORTS";
					break;
				case 4:
					sResourceName = "GROUP_ACCESS_ADDRESSES";
					break;
				case 5:
					sResourceName = "GROUP_ACCESS_ATTACHMENTS";
					break;
				case 6:
					sResourceName = "GROUP_ACCESS_CALLS";
					break;
				case 7:
					sResourceName = "GROUP_ACCESS_CATEGORIES";
					break;
				case 8:
					sResourceName = "GROUP_ACCESS_CLOSED_OPPS";
					break;
				case 9:
					sResourceName = "GROUP_ACCESS_DOCUMENTS";
					break;
				case 10:
					sResourceName = "GROUP_COPY_DOCUMENTS";
					break;
				case 11:
					sResourceName = "GROUP_ACCESS_FILES";
					break;
				case 12:
					sResourceName = "GROUP_ACCESS_BROADCASTS";
					break;
				case 13:
					sResourceName = "GROUP_CREATE_BROADCASTS";
					break;
				case 14:
					sResourceName = "GROUP_CREATE_FILES";
					break;
				case 15:
					sResourceName = "GROUP_KVP_TEMPLATE";
					break;
				case 16:
					sResourceName = "GROUP_ACCESS_TASKS";
					break;
				case 17:
					sResourceName = "GROUP_ACCESS_CALENDAR";
					break;
				case 18:
					sResourceName = "GROUP_SEND_EMAIL";
					break;
				case 19:
					sResourceName = "GROUP_ATTEND_MAILINGS";
					break;
				// Didn't catch it
				default:
					sResourceName = "";
					break;
			}

			string sDisplayName;
            // A missing resource, where GetString returns null, fails on ToString and is caught,
            // so the result is an empty string and no exception is thrown.
            try
			{
				// Create our resource manager from CRM strings
				System.Resources.ResourceManager rm = new System.Resources.ResourceManager(GlobalDefines.ErrorResourceFile, GetType().Assembly);

				// Get the display name from the resource file
				sDisplayName = rm.GetString(sResourceName).ToString();
			}
			catch (System.Exception)
			{
				return "";
			}

			return sDisplayName;
		}

		/// <summary>
		/// Get the Read Allow/Deny privileges
		/// </summary>
		/// <returns>Allow/Deny</returns>
		private RightValues GetReadValue()
		{
			// Deny takes precedence: if a bit is set in both codes, the result is Deny.
			if ((m_DenyCode & m_ReadMask) != 0) return RightValues.Deny;
			// Unchanged means neither bit is set; for example, with grant 3 and deny 0, read is
			// Allow and modify is Unchanged.
			if ((m_GrantCode & m_ReadMask) == 0) return RightValues.Unchanged; else return RightValues.Allow;
		}

		/// <summary>
		/// Get the INSERT Allow/Deny privileges
		/// </summary>
		/// <returns>Allow/Deny</returns>
		private RightValues GetInsertValue()
		{
			if ((m_DenyCode & m_InsertMask) != 0) return RightValues.Deny;
			if ((m_GrantCode & m_InsertMask) == 0) return RightValues.Unchanged; else return RightValues.Allow;
		}

		/// <summary>
		/// Get the MODIFY Allow/Deny privileges
		/// </summary>
		/// <returns>Allow/Deny</returns>
		private RightValues GetModifyValue()
		{
			if ((m_DenyCode & m_ModifyMask) != 0) return RightValues.Deny;
			if ((m_GrantCode & m_ModifyMask) == 0) return RightValues.Unchanged; else return RightValues.Allow;
		}

		/// <summary>
		/// Get the DELETE privileges
		/// </summary>
		/// <returns>Allow/Deny</returns>
		private RightValues GetDeleteValue()
		{
			if ((m_DenyCode & m_DeleteMask) != 0) return RightValues.Deny;
			if ((m_GrantCode & m_DeleteMask) == 0) return RightValues.Unchanged; else return RightValues.Allow;
		}

		/// <summary>
		/// Set the READ Allow/Deny privileges
		/// </summary>
		/// <param name="enReadValues"> Read privileges</param>
		private void SetReadValue(RightValues enReadValues)
		{
			switch (enReadValues)
			{
				case RightValues.Allow:
				{
					// Clears only the read deny bit; the other rights keep their state.
					m_DenyCode = ~m_ReadMask & m_DenyCode;
					m_GrantCode = m_GrantCode | m_ReadMask;
				}
				break;

				case RightValues.Deny:
				{
					// Denying read denies all four rights and clears every grant; for example,
					// grant 6 becomes grant 0 and deny 15.
					m_DenyCode = m_DeleteMask | m_ModifyMask | m_InsertMask | m_ReadMask;
					// If Group is denied, everything is denied, therefore
					// no other rights are granted.
					m_GrantCode = 0;
				}
				break;

				case RightValues.Unchanged:
				{
					// No rights are associated to a group
					m_DenyCode = 0;
					// Unlike the other setters, read Unchanged clears every grant and deny bit,
					// not only the read bit.
					m_GrantCode = 0;
				}
				break;			}
		}

		/// <summary>
		/// Set the INSERT Allow/Deny privileges
		/// </summary>
		/// <param name="enInsertValues">Insert privileges</param>
		private void SetInsertValue(RightValues enInsertValues)
		{
			switch(enInsertValues)
			{
				case RightValues.Allow:
				{
					// Allow clears this right's deny bit and sets its grant bit, so the two codes
					// never both hold it.
					m_DenyCode = ~m_InsertMask & m_DenyCode;
					m_GrantCode = m_GrantCode | m_InsertMask;
				}
				break;

				case RightValues.Deny:
				{
					// Deny sets this bit and removes the matching grant; other rights are
					// untouched.
					m_DenyCode = m_InsertMask | m_DenyCode;
					// If Insert is denied, it will revoke privilege.
					m_GrantCode = ~m_InsertMask & m_GrantCode;
				}
				break;

				case RightValues.Unchanged:
				{
					// No rights are associated to a group
					m_DenyCode = ~m_InsertMask & m_DenyCode;
					// Unchanged clears only the insert bit in both codes.
					m_GrantCode = ~m_InsertMask & m_GrantCode;
				}
				break;			}
		}

		/// <summary>
		/// Set the MODIFY Allow/Deny privileges
		/// </summary>
		/// <param name="enModifyValues">Modify privileges</param>
		private void SetModifyValue(RightValues enModifyValues)
		{
			switch (enModifyValues)
			{
				case RightValues.Allow:
				{
					// Same pattern as insert, applied to the modify bit (4).
					m_DenyCode = ~m_ModifyMask & m_DenyCode;
					m_GrantCode = m_GrantCode | m_ModifyMask;
				}
				break;

				case RightValues.Deny:
				{
					m_DenyCode = m_ModifyMask | m_DenyCode;
					// If modify right is denied, it will override access right.
					m_GrantCode = ~m_ModifyMask & m_GrantCode;
				}
				break;

				case RightValues.Unchanged:
				{
					// No rights are associated to a group
					m_DenyCode = ~m_ModifyMask & m_DenyCode;
					m_GrantCode = ~m_ModifyMask & m_GrantCode;
				}
				break;			}
		}

		/// <summary>
		/// Set the DELETE Allow/Deny privileges
		/// </summary>
		/// <param name="enDeleteValues">Delete privileges</param>
		private void SetDeleteValue(RightValues enDeleteValues)
		{
			switch (enDeleteValues)
			{
				case RightValues.Allow:
				{
					// Same pattern as insert, applied to the delete bit (8).
					m_DenyCode = ~m_DeleteMask & m_DenyCode;
					m_GrantCode = m_GrantCode | m_DeleteMask;
				}
				break;

				case RightValues.Deny:
				{
					m_DenyCode = m_DeleteMask | m_DenyCode;
					// If Delete is denied, it will override access right.
					m_GrantCode = ~m_DeleteMask & m_GrantCode;
				}
				break;

				case RightValues.Unchanged:
				{
					// No rights are associated to a group
					m_DenyCode = ~m_DeleteMask & m_DenyCode;
					m_GrantCode = ~m_DeleteMask & m_GrantCode;
				}
				break;			}
		}
	}
}
