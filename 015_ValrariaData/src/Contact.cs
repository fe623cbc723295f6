/*
 * Contact is an address-book entry built on AbEntry that adds a person's name parts, company,
 * parent and reports-to keys, and two flags stored as bits. Every constructor runs Reset or one of
 * four init helpers, and each helper calls Reset first, accepts only parent keys for the
 * ContactClientView, OrgView, ContactView or VenueEntry objects, and locks ClientId and
 * ContactNumber 0. The helpers then copy values from a parent entry, a source contact or a
 * DefaultEntry. ReadFromAccount and WriteToAccount move the fields to and from an IAccount record,
 * turning ReportsTo between a ContactView key and a contact number. CheckMandatoryFields reads a
 * per-address-book mask from a static dictionary that all instances share, and
 * GetMandatoryFieldMask adds entries to it; both lock that dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using BridaTix;
using System.Diagnostics.CodeAnalysis;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	[Serializable]
	public class Contact : AbEntry
	{
		/// <summary>
		/// Each MxString field below is null until the first Reset. That call creates it, sets its
		/// physical name and adds it to FieldList, and later Reset calls only clear its value.
		/// </summary>
		public MxString MrMs;
		public MxString FirstName;
		public MxString MiddleName;
		public MxString LastName;
		public MxString Position;
		public MxString Salutation;
		public MxString CompanyName;
		/// <summary>
		/// ReadFromAccount fills this from the account's Company_Name, whatever the record type.
		/// </summary>
		public MxString Parent;
		/// <summary>
		/// Holds the full key string of the parent entry. ReadFromAccount always points it at
		/// contact number 0 of the same client.
		/// </summary>
		public MxString ParentKey;
		/// <summary>
		/// Holds a ContactView key string rather than a number. WriteToAccount turns it back into
		/// Reports_To_Contact_Number only when the key names this contact's own client.
		/// </summary>
		public MxString ReportsTo;
		/// <summary>
		/// Holds the whole integer read from Receives_Letters. ReceivesMail is a boolean view on
		/// bit 0x1 of it, so the master must exist before ReceivesMail is built.
		/// </summary>
		private MxBitMaster ReceivesMailMaster;
		public MxBoolean ReceivesMail;
		/// <summary>
		/// Same arrangement as ReceivesMailMaster, backing UseCompanyName on bit 0x1 and stored to
		/// Use_Client_Name.
		/// </summary>
		private MxBitMaster UseCompanyNameMaster;
		public MxBoolean UseCompanyName;

		/// <summary>
		/// Fills a new contact from a parent entry. Values the parent leaves empty come from
		/// pDefaultEntry. Reset runs first so every field exists and is blank before copying. A
		/// parent key of any other object type throws MxKeyTypeException, and the e-mail
		/// descriptions after the if block are then never set.
		/// </summary>
		private void InitFromParentEntry(AbEntry entry, DefaultEntry pDefaultEntry)
		{
			Reset();

			MxKey temp_MxKey = new MxKey( entry.m_key.ToString() );
			if ( temp_MxKey.IsForObject( "ContactClientView" ) || temp_MxKey.IsForObject( "OrgView" ) ||
				temp_MxKey.IsForObject( "ContactView" ) || temp_MxKey.IsForObject( "VenueEntry" ) )
			{
				// ClientId is taken from the parent key and locked. ContactNumber starts at 0 and
				// is locked too, so the key built in Reset reads "clientId@0".
				ClientId.m_sValue = temp_MxKey.Value1;
				ClientId.m_bModifiable = false;
				ContactNumber.m_iValue = 0;
				ContactNumber.m_bModifiable = false;
				// Stores the parent's own key text, not the "clientId@0" key of this contact.
				ParentKey.m_sValue = entry.m_key.ToString();

				Owner.m_sValue = entry.Owner.m_sValue;
				ReadAccess.m_sValue = entry.ReadAccess.m_sValue;

				Department.m_sValue = entry.Department.m_sValue;
				Division.m_sValue = entry.Division.m_sValue;

				Phone1.m_sValue = entry.Phone1.m_sValue;
				Phone2.m_sValue = entry.Phone2.m_sValue;
				Phone3.m_sValue = entry.Phone3.m_sValue;
				Phone4.m_sValue = entry.Phone4.m_sValue;

				Phone1Extension.m_sValue = entry.Phone1Extension.m_sValue;
				Phone2Extension.m_sValue = entry.Phone2Extension.m_sValue;
				Phone3Extension.m_sValue = entry.Phone3Extension.m_sValue;
				Phone4Extension.m_sValue = entry.Phone4Extension.m_sValue;

				Phone1Description.m_sValue = entry.Phone1Description.m_sValue;
				Phone2Description.m_sValue = entry.Phone2Description.m_sValue;
				Phone3Description.m_sValue = entry.Phone3Description.m_sValue;
				Phone4Description.m_sValue = entry.Phone4Description.m_sValue;

				CurrentAddress.AddressLine1.m_sValue = entry.CurrentAddress.AddressLine1.m_sValue;
				CurrentAddress.AddressLine2.m_sValue = entry.CurrentAddress.AddressLine2.m_sValue;
				CurrentAddress.City.m_sValue = entry.CurrentAddress.City.m_sValue;
				CurrentAddress.StateProvince.m_sValue = entry.CurrentAddress.StateProvince.m_sValue;
				CurrentAddress.ZipCode.m_sValue = entry.CurrentAddress.ZipCode.m_sValue;
				CurrentAddress.Country.m_sValue = entry.CurrentAddress.Country.m_sValue;
				Address temp_Address = entry.CurrentAddress;
				CurrentAddress.Latitude.m_dValue = temp_Address.Latitude.m_dValue;
				CurrentAddress.Longitude.m_dValue = temp_Address.Longitude.m_dValue;

				// Defaults only fill gaps. For example, a parent Department of "" with a default
				// of "Sales" gives "Sales", while a parent value of "Ops" is kept.
				if ( Department.m_sValue.Length == 0 )
				{
					Department.m_sValue = pDefaultEntry.Department.m_sValue;
				}
				if ( Division.m_sValue.Length == 0 )
				{
					Division.m_sValue = pDefaultEntry.Division.m_sValue;
				}

				if ( Phone1.m_sValue.Length == 0 )
				{
					Phone1.m_sValue = pDefaultEntry.Phone1.m_sValue;
				}
				if ( Phone2.m_sValue.Length == 0 )
				{
					Phone2.m_sValue = pDefaultEntry.Phone2.m_sValue;
				}
				if ( Phone3.m_sValue.Length == 0 )
				{
					Phone3.m_sValue = pDefaultEntry.Phone3.m_sValue;
				}
				if ( Phone4.m_sValue.Length == 0 )
				{
					Phone4.m_sValue = pDefaultEntry.Phone4.m_sValue;
				}

				if ( Phone1Extension.m_sValue.Length == 0 )
				{
					Phone1Extension.m_sValue = pDefaultEntry.Phone1Extension.m_sValue;
				}
				if ( Phone2Extension.m_sValue.Length == 0 )
				{
					Phone2Extension.m_sValue = pDefaultEntry.Phone2Extension.m_sValue;
				}
				if ( Phone3Extension.m_sValue.Length == 0 )
				{
					Phone3Extension.m_sValue = pDefaultEntry.Phone3Extension.m_sValue;
				}
				if ( Phone4Extension.m_sValue.Length == 0 )
				{
					Phone4Extension.m_sValue = pDefaultEntry.Phone4Extension.m_sValue;
				}

				if ( Phone1Description.m_sValue.Length == 0 )
				{
					Phone1Description.m_sValue = pDefaultEntry.Phone1Description.m_sValue;
				}
				if ( Phone2Description.m_sValue.Length == 0 )
				{
					Phone2Description.m_sValue = pDefaultEntry.Phone2Description.m_sValue;
				}
				if ( Phone3Description.m_sValue.Length == 0 )
				{
					Phone3Description.m_sValue = pDefaultEntry.Phone3Description.m_sValue;
				}
				if ( Phone4Description.m_sValue.Length == 0 )
				{
					Phone4Description.m_sValue = pDefaultEntry.Phone4Description.m_sValue;
				}

				// The name fields come from the defaults without any check for empty values.
				// LastName is never set here, so it stays empty from Reset even though Reset marks
				// it mandatory.
				MrMs.m_sValue = pDefaultEntry.MrMs.m_sValue;
				FirstName.m_sValue = pDefaultEntry.FirstName.m_sValue;
				MiddleName.m_sValue = pDefaultEntry.MiddleName.m_sValue;
				Position.m_sValue = pDefaultEntry.Position.m_sValue;
				Salutation.m_sValue = pDefaultEntry.Salutation.m_sValue;
			}
			else
			{
				throw new MxKeyTypeException( entry.Key );
			}

			// Only reached when the key check passed, because the else branch throws.
			EmailAddress1Description.m_sValue = pDefaultEntry.EmailAddress1Description.m_sValue;
			EmailAddress2Description.m_sValue = pDefaultEntry.EmailAddress2Description.m_sValue;
			EmailAddress3Description.m_sValue = pDefaultEntry.EmailAddress3Description.m_sValue;
		}

		public Contact(AbEntry pParentAbEntry, Contact sourceContact, Address parentMainAddress)
		{
			// bInitialized stays false if the init helper throws. The finally block then disposes
			// the base object before the exception leaves the constructor, and on success it does
			// nothing. Every constructor below follows this same pattern.
			bool bInitialized = false;
			try
			{
				InitFromSourceContact(pParentAbEntry, sourceContact, parentMainAddress);
				bInitialized = true;
			}
			finally
			{
				if (!bInitialized) { base.Dispose(true); }
			}
		}

		/// <summary>
		/// Builds a contact under a parent entry, taking gaps and name parts from the defaults
		/// through InitFromParentEntry.
		/// </summary>
		public Contact(AbEntry pParentAbEntry, DefaultEntry pDefaultEntry)
		{
			bool bInitialized = false;
			try
			{
				InitFromParentEntry(pParentAbEntry, pDefaultEntry);
				bInitialized = true;
			}
			finally
			{
				if (!bInitialized) { base.Dispose(true); }
			}
		}

		/// <summary>
		/// Builds a contact that knows only its parent key. It sets the key fields and ParentKey
		/// and leaves all other fields blank.
		/// </summary>
		public Contact(string sParentKey)
		{
			bool bInitialized = false;
			try
			{
				InitFromParentKey(sParentKey);
				bInitialized = true;
			}
			finally
			{
				if (!bInitialized) { base.Dispose(true); }
			}
		}

		public Contact(string sParentKey, DefaultEntry pDefaultEntry)
		{
			bool bInitialized = false;
			try
			{
				InitFromParentKeyWithDefaults(sParentKey, pDefaultEntry);
				bInitialized = true;
			}
			finally
			{
				if (!bInitialized) { base.Dispose(true); }
			}
		}

		public Contact()
		{
			bool bInitialized = false;
			try
			{
				Reset();
				bInitialized = true;
			}
			finally
			{
				if (!bInitialized) { base.Dispose(true); }
			}
		}

		/// <summary>
		/// These internal overloads pass the bool to the base constructor and do nothing else with
		/// it. They then run the same init path as the matching public constructor.
		/// </summary>
		internal Contact(AbEntry entry, DefaultEntry pDefaultEntry, [MarshalAs(UnmanagedType.U1)] bool ignored_bool)
			:
			base(ignored_bool)
		{
			bool bInitialized = false;
			try
			{
				InitFromParentEntry(entry, pDefaultEntry);
				bInitialized = true;
			}
			finally
			{
				if (!bInitialized) { base.Dispose(true); }
			}
		}

		internal Contact(string sParentKey, [MarshalAs(UnmanagedType.U1)] bool ignored_bool)
			:
			base(ignored_bool)
		{
			bool bInitialized = false;
			try
			{
				InitFromParentKey(sParentKey);
				bInitialized = true;
			}
			finally
			{
				if (!bInitialized) { base.Dispose(true); }
			}
		}

		internal Contact(string sParentKey, DefaultEntry pDefaultEntry, [MarshalAs(UnmanagedType.U1)] bool ignored_bool)
			:
			base(ignored_bool)
		{
			bool bInitialized = false;
			try
			{
				InitFromParentKeyWithDefaults(sParentKey, pDefaultEntry);
				bInitialized = true;
			}
			finally
			{
				if (!bInitialized) { base.Dispose(true); }
			}
		}

		internal Contact([MarshalAs(UnmanagedType.U1)] bool ignored_bool)
			:
			base(ignored_bool)
		{
			bool bInitialized = false;
			try
			{
				Reset();
				bInitialized = true;
			}
			finally
			{
				if (!bInitialized) { base.Dispose(true); }
			}
		}

		/// <summary>
		/// Copies a contact onto a new parent. Phones, department, owner, access, names (LastName
		/// included) and e-mail descriptions come from sourceContact, but the address comes from
		/// parentMainAddress. The key check uses pParentAbEntry's key, and on failure it throws
		/// MxKeyTypeException.
		/// </summary>
		private void InitFromSourceContact(AbEntry pParentAbEntry, Contact sourceContact, Address parentMainAddress)
		{
			Reset();

			MxKey temp_MxKey = new MxKey( pParentAbEntry.m_key.ToString() );
			if ( temp_MxKey.IsForObject( "ContactClientView" ) || temp_MxKey.IsForObject( "OrgView" ) ||
				temp_MxKey.IsForObject( "ContactView" ) || temp_MxKey.IsForObject( "VenueEntry" ) )
			{
				ClientId.m_sValue = temp_MxKey.Value1;
				ClientId.m_bModifiable = false;
				ContactNumber.m_iValue = 0;
				ContactNumber.m_bModifiable = false;
				ParentKey.m_sValue = pParentAbEntry.m_key.ToString();

				Owner.m_sValue = sourceContact.Owner.m_sValue;
				ReadAccess.m_sValue = sourceContact.ReadAccess.m_sValue;

				Department.m_sValue = sourceContact.Department.m_sValue;
				Division.m_sValue = sourceContact.Division.m_sValue;

				Phone1.m_sValue = sourceContact.Phone1.m_sValue;
				Phone2.m_sValue = sourceContact.Phone2.m_sValue;
				Phone3.m_sValue = sourceContact.Phone3.m_sValue;
				Phone4.m_sValue = sourceContact.Phone4.m_sValue;

				Phone1Extension.m_sValue = sourceContact.Phone1Extension.m_sValue;
				Phone2Extension.m_sValue = sourceContact.Phone2Extension.m_sValue;
				Phone3Extension.m_sValue = sourceContact.Phone3Extension.m_sValue;
				Phone4Extension.m_sValue = sourceContact.Phone4Extension.m_sValue;

				Phone1Description.m_sValue = sourceContact.Phone1Description.m_sValue;
				Phone2Description.m_sValue = sourceContact.Phone2Description.m_sValue;
				Phone3Description.m_sValue = sourceContact.Phone3Description.m_sValue;
				Phone4Description.m_sValue = sourceContact.Phone4Description.m_sValue;

				// The address is taken from the parent's main address, not from the source
				// contact. Latitude and longitude are copied along with it.
				CurrentAddress.AddressLine1.m_sValue = parentMainAddress.AddressLine1.m_sValue;
				CurrentAddress.AddressLine2.m_sValue = parentMainAddress.AddressLine2.m_sValue;
				CurrentAddress.City.m_sValue = parentMainAddress.City.m_sValue;
				CurrentAddress.StateProvince.m_sValue = parentMainAddress.StateProvince.m_sValue;
				CurrentAddress.ZipCode.m_sValue = parentMainAddress.ZipCode.m_sValue;
				CurrentAddress.Country.m_sValue = parentMainAddress.Country.m_sValue;
				CurrentAddress.Latitude.m_dValue = parentMainAddress.Latitude.m_dValue;
				CurrentAddress.Longitude.m_dValue = parentMainAddress.Longitude.m_dValue;

				MrMs.m_sValue = sourceContact.MrMs.m_sValue;
				LastName.m_sValue = sourceContact.LastName.m_sValue;
				FirstName.m_sValue = sourceContact.FirstName.m_sValue;
				MiddleName.m_sValue = sourceContact.MiddleName.m_sValue;
				Position.m_sValue = sourceContact.Position.m_sValue;
				Salutation.m_sValue = sourceContact.Salutation.m_sValue;
			}
			else
			{
				throw new MxKeyTypeException( sourceContact.Key );
			}

			EmailAddress1Description.m_sValue = sourceContact.EmailAddress1Description.m_sValue;
			EmailAddress2Description.m_sValue = sourceContact.EmailAddress2Description.m_sValue;
			EmailAddress3Description.m_sValue = sourceContact.EmailAddress3Description.m_sValue;
		}

		/// <summary>
		/// Sets only the key-related fields. ParentKey is assigned after the type check, so a
		/// rejected key throws before ParentKey changes from the empty value Reset left.
		/// </summary>
		private void InitFromParentKey(string sParentKey)
		{
			Reset();

			MxKey temp_MxKey = new MxKey( sParentKey );
			if ( temp_MxKey.IsForObject( "ContactClientView" ) || temp_MxKey.IsForObject( "OrgView" ) ||
				temp_MxKey.IsForObject( "ContactView" ) || temp_MxKey.IsForObject( "VenueEntry" ) )
			{
				ClientId.m_sValue = temp_MxKey.Value1;
				ClientId.m_bModifiable = false;
				ContactNumber.m_iValue = 0;
				ContactNumber.m_bModifiable = false;
			}
			else
			{
				throw new MxKeyTypeException( sParentKey );
			}

			ParentKey.m_sValue = sParentKey;
		}

		private void InitFromParentKeyWithDefaults(string sParentKey, DefaultEntry pDefaultEntry)
		{
			// Reset first, then the same key check and locking as InitFromParentKey, followed by
			// copying every defaultable field from pDefaultEntry.
			Reset();

			MxKey temp_MxKey = new MxKey( sParentKey );
			if ( temp_MxKey.IsForObject( "ContactClientView" ) || temp_MxKey.IsForObject( "OrgView" ) ||
				temp_MxKey.IsForObject( "ContactView" ) || temp_MxKey.IsForObject( "VenueEntry" ) )
			{
				ClientId.m_sValue = temp_MxKey.Value1;
				ClientId.m_bModifiable = false;
				ContactNumber.m_iValue = 0;
				ContactNumber.m_bModifiable = false;
			}
			else
			{
				throw new MxKeyTypeException( sParentKey );
			}

			ParentKey.m_sValue = sParentKey;

			// No parent entry is read, so the default entry gives the department, phones, names
			// and e-mail descriptions, as it does for those a parent entry leaves empty.
			Department.m_sValue = pDefaultEntry.Department.m_sValue;
			Division.m_sValue = pDefaultEntry.Division.m_sValue;

			Phone1.m_sValue = pDefaultEntry.Phone1.m_sValue;
			Phone2.m_sValue = pDefaultEntry.Phone2.m_sValue;
			Phone3.m_sValue = pDefaultEntry.Phone3.m_sValue;
			Phone4.m_sValue = pDefaultEntry.Phone4.m_sValue;

			Phone1Extension.m_sValue = pDefaultEntry.Phone1Extension.m_sValue;
			Phone2Extension.m_sValue = pDefaultEntry.Phone2Extension.m_sValue;
			Phone3Extension.m_sValue = pDefaultEntry.Phone3Extension.m_sValue;
			Phone4Extension.m_sValue = pDefaultEntry.Phone4Extension.m_sValue;

			Phone1Description.m_sValue = pDefaultEntry.Phone1Description.m_sValue;
			Phone2Description.m_sValue = pDefaultEntry.Phone2Description.m_sValue;
			Phone3Description.m_sValue = pDefaultEntry.Phone3Description.m_sValue;
			Phone4Description.m_sValue = pDefaultEntry.Phone4Description.m_sValue;

			MrMs.m_sValue = pDefaultEntry.MrMs.m_sValue;
			FirstName.m_sValue = pDefaultEntry.FirstName.m_sValue;
			MiddleName.m_sValue = pDefaultEntry.MiddleName.m_sValue;
			Position.m_sValue = pDefaultEntry.Position.m_sValue;
			Salutation.m_sValue = pDefaultEntry.Salutation.m_sValue;

			EmailAddress1Description.m_sValue = pDefaultEntry.EmailAddress1Description.m_sValue;
			EmailAddress2Description.m_sValue = pDefaultEntry.EmailAddress2Description.m_sValue;
			EmailAddress3Description.m_sValue = pDefaultEntry.EmailAddress3Description.m_sValue;
		}

		/// <summary>
		/// Calls base.Reset first, then either creates each field of this class (first call) or
		/// clears it (later calls). Fields are added to FieldList only once, so repeated Reset
		/// calls never add duplicates. Labels are filled only when populateFieldLabels is true. The
		/// method ends with BuildKey.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			if ( null == FullName )
			{
				// FullName and LastName both map to the physical name "NAME".
				FullName = new MxString("FullName", populateFieldLabels ? "Full Name" : "", 0, 60, false);
				FullName.m_PhysicalName = "NAME";
				FieldList.Add(FullName);
			}
			else
			{
				FullName.m_sValue = "";
			}

			if ( null == MrMs )
			{
				MrMs = new MxString("MrMs", populateFieldLabels ? "Mr./Ms." : "", 0, 39, true);
				MrMs.m_PhysicalName = "MR_MS";
				FieldList.Add(MrMs);
			}
			else
			{
				MrMs.m_sValue = "";
			}

			if ( null == FirstName )
			{
				FirstName = new MxString("FirstName", populateFieldLabels ? "First Name" : "", 0, 79, true);
				FirstName.m_PhysicalName = "FIRST_NAME";
				FieldList.Add(FirstName);
			}
			else
			{
				FirstName.m_sValue = "";
			}

			if ( null == MiddleName )
			{
				MiddleName = new MxString("MiddleName", populateFieldLabels ? "Middle Name" : "", 0, 39, true);
				MiddleName.m_PhysicalName = "INITIAL";
				FieldList.Add(MiddleName);
			}
			else
			{
				MiddleName.m_sValue = "";
			}

			if ( null == LastName )
			{
				LastName = new MxString("LastName", populateFieldLabels ? "Last Name" : "", 0, 79, true);
				LastName.m_PhysicalName = "NAME";
				FieldList.Add(LastName);
			}
			else
			{
				LastName.m_sValue = "";
			}

			if ( null == Position )
			{
				Position = new MxString("Position", populateFieldLabels ? "Position" : "", 0, 79, true);
				Position.m_PhysicalName = "TITLE";
				FieldList.Add(Position);
			}
			else
			{
				Position.m_sValue = "";
			}

			if ( null == Salutation )
			{
				Salutation = new MxString("Salutation", populateFieldLabels ? "Salutation" : "", 0, 79, true);
				Salutation.m_PhysicalName = "SALUTATION";
				FieldList.Add(Salutation);
			}
			else
			{
				Salutation.m_sValue = "";
			}

			if ( null == CompanyName )
			{
				CompanyName = new MxString("CompanyName", populateFieldLabels ? "Company" : "", 0, 60, false);
				CompanyName.m_PhysicalName = "COMPANY_NAME";
				FieldList.Add(CompanyName);
			}
			else
			{
				CompanyName.m_sValue = "";
			}

			if ( null == Parent )
			{
				Parent = new MxString("Parent", populateFieldLabels ? "Contact Manager" : "", 0, 60, false);
				FieldList.Add(Parent);
			}
			else
			{
				Parent.m_sValue = "";
			}

			if ( null == ParentKey )
			{
				// Parent and ParentKey get no m_PhysicalName here, unlike the other fields of this
				// class.
				ParentKey = new MxString("ParentKey", populateFieldLabels ? "Unused Parent Relationship Key" : "", 0, 500, false);
				FieldList.Add(ParentKey);
			}
			else
			{
				ParentKey.m_sValue = "";
			}

			if ( null == ReportsTo )
			{
				ReportsTo = new MxString("ReportsTo", populateFieldLabels ? "Reports To" : "", 0, 500, true);
				ReportsTo.m_PhysicalName = "REPORTS_TO";
				FieldList.Add(ReportsTo);
			}
			else
			{
				ReportsTo.m_sValue = "";
			}

			if ( null == ReceivesMailMaster )
			{
				// The master is created before ReceivesMail because the boolean takes it by ref.
				// On a later Reset, zeroing the master clears the flag.
				ReceivesMailMaster = new MxBitMaster( 0 );
			}
			else
			{
				ReceivesMailMaster.m_iValue = 0;
			}
			if ( null == ReceivesMail )
			{
				ReceivesMail = new MxBoolean("ReceivesMail", populateFieldLabels ? "Receives Mail" : "", ref ReceivesMailMaster, 0x1, false, true);
				FieldList.Add( ReceivesMail );
			}
			else
			{
				// Clears the flag through the boolean's own master reference, which holds the same
				// value as ReceivesMailMaster.
				ReceivesMail.master.m_iValue = 0;
			}

			if ( null == UseCompanyNameMaster )
			{
				UseCompanyNameMaster = new MxBitMaster( 0 );
			}
			else
			{
				UseCompanyNameMaster.m_iValue = 0;
			}
			if ( null == UseCompanyName )
			{
				UseCompanyName = new MxBoolean("UseCompanyName", populateFieldLabels ? "Use Company Name" : "", ref UseCompanyNameMaster, 0x1, false, true);
				FieldList.Add( UseCompanyName );
			}
			else
			{
				UseCompanyName.master.m_iValue = 0;
			}

			// LastName is mandatory after every Reset, whatever the address-book mask says.
			LastName.m_bMandatory = true;

			// The option-list ids are set again on every Reset, including for Department and
			// Division, which the base class holds.
			MrMs.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_MRMS);
			Position.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_POSITION);
			Salutation.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_SALUTATION);
			Department.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_DEPARTMENT);
			Division.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_DIVISION);

			BuildKey();
		}

		/// <summary>
		/// Marks fields mandatory from the mask stored for m_AddrBookKey. A null or empty key, or a
		/// key with no dictionary entry, leaves the mask empty. The mask only ever sets flags to
		/// true, so flags from earlier calls or from Reset are never cleared here.
		/// </summary>
		public override void CheckMandatoryFields()
		{
			string sMask = "";
			if (m_AddrBookKey != null && m_AddrBookKey.Length > 0)
			{
				lock (m_MandatoryFieldsMaskDict)
				{
					if (m_MandatoryFieldsMaskDict.ContainsKey(m_AddrBookKey))
					{
						sMask = m_MandatoryFieldsMaskDict[m_AddrBookKey].Mask;
					}
				}
			}

			// The mask is read as alternating id and flag tokens split on ',' and ':'. For
			// example, "4:1,7:0,18:2" makes LastName and Phone1 mandatory and skips Department. An
			// empty mask splits into one empty token, so the loop ends at the second MoveNext.
			IEnumerator pFieldMasks = sMask.Split(new Char[] { ',', ':' }).GetEnumerator();
			while (pFieldMasks.MoveNext())
			{
				string sFieldId = pFieldMasks.Current.ToString();
				// A trailing id with no flag is ignored.
				if (!pFieldMasks.MoveNext())
				{
					break;
				}
				// Only the first character of the flag counts. An empty flag token throws
				// IndexOutOfRangeException.
				char cFlag = pFieldMasks.Current.ToString()[0];
				// Only flags '1' and '2' make a field mandatory. Any other flag moves on to the
				// next pair.
				if ('1' != cFlag && '2' != cFlag)
				{
					continue;
				}

				// A non-numeric id makes Convert.ToInt32 throw FormatException. Ids with no case
				// fall to default and are ignored.
				switch (System.Convert.ToInt32(sFieldId))
				{
					// MrMs
					case 1:
						MrMs.m_bMandatory = true;
						break;
					// FirstName
					case 2:
						FirstName.m_bMandatory = true;
						break;
					// MiddleName
					case 3:
						MiddleName.m_bMandatory = true;
						break;
					// LastName
					case 4:
						LastName.m_bMandatory = true;
						break;
					// Position
					case 5:
						Position.m_bMandatory = true;
						break;
					// Salutation
					case 6:
						Salutation.m_bMandatory = true;
						break;
					// Department
					case 7:
						Department.m_bMandatory = true;
						break;
					// Division
					case 8:
						Division.m_bMandatory = true;
						break;
					// Company - Non mandatory field
					case 9:
						break;

					// Address fields
					case 10:
						CurrentAddress.AddressLine1.m_bMandatory = true;
						break;
					case 11:
						CurrentAddress.AddressLine2.m_bMandatory = true;
						break;
					case 12:
						CurrentAddress.City.m_bMandatory = true;
						break;
					case 13:
						CurrentAddress.StateProvince.m_bMandatory = true;
						break;
					case 14:
						CurrentAddress.ZipCode.m_bMandatory = true;
						break;
					case 15:
						CurrentAddress.Country.m_bMandatory = true;
						break;

					//Url
					case 16:
						// Some ids set boolean properties on the entry rather than m_bMandatory on
						// a field.
						IsWebsiteMandatory = true;
						break;

					//Phone fields
					case 17:
						Phone1Description.m_bMandatory = true;
						break;
					case 18:
						Phone1.m_bMandatory = true;
						break;
					case 19:
						Phone1Extension.m_bMandatory = true;
						break;
					case 20:
						Phone2Description.m_bMandatory = true;
						break;
					case 21:
						Phone2.m_bMandatory = true;
						break;
					case 22:
						Phone2Extension.m_bMandatory = true;
						break;
					case 23:
						Phone3Description.m_bMandatory = true;
						break;
					case 24:
						Phone3.m_bMandatory = true;
						break;
					case 25:
						Phone3Extension.m_bMandatory = true;
						break;
					case 26:
						Phone4Description.m_bMandatory = true;
						break;
					case 27:
						Phone4.m_bMandatory = true;
						break;
					case 28:
						Phone4Extension.m_bMandatory = true;
						break;

					//Email fields
					case 29:
						EmailAddress1Description.m_bMandatory = true;
						break;
					case 30:
						EmailAddress1.m_bMandatory = true;
						break;
					case 31:
						EmailAddress2Description.m_bMandatory = true;
						break;
					case 32:
						IsEmail2Mandatory = true;
						break;
					case 33:
						EmailAddress3Description.m_bMandatory = true;
						break;
					case 34:
						IsEmail3Mandatory = true;
						break;

					//Do not solicit
					case 35:
						IsDoNotSolicitMandatory = true;
						break;
					// Category
					case 36:
						IsCategoryMandatory = true;
						break;
					// Account Manager
					case 37:
						AccountManager.m_bMandatory = true;
						break;
					// Reports To
					case 38:
						ReportsTo.m_bMandatory = true;
						break;
					//OwnerId
					case 39:
						Owner.m_bMandatory = true;
						break;
					//Client id
					case 40:
						ClientId.m_bMandatory = true;
						break;
					//Partner field
					case 41:
						IsPartnerFieldMandatory = true;
						break;

					// Non mandatory field
					case 42:
						break;

					//MaxExchange
					case 43:
						IsMaxExchangeMandatory = true;
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Runs the base read first, then fills this class's fields from the account and returns
		/// the base result. CompanyName takes Company_Name for record type "C" and Individual_Firm
		/// for any other type, while Parent always takes Company_Name.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool ReadFromAccount(BridaTix.IAccount ac, [MarshalAs(UnmanagedType.U1)] bool newRecord)
		{
			bool bResult = base.ReadFromAccount(ac, newRecord);

			// FullName is built from the first name, initial and last name of the account.
			string str_Name = AbEntry.ConstructFullName(ac.First_Name, ac.Initial, ac.Name);
			FullName.m_sValue = str_Name;
			LastName.m_sValue = ac.Name;
			MrMs.m_sValue = ac.Mr_Ms;
			FirstName.m_sValue = ac.First_Name;
			MiddleName.m_sValue = ac.Initial;
			Salutation.m_sValue = ac.Salutation;
			Position.m_sValue = ac.Title;
			CompanyName.m_sValue = (0 == ac.Record_Type.CompareTo("C")) ? ac.Company_Name : ac.Individual_Firm;
			Parent.m_sValue = ac.Company_Name;
			string temp_string = "";
			// A ReportsTo key is built only for a positive contact number. For client "A1" and
			// number 3 it is a ContactView key with value "A1@3". Zero or a negative number leaves
			// ReportsTo empty.
			if ( 0 < ac.Reports_To_Contact_Number )
			{
				MxKey temp_MxKey = new MxKey();
				temp_MxKey.ObjectName = "ContactView";
				temp_MxKey.Value = ac.Client_Id + MxKey.DELIM + System.Convert.ToString(ac.Reports_To_Contact_Number);
				temp_string = temp_MxKey.ToString();
			}
			ReportsTo.m_sValue = temp_string;

			// The parent key always points at contact number 0 of the same client: OrgView for
			// record type "C", ContactClientView otherwise. For client "A1" the value is "A1@0".
			MxKey temp_MxKey2 = new MxKey();
			temp_MxKey2.ObjectName = (0 == ac.Record_Type.CompareTo("C")) ? "OrgView" : "ContactClientView";
			temp_MxKey2.Value = ac.Client_Id + MxKey.DELIM + "0";
			temp_string = temp_MxKey2.ToString();
			ParentKey.m_sValue = temp_string;

			int temp_int = ac.Receives_Letters;
			// The whole Receives_Letters integer goes into the master. ReceivesMail then reports
			// only bit 0x1 of it.
			ReceivesMailMaster.m_iValue = temp_int;

			temp_int = ac.Use_Client_Name;
			UseCompanyNameMaster.m_iValue = temp_int;

			// Rebuilds the key from ClientId and ContactNumber as they stand after the read.
			BuildKey();

			return bResult;
		}

		/// <summary>
		/// Trims LastName, runs the base write, then writes each field of this class whose value
		/// differs from the account. FieldPublicEqual gets the account value, the new value and
		/// isChanged, and the account field is assigned only when it returns true. The method
		/// returns true whatever the base write did.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool WriteToAccount(BridaTix.IAccount ac, [MarshalAs(UnmanagedType.U1)] bool newRecord, ref bool isChanged, ref int changeCount)
		{
			//ensure LastName is stored in 'trimmed' form
			string str_SavedLast = LastName.m_sValue.Trim();
			LastName.m_sValue = str_SavedLast;
			// An empty LastName after trimming goes to checkMandatory before anything is written.
			if ( 0 == LastName.m_sValue.Length ) { LastName.checkMandatory(); }

			base.WriteToAccount(ac, newRecord, ref isChanged, ref changeCount);

			// Name_Type is always written as "2" for a contact.
			if ( FieldPublicEqual(ac.Name_Type, "2", ref isChanged) ) { ac.Name_Type = "2"; }
			if ( FieldPublicEqual(ac.Mr_Ms, MrMs.m_sValue, ref isChanged) ) { ac.Mr_Ms = MrMs.m_sValue; }
			if ( FieldPublicEqual(ac.First_Name, FirstName.m_sValue, ref isChanged) ) { ac.First_Name = FirstName.m_sValue; }
			if ( FieldPublicEqual(ac.Initial, MiddleName.m_sValue, ref isChanged) ) { ac.Initial = MiddleName.m_sValue; }
			if ( FieldPublicEqual(ac.Name, LastName.m_sValue, ref isChanged) ) { ac.Name = LastName.m_sValue; }
			if ( FieldPublicEqual(ac.Title, Position.m_sValue, ref isChanged) ) { ac.Title = Position.m_sValue; }
			if ( FieldPublicEqual(ac.Salutation, Salutation.m_sValue, ref isChanged) ) { ac.Salutation = Salutation.m_sValue; }

			if ( FieldPublicEqual(ac.Receives_Letters, ReceivesMailMaster.m_iValue, ref isChanged) )
				ac.Receives_Letters = ReceivesMailMaster.m_iValue;
			if ( FieldPublicEqual(ac.Use_Client_Name, UseCompanyNameMaster.m_iValue, ref isChanged) )
				ac.Use_Client_Name = UseCompanyNameMaster.m_iValue;

			// Reports_To_Contact_Number becomes 0 unless ReportsTo holds a ContactView key for
			// this contact's own client. For ClientId "A1", the key "A1@3" gives 3, while a key
			// for client "B2", another object type or an empty ReportsTo gives 0. A non-numeric
			// second value makes Convert.ToInt32 throw.
			int new_contact_number = 0;
			if ( 0 < ReportsTo.m_sValue.Length )
			{
				MxKey mxkey_ReportsTo = new MxKey( ReportsTo.m_sValue);
				if ( mxkey_ReportsTo.IsForObject( "ContactView" ) && 0 == mxkey_ReportsTo.Value1.CompareTo( ClientId.m_sValue ) )
				{
					new_contact_number = System.Convert.ToInt32(mxkey_ReportsTo.Value2);
				}
			}
			if ( FieldPublicEqual(ac.Reports_To_Contact_Number, new_contact_number, ref isChanged) )
			{
				ac.Reports_To_Contact_Number = new_contact_number;
			}

			return true;
		}

		/// <summary>
		/// The key value is "ClientId@ContactNumber", for example "A1@0" for a contact not yet
		/// numbered.
		/// </summary>
		internal override void BuildKey()
		{
			m_key.ObjectName = "ContactView";
			m_key.Value = ClientId.ToString() + MxKey.DELIM + ContactNumber.ToString();
		}

		/// <summary>
		/// Finds the account record for this contact's own key.
		/// </summary>
		internal override void SeekAccount(ref BridaTix.IAccount ac)
		{
			SeekContactAccount(ref ac, m_key.ToString());
		}

		/// <summary>
		/// Accepts only ContactView keys, and any other key throws MxKeyTypeException. Setting the
		/// account position is left to AbEntry.ToAccountKey.
		/// </summary>
		internal static void SeekContactAccount(ref BridaTix.IAccount ac, string sKey)
		{
			MxKey temp_MxKey = new MxKey( sKey );
			if ( temp_MxKey.IsForObject( "ContactView" ) )
			{
				AbEntry.ToAccountKey( ref ac, sKey );
			}
			else
			{
				throw new MxKeyTypeException( sKey );
			}
		}

		/// <summary>
		/// Returns the shared mask for an address-book key. A null or empty key returns null. The
		/// first request for a key adds an empty MandatoryFieldMask, and later requests return that
		/// same instance, so changes to it are seen by CheckMandatoryFields.
		/// </summary>
		internal static MandatoryFieldMask GetMandatoryFieldMask(string key)
		{
			MandatoryFieldMask m_MfMask = null;

			if (!string.IsNullOrEmpty(key))
			{
				lock (m_MandatoryFieldsMaskDict)
				{
					if (!m_MandatoryFieldsMaskDict.ContainsKey(key))
					{
						m_MandatoryFieldsMaskDict.Add(key, new MandatoryFieldMask());
					}
					m_MfMask = m_MandatoryFieldsMaskDict[key];
				}
			}

			return m_MfMask;
		}

		/// <summary>
		/// With disposing true, the cleanup runs and base.Dispose(true) follows in a finally block,
		/// so the base object is disposed even if the cleanup throws. With disposing false, only
		/// base.Dispose(false) runs.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ManagedCppObjectCleanup();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}

			base.Dispose(false);
		}

		private void ManagedCppObjectCleanup()
		{
		}

		/// <summary>
		/// One dictionary shared by every Contact, keyed by address-book key. Each read or write
		/// shown in this class locks on the dictionary itself.
		/// </summary>
		internal static Dictionary<string, MandatoryFieldMask>
			m_MandatoryFieldsMaskDict = new Dictionary<string, MandatoryFieldMask>();
	}
}
