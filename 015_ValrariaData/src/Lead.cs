/*
 * Holds one lead record as typed fields that are also registered in the base FieldList. Its key
 * has the object name LEAD and a value made of the id, a NUL character and the number. The
 * constructor runs Reset, which creates each field the first time and only blanks the values
 * later. ModifyLead then fills the fields from a BridaTix.ILead record, rebuilds the full name and
 * refreshes the key. SaveToRecord goes the other way but writes back only the id. The static
 * helpers build and split the same key format, so callers can handle keys without a Lead instance.
 */
using System;
namespace Valraria.Data
{
	[Serializable()]
	public class Lead : MxAbObject
	{
		/// <summary>
		/// These fields stay null until Reset runs; ModifyLead and InitKey depend on them existing.
		/// </summary>
		public MxString LeadId;
		public MxInteger LeadNumber;
		public MxString FullName;
		public MxString FirstName;
		public MxString MiddleName;
		public MxString LastName;
		public MxString AssignedTo;
		public MxString Company;
		public MxString Phone1;
		public MxString Phone2;
		public MxString Phone1Description;
		public MxString Phone2Description;
		public MxString EmailAddress1;
		public MxString Website;
		public MxString AddressLine1;
		public MxString AddressLine2;
		public MxString City;
		public MxString StateProvince;
		public MxString ZipCode;
		public MxString Country;
		public Lead()  : base()
		{
			// If Reset throws, the flag stays false and the finally block disposes the base object
			// before the exception leaves the constructor.
			bool bResetDone = false;
			try
			{
				Reset();
				bResetDone = true;
			}
			finally
			{
				if (!bResetDone)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeEO()
		{
		}

		//initLead
		public void Reset()
		{
			// On the first call, each field is created with its name (such as "id" or "addr1")
			// and, if populateFieldLabels is set, a label, then added to FieldList. Later calls
			// keep the same objects and reset their values, so FieldList never gains duplicates.
			// FieldList order follows this sequence, not the order of the declarations. Because
			// the constructor makes the first call, labels depend on populateFieldLabels at that
			// moment; changing it later does not relabel the fields.
			var currentLeadId = LeadId;
			if (currentLeadId == null)
			{
				string sLeadIdLabel;
				if (populateFieldLabels)
				{
					sLeadIdLabel = "LeadId";
				}
				else
				{
					sLeadIdLabel = "";
				}
				var newLeadId = new MxString("id", sLeadIdLabel, 0, 60, true);
				LeadId = newLeadId;
				FieldList.Add(newLeadId);
			}
			else
			{
				currentLeadId.m_sValue = "";
			}
			MxInteger currentLeadNumber = LeadNumber;
			if (currentLeadNumber == null)
			{
				string sLeadNumberLabel;
				if (populateFieldLabels)
				{
					sLeadNumberLabel = "LeadNumber";
				}
				else
				{
					sLeadNumberLabel = "";
				}
				var newLeadNumber = new MxInteger("number", sLeadNumberLabel, 0, 1000000, true);
				LeadNumber = newLeadNumber;
				FieldList.Add(newLeadNumber);
			}
			else
			{
				// LeadNumber is the one numeric field, so it resets to 0 instead of to empty text.
				currentLeadNumber.m_iValue = 0;
			}
			MxString currentCompany = Company;
			if (currentCompany == null)
			{
				string sCompanyLabel;
				if (populateFieldLabels)
				{
					// Company's label is upper case and ZipCode's is ZipPostal; every other label
					// repeats its field name.
					sCompanyLabel = "COMPANY";
				}
				else
				{
					sCompanyLabel = "";
				}
				var newCompany = new MxString("company", sCompanyLabel, 0, 80, true);
				this.Company = newCompany;
				FieldList.Add(newCompany);
			}
			else
			{
				currentCompany.m_sValue = "";
			}
			MxString currentAssignedTo = AssignedTo;
			if (currentAssignedTo == null)
			{
				string sAssignedToLabel;
				if (populateFieldLabels)
				{
					sAssignedToLabel = "AssignedTo";
				}
				else
				{
					sAssignedToLabel = "";
				}
				var newAssignedTo = new MxString("userid", sAssignedToLabel, 0, 500, true);
				AssignedTo = newAssignedTo;
				FieldList.Add(newAssignedTo);
			}
			else
			{
				currentAssignedTo.m_sValue = "";
			}
			MxString currentFullName = FullName;
			if (currentFullName == null)
			{
				string sFullNameLabel;
				if (populateFieldLabels)
				{
					sFullNameLabel = "FullName";
				}
				else
				{
					sFullNameLabel = "";
				}
				// FullName is the only field created with false as its last argument. ModifyLead
				// builds its value from the name parts instead of copying it.
				var newFullName = new MxString("fullname", sFullNameLabel, 0, 260, false);
				FullName = newFullName;
				FieldList.Add(newFullName);
			}
			else
			{
				currentFullName.m_sValue = "";
			}
			MxString currentFirstName = FirstName;
			if (currentFirstName == null)
			{
				string sFirstNameLabel;
				if (populateFieldLabels)
				{
					sFirstNameLabel = "FirstName";
				}
				else
				{
					sFirstNameLabel = "";
				}
				var newFirstName = new MxString("firstname", sFirstNameLabel, 0, 80, true);
				FirstName = newFirstName;
				FieldList.Add(newFirstName);
			}
			else
			{
				currentFirstName.m_sValue = "";
			}
			MxString currentMiddleName = MiddleName;
			if (currentMiddleName == null)
			{
				string sMiddleNameLabel;
				if (populateFieldLabels)
				{
					sMiddleNameLabel = "MiddleName";
				}
				else
				{
					sMiddleNameLabel = "";
				}
				var newMiddleName = new MxString("middlename", sMiddleNameLabel, 0, 80, true);
				MiddleName = newMiddleName;
				FieldList.Add(newMiddleName);
			}
			else
			{
				currentMiddleName.m_sValue = "";
			}
			MxString currentLastName = LastName;
			if (currentLastName == null)
			{
				string sLastNameLabel;
				if (populateFieldLabels)
				{
					sLastNameLabel = "LastName";
				}
				else
				{
					sLastNameLabel = "";
				}
				var newLastName = new MxString("lastname", sLastNameLabel, 0, 80, true);
				LastName = newLastName;
				FieldList.Add(newLastName);
			}
			else
			{
				currentLastName.m_sValue = "";
			}
			MxString currentAddressLine1 = AddressLine1;
			if (currentAddressLine1 == null)
			{
				string sAddressLine1Label;
				if (populateFieldLabels)
				{
					sAddressLine1Label = "AddressLine1";
				}
				else
				{
					sAddressLine1Label = "";
				}
				var newAddressLine1 = new MxString("addr1", sAddressLine1Label, 0, 80, true);
				AddressLine1 = newAddressLine1;
				FieldList.Add(newAddressLine1);
			}
			else
			{
				currentAddressLine1.m_sValue = "";
			}
			MxString currentAddressLine2 = AddressLine2;
			if (currentAddressLine2 == null)
			{
				string sAddressLine2Label;
				if (populateFieldLabels)
				{
					sAddressLine2Label = "AddressLine2";
				}
				else
				{
					sAddressLine2Label = "";
				}
				var newAddressLine2 = new MxString("addr2", sAddressLine2Label, 0, 80, true);
				AddressLine2 = newAddressLine2;
				FieldList.Add(newAddressLine2);
			}
			else
			{
				currentAddressLine2.m_sValue = "";
			}
			MxString currentCity = City;
			if (currentCity == null)
			{
				string sCityLabel;
				if (populateFieldLabels)
				{
					sCityLabel = "City";
				}
				else
				{
					sCityLabel = "";
				}
				var newCity = new MxString("city", sCityLabel, 0, 80, true);
				City = newCity;
				FieldList.Add(newCity);
			}
			else
			{
				currentCity.m_sValue = "";
			}
			MxString currentStateProvince = StateProvince;
			if (currentStateProvince == null)
			{
				string sStateProvinceLabel;
				if (populateFieldLabels)
				{
					sStateProvinceLabel = "StateProvince";
				}
				else
				{
					sStateProvinceLabel = "";
				}
				var newStateProvince = new MxString("state", sStateProvinceLabel, 0, 80, true);
				StateProvince = newStateProvince;
				FieldList.Add(newStateProvince);
			}
			else
			{
				currentStateProvince.m_sValue = "";
			}
			MxString currentZipCode = ZipCode;
			if (currentZipCode == null)
			{
				string sZipCodeLabel;
				if (populateFieldLabels)
				{
					sZipCodeLabel = "ZipPostal";
				}
				else
				{
					sZipCodeLabel = "";
				}
				var newZipCode = new MxString("zip", sZipCodeLabel, 0, 80, true);
				ZipCode = newZipCode;
				FieldList.Add(newZipCode);
			}
			else
			{
				currentZipCode.m_sValue = "";
			}
			MxString currentCountry = Country;
			if (currentCountry == null)
			{
				string sCountryLabel;
				if (populateFieldLabels)
				{
					sCountryLabel = "Country";
				}
				else
				{
					sCountryLabel = "";
				}
				var newCountry = new MxString("country", sCountryLabel, 0, 80, true);
				Country = newCountry;
				FieldList.Add(newCountry);
			}
			else
			{
				currentCountry.m_sValue = "";
			}
			MxString currentPhone1 = Phone1;
			if (currentPhone1 == null)
			{
				string sPhone1Label;
				if (populateFieldLabels)
				{
					sPhone1Label = "Phone1";
				}
				else
				{
					sPhone1Label = "";
				}
				var newPhone1 = new MxString("phone1", sPhone1Label, 0, 22, true);
				Phone1 = newPhone1;
				FieldList.Add(newPhone1);
			}
			else
			{
				currentPhone1.m_sValue = "";
			}
			MxString currentPhone2 = Phone2;
			if (currentPhone2 == null)
			{
				string sPhone2Label;
				if (populateFieldLabels)
				{
					sPhone2Label = "Phone2";
				}
				else
				{
					sPhone2Label = "";
				}
				var newPhone2 = new MxString("phone2", sPhone2Label, 0, 22, true);
				Phone2 = newPhone2;
				FieldList.Add(newPhone2);
			}
			else
			{
				currentPhone2.m_sValue = "";
			}
			MxString currentPhone1Description = Phone1Description;
			if (currentPhone1Description == null)
			{
				string sPhone1DescriptionLabel;
				if (populateFieldLabels)
				{
					sPhone1DescriptionLabel = "Phone1Description";
				}
				else
				{
					sPhone1DescriptionLabel = "";
				}
				var newPhone1Description = new MxString("phone1type", sPhone1DescriptionLabel, 0, 22, true);
				Phone1Description = newPhone1Description;
				FieldList.Add(newPhone1Description);
			}
			else
			{
				currentPhone1Description.m_sValue = "";
			}
			MxString currentPhone2Description = Phone2Description;
			if (currentPhone2Description == null)
			{
				string sPhone2DescriptionLabel;
				if (populateFieldLabels)
				{
					sPhone2DescriptionLabel = "Phone2Description";
				}
				else
				{
					sPhone2DescriptionLabel = "";
				}
				var newPhone2Description = new MxString("phone2type", sPhone2DescriptionLabel, 0, 22, true);
				Phone2Description = newPhone2Description;
				FieldList.Add(newPhone2Description);
			}
			else
			{
				currentPhone2Description.m_sValue = "";
			}
			MxString currentEmailAddress1 = EmailAddress1;
			if (currentEmailAddress1 == null)
			{
				string sEmailAddress1Label;
				if (populateFieldLabels)
				{
					sEmailAddress1Label = "EmailAddress1";
				}
				else
				{
					sEmailAddress1Label = "";
				}
				var newEmailAddress1 = new MxString("email1", sEmailAddress1Label, 0, 255, true);
				EmailAddress1 = newEmailAddress1;
				FieldList.Add(newEmailAddress1);
			}
			else
			{
				currentEmailAddress1.m_sValue = "";
			}
			MxString currentWebsite = Website;
			if (currentWebsite == null)
			{
				string sWebsiteLabel;
				if (populateFieldLabels)
				{
					sWebsiteLabel = "Website";
				}
				else
				{
					sWebsiteLabel = "";
				}
				var newWebsite = new MxString("www", sWebsiteLabel, 0, 255, true);
				Website = newWebsite;
				FieldList.Add(newWebsite);
			}
			else
			{
				currentWebsite.m_sValue = "";
			}
			// The key is rebuilt last so it matches the cleared id and number.
			InitKey();
		}

		//ModifyLead
		internal bool ModifyLead(BridaTix.ILead MaxLead, DateTime MaxDate)
		{
			// Every field is overwritten from the record, so values the record leaves empty become
			// empty here. The fields must already exist, which the constructor ensures through
			// Reset.
			string sLeadId = MaxLead.Lead_Id;
			LeadId.m_sValue = sLeadId;
			int iLeadNumber = MaxLead.Lead_Number;
			LeadNumber.m_iValue = iLeadNumber;
			// The assigned user goes through User.Stringfy instead of being copied directly.
			string sAssignedTo = User.Stringfy(MaxLead.Assigned_To);
			AssignedTo.m_sValue = sAssignedTo;
			string sCompany = MaxLead.Company;
			this.Company.m_sValue = sCompany;
			string sFirstName = MaxLead.First_Name;
			FirstName.m_sValue = sFirstName;
			string sMiddleName = MaxLead.Middle_Name;
			MiddleName.m_sValue = sMiddleName;
			string sLastName = MaxLead.Last_Name;
			LastName.m_sValue = sLastName;
			string sPhone1 = MaxLead.Phone_1;
			Phone1.m_sValue = sPhone1;
			string sPhone2 = MaxLead.Phone_2;
			Phone2.m_sValue = sPhone2;
			string sPhone1Description = MaxLead.Phone_1_Desc;
			Phone1Description.m_sValue = sPhone1Description;
			string sPhone2Description = MaxLead.Phone_2_Desc;
			Phone2Description.m_sValue = sPhone2Description;
			string sEmailAddress = MaxLead.Email_Address;
			EmailAddress1.m_sValue = sEmailAddress;
			string sWebsite = MaxLead.Website;
			Website.m_sValue = sWebsite;
			string sAddressLine1 = MaxLead.Address_Line_1;
			AddressLine1.m_sValue = sAddressLine1;
			string sAddressLine2 = MaxLead.Address_Line_2;
			AddressLine2.m_sValue = sAddressLine2;
			string sCity = MaxLead.City;
			City.m_sValue = sCity;
			string sStateProvince = MaxLead.State_Province;
			StateProvince.m_sValue = sStateProvince;
			string sZipCode = MaxLead.Zip_Code;
			ZipCode.m_sValue = sZipCode;
			string sCountry = MaxLead.Country;
			Country.m_sValue = sCountry;
			// The full name is built only after every copy, so it reflects the record's first,
			// middle and last names.
			string sCurrentLastName = LastName.m_sValue, sCurrentMiddleName = MiddleName.m_sValue, sFullName, sCurrentFirstName;
			sCurrentFirstName = FirstName.m_sValue;
			sFullName = AbEntry.ConstructFullName(sCurrentFirstName, sCurrentMiddleName, sCurrentLastName);
			FullName.m_sValue = sFullName;
			// The key is refreshed because LeadId and LeadNumber have changed. The method returns
			// true whenever it completes; failures appear as exceptions.
			InitKey();
			return true;
		}

		//ModifyLeadWithInteropRecord
		internal bool ModifyLeadWithInteropRecord(BridaTix.ILead MaxLead)
		{
			// Supplies the current time as ModifyLead's date argument.
			DateTime MaxDate = DateTime.Now;
			return ModifyLead(MaxLead, MaxDate);
		}

		internal static string BuildLeadKey(string Id, int Number)
		{
			MxKey newKey;
			// newKey and leadKey refer to the same MxKey. For Id "L7" and Number 42, the value is
			// "L7", a NUL character, then "42". The returned text is whatever MxKey.ToString makes
			// of that key.
			var leadKey = newKey = new MxKey();
			newKey.ObjectName = "LEAD";
			leadKey.Value = Id.ToString() + "\x00" + System.Convert.ToString(Number);
			return leadKey.ToString();
		}

		internal void InitKey()
		{
			m_key.ObjectName = "LEAD";
			// Instance keys carry the current LeadNumber, so they match BuildLeadKey(id, number).
			m_key.Value = LeadId.ToString() + "\x00" + System.Convert.ToString(LeadNumber.m_iValue);
		}

		//Save To Record
		internal void SaveToRecord(ref BridaTix.ILead MaxLead)
		{
			// Works from this instance's current key.
			SaveToRecordFromKey(ref MaxLead, m_key.ToString());
		}

		internal static void SaveToRecordFromKey(ref BridaTix.ILead MaxLead, string LeadKey)
		{
			// Copies only Value1 into the record's Lead_Id and touches no other record field. A
			// key whose object is not LEAD raises MxKeyTypeException.
			var leadKey = new MxKey(LeadKey);
			if (leadKey.IsForObject("LEAD"))
			{
				MaxLead.Lead_Id = leadKey.Value1;
			}
			else
			{
				throw new MxKeyTypeException(LeadKey);
			}
		}

		public override void ResetKey(string sKey)
		{
			var leadKey = new MxKey(sKey);
			if (leadKey.IsForObject("LEAD"))
			{
				// Only the id comes from sKey. LeadNumber keeps its current value, so the rebuilt
				// key carries this object's number, not the one inside sKey.
				string sLeadId = leadKey.Value1;
				LeadId.m_sValue = sLeadId;
				InitKey();
			}
			else
			{
				throw new MxKeyTypeException(sKey);
			}
		}

		public static string GetLeadIdFromKey(string key, ref int number)
		{
			string sLeadId = null;
			MxKey leadKey;
			try
			{
				// For a LEAD key, the number comes from Value2. For another object's key, the
				// number is left as passed, but Value1 is still returned. Any exception, such as a
				// non-numeric Value2, sets the number to -1 and returns null.
				leadKey = new MxKey(key);
				bool bIsLead = leadKey.IsForObject("LEAD");
				if (bIsLead)
				{
					number = System.Convert.ToInt32(leadKey.Value2);
				}
				sLeadId = leadKey.Value1;
			}
			catch (System.Exception)
			{
				number = -1;
				return null;
			}
			return sLeadId;
		}

		public static string ToLeadKey(string Id, int Number)
		{
			// Public entry point to the internal BuildLeadKey.
			return BuildLeadKey(Id, Number);
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// DisposeEO runs first, and base.Dispose(true) sits in finally so base cleanup
				// still happens if DisposeEO throws. With disposing false, only the base runs.
				try
				{
					DisposeEO();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
