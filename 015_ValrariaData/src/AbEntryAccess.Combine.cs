/*
 * Merges one or more address book entries into a target entry of the same exact type.
 * CombineEntries reads the target once and, for each source, fills the target's empty fields,
 * copies addresses and e-mail user fields, and saves the target. It then copies the source's
 * linked records onto the target key. The same in-memory target object serves every source, so
 * earlier sources fill empty fields first and later ones only fill what is still empty.
 * GetEntryFieldText supplies the text that decides emptiness, and ReadRecordIds supplies the
 * record ids the favourite-list copy needs.
 */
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
		/// <summary>
		/// Returns the target's key string, or "" when sourceKeys is empty. copyAddress gates
		/// MergeAddresses. deleteSourceEntry reaches only CopyCampaignMembers. isContactOfCompInd
		/// picks the contact-link copy path over the case and opportunity path. options matter only
		/// when isDuplicate is true. sourceKeys and options must hold strings, because each item is
		/// cast to string.
		/// </summary>
		public string CombineEntries(ArrayList sourceKeys, string targetKey, [MarshalAs(UnmanagedType.U1)] bool copyAddress, [MarshalAs(UnmanagedType.U1)] bool deleteSourceEntry, [MarshalAs(UnmanagedType.U1)] bool isContactOfCompInd, [MarshalAs(UnmanagedType.U1)] bool isDuplicate, ArrayList options)
		{
			// The target is read once by key and only its first row is used below; that one object
			// collects the merges from every source.
			AbEntryList targetEntries = this.ReadList(MxSearchString.MakeKEY(targetKey), 0);
			// These fresh objects are placeholders: company, individual or contact is replaced by
			// the target row below, and each source object by the current source row.
			Company company = new global::Valraria.Data.Company();
			global::Valraria.Data.Individual individual = new global::Valraria.Data.Individual();
			Contact contact = new global::Valraria.Data.Contact();
			Company sourceCompany = new global::Valraria.Data.Company();
			global::Valraria.Data.Individual sourceIndividual = new global::Valraria.Data.Individual();
			Contact sourceContact = new global::Valraria.Data.Contact();
			AbEntry abEntry = new global::Valraria.Data.AbEntry();
			// Every copy flag starts on, and only a duplicate with an options list narrows them.
			// isCreateSub stays true, so CopyCustomChildren runs for every matched source.
			bool isCopySales = true;
			bool isCopyHelpDesk = true;
			bool isCopyAddressSection = true;
			bool isCopyContactProfile = true;
			bool isCopySub = true;
			bool isCreateSub = true;
			// With isDuplicate and a list, only the named sections are copied. Names match
			// case-insensitively through ToUpper, unknown names are ignored and repeats change
			// nothing. For example, options {"sales", "Address"} leaves only isCopySales and
			// isCopyAddressSection true. With options null, every flag stays true even for a
			// duplicate.
			if (isDuplicate && options != null)
			{
				isCopySales = false;
				isCopyHelpDesk = false;
				isCopyAddressSection = false;
				isCopyContactProfile = false;
				isCopySub = false;
				foreach (object option in options)
				{
					string optionName = (string)option;
					if (optionName.ToUpper() == "SALES")
					{
						isCopySales = true;
					}
					else if (optionName.ToUpper() == "CUSTOMER SERVICE/HELP DESK")
					{
						isCopyHelpDesk = true;
					}
					else if (optionName.ToUpper() == "ADDRESS")
					{
						isCopyAddressSection = true;
					}
					else if (optionName.ToUpper() == "CONTACT PROFILE")
					{
						isCopyContactProfile = true;
					}
					else if (optionName.ToUpper() == "ACCESS RIGHT")
					{
						isCopySub = true;
					}
				}
			}
			if (sourceKeys.Count > 0)
			{
				// The target's exact runtime type picks the typed variable that holds it; a
				// subclass matches none of the three checks.
				if (targetEntries[0].GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					company = (targetEntries[0] as global::Valraria.Data.Company);
				}
				else if (targetEntries[0].GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					individual = (targetEntries[0] as global::Valraria.Data.Individual);
				}
				else if (targetEntries[0].GetType().Equals(typeof(Contact)))
				{
					contact = (targetEntries[0] as Contact);
				}
				foreach (object sourceKeyObject in sourceKeys)
				{
					string sourceKey = (string)sourceKeyObject;
					// Each source key is read on its own; a key that finds no row is skipped
					// without an error.
					global::Valraria.Data.AbEntryList sourceEntries = this.ReadList(MxSearchString.MakeKEY(sourceKey), 0);
					if (sourceEntries.Count > 0 && targetEntries.Count > 0)
					{
						// Source and target must share an exact type, which lets the merge helpers
						// cast the source with as to the target's type.
						if (!sourceEntries[0].GetType().Equals(targetEntries[0].GetType()))
						{
							throw new Exception("Entry type mismatch. One entry is contact; the other entry isn't contact.");
						}
						if (targetEntries[0].GetType().Equals(typeof(global::Valraria.Data.Company)))
						{
							sourceCompany = (sourceEntries[0] as global::Valraria.Data.Company);
							// The merges run in order: empty fields, then addresses when
							// copyAddress is set, then e-mail user fields. abEntry then points at
							// the target, so the later steps use one object whatever its type.
							this.MergeEmptyFields(company, sourceCompany, false);
							if (copyAddress)
							{
								this.MergeAddresses(company, sourceCompany, false, isDuplicate);
							}
							this.MergeEmailUdfs(company, sourceCompany, false);
							abEntry = company;
						}
						else if (targetEntries[0].GetType().Equals(typeof(global::Valraria.Data.Individual)))
						{
							sourceIndividual = (sourceEntries[0] as global::Valraria.Data.Individual);
							this.MergeEmptyFields(individual, sourceIndividual, false);
							if (copyAddress)
							{
								this.MergeAddresses(individual, sourceIndividual, false, isDuplicate);
							}
							this.MergeEmailUdfs(individual, sourceIndividual, false);
							abEntry = individual;
						}
						else if (targetEntries[0].GetType().Equals(typeof(Contact)))
						{
							// A Contact target always takes the contact-link path below, whatever
							// the caller passed.
							isContactOfCompInd = true;
							sourceContact = (sourceEntries[0] as Contact);
							this.MergeEmptyFields(contact, sourceContact, false);
							if (copyAddress)
							{
								this.MergeAddresses(contact, sourceContact, false, isDuplicate);
							}
							this.MergeEmailUdfs(contact, sourceContact, false);
							abEntry = contact;
						}
						this.CopyUdfFields(sourceKey, targetKey, "from", false, false);
						this.CopyUdfFields(sourceKey, targetKey, "to", false, false);
						// The merged target is written once per source, after that source's
						// merges. With three sources it is saved three times, and each save
						// carries everything filled so far.
						this.Update(abEntry);
						if (isCopySub)
						{
							// Appointments, tasks and action-plan appointments take the target's
							// client id and contact number from the merged entry.
							this.CopyAppointments(sourceKey, targetKey, abEntry.ClientId.m_sValue, abEntry.ContactNumber.m_iValue, false, false);
							this.CopyTasks(sourceKey, targetKey, abEntry.ClientId.m_sValue, abEntry.ContactNumber.m_iValue, false, false);
							this.CopyActionPlanAppointments(sourceKey, targetKey, abEntry.ClientId.m_sValue, abEntry.ContactNumber.m_iValue, false, false);
						}
						if (isCopyContactProfile)
						{
							this.CopyActivity(sourceKey, targetKey, false);
						}
						// CopyOpportunity runs only for duplicates and is separate from the
						// isCopySales opportunity copies below.
						if (isDuplicate)
						{
							this.CopyOpportunity(sourceKey, targetKey, false);
						}
						if (isCopyAddressSection)
						{
							this.CopyNote(sourceKey, targetKey, "", false);
						}
						// Company and Individual targets copy cases and opportunities, passing
						// options and isDuplicate, unless the caller set isContactOfCompInd.
						// Contact targets copy contact links and contact opportunities instead.
						// Both paths finish the sales copy with CopyContactOppLink.
						if (!isContactOfCompInd)
						{
							if (isCopyHelpDesk)
							{
								this.CopyCSCases(sourceKey, targetKey, false, options, true, isDuplicate);
							}
							if (isCopySales)
							{
								this.CopyOpportunities(sourceKey, targetKey, false, options, false, isDuplicate);
								this.CopyContactOppLink(sourceKey, targetKey);
							}
						}
						else
						{
							if (isCopyHelpDesk)
							{
								this.CopyContactLinks(sourceKey, targetKey);
							}
							if (isCopySales)
							{
								this.CopyContactOpportunity(sourceKey, targetKey);
								this.CopyContactOppLink(sourceKey, targetKey);
							}
						}
						if (isCreateSub)
						{
							this.CopyCustomChildren(sourceKey, targetKey, false);
						}
						// Relationships, favourite lists and saved quotes are copied without
						// deleting the source. Only campaign membership removes the source's rows,
						// and only when deleteSourceEntry is set.
						this.CopyRelatedEntries(sourceKey, targetKey, false);
						this.CopyFavoriteListEntries(sourceKey, targetKey, false);
						this.CopyCampaignMembers(sourceKey, targetKey, deleteSourceEntry);
						this.CopySavedQuotes(sourceKey, targetKey);
					}
				}
				// The returned key is the target's whatever the number of sources merged; a target
				// of none of the three types falls through to "".
				if (targetEntries[0].GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					return (targetEntries[0] as global::Valraria.Data.Company).m_key.ToString();
				}
				if (targetEntries[0].GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					return (targetEntries[0] as global::Valraria.Data.Individual).m_key.ToString();
				}
				if (targetEntries[0].GetType().Equals(typeof(Contact)))
				{
					return (targetEntries[0] as Contact).m_key.ToString();
				}
			}
			// Reached when sourceKeys is empty, without reading any source.
			return "";
		}

		/// <summary>
		/// Copies each field from sourceEntry into targetEntry only when targetEntry's value is empty, so
		/// the target's existing data always wins. Fields the type lacks are skipped. Changes stay
		/// in memory except the account manager list, which is written at once. doUpdate is not
		/// read here.
		/// </summary>
		internal void MergeEmptyFields(AbEntry targetEntry, AbEntry sourceEntry, [MarshalAs(UnmanagedType.U1)] bool doUpdate)
		{
			// For a Company the source title comes from FieldViewValue using this.m_oObjectCulture; for
			// Individual and Contact the raw CompanyName is copied. GetEntryFieldText returns ""
			// for a Contact title, so a contact's CompanyName is always overwritten.
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "Title")))
			{
				if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					(targetEntry as global::Valraria.Data.Company).CompanyName.m_sValue = (sourceEntry as global::Valraria.Data.Company).FieldViewValue("Title", this.m_oObjectCulture).ToString();
				}
				else if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(targetEntry as global::Valraria.Data.Individual).CompanyName.m_sValue = (sourceEntry as global::Valraria.Data.Individual).CompanyName.m_sValue;
				}
				else if (targetEntry.GetType().Equals(typeof(Contact)))
				{
					(targetEntry as Contact).CompanyName.m_sValue = (sourceEntry as Contact).CompanyName.m_sValue;
				}
			}
			// The name casts below assume sourceEntry has the target's exact type; with another
			// type, as yields null and the copy throws. CombineEntries checks the types before
			// calling.
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "FirstName")))
			{
				if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(targetEntry as global::Valraria.Data.Individual).FirstName.m_sValue = (sourceEntry as global::Valraria.Data.Individual).FirstName.m_sValue;
				}
				else if (targetEntry.GetType().Equals(typeof(Contact)))
				{
					(targetEntry as Contact).FirstName.m_sValue = (sourceEntry as Contact).FirstName.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "LastName")))
			{
				if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(targetEntry as global::Valraria.Data.Individual).LastName.m_sValue = (sourceEntry as global::Valraria.Data.Individual).LastName.m_sValue;
				}
				else if (targetEntry.GetType().Equals(typeof(Contact)))
				{
					(targetEntry as Contact).LastName.m_sValue = (sourceEntry as Contact).LastName.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "MiddleName")))
			{
				if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(targetEntry as global::Valraria.Data.Individual).MiddleName.m_sValue = (sourceEntry as global::Valraria.Data.Individual).MiddleName.m_sValue;
				}
				else if (targetEntry.GetType().Equals(typeof(Contact)))
				{
					(targetEntry as Contact).MiddleName.m_sValue = (sourceEntry as Contact).MiddleName.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "MrMs")))
			{
				if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(targetEntry as global::Valraria.Data.Individual).MrMs.m_sValue = (sourceEntry as global::Valraria.Data.Individual).MrMs.m_sValue;
				}
				else if (targetEntry.GetType().Equals(typeof(Contact)))
				{
					(targetEntry as Contact).MrMs.m_sValue = (sourceEntry as Contact).MrMs.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "Position")))
			{
				if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(targetEntry as global::Valraria.Data.Individual).Position.m_sValue = (sourceEntry as global::Valraria.Data.Individual).Position.m_sValue;
				}
				else if (targetEntry.GetType().Equals(typeof(Contact)))
				{
					(targetEntry as Contact).Position.m_sValue = (sourceEntry as Contact).Position.m_sValue;
				}
			}
			// ReportsTo exists only on Contact, so its type test sits in the condition itself.
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "ReportsTo")) && targetEntry.GetType().Equals(typeof(Contact)))
			{
				(targetEntry as Contact).ReportsTo.m_sValue = (sourceEntry as Contact).ReportsTo.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "Salutation")))
			{
				if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(targetEntry as global::Valraria.Data.Individual).Salutation.m_sValue = (sourceEntry as global::Valraria.Data.Individual).Salutation.m_sValue;
				}
				else if (targetEntry.GetType().Equals(typeof(Contact)))
				{
					(targetEntry as Contact).Salutation.m_sValue = (sourceEntry as Contact).Salutation.m_sValue;
				}
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "Territory")))
			{
				if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					(targetEntry as global::Valraria.Data.Company).Territory.m_sValue = (sourceEntry as global::Valraria.Data.Company).Territory.m_sValue;
				}
				else if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(targetEntry as global::Valraria.Data.Individual).Territory.m_sValue = (sourceEntry as global::Valraria.Data.Individual).Territory.m_sValue;
				}
			}
			// TerritoryStatus is an integer field, but emptiness is judged by the display text
			// GetFieldDisplayValue gives for it.
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "TerritoryStatus")))
			{
				if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Company)))
				{
					(targetEntry as global::Valraria.Data.Company).TerritoryStatus.m_iValue = (sourceEntry as global::Valraria.Data.Company).TerritoryStatus.m_iValue;
				}
				else if (targetEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
				{
					(targetEntry as global::Valraria.Data.Individual).TerritoryStatus.m_iValue = (sourceEntry as global::Valraria.Data.Individual).TerritoryStatus.m_iValue;
				}
			}
			// Each phone number moves with its description and extension as a group, and only the
			// number decides. If Phone1 is empty, all three come from the source even when the
			// target had its own description.
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "Phone1")))
			{
				targetEntry.Phone1.m_sValue = sourceEntry.Phone1.m_sValue;
				targetEntry.Phone1Description.m_sValue = sourceEntry.Phone1Description.m_sValue;
				targetEntry.Phone1Extension.m_sValue = sourceEntry.Phone1Extension.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "Phone2")))
			{
				targetEntry.Phone2.m_sValue = sourceEntry.Phone2.m_sValue;
				targetEntry.Phone2Description.m_sValue = sourceEntry.Phone2Description.m_sValue;
				targetEntry.Phone2Extension.m_sValue = sourceEntry.Phone2Extension.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "Phone3")))
			{
				targetEntry.Phone3.m_sValue = sourceEntry.Phone3.m_sValue;
				targetEntry.Phone3Description.m_sValue = sourceEntry.Phone3Description.m_sValue;
				targetEntry.Phone3Extension.m_sValue = sourceEntry.Phone3Extension.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "Phone4")))
			{
				targetEntry.Phone4.m_sValue = sourceEntry.Phone4.m_sValue;
				targetEntry.Phone4Description.m_sValue = sourceEntry.Phone4Description.m_sValue;
				targetEntry.Phone4Extension.m_sValue = sourceEntry.Phone4Extension.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "Department")))
			{
				targetEntry.Department.m_sValue = sourceEntry.Department.m_sValue;
			}
			if (string.IsNullOrEmpty(this.GetEntryFieldText(targetEntry, "Division")))
			{
				targetEntry.Division.m_sValue = sourceEntry.Division.m_sValue;
			}
			// Lead status is tested through GetAbEntryFieldValue with LeadStatusLookup, because
			// GetEntryFieldText has no case for it and would always return "".
			if (string.IsNullOrEmpty(this.GetAbEntryFieldValue(targetEntry, "LeadStatusLookup", null)))
			{
				targetEntry.LeadStatus.m_iValue = sourceEntry.LeadStatus.m_iValue;
			}
			// Owner and read access also count as empty when they hold "sysUnassigned", so an
			// unassigned target takes the source's value.
			string owner = this.GetEntryFieldText(targetEntry, "Owner");
			if (string.IsNullOrEmpty(owner) || owner == "sysUnassigned")
			{
				targetEntry.Owner.m_sValue = sourceEntry.Owner.m_sValue;
			}
			string readAccess = this.GetEntryFieldText(targetEntry, "ReadAccess");
			if (string.IsNullOrEmpty(readAccess) || readAccess == "sysUnassigned")
			{
				targetEntry.ReadAccess.m_sValue = sourceEntry.ReadAccess.m_sValue;
			}
			// Account managers merge as a union: the target's names in their order, followed by
			// the source's new ones. For example, target [A, B] and source [B, C] give [A, B, C].
			// Contains is case-sensitive, so "a" and "A" both stay.
			List<string> accountManagers = this.ReadAccountManagers(targetEntry);
			foreach (object managerEntry in this.ReadAccountManagers(sourceEntry))
			{
				string manager = (string)managerEntry;
				if (!accountManagers.Contains(manager))
				{
					accountManagers.Add(manager);
				}
			}
			// The combined value goes on the entry in memory, while UpdateAccountManagers writes
			// the list under the target key at once.
			string accountManagerValue = global::Valraria.Data.AbEntry.GetAccountManagerValue(accountManagers);
			targetEntry.AccountManager.m_sValue = accountManagerValue;
			this.UpdateAccountManagers(targetEntry.m_key.ToString(), accountManagers);
		}

		/// <summary>
		/// Moves every address of sourceEntry onto targetEntry by rewriting its owner keys, and skips one
		/// that matches a target address on all six lines. Any exception stops the rest of the loop
		/// and is passed on to the caller.
		/// </summary>
		internal void MergeAddresses(AbEntry targetEntry, AbEntry sourceEntry, [MarshalAs(UnmanagedType.U1)] bool doCopy, [MarshalAs(UnmanagedType.U1)] bool isDuplicate)
		{
			// A separate AddressAccess on the same host and login reads both lists before any
			// insert. Addresses inserted in this loop are therefore not matched against later
			// source addresses, so two equal new source addresses are both inserted.
			AddressAccess addressAccess = new AddressAccess(this.m_pMaHost, this.m_sLoginString);
			addressAccess.m_oObjectCulture = this.m_oObjectCulture;
			AddressList sourceAddresses = addressAccess.ReadList(MxSearchString.MakeKEY(sourceEntry.m_key.ToString()), 0);
			AddressList targetAddresses = addressAccess.ReadList(MxSearchString.MakeKEY(targetEntry.m_key.ToString()), 0);
			if (sourceAddresses.Count > 0)
			{
				try
				{
					Address currentAddress = null;
					for (int i = 0; i < sourceAddresses.Count; i++)
					{
						Address address = sourceAddresses[i];
						string sourceAddressKey = address.Key;
						// Each source address is re-owned by the target, and its client id always
						// becomes the first part of the target key. Its contact number becomes the
						// key's second part when the source is a Contact, or an Individual merging
						// into a Contact. Otherwise the source's contact number is kept.
						MxKey targetEntryKey = new MxKey(targetEntry.Key);
						address.ClientId.m_sValue = targetEntryKey.Value1;
						if (sourceEntry.GetType().Equals(typeof(Contact)))
						{
							address.ContactNumber.m_iValue = Convert.ToInt32(targetEntryKey.Value2);
						}
						else if (sourceEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)) && targetEntry.GetType().Equals(typeof(Contact)))
						{
							address.ContactNumber.m_iValue = Convert.ToInt32(new MxKey(targetEntry.Key).Value2);
						}
						// Only the first address of a non-duplicate merge gets a description built
						// from the source's name. A Company uses its company name; people use
						// first and last names joined by ar.coe(23521). The description is set
						// only when the built name is non-empty.
						if (i == 0 && !isDuplicate)
						{
							string name = "";
							if (sourceEntry.GetType().Equals(typeof(Contact)))
							{
								name = (sourceEntry as Contact).FirstName.m_sValue + ar.coe(23521) + (sourceEntry as Contact).LastName.m_sValue;
							}
							else if (sourceEntry.GetType().Equals(typeof(global::Valraria.Data.Company)))
							{
								name = (sourceEntry as global::Valraria.Data.Company).CompanyName.m_sValue;
							}
							else if (sourceEntry.GetType().Equals(typeof(global::Valraria.Data.Individual)))
							{
								name = (sourceEntry as global::Valraria.Data.Individual).FirstName.m_sValue + ar.coe(23521) + (sourceEntry as global::Valraria.Data.Individual).LastName.m_sValue;
							}
							if (name.Length > 0)
							{
								address.Description.m_sValue = name + ar.coe(73414);
							}
						}
						// An address whose six lines are all empty counts as found, so it is never
						// inserted. Any other address is found only when a target address equals
						// it on all six lines, compared as exact, case-sensitive strings.
						bool found = false;
						if (address.AddressLine1.m_sValue.Length == 0 && address.AddressLine2.m_sValue.Length == 0 && address.City.m_sValue.Length == 0 && address.StateProvince.m_sValue.Length == 0 && address.ZipCode.m_sValue.Length == 0 && address.Country.m_sValue.Length == 0)
						{
							found = true;
						}
						else
						{
							foreach (object targetAddress in targetAddresses)
							{
								Address existing = (Address)targetAddress;
								if (existing.AddressLine1.m_sValue == address.AddressLine1.m_sValue && existing.AddressLine2.m_sValue == address.AddressLine2.m_sValue && existing.City.m_sValue == address.City.m_sValue && existing.StateProvince.m_sValue == address.StateProvince.m_sValue && existing.ZipCode.m_sValue == address.ZipCode.m_sValue && existing.Country.m_sValue == address.Country.m_sValue)
								{
									found = true;
									currentAddress = existing;
									break;
								}
							}
							// An unmatched address is inserted, except the first one in a
							// duplicate merge. For example, a duplicate with three new source
							// addresses inserts only the second and third.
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
						// currentAddress keeps its last value across iterations. For a Contact
						// target, each pass re-saves the entry with the most recent matched or
						// inserted address; while it is still null, the save is skipped.
						if (currentAddress != null && targetEntry.GetType().Equals(typeof(Contact)))
						{
							targetEntry.CurrentAddress = currentAddress;
							this.Update(targetEntry, currentAddress.Key);
						}
						// With doCopy, the source address is deleted by the key saved before its
						// fields were rewritten; a failed delete is ignored and the loop goes on.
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
					// Any other failure ends the loop, keeps earlier inserts and reaches the
					// caller unchanged.
					throw;
				}
			}
		}

		/// <summary>
		/// Copies e-mail user fields from sourceEntry to targetEntry and fills the matching descriptions.
		/// A failure on one field skips only that field.
		/// </summary>
		internal void MergeEmailUdfs(AbEntry targetEntry, AbEntry sourceEntry, [MarshalAs(UnmanagedType.U1)] bool doCopy)
		{
			// Both lists are read with their definitions, and FindUdfDefinition pairs each source
			// definition with the target's by its field.
			UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
			udfAccess.m_oObjectCulture = this.m_oObjectCulture;
			global::Valraria.Data.UdfDefinition udfDefinition = new global::Valraria.Data.UdfDefinition();
			global::Valraria.Data.UdfDefinition udfDefinition2 = new global::Valraria.Data.UdfDefinition();
			global::Valraria.Data.UdfDefinitionList sourceDefinitions = udfAccess.ReadUdfDefinitionAndUdfList(sourceEntry.m_key.ToString(), true);
			global::Valraria.Data.UdfDefinitionList targetDefinitions = udfAccess.ReadUdfDefinitionAndUdfList(targetEntry.m_key.ToString(), true);
			IEnumerator enumerator = sourceDefinitions.GetEnumerator();
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				try
				{
					global::Valraria.Data.UdfDefinition sourceDefinition = current as global::Valraria.Data.UdfDefinition;
					global::Valraria.Data.MxField field = sourceDefinition.m_Field;
					global::Valraria.Data.MxField mxField = udfAccess.FindUdfDefinition(targetDefinitions, field).m_Field;
					int typeId = sourceDefinition.m_iTypeId;
					// Only the eight type ids listed are merged; every other user field is
					// skipped.
					if (typeId != 58850 && typeId != 58851 && typeId != 58852 && typeId != 58853 && typeId != 60030 && typeId != 60031 && typeId != 57798 && typeId != 59900)
					{
						continue;
					}
					// When the matching target definition holds no field, the source field is
					// inserted under the target key. Otherwise, a target value that is null or ""
					// is overwritten and updated, and a non-empty one is kept. Either way, a
					// copied value of type 58852 or 58853 brings EmailAddress2Description or
					// EmailAddress3Description along.
					if (mxField == null)
					{
						if (field != null)
						{
							string noteLogged = string.Empty;
							udfAccess.Insert(field, targetEntry.Key, true, ref noteLogged, false);
							typeId = sourceDefinition.m_iTypeId;
							if (typeId != 58852)
							{
								if (typeId == 58853)
								{
									targetEntry.EmailAddress3Description.m_sValue = sourceEntry.EmailAddress3Description.m_sValue;
								}
							}
							else
							{
								targetEntry.EmailAddress2Description.m_sValue = sourceEntry.EmailAddress2Description.m_sValue;
							}
						}
					}
					else
					{
						// The target field is treated as a string. A field of another type makes
						// the cast null, the next line throws, and the catch below skips the
						// field.
						MxString mxString = mxField as MxString;
						if (mxString.m_sValue == null || mxString.m_sValue == "")
						{
							mxString.m_sValue = (field as MxString).m_sValue;
							udfAccess.Update(mxField, targetEntry.Key);
							typeId = sourceDefinition.m_iTypeId;
							if (typeId != 58852)
							{
								if (typeId == 58853)
								{
									targetEntry.EmailAddress3Description.m_sValue = sourceEntry.EmailAddress3Description.m_sValue;
								}
							}
							else
							{
								targetEntry.EmailAddress2Description.m_sValue = sourceEntry.EmailAddress2Description.m_sValue;
							}
						}
					}
					// For type 58850, the source value also fills the entry's EmailAddress1 and
					// its description when EmailAddress1 is empty. This happens in memory only;
					// CombineEntries saves it with Update.
					if (sourceDefinition.m_iTypeId == 58850 && string.IsNullOrEmpty(this.GetAbEntryFieldValue(targetEntry, "EmailAddress1", null)))
					{
						targetEntry.EmailAddress1.m_sValue = (field as MxString).m_sValue;
						targetEntry.EmailAddress1Description.m_sValue = sourceEntry.EmailAddress1Description.m_sValue;
					}
					// doCopy removes the source's field after it has been copied.
					if (doCopy)
					{
						string noteLogged = string.Empty;
						udfAccess.Delete(field, sourceEntry.Key, true, ref noteLogged, false);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Returns the display text of one named field for the merge's emptiness tests. Types match
		/// exactly, so a subclass of Individual, Company or Contact gets "". An unknown name, or a
		/// field the type lacks, also gives "". Title reads CompanyName for Company and Individual
		/// but has no Contact case.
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
				// Fields that every entry has are read from the base type with no type check.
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
			// MxKey splits each key into parts; the second part must parse as an int for
			// Convert.ToInt32.
			MxKey source = new MxKey(sourceKey);
			BridaTix.IOppLink oppLink = this.m_pMaHost.CreateObject(ar.coe(82891), this.m_sLoginString) as BridaTix.IOppLink;
			// With a target, both copying and the optional delete are left to
			// CopyOfSpecialRecordOpportunityOppLink.
			if (0 < targetKey.Length)
			{
				MxKey target = new MxKey(targetKey);
				this.CopyOfSpecialRecordOpportunityOppLink(source.Value1, Convert.ToInt32(source.Value2), target.Value1, Convert.ToInt32(target.Value2), oppLink, deleteSource);
			}
			else if (deleteSource)
			{
				// Without a target, deleteSource removes every type 14 link in two passes: first
				// where the source is on the opportunity side, then where it is on the client
				// side. Clear runs before each pass, so the fields set in the first pass are not
				// carried into the second.
				foreach (bool bClientSide in new bool[] { false, true })
				{
					oppLink.Clear();
					oppLink.Type = 14;
					if (bClientSide) { oppLink.Client_Id = source.Value1; oppLink.Contact_Number = Convert.ToInt32(source.Value2); }
					else { oppLink.Opp_Id = source.Value1; oppLink.Opp_Number = Convert.ToInt32(source.Value2); }
					if (oppLink.Select(0))
					{
						// Select positions on the first match, so the do-while deletes that row
						// before asking GetNext for more.
						do oppLink.Delete();
						while (oppLink.GetNext());
						oppLink.EndSelect();
					}
				}
			}
			// The link object is released on both paths.
			MxAccess.ReleaseComObject(oppLink);
		}

		/// <summary>
		/// Puts the entry targetKey into every favourite list that holds the entry sourceKey (an
		/// empty targetKey adds nothing); deleteSource takes sourceKey out of those lists.
		/// </summary>
		internal void CopyFavoriteListEntries(string sourceKey, string targetKey, bool deleteSource)
		{
			int iSourceMachine = 0, iSourceSequence = 0, iTargetMachine = 0, iTargetSequence = 0;
			// Without an account row for the source there is nothing to copy or delete, so the
			// method returns before creating the favourites object.
			if (!this.ReadRecordIds(sourceKey, ref iSourceMachine, ref iSourceSequence))
				return;
			// Copying needs a non-empty target that also has an account row. A missing target row
			// skips only the copy, and deleteSource still runs.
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
						// For each selected row, the reference ids are switched to the target's
						// before Insert. The row's other values stay, and a new row pointing at
						// the target is added.
						favorites.Data_Machine_Id_Ref = iTargetMachine;
						favorites.Sequence_Number_Ref = iTargetSequence;
						favorites.Insert();
					}
					while (favorites.GetNext());
					favorites.EndSelect();
				}
			}
			// The delete pass runs after the copy and re-selects by the source ids, because the
			// copy loop overwrote them in the object.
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
			// Same copy-then-delete pattern as the favourites, but keyed by client id and contact
			// number rather than record ids. No account lookup is made, so the target key only
			// needs to parse.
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
						// Switching ClientID and ContactNo before Insert adds the selected
						// membership again under the target.
						members.ClientID = target.Value1;
						members.ContactNo = Convert.ToInt32(target.Value2);
						members.Insert();
					}
					while (members.GetNext());
					members.EndSelect();
				}
			}
			// CombineEntries passes deleteSourceEntry here, making this the only copy step that
			// can remove the source's rows.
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
			// ToAccountKey fills the account's key fields from sKey, and Select(1) then returns
			// the first matching row, whose ids are copied out.
			AbEntry.ToAccountKey(ref account, sKey);
			// EndSelect is called only when a row was found; otherwise the ref arguments keep the
			// values the caller passed.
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
