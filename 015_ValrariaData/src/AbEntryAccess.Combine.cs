using Valraria.SharedUtilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	public partial class AbEntryAccess : global::Valraria.Data.MxAbAccess
	{
		public string CombineEntries(ArrayList sourceKeys, string targetKey, [MarshalAs(UnmanagedType.U1)] bool copyAddress, [MarshalAs(UnmanagedType.U1)] bool deleteSourceEntry, [MarshalAs(UnmanagedType.U1)] bool isContactOfCompInd, [MarshalAs(UnmanagedType.U1)] bool isDuplicate, ArrayList options)
		{
			// Only the first row of the target lookup is used. If it comes back empty while
			// sourceKeys is non-empty, the indexing below throws.
			AbEntryList abEntryList = this.ReadList(MxSearchString.MakeKEY(targetKey), 0);
			Company company = new global::Valraria.Data.Company();
			global::Valraria.Data.Individual individual = new global::Valraria.Data.Individual();
			Contact contact = new global::Valraria.Data.Contact();
			Company company2 = new global::Valraria.Data.Company();
			global::Valraria.Data.Individual individual2 = new global::Valraria.Data.Individual();
			Contact contact2 = new global::Valraria.Data.Contact();
			AbEntry abEntry = new global::Valraria.Data.AbEntry();
			bool flag = true;
			bool flag2 = true;
			bool flag4 = true;
			bool flag5 = true;
			bool isCopySub = true;
			bool isCreateSub = true;
			// With isDuplicate and a non-null options list, every section starts off and only the
			// named ones are switched back on. Matching is by upper-cased text, so "Sales" and
			// "SALES" both enable the sales section; unknown names are ignored. isCreateSub is
			// never cleared, so that step always runs.
			if (isDuplicate && options != null)
			{
				flag = false;
				flag2 = false;
				flag4 = false;
				flag5 = false;
				isCopySub = false;
				foreach (object obj in options)
				{
					string text = (string)obj;
					if (text.ToUpper() == "SALES")
					{
						flag = true;
					}
					else if (text.ToUpper() == "CUSTOMER SERVICE/HELP DESK")
					{
						flag2 = true;
					}
					else if (text.ToUpper() == "ADDRESS")
					{
						flag4 = true;
					}
					else if (text.ToUpper() == "CONTACT PROFILE")
					{
						flag5 = true;
					}
					else if (text.ToUpper() == "ACCESS RIGHT")
					{
						isCopySub = true;
					}
				}
			}
			if (sourceKeys.Count > 0)
			{
				// The target entry's concrete type picks which merge branch runs; sources must
				// share it exactly or the loop throws before anything is written for that source.
				if (abEntryList[0].GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					company = (abEntryList[0] as global::Valraria.Data.Company);
				}
				else if (abEntryList[0].GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					individual = (abEntryList[0] as global::Valraria.Data.Individual);
				}
				else if (abEntryList[0].GetType().Equals(typeof(Contact)))
				{
					contact = (abEntryList[0] as Contact);
				}
				foreach (object obj2 in sourceKeys)
				{
					string text2 = (string)obj2;
					global::Valraria.Data.AbEntryList abEntryList2 = this.ReadList(MxSearchString.MakeKEY(text2), 0);
					// A source key that reads no rows is skipped silently; nothing moves for it
					// and it is not deleted.
					if (abEntryList2.Count > 0 && abEntryList.Count > 0)
					{
						if (!abEntryList2[0].GetType().Equals(abEntryList[0].GetType()))
						{
							throw new Exception("Entry type mismatch. One entry is contact; the other entry isn't contact.");
						}
						if (abEntryList[0].GetType().Equals(typeof(global::Valraria.Data.Company)))
						{
							company2 = (abEntryList2[0] as global::Valraria.Data.Company);
							this.MergeEmptyFields(company, company2, false);
							if (copyAddress)
							{
								this.MergeAddresses(company, company2, false, isDuplicate);
							}
							this.MergeEmailUdfs(company, company2, false);
							abEntry = company;
						}
						else if (abEntryList[0].GetType().Equals(typeof(global::Valraria.Data.Individual)))
						{
							individual2 = (abEntryList2[0] as global::Valraria.Data.Individual);
							this.MergeEmptyFields(individual, individual2, false);
							if (copyAddress)
							{
								this.MergeAddresses(individual, individual2, false, isDuplicate);
							}
							this.MergeEmailUdfs(individual, individual2, false);
							abEntry = individual;
						}
						else if (abEntryList[0].GetType().Equals(typeof(Contact)))
						{
							// Merging contacts forces the contact branch for cases and
							// opportunities below, whatever the caller passed.
							isContactOfCompInd = true;
							contact2 = (abEntryList2[0] as Contact);
							this.MergeEmptyFields(contact, contact2, false);
							if (copyAddress)
							{
								this.MergeAddresses(contact, contact2, false, isDuplicate);
							}
							this.MergeEmailUdfs(contact, contact2, false);
							abEntry = contact;
						}
						this.CopyUdfFields(text2, targetKey, "from", false, false);
						this.CopyUdfFields(text2, targetKey, "to", false, false);
						// The merged field values are saved before the related records move, so
						// those steps see the filled-in target.
						this.Update(abEntry);
						if (isCopySub)
						{
							// ClientId and ContactNumber are read again before each call so each
							// one gets the target's current values.
							string key = abEntry.ClientId.m_sValue;
							int value = abEntry.ContactNumber.m_iValue;
							this.CopyAppointments(text2, targetKey, key, value, false, false);
							string key2 = abEntry.ClientId.m_sValue;
							int value2 = abEntry.ContactNumber.m_iValue;
							this.CopyTasks(text2, targetKey, key2, value2, false, false);
							string key3 = abEntry.ClientId.m_sValue;
							int value3 = abEntry.ContactNumber.m_iValue;
							this.CopyActionPlanAppointments(text2, targetKey, key3, value3, false, false);
						}
						if (flag5)
						{
							this.CopyActivity(text2, targetKey, false);
						}
						// This step runs only when merging duplicates, separate from the option
						// flags.
						if (isDuplicate)
						{
							this.CopyOpportunity(text2, targetKey, false);
						}
						if (flag4)
						{
							this.CopyNote(text2, targetKey, "", false);
						}
						if (!isContactOfCompInd)
						{
							if (flag2)
							{
								this.CopyCSCases(text2, targetKey, false, options, true, isDuplicate);
							}
							if (flag)
							{
								this.CopyOpportunities(text2, targetKey, false, options, false, isDuplicate);
								this.CopyContactOppLink(text2, targetKey);
							}
						}
						else
						{
							if (flag2)
							{
								this.CopyContactLinks(text2, targetKey);
							}
							if (flag)
							{
								this.CopyContactOpportunity(text2, targetKey);
								this.CopyContactOppLink(text2, targetKey);
							}
						}
						if (isCreateSub)
						{
							this.CopyCustomChildren(text2, targetKey, false);
						}
						this.CopyRelatedEntries(text2, targetKey, false);
						this.CopyFavoriteListEntries(text2, targetKey, false);
						// deleteSourceEntry reaches only this call; every other step passes false,
						// so the source stays until this point.
						this.CopyCampaignMembers(text2, targetKey, deleteSourceEntry);
						this.CopySavedQuotes(text2, targetKey);
					}
				}
				// Returns the target's key in its own type's format, or an empty string when
				// sourceKeys is empty or the target type is none of the three.
				if (abEntryList[0].GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					return (abEntryList[0] as global::Valraria.Data.Company).m_key.ToString();
				}
				if (abEntryList[0].GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return (abEntryList[0] as global::Valraria.Data.Individual).m_key.ToString();
				}
				if (abEntryList[0].GetType().Equals(typeof(Contact)))
				{
					return (abEntryList[0] as Contact).m_key.ToString();
				}
			}
			return "";
		}

		/// <summary>
		/// Copies each field from abEntry2 into abEntry1 only when abEntry1's value is empty, so
		/// the target's existing data always wins. Fields the type lacks are skipped. Changes stay
		/// in memory except the account manager list, which is written at once. doUpdate is not
		/// read here.
		/// </summary>
		internal void MergeEmptyFields(AbEntry abEntry1, AbEntry abEntry2, [MarshalAs(UnmanagedType.U1)] bool doUpdate)
		{
			// For a Company the source title comes from FieldViewValue using this.m_oObjectCulture; for
			// Individual and Contact the raw CompanyName is copied. GetEntryFieldText returns ""
			// for a Contact title, so a contact's CompanyName is always overwritten.
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "Title")))
			{
				if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					(abEntry1 as global::Valraria.Data.Company).CompanyName.m_sValue = (abEntry2 as global::Valraria.Data.Company).FieldViewValue("Title", this.m_oObjectCulture).ToString();
				}
				else if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(abEntry1 as global::Valraria.Data.Individual).CompanyName.m_sValue = (abEntry2 as global::Valraria.Data.Individual).CompanyName.m_sValue;
				}
				else if (abEntry1.GetType().Equals(typeof(Contact)))
				{
					(abEntry1 as Contact).CompanyName.m_sValue = (abEntry2 as Contact).CompanyName.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "FirstName")))
			{
				if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(abEntry1 as global::Valraria.Data.Individual).FirstName.m_sValue = (abEntry2 as global::Valraria.Data.Individual).FirstName.m_sValue;
				}
				else if (abEntry1.GetType().Equals(typeof(Contact)))
				{
					(abEntry1 as Contact).FirstName.m_sValue = (abEntry2 as Contact).FirstName.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "LastName")))
			{
				if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(abEntry1 as global::Valraria.Data.Individual).LastName.m_sValue = (abEntry2 as global::Valraria.Data.Individual).LastName.m_sValue;
				}
				else if (abEntry1.GetType().Equals(typeof(Contact)))
				{
					(abEntry1 as Contact).LastName.m_sValue = (abEntry2 as Contact).LastName.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "MiddleName")))
			{
				if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(abEntry1 as global::Valraria.Data.Individual).MiddleName.m_sValue = (abEntry2 as global::Valraria.Data.Individual).MiddleName.m_sValue;
				}
				else if (abEntry1.GetType().Equals(typeof(Contact)))
				{
					(abEntry1 as Contact).MiddleName.m_sValue = (abEntry2 as Contact).MiddleName.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "MrMs")))
			{
				if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(abEntry1 as global::Valraria.Data.Individual).MrMs.m_sValue = (abEntry2 as global::Valraria.Data.Individual).MrMs.m_sValue;
				}
				else if (abEntry1.GetType().Equals(typeof(Contact)))
				{
					(abEntry1 as Contact).MrMs.m_sValue = (abEntry2 as Contact).MrMs.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "Position")))
			{
				if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(abEntry1 as global::Valraria.Data.Individual).Position.m_sValue = (abEntry2 as global::Valraria.Data.Individual).Position.m_sValue;
				}
				else if (abEntry1.GetType().Equals(typeof(Contact)))
				{
					(abEntry1 as Contact).Position.m_sValue = (abEntry2 as Contact).Position.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "ReportsTo")) && abEntry1.GetType().Equals(typeof(Contact)))
			{
				(abEntry1 as Contact).ReportsTo.m_sValue = (abEntry2 as Contact).ReportsTo.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "Salutation")))
			{
				if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(abEntry1 as global::Valraria.Data.Individual).Salutation.m_sValue = (abEntry2 as global::Valraria.Data.Individual).Salutation.m_sValue;
				}
				else if (abEntry1.GetType().Equals(typeof(Contact)))
				{
					(abEntry1 as Contact).Salutation.m_sValue = (abEntry2 as Contact).Salutation.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "Territory")))
			{
				if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					(abEntry1 as global::Valraria.Data.Company).Territory.m_sValue = (abEntry2 as global::Valraria.Data.Company).Territory.m_sValue;
				}
				else if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(abEntry1 as global::Valraria.Data.Individual).Territory.m_sValue = (abEntry2 as global::Valraria.Data.Individual).Territory.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "TerritoryStatus")))
			{
				if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					(abEntry1 as global::Valraria.Data.Company).TerritoryStatus.m_iValue = (abEntry2 as global::Valraria.Data.Company).TerritoryStatus.m_iValue;
				}
				else if (abEntry1.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(abEntry1 as global::Valraria.Data.Individual).TerritoryStatus.m_iValue = (abEntry2 as global::Valraria.Data.Individual).TerritoryStatus.m_iValue;
				}
			}
			// Number, description and extension move together, keyed on the number alone, so a
			// target with an empty number loses its own description and extension.
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "Phone1")))
			{
				abEntry1.Phone1.m_sValue = abEntry2.Phone1.m_sValue;
				abEntry1.Phone1Description.m_sValue = abEntry2.Phone1Description.m_sValue;
				abEntry1.Phone1Extension.m_sValue = abEntry2.Phone1Extension.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "Phone2")))
			{
				abEntry1.Phone2.m_sValue = abEntry2.Phone2.m_sValue;
				abEntry1.Phone2Description.m_sValue = abEntry2.Phone2Description.m_sValue;
				abEntry1.Phone2Extension.m_sValue = abEntry2.Phone2Extension.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "Phone3")))
			{
				abEntry1.Phone3.m_sValue = abEntry2.Phone3.m_sValue;
				abEntry1.Phone3Description.m_sValue = abEntry2.Phone3Description.m_sValue;
				abEntry1.Phone3Extension.m_sValue = abEntry2.Phone3Extension.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "Phone4")))
			{
				abEntry1.Phone4.m_sValue = abEntry2.Phone4.m_sValue;
				abEntry1.Phone4Description.m_sValue = abEntry2.Phone4Description.m_sValue;
				abEntry1.Phone4Extension.m_sValue = abEntry2.Phone4Extension.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "Department")))
			{
				abEntry1.Department.m_sValue = abEntry2.Department.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(abEntry1, "Division")))
			{
				abEntry1.Division.m_sValue = abEntry2.Division.m_sValue;
			}
			// Lead status is tested through its lookup value, not the raw integer.
			if (string.IsNullOrEmpty(this.GetAbEntryFieldValue(abEntry1, "LeadStatusLookup", null)))
			{
				abEntry1.LeadStatus.m_iValue = abEntry2.LeadStatus.m_iValue;
			}
			string text = this.GetEntryFieldText(abEntry1, "Owner");
			// "sysUnassigned" counts as empty, so an unassigned target takes the source's owner.
			if (string.IsNullOrEmpty(text) || text == "sysUnassigned")
			{
				abEntry1.Owner.m_sValue = abEntry2.Owner.m_sValue;
			}
			string text2 = this.GetEntryFieldText(abEntry1, "ReadAccess");
			if (string.IsNullOrEmpty(text2) || text2 == "sysUnassigned")
			{
				abEntry1.ReadAccess.m_sValue = abEntry2.ReadAccess.m_sValue;
			}
			// The account managers are combined: the target's come first, then each source manager
			// not already present, in source order. For example, [A,B] and [B,C] give [A,B,C].
			List<string> list = this.ReadAccountManagers(abEntry1);
			foreach (object obj in this.ReadAccountManagers(abEntry2))
			{
				string item = (string)obj;
				if (!list.Contains(item))
				{
					list.Add(item);
				}
			}
			string accountManagerValue = global::Valraria.Data.AbEntry.GetAccountManagerValue(list);
			abEntry1.AccountManager.m_sValue = accountManagerValue;
			this.UpdateAccountManagers(abEntry1.m_key.ToString(), list);
		}

		/// <summary>
		/// Moves every address of abEntry2 onto abEntry1 by rewriting its owner keys, and skips one
		/// that matches a target address on all six lines. Any exception stops the rest of the loop
		/// and is passed on to the caller.
		/// </summary>
		internal void MergeAddresses(AbEntry abEntry1, AbEntry abEntry2, [MarshalAs(UnmanagedType.U1)] bool doCopy, [MarshalAs(UnmanagedType.U1)] bool isDuplicate)
		{
			AddressAccess addressAccess = new AddressAccess(this.m_pMaHost, this.m_sLoginString);
			addressAccess.m_oObjectCulture = this.m_oObjectCulture;
			AddressList sourceAddresses = addressAccess.ReadList(MxSearchString.MakeKEY(abEntry2.m_key.ToString()), 0);
			AddressList targetAddresses = addressAccess.ReadList(MxSearchString.MakeKEY(abEntry1.m_key.ToString()), 0);
			if (sourceAddresses.Count > 0)
			{
				try
				{
					Address currentAddress = null;
					for (int i = 0; i < sourceAddresses.Count; i++)
					{
						Address address = sourceAddresses[i];
						string sourceAddressKey = address.Key;
						MxKey targetEntryKey = new MxKey(abEntry1.Key);
						address.ClientId.m_sValue = targetEntryKey.Value1;
						if (abEntry2.GetType().Equals(typeof(Contact)))
						{
							// Only contacts have a contact number, so it is set from the second
							// part of the target key when the source is a contact, or when an
							// individual merges into a contact.
							address.ContactNumber.m_iValue = Convert.ToInt32(targetEntryKey.Value2);
						}
						else if (abEntry2.GetType().Equals(typeof(global::Valraria.Data.Individual)) && abEntry1.GetType().Equals(typeof(Contact)))
						{
							address.ContactNumber.m_iValue = Convert.ToInt32(new MxKey(abEntry1.Key).Value2);
						}
						// On a normal merge the first address gets a description built from the
						// source's name, so it can be told apart on the target.
						if (i == 0 && !isDuplicate)
						{
							string name = "";
							if (abEntry2.GetType().Equals(typeof(Contact)))
							{
								name = (abEntry2 as Contact).FirstName.m_sValue + ar.coe(23521) + (abEntry2 as Contact).LastName.m_sValue;
							}
							else if (abEntry2.GetType().Equals(typeof(global::Valraria.Data.Company)))
							{
								name = (abEntry2 as global::Valraria.Data.Company).CompanyName.m_sValue;
							}
							else if (abEntry2.GetType().Equals(typeof(global::Valraria.Data.Individual)))
							{
								name = (abEntry2 as global::Valraria.Data.Individual).FirstName.m_sValue + ar.coe(23521) + (abEntry2 as global::Valraria.Data.Individual).LastName.m_sValue;
							}
							if (name.Length > 0)
							{
								address.Description.m_sValue = name + ar.coe(73414);
							}
						}
						bool found = false;
						// An address with all six parts empty is treated as already present, so it
						// is never inserted.
						if (address.AddressLine1.m_sValue.Length == 0 && address.AddressLine2.m_sValue.Length == 0 && address.City.m_sValue.Length == 0 && address.StateProvince.m_sValue.Length == 0 && address.ZipCode.m_sValue.Length == 0 && address.Country.m_sValue.Length == 0)
						{
							found = true;
						}
						else
						{
							foreach (object obj in targetAddresses)
							{
								Address existing = (Address)obj;
								if (existing.AddressLine1.m_sValue == address.AddressLine1.m_sValue && existing.AddressLine2.m_sValue == address.AddressLine2.m_sValue && existing.City.m_sValue == address.City.m_sValue && existing.StateProvince.m_sValue == address.StateProvince.m_sValue && existing.ZipCode.m_sValue == address.ZipCode.m_sValue && existing.Country.m_sValue == address.Country.m_sValue)
								{
									found = true;
									currentAddress = existing;
									break;
								}
							}
							if (!found)
							{
								if (!isDuplicate)
								{
									addressAccess.Insert(address);
									currentAddress = address;
								}
								else if (i != 0)
								{
									addressAccess.Insert(address);
									currentAddress = address;
								}
							}
						}
						// For a contact target, the last matched or inserted address becomes its
						// current address, and the entry is saved each time.
						if (currentAddress != null && abEntry1.GetType().Equals(typeof(Contact)))
						{
							abEntry1.CurrentAddress = currentAddress;
							this.Update(abEntry1, currentAddress.Key);
						}
						// A failed delete is ignored so the rest of the addresses still merge.
						try
						{
							if (doCopy)
							{
								addressAccess.Delete(sourceAddressKey);
							}
						}
						catch (Exception)
						{
						}
					}
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Copies e-mail user fields from abEntry2 to abEntry1 and fills the matching descriptions.
		/// A failure on one field skips only that field.
		/// </summary>
		internal void MergeEmailUdfs(AbEntry abEntry1, AbEntry abEntry2, [MarshalAs(UnmanagedType.U1)] bool doCopy)
		{
			UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
			CultureInfo nq = this.m_oObjectCulture;
			udfAccess.m_oObjectCulture = nq;
			global::Valraria.Data.UdfDefinition udfDefinition = new global::Valraria.Data.UdfDefinition();
			global::Valraria.Data.UdfDefinition udfDefinition2 = new global::Valraria.Data.UdfDefinition();
			string text2 = abEntry2.m_key.ToString();
			global::Valraria.Data.UdfDefinitionList udfDefinitionList = udfAccess.ReadUdfDefinitionAndUdfList(text2, true);
			string text3 = abEntry1.m_key.ToString();
			global::Valraria.Data.UdfDefinitionList udfDefinitionList2 = udfAccess.ReadUdfDefinitionAndUdfList(text3, true);
			IEnumerator enumerator = udfDefinitionList.GetEnumerator();
			while (enumerator.MoveNext())
			{
				object obj = enumerator.Current;
				try
				{
					global::Valraria.Data.UdfDefinition udfDefinition3 = obj as global::Valraria.Data.UdfDefinition;
					global::Valraria.Data.MxField field = udfDefinition3.m_Field;
					global::Valraria.Data.MxField mxField = udfAccess.FindUdfDefinition(udfDefinitionList2, field).m_Field;
					int num = udfDefinition3.m_iTypeId;
					// Only the listed type ids are merged; every other user field is left alone.
					if (num != 58850 && num != 58851 && num != 58852 && num != 58853 && num != 60030 && num != 60031 && num != 57798 && num != 59900)
					{
						continue;
					}
					// The target has no such field, so the source field is inserted under the
					// target key.
					if (mxField == null)
					{
						if (field != null)
						{
							string key = abEntry1.Key;
							string empty = string.Empty;
							udfAccess.Insert(field, key, true, ref empty, false);
							num = udfDefinition3.m_iTypeId;
							// Type 58852 brings description 2 and 58853 brings description 3.
							// Other e-mail types carry no description here.
							if (num != 58852)
							{
								if (num == 58853)
								{
									string sValue = abEntry2.EmailAddress3Description.m_sValue;
									abEntry1.EmailAddress3Description.m_sValue = sValue;
								}
							}
							else
							{
								string sValue2 = abEntry2.EmailAddress2Description.m_sValue;
								abEntry1.EmailAddress2Description.m_sValue = sValue2;
							}
						}
					}
					else
					{
						MxString mxString = mxField as MxString;
						// A target field with a value is kept; only null or empty ones are
						// overwritten and saved.
						if (mxString.m_sValue == null || mxString.m_sValue == "")
						{
							string sValue3 = (field as MxString).m_sValue;
							mxString.m_sValue = sValue3;
							udfAccess.Update(mxField, abEntry1.Key);
							num = udfDefinition3.m_iTypeId;
							if (num != 58852)
							{
								if (num == 58853)
								{
									string sValue4 = abEntry2.EmailAddress3Description.m_sValue;
									abEntry1.EmailAddress3Description.m_sValue = sValue4;
								}
							}
							else
							{
								string sValue5 = abEntry2.EmailAddress2Description.m_sValue;
								abEntry1.EmailAddress2Description.m_sValue = sValue5;
							}
						}
					}
					// Type 58850 also fills the entry's primary e-mail and its description when
					// that field is empty.
					if (udfDefinition3.m_iTypeId == 58850 && string.IsNullOrEmpty(this.GetAbEntryFieldValue(abEntry1, "EmailAddress1", null)))
					{
						string sValue6 = (field as MxString).m_sValue;
						abEntry1.EmailAddress1.m_sValue = sValue6;
						string sValue7 = abEntry2.EmailAddress1Description.m_sValue;
						abEntry1.EmailAddress1Description.m_sValue = sValue7;
					}
					// With doCopy the source's field is deleted after it has been copied.
					if (doCopy)
					{
						string key2 = abEntry2.Key;
						string empty2 = string.Empty;
						udfAccess.Delete(field, key2, true, ref empty2, false);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Returns a field as text for the emptiness checks. It returns "" for an unknown name or a
		/// type lacking the field, so such fields always count as empty.
		/// </summary>
		internal string GetEntryFieldText(AbEntry abEntry, string strFieldName)
		{
			if (strFieldName == "LastName")
			{
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Individual).LastName);
				}
				if (abEntry.GetType().Equals(typeof(Contact)))
				{
					return this.GetFieldDisplayValue((abEntry as Contact).LastName);
				}
			}
			else if (strFieldName == "FirstName")
			{
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Individual).FirstName);
				}
				if (abEntry.GetType().Equals(typeof(Contact)))
				{
					return this.GetFieldDisplayValue((abEntry as Contact).FirstName);
				}
			}
			else if (strFieldName == "MiddleName")
			{
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Individual).MiddleName);
				}
				if (abEntry.GetType().Equals(typeof(Contact)))
				{
					return this.GetFieldDisplayValue((abEntry as Contact).MiddleName);
				}
			}
			else if (strFieldName == "Title")
			{
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Company).CompanyName);
				}
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Individual).CompanyName);
				}
			}
			else if (strFieldName == "MrMs")
			{
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Individual).MrMs);
				}
				if (abEntry.GetType().Equals(typeof(Contact)))
				{
					return this.GetFieldDisplayValue((abEntry as Contact).MrMs);
				}
			}
			else if (strFieldName == "AccountManager")
			{
				return this.GetFieldDisplayValue(abEntry.AccountManager);
			}
			else if (strFieldName == "Owner")
			{
				return this.GetFieldDisplayValue(abEntry.Owner);
			}
			else if (strFieldName == "ReadAccess")
			{
				return this.GetFieldDisplayValue(abEntry.ReadAccess);
			}
			else if (strFieldName == "Department")
			{
				return this.GetFieldDisplayValue(abEntry.Department);
			}
			else if (strFieldName == "Division")
			{
				return this.GetFieldDisplayValue(abEntry.Division);
			}
			else if (strFieldName == "Phone1")
			{
				return this.GetFieldDisplayValue(abEntry.Phone1);
			}
			else if (strFieldName == "Phone1Description")
			{
				return this.GetFieldDisplayValue(abEntry.Phone1Description);
			}
			else if (strFieldName == "Phone1Extension")
			{
				return this.GetFieldDisplayValue(abEntry.Phone1Extension);
			}
			else if (strFieldName == "Phone2")
			{
				return this.GetFieldDisplayValue(abEntry.Phone2);
			}
			else if (strFieldName == "Phone2Description")
			{
				return this.GetFieldDisplayValue(abEntry.Phone2Description);
			}
			else if (strFieldName == "Phone2Extension")
			{
				return this.GetFieldDisplayValue(abEntry.Phone2Extension);
			}
			else if (strFieldName == "Phone3")
			{
				return this.GetFieldDisplayValue(abEntry.Phone3);
			}
			else if (strFieldName == "Phone3Description")
			{
				return this.GetFieldDisplayValue(abEntry.Phone3Description);
			}
			else if (strFieldName == "Phone3Extension")
			{
				return this.GetFieldDisplayValue(abEntry.Phone3Extension);
			}
			else if (strFieldName == "Phone4")
			{
				return this.GetFieldDisplayValue(abEntry.Phone4);
			}
			else if (strFieldName == "Phone4Description")
			{
				return this.GetFieldDisplayValue(abEntry.Phone4Description);
			}
			else if (strFieldName == "Phone4Extension")
			{
				return this.GetFieldDisplayValue(abEntry.Phone4Extension);
			}
			else if (strFieldName == "Position")
			{
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Individual).Position);
				}
				if (abEntry.GetType().Equals(typeof(Contact)))
				{
					return this.GetFieldDisplayValue((abEntry as Contact).Position);
				}
			}
			else if (strFieldName == "ReportsTo")
			{
				if (abEntry.GetType().Equals(typeof(Contact)))
				{
					return this.GetFieldDisplayValue((abEntry as Contact).ReportsTo);
				}
			}
			else if (strFieldName == "Salutation")
			{
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Individual).Salutation);
				}
				if (abEntry.GetType().Equals(typeof(Contact)))
				{
					return this.GetFieldDisplayValue((abEntry as Contact).Salutation);
				}
			}
			else if (strFieldName == "Territory")
			{
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Company).Territory);
				}
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Individual).Territory);
				}
			}
			else if (strFieldName == "TerritoryStatus")
			{
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Company).TerritoryStatus);
				}
				if (abEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return this.GetFieldDisplayValue((abEntry as global::Valraria.Data.Individual).TerritoryStatus);
				}
			}
			return "";
		}
		/// <summary>
		/// Moves the relationships (links of type 14, on either side) of the entry sourceKey to the
		/// entry targetKey. An empty targetKey copies nothing; deleteSource removes the source's links.
		/// </summary>
		internal void CopyRelatedEntries(string sourceKey, string targetKey, bool deleteSource)
		{
			MxKey source = new MxKey(sourceKey);
			BridaTix.IOppLink oppLink = this.m_pMaHost.CreateObject(ar.coe(82891), this.m_sLoginString) as BridaTix.IOppLink;
			if (0 < targetKey.Length)
			{
				MxKey target = new MxKey(targetKey);
				this.CopyOfSpecialRecordOpportunityOppLink(source.Value1, Convert.ToInt32(source.Value2), target.Value1, Convert.ToInt32(target.Value2), oppLink, deleteSource);
			}
			else if (deleteSource)
			{
				foreach (bool bClientSide in new bool[] { false, true })
				{
					oppLink.Clear();
					oppLink.Type = 14;
					if (bClientSide) { oppLink.Client_Id = source.Value1; oppLink.Contact_Number = Convert.ToInt32(source.Value2); }
					else { oppLink.Opp_Id = source.Value1; oppLink.Opp_Number = Convert.ToInt32(source.Value2); }
					if (oppLink.Select(0))
					{
						do oppLink.Delete();
						while (oppLink.GetNext());
						oppLink.EndSelect();
					}
				}
			}
			MxAccess.ReleaseComObject(oppLink);
		}

		/// <summary>
		/// Puts the entry targetKey into every favourite list that holds the entry sourceKey (an
		/// empty targetKey adds nothing); deleteSource takes sourceKey out of those lists.
		/// </summary>
		internal void CopyFavoriteListEntries(string sourceKey, string targetKey, bool deleteSource)
		{
			int iSourceMachine = 0, iSourceSequence = 0, iTargetMachine = 0, iTargetSequence = 0;
			if (!this.ReadRecordIds(sourceKey, ref iSourceMachine, ref iSourceSequence))
				return;
			bool bCopy = 0 < targetKey.Length && this.ReadRecordIds(targetKey, ref iTargetMachine, ref iTargetSequence);
			BridaTix.IFavoritesData favorites = this.m_pMaHost.CreateObject("MaUtilServer.WinFavoritesData", this.m_sLoginString) as BridaTix.IFavoritesData;
			if (bCopy)
			{
				favorites.Clear();
				favorites.Data_Machine_Id_Ref = iSourceMachine;
				favorites.Sequence_Number_Ref = iSourceSequence;
				if (favorites.Select(0))
				{
					do
					{
						favorites.Data_Machine_Id_Ref = iTargetMachine;
						favorites.Sequence_Number_Ref = iTargetSequence;
						favorites.Insert();
					}
					while (favorites.GetNext());
					favorites.EndSelect();
				}
			}
			if (deleteSource)
			{
				favorites.Clear();
				favorites.Data_Machine_Id_Ref = iSourceMachine;
				favorites.Sequence_Number_Ref = iSourceSequence;
				if (favorites.Select(0))
				{
					do favorites.Delete();
					while (favorites.GetNext());
					favorites.EndSelect();
				}
			}
			MxAccess.ReleaseComObject(favorites);
		}

		/// <summary>
		/// Makes the entry targetKey a member of every campaign the entry sourceKey belongs to (an
		/// empty targetKey adds nothing); deleteSource takes sourceKey out of those campaigns.
		/// </summary>
		internal void CopyCampaignMembers(string sourceKey, string targetKey, bool deleteSource)
		{
			MxKey source = new MxKey(sourceKey);
			BridaTix.ICampaignAccounts members = this.m_pMaHost.CreateObject(MxCampaignAccount.CAMPAIGNACCOUNT_INTERFACE_NAME, this.m_sLoginString) as BridaTix.ICampaignAccounts;
			if (0 < targetKey.Length)
			{
				MxKey target = new MxKey(targetKey);
				members.Clear();
				members.ClientID = source.Value1;
				members.ContactNo = Convert.ToInt32(source.Value2);
				if (members.Select(0))
				{
					do
					{
						members.ClientID = target.Value1;
						members.ContactNo = Convert.ToInt32(target.Value2);
						members.Insert();
					}
					while (members.GetNext());
					members.EndSelect();
				}
			}
			if (deleteSource)
			{
				members.Clear();
				members.ClientID = source.Value1;
				members.ContactNo = Convert.ToInt32(source.Value2);
				if (members.Select(0))
				{
					do members.Delete();
					while (members.GetNext());
					members.EndSelect();
				}
			}
			MxAccess.ReleaseComObject(members);
		}

		// The data machine id and sequence number of an entry's account row; false when not found.
		private bool ReadRecordIds(string sKey, ref int iDataMachineId, ref int iSequenceNumber)
		{
			bool bFound = false;
			BridaTix.IAccount account = this.m_pMaHost.CreateObject(ar.coe(52448), this.m_sLoginString) as BridaTix.IAccount;
			account.Clear();
			AbEntry.ToAccountKey(ref account, sKey);
			if (account.Select(1))
			{
				iDataMachineId = account.Data_Machine_Id;
				iSequenceNumber = account.Sequence_Number;
				bFound = true;
				account.EndSelect();
			}
			MxAccess.ReleaseComObject(account);
			return bFound;
		}
	}
}
