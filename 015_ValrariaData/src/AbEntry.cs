/*
 * Holds one address-book entry as a set of typed field objects and moves it between those fields
 * and an account record. Reset creates each field once, registers it in FieldList and only clears
 * it on later calls. ReadFromAccount fills the fields from an account, and WriteToAccount copies
 * back only the values that FieldPublicEqual selects. Reset, ReadFromAccount and ResetKey each end
 * in BuildKey, so after them m_key matches the current ClientId and ContactNumber. The static
 * helpers parse, convert and rebuild keys whose value is a client id and a contact number joined
 * by MxKey.DELIM, and most of them accept address, contact, individual-contact and entry object
 * names. Further helpers format names, addresses and phones, apply per-address-book mandatory
 * masks and copy defaults from a DefaultEntry.
 */
#pragma warning disable 1591

namespace Valraria.Data
{
	using System;
	// The integer-keyed string table this file reads as ResourceManager.GetString(id).
	using ResourceManager = Valraria.Data.ResourceStringTable;
	

	/// <summary>
	/// An address-book entry whose public Mx fields are created by Reset and listed in FieldList in
	/// creation order. The key in m_key is derived from ClientId and ContactNumber. The instance
	/// methods dereference these fields without null checks and rely on Reset having run in the
	/// constructor.
	/// </summary>
	[global::System.Serializable]public class AbEntry : MxAbObject
	{
		// The object name of address-book entry keys.
		internal static string KeyName { get { return Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY); } }
		// Field names of the account and detail objects, used in their filters and sort orders.
		internal const string m_sFLD_CLIENTID = "Client_Id";
		internal const string m_sFLD_CONTACTNUMBER = "Contact_Number";
		internal const string m_sFLD_DETAIL_CLIENTID = "Client_Id";
		internal const string m_sFLD_ALPHANUMERICCOL = "AlphaNumericCol";
		// Column names of the entry tables the e-mail hash builds, and the record type of companies.
		internal const string PROP_ENTRY_KEY = "EntryKey";
		internal const string PROP_SEARCH_NAME = "SearchName";
		internal const string PROP_COMPANY = "Company";
		internal const string PROP_FIRST_NAME = "FirstName";
		internal const string PROP_LAST_NAME = "LastName";
		internal const string PROP_EMAIL = "Email";
		internal static readonly string RECORD_TYPE_ORGANIZATION = ar.coe(17502);
		/// <summary>
		/// Rights object that Reset sets back to null each time the entry is cleared; no other
		/// method shown here assigns it.
		/// </summary>
		internal EntityRights m_FullReadAccessRights;
		public MxString FullName;
		public MxString ClientId;
		public MxInteger ContactNumber;
		public MxString Phone1;
		public MxString Phone2;
		public MxString Phone3;
		public MxString Phone4;
		public MxString Phone1Extension;
		public MxString Phone2Extension;
		public MxString Phone3Extension;
		public MxString Phone4Extension;
		public MxString Phone1Description;
		public MxString Phone2Description;
		public MxString Phone3Description;
		public MxString Phone4Description;
		public MxString EmailAddress1;
		public MxString EmailAddress1Description;
		public MxString EmailAddress2Description;
		public MxString EmailAddress3Description;
		public MxDateTime LastModifyDate;
		public MxDateTime CreationDate;
		public MxString Creator;
		public MxString ModifiedBy;
		public MxString Owner;
		public MxString ReadAccess;
		public MxString PortalPin;
		public MxString AccountManager;
		public MxInteger LeadStatus;
		public MxString Department;
		public MxString Division;
		/// <summary>
		/// Set to false by ApplyDefaultEntry after defaults are copied in; Reset does not touch it.
		/// </summary>
		public bool LastModifyDateUpdated;
		/// <summary>
		/// Created by the first Reset using populateFieldLabels; later Resets call its own Reset
		/// instead of creating a new one.
		/// </summary>
		public Address CurrentAddress;
		public bool IsPartnerFieldMandatory = false;
		public bool IsCategoryMandatory = false;
		public bool IsDoNotSolicitMandatory = false;
		public bool IsMaxExchangeMandatory = false;
		public bool IsWebsiteMandatory = false;
		public bool IsEmail2Mandatory = false;
		public bool IsEmail3Mandatory = false;
		
		/// <summary>
		/// Passes createStructOnly to the base constructor and then clears the entry. If Reset
		/// throws, leaveSafely is still false, so base.Dispose(true) runs in the finally block
		/// before the exception leaves the constructor and the half-built object does not keep what
		/// the base acquired.
		/// </summary>
		internal AbEntry(bool createStructOnly) : base(createStructOnly)
		{
			bool leaveSafely = false;
			try
			{
				Reset();
				leaveSafely = true;
			}
			finally
			{
				if (!leaveSafely)
				{
					base.Dispose(true);
				}
			}
		}
		
		/// <summary>
		/// Same guarded Reset as the internal constructor, but using the base's parameterless
		/// constructor.
		/// </summary>
		public AbEntry()
		{
			bool leaveSafely = false;
			try
			{
				Reset();
				leaveSafely = true;
			}
			finally
			{
				if (!leaveSafely)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Called from Dispose(true). It does no work, so disposal relies entirely on the base
		/// class.
		/// </summary>
		private void Cleanup()
		{
		}

		/// <summary>
		/// Brings every field to its empty state. On the first call each field is null, so it is
		/// constructed with a label resource, a second text that is a resource string only when
		/// populateFieldLabels is set and empty otherwise, and numeric limits; it then gets its
		/// physical column name and is appended to FieldList, and the order of these appends is the
		/// FieldList order. On later calls the existing object is kept and only its value is
		/// cleared to "" or 0, so FieldList never gains duplicates.
		/// </summary>
		public virtual void Reset()
		{
			String sTempOptionListName;
			int iKeyObjectID;
			// Pattern repeated for every field below: read the field into a local, create and
			// register it when null, otherwise clear the local's value.
			MxString sClientId = ClientId;
			if (sClientId == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24620);
				}
				else
				{
					sTempOptionListName = "";
				}
				// ClientId and ContactNumber form the entry key, so after a repeat Reset, BuildKey
				// builds the key from an empty client id and contact number 0.
				ClientId = new MxString(ResourceManager.GetString(27965), sTempOptionListName, 0, 60, true);
					ClientId.m_PhysicalName = "CLIENTID";
				FieldList.Add(ClientId);
			}
			else
			{
				sClientId.m_sValue = "";
			}
			MxInteger iContactNumber = ContactNumber;
			if (iContactNumber == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24564);
				}
				else
				{
					sTempOptionListName = "";
				}
				// ContactNumber is an integer field; a repeat Reset sets it to 0 rather than to an
				// empty text.
				ContactNumber = new MxInteger(ResourceManager.GetString(27872), sTempOptionListName, 0, 59999, false);
					ContactNumber.m_PhysicalName = "CNUM";
				FieldList.Add(ContactNumber);
			}
			else
			{
				iContactNumber.m_iValue = 0;
			}
			MxString sPhone1 = Phone1;
			if (sPhone1 == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24611);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone1 = new MxString(ResourceManager.GetString(24284), sTempOptionListName, 0, 21, true);
					Phone1.m_PhysicalName = "PHONE_1";
				FieldList.Add(Phone1);
			}
			else
			{
				sPhone1.m_sValue = "";
			}
			MxString sPhone2 = Phone2;
			if (sPhone2 == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24563);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone2 = new MxString(ResourceManager.GetString(24205), sTempOptionListName, 0, 21, true);
					Phone2.m_PhysicalName = "PHONE_2";
				FieldList.Add(Phone2);
			}
			else
			{
				sPhone2.m_sValue = "";
			}
			MxString sPhine3 = Phone3;
			if (sPhine3 == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24603);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone3 = new MxString(ResourceManager.GetString(24254), sTempOptionListName, 0, 21, true);
					Phone3.m_PhysicalName = "PHONE_3";
				FieldList.Add(Phone3);
			}
			else
			{
				sPhine3.m_sValue = "";
			}
			MxString sPhone4 = Phone4;
			if (sPhone4 == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24546);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone4 = new MxString(ResourceManager.GetString(24175), sTempOptionListName, 0, 21, true);
					Phone4.m_PhysicalName = "PHONE_4";
				FieldList.Add(Phone4);
			}
			else
			{
				sPhone4.m_sValue = "";
			}
			MxString sPhone1Extension = Phone1Extension;
			if (sPhone1Extension == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24465);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone1Extension = new MxString(ResourceManager.GetString(24309), sTempOptionListName, 0, 21, true);
					Phone1Extension.m_PhysicalName = "PH_1_EXT";
				FieldList.Add(Phone1Extension);
			}
			else
			{
				sPhone1Extension.m_sValue = "";
			}
			MxString sPhone2Extension = Phone2Extension;
			if (sPhone2Extension == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24444);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone2Extension = new MxString(ResourceManager.GetString(24230), sTempOptionListName, 0, 21, true);
					Phone2Extension.m_PhysicalName = "PH_2_EXT";
				FieldList.Add(Phone2Extension);
			}
			else
			{
				sPhone2Extension.m_sValue = "";
			}
			MxString sPhone3Extension = Phone3Extension;
			if (sPhone3Extension == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24422);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone3Extension = new MxString(ResourceManager.GetString(24151), sTempOptionListName, 0, 21, true);
					Phone3Extension.m_PhysicalName = "PH_3_EXT";
				FieldList.Add(Phone3Extension);
			}
			else
			{
				sPhone3Extension.m_sValue = "";
			}
			MxString sPhone4Extension = Phone4Extension;
			if (sPhone4Extension == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24402);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone4Extension = new MxString(ResourceManager.GetString(24072), sTempOptionListName, 0, 21, true);
					Phone4Extension.m_PhysicalName = "PH_4_EXT";
				FieldList.Add(Phone4Extension);
			}
			else
			{
				sPhone4Extension.m_sValue = "";
			}
			MxString sPhone1Description = Phone1Description;
			if (sPhone1Description == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24361);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone1Description = new MxString(ResourceManager.GetString(24671), sTempOptionListName, 0, 21, true);
					Phone1Description.m_PhysicalName = "PH_1_DESC";
				FieldList.Add(Phone1Description);
			}
			else
			{
				sPhone1Description.m_sValue = "";
			}
			MxString sPhone2Description = Phone2Description;
			if (sPhone2Description == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24338);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone2Description = new MxString(ResourceManager.GetString(24620), sTempOptionListName, 0, 21, true);
					Phone2Description.m_PhysicalName = "PH_2_DESC";
				FieldList.Add(Phone2Description);
			}
			else
			{
				sPhone2Description.m_sValue = "";
			}
			MxString sPhone3Description = Phone3Description;
			if (sPhone3Description == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24315);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone3Description = new MxString(ResourceManager.GetString(26617), sTempOptionListName, 0, 21, true);
					Phone3Description.m_PhysicalName = "PH_3_DESC";
				FieldList.Add(Phone3Description);
			}
			else
			{
				sPhone3Description.m_sValue = "";
			}
			MxString sPhone4Description = Phone4Description;
			if (sPhone4Description == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24521);
				}
				else
				{
					sTempOptionListName = "";
				}
				Phone4Description = new MxString(ResourceManager.GetString(26438), sTempOptionListName, 0, 21, true);
					Phone4Description.m_PhysicalName = "PH_4_DESC";
				FieldList.Add(Phone4Description);
			}
			else
			{
				sPhone4Description.m_sValue = "";
			}
			MxString sEmailAddress1 = EmailAddress1;
			if (sEmailAddress1 == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24478);
				}
				else
				{
					sTempOptionListName = "";
				}
				// Only the first e-mail address has a value field here; e-mails 2 and 3 are
				// represented by their labels alone, and WriteToAccount likewise sets only bit 1
				// of emailAddressIndex.
				EmailAddress1 = new MxString(ResourceManager.GetString(26383), sTempOptionListName, 0, 255, true);
					EmailAddress1.m_PhysicalName = "EMAIL_1";
				FieldList.Add(EmailAddress1);
			}
			else
			{
				sEmailAddress1.m_sValue = "";
			}
			MxString sEmailAddress1Description = EmailAddress1Description;
			if (sEmailAddress1Description == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24402);
				}
				else
				{
					sTempOptionListName = "";
				}
				EmailAddress1Description = new MxString(ResourceManager.GetString(26329), sTempOptionListName, 0, 15, true);
					EmailAddress1Description.m_PhysicalName = "EMAIL_1_DESC";
				FieldList.Add(EmailAddress1Description);
			}
			else
			{
				sEmailAddress1Description.m_sValue = "";
			}
			MxString sEmailAddress2Description = EmailAddress2Description;
			if (sEmailAddress2Description == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24278);
				}
				else
				{
					sTempOptionListName = "";
				}
				EmailAddress2Description = new MxString(ResourceManager.GetString(26292), sTempOptionListName, 0, 15, true);
					EmailAddress2Description.m_PhysicalName = "EMAIL_2_DESC";
				FieldList.Add(EmailAddress2Description);
			}
			else
			{
				sEmailAddress2Description.m_sValue = "";
			}
			MxString sEmailAddress3Description = EmailAddress3Description;
			if (sEmailAddress3Description == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24242);
				}
				else
				{
					sTempOptionListName = "";
				}
				EmailAddress3Description = new MxString(ResourceManager.GetString(26127), sTempOptionListName, 0, 15, true);
					EmailAddress3Description.m_PhysicalName = "EMAIL_3_DESC";
				FieldList.Add(EmailAddress3Description);
			}
			else
			{
				sEmailAddress3Description.m_sValue = "";
			}
			MxDateTime dtLastModifyDate = LastModifyDate;
			if (dtLastModifyDate == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24209);
				}
				else
				{
					sTempOptionListName = "";
				}
				// The date fields are cleared through ValueNoCheck with an empty string instead of
				// m_sValue; the two date constructors differ only in their last flag.
				LastModifyDate = new MxDateTime(ResourceManager.GetString(26080), sTempOptionListName, false, true);
					LastModifyDate.m_PhysicalName = "LASTMOD";
				FieldList.Add(LastModifyDate);
			}
			else
			{
				dtLastModifyDate.ValueNoCheck = "";
			}
			MxDateTime dtCreationDate = CreationDate;
			if (dtCreationDate == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24197);
				}
				else
				{
					sTempOptionListName = "";
				}
				CreationDate = new MxDateTime(ResourceManager.GetString(25930), sTempOptionListName, false, false);
					CreationDate.m_PhysicalName = "ENTRYDATE";
				FieldList.Add(CreationDate);
			}
			else
			{
				dtCreationDate.ValueNoCheck = "";
			}
			MxString sCreator = Creator;
			if (sCreator == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(24040);
				}
				else
				{
					sTempOptionListName = "";
				}
				Creator = new MxString(ResourceManager.GetString(25896), sTempOptionListName, 0, 500, false);
					Creator.m_PhysicalName = "CREATEID";
				FieldList.Add(Creator);
			}
			else
			{
				sCreator.m_sValue = "";
			}
			MxString sModfiedBy = ModifiedBy;
			if (sModfiedBy == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(23967);
				}
				else
				{
					sTempOptionListName = "";
				}
				ModifiedBy = new MxString(ResourceManager.GetString(25826), sTempOptionListName, 0, 500, false);
					ModifiedBy.m_PhysicalName = "UPDATEID";
				FieldList.Add(ModifiedBy);
			}
			else
			{
				sModfiedBy.m_sValue = "";
			}
			MxString sOwner = Owner;
			if (sOwner == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(23903);
				}
				else
				{
					sTempOptionListName = "";
				}
				Owner = new MxString(ResourceManager.GetString(25757), sTempOptionListName, 0, 500, true);
					Owner.m_PhysicalName = "OWNERID";
				FieldList.Add(Owner);
			}
			else
			{
				sOwner.m_sValue = "";
			}
			MxString sReadAccess = ReadAccess;
			if (sReadAccess == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(23951);
				}
				else
				{
					sTempOptionListName = "";
				}
				ReadAccess = new MxString(ResourceManager.GetString(25683), sTempOptionListName, 0, 500, true);
					ReadAccess.m_PhysicalName = "READID";
				FieldList.Add(ReadAccess);
			}
			else
			{
				sReadAccess.m_sValue = "";
			}
			MxString sPortalPin = PortalPin;
			if (sPortalPin == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(23868);
				}
				else
				{
					sTempOptionListName = "";
				}
				// PortalPin gets no m_PhysicalName because its value is built by ReadFromAccount,
				// and the 5 passed here equals the length of the pin built there.
				PortalPin = new MxString(ResourceManager.GetString(25616), sTempOptionListName, 0, 5, false);
				FieldList.Add(PortalPin);
			}
			else
			{
				sPortalPin.m_sValue = "";
			}
			MxString accountManager = AccountManager;
			if (accountManager == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(23882);
				}
				else
				{
					sTempOptionListName = "";
				}
				AccountManager = new MxString(ResourceManager.GetString(25653), sTempOptionListName, 0, 500, true);
					AccountManager.m_PhysicalName = "ASSIGNEDTO";
				FieldList.Add(AccountManager);
			}
			else
			{
				accountManager.m_sValue = "";
			}
			MxInteger leadStatus = LeadStatus;
			if (leadStatus == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(23911);
				}
				else
				{
					sTempOptionListName = "";
				}
				// LeadStatus is created with the numeric arguments 0 and 1 and is cleared to 0 on
				// repeat calls.
				LeadStatus = new MxInteger(ResourceManager.GetString(31735), sTempOptionListName, 0, 1, true);
					LeadStatus.m_PhysicalName = "LEAD_STATUS";
				FieldList.Add(LeadStatus);
			}
			else
			{
				leadStatus.m_iValue = 0;
			}
			MxString department = Department;
			if (department == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(23887);
				}
				else
				{
					sTempOptionListName = "";
				}
				Department = new MxString(ResourceManager.GetString(24388), sTempOptionListName, 0, 79, true);
					Department.m_PhysicalName = "DEPARTMENT";
				FieldList.Add(Department);
			}
			else
			{
				department.m_sValue = "";
			}

			MxString division = Division;
			if (division == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(23812);
				}
				else
				{
					sTempOptionListName = "";
				}
				Division = new MxString(ResourceManager.GetString(24399), sTempOptionListName, 0, 79, true);
					Division.m_PhysicalName = "DIVISION";
				FieldList.Add(Division);
			}
			else
			{
				division.m_sValue = "";
			}
			MxString fullName = FullName;
			if (fullName == null)
			{
				if (populateFieldLabels)
				{
					sTempOptionListName = ResourceManager.GetString(23823);
				}
				else
				{
					sTempOptionListName = "";
				}
				// FullName also gets no physical name; ReadFromAccount composes it from the
				// account's name parts rather than reading a single column.
				FullName = new MxString(ResourceManager.GetString(31611), sTempOptionListName, 0, 60, false);
				FieldList.Add(FullName);
			}
			else
			{
				fullName.m_sValue = "";
			}
			// The option-list settings from here on are reapplied on every call, not only when the
			// fields are created. These four user fields are marked as needing a user or group key
			// and are bound exclusively to their option lists, with ModifiedBy reusing the creator
			// list id. This block needs all four fields to exist, which the code above ensures on
			// any call.
			Owner.m_bMustBeUserOrGroupKey = true;
			iKeyObjectID = System.Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
			Owner.m_iOptionListId = iKeyObjectID;
			Owner.m_bOptionListExclusive = true;
			
			ReadAccess.m_bMustBeUserOrGroupKey = true;
			iKeyObjectID = System.Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
			ReadAccess.m_iOptionListId = iKeyObjectID;
			ReadAccess.m_bOptionListExclusive = true;

			Creator.m_bMustBeUserOrGroupKey = true;
			iKeyObjectID = System.Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
			Creator.m_iOptionListId = iKeyObjectID;
			Creator.m_bOptionListExclusive = true;
			ModifiedBy.m_bMustBeUserOrGroupKey = true;
			iKeyObjectID = System.Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
			ModifiedBy.m_iOptionListId = iKeyObjectID;
			ModifiedBy.m_bOptionListExclusive = true;

			// AccountManager is bound exclusively to its list, but unlike the fields above it is
			// not flagged as needing a user or group key.
			iKeyObjectID = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_ACCOUNTMANAGER);
			AccountManager.m_iOptionListId = iKeyObjectID;
			AccountManager.m_bOptionListExclusive = true;

			// One list id is shared by all four phone labels and another by the three e-mail
			// labels, and these bindings are not marked exclusive.
			iKeyObjectID = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_PHONEDESCRIPTION);
			Phone1Description.m_iOptionListId = iKeyObjectID;
			Phone2Description.m_iOptionListId = iKeyObjectID;
			Phone3Description.m_iOptionListId = iKeyObjectID;
			Phone4Description.m_iOptionListId = iKeyObjectID;

			iKeyObjectID = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_EMAILDESCRIPTION);
			EmailAddress1Description.m_iOptionListId = iKeyObjectID;
			EmailAddress2Description.m_iOptionListId = iKeyObjectID;
			EmailAddress3Description.m_iOptionListId = iKeyObjectID;

			Address currentAddress = CurrentAddress;
			if (currentAddress == null)
			{
				CurrentAddress = new Address(populateFieldLabels);
				// The address fields are added to FieldList only when the address is created; a
				// later call resets the same fields.
				FieldList.Add(CurrentAddress.AddressLine1);
				FieldList.Add(CurrentAddress.AddressLine2);
				FieldList.Add(CurrentAddress.City);
				FieldList.Add(CurrentAddress.StateProvince);
				FieldList.Add(CurrentAddress.ZipCode);
				FieldList.Add(CurrentAddress.Country);
				FieldList.Add(CurrentAddress.Latitude);
				FieldList.Add(CurrentAddress.Longitude);
			}
			else
			{
				currentAddress.Reset();
			}
			// Cleared so that rights tied to a previous value of the entry are not carried over.
			m_FullReadAccessRights = null;
			// BuildKey runs last because it reads the just-reset ClientId and ContactNumber.
			BuildKey();
		}
		
		/// <summary>
		/// Called first by ReadFromAccount. Here it returns at once, so it does something only in a
		/// subclass that overrides it.
		/// </summary>
		public virtual void CheckMandatoryFields()
		{
			return ;
		}

		/// <summary>
		/// Copies an account record into the fields and converts the account's creator, updater,
		/// owner, read-only and assigned user ids to user keys with User.GetUserKeyFromId. It
		/// always returns true, and any exception from the account or the conversions passes to the
		/// caller. Fields not named here, such as the current address, keep the values they already
		/// had.
		/// </summary>
		internal virtual bool ReadFromAccount(BridaTix.IAccount pAccount, bool fetchAllData)
		{
			CheckMandatoryFields();

			// Each local refers to the same field object as the entry, so assigning m_sValue
			// through a local changes the entry's field itself.
			MxString MaxString_ClientId = ClientId;
			MxInteger MaxInteger_ContactNumber = ContactNumber;
			MxString MaxString_Phone1 = Phone1;
			MxString MaxString_Phone2 = Phone2;
			MxString MaxString_Phone3 = Phone3;
			MxString MaxString_Phone4 = Phone4;
			MxString MaxString_Phone1Extension = Phone1Extension;
			MxString MaxString_Phone2Extension = Phone2Extension;
			MxString MaxString_Phone3Extension = Phone3Extension;
			MxString MaxString_Phone4Extension = Phone4Extension;
			MxString MaxString_Phone1Description = Phone1Description;
			MxString MaxString_Phone2Description = Phone2Description;
			MxString MaxString_Phone3Description = Phone3Description;
			MxString MaxString_Phone4Description = Phone4Description;
			MxString MaxString_EmailAddress1Description = EmailAddress1Description;
			MxString MaxString_EmailAddress2Description = EmailAddress2Description;
			MxString MaxString_EmailAddress3Description = EmailAddress3Description;
			MxDateTime MaxDateTime_LastModifyDate = LastModifyDate;
			MxDateTime MaxDateTime_CreationDate = CreationDate;
			MxString MaxString_CreationId = Creator;
			MxString MaxString_UpdateId = ModifiedBy;
			MxInteger MxInteger_LeadStatus = LeadStatus;
			MxString MaxString_FullName = FullName;

			MxString MaxString_Department = Department;
			MxString MaxString_Division = Division;
			
			MaxString_ClientId.m_sValue = pAccount.Client_Id;

			MaxInteger_ContactNumber.m_iValue = pAccount.Contact_Number;
			MaxString_Phone1.m_sValue = pAccount.Phone_1;
			MaxString_Phone2.m_sValue = pAccount.Phone_2;
			MaxString_Phone3.m_sValue = pAccount.Phone_3;
			MaxString_Phone4.m_sValue = pAccount.Phone_4;

			MaxString_Phone1Extension.m_sValue = pAccount.Phone_1_Extension;
			MaxString_Phone2Extension.m_sValue = pAccount.Phone_2_Extension;
			MaxString_Phone3Extension.m_sValue = pAccount.Phone_3_Extension;
			MaxString_Phone4Extension.m_sValue = pAccount.Phone_4_Extension;

			MaxString_Phone1Description.m_sValue = pAccount.Phone_1_Desc;
			MaxString_Phone2Description.m_sValue = pAccount.Phone_2_Desc;
			MaxString_Phone3Description.m_sValue = pAccount.Phone_3_Desc;
			MaxString_Phone4Description.m_sValue = pAccount.Phone_4_Desc;

			MaxString_EmailAddress1Description.m_sValue = pAccount.Email_1_Desc;
			MaxString_EmailAddress2Description.m_sValue = pAccount.Email_2_Desc;
			MaxString_EmailAddress3Description.m_sValue = pAccount.Email_3_Desc;

			// Dates go through ValueNoCheck, the same setter Reset uses to clear them.
			MaxDateTime_LastModifyDate.ValueNoCheck = pAccount.Last_Modify_Date;
			MaxDateTime_CreationDate.ValueNoCheck = pAccount.Create_Date;

			// Creator and updater ids are stored as user keys. WriteToAccount does not write these
			// fields back, nor the dates, FullName or PortalPin.
			MaxString_CreationId.m_sValue = Valraria.Data.User.GetUserKeyFromId(pAccount.Creator_Id);
			MaxString_UpdateId.m_sValue = Valraria.Data.User.GetUserKeyFromId(pAccount.Updated_By_Id);

			MxInteger_LeadStatus.m_iValue = pAccount.Lead_Status;

			// The name parts go through the last, first, middle format. For example, First_Name
			// "John", Initial "Q" and Name "Smith" give "Smith,John Q.", and all three parts must
			// be non-null.
			MaxString_FullName.m_sValue = ConstructFullName(pAccount.First_Name, pAccount.Initial, pAccount.Name);

			MaxString_Department.m_sValue = pAccount.Department;
			MaxString_Division.m_sValue = pAccount.Division;
			
			// Without fetchAllData, EmailAddress1 keeps whatever value it held before, for example
			// "" after a Reset.
			if (fetchAllData)
			{
				EmailAddress1.m_sValue = pAccount.Email1;
			}

			// Owner and ReadAccess are filled only when the account is private. ReadAccess
			// additionally needs ReadPriv set, which mirrors the save rules in WriteToAccount
			// overload.
			if (pAccount.Private == 0)
			{
				Owner.m_sValue = "";
				ReadAccess.m_sValue = "";
			}
			else
			{
				string ownerId = Valraria.Data.User.GetUserKeyFromId(pAccount.Owner_Id);
				Owner.m_sValue = ownerId;
				
				if (pAccount.ReadPriv == 0)
					ReadAccess.m_sValue = "";
				else
				{
					string readId = Valraria.Data.User.GetUserKeyFromId(pAccount.ReadOnly_Id);
					ReadAccess.m_sValue = readId;
				}
			}
			// AccountManager is filled whatever the private and read flags are.
			string s = Valraria.Data.User.GetUserKeyFromId(pAccount.Assigned_To);
			AccountManager.m_sValue = s;

			// Builds the five-character portal pin from the ClientId characters at indexes 9, 10
			// and 11 (each replaced by '1', '3' or '4' when ClientId is too short), interleaved
			// with the tens and units digits of ContactNumber. For example, ClientId
			// "ABCDEFGHIJKL" with contact 57 gives "J5KL7", and ClientId "ACME" with contact 3
			// gives "10343".
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(ClientId.m_sValue.Length > 9 ? ClientId.m_sValue[9] : '1');
            sb.Append((char)((ContactNumber.m_iValue / 10 % 10) + '0'));
			sb.Append(ClientId.m_sValue.Length > 10 ? ClientId.m_sValue[10] : '3');
			sb.Append(ClientId.m_sValue.Length > 11 ? ClientId.m_sValue[11] : '4');
            sb.Append((char)((ContactNumber.m_iValue % 10) + '0'));

			PortalPin.m_sValue = sb.ToString();

			// BuildKey comes after the ClientId and ContactNumber copies, so m_key names the
			// account just read.
			BuildKey();
			
			return true;
		}
		
		/// <summary>
		/// Writes changed field values into the account. Each FieldPublicEqual call receives the
		/// account value and the entry value; its result decides whether that account field is
		/// assigned, and it also receives del by reference. EmailAddress1 is never written here:
		/// its comparison only sets bit 1 of emailAddressIndex and then del, which leaves the
		/// e-mail to the caller. The method always returns true.
		/// </summary>
		internal virtual bool WriteToAccount(BridaTix.IAccount pAccount, bool fetchAllData, ref bool del, ref int emailAddressIndex)
		{
			// del starts false, so its final value depends only on the comparisons in this call
			// and the e-mail check at the end.
			del = false;

			String sClientId = ClientId.m_sValue;
			if (FieldPublicEqual(pAccount.Client_Id, sClientId, ref del))
			{
				pAccount.Client_Id = ClientId.m_sValue;
			}

			if (FieldPublicEqual(pAccount.Contact_Number, ContactNumber.m_iValue, ref del))
			{
				int iContactNumber = ContactNumber.m_iValue;
				pAccount.Contact_Number = iContactNumber;
			}

			String sPhone1 = Phone1.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_1, sPhone1, ref del))
			{
				pAccount.Phone_1 = Phone1.m_sValue;
			}

			String sPhone2 = Phone2.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_2, sPhone2, ref del))
			{
				pAccount.Phone_2 = Phone2.m_sValue;
			}

			String sPhone3 = Phone3.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_3, sPhone3, ref del))
			{
				pAccount.Phone_3 = Phone3.m_sValue;
			}

			String sPhone4 = Phone4.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_4, sPhone4, ref del))
			{
				pAccount.Phone_4 = Phone4.m_sValue;
			}

			// The reversed copies hold each phone's characters backward with the separators "#(
			// +-)" removed. For example, "(555) 123-4567" is stored as "7654321555".
			if (FieldPublicEqual(pAccount.Reverse_Phone_1, Reverse(Phone1.m_sValue), ref del))
			{
				pAccount.Reverse_Phone_1 = Reverse(Phone1.m_sValue);
			}

			if (FieldPublicEqual(pAccount.Reverse_Phone_2, Reverse(Phone2.m_sValue), ref del))
			{
				pAccount.Reverse_Phone_2 = Reverse(Phone2.m_sValue);
			}

			if (FieldPublicEqual(pAccount.Reverse_Phone_3, Reverse(Phone3.m_sValue), ref del))
			{
				pAccount.Reverse_Phone_3 = Reverse(Phone3.m_sValue);
			}

			if (FieldPublicEqual(pAccount.Reverse_Phone_4, Reverse(Phone4.m_sValue), ref del))
			{
				pAccount.Reverse_Phone_4 = Reverse(Phone4.m_sValue);
			}

			String sPhone1Extension = Phone1Extension.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_1_Extension, sPhone1Extension, ref del))
			{
				pAccount.Phone_1_Extension = Phone1Extension.m_sValue;
			}

			String sPhone2Extension = Phone2Extension.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_2_Extension, sPhone2Extension, ref del))
			{
				pAccount.Phone_2_Extension = Phone2Extension.m_sValue;
			}

			String sPhone3Extension = Phone3Extension.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_3_Extension, sPhone3Extension, ref del))
			{
				pAccount.Phone_3_Extension = Phone3Extension.m_sValue;
			}

			String sPhone4Extension = Phone4Extension.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_4_Extension, sPhone4Extension, ref del))
			{
				pAccount.Phone_4_Extension = Phone4Extension.m_sValue;
			}

			String sPhone1Desc = Phone1Description.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_1_Desc, sPhone1Desc, ref del))
			{
				pAccount.Phone_1_Desc = Phone1Description.m_sValue;
			}

			String sPhone2Desc = Phone2Description.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_2_Desc, sPhone2Desc, ref del))
			{
				pAccount.Phone_2_Desc = Phone2Description.m_sValue;
			}

			String sPhone3Desc = Phone3Description.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_3_Desc, sPhone3Desc, ref del))
			{
				pAccount.Phone_3_Desc = Phone3Description.m_sValue;
			}

			String sPhone4Desc = Phone4Description.m_sValue;
			if (FieldPublicEqual(pAccount.Phone_4_Desc, sPhone4Desc, ref del))
			{
				pAccount.Phone_4_Desc = Phone4Description.m_sValue;
			}
			
			String sEmail1Desc = EmailAddress1Description.m_sValue;
			if (FieldPublicEqual(pAccount.Email_1_Desc, sEmail1Desc, ref del))
			{
				pAccount.Email_1_Desc = EmailAddress1Description.m_sValue;
			}

			String sEmail2Desc = EmailAddress2Description.m_sValue;
			if (FieldPublicEqual(pAccount.Email_2_Desc, sEmail2Desc, ref del))
			{
				pAccount.Email_2_Desc = EmailAddress2Description.m_sValue;
			}

			String sEmail3Desc = EmailAddress3Description.m_sValue;
			if (FieldPublicEqual(pAccount.Email_3_Desc, sEmail3Desc, ref del))
			{
				pAccount.Email_3_Desc = EmailAddress3Description.m_sValue;
			}
			
			if (FieldPublicEqual(pAccount.Lead_Status, LeadStatus.m_iValue, ref del))
			{
				int iLeadStatus = LeadStatus.m_iValue;
				pAccount.Lead_Status = iLeadStatus;
			}

			String sDepartment = Department.m_sValue;
			if (FieldPublicEqual(pAccount.Department, sDepartment, ref del))
			{
				pAccount.Department = Department.m_sValue;
			}

			String sDivision = Division.m_sValue;
			if (FieldPublicEqual(pAccount.Division, sDivision, ref del))
			{
				pAccount.Division = Division.m_sValue;
			}
			// A non-empty Owner marks the account private and stores the owner's user id.
			// ReadAccess is considered only in this branch: ReadPriv and ReadOnly_Id are set when
			// it is non-empty, and ReadPriv is cleared when it is empty. GetUserIdFromKey is not
			// guarded here, so an exception from it ends the method, unlike the AccountManager
			// lookup below.
			string sUserId = Owner.m_sValue;
			if (sUserId.Length != 0)
			{
				string uid = Valraria.Data.User.GetUserIdFromKey(Owner.m_sValue);
				if (FieldPublicEqual(pAccount.Private, 1, ref del))
					pAccount.Private = 1;
				// Owner_Id is compared and written as the id converted from the Owner key, the
				// reverse of the GetUserKeyFromId step in ReadFromAccount.
				if (FieldPublicEqual(pAccount.Owner_Id, uid, ref del))
				{
					pAccount.Owner_Id = uid;
				}
				sUserId = ReadAccess.m_sValue;
				if (sUserId.Length != 0)
				{
					uid = Valraria.Data.User.GetUserIdFromKey(ReadAccess.m_sValue);
					if (FieldPublicEqual(pAccount.ReadPriv, 1, ref del))
						pAccount.ReadPriv = 1;
					if (FieldPublicEqual(pAccount.ReadOnly_Id, uid, ref del))
					{
						pAccount.ReadOnly_Id = uid;
					}
				}
				else if (FieldPublicEqual(pAccount.ReadPriv, 0, ref del))
				{
					pAccount.ReadPriv = 0;
				}
					
			}
			else
			{
				// With no Owner both flags are cleared, while Owner_Id and ReadOnly_Id are left as
				// the account had them.
				if (FieldPublicEqual(pAccount.Private, 0, ref del))
					pAccount.Private = 0;
				if (FieldPublicEqual(pAccount.ReadPriv, 0, ref del))
					pAccount.ReadPriv = 0;
			}
			// A failed conversion of the AccountManager key is caught and turned into an empty
			// Assigned_To instead of ending the write.
			string sKey2 = "";
			try
			{
				sKey2 = Valraria.Data.User.GetUserIdFromKey(AccountManager.m_sValue);
			}
			catch (Exception)
			{
				sKey2 = "";
			}
			if (FieldPublicEqual(pAccount.Assigned_To, sKey2, ref del))
			{
				pAccount.Assigned_To = sKey2;
			}

			// Reset to 0 first so the caller sees only the bits set by this call.
			emailAddressIndex = 0;

			// A separate flag is used for the e-mail so the comparisons above cannot set its bit.
			bool bDirty = false;

			string sKey = EmailAddress1.m_sValue;
			String val = pAccount.Email1;
			FieldPublicEqual(val, sKey, ref bDirty);
			if (bDirty)
			{
                emailAddressIndex |= 1;
			}
			// Any e-mail bit also forces del to true, whatever the other comparisons left in it.
			if (emailAddressIndex != 0)
			{
				del = true;
			}		
			
			return true;
		}


		/// <summary>
		/// Builds the key text as "&lt;clientId&gt;@&lt;contactNumber&gt;" under the address-book
		/// entry class name. For example, client "ACME" and contact 3 give the value "ACME@3". The
		/// clientId argument must not be null.
		/// </summary>
		internal static string PopulateAbEntryKey(string pClientId, int pContactNumber)
		{
			// Produces the same key text as ConstructKeyEquivalent, built from the arguments
			// rather than from the entry's fields.
			MxKey m_key = new MxKey();
			m_key.ObjectName = Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY);
			m_key.Value = pClientId.ToString() + MxKey.DELIM + System.Convert.ToString(pContactNumber);

			return m_key.ToString();
		}

		/// <summary>
		/// Rewrites m_key under the address-book entry class name from the current field values,
		/// using each field's own ToString text. It does not change ClientId or ContactNumber, so
		/// it must run after they are set; Reset, ReadFromAccount and ResetKey all call it last.
		/// </summary>
		internal virtual void BuildKey()
		{
			m_key.ObjectName = Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY);
			m_key.Value = ClientId.ToString() + MxKey.DELIM + ContactNumber.ToString();
		}

		/// <summary>
		/// Turns the entry's own key back into a select filter on pAccount through ToAccountKey.
		/// </summary>
		internal virtual void SeekAccount(ref BridaTix.IAccount pAccount)
		{
			ToAccountKey(ref pAccount, m_key.ToString());
		}

		/// <summary>
		/// Parses pMxKey and writes Client_Id and Contact_Number into the account between
		/// BeginSelectFilter(true) and EndSelectFilter. Address, individual-contact, contact,
		/// address-book entry and SUPER keys all set the filter the same way from Value1 and
		/// Value2. Any other object name throws MxKeyTypeException before the filter is begun, and
		/// Value2 must be numeric text because Convert.ToInt32 reads it.
		/// </summary>
		internal static void ToAccountKey(ref BridaTix.IAccount pAccount, String pMxKey)
		{
			MxKey curKey = new MxKey(pMxKey);
			// The loop runs once, and each break leaves it after the filter values are set, so it
			// serves only as a block to jump out of.
			while (1 == 1)
			{
                //
                // reads 'Address' key
				if ((curKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_ADDRESS))))
				{
					pAccount.BeginSelectFilter(true);
					pAccount.Client_Id = curKey.Value1;
					pAccount.Contact_Number = System.Convert.ToInt32(curKey.Value2);
					break;
				}
                //
                // reads 'Individual-Contact' key
				else if ((curKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_INDIVIDUALCONTACT))))
				{
					pAccount.BeginSelectFilter(true);
					pAccount.Client_Id = curKey.Value1;
					pAccount.Contact_Number = System.Convert.ToInt32(curKey.Value2);
					break;
				}
                //
                // reads 'Contact' key
				else if ((curKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_CONTACT))))
				{
					pAccount.BeginSelectFilter(true);
					pAccount.Client_Id = curKey.Value1;
					pAccount.Contact_Number = System.Convert.ToInt32(curKey.Value2);
					break;
				}
				else if ((!curKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY)) && !curKey.IsForObject(MxConstants.SUPER)))
				{
					throw new MxKeyTypeException(pMxKey);
				}
				pAccount.BeginSelectFilter(true);
				pAccount.Client_Id = curKey.Value1;
				pAccount.Contact_Number = System.Convert.ToInt32(curKey.Value2);
				break;
			}

			pAccount.EndSelectFilter();
		}

        /// <summary>
        /// The characters of s in reverse order without the phone separators "#( +-)", as phone
        /// numbers are searched. An empty s gives an empty string; a null s throws.
        /// </summary>
        internal static string Reverse(string s)
        {
            int i;
            string ch;
            System.Text.StringBuilder rv = new System.Text.StringBuilder();

            // Walks from the last character to the first and keeps each one that is not in the
            // separator set. For example, "+1 (555) 12" gives "215551".
            for (i = s.Length - 1; i >= 0; i--)
            {
                ch = s.Substring(i, 1);
                if (ch.IndexOfAny("#( +-)".ToCharArray()) < 0)
                    rv.Append(ch);
            }

            return rv.ToString();
        }

		/// <summary>
		/// Sets ClientId and ContactNumber from a key of address, individual-contact, contact or
		/// entry type and then rebuilds m_key. Unlike ToAccountKey it does not accept SUPER keys.
		/// Because BuildKey always uses the entry class name, a contact key leaves m_key as an
		/// entry key with the same client id and number. A non-numeric Value2 throws from
		/// Convert.ToInt32 after ClientId has already changed.
		/// </summary>
		public override void ResetKey(string sKey)
		{
			String keyChunk;
			int contactNum;

			MxKey convertedKey = new MxKey(sKey);
			while (1 == 1)
			{
				if (convertedKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_ADDRESS)))
				{
					keyChunk = convertedKey.Value1;
					ClientId.m_sValue = keyChunk;
					
					contactNum = System.Convert.ToInt32(convertedKey.Value2);
					ContactNumber.m_iValue = contactNum;
					break;
				}
				else if (convertedKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_INDIVIDUALCONTACT)))
				{
					keyChunk = convertedKey.Value1;
					ClientId.m_sValue = keyChunk;
					
					contactNum = System.Convert.ToInt32(convertedKey.Value2);
					ContactNumber.m_iValue = contactNum;
					break;
				}
				else if (convertedKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_CONTACT)))
				{
					keyChunk = convertedKey.Value1;
					ClientId.m_sValue = keyChunk;
					
					contactNum = System.Convert.ToInt32(convertedKey.Value2);
					ContactNumber.m_iValue = contactNum;
					break;
				}
				else if (!convertedKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY)))
				{
					throw new MxKeyTypeException(sKey);
				}
				keyChunk = convertedKey.Value1;
				ClientId.m_sValue = keyChunk;
				
				contactNum = System.Convert.ToInt32(convertedKey.Value2);
				ContactNumber.m_iValue = contactNum;
				break;
			}
			BuildKey();
		}
		
        /// <summary>
        /// Re-serializes the key. Only when its value begins with "ADMIN:CLIENTID=" is the object
        /// name replaced by the address-book entry class name; otherwise the key text comes back as
        /// MxKey formats it.
        /// </summary>
        public static string GeneralizeKeyIfDefaultEntry(string key)
		{
			MxKey localKey = new MxKey(key);
			if (localKey.Value.StartsWith("ADMIN:CLIENTID="))
				localKey.ObjectName = MxObject.GetClassName(MxObjectType.MX_AB_ENTRY);
			return localKey.ToString();
		}
		
		/// <summary>
		/// Uses the last, first, middle layout.
		/// </summary>
		public static string ConstructFullName(string sFirstName, string sMiddleName, string sLastName)
		{
			return ConstructFullName(sFirstName, sMiddleName, sLastName, false);
		}

	    /// <summary>
	    /// In the default layout the result is the last name, a comma only when a first or middle
	    /// name follows, the first name, a space before the middle name, and the middle name. A
	    /// period follows any one-letter first or middle name, and this branch returns at once
	    /// without the space cleanup. For example, ("John", "Q", "Smith") gives "Smith,John Q." and
	    /// ("", "", "Smith") gives "Smith". Any null argument throws, because Length is read.
	    /// </summary>
	    public static string ConstructFullName(string sFirstName, string sMiddleName, string sLastName, bool bFormatFML)
	    {
	        string sFullName = "";

            if (bFormatFML == false)
	        {
	            if (0 < sLastName.Length)
	            {
                    sFullName += sLastName;
	                if (0 < sFirstName.Length || 0 < sMiddleName.Length)
                        sFullName += ",";
	            }
	            if (0 < sFirstName.Length)
	            {
                    sFullName += sFirstName;
	                if (1 == sFirstName.Length)
                        sFullName += ".";
	                if (0 < sMiddleName.Length)
                        sFullName += " ";
	            }
	            if (0 < sMiddleName.Length)
	            {
                    sFullName += sMiddleName;
	                if (1 == sMiddleName.Length)
                        sFullName += ".";
	            }
	            return sFullName;
	        }
	        else
	        {
	            // The first, middle, last layout always joins the parts with single spaces and
	            // relies on the cleanup below for empty parts. For example, ("J", "", "Smith")
	            // first becomes "J.  Smith" and then "J. Smith".
	            sFullName = sFirstName;
	            if (1 == sFirstName.Length)
	                sFullName += ".";
	            sFullName += " " + sMiddleName;
	            if (1 == sMiddleName.Length)
	                sFullName += ".";
	            sFullName += " " + sLastName;
	        }

	        // The two spaces left by an empty middle name become one. Trim then drops the leading
	        // space left by an empty first name, so ("", "", "Smith") gives "Smith".
	        sFullName = sFullName.Replace("  ", " ");
		    sFullName = sFullName.Trim();

		    return sFullName;
		}

		/// <summary>build & return key composed of 'client id, MxKey.DELIM, 'contact num'</summary>
		public static string ToAbEntryKey(string clientId, int contactNumber)
		{
            // Forwards to PopulateAbEntryKey, so the same non-null clientId rule applies.
            return PopulateAbEntryKey(clientId, contactNumber);
		}
		
		/// <summary>
		/// Converts a key of address, entry, contact or individual-contact type to an entry key
		/// with the same value. Empty input, any other type and a key MxKey cannot parse all give
		/// "". A null argument throws before the try, since its Length is read.
		/// </summary>
		public static string ToAbEntryKey(string sDerivedKey)
		{
		    string sAbEntryKey = "";
			if (0 < sDerivedKey.Length)
			{
				try
				{
					MxKey pKey = new MxKey(sDerivedKey);
					while (1 == 1)
					{
						if ((pKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_ADDRESS)))
							|| (pKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY)))
							|| (pKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_CONTACT)))
							|| (pKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_INDIVIDUALCONTACT))))
						{
							pKey.ObjectName = Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY);
							sAbEntryKey = pKey.ToString();
						}
						break;
					}
				}
				catch (Exception)
				{
					sAbEntryKey = "";
				}
			}
			return sAbEntryKey;
		}
		
		/// <summary>
		/// Converts an entry key to a contact key with the same value, and returns a contact key
		/// re-serialized unchanged. Address and individual-contact keys give "", like any other
		/// type, as do empty input and parse failures.
		/// </summary>
		public static string ToContactKey(string sDerivedKey)
		{
			String sContactKey = "";
			if (0 < sDerivedKey.Length)
			{
				try
				{
					MxKey pKey = new MxKey(sDerivedKey);
					while (1 == 1)
					{
						if (pKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY)))
						{
							pKey.ObjectName = Valraria.Data.MxObject.GetClassName(MxObjectType.MX_CONTACT);
						}
						else if (!pKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_CONTACT)))
						{
							break;
						}
						else
						{
							pKey.ObjectName = Valraria.Data.MxObject.GetClassName(MxObjectType.MX_CONTACT);
						}
						sContactKey = pKey.ToString();
						break;
					}
				}
				catch (Exception)
				{
					sContactKey = "";
				}
			}
			return sContactKey;
		}
		
		
        /// <summary>true if AB-entry-key is for contact, if false, it's for address</summary>
        public static bool IsContactKey(String sKey)
		{
			// Compares the second key part with the literal "<NONE>". The int cast and the
			// comparison with 0 reduce to Value2 != "<NONE>", so any other second part, empty or
			// not, counts as a contact. A key MxKey cannot parse throws here.
			return (int) ((new MxKey(sKey).Value2 == "<NONE>"? 0 : 1)) != 0;
		}


		/// <summary>
		/// Returns Value1 of the key and, for address, entry, contact or individual-contact keys,
		/// also sets contactNumber from Value2. For any other type Value1 is still returned and
		/// contactNumber is left unchanged. A parse failure or a non-numeric Value2 such as
		/// "&lt;NONE&gt;" sets contactNumber to -1 and returns null.
		/// </summary>
		public static String GetClientIdFromKey(String abKey, ref int contactNumber)
		{
			try
			{
				MxKey parentKey = new MxKey(abKey);
				while (1 == 1)
				{
					if ((parentKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_CONTACT)))
						|| (parentKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY)))
						|| (parentKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_ADDRESS)))
						|| (parentKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_INDIVIDUALCONTACT))))
					{
						contactNumber = System.Convert.ToInt32(parentKey.Value2);
					}
					break;
				}
				return parentKey.Value1;
			}
			catch (Exception)
			{
				contactNumber = -1;
			}
			return null;
		}

		/// <summary>
		/// True only for the four key types accepted by ToAbEntryKey. There is no try here, so a
		/// key that cannot be parsed throws to the caller.
		/// </summary>
		public static bool KeyIsForAbEntry(String pKey)
		{
			MxKey convertedKey = new MxKey(pKey);
			while (1 == 1)
			{
				if ((convertedKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_ADDRESS)))
					|| (convertedKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY)))
					|| (convertedKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_CONTACT)))
					|| (convertedKey.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_INDIVIDUALCONTACT))))
				{
					return true;
				}
				break;
			}
			return false;
		}
		
		/// <summary>
		/// Turns a contact or entry key into its parent address key by replacing the contact number
		/// with MxConstants.NONE. For example, "ACME@3" becomes "ACME@" followed by the NONE value.
		/// Other types, empty input and parse failures return null.
		/// </summary>
		public static string GetContactParentKey(string contactKey)
		{
			String parentKeyStr = null;
			if (!string.IsNullOrEmpty(contactKey))
			{
				try
				{
					MxKey key = new MxKey(contactKey);
					while (1 == 1)
					{
						// Only the value changes and the object name is kept, so a contact key
						// yields a key still named as a contact. Address and individual-contact
						// keys are left as null results.
						if ((key.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_CONTACT))) || (key.IsForObject(Valraria.Data.MxObject.GetClassName(MxObjectType.MX_AB_ENTRY))))
						{
							key.Value = key.Value1 + MxKey.DELIM + MxConstants.NONE;
							parentKeyStr = key.ToString();
						}
						break;
					}
				}
				catch (Exception)
				{
				}
			}
			return parentKeyStr;
		}
		
		/// <summary>
		/// Copies the phones with their extensions and labels, the first e-mail and the e-mail
		/// labels, owner, read access, account manager, lead status, department, division and six
		/// address parts from pDefaultEntry. ClientId, ContactNumber, FullName, the dates, the
		/// creator fields, latitude and longitude keep their values, so m_key is unaffected. Both
		/// entries must already have their fields and CurrentAddress created, because every source
		/// and target is dereferenced.
		/// </summary>
		public virtual void ApplyDefaultEntry(DefaultEntry pDefaultEntry)
		{
			EmailAddress1.m_sValue = pDefaultEntry.EmailAddress1.m_sValue;
			EmailAddress1Description.m_sValue = pDefaultEntry.EmailAddress1Description.m_sValue;
			EmailAddress2Description.m_sValue = pDefaultEntry.EmailAddress2Description.m_sValue;
			EmailAddress3Description.m_sValue = pDefaultEntry.EmailAddress3Description.m_sValue;
			AccountManager.m_sValue = pDefaultEntry.AccountManager.m_sValue;
			LeadStatus.m_iValue = pDefaultEntry.LeadStatus.m_iValue;
			Owner.m_sValue = pDefaultEntry.Owner.m_sValue;
			ReadAccess.m_sValue = pDefaultEntry.ReadAccess.m_sValue;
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

			Department.m_sValue = pDefaultEntry.Department.m_sValue;
			Division.m_sValue = pDefaultEntry.Division.m_sValue;
			CurrentAddress.AddressLine1.m_sValue = pDefaultEntry.CurrentAddress.AddressLine1.m_sValue;
			CurrentAddress.AddressLine2.m_sValue = pDefaultEntry.CurrentAddress.AddressLine2.m_sValue;
			CurrentAddress.City.m_sValue = pDefaultEntry.CurrentAddress.City.m_sValue;
			CurrentAddress.StateProvince.m_sValue = pDefaultEntry.CurrentAddress.StateProvince.m_sValue;
			CurrentAddress.ZipCode.m_sValue = pDefaultEntry.CurrentAddress.ZipCode.m_sValue;
			CurrentAddress.Country.m_sValue = pDefaultEntry.CurrentAddress.Country.m_sValue;

			LastModifyDateUpdated = false;
		}
		
		/// <summary>
		/// Sets udfField.m_bMandatory from the mask stored for this entry's address book. The mask
		/// is looked up only when the runtime type is exactly Company, Individual or Contact, under
		/// a lock on that type's dictionary; for any other type, derived types included, maskStr is
		/// null and nothing changes. An empty m_AddrBookKey or an absent dictionary entry leaves
		/// maskStr as "", whose single empty item is skipped.
		/// </summary>
		public void SetBasicFieldMandatoryProperty(UdfDefinition udfField)
		{
			string maskStr = "";
			if (GetType() == typeof(Company))
			{
				if (!string.IsNullOrEmpty(m_AddrBookKey))
				{
					System.Threading.Monitor.Enter((Company.m_MandatoryFieldsMaskDict));
					if (Company.m_MandatoryFieldsMaskDict.ContainsKey(m_AddrBookKey))
					{
						maskStr = Company.m_MandatoryFieldsMaskDict[m_AddrBookKey].Mask;
					}
					System.Threading.Monitor.Exit((Company.m_MandatoryFieldsMaskDict));
				}
			}
			else if (GetType() == typeof(Individual))
			{
				if (!string.IsNullOrEmpty(m_AddrBookKey))
				{
					System.Threading.Monitor.Enter((Individual.m_MandatoryFieldsMaskDict));
					if (Individual.m_MandatoryFieldsMaskDict.ContainsKey(m_AddrBookKey))
					{
						maskStr = Individual.m_MandatoryFieldsMaskDict[m_AddrBookKey].Mask;
					}
					System.Threading.Monitor.Exit((Individual.m_MandatoryFieldsMaskDict));
				}
			}
			else if (GetType() == typeof(Contact))
			{
				if (!string.IsNullOrEmpty(m_AddrBookKey))
				{
					System.Threading.Monitor.Enter((Contact.m_MandatoryFieldsMaskDict));
					if (Contact.m_MandatoryFieldsMaskDict.ContainsKey(m_AddrBookKey))
					{
						maskStr = Contact.m_MandatoryFieldsMaskDict[m_AddrBookKey].Mask;
					}
					System.Threading.Monitor.Exit((Contact.m_MandatoryFieldsMaskDict));
				}
			}
			else
			{
				maskStr = null;
			}
			if (maskStr != null)
			{
				// The mask is a comma-separated list of "field:flag" pairs. Each non-empty item
				// must hold two integers separated by a colon, or the conversion or indexing
				// throws. Empty items, such as one left by a trailing comma, are skipped.
				string[] maskItems = maskStr.Split(',');
				if (0 < maskItems.Length)
				{
					for (int i= 0, iCount = maskItems.Length; i < iCount; i++)
					{
						string item = maskItems[i];
						if (!string.IsNullOrEmpty(item))
						{
							string[] itemParts = item.Split(':');
							int intField = System.Convert.ToInt32(itemParts[0]);
							int intFlag = System.Convert.ToInt32(itemParts[1]);
							// Each listed field number applies only when the UDF's m_iTypeId
							// equals the fixed id paired with it; flag 1 makes the field mandatory
							// and any other flag clears it. For example, "16:1,30:0" makes a UDF
							// with type id 58851 mandatory and one with 58850 optional. Later
							// pairs overwrite earlier ones for the same UDF, and unlisted numbers
							// are ignored.
							switch (intField)
							{
								case 16: {
									if (udfField.m_iTypeId == 58851)
									{
										if (intFlag == 1)
										{
											udfField.m_bMandatory = true;
										}
										else
										{
											udfField.m_bMandatory = false;
										}
									}
									break;
								}
								case 30: {
									if (udfField.m_iTypeId == 58850)
									{
										if (intFlag == 1)
										{
											udfField.m_bMandatory = true;
										}
										else
										{
											udfField.m_bMandatory = false;
										}
									}
									break;
								}
								case 32: {
									if (udfField.m_iTypeId == 58852)
									{
										if (intFlag == 1)
										{
											udfField.m_bMandatory = true;
										}
										else
										{
											udfField.m_bMandatory = false;
										}
									}
									break;
								}
								case 34: {
									if (udfField.m_iTypeId == 58853)
									{
										if (intFlag == 1)
										{
											udfField.m_bMandatory = true;
										}
										else
										{
											udfField.m_bMandatory = false;
										}
									}
									break;
								}
								case 35: {
									if (udfField.m_iTypeId == 60031)
									{
										if (intFlag == 1)
										{
											udfField.m_bMandatory = true;
										}
										else
										{
											udfField.m_bMandatory = false;
										}
									}
									break;
								}
								case 36: {
									if (udfField.m_iTypeId == 60030)
									{
										if (intFlag == 1)
										{
											udfField.m_bMandatory = true;
										}
										else
										{
											udfField.m_bMandatory = false;
										}
									}
									break;
								}
								case 43: {
									if (udfField.m_iTypeId == 59900)
									{
										if (intFlag == 1)
										{
											udfField.m_bMandatory = true;
										}
										else
										{
											udfField.m_bMandatory = false;
										}
									}
									break;
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Builds a multi-line text from field values read by label through FieldViewValue,
		/// trimming each. The first value is followed by a space when present, and the two-part
		/// name is added in first-last order when its second part is non-empty. The remaining
		/// values each end a line, and the city, state and code line is composed separately.
		/// </summary>
		public string ConstructNameAndAddress()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			// FieldViewValue is called once to test each value and again to append it.
			if (0 < FieldViewValue(ResourceManager.GetString(23821)).Trim().Length)
			{
                stringBuilder.Append(FieldViewValue(ResourceManager.GetString(23821)).Trim());
                stringBuilder.Append(" ");
			}
			if (0 < FieldViewValue(ResourceManager.GetString(23656)).Trim().Length)
			{
				stringBuilder.Append(ConstructFullName(FieldViewValue(ResourceManager.GetString(23759)).Trim(), "", FieldViewValue(ResourceManager.GetString(23656)).Trim(), true));
				stringBuilder.Append(Environment.NewLine);
			}
			if (0 < FieldViewValue(ResourceManager.GetString(23777)).Trim().Length)
			{
				stringBuilder.Append(FieldViewValue(ResourceManager.GetString(23777)).Trim());
				stringBuilder.Append(Environment.NewLine);
			}
			stringBuilder.Append(FieldViewValue(ResourceManager.GetString(24692)).Trim());
			stringBuilder.Append(Environment.NewLine);
			stringBuilder.Append(FieldViewValue(ResourceManager.GetString(23700)).Trim());
			stringBuilder.Append(Environment.NewLine);
			stringBuilder.Append(FieldViewValue(ResourceManager.GetString(23599)).Trim());
			stringBuilder.Append(Environment.NewLine);

			// csCity is followed by one space when a state or code follows, and the upper-cased
			// code is preceded by two spaces when a city or state precedes it. For example,
			// "Springfield", "IL" and "us" give "Springfield IL  US". Only commas at either end of
			// this line are trimmed.
			System.Text.StringBuilder csStateZipBuilder = new System.Text.StringBuilder();
			String csCity = FieldViewValue(ResourceManager.GetString(23611)).Trim();
			String csState = FieldViewValue(ResourceManager.GetString(23631)).Trim();
			String csIsoCode = FieldViewValue(ResourceManager.GetString(23654)).Trim().ToUpper();
			csStateZipBuilder.Append(csCity);
			if (0 < csCity.Length)
			{
                if (0 < csState.Length || 0 < csIsoCode.Length)
                    csStateZipBuilder.Append(" ");
			}
			csStateZipBuilder.Append(csState);
			if (0 < csIsoCode.Length)
			{
                if (0 < csCity.Length || 0 < csState.Length)
                    csStateZipBuilder.Append("  ");
			}
			csStateZipBuilder.Append(csIsoCode);
			stringBuilder.Append(csStateZipBuilder.ToString().Trim(",".ToCharArray()));
			stringBuilder.Append(Environment.NewLine);

			stringBuilder.Append(FieldViewValue(ResourceManager.GetString(23559)).Trim());
			stringBuilder.Append(Environment.NewLine);

            string sRV = stringBuilder.ToString();

            // Replacing repeatedly collapses any run of line breaks to one, so the line for an
            // empty value disappears; a single pass would leave two breaks out of three.
            while (sRV.Contains(Environment.NewLine + Environment.NewLine))
            {
                sRV = sRV.Replace(Environment.NewLine + Environment.NewLine, Environment.NewLine);
            }

		    return sRV;
		}

		
		/// <summary>
		/// Decides which of the 4 phone numbers should be used, NEVER returns empty string if there is more then one phone number.
		/// Phone1 has the first precedence and so on.
		/// </summary>
		/// <returns>Phone1, Phone2, etc. plus extension</returns>
		public string GetAvailablePhone()
		{
			String extension;
			int i;
			// The outer loop acts as an if: it is entered only when the trimmed Phone1 is
			// non-empty and returns on its first pass. The inner loop likewise returns at once
			// when the trimmed extension is non-empty. For example, Phone1 "", Phone2 " 555 " and
			// Phone2Extension "12" give "555 12", and four empty phones give "".
			for (i = 0; i < Phone1.m_sValue.Trim().Length; i++)
			{
				for (int j = 0; j < Phone1Extension.m_sValue.Trim().Length; j++)
				{
					extension = Phone1Extension.m_sValue;
					return Phone1.m_sValue.Trim() + " " + extension.Trim();
				}
				return Phone1.m_sValue.Trim();
			}
			if (Phone2.m_sValue.Trim().Length > 0)
			{
				if (Phone2Extension.m_sValue.Trim().Length > 0)
				{
					extension = Phone2Extension.m_sValue;
					return Phone2.m_sValue.Trim() + " " + extension.Trim();
				}
				return Phone2.m_sValue.Trim();
			}
			if (Phone3.m_sValue.Trim().Length > 0)
			{
				if (Phone3Extension.m_sValue.Trim().Length > 0)
				{
					extension = Phone3Extension.m_sValue;
					return Phone3.m_sValue.Trim() + " " + extension.Trim();
				}
				return Phone3.m_sValue.Trim();
			}
			if (Phone4.m_sValue.Trim().Length > 0)
			{
				if (Phone4Extension.m_sValue.Trim().Length > 0)
				{
					extension = Phone4Extension.m_sValue;
					return Phone4.m_sValue.Trim() + " " + extension.Trim();
				}
				return Phone4.m_sValue.Trim();
			}
			return "";
		}
		
		/// <summary>
		/// Instance form of PopulateAbEntryKey that ignores the entry's own fields and builds the
		/// key from its arguments; a null clientId throws.
		/// </summary>
		public string ConstructKeyEquivalent(string clientId, int contactNumber)
		{
			MxKey mxKey = new MxKey();
			mxKey.ObjectName = MxObject.GetClassName(MxObjectType.MX_AB_ENTRY);
			mxKey.Value = clientId.ToString() + MxKey.DELIM + System.Convert.ToString(contactNumber);
            return mxKey.ToString();
		}

		/// <summary>
		/// A null or empty list gives the key for user id "", and a single element is returned as
		/// is, without conversion. Two or more elements give the key for the user id read from
		/// MxResources string 568.
		/// </summary>
		public static string GetAccountManagerValue(System.Collections.Generic.List<string> accountManagers)
		{
			if (accountManagers != null)
			{
				if (accountManagers.Count == 0)
				{
					return Valraria.Data.User.GetUserKeyFromId("");
				}
				else if (accountManagers.Count == 1)
				{
					return accountManagers[0];
				}
				else
				{
					return Valraria.Data.User.GetUserKeyFromId(MxResources.GetResourceString(568));
				}
			}
			return Valraria.Data.User.GetUserKeyFromId("");
		}
		
		/// <summary>
		/// Starts from the entry class name and, when m_key is a contact, address or
		/// individual-contact key, switches to that class name and picks a resource tag. A
		/// customized shared string stored under that tag for this address book and user then
		/// replaces the result.
		/// </summary>
		public string EntryTypeName
		{
			get
			{
				String result = MxObject.GetClassName(MxObjectType.MX_AB_ENTRY);
				string tag = "";
				MxKey xKey = new MxKey(m_key.ToString());
				
				if (xKey.IsForObject(MxObject.GetClassName(MxObjectType.MX_CONTACT)))
				{
					result = MxObject.GetClassName(MxObjectType.MX_CONTACT);
					tag = MxResources.GetResourceString(563);
				}
				else if (xKey.IsForObject(MxObject.GetClassName(MxObjectType.MX_ADDRESS)))
				{
					result = MxObject.GetClassName(MxObjectType.MX_ADDRESS);
					tag = MxResources.GetResourceString(562);
				}
				else if (xKey.IsForObject(MxObject.GetClassName(MxObjectType.MX_INDIVIDUALCONTACT)))
				{
					result = MxObject.GetClassName(MxObjectType.MX_INDIVIDUALCONTACT);
					tag = MxResources.GetResourceString(561);
				}

				if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)[tag] != null)
				{
                    result = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)[tag];
				}
				return result;
			}
		}
		
		/// <summary>Returns the configured label for the given email address index (1 to 3), or the default label when none is configured.</summary>
		public static string GetEmailAddressLabel(int index, string OwnerAddressBookKey, string OwnerAddressBookUserId)
		{
			System.Collections.Specialized.NameValueCollection adminInfo = MxAbObject.GetCustomizedSharedStrings(OwnerAddressBookKey, OwnerAddressBookUserId);
			switch (index)
			{
				case 1: {
					if (adminInfo[ResourceManager.GetString(23564)] != null)
					{
						return adminInfo[ResourceManager.GetString(23564)];
					}
					else
					{
						return ResourceManager.GetString(23713);
					}

				}
				case 2: {
					if (adminInfo[ResourceManager.GetString(24604)] != null)
					{
						return adminInfo[ResourceManager.GetString(24604)];
					}
					else
					{
						return ResourceManager.GetString(24626);
					}

				}
				case 3: {
					if (adminInfo[ResourceManager.GetString(24609)] != null)
					{
						return adminInfo[ResourceManager.GetString(24609)];
					}
					else
					{
						return ResourceManager.GetString(24749);
					}
				}
			}
			// Reached for any index other than 1, 2 or 3.
			return null;
		}
		
        /// <summary>
        /// Cleanup runs only on explicit disposal, and the finally block makes sure
        /// base.Dispose(true) still runs if Cleanup throws. Disposal with disposing false goes
        /// straight to the base.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
		/// <summary>
		/// Fills the fields of a new entry that are still empty from the default entry of the
		/// logged-in user: the phone and e-mail labels and the city, state, zip code and country of
		/// the current address. fieldNames labels the default entry read.
		/// </summary>
		internal void PopulateDefaultsMax61(BridaTix.IMaHost pMaHost, string sLoginString, System.Resources.ResourceManager fieldNames)
		{
			// The access object is disposed in the finally block whether or not reading the
			// defaults succeeds. fieldNames is set on it before ReadDefaultEntry, which reads the
			// entry for the logged-in user's key.
			AbEntryAccess access = new AbEntryAccess(pMaHost, sLoginString);
			try
			{
				access.SetFieldNamesResource(fieldNames);
				DefaultEntry defaults = access.ReadDefaultEntry(User.GetUserKeyFromId(access.GetLoggedInUserId()));
				// to and from are parallel arrays in which position i of one pairs with position i
				// of the other, so any new field must be added to both in the same order. A null
				// CurrentAddress on either side puts null at the four address positions, and those
				// pairs are skipped.
				MxString[] to = { Phone1Description, Phone2Description, Phone3Description, Phone4Description, EmailAddress1Description,
					EmailAddress2Description, EmailAddress3Description, CurrentAddress == null ? null : CurrentAddress.City,
					CurrentAddress == null ? null : CurrentAddress.StateProvince, CurrentAddress == null ? null : CurrentAddress.ZipCode,
					CurrentAddress == null ? null : CurrentAddress.Country };
				MxString[] from = { defaults.Phone1Description, defaults.Phone2Description, defaults.Phone3Description, defaults.Phone4Description,
					defaults.EmailAddress1Description, defaults.EmailAddress2Description, defaults.EmailAddress3Description,
					defaults.CurrentAddress == null ? null : defaults.CurrentAddress.City, defaults.CurrentAddress == null ? null : defaults.CurrentAddress.StateProvince,
					defaults.CurrentAddress == null ? null : defaults.CurrentAddress.ZipCode, defaults.CurrentAddress == null ? null : defaults.CurrentAddress.Country };
				for (int i = 0; i < to.Length; i++)
				{
					// Only targets whose value is null or empty take the default, so values
					// already set on the new entry win. For example, a Phone1Description of "Work"
					// stays even if the default is "Main".
					if (to[i] != null && from[i] != null && string.IsNullOrEmpty(to[i].m_sValue))
						to[i].m_sValue = from[i].m_sValue;
				}
			}
			finally
			{
				((IDisposable)access).Dispose();
			}
		}
	}
}
#pragma warning restore 1591
