/*
 * Runs create, read, update and delete operations on email-profile records through one
 * IEmailProfileTbl object, which the host creates in the constructor and every method shares. Most
 * operations clear that object, set filter fields, select, step through rows with GetNext and end
 * the selection. The filter fields come from a profile key via EmailProfile.LinkEmailKey, a parsed
 * search string, or a type code. EmailProfile.Save and Read move values between the current row
 * and a profile object. UpdateEmailTypesForEmailAddress combines ReadList, Delete, Update and
 * Insert to make one address's stored types match a given list, and ValidateEmailPermission
 * filters a list of addresses for one type. Insert, Update, DeleteByKey and ReadList rethrow COM
 * exceptions as MxMaAccessComException.
 */
using System;
using System.Runtime.ExceptionServices;
using BridaTix;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	/// <summary>
	/// Description of EmailProfileAccess.
	/// </summary>
	public class EmailProfileAccess : MxAbAccess
	{
		#region Static Fields
		#endregion

		#region Fields

		/// <summary>
		/// The single table object that every operation reuses. Each operation starts with Clear
		/// and then sets its own filters and cursor, so a selection is lost if another operation
		/// starts on this instance before the first one ends.
		/// </summary>
		IEmailProfileTbl		m_pMaEmailProfile;

		#endregion // Fields

		#region Internal Functions

		/// <summary>
		/// Starts from a cleared row so that only the values Save writes are set, then inserts it.
		/// The row is read back so the object picks up the record id, dates and user names the
		/// table holds after the insert. Returns bSaved, which records whether Save wrote any
		/// field.
		/// </summary>
		internal bool Insert(EmailProfile a_pIEmailProfile)
		{

            bool bSaved = false;
			try
			{
				m_pMaEmailProfile.Clear();
				if (a_pIEmailProfile.Save(m_pMaEmailProfile, true, ref bSaved))
				{
					if (!m_pMaEmailProfile.Insert())
					{
						throw new MxMaAccessInsertException(m_pMaEmailProfile.GetLastEventDesc());
					}
					a_pIEmailProfile.Read(m_pMaEmailProfile);					
				}
				else
				{
					// Reached only when an override of the virtual Save returns false, because the
					// Save shown here always returns true on the insert path.
					throw new MxSaveObjectPropsException();
				}
			}
			catch(System.Runtime.InteropServices.COMException exc)
			{
				throw new MxMaAccessComException(exc.ToString());
			}
			return bSaved;
		}

		/// <summary>
		/// Finds the stored row by the profile's current m_key and lets Save write any changed
		/// fields. The table's Update runs only when Save reports a change; an unchanged profile
		/// returns false without touching the row or its modifier. A key with no matching row
		/// raises MxFindObjectException, and a record id of 0 raises MxSaveObjectPropsException.
		/// </summary>
		internal bool Update(EmailProfile a_pIEmailProfile)
		{
			string user;
            bool bSaved = false;
			try
			{
				m_pMaEmailProfile.Clear();
				EmailProfile.LinkEmailKey(ref m_pMaEmailProfile, a_pIEmailProfile.m_key.ToString());
				if(m_pMaEmailProfile.Select(1))
				{
					if (a_pIEmailProfile.Save(m_pMaEmailProfile, false, ref bSaved))
					{
						if(bSaved)
						{
							user = GetLoggedInUserId();
							// Modified_By_Id is rewritten only when it differs from the logged-in
							// user id.
							if(0!=m_pMaEmailProfile.Modified_By_Id.CompareTo(user))
							{
								m_pMaEmailProfile.Modified_By_Id = user;
							}
							if(!m_pMaEmailProfile.Update())
							{
								throw new MxMaAccessUpdateException(m_pMaEmailProfile.GetLastEventDesc());
							}
							// Reading the row again refreshes the modify date and the modifier
							// name on the object from the updated row.
							a_pIEmailProfile.Read(m_pMaEmailProfile);
						}
						m_pMaEmailProfile.EndSelect();
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException exc)
			{
				throw new MxMaAccessComException(exc.ToString());
			}
			return bSaved;
		}


		/// <summary>
		/// Locates the row matching the key and deletes it. The method returns true or throws: a
		/// missing row raises MxFindObjectException and a failed delete raises
		/// MxMaAccessDeleteException, so false is never returned.
		/// </summary>
		internal bool DeleteByKey(string a_keyData)
		{
			bool bRet=false;
			try
			{
				m_pMaEmailProfile.Clear();
				EmailProfile.LinkEmailKey(ref m_pMaEmailProfile, a_keyData);
				if(m_pMaEmailProfile.Select(1))
				{
					if(!m_pMaEmailProfile.Delete())
					{
						throw new MxMaAccessDeleteException();
					}
					m_pMaEmailProfile.EndSelect();
					bRet = true;
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException exc)
			{
				throw new MxMaAccessComException(exc.ToString());
			}
			return bRet;
		}

		/// <summary>
		/// Uses the profile's m_key as it stands, so the key must be current;
		/// UpdateEmailTypesForEmailAddress rebuilds it before calling.
		/// </summary>
		internal bool Delete(EmailProfile a_pIEmailProfile)
		{
			string key = a_pIEmailProfile.m_key.ToString();
			return DeleteByKey(key);
		}

		#endregion // Internal Functions

		#region Constructors

		public EmailProfileAccess (IMaHost pMaHost, string loginString)
		{
			try
			{
				InitAbFields(ref pMaHost, loginString);
				m_pMaEmailProfile = pMaHost.CreateObject(Resources.GetString(80314), loginString) as IEmailProfileTbl;
			}
			catch(System.Exception)
			{
				base.Dispose(true);
				throw;
			}
		} // EmailProfileAccess

		void CleanUp()
		{
			m_pMaEmailProfile.Clear();
			MxAccess.ReleaseComObject(m_pMaEmailProfile);
		} // CleanUp

		#endregion // Constructors

        #region Functions

        /* 
		Description: This is an extended read method that gets all email types 
		for a specified email address regardless of MailType.
		*/
        public EmailProfileList ReadEmailTypesForEmailAddress(string EmailAddress)
        {
            // Searches with the address exactly as passed, on the field named by the same resource
            // that names the EmailAddress field in EmailProfile.Reset. It passes 0 as iMaxRecords.
            return ReadList(
                MxSearchString.MakeEQ(
			        Resources.GetString(24102),
                    EmailAddress),
		        0);
        }

        /* 
        Description: This method updates email types for a specified email address
        regardless of MailType.
        */
        public bool UpdateEmailTypesForEmailAddress(string EmailAddress, EmailProfileList EmailTypes)
        {
            // bRet ends up holding the result of the last delete, update or insert performed, and
            // stays false when all three lists are empty.
            bool bRet = false;

            // Get current email filters for this email address
            // 
            EmailProfileList current = ReadEmailTypesForEmailAddress(EmailAddress);
            
            // Types are matched on the integer type code only. For example, with stored types {1,
            // 2} and new types {2, 3}, type 2 goes to UpdateEmailTypes, type 3 goes to
            // NewEmailTypes, and the second loop puts type 1 in DeleteEmailTypes.
            System.Collections.Generic.List<EmailProfile> NewEmailTypes = new System.Collections.Generic.List<EmailProfile>();
            System.Collections.Generic.List<EmailProfile> DeleteEmailTypes = new System.Collections.Generic.List<EmailProfile>();
            System.Collections.Generic.List<EmailProfile> UpdateEmailTypes = new System.Collections.Generic.List<EmailProfile>();

            // Delay inserts until mail check complete
            //
            foreach (EmailProfile newetype in EmailTypes)
            {
                bool NewEmailTypeIsSaved = false;
                foreach (EmailProfile curretype in current)
                {
                    if (curretype.EmailType.m_iValue == newetype.EmailType.m_iValue)
                    {
                        NewEmailTypeIsSaved = true;

                        // Add method, enrolldate, expirydate values in order to update expiry date
                        curretype.Method.Value = newetype.Method.m_iValue;

                        // Non-empty dates get a resource suffix appended before they are set
                        // through Value; empty dates stay empty.
                        curretype.EnrollDate.Value = string.IsNullOrEmpty(newetype.EnrollDate.Value) ? "" : newetype.EnrollDate.Value + Resources.GetString(84603);
                        curretype.ExpiryDate.Value = string.IsNullOrEmpty(newetype.ExpiryDate.Value) ? "" : newetype.ExpiryDate.Value + Resources.GetString(84603);

                        // The stored object is queued instead of the new one because it carries
                        // the record id read from the table, and Save requires that id to be
                        // non-zero on the update path.
                        UpdateEmailTypes.Add(curretype);

                        break;
                    }
                }
                if (!NewEmailTypeIsSaved)
                {
                    NewEmailTypes.Add(newetype);
                }

            }

            // Delete items that don't exist in EmailTypes
            //
            foreach (EmailProfile curretype in current)
            {
                bool CurretypeInNew = false;
                foreach (EmailProfile newetype in EmailTypes)
                {
                    if (curretype.EmailType.m_iValue == newetype.EmailType.m_iValue)
                    {
                        CurretypeInNew = true;
                        break;
                    }
                }
                if (!CurretypeInNew)
                {
                    DeleteEmailTypes.Add(curretype);
                }
            }

            // Delete
            //
            foreach (EmailProfile todelete in DeleteEmailTypes)
            {
                // Rebuilds the key from the fields that were read back, so Delete finds the stored
                // row.
                todelete.BuildEmailProfileKey();
                bRet = Delete(todelete);
            }

            // Update
            //
            foreach (EmailProfile toupdate in UpdateEmailTypes)
            {
                // Update all the same.
                //
                toupdate.EmailAddress.Value = EmailAddress.ToLowerInvariant();
                // Update locates the row by this rebuilt key, which now holds the lowercased
                // address.
                toupdate.BuildEmailProfileKey();
                bRet = Update(toupdate);
            }

            // Insert inserts
            foreach (EmailProfile insert in NewEmailTypes)
            {
                // New entries get the lowercased address. Their key is not rebuilt because Insert
                // writes the address and type from the fields through Save.
                insert.EmailAddress.Value = EmailAddress.ToLowerInvariant();
                bRet = Insert(insert);
            }

            return bRet;
        }

        /// <summary>
        /// Expects a key for another object type, whose first value must equal a fixed resource
        /// string and whose second value is the type code. Every stored row with that type is
        /// deleted, whatever its address. Any other key raises MxKeyTypeException.
        /// </summary>
        public void RemoveByEmailType(string UdfSetupItemKey)
        {
            MxKey Key = new MxKey(UdfSetupItemKey);
            if (Key.IsForObject(Resources.GetString(7456)) && Key.Value1 == Resources.GetString(37799))
            {
                int iEmailType = System.Convert.ToInt32(Key.Value2);
                // The table is cleared first so filters left from an earlier call on this
                // object do not narrow the selection.
                m_pMaEmailProfile.Clear();
                m_pMaEmailProfile.Email_Type = iEmailType;

                if (m_pMaEmailProfile.Select(0))
                {
                    while (true)
                    {
                        // Rows in the selection are deleted one by one until GetNext returns
                        // false; an empty selection deletes nothing.
                        m_pMaEmailProfile.Delete();

                        if (!(m_pMaEmailProfile.GetNext()))
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                throw new MxKeyTypeException(UdfSetupItemKey);
            }
        }

        /// <summary>
        /// Returns the distinct, non-empty input addresses that pass the check for EmailType, in
        /// input order and with their original casing. If the type has a matching detail
        /// definition, the result is limited to addresses found by the profile select below; for
        /// any other type, all of them are returned.
        /// </summary>
        public System.Collections.Generic.List<string> ValidateEmailPermission(System.Collections.Generic.List<string> EmailAddresses, int EmailType)
        {
            System.Collections.Generic.List<string> ret= new System.Collections.Generic.List<string>();
            System.Collections.Generic.HashSet<string> retdupes = new System.Collections.Generic.HashSet<string>();

            // The detail-definition object is created on each call and released right after the
            // lookup, whether or not a row was found.
            IDetailDefs detaildefObj = m_pMaHost.CreateObject(Resources.GetString(30201), m_sLoginString) as IDetailDefs;
            detaildefObj.Clear();

            // Determine if email type has unsubscribe option
            //
            detaildefObj.Type_Id = 60057; // Key/LB_ID
            detaildefObj.Table_Id = 2; // Table_UserField
            detaildefObj.Code_Id = EmailType;
            detaildefObj.Hotlist = 1;

            bool bOptUnsubscribe = false;

            if (detaildefObj.Select(0))
            {
                bOptUnsubscribe = true;
                detaildefObj.EndSelect();
            }

            MxAccess.ReleaseComObject(detaildefObj);

            if (bOptUnsubscribe)
            {
                // Determine if unsubscribed
                //
                DateTime Today = DateTime.Now;
                m_pMaEmailProfile.Clear();
                // Besides the type, the select is narrowed on a field named by a resource against
                // today's date in a resource format, and on the lowercased input addresses set
                // between SubFilterStart and SubFilterEnd.
                m_pMaEmailProfile.SetNullOrMinValue(Resources.GetString(80202), Today.ToString(Resources.GetString(19272)));
                m_pMaEmailProfile.Email_Type = EmailType;
                m_pMaEmailProfile.SubFilterStart(false, false);
                
                bool hasItems = false;
                foreach (string a in EmailAddresses)
                {
                    if (!string.IsNullOrEmpty(a))
                    {
                        m_pMaEmailProfile.Email_Address = a.ToLowerInvariant();
                        hasItems = true;
                    }
                }
                m_pMaEmailProfile.SubFilterEnd();

                // If every input address is null or empty, no select runs and the result stays
                // empty.
                if (hasItems)
                {
                    System.Collections.Generic.HashSet<string> hseRetEmailAddresses = new System.Collections.Generic.HashSet<string>();
                    
                    // Process unsubscribed addresses
                    //
                    if (m_pMaEmailProfile.Select(0))
                    {
                        do
                        {
                            // Selected addresses are lowercased into a set, so the comparison
                            // below ignores case.
                            string RetEmailAddress = m_pMaEmailProfile.Email_Address.ToLowerInvariant();
                            if(!hseRetEmailAddresses.Contains(RetEmailAddress))
                            {
                                hseRetEmailAddresses.Add(RetEmailAddress);
                            }
                        } while (m_pMaEmailProfile.GetNext());
                    }
                    m_pMaEmailProfile.EndSelect();

                    // Add all orginal match the unsubscribes
                    //
                    foreach (string orig in EmailAddresses)
                    {
                        if (orig == null)
                        {
                            continue;
                        }
                        string trimorig = orig.ToLowerInvariant();
                        if (hseRetEmailAddresses.Contains(trimorig) && (false == retdupes.Contains(orig)))
                        {
                            ret.Add(orig);
                            retdupes.Add(orig);
                        }
                    }                        
                }
            }
            else
            {
                // For a type without the detail definition, each non-empty input is returned once;
                // for example, ["a", "", "a", "b"] gives ["a", "b"].
                foreach (string orig in EmailAddresses)
                {
                    if (!string.IsNullOrEmpty(orig) && !retdupes.Contains(orig))
                    {
                        ret.Add(orig);
                        retdupes.Add(orig);
                    }
                }
            }

            return ret;
        } // ValidateEmailPermission

        /// <summary>
        /// A non-empty search string is parsed into table filters through EmailProfileSearchString;
        /// a null or empty one selects with no filters. Each row becomes a new EmailProfile, with
        /// field labels set before Read, and rows are added in the order the selection returns
        /// them.
        /// </summary>
        public EmailProfileList ReadList( string sSearchString, int iMaxRecords )
		{
            EmailProfileList pEmailProfileList = new EmailProfileList();
            try
            {
                m_pMaEmailProfile.Clear();
                if (null != sSearchString)
                {
                    if (sSearchString.Length > 0)
                    {
                        EmailProfileSearchString pSearchString = new EmailProfileSearchString(m_pMaHost, m_sLoginString, sSearchString);
                        pSearchString.SetFilters(ref m_pMaEmailProfile);
                    }
                }

                if (m_pMaEmailProfile.Select(iMaxRecords))
                {
                    while (true)
                    {
                        EmailProfile pEmailProfile = new EmailProfile();
                        pEmailProfile.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
                        if (pEmailProfile.Read(m_pMaEmailProfile))
                        {
                            pEmailProfileList.Add(pEmailProfile);
                        }

                        if (!m_pMaEmailProfile.GetNext())
                        {
                            break;
                        }
                    }

                    m_pMaEmailProfile.EndSelect();
                }
                else
                {
                    // Event code 2007 after a failed Select yields an empty list. Any other code
                    // throws MxMaAccessReadException with the table's event description.
                    if (2007 != m_pMaEmailProfile.GetLastEventCode())
                    {
                        throw new MxMaAccessReadException(m_pMaEmailProfile.GetLastEventDesc());
                    }
                    //No records found on this key
                }
			}
			catch(System.Runtime.InteropServices.COMException exc)
			{
				throw new MxMaAccessComException(exc.ToString());
			}
			return pEmailProfileList;
		} // ReadList 


		public EmailProfileList ReadList(string sSearchString)
		{
			return ReadList(sSearchString, 0);

		}

		public EmailProfileList ReadList()
		{
			return ReadList("", 0);
		}



		#endregion // Functions

		#region Disposable Framework

		#region Variables

		#endregion // Variables

		#region Properties
		#endregion // Properties

		#region Functions
		#endregion

		#region Disposable Framework
		[HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposeManagedResources)
		{
			if (disposeManagedResources)
			{
				try
				{
					CleanUp();
				}
				finally
				{
					// The base cleanup runs in finally, so it happens even if CleanUp throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		

		#endregion // Disposable Framework

		#endregion // Deconstructors
	}  // EmailProfileAccess


	
}
