/*
 * Builds display strings for the fields of an address-book entry from the account row held in
 * m_MaAcctObject, and holds helpers that write or clean up rows linked to an entry.
 * GetAbEntryFieldValue reads the current values from m_MaAcctObject, so that row must already be
 * loaded for the same entry. Most branches copy the column into the entry's own field object and
 * then format it through GetFieldDisplayValue, so the entry is changed as a side effect.
 * m_csAccess and m_entityRightsAccess are created on first use and kept for later calls. Host
 * objects made through m_pMaHost.CreateObject are released with MxAccess.ReleaseComObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Globalization;
using BridaTix;

namespace Valraria.Data
{
	public partial class AbEntryAccess : MxAbAccess
	{
		/// <summary>
		/// Picks a branch by an exact, case-sensitive match on fieldName. A null fieldValue means
		/// "read from m_MaAcctObject". A non-null fieldValue is only read by the xx_SharedUsers,
		/// Owner and ReadAccess branches, which turn it into a list of names. A field name that
		/// matches no branch returns "".
		/// </summary>
		public String GetAbEntryFieldValue(AbEntry entry, 
      String fieldName, object fieldValue)
		{
			String returnString = "";

			// With no value given, the shared-user list comes from the rights rows of the loaded
			// account; with a value, it comes from the ids in that value.
			if (fieldName == "xx_SharedUsers")
			{
				if(null == fieldValue)
				{
					// When Assigned_To differs (case-insensitively) from the string that
					// StringLookup.GetString(25254) returns, the account manager's display value
					// is returned and no rights rows are read.
					if (0 != String.Compare(m_MaAcctObject.Assigned_To, StringLookup.GetString(25254), true))
					{
						entry.AccountManager.m_sValue  = User.GetUserKeyFromId(m_MaAcctObject.Assigned_To);
						return GetFieldDisplayValue( entry.AccountManager);
					}

					// The column-setup access is created once and cached in m_csAccess; every list
					// branch below reuses it.
					if(null == m_csAccess)
					{
						m_csAccess = new ColumnSetupAccess(m_pMaHost, m_sLoginString);
					}
					// UsersAndGroups maps user keys, as made by User.GetUserKeyFromId, to the
					// names shown in the result.
					Hashtable UsersAndGroups = m_csAccess.GetUsersAndGroupsHash();
				
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					List<String>  sharedUserList = new List<string>();
					// Clear runs before the key columns are set, so criteria left over from an
					// earlier query cannot narrow this select. The rows are then matched on master
					// table id 1001 plus this account's data machine id and sequence number.
					m_MaRowLevelRightsObject.Clear();
					m_MaRowLevelRightsObject.Master_Table_Id = 1001;
					m_MaRowLevelRightsObject.Master_Data_Machine_Id = m_MaAcctObject.Data_Machine_Id;
					m_MaRowLevelRightsObject.Master_Sequence_Number = m_MaAcctObject.Sequence_Number;

					if(m_MaRowLevelRightsObject.Select(0))
					{
						do
						{
							// Owner ids whose key is not in UsersAndGroups are skipped, so groups
							// or users the hash does not know never appear.
							String owner_id = User.GetUserKeyFromId(m_MaRowLevelRightsObject.Owner_Id);
							if(UsersAndGroups.ContainsKey(owner_id))
							{
								sharedUserList.Add(UsersAndGroups[owner_id].ToString());
							}
						} while(m_MaRowLevelRightsObject.GetNext());
						m_MaRowLevelRightsObject.EndSelect();
					}

					// The names are sorted with the default string comparer, so the output order
					// does not depend on the order of the rows.
					sharedUserList.Sort();
					foreach(String userName in sharedUserList)
					{
						// A separator is written only before the second and later names: three
						// names give two ListSeparator.SemiColon separators and none at the end.
						if(sb.Length > 0)
							sb.Append(ListSeparator.SemiColon);
						sb.Append(userName);
					}

					return sb.ToString();
				}
				else
				{
					if(null == m_csAccess)
					{
						m_csAccess = new ColumnSetupAccess(m_pMaHost, m_sLoginString);
					}
					Hashtable UsersAndGroups = m_csAccess.GetUsersAndGroupsHash();

					// Empty pieces are dropped, so an empty or all-separator value yields an empty
					// result rather than an error.
					String[] users = Convert.ToString(fieldValue).Split(StringLookup.GetString(23065).ToCharArray(),StringSplitOptions.RemoveEmptyEntries);

					StringBuilder sb = new StringBuilder();
					// Unlike the null-value path, this keeps the input order and does not sort;
					// ids not found in UsersAndGroups are dropped.
					for(int i=0; i<users.Length; 	i++)
					{
						String id = User.GetUserKeyFromId(users[i]);
						if(UsersAndGroups.ContainsKey(id))
						{
							if(sb.Length > 0)
								sb.Append(ListSeparator.SemiColon);
							sb.Append(UsersAndGroups[id].ToString());
						}
					}

					return sb.ToString();					
				}
			}
			else if (fieldName == "Owner")
			{
				// The owner key is set only for a private account (Private non-zero); otherwise
				// the owner is blank.
				if(null == fieldValue)
				{
					if(0 == m_MaAcctObject.Private)
					{
						entry.Owner.m_sValue = "";
					}
					else
					{
						entry.Owner.m_sValue = User.GetUserKeyFromId(m_MaAcctObject.Owner_Id);
					}
				
					if(null == m_entityRightsAccess)
					{
						m_entityRightsAccess = new EntityRightsAccess(m_pMaHost, m_sLoginString);
					}

					// The full-read rights result is stored on the entry itself, and
					// GetConfidentialRightsUsers below works from that stored value.
					entry.m_FullReadAccessRights = m_entityRightsAccess.HasFullReadAccess_Specified(
              1, 
						m_MaAcctObject.Data_Machine_Id, m_MaAcctObject.Sequence_Number, m_MaAcctObject.ReadPriv, 
						m_MaAcctObject.ReadOnly_Id, m_MaAcctObject.Private, m_MaAcctObject.Owner_Id);

					if(null == m_csAccess)
					{
						m_csAccess = new ColumnSetupAccess(m_pMaHost, m_sLoginString);
					}

					Hashtable UsersAndGroups = m_csAccess.GetUsersAndGroupsHash();
					
					Column columnProc = new Column();
					String ownerStr = columnProc.GetConfidentialRightsUsers(
						entry.m_FullReadAccessRights, UsersAndGroups);

					// When the confidential-rights list is null or empty, the owner's own display
					// value is returned instead.
					returnString = (!String.IsNullOrEmpty(ownerStr)) ? 
						ownerStr: GetFieldDisplayValue(entry.Owner);
				}
				else
				{
					if(null == m_csAccess)
					{
						m_csAccess = new ColumnSetupAccess(m_pMaHost, m_sLoginString);
					}

					Hashtable UsersAndGroups = m_csAccess.GetUsersAndGroupsHash();

					// Same id-to-name mapping as the xx_SharedUsers explicit-value path: empty
					// pieces and unknown ids are dropped, and input order is kept.
					String[] users = Convert.ToString(fieldValue).Split(StringLookup.GetString(23065).ToCharArray(),StringSplitOptions.RemoveEmptyEntries);

					StringBuilder sb = new StringBuilder();
					for(int i=0; i<users.Length; 	i++)
					{
						String id = User.GetUserKeyFromId(users[i]);
						if(UsersAndGroups.ContainsKey(id))
						{
							if(sb.Length > 0)
								sb.Append(ListSeparator.SemiColon);
							sb.Append(UsersAndGroups[id].ToString());
						}
					}

					returnString = sb.ToString();					
				}
			}
			else if (fieldName == "ReadAccess")
			{
				if(null == fieldValue)
				{
					// The read-access key is set only when the account is private and ReadPriv is
					// non-zero; in every other case it is blank.
					if(0 == m_MaAcctObject.Private)
					{
						entry.ReadAccess.m_sValue = "";
					}
					else if(0 == m_MaAcctObject.ReadPriv)
					{
						entry.ReadAccess.m_sValue = "";
					}	
					else
					{
						entry.ReadAccess.m_sValue = User.GetUserKeyFromId(m_MaAcctObject.ReadOnly_Id);
					}

            // A ReadOnly_Id that differs, case-insensitively, from the string
            // StringLookup.GetString(25254) returns is shown directly. A matching one instead
            // computes the rights and lists the read-only users.
            if(0 != String.Compare(m_MaAcctObject.ReadOnly_Id,StringLookup.GetString(25254),true))
					{
						returnString = GetFieldDisplayValue( entry.ReadAccess);
					}
					else
					{
						if(null == m_entityRightsAccess)
						{
							m_entityRightsAccess = new EntityRightsAccess(m_pMaHost, m_sLoginString);
						}

						entry.m_FullReadAccessRights = m_entityRightsAccess.HasFullReadAccess_Specified(
							1, 
							m_MaAcctObject.Data_Machine_Id, m_MaAcctObject.Sequence_Number, m_MaAcctObject.ReadPriv, 
							m_MaAcctObject.ReadOnly_Id, m_MaAcctObject.Private, m_MaAcctObject.Owner_Id);

						if(null == m_csAccess)
						{
							m_csAccess = new ColumnSetupAccess(m_pMaHost, m_sLoginString);
						}

						Hashtable UsersAndGroups = m_csAccess.GetUsersAndGroupsHash();
	
						Column columnProc = new Column();
						String ownerStr = columnProc.GetReadOnlyRightsUsers(
							entry.m_FullReadAccessRights, UsersAndGroups);

						// A null user list becomes "", so this branch never returns null.
						returnString = (null != ownerStr) ?
							ownerStr:
							"";
					}
				}
				else
				{
					if(null == m_csAccess)
					{
						m_csAccess = new ColumnSetupAccess(m_pMaHost, m_sLoginString);
					}

					Hashtable UsersAndGroups = m_csAccess.GetUsersAndGroupsHash();

					// Same id-to-name mapping as in the other explicit-value branches.
					String[] users = Convert.ToString(fieldValue).Split(StringLookup.GetString(23065).ToCharArray(),StringSplitOptions.RemoveEmptyEntries);

					StringBuilder sb = new StringBuilder();
					for(int i=0; i<users.Length; 	i++)
					{
						String id = User.GetUserKeyFromId(users[i]);
						if(UsersAndGroups.ContainsKey(id))
						{
							if(sb.Length > 0)
								sb.Append(ListSeparator.SemiColon);
							sb.Append(UsersAndGroups[id].ToString());
						}
					}

					returnString = sb.ToString();					
				}
			}
			else if (fieldName == "xx_Client_Address1")
			{
				// Address fields are read from entry.CurrentAddress, not from m_MaAcctObject, so
				// CurrentAddress must have been filled first, for example by CopyAddressFields.
				returnString = entry.CurrentAddress.AddressLine1.m_sValue;
			}
			else if (fieldName == "xx_Client_Address2")
			{
				returnString = entry.CurrentAddress.AddressLine2.m_sValue;
			}
			else if (fieldName == "xx_Client_Address3")
			{
				// Read from the entry's detail row of type 60030; returns "" when that row does
				// not exist.
				returnString = GetDetailFieldValue(entry, 60030, "", null);
			}
			else if (fieldName == "xx_Client_City")
			{
				returnString = entry.CurrentAddress.City.m_sValue;
			}
			else if (fieldName == "xx_Client_Company_Name")
			{
				// The column used depends on Record_Type. The entry must be of the matching class
				// (Company, Individual or Contact); otherwise "as" yields null and the assignment
				// throws NullReferenceException. A record type matching none of the four leaves
				// "".
				if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17502)))
				{
					String sCompanyName = m_MaAcctObject.Name;
					(entry as Company).CompanyName.m_sValue = sCompanyName;
					returnString = GetFieldDisplayValue( (entry as Company).CompanyName) ;
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17504)))
				{
					String sCompanyName = m_MaAcctObject.Firm;
					(entry as Individual).CompanyName.m_sValue = sCompanyName;
					returnString = GetFieldDisplayValue( (entry as Individual).CompanyName) ;
				} 
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32361)))
				{
					String sCompanyName = m_MaAcctObject.Company_Name;
					(entry as Contact).CompanyName.m_sValue = sCompanyName;
					returnString = GetFieldDisplayValue( (entry as Contact).CompanyName) ;
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32364)))
				{
					String sCompanyName = m_MaAcctObject.Individual_Firm;
					(entry as Contact).CompanyName.m_sValue = sCompanyName;
					returnString = GetFieldDisplayValue( (entry as Contact).CompanyName) ;
				}
			}
			else if (fieldName == "xx_Client_Country")
			{
				returnString = entry.CurrentAddress.Country.m_sValue;
			}
			else if (fieldName == "CreationDate")
			{
				// Dates are assigned through ValueNoCheck and then formatted like the other
				// fields.
				entry.CreationDate.ValueNoCheck = m_MaAcctObject.Create_Date;
				returnString =GetFieldDisplayValue( entry.CreationDate);
			}
			else if (fieldName == "Creator")
			{
				// Stored ids are turned into user keys with User.GetUserKeyFromId before
				// formatting; ModifiedBy below does the same.
				String creatorId = User.GetUserKeyFromId(m_MaAcctObject.Creator_Id);
				entry.Creator.m_sValue = creatorId;
				returnString = GetFieldDisplayValue( entry.Creator);
			}
			else if (fieldName == "Department")
			{
				String sDepartment = m_MaAcctObject.Department;
				entry.Department.m_sValue = sDepartment;
				returnString = GetFieldDisplayValue( entry.Department);
			}
			else if (fieldName == "Division")
			{
				String sDivision = m_MaAcctObject.Division;
				entry.Division.m_sValue = sDivision;
				returnString = GetFieldDisplayValue( entry.Division);
			}
			else if (fieldName == "xx_Email1_Address")
			{
				String s = m_MaAcctObject.Email1;
				entry.EmailAddress1.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.EmailAddress1);
			}
			else if (fieldName == StringLookup.GetString(15356))
			{
				// This field name is compared with a looked-up string, not a literal, so it
				// matches whatever StringLookup.GetString(15356) returns.
				returnString =  GetDetailFieldValue(entry, 58852, "", null);
			}
			else if (fieldName == "EmailAddress4")
			{
				returnString = GetDetailFieldValue(entry, 58853, "", null);
			}
			else if (fieldName == "xx_Email1_Description")
			{
				String s = m_MaAcctObject.Email_1_Desc;
				entry.EmailAddress1Description.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.EmailAddress1Description);
			}
			else if (fieldName == "xx_Email2_Description")
			{
				String s = m_MaAcctObject.Email_2_Desc;
				entry.EmailAddress2Description.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.EmailAddress2Description);
			}
			else if (fieldName == "xx_Email3_Description")
			{
				String s = m_MaAcctObject.Email_3_Desc;
				entry.EmailAddress3Description.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.EmailAddress3Description);
			}
			else if (fieldName == "First")
			{
				// The record type that StringLookup.GetString(17502) returns has no first name and
				// gives "". Individuals and both contact record types read First_Name.
				if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17502)))
				{
					returnString = "";
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17504)))
				{
					String s = m_MaAcctObject.First_Name;
					(entry as Individual).FirstName.m_sValue = s;
					returnString = GetFieldDisplayValue( (entry as Individual).FirstName);
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32361)) ||
						0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32364)))
				{
					String s = m_MaAcctObject.First_Name;
					(entry as Contact).FirstName.m_sValue = s;
					returnString = GetFieldDisplayValue( (entry as Contact).FirstName);
				}
			}
			else if (fieldName == "xx_ClientId")
			{
				String s = m_MaAcctObject.Client_Id;
				entry.ClientId.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.ClientId);
			}
			else if (fieldName == "LastModifyDate")
			{
				entry.LastModifyDate.ValueNoCheck = m_MaAcctObject.Last_Modify_Date;
				returnString =GetFieldDisplayValue( entry.LastModifyDate);
			}
			else if (fieldName == "Last")
			{
				if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17502)))
				{
					returnString = "";
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17504)))
				{
					// The last name comes from the Name column, which the xx_Client_Company_Name
					// branch also reads for the record type from StringLookup.GetString(17502).
					String s = m_MaAcctObject.Name;
					(entry as Individual).LastName.m_sValue = s;
					returnString = GetFieldDisplayValue( (entry as Individual).LastName);
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32361))
					|| 0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32364)))
				{
					String s = m_MaAcctObject.Name;
					(entry as Contact).LastName.m_sValue = s;
					returnString = GetFieldDisplayValue( (entry as Contact).LastName);
				}
			}
			else if (fieldName == "ModifiedBy")
			{
				String updatedById = User.GetUserKeyFromId(m_MaAcctObject.Updated_By_Id);
				entry.ModifiedBy.m_sValue = updatedById;
				returnString = GetFieldDisplayValue( entry.ModifiedBy);
			}
			else if (fieldName == "xx_Client_Suffix")
			{
				if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17502)))
				{
					returnString = "";
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17504)))
				{
					String sSuffix = m_MaAcctObject.Mr_Ms;
					(entry as Individual).MrMs.m_sValue = sSuffix;
					returnString = GetFieldDisplayValue( (entry as Individual).MrMs);
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32361))
					|| 0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32364)))
				{
					String sSuffix = m_MaAcctObject.Mr_Ms;
					(entry as Contact).MrMs.m_sValue = sSuffix;
					returnString = GetFieldDisplayValue( (entry as Contact).MrMs);
				}
			}
			else if (fieldName == "xx_Phone1_Number")
			{
				// Each phone branch copies one account column into the matching entry field, then
				// formats it.
				String s = m_MaAcctObject.Phone_1;
				entry.Phone1.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone1);
			}
			else if (fieldName == "xx_Phone1_TypeId")
			{
				String s = m_MaAcctObject.Phone_1_Desc;
				entry.Phone1Description.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone1Description);
			}
			else if (fieldName == "xx_Phone1_Ext")
			{
				String s = m_MaAcctObject.Phone_1_Extension;
				entry.Phone1Extension.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone1Extension);
			}
			else if (fieldName == "xx_Phone2_Number")
			{
				String s = m_MaAcctObject.Phone_2;
				entry.Phone2.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone2);
			}
			else if (fieldName == "xx_Phone2_TypeId")
			{
				String s = m_MaAcctObject.Phone_2_Desc;
				entry.Phone2Description.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone2Description);
			}
			else if (fieldName == "xx_Phone2_Ext")
			{
				String s = m_MaAcctObject.Phone_2_Extension;
				entry.Phone2Extension.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone2Extension);
			}
			else if (fieldName == "xx_Phone3_Number")
			{
				String s = m_MaAcctObject.Phone_3;
				entry.Phone3.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone3);
			}
			else if (fieldName == "xx_Phone3_TypeId")
			{
				String s = m_MaAcctObject.Phone_3_Desc;
				entry.Phone3Description.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone3Description);
			}
			else if (fieldName == "xx_Phone3_Ext")
			{
				String s = m_MaAcctObject.Phone_3_Extension;
				entry.Phone3Extension.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone3Extension);
			}
			else if (fieldName == "xx_Phone4_Number")
			{
				String s = m_MaAcctObject.Phone_4;
				entry.Phone4.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone4);
			}
			else if (fieldName == "xx_Phone4_TypeId")
			{
				String s = m_MaAcctObject.Phone_4_Desc;
				entry.Phone4Description.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone4Description);
			}
			else if (fieldName == "xx_Phone4_Ext")
			{
				String s = m_MaAcctObject.Phone_4_Extension;
				entry.Phone4Extension.m_sValue = s;
				returnString = GetFieldDisplayValue( entry.Phone4Extension);
			}
			else if (fieldName == "xx_Client_Title")
			{
				if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17502)))
				{
					returnString = "";
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17504)))
				{
					String title = m_MaAcctObject.Title;
					(entry as Individual).Position.m_sValue = title;
					returnString = GetFieldDisplayValue( (entry as Individual).Position);
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32361))
					|| 0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32364))) 
				{
					String title = m_MaAcctObject.Title;
					(entry as Contact).Position.m_sValue = title;
					returnString = GetFieldDisplayValue((entry as Contact).Position);
				}
			}
			else if(fieldName == "xx_ReportsTo")
			{
				// Only the two contact record types with Reports_To_Contact_Number above zero get
				// a value. A number of 0 or less, or any other record type, gives "".
				if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17502)))
				{
					returnString = "";
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17504)))
				{
					returnString = "";
				}
				else if ((0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32361)) 
								|| 0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32364))) 
							   && m_MaAcctObject.Reports_To_Contact_Number > 0)
				{
					MxKey thekey = new MxKey();
					thekey.ObjectName = MxKey.OBJECT_AB_CONTACT;
					// The key value is the client id, MxKey.SEPARATOR, and the contact number as
					// text; for Reports_To_Contact_Number 3, the value ends with MxKey.SEPARATOR
					// followed by "3".
					thekey.Value = m_MaAcctObject.Client_Id + MxKey.SEPARATOR + (m_MaAcctObject.Reports_To_Contact_Number).ToString();
					String key = thekey.ToString();
					(entry as Contact).ReportsTo.m_sValue = key;
					returnString = GetFieldDisplayValue((entry as Contact).ReportsTo);
				}
			}
			else if (fieldName == "xx_Salutation")
			{
				if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17502)))
				{
					returnString = "";
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17504)))
				{
					String sSalutation = m_MaAcctObject.Salutation;
					(entry as Individual).Salutation.m_sValue = sSalutation;
					returnString = GetFieldDisplayValue( (entry as Individual).Salutation);
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32361))
					|| 0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32364)))
				{
					String sSalutation = m_MaAcctObject.Salutation;
					(entry as Contact).Salutation.m_sValue = sSalutation;
					returnString = GetFieldDisplayValue( (entry as Contact).Salutation);
				}
			}
			else if (fieldName == "xx_Client_State")
			{
				returnString = entry.CurrentAddress.StateProvince.m_sValue;
			}
			else if (fieldName == "xx_Client_Territory")
			{
				if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17502)))
				{
					// The territory id is converted to a territory key before display. The contact
					// record types have no territory and give "".
					String s = Territory.ConvertToTerritoryKey(m_MaAcctObject.Territory_Id);
					(entry as Company).Territory.m_sValue = s;
					returnString = GetFieldDisplayValue((entry as Company).Territory);
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17504)))
				{
					String s = Territory.ConvertToTerritoryKey(m_MaAcctObject.Territory_Id);
					(entry as Individual).Territory.m_sValue = s;
					returnString = GetFieldDisplayValue((entry as Individual).Territory);
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32361))
					|| 0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32364)))
				{
					returnString = "";
				}
			}
			else if (fieldName == "xx_Client_TerritoryStatus")
			{
				if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17502)))
				{
					// Territory status is an integer, so it goes into m_iValue rather than
					// m_sValue.
					int iStatus = m_MaAcctObject.Territory_Status;
					(entry as Company).TerritoryStatus.m_iValue = iStatus;
					returnString = GetFieldDisplayValue((entry as Company).TerritoryStatus);
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(17504)))
				{
					int iStatus = m_MaAcctObject.Territory_Status;
					(entry as Individual).TerritoryStatus.m_iValue = iStatus;
					returnString = GetFieldDisplayValue((entry as Individual).TerritoryStatus);
				}
				else if(0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32361))
					|| 0 == m_MaAcctObject.Record_Type.CompareTo(StringLookup.GetString(32364))) 
				{
					returnString ="";
				}
			}
			else if (fieldName == StringLookup.GetString(24115))
			{
				// The field name comes from StringLookup.GetString(24115); the value comes from
				// the entry's detail row of type 58851, or "" when that row is missing.
				returnString =  GetDetailFieldValue(entry, 58851, "", null);
			}
			else if (fieldName == "ZipCode")
			{
				returnString = entry.CurrentAddress.ZipCode.m_sValue;
			}
			// Returns "" for an unknown field name and for any branch whose record-type checks all
			// failed.
			return returnString;
		}

    /// <summary>
    /// Passes a null fieldValue, so every field is read from the loaded account row.
    /// </summary>
    public String GetAbEntryFieldValue(AbEntry entry, String fieldName)
    {
      return GetAbEntryFieldValue(entry, fieldName, null);
    }
    public void SetConfigSettingAccess(ConfigSettingAccess cfgAccess)
    {
      m_cfgSettingAccess = cfgAccess;
    }

		/// <summary>
		/// Turns ids of the form "data machine id, ListSeparator.Tilda, sequence number" into a
		/// search filter that matches the corresponding records. If no id resolves, it builds a
		/// per-type default filter instead. An entity type other than the three handled ones
		/// resolves no keys and returns "".
		/// </summary>
		private String BuildSearchFilter(String sEntityType, ArrayList entityIdArray)
		{
			String returnString = "";
			ArrayList keyArray = new ArrayList();

      OpportunityAccess opportunity = null;
      CSCaseAccess inquiry = null;

      // Only the access object needed for this entity type is created; the other stays null.
      if (0 == sEntityType.CompareTo(MaConstants.TABLE_OPP))
      {
        opportunity = new OpportunityAccess(m_pMaHost, m_sLoginString);
      }
      else if (0 == sEntityType.CompareTo(MaConstants.TABLE_INQUIRY))
      {
        inquiry = new CSCaseAccess(m_pMaHost, m_sLoginString);
      }

			foreach(Object objId in entityIdArray)
			{
				try
				{
					// An id with fewer than two parts, or a part that is not a valid Int64,
					// throws. The empty catch below swallows it, so that id is silently skipped.
					String[] ids = objId.ToString().Split(ListSeparator.Tilda.ToCharArray());
					long lDataMachineId = Int64.Parse(ids[0]);
					long lSequenceNumber = Int64.Parse(ids[1]);
					String sKey = "";
          if (0 == sEntityType.CompareTo(MaConstants.TABLE_ENTITY))
          {
            sKey = ReadAbEntryKeyFromIds(lDataMachineId, lSequenceNumber);
          }
          else if (0 == sEntityType.CompareTo(MaConstants.TABLE_OPP))
          {
            sKey = opportunity.ReadOpportunityKeyFromIds(lDataMachineId, lSequenceNumber);
          }
          else if (0 == sEntityType.CompareTo(MaConstants.TABLE_INQUIRY))
          {
            sKey = inquiry.ReadCSCaseKeyFromIds(lDataMachineId, lSequenceNumber);
          }

					// Ids whose lookup returns an empty key are skipped, as if they were
					// unresolvable.
					if(sKey.Length > 0)
						keyArray.Add(sKey);
				}
				catch(Exception)
				{
				}
			}

			// With no keys left, the filter falls back to a fixed per-type condition: ENTITY
			// matches on type and status; OPP and INQUIRY both compare
			// FIELD_OPP_OPPORTUNITY_NUMBER_ID with the default name.
			if(keyArray.Count == 0)
			{
        if (0 == sEntityType.CompareTo(MaConstants.TABLE_ENTITY))
        {
          returnString = MxSearchString.MakeAND(MxSearchString.MakeEQ(MaConstants.FIELD_OD_TYPE_ID, MxSearchString.OD_ENTITY_CONTACT_TRUE),
            MxSearchString.MakeEQ(MaConstants.FIELD_AB_RHCR_STATUS_ID, MxSearchString.AB_CRS_ACTIVE));
        }
        else if (0 == sEntityType.CompareTo(MaConstants.TABLE_OPP))
        {
          returnString = MxSearchString.MakeEQ(MaConstants.FIELD_OPP_OPPORTUNITY_NUMBER_ID, MxSearchString.OPP_OPPORTUNITY_NAME_DEFAULT);
        }
        else if (0 == sEntityType.CompareTo(MaConstants.TABLE_INQUIRY))
        {
          returnString = MxSearchString.MakeEQ(MaConstants.FIELD_OPP_OPPORTUNITY_NUMBER_ID, MxSearchString.OPP_OPPORTUNITY_NAME_DEFAULT);
        }
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				foreach(Object objKey in keyArray)
				{
					sb.Append(MxSearchString.MakeKEY(objKey.ToString()));
					sb.Append(StringLookup.GetString(23065));
				}
				// Each key is followed by the separator from StringLookup.GetString(23065). Trim
				// then removes those characters from both ends, so the OR receives the keys with
				// separators between them only.
				returnString = MxSearchString.MakeOR(sb.ToString().Trim(StringLookup.GetString(23065).ToCharArray()));
			}

			return returnString;
		}

		/// <summary>
		/// For a contact key, the rows in notes and letters that point to that contact have their
		/// Contact_Number set to 0. Keys for other object types, and a contact number of 0, leave
		/// everything unchanged.
		/// </summary>
		private void DeleteContactNotesAndLetters(String keyStr)
		{
			MxKey aMxKey = new MxKey(keyStr);
			if(!aMxKey.IsForObject(MxKey.OBJECT_AB_CONTACT) && !aMxKey.IsForObject(MxKey.OBJECT_ANY))
				return;

			String clientId = aMxKey.Value1;
			// int.Parse runs outside the try blocks, so a non-numeric second key value throws to
			// the caller.
			int contactNumber = int.Parse(aMxKey.Value2);
			if(0 != contactNumber)
			{
				try
				{
					BridaTix.INotes notes = m_pMaHost.CreateObject(BridaTix.MaModuleNames.NOTES, 
						m_sLoginString) as BridaTix.INotes;

					// Clear runs before setting Client_Id and Contact_Number, so only those two
					// columns select the rows.
					notes.Clear();
					notes.SkipBlobs = false;
					notes.Client_Id = clientId;
					notes.Contact_Number = contactNumber;
					if(notes.Select(0))
					{
						do
						{
							// Each selected row has its contact number set to 0 and is written
							// back while the select is still open.
							notes.Contact_Number = 0;
							notes.Update();
						} while(notes.GetNext());
						notes.EndSelect();
					}

					notes.Clear();
          MxAccess.ReleaseComObject(notes);
				}
				catch(Exception)
				{
				}

				// Letters are handled in their own try block, so they are still processed when the
				// notes step throws.
				try
				{
					BridaTix.ILetters letters = m_pMaHost.CreateObject(BridaTix.MaModuleNames.LETTERS, 
						m_sLoginString) as BridaTix.ILetters;

					letters.Clear();
					letters.SkipBlobs = false;
					letters.Client_Id = clientId;
					letters.Contact_Number = contactNumber;
					if(letters.Select(0))
					{
						do
						{
							letters.Contact_Number = 0;
							letters.Update();
						} while(letters.GetNext());
						letters.EndSelect();
					}

					letters.Clear();
          MxAccess.ReleaseComObject(letters);
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// Loads CurrentAddress from m_MaAcctObject and, when cleanMode is true, calls
		/// PopulateDefaultsMax61 before the address fields are appended to the entry's FieldList.
		/// Calling it twice on one entry appends the address fields twice.
		/// </summary>
		private void CopyAddressFields(AbEntry aMxEntry, bool cleanMode)
		{
			aMxEntry.CurrentAddress.FromAccountObject(m_MaAcctObject);

        if (cleanMode)
          aMxEntry.PopulateDefaultsMax61(m_pMaHost, m_sLoginString, fieldNamesResource);

			foreach(Object tempField in (aMxEntry.CurrentAddress.FieldList))
			{	
				aMxEntry.FieldList.Add(tempField as MxField);
			}
		}
    /// <summary>
    /// Always uses clean mode, so defaults are populated.
    /// </summary>
    private void CopyAllAddressFields(AbEntry aMxEntry)
    {
      CopyAddressFields(aMxEntry, true);
    }

		/// <summary>
		/// Writes detail rows for the email address flags in indec. An indec of 0 returns before
		/// any host object is created.
		/// </summary>
		private void SaveEmailDetail(int indec, bool flag, AbEntry aMxEntry)
		{
			if(0 == indec)
				return;

			BridaTix.IDetail aMxDetail = m_pMaHost.CreateObject(
				BridaTix.MaModuleNames.DETAIL, 
				m_sLoginString) as BridaTix.IDetail;

			// Only the lowest bit is tested: indec 3 gives 3 & 1 = 1 and writes EmailAddress1 as
			// detail type 58850. indec 2 gives 0, so it writes nothing, but still creates and
			// releases the detail object.
			int temp = indec & 1;
			if (1 == temp)
			{
				aMxDetail.Clear();
				aMxDetail.Client_Id = aMxEntry.ClientId.m_sValue; 
				aMxDetail.Contact_Number = aMxEntry.ContactNumber.m_iValue;
				aMxDetail.Type_Id = 58850;
				aMxDetail.AlphaNumericCol = aMxEntry.EmailAddress1.m_sValue;
				// Tries Update first and falls back to Insert only when Update reports failure, so
				// an existing row is overwritten rather than duplicated.
				if(!aMxDetail.Update())
					aMxDetail.Insert();
			}
      MxAccess.ReleaseComObject(aMxDetail);
		}

		/// <summary>
		/// Copies the notes found under this database's responsible-role key onto the record
		/// identified by key. Each note whose Type is 0 is inserted as a new note, with ClientId
		/// set to key and ContactNumber set to noteType. Any exception ends the loop, and notes not
		/// yet copied are skipped.
		/// </summary>
		private void SaveNotes(String key, int noteType)
		{
			Note newNote;

			String myDataMC = ReadMyDataMachineId();

			MxKey newKey = new MxKey();
			newKey.ObjectName = MxKey.OBJECT_ANY;
			newKey.Value = MxKey.OBJECT_ROLE + MxKey.SEPARATOR + myDataMC.ToUpper() + MxKey.SEPARATOR + MaConstants.ROLE_RESPONSIBLE;

			DateTime now = GetCurrentDateTime();

			// The time is formatted once with the invariant culture, so every copied note gets the
			// same timestamp text whatever the current culture.
			String dateTimeStr = now.ToString(MxDateTime.MxDateTimePattern, 
				System.Globalization.DateTimeFormatInfo.InvariantInfo);

			NoteAccess noteAccess = new NoteAccess(m_pMaHost, m_sLoginString);
			noteAccess.m_oObjectCulture = m_oObjectCulture;	
			
			try
			{
				IList noteList = noteAccess.ReadList(MxSearchString.MakeKEY(newKey.ToString()));
				foreach(Object obj in noteList)
				{
					newNote = obj as Note;

					// Reset client id and contactNumber.
					int myNoteType = newNote.Type.m_iValue;
					// Only notes with Type 0 are copied; all others are left out.
					if (0 == myNoteType)
					{
						newNote.ClientId.m_sValue = key;
						newNote.ContactNumber.m_iValue = noteType;
						newNote.DateTime.ValueNoCheck = dateTimeStr;

						noteAccess.Insert(newNote);
					}
				}
			}
			catch(Exception)
			{
			}
		}
		/// <summary>
		/// The text of the entry's detail row of type iTypeId, or sDefault when it has none.
		/// pDetail is used when given, otherwise a detail object is created for the call.
		/// </summary>
		private String GetDetailFieldValue(AbEntry entry, int iTypeId, String sDefault, BridaTix.IDetail pDetail)
		{
			String returnString = sDefault;
			// The caller's detail object is reused when one is given; otherwise one is created for
			// this call.
			BridaTix.IDetail detail = pDetail ?? m_pMaHost.CreateObject(ar.coe(82899), m_sLoginString) as BridaTix.IDetail;
			detail.Clear();
			detail.Client_Id = entry.ClientId.m_sValue;
			detail.Contact_Number = entry.ContactNumber.m_iValue;
			detail.Type_Id = iTypeId;
			if (detail.Select(1))
			{
				returnString = detail.AlphaNumericCol;
				detail.EndSelect();
			}
			// Only a detail object created here is released; one passed in stays with the caller.
			if (pDetail == null)
				MxAccess.ReleaseComObject(detail);
			return returnString;
		}

		/// <summary>The data machine id of this database, as text.</summary>
		private String ReadMyDataMachineId()
		{
			String myDataMC = "";
			// When Select finds no row, the method returns "". SaveNotes then builds its role key
			// with an empty data machine segment.
			ISystem vSYS = this.m_pMaHost.CreateObject(MxConstants.ACCESS_LIB_ID + MxConstants.SYSTEM_ACCE, this.m_sLoginString) as ISystem;
			vSYS.Clear();
			if (vSYS.Select(1))
			{
				myDataMC = Convert.ToString(vSYS.Data_Machine_Id);
				vSYS.EndSelect();
			}
			MxAccess.ReleaseComObject(vSYS);
			return myDataMC;
		}
	}
}
