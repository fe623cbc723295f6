/*
 * Three Right subclasses cover printing outputs, user roles and entry privileges, and each keeps
 * two bit fields read from a rights table row: m_GrantCode holds granted bits and m_DenyCode holds
 * denied bits. The current right code picks a bit mask through getRightMask, and the Access
 * property reads or rewrites only the bits under that mask, with a set deny bit taking precedence
 * over a grant bit. Reset(IRightsTbl) loads both fields from a row, and UpdateSecurity later
 * writes the current right's Access back into the row's Access_Rights and Deny_Rights.
 * updateKeyFromRight keeps m_key in step with the right code, and GetDisplayName turns the code
 * into a localized label from the MainRes resources.
 */
using System;
using BridaTix;

namespace Valraria.Data
{
#region AGSecurityRight
    /// <summary>
    /// Printing rights: each right code maps to one of seven single-bit masks from 1 to 64, and the
    /// key object name is always MAX_PRINT.
    /// </summary>
    [Serializable]
    public class SecurityPrinting : Right
    {
        /// <summary>
        /// One mask per printing right; each is a distinct power of two, so a single grant field
        /// and a single deny field can carry all seven rights side by side.
        /// </summary>
        private int m_PrinterMask;
        private int m_FileRtfMask;
        private int m_EmailMask;
        private int m_HtmlMask;
        private int m_PreviewMask;
        private int m_CSReportMask;
        private int m_FilePdfMask;

        public SecurityPrinting()
        {
        	// These values decide which bit of a stored Access_Rights or Deny_Rights a right uses,
        	// so changing one makes existing rows read differently; they are assigned before the
        	// base Reset() runs.
        	m_PrinterMask = 1;
        	m_FileRtfMask = 2;
        	m_EmailMask = 4;
        	m_HtmlMask = 8;
        	m_PreviewMask = 16;
        	m_CSReportMask = 32;
        	m_FilePdfMask = 64;
            Reset();
        }

        private void releaseResources()
        {
        }

        /// <summary>
        /// Replaces both in-memory fields with the row's values, so every right code of this class
        /// reads its Access from this one row; the key is then refreshed from the current
        /// m_RightCode. Always returns true.
        /// </summary>
        internal override bool Reset(IRightsTbl right)
        {
        	m_GrantCode = right.Access_Rights;
        	m_DenyCode = right.Deny_Rights;
        	updateKeyFromRight();
        	return true;
        }

        /// <summary>
        /// If the row already equals both in-memory fields, rs is set false and the row is left as
        /// it is. Otherwise rs is true and only the bits under the current right's mask are
        /// rewritten, to the state Access reads from the in-memory fields; bits belonging to other
        /// right codes keep their row values. Returns true on every path.
        /// </summary>
        internal override bool UpdateSecurity(IRightsTbl right, string ObjectName, bool Teardown, ref bool rs)
        {
            if (right.Access_Rights == m_GrantCode && right.Deny_Rights == m_DenyCode)
            {
            	rs = false;
            }
            else
            {
                rs = true;
                int mask = getRightMask(m_RightCode);
                // Example with mask 4: Deny turns a row of Access_Rights 5 and Deny_Rights 0 into
                // Access_Rights 1 and Deny_Rights 4.
                if (Access == RightValues.Deny)
                {
                    right.Deny_Rights = (right.Deny_Rights | mask);
                    right.Access_Rights = (right.Access_Rights & ~mask);
                }
                else
                {
                    if (Access == RightValues.Grant)
                    {
                        right.Deny_Rights = (right.Deny_Rights & ~mask);
                        right.Access_Rights = (right.Access_Rights | mask);
                    }
                    else
                    {
                        if (Access == RightValues.Inherit)
                        {
                            // Inherit clears the bit in both row fields, so neither a grant nor a
                            // deny is recorded for this right.
                            int inheritMask = ~mask;
                            right.Deny_Rights = (right.Deny_Rights & inheritMask);
                            right.Access_Rights = (right.Access_Rights & inheritMask);
                        }
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// The key value is the right code as decimal text, so code 3 gives "3"; Reset and the
        /// RightCode setter both call this so the key does not lag behind the code.
        /// </summary>
        internal override void updateKeyFromRight()
        {
        	m_key.ObjectName = "MAX_PRINT";
        	m_key.Value = Convert.ToString(m_RightCode);
        }

        /// <summary>
        /// Accepts codes 0 through 6 inclusive, as many as there are printing masks; any other
        /// value yields an empty name.
        /// </summary>
        internal override string getObjectName(int w)
        {
            return (w >= 0 && w <= 6) ? "MAX_PRINT" : "";
        }

        /// <summary>
        /// Unknown codes return 0. With mask 0 the Access getter finds no bit set, and the setter
        /// changes nothing, because OR with 0 and AND with ~0 leave both fields as they were.
        /// </summary>
        internal int getRightMask(int RightCode)
        {
            switch (RightCode)
            {
                case (int) RightCodePrintings.Printer:
                    return m_PrinterMask;
                case (int) RightCodePrintings.RTFWithRTE:
                    return m_FileRtfMask;
                case (int) RightCodePrintings.PDFWithRTE:
                    return m_FilePdfMask;
                case (int) RightCodePrintings.EmailWithRTE:
                    return m_EmailMask;
                case (int) RightCodePrintings.HtmlEmail:
                	return m_HtmlMask;
                case (int) RightCodePrintings.PrintPreview:
                    return m_PreviewMask;
                case (int) RightCodePrintings.CrystalMaxPrinted:
                    return m_CSReportMask;
                default:
                	return 0;
            }//end switch
        }
		#region public properties

        /// <summary>
        /// Setting the code re-points the key but leaves m_GrantCode and m_DenyCode alone, so
        /// Access then reads the new code's bit from the same two fields.
        /// </summary>
        public RightCodePrintings RightCode
        {
            get { return (RightCodePrintings) m_RightCode; }
            set
            {
                m_RightCode = (int) value;
                updateKeyFromRight();
            }
        }

        /// <summary>
        /// A deny bit wins: if any bit of the mask is set in the deny field the result is Deny,
        /// even when the grant field has it too. Otherwise the result is cast from 1 when any
        /// masked grant bit is set, else from 0. Example: mask 2, deny 0 and grant 3 give 1.
        /// </summary>
        public RightValues Access
        {
            get
            {
                int mask = getRightMask(m_RightCode);
                int result;
                if ((m_DenyCode & mask) > 0)
                	result = (int) RightValues.Deny;
                else
                	result = (m_GrantCode & mask) > 0 ? 1 : 0;
                return (RightValues) result;
            }
            // Deny and Grant each set their own bit and clear the other, so afterwards the bit is
            // never set in both fields. Any value other than Deny, Grant or Inherit leaves both
            // fields unchanged.
            set
            {
                int mask = this.getRightMask(this.m_RightCode);
                switch (value)
                {
                    case RightValues.Deny:
                        this.m_DenyCode |= mask;
                        this.m_GrantCode &= ~mask;
                        return;
                    case RightValues.Grant:
                        this.m_DenyCode &= ~mask;
                        this.m_GrantCode |= mask;
                        return;
                    case RightValues.Inherit:
                        int inheritMask = ~mask;
                        this.m_DenyCode &= inheritMask;
                        this.m_GrantCode &= inheritMask;
                        return;
                    default:
                        return;
                }
            }
        }

        #endregion

		///<summary>
		/// Return the display name of the current right code
		///</summary>
		public override string GetDisplayName()
		{
			string displayName;
			// Each known code selects a resource key; an unknown code falls to the default branch.
			switch( m_RightCode )
			{
				case (int) RightCodePrintings.Printer:
				        displayName = "DISPLAYNAME_RIGHT_CODE_PRINTING_PRINTER";
						break;
				case (int) RightCodePrintings.RTFWithRTE:
						displayName = "DISPLAYNAME_RIGHT_CODE_PRINTING_FILERTFWITHRTE";
						break;
				case (int) RightCodePrintings.EmailWithRTE:
						displayName = "DISPLAYNAME_RIGHT_CODE_PRINTING_EMAILWITHRTE";
						break;
				case (int) RightCodePrintings.HtmlEmail:
						displayName = "DISPLAYNAME_RIGHT_CODE_PRINTING_MAXHTMLEMAIL";
						break;
				case (int) RightCodePrintings.PrintPreview:
						displayName = "DISPLAYNAME_RIGHT_CODE_PRINTING_PRINTPREVIEW";
						break;
				case (int) RightCodePrintings.CrystalMaxPrinted:
						displayName = "DISPLAYNAME_RIGHT_CODE_PRINTING_CSREPORT";
						break;
				case (int) RightCodePrintings.PDFWithRTE:
						displayName = "DISPLAYNAME_RIGHT_CODE_PRINTING_FILEPDFWITHRTE";
						break;
				default:
					displayName = "";
					break;
			}

			try
			{
				// A new ResourceManager is built on each call, over the MainRes resources in the
				// assembly of the runtime type. GetString returns null for a key it cannot find,
				// so ToString then throws and the catch returns an empty string; any other lookup
				// failure ends the same way.
				string res    = new System.Resources.ResourceManager("Valraria.Data.MainRes", this.GetType().Assembly).GetString(displayName).ToString();
				return res;
			}
			catch( Exception )
			{
				return "";
			}
		}

		/// <summary>
		/// When disposing, releaseResources runs first and base.Dispose(true) runs in finally, so
		/// the base cleanup still happens if releaseResources throws. The non-disposing path goes
		/// straight to base.Dispose(false).
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
				base.Dispose(false);
			else
				try
				{
					releaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
		}
	}

    /// <summary>
    /// User-role rights: six single-bit masks from 1 to 32 under the key object name MAX_AUTHORLEV,
    /// following the same grant and deny rules as SecurityPrinting.
    /// </summary>
    [Serializable]
    public class SecurityRole : Right
    {
        /// <summary>
        /// One bit per role, so a row can grant some roles and deny others at the same time.
        /// </summary>
        private int m_CSMgrMask;
        private int m_CSRepMask;
        private int m_KBAppMask;
        private int m_SalesMgrMask;
        private int m_SalesRepMask;
        private int m_AdminMask;

        public SecurityRole()
        {
        	// The role-to-bit assignment here is what stored rows are read against; moving a value
        	// would shift which role an existing bit means.
        	m_CSMgrMask = 1;
			m_CSRepMask = 2;
			m_KBAppMask = 4;
			m_SalesMgrMask = 8;
			m_SalesRepMask = 16;
			m_AdminMask = 32;
            Reset();
        }

        private void releaseResources()
        {
        }

        /// <summary>
        /// Loads grant and deny bits from the row and refreshes the key; always returns true.
        /// </summary>
        internal override bool Reset(IRightsTbl right)
        {
        	m_GrantCode = right.Access_Rights;
        	m_DenyCode = right.Deny_Rights;
        	updateKeyFromRight();
        	return true;
        }

        /// <summary>
        /// The same write-back as in SecurityPrinting: rs is false when the row already matches
        /// both fields, otherwise only the bits of the current role are rewritten.
        /// </summary>
        internal override bool UpdateSecurity(IRightsTbl right, string ObjectName, bool Teardown, ref bool rs)
        {
            if (right.Access_Rights == m_GrantCode && right.Deny_Rights == m_DenyCode)
            {
            	rs = false;
            }
            else
            {
                rs = true;
                int mask = getRightMask(m_RightCode);
                if (Access == RightValues.Deny)
                {
                    right.Deny_Rights = (right.Deny_Rights | mask);
                    right.Access_Rights = (right.Access_Rights & ~mask);
                }
                else
                {
                    // Example with the Administrator mask 32: Grant turns Deny_Rights 32 and
                    // Access_Rights 0 into Deny_Rights 0 and Access_Rights 32.
                    if (Access == RightValues.Grant)
                    {
                        right.Deny_Rights = (right.Deny_Rights & ~mask);
                        right.Access_Rights = (right.Access_Rights | mask);
                    }
                    else
                    {
                        if (Access == RightValues.Inherit)
                        {
                            int inheritMask = ~mask;
                            right.Deny_Rights = (right.Deny_Rights & inheritMask);
                            right.Access_Rights = (right.Access_Rights & inheritMask);
                        }
                    }
                }
            }
            
            return true;
        }

        internal override void updateKeyFromRight()
        {
        	// The key value is the role code as decimal text under MAX_AUTHORLEV.
        	m_key.ObjectName = "MAX_AUTHORLEV";
        	m_key.Value = Convert.ToString(m_RightCode);
        }

        internal override string getObjectName(int w)
        {
            // Codes 0 through 5 inclusive, six in all, give MAX_AUTHORLEV; anything else gives an
            // empty name.
            return (w >= 0 && w <= 5) ? "MAX_AUTHORLEV" : "";
        }

        /// <summary>
        /// Unknown role codes give mask 0, which makes Access read as 0 and turns the setter into a
        /// no-op.
        /// </summary>
        internal int getRightMask(int w)
        {
            switch (w)
            {
                case (int) RightCodeUserRoles.Administrator:
                    return m_AdminMask;
                case (int) RightCodeUserRoles.CSManager:
                    return m_CSMgrMask;
                case (int) RightCodeUserRoles.CSRepresentative:
                    return m_CSRepMask;
                case (int) RightCodeUserRoles.KBAppreciator:
                    return m_KBAppMask;
                case (int) RightCodeUserRoles.SalesManager:
                    return m_SalesMgrMask;
                case (int) RightCodeUserRoles.SalesRepresentative:
                    return m_SalesRepMask;
                default:
                	return 0;
            }
        }
		#region public properties

        /// <summary>
        /// Changing the role only re-points the key; the grant and deny fields are kept.
        /// </summary>
        public RightCodeUserRoles RightCode
        {
            get { return (RightCodeUserRoles) m_RightCode; }
            set
            {
                m_RightCode = (int) value;
                updateKeyFromRight();
            }
        }

        /// <summary>
        /// A deny bit wins over a grant bit. Example with mask 8: deny 8 and grant 8 give Deny,
        /// while deny 0 and grant 8 give the value cast from 1.
        /// </summary>
        public RightValues Access
        {
            get
            {
                int mask = getRightMask(m_RightCode);
                int result;
                if ((m_DenyCode & mask) > 0)
                	result = (int) RightValues.Deny;
                else
                	result = (m_GrantCode & mask) > 0 ? 1 : 0;
                return (RightValues) result;
            }
            // Deny and Grant set one field's bit and clear the other's; Inherit clears the bit in
            // both fields.
            set
            {
                int mask = this.getRightMask(this.m_RightCode);
                switch (value)
                {
                    case RightValues.Deny:
                        this.m_DenyCode |= mask;
                        this.m_GrantCode &= ~mask;
                        return;
                    case RightValues.Grant:
                        this.m_DenyCode &= ~mask;
                        this.m_GrantCode |= mask;
                        return;
                    case RightValues.Inherit:
                        int inheritMask = ~mask;
                        this.m_DenyCode &= inheritMask;
                        this.m_GrantCode &= inheritMask;
                        return;
                    default:
                        return;
                }
            }
        }

        #endregion

		///<summary>
		/// Return the display name of the current right code
		///</summary>
		public override string GetDisplayName()
		{
			string displayName;
			// Each role code selects its resource key; unknown codes take the default branch.
			switch( m_RightCode )
			{
				case (int) RightCodeUserRoles.Administrator:
						displayName = "DISPLAYNAME_RIGHT_CODE_USERROLE_ADMINISTRATOR";
						break;
				case (int) RightCodeUserRoles.CSManager:
						displayName = "DISPLAYNAME_RIGHT_CODE_USERROLE_CSMANAGER";
						break;
				case (int) RightCodeUserRoles.CSRepresentative:
						displayName = "DISPLAYNAME_RIGHT_CODE_USERROLE_CSREPRESENTATIVE";
						break;
				case (int) RightCodeUserRoles.KBAppreciator:
						displayName = "DISPLAYNAME_RIGHT_CODE_USERROLE_KBAPPRECIATOR";
						break;
				case (int) RightCodeUserRoles.SalesManager:
						displayName = "DISPLAYNAME_RIGHT_CODE_USERROLE_SALESMANAGER";
						break;
				case (int) RightCodeUserRoles.SalesRepresentative:
						displayName = "DISPLAYNAME_RIGHT_CODE_USERROLE_SALESREPRESENTATIVE";
						break;
				default:
					displayName = "";
					break;
			}

			try
			{
				// A missing key makes GetString return null, so ToString throws and the catch
				// returns an empty string.
				string res    = new System.Resources.ResourceManager("Valraria.Data.MainRes", this.GetType().Assembly).GetString(displayName).ToString();
				return res;
			}
			catch( Exception )
			{
				return "";
			}
		}

		/// <summary>
		/// base.Dispose(true) sits in finally so it runs even if releaseResources throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
				base.Dispose(false);
			else
				try
				{
					releaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
		}
	}

    /// <summary>
    /// Entry-privilege rights under the key object name MAX_ENTRYRIGHTS. Most masks are single
    /// bits, but the EditDistFld mask spans four bits, so one right can cover several others.
    /// </summary>
    [Serializable]
    public class SecurityPrivilege : Right
    {
        private int m_GlobalEditMask;
        private int m_PrivEntriesMask;
        private int m_NewTransferMask;
        private int m_ImportMask;
        private int m_ExportMask;
        private int m_SyncMask;
        private int m_PublicEntriesMask;
        private int m_ModifyNoteProp;
        /// <summary>
        /// 240 is 16+32+64+128, the masks of EditNotes, EditPrivateFld, EditInfoOtherUsers and
        /// EditCurOtherUsers. Granting, denying or inheriting EditDistFld changes all four bits at
        /// once, and its Access reads Deny if any one of the four is denied.
        /// </summary>
        private int m_DistFldMask;
        private int m_EditNotesMask;
        private int m_EditPrivMask;
        private int m_EditInfoMask;
        private int m_MgrCurMask;
        private int m_EditSysTbls;
        private int m_EditEmailTemplates;
        private int m_EditKeyFields;
        private int m_ReadAuditLog;

        public SecurityPrivilege()
        {
        	// The masks are not assigned in ascending bit order, so check the value, not the
        	// position, when matching a right to a stored bit.
        	m_GlobalEditMask = 1;
        	m_PrivEntriesMask = 2;
        	m_NewTransferMask = 512;
        	m_ImportMask = 1024;
        	m_ExportMask = 2048;
        	m_SyncMask = 8;
        	m_PublicEntriesMask = 4096;
        	m_ModifyNoteProp = 8192;
        	m_DistFldMask = 240;
        	m_EditNotesMask = 16;
        	m_EditPrivMask = 32;
        	m_EditInfoMask = 64;
        	m_MgrCurMask = 128;
        	m_EditSysTbls = 256;
        	m_EditEmailTemplates = 16384;
        	m_EditKeyFields = 32768;
        	m_ReadAuditLog = 65536;
            Reset();
        }

        private void releaseResources()
        {
        }

        /// <summary>
        /// Takes both bit fields from the row and refreshes the key; always returns true.
        /// </summary>
        internal override bool Reset(IRightsTbl right)
        {
        	m_GrantCode = right.Access_Rights;
        	m_DenyCode = right.Deny_Rights;
        	updateKeyFromRight();
        	return true;
        }

        /// <summary>
        /// The same compare-then-write logic as the other classes, applied with the current
        /// privilege's mask; rs is true only when the row differs from the in-memory fields.
        /// </summary>
        internal override bool UpdateSecurity(IRightsTbl right, string ObjectName, bool Teardown, ref bool rs)
        {
            if (right.Access_Rights == m_GrantCode && right.Deny_Rights == m_DenyCode)
            {
            	rs = false;
            }
            else
            {
                rs = true;
                int mask = getRightMask(m_RightCode);
                // Example with the EditDistFld mask 240: Deny turns Access_Rights 255 and
                // Deny_Rights 0 into Access_Rights 15 and Deny_Rights 240.
                if (Access == RightValues.Deny)
                {
                    right.Deny_Rights = (right.Deny_Rights | mask);
                    right.Access_Rights = (right.Access_Rights & ~mask);
                }
                else
                {
                    if (Access == RightValues.Grant)
                    {
                        right.Deny_Rights = (right.Deny_Rights & ~mask);
                        right.Access_Rights = (right.Access_Rights | mask);
                    }
                    else
                    {
                        if (Access == RightValues.Inherit)
                        {
                            int inheritMask = ~mask;
                            right.Deny_Rights = (right.Deny_Rights & inheritMask);
                            right.Access_Rights = (right.Access_Rights & inheritMask);
                        }
                    }
                }
            }
            
            return true;
        }

        internal override void updateKeyFromRight()
        {
        	// The key value is the privilege code as decimal text under MAX_ENTRYRIGHTS.
        	m_key.ObjectName = "MAX_ENTRYRIGHTS";
        	m_key.Value = Convert.ToString(m_RightCode);
        }

        internal override string getObjectName(int w)
        {
            // Codes 0 through 16 inclusive, seventeen in all, give MAX_ENTRYRIGHTS; anything else
            // gives an empty name.
            return (w >= 0 && w <= 16) ? "MAX_ENTRYRIGHTS" : "";
        }

        /// <summary>
        /// Seventeen codes map to masks; any other code returns 0, which leaves Access reads at 0
        /// and the setter without effect.
        /// </summary>
        internal int getRightMask(int w)
        {
            switch (w)
            {
                case (int) RightCodePrivileges.GlobalEdit:
                    return m_GlobalEditMask;
                case (int) RightCodePrivileges.EntriesSeeingPublic:
                    return m_PublicEntriesMask;
                case (int) RightCodePrivileges.EntriesSeeingPrivate:
                    return m_PrivEntriesMask;
                case (int) RightCodePrivileges.NewTransferOtherUsers:
                    return m_NewTransferMask;
                case (int) RightCodePrivileges.Import:
                    return m_ImportMask;
                case (int) RightCodePrivileges.Export:
                    return m_ExportMask;
                case (int) RightCodePrivileges.Sync:
                    return m_SyncMask;
                case (int) RightCodePrivileges.EditSysTables:
                    return m_EditSysTbls;
                case (int) RightCodePrivileges.EditDistFld:
                    return m_DistFldMask;
                case (int) RightCodePrivileges.EditNotes:
                    return m_EditNotesMask;
                case (int) RightCodePrivileges.EditPrivateFld:
                    return m_EditPrivMask;
                case (int) RightCodePrivileges.EditInfoOtherUsers:
                    return m_EditInfoMask;
                case (int) RightCodePrivileges.EditCurOtherUsers:
                    return m_MgrCurMask;
                case (int) RightCodePrivileges.ModifyNoteProperties:
                    return m_ModifyNoteProp;
                case (int) RightCodePrivileges.EditEmailTemplates:
                    return m_EditEmailTemplates;
                case (int) RightCodePrivileges.EditKeyFields:
                    return m_EditKeyFields;
                case (int) RightCodePrivileges.ReadAuditLog:
                    return m_ReadAuditLog;
                default:
                	return 0;
            }
        }
		#region public properties

        /// <summary>
        /// Setting the privilege re-points the key and keeps both bit fields, so Access then reads
        /// the new code's bit.
        /// </summary>
        public RightCodePrivileges RightCode
        {
            get { return (RightCodePrivileges) m_RightCode; }
            set
            {
                m_RightCode = (int) value;
                updateKeyFromRight();
            }
        }

        /// <summary>
        /// A deny bit wins over a grant bit. Example for ReadAuditLog with mask 65536: grant 65536
        /// and deny 0 give the value cast from 1, and adding deny 65536 gives Deny.
        /// </summary>
        public RightValues Access
        {
            get
            {
                int mask = getRightMask(m_RightCode);
                int result;
                if ((m_DenyCode & mask) > 0)
                	result = (int) RightValues.Deny;
                else
                	result = (m_GrantCode & mask) > 0 ? 1 : 0;
                return (RightValues) result;
            }
            set
            {
                // With a multi-bit mask such as 240, every bit under the mask is set or cleared
                // together.
                int mask = this.getRightMask(this.m_RightCode);
                switch (value)
                {
                    case RightValues.Deny:
                        this.m_DenyCode |= mask;
                        this.m_GrantCode &= ~mask;
                        return;
                    case RightValues.Grant:
                        this.m_DenyCode &= ~mask;
                        this.m_GrantCode |= mask;
                        return;
                    case RightValues.Inherit:
                        int inheritMask = ~mask;
                        this.m_DenyCode &= inheritMask;
                        this.m_GrantCode &= inheritMask;
                        return;
                    default:
                        return;
                }
            }
        }

        #endregion

		///<summary>
		/// Return the display name of the current right code
		///</summary>
		public override string GetDisplayName()
		{
			string displayName;
			// Each privilege code selects its resource key; unknown codes use the default branch.
			switch( m_RightCode )
			{
				case (int) RightCodePrivileges.GlobalEdit:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_GLOBALEDIT";
						break;
				case (int) RightCodePrivileges.EntriesSeeingPublic:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_ENTRIESSEEINGPUBLIC";
						break;
				case (int) RightCodePrivileges.EntriesSeeingPrivate:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_ENTRIESSEEINGPRIVATE";
						break;
				case (int) RightCodePrivileges.NewTransferOtherUsers:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_NEWTRANSFEROTHERUSERS";
						break;
				case (int) RightCodePrivileges.Import:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_IMPORT";
						break;
				case (int) RightCodePrivileges.Export:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_EXPORT";
						break;
				case (int) RightCodePrivileges.Sync:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_SYNC";
						break;
				case (int) RightCodePrivileges.EditSysTables:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_EDITSYSTABLES";
						break;
				case (int) RightCodePrivileges.EditDistFld:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_EDITDISTFLD";
						break;
				case (int) RightCodePrivileges.EditNotes:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_EDITNOTES";
						break;
				case (int) RightCodePrivileges.EditPrivateFld:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_EDITPRIVATEFLD";
						break;
				case (int) RightCodePrivileges.EditInfoOtherUsers:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_EDITINFOOTHERUSERS";
						break;
				case (int) RightCodePrivileges.EditCurOtherUsers:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_EDITCUROTHERUSERS";
						break;
				case (int) RightCodePrivileges.ModifyNoteProperties:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_MODIFYNOTEPROPERTIES";
						break;
				case (int) RightCodePrivileges.EditEmailTemplates:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_EDITEMAILTEMPLATES";
						break;
				case (int) RightCodePrivileges.EditKeyFields:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_EDITKEYFIELDS";
						break;
				case (int) RightCodePrivileges.ReadAuditLog:
						displayName = "DISPLAYNAME_RIGHT_CODE_VIEWPRIVILEGE_READAUDITLOG";
						break;
				default:
					displayName = "";
					break;
			}

			try
			{
				// Any failed lookup, including GetString returning null for a missing key, is
				// caught and yields an empty string.
				string res    = new System.Resources.ResourceManager("Valraria.Data.MainRes", this.GetType().Assembly).GetString(displayName).ToString();
				return res;
			}
			catch( Exception )
			{
				return "";
			}
		}

		/// <summary>
		/// Releases this class's resources first, then always calls base.Dispose(true) from
		/// finally.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
				base.Dispose(false);
			else
				try
				{
					releaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
		}
	}
}
#endregion
