/*
 * Builds the search strings used to find address book entries that match a given entry, and also
 * enriches entries with computed day-count fields, reads matching options from configuration,
 * formats an address, and queues a partner alert email. CreateSelectClause turns one list of field
 * names into a single AND-joined clause. CreateMergeSelectClauses runs it over three such lists
 * and keeps the non-empty results. CreateMergeSelectClausesold instead returns one criterion
 * string per matched field. Several methods create m_cfgSettingAccess on first use and keep it in
 * the shared field for later calls. The COM system object read by ReadSearchOptions is released
 * before that method returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Resources;
using System.Globalization;

using BridaTix;
using System.Collections.Concurrent;

namespace Valraria.Data
{
	/// <summary>
	/// A class used for accessing the AbEntry object and its subclasses
	/// </summary>
	public partial class AbEntryAccess : MxAbAccess
	{
		#region METHODS

		/// <summary>
		/// Copies the UDF values stored for the current account (m_MaAcctObject) onto the entry,
		/// then adds a duration field for each report field that holds a date and has a UDF
		/// definition under the same key. The duration's m_iDays is the whole number of days from
		/// that date to xDateDiffer.
		/// </summary>
		private void AssignUdfStrings(AbEntry xAbEntry, Dictionary<string, MxFieldList> xContactUdfDict,
									Dictionary<int, string> xReportFieldDict, Dictionary<int, UdfDefinition> xUdfDefinitionDict,
									DateTime xDateDiffer)
		{

			string key;
			MxFieldList udfValues = null;
			try
			{
				// The lookup key pairs the account's client id and contact number around
				// ACCESS_SEP. A failed lookup is swallowed, so the entry simply gets no extra UDF
				// values.
				key = this.m_MaAcctObject.Client_Id + ACCESS_SEP + Convert.ToString(this.m_MaAcctObject.Contact_Number);
				if (xContactUdfDict != null && xContactUdfDict.ContainsKey(key))
					udfValues = xContactUdfDict[key];
			}
			catch (Exception)
			{
			}

			// These copied fields must be added before the loop below, because the loop reads
			// report fields back out of FieldList by name.
			if (udfValues != null && 0 < udfValues.Count)
				foreach (MxField field in udfValues)
					xAbEntry.FieldList.Add(field);

			// xReportFieldDict and xUdfDefinitionDict share their integer keys, so each report
			// field is paired with its UDF definition through the same key.
			foreach (int iReportFieldKey in xReportFieldDict.Keys)
			{
				string sReportField = xReportFieldDict[iReportFieldKey];
				// Maps "Notes" to the lower-case name, presumably the name the field carries in
				// FieldList.
				if (sReportField == "Notes")
				{
					sReportField = "notes";
				}
				MxField mxField = null;
				// Names with the "field_" prefix are resolved only for the two date properties.
				// Any other "field_" name leaves mxField null and is skipped.
				if (sReportField.StartsWith("field_"))
				{
					if (sReportField == "field_CreationDate")
					{
						mxField = xAbEntry.CreationDate;
					}
					else if (sReportField == "field_LastModifyDate")
					{
						mxField = xAbEntry.LastModifyDate;
					}
				}
				else
				{
					mxField = xAbEntry.FieldList[sReportField];
				}
				// Only date-valued fields that have a UDF definition produce a duration. Anything
				// else, or a field missing from FieldList, adds nothing.
				if (mxField != null && xUdfDefinitionDict.ContainsKey(iReportFieldKey))
				{
					MxDateTime mxDateTime = mxField as MxDateTime;
					UdfDefinition udfDef = xUdfDefinitionDict[iReportFieldKey];
					if (mxDateTime != null)
					{
						Type entryType = xAbEntry.GetType();
						bool isCompanyEntryType = entryType.Equals(typeof(Company));
						bool isIndividualEntryType = entryType.Equals(typeof(Individual));
						bool isContactEntryType = entryType.Equals(typeof(Contact));
						// The entry's exact runtime type must have its bit set in the definition's
						// m_iClientType mask. A subclass of Company, Individual or Contact matches
						// none of the three checks.
						if ((isCompanyEntryType && (udfDef.m_iClientType & UDF_CLIENT_TYPE_COMPANY) != 0) ||
							(isContactEntryType && (udfDef.m_iClientType & UDF_CLIENT_TYPE_CONTACT) != 0) ||
							(isIndividualEntryType && (udfDef.m_iClientType & UDF_CLIENT_TYPE_INDIVIDUAL) != 0))
						{
							// m_Today records the reference date the day count was taken against.
							var newDurationField = udfDef.NewEmptyField(false) as MxDuration;
							newDurationField.m_Today = xDateDiffer;

							try
							{
								// The date text is parsed with the invariant culture. For a date
								// ten days before xDateDiffer, diff.Days is 10, and a date after
								// xDateDiffer gives a negative count. If parsing fails, m_iDays
								// keeps whatever NewEmptyField set, and the field is still added.
								DateTime date = DateTime.Parse(mxDateTime.DateValue, CultureInfo.InvariantCulture);
								TimeSpan diff = xDateDiffer - date;
								int days = diff.Days;
								newDurationField.m_iDays = days;
							}
							catch (Exception)
							{

							}
							xAbEntry.FieldList.Add(newDurationField);
						}
					}
				}
			}
		}
		/// <summary>
		/// Queues an email telling the partner entry's best address that the customer entry was
		/// shared, reassigned or attached to an opportunity. It returns quietly when the setting is
		/// off, the setting cannot be read, the customer key contains "MyContacts", the logged-in
		/// user has no email, or the partner has no best email address.
		/// </summary>
		private void BuildPartnerNotification(string xCustomerString, string xPartnerString)
		{
			try
			{
				// Any failure while reading the partner-notification setting is treated as the
				// setting being off.
				if (m_cfgSettingAccess == null)
				{
					m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
				}
				if (!m_cfgSettingAccess.GetPartnerNotificationOnBool())
					return;
			}
			catch (System.Exception)
			{
				return;
			}

			User loggedInUser;
			Email partnerAlertEmail;
			ResourceManager rm = new ResourceManager("Valraria.Data.DataResources", GetType().Assembly);

			MxKey mxCustomerKey = new MxKey(xCustomerString);
			MxKey mxPartnerKey = new MxKey(xPartnerString);

			bool isCustomerAttachedToOpportunity = mxCustomerKey.IsForObject("Opportunity");
			// The check is IndexOf > 0, so "MyContacts" at position 0 does not trigger this
			// return.
			if (mxCustomerKey.Value.IndexOf("MyContacts") > 0)
				return;
			// The customer key may be a contact, company, individual, MyContacts or opportunity
			// key, but the partner key may not be an opportunity. Any other key type throws with
			// both strings joined by "<>".
			if (
				(!(mxCustomerKey.IsForObject("Contacts") || mxCustomerKey.IsForObject("Company") || mxCustomerKey.IsForObject("Individuals") || mxCustomerKey.IsForObject("MyContacts") || mxCustomerKey.IsForObject("Opportunity")))
				||
				(!(mxPartnerKey.IsForObject("Contacts") || mxPartnerKey.IsForObject("Company") || mxPartnerKey.IsForObject("Individuals") || mxPartnerKey.IsForObject("MyContacts")))
			   )
			{
				throw new MxKeyTypeException(xCustomerString + "<>" + xPartnerString);
			}
			string sCustomerFullName = "";
			string sCustomerEmailAddress = sCustomerFullName;
			string sPartnerFullName = sCustomerFullName;

			string sCustomerKeyValue1 = mxCustomerKey.Value1;
			int iCustomerKeyValue2 = Convert.ToInt32(mxCustomerKey.Value2);

			loggedInUser = GetLoggedInUser(m_sLoginString);

			// The sender is the logged-in user, so without an email address there is nothing to
			// send from.
			if (0 >= loggedInUser.Details.EmailAddress.ToString().Length)
				return;

			sCustomerFullName = AbEntry.ConstructFullName(loggedInUser.Details.FirstName.ToString(), loggedInUser.Details.Initial.ToString(), loggedInUser.Details.LastName.ToString(), true);
			Email.AddToEmailAddressString(ref sCustomerEmailAddress, sCustomerFullName, loggedInUser.Details.EmailAddress.ToString());

			// Only the first entry read for the partner key is used. If none is found,
			// sPartnerFullName stays empty and the email's To value is empty.
			AbEntryList oPartnerEntryList = ReadList(MxSearchString.MakeKEY(xPartnerString), 0);

			if (0 < oPartnerEntryList.Count)
			{
				AbEntry partnerEntry = oPartnerEntryList[0] as AbEntry;
				UdfAccess partnerEntryUdfAccess = new UdfAccess(m_pMaHost, m_sLoginString);
				partnerEntryUdfAccess.m_oObjectCulture = m_oObjectCulture;
				// The second and third arguments of GetBestEmailAddress are passed as true and
				// false.
				string partnerEmailaddress = partnerEntryUdfAccess.GetBestEmailAddress(xPartnerString, true, false);
				if (0 >= partnerEmailaddress.Length)
					return;

				if (partnerEntry.GetType().Equals(typeof(Individual)))
				{

					var individual = partnerEntry as Individual;

					sPartnerFullName = AbEntry.ConstructFullName(individual.FirstName.ToString(), individual.MiddleName.ToString(), individual.LastName.ToString(), true);
				}
				else if (partnerEntry.GetType().Equals(typeof(Contact)))
				{

					var contact = partnerEntry as Contact;

					sPartnerFullName = AbEntry.ConstructFullName(contact.FirstName.ToString(), contact.MiddleName.ToString(), contact.LastName.ToString(), true);
				}
				else if (partnerEntry.GetType().Equals(typeof(Company)))
				{
					var company = partnerEntry as Company;
					sPartnerFullName = company.CompanyName.ToString();
				}
				// The display name is swapped into a name-plus-address string, separated by ";",
				// which becomes the email's To value.
				string sPartnerName = sPartnerFullName;
				sPartnerFullName = "";
				Email.AddToEmailAddressString(ref sPartnerFullName, sPartnerName, partnerEmailaddress, ";");
			}

			bool isTransferred = false;
			// sTransferedTo is the assigned manager's user id, or "" for an opportunity or an
			// entry with no manager. It is the second format argument of every body text below.
			string sTransferedTo = GetAssignedResource(xCustomerString, ref isTransferred);

			string sSubject, sBody;

			// There are three texts: opportunity, reassigned to another user, or shared. Real
			// newlines in the resource bodies become "<BR>" before formatting.
			if (isCustomerAttachedToOpportunity == false)
			{
				if (isTransferred == true)
				{
					sSubject = string.Format(rm.GetString("PartnerNotificationSubjectOnChange"), loggedInUser.Details.Company.ToString());
					sBody = string.Format(rm.GetString("PartnerNotificationBodyOnChange").Replace("\n", "<BR>"), loggedInUser.Details.Company.ToString(), sTransferedTo);
				}
				else
				{
					sSubject = string.Format(rm.GetString("PartnerNotificationSubjectOnSharing"), loggedInUser.Details.Company.ToString());
					sBody = string.Format(rm.GetString("PartnerNotificationBodyOnSharing").Replace("\n", "<BR>"), loggedInUser.Details.Company.ToString(), sTransferedTo);
				}
			}
			else // customer is attached to an opportunity
			{
				sSubject = string.Format(rm.GetString("PartnerNotificationSubjectOnOpportunity"), loggedInUser.Details.Company.ToString());
				sBody = string.Format(rm.GetString("PartnerNotificationBodyOnOpportunity").Replace("\n", "<BR>"), loggedInUser.Details.Company.ToString(), sTransferedTo);
			}



			// The sender's full name is appended after a ";" separator.
			sBody = sBody + ";" + sCustomerFullName;

			sBody = sBody + "\n";
			// Any failure while building or inserting the email is swallowed, so the caller never
			// learns whether the alert was queued.
			try
			{
				partnerAlertEmail = new Email();
				string sTo = sPartnerFullName;

				partnerAlertEmail.To.m_sValue = sPartnerFullName;
				string sFrom = sCustomerEmailAddress;

				partnerAlertEmail.From.m_sValue = sCustomerEmailAddress;
				partnerAlertEmail.Subject.m_sValue = sSubject;
				partnerAlertEmail.Body.m_sValue = sBody;
				partnerAlertEmail.Priority.m_iValue = 1;
				partnerAlertEmail.ReferenceType.m_iValue = 1;
				partnerAlertEmail.ReferenceId.m_sValue = sCustomerKeyValue1;
				partnerAlertEmail.ReferenceNumber.m_iValue = iCustomerKeyValue2;

				EmailAccess partnerAlerEmailAccess = new EmailAccess(m_pMaHost, m_sLoginString);
				partnerAlerEmailAccess.Insert(partnerAlertEmail);
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Builds a multi-line address block, joining lines with the two-character sequence
		/// backslash-n rather than real newlines. Newlines inside the resource templates and field
		/// values are converted the same way.
		/// </summary>
		private string CreateAbEntryAddressString(ref AbEntry xEntry)
		{
			string result;
			ResourceManager rm = new ResourceManager("Valraria.Data.DataResources", GetType().Assembly);
			result = string.Format(rm.GetString("OutlookAddressFirstLine"),xEntry.FullName.ToString());
			// The resource template's own newlines are escaped before formatting, so the whole
			// result uses a single separator style.
			result = result + "\\n" + string.Format(rm.GetString("OutlookAddressSecondLine").Replace("\n", "\\n"),xEntry.CurrentAddress.AddressLine1.ToString());
			result = result + "\\n" + xEntry.CurrentAddress.AddressLine2.ToString();

			// The trims drop dangling ", " and spaces when parts are missing. With no city, state
			// "WA" and zip "98101", ", WA" becomes "WA" and then "WA 98101". With all three empty
			// the line is "".
			string strZipCode = xEntry.CurrentAddress.City.ToString() + ", " + xEntry.CurrentAddress.StateProvince.ToString();
			strZipCode = strZipCode.Trim(", ".ToCharArray());
			strZipCode = strZipCode + " " + xEntry.CurrentAddress.ZipCode.ToString();
			strZipCode = strZipCode.Trim(", ".ToCharArray());
			result = result + "\\n" + strZipCode;

			result = result + "\\n" + xEntry.CurrentAddress.Country.ToString();

			// This catches any real newline that came from field values such as AddressLine2.
			return result.Replace("\n", "\\n");
		}
		/// <summary>
		/// Reads the duplicate-checking flags and the AllowedToOverride_Id text from system record
		/// 1. If that record cannot be selected, the outputs keep the defaults false, false and "".
		/// </summary>
		private void ReadSearchOptions(ref bool xbRemoveDups, ref bool xbAllowDupIds, ref string xsAllowedToOverrideID)
		{
			xbRemoveDups = false;
			xbAllowDupIds = false;
			xsAllowedToOverrideID = "";

			// ISystem is a COM object, so it is released at the end whether or not the select
			// succeeds.
			ISystem loConfig = m_pMaHost.CreateObject(MxAccess.OBSYSTEM, m_sLoginString) as ISystem;

			loConfig.Clear();
			if (loConfig.Select(1))
			{
				// Any nonzero stored value counts as enabled.
				xbRemoveDups = (0 == loConfig.EnableDuplicateChecking) ? false : true;
				xbAllowDupIds = (0 == loConfig.DupKeyCheck3) ? false : true;

				xsAllowedToOverrideID = loConfig.AllowedToOverride_Id;

				loConfig.EndSelect();
			}

			MxAccess.ReleaseComObject(loConfig);
		}
		/// <summary>
		/// Reads the enabled "AbEntryMatch" settings and turns each one's field list into a
		/// separator-joined list of field names. The first three non-empty lists fill xsSubject,
		/// xsBody and xsCriteria in that order.
		/// </summary>
		private void ReadNotificationConfigSettings(ref string xsSubject, ref string xsBody, ref string xsCriteria)
		{
			xsSubject = "";
			xsBody = "";
			xsCriteria = "";
			if (m_cfgSettingAccess == null)
			{
				m_cfgSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}
			string sCriteria = "";
			// Matches settings whose Condition is "AbEntryMatch" and whose Settings text passes
			// the LIKE test against "<Enable>yes".
			string sMatchesWhere = MxSearchString.MakeAND(MxSearchString.MakeEQ("Condition", "AbEntryMatch"), MxSearchString.MakeLIKE("Settings", "<Enable>yes"));
			ConfigSettingList matchesWhere = m_cfgSettingAccess.ReadList(sMatchesWhere, 0);
			foreach (ConfigSetting oSetting in matchesWhere)
			{
				sCriteria = "";
				try
				{
					// StringValue is a ";"-separated list of "<Field>n</Field>" items, where n
					// runs from 1 to 7.
					string[] xmlMatchList = oSetting.StringValue.ToString().Split(";".ToCharArray());
					foreach (string xmlSingle in xmlMatchList)
					{
						string sXmlElement = xmlSingle.Trim();
						if (0 < sXmlElement.Length)
						{
							string sNone = "";
							const string OPEN_TOKEN = "<Field>";
							const string CLOSE_TOKEN = "</Field>";
							// The tags are stripped and the number is made zero-based.
							// "<Field>1</Field>;<Field>4</Field>" yields "Company" and then "Zip
							// Code". Numbers outside 1..7 add nothing.
							int switchOnValue = int.Parse(sXmlElement.Replace(OPEN_TOKEN, sNone).Replace(CLOSE_TOKEN, sNone)) - 1;
							switch (switchOnValue)
							{
								case 0:
									sCriteria = sCriteria + ACCESS_SEP + "Company";
									break;
								case 1:
									sCriteria = sCriteria + ACCESS_SEP + "City";
									break;
								case 2:
									sCriteria = sCriteria + ACCESS_SEP + "State";
									break;
								case 3:
									sCriteria = sCriteria + ACCESS_SEP + "Zip Code";
									break;
								case 4:
									sCriteria = sCriteria + ACCESS_SEP + "SIC";
									break;
								case 5:
									sCriteria = sCriteria + ACCESS_SEP + "Phone Numbers";
									break;
								case 6:
									sCriteria = sCriteria + ACCESS_SEP + "Email";
									break;
							}

						}
					}
				}
				catch (Exception)
				{
					// One unparsable item discards that setting's whole list, not just the bad
					// item.
					sCriteria = "";
				}
				// Removes the leading separator that the first append left.
				sCriteria = sCriteria.Trim(ACCESS_SEP.ToCharArray());
				// An empty list fills no slot, so the next setting still goes to the same slot.
				if (0 == xsSubject.Length)
				{
					xsSubject = sCriteria;
				}
				else if (0 == xsBody.Length)
				{
					xsBody = sCriteria;
				}
				else if (0 == xsCriteria.Length)
				{
					xsCriteria = sCriteria;
				}
			}

		}
		/// <summary>
		/// Builds one select clause from the fields named in parIndexFields, which is tested by
		/// substring, so the order and separators in it do not matter. Each matched field adds a
		/// term, and several terms are AND-joined inside parentheses. If no term is produced the
		/// result is "".
		/// </summary>
		private string CreateSelectClause(AbEntry xEntryRepresentation, string xsEmailAddress, string xsEmailAddress1, string parIndexFields, string parNarrowWhere)
		{
			ArrayList alStrings = new ArrayList();
			bool bEntryBasicInfoAdded = false;

			// Companies match on their name. Individuals and contacts match on surname, middle
			// name and first name, and each of these is added only when non-empty. Only the
			// company name or the surname marks the basic info as added.
			if (-1 < parIndexFields.IndexOf("Company"))
			{
				string sCompanyName = "";
				string sSurname = "";
				string sMiddleName = "";
				string sFirstName = "";
				if (xEntryRepresentation.GetType().Equals(typeof(Company)) == true)
				{
					// The "&amp;" entity is turned back into "&" so the name compares with the
					// stored text.
					sCompanyName = ((Company)xEntryRepresentation).CompanyName.ToString().Replace("&amp;", "&");
				}
				else if (xEntryRepresentation.GetType().Equals(typeof(Individual)) == true)
				{
					sSurname = ((Individual)xEntryRepresentation).LastName.ToString();
					sMiddleName = ((Individual)xEntryRepresentation).MiddleName.ToString();
					sFirstName = ((Individual)xEntryRepresentation).FirstName.ToString();
				}
				else if (xEntryRepresentation.GetType().Equals(typeof(Contact)) == true)
				{
					sSurname = ((Contact)xEntryRepresentation).LastName.ToString();
					sMiddleName = ((Contact)xEntryRepresentation).MiddleName.ToString();
					sFirstName = ((Contact)xEntryRepresentation).FirstName.ToString();
				}

				if (0 < sCompanyName.Length)
				{
					alStrings.Add(MxSearchString.MakeEQ("m_company_name", sCompanyName));
					bEntryBasicInfoAdded = true;
				}
				else
				{
					if (0 < sSurname.Length)
					{

						alStrings.Add(MxSearchString.MakeEQ("m_surname", sSurname));
						bEntryBasicInfoAdded = true;
					}
					if (0 < sMiddleName.Length)
					{
						alStrings.Add(MxSearchString.MakeEQ("m_middle", sMiddleName));
					}
					if (0 < sFirstName.Length)
					{
						alStrings.Add(MxSearchString.MakeEQ("m_firstname", sFirstName));
					}
				}
			}

			// Up to three addresses (the entry's first address and the two passed in) are
			// LIKE-matched. One address gives a bare term and more give an OR group. None gives no
			// term and does not mark the basic info as added.
			if (-1 < parIndexFields.IndexOf("Email"))
			{

				string sEntryEmailAddress1 = xEntryRepresentation.EmailAddress1.ToString().Trim();
				int arrLength = 0;
				if (0 < sEntryEmailAddress1.Length)
					arrLength = 1;

				string sEmailAddress = xsEmailAddress.Trim();
				if (0 < sEmailAddress.Length)
					arrLength++;
				string sEmailAddress1 = xsEmailAddress1.Trim();
				if (0 < sEmailAddress1.Length)
					arrLength++;

				// The array is sized to the count of non-empty addresses, and the filled slots are
				// packed from index 0 in the same order.
				string[] EmailAddressArray = new string[arrLength];
				int arrIndex = 0;

				if (0 < sEntryEmailAddress1.Length)
				{
					EmailAddressArray[0] = MxSearchString.MakeLIKE("emailaddress", sEntryEmailAddress1);
					arrIndex = 1;
				}
				if (0 < sEmailAddress.Length)
				{
					EmailAddressArray[arrIndex] = MxSearchString.MakeLIKE("emailaddress", sEmailAddress);
					arrIndex++;
				}
				if (0 < sEmailAddress1.Length)
				{
					EmailAddressArray[arrIndex] = MxSearchString.MakeLIKE("emailaddress", sEmailAddress1);
				}

				switch (arrLength)
				{
					case 0:

						break;
					case 1:
						alStrings.Add(EmailAddressArray[0]);
						bEntryBasicInfoAdded = true;
						break;
					default:
						string sEmailAddresses = MxSearchString.MakeOR(EmailAddressArray);
						alStrings.Add(sEmailAddresses);
						bEntryBasicInfoAdded = true;
						break;
				}
			}

			// City, State, Zip Code and phone terms are ANDed with parNarrowWhere only when no
			// name, company or email term was added before them. Because of that, those blocks
			// must stay after the Company and Email blocks. These terms are added even when the
			// value is empty.
			if (-1 < parIndexFields.IndexOf("City"))
			{
				string sCity = xEntryRepresentation.CurrentAddress.City.ToString();

				if (!bEntryBasicInfoAdded && parNarrowWhere.Length > 0)
				{
					alStrings.Add(MxSearchString.MakeAND(parNarrowWhere, MxSearchString.MakeEQ("City", sCity)));
				}
				else
				{
					alStrings.Add(MxSearchString.MakeEQ("City", sCity));
				}
			}
			if (-1 < parIndexFields.IndexOf("State"))
			{
				string sState = xEntryRepresentation.CurrentAddress.StateProvince.ToString();
				if (!bEntryBasicInfoAdded && parNarrowWhere.Length > 0)
				{
					alStrings.Add(MxSearchString.MakeAND(parNarrowWhere, MxSearchString.MakeEQ("State", sState)));
				}
				else
				{
					alStrings.Add(MxSearchString.MakeEQ("State", sState));
				}
			}
			if (-1 < parIndexFields.IndexOf("Zip Code"))
			{
				string sZipCode = xEntryRepresentation.CurrentAddress.ZipCode.ToString();
                if (!bEntryBasicInfoAdded && parNarrowWhere.Length > 0)
                {
                    alStrings.Add(MxSearchString.MakeAND(parNarrowWhere, MxSearchString.MakeEQ("ZipCode", sZipCode)));
                }
                else
                {
                    alStrings.Add(MxSearchString.MakeEQ("ZipCode", sZipCode));
                }
			}
			// An individual is matched with sic "IN" on its own company name. Every other type
			// gets sic "CO", and the name stays empty unless the entry is a Company.
			if (-1 < parIndexFields.IndexOf("SIC"))
			{
				string sCompanyName = "";
				if (xEntryRepresentation.GetType().Equals(typeof(Company)) == true)
				{
					sCompanyName = ((Company)xEntryRepresentation).CompanyName.ToString().Replace("&amp;", "&");
				}
				else if (xEntryRepresentation.GetType().Equals(typeof(Individual)) == true)
				{
					sCompanyName = ((Individual)xEntryRepresentation).CompanyName.ToString();
					alStrings.Add(MxSearchString.MakeAND(MxSearchString.MakeEQ("sic", "IN"), MxSearchString.MakeEQ("m_company_name", sCompanyName)));
				}
				if (xEntryRepresentation.GetType().Equals(typeof(Individual)) == false)
				{
					alStrings.Add(MxSearchString.MakeAND(MxSearchString.MakeEQ("sic", "CO"), MxSearchString.MakeEQ("m_company_name", sCompanyName)));
				}
			}
			// Only phone numbers containing an underscore are used. Each one becomes an EQ term,
			// with one term used as is and several ORed together.
			if (-1 < parIndexFields.IndexOf("Phone Numbers"))
			{
				int arrLength = 0;
				string sPhoneWildcard = "_";
				string sEntryPhone1 = xEntryRepresentation.Phone1.ToString();
				if (0 < sEntryPhone1.Length)
				{
					if (-1 < sEntryPhone1.IndexOfAny(sPhoneWildcard.ToCharArray()))
						arrLength = 1;
				}
				string sEntryPhone2 = xEntryRepresentation.Phone2.ToString();
				if (0 < sEntryPhone2.Length && -1 < sEntryPhone2.IndexOfAny(sPhoneWildcard.ToCharArray()))
					arrLength++;

				string sEntryPhone3 = xEntryRepresentation.Phone3.ToString();
				if (0 < sEntryPhone3.Length && -1 < sEntryPhone3.IndexOfAny(sPhoneWildcard.ToCharArray()))
					arrLength++;

				string sEntryPhone4 = xEntryRepresentation.Phone4.ToString();
				if (0 < sEntryPhone4.Length && -1 < sEntryPhone4.IndexOfAny(sPhoneWildcard.ToCharArray()))
					arrLength++;

				// Same packing as the email array: the size equals the count of qualifying
				// numbers, filled in Phone1..Phone4 order.
				string[] UnnormalizedPhoneArray = new string[arrLength];
				int arrIndex = 0;
				if (0 < sEntryPhone1.Length && -1 < sEntryPhone1.IndexOfAny(sPhoneWildcard.ToCharArray()))
				{
					UnnormalizedPhoneArray[0] = MxSearchString.MakeEQ("m_unnorm_phone_1", sEntryPhone1);
					arrIndex = 1;
				}
				if (0 < sEntryPhone2.Length && -1 < sEntryPhone2.IndexOfAny(sPhoneWildcard.ToCharArray()))
				{
					UnnormalizedPhoneArray[arrIndex] = MxSearchString.MakeEQ("m_unnorm_phone_1", sEntryPhone2);
					arrIndex++;
				}
				if (0 < sEntryPhone3.Length && -1 < sEntryPhone3.IndexOfAny(sPhoneWildcard.ToCharArray()))
				{
					UnnormalizedPhoneArray[arrIndex] = MxSearchString.MakeEQ("m_unnorm_phone_1", sEntryPhone3);
					arrIndex++;
				}
				if (0 < sEntryPhone4.Length && -1 < sEntryPhone4.IndexOfAny(sPhoneWildcard.ToCharArray()))
				{
					UnnormalizedPhoneArray[arrIndex] = MxSearchString.MakeEQ("m_unnorm_phone_1", sEntryPhone4);
				}

				switch (arrLength)
				{
					case 0:
						break;
					case 1:
						if (!bEntryBasicInfoAdded && parNarrowWhere.Length > 0)
						{
							alStrings.Add(MxSearchString.MakeAND(parNarrowWhere, UnnormalizedPhoneArray[0]));
						}
						else
						{
							alStrings.Add(UnnormalizedPhoneArray[0]);
						}
						break;
					default:
						if (!bEntryBasicInfoAdded && parNarrowWhere.Length > 0)
						{
							alStrings.Add(MxSearchString.MakeAND(parNarrowWhere, MxSearchString.MakeOR(UnnormalizedPhoneArray)));
						}
						else
						{
							alStrings.Add(MxSearchString.MakeOR(UnnormalizedPhoneArray));
						}
						break;
				}
			}

			string sRetVal;
			// Terms are AND-joined. For example, a company term and a city term give "(t1 AND
			// t2)", while a single term is returned without added parentheses.
			switch (alStrings.Count)
			{
				case 0:
					sRetVal = "";
					break;
				case 1:
					sRetVal = alStrings[0].ToString();
					break;
				default:
					sRetVal = "(";
					IEnumerator enumerator = alStrings.GetEnumerator();
					bool isPrependANDEnabled = false;
					if (enumerator.MoveNext())
					{
						do
						{
							if (isPrependANDEnabled)
							{
								sRetVal = sRetVal + " AND ";
							}
							sRetVal = sRetVal + enumerator.Current.ToString();
							isPrependANDEnabled = true;
						}
						while (enumerator.MoveNext());
					}
					sRetVal = sRetVal + ")";
					break;
			}
			return sRetVal;
		}
		/// <summary>
		/// Runs CreateSelectClause once for each of the three field lists, with the same entry and
		/// email inputs. It keeps only the non-empty clauses, in list order, so the result holds
		/// zero to three alternative clauses.
		/// </summary>
		private List<string> CreateMergeSelectClauses(AbEntry xEntryRepresentation, string xsEmailAddress, string xsEmailAddress1, string parIndexFields1, string parIndexFields2, string parIndexFields3, string parNarrowWhere)
		{
			List<string> lstReVal = new List<string>();

			string sSelectClause1 = CreateSelectClause(xEntryRepresentation, xsEmailAddress, xsEmailAddress1, parIndexFields1, parNarrowWhere);
			string sSelectClause2 = CreateSelectClause(xEntryRepresentation, xsEmailAddress, xsEmailAddress1, parIndexFields2, parNarrowWhere);
			string sSelectClause3 = CreateSelectClause(xEntryRepresentation, xsEmailAddress, xsEmailAddress1, parIndexFields3, parNarrowWhere);

			if (0 < sSelectClause1.Length)
				lstReVal.Add(sSelectClause1);
			if (0 < sSelectClause2.Length)
				lstReVal.Add(sSelectClause2);
			if (0 < sSelectClause3.Length)
				lstReVal.Add(sSelectClause3);

			return lstReVal;
		}
		/// <summary>
		/// Unlike CreateMergeSelectClauses, this adds one separate criterion per matched field
		/// rather than ANDing them into a single clause. A field counts only when one of the three
		/// lists begins with its name.
		/// </summary>
		private List<string> CreateMergeSelectClausesold(AbEntry xEntry, string xsEmailAddress, string xsEmailAddress1, string parIndexFields1, string parIndexFields2, string parIndexFields3, string parNarrowWhere)
		{
			List<string> reVal = new List<string>();

			if (0 == parIndexFields1.IndexOf("Company") || 0 == parIndexFields2.IndexOf("Company") || 0 == parIndexFields3.IndexOf("Company"))
			{
				string surname = "";
				string middleName = "";
				string firstName = "";
				string sCompanyName = "";
				if (xEntry.GetType().Equals(typeof(Company)) == true)
				{
					sCompanyName = ((Company)xEntry).CompanyName.ToString().Replace("&amp;", "&");
				}
				else if (xEntry.GetType().Equals(typeof(Individual)) == true)
				{
					surname = ((Individual)xEntry).LastName.ToString();
					middleName = ((Individual)xEntry).MiddleName.ToString();
					firstName = ((Individual)xEntry).FirstName.ToString();
				}
				else if (xEntry.GetType().Equals(typeof(Contact)) == true)
				{
					surname = ((Contact)xEntry).LastName.ToString();
					middleName = ((Contact)xEntry).MiddleName.ToString();
					firstName = ((Contact)xEntry).FirstName.ToString();
				}

				// A company name alone forms the criterion. Otherwise the non-empty name parts are
				// AND-joined inside parentheses, so a lone surname still gets wrapped.
				if (0 < sCompanyName.Length || 0 < surname.Length)
				{
					if (0 < sCompanyName.Length)
					{
						reVal.Add(MxSearchString.MakeEQ("m_company_name", sCompanyName));
					}
					else
					{

						ArrayList nameAl = new ArrayList();
						if (0 < surname.Length)
						{
							nameAl.Add(MxSearchString.MakeEQ("m_surname", surname));
						}
						if (0 < middleName.Length)
						{
							nameAl.Add(MxSearchString.MakeEQ("m_middle", middleName));
						}
						if (0 < firstName.Length)
						{
							nameAl.Add(MxSearchString.MakeEQ("m_firstname", firstName));
						}
						string sNameMatch = "(";
						bool isPrependANDEnabled2 = false;
						IEnumerator enumerator2 = nameAl.GetEnumerator();
						if (enumerator2.MoveNext())
						{
							do
							{
								if (isPrependANDEnabled2)
								{
									sNameMatch = sNameMatch + " AND ";
								}
								sNameMatch = sNameMatch + enumerator2.Current.ToString();
								isPrependANDEnabled2 = true;
							}
							while (enumerator2.MoveNext());
						}
						sNameMatch = sNameMatch + ")";
						reVal.Add(sNameMatch);
					}
				}
			}
			if (0 == parIndexFields1.IndexOf("City") || 0 == parIndexFields2.IndexOf("City") || 0 == parIndexFields3.IndexOf("City"))
			{
				// Here empty location values add nothing, and parNarrowWhere, when non-empty, is
				// always ANDed in.
				if (0 < xEntry.CurrentAddress.City.ToString().Length)
				{
					if (parNarrowWhere.Length > 0)
					{
						reVal.Add(MxSearchString.MakeAND(parNarrowWhere, MxSearchString.MakeEQ("City", xEntry.CurrentAddress.City.ToString())));
					}
					else
					{
						reVal.Add(MxSearchString.MakeEQ("City", xEntry.CurrentAddress.City.ToString()));
					}
				}
			}
			if (0 == parIndexFields1.IndexOf("State") || 0 == parIndexFields2.IndexOf("State") || 0 == parIndexFields3.IndexOf("State"))
			{
				if (0 < xEntry.CurrentAddress.StateProvince.ToString().Length)
				{
					if (parNarrowWhere.Length > 0)
					{
						reVal.Add(MxSearchString.MakeAND(parNarrowWhere, MxSearchString.MakeEQ("State", xEntry.CurrentAddress.StateProvince.ToString())));
					}
					else
					{
						reVal.Add(MxSearchString.MakeEQ("State", xEntry.CurrentAddress.StateProvince.ToString()));
					}
				}
			}
			if (0 == parIndexFields1.IndexOf("Zip Code") || 0 == parIndexFields2.IndexOf("Zip Code") || 0 == parIndexFields3.IndexOf("Zip Code"))
			{
				if (0 < xEntry.CurrentAddress.ZipCode.ToString().Length)
				{
					if (parNarrowWhere.Length > 0)
					{
						reVal.Add(MxSearchString.MakeAND(parNarrowWhere, MxSearchString.MakeEQ("ZipCode", xEntry.CurrentAddress.ZipCode.ToString())));
					}
					else
					{
						reVal.Add(MxSearchString.MakeEQ("ZipCode", xEntry.CurrentAddress.ZipCode.ToString()));
					}
				}
			}
			// The company name must be non-empty. Individuals get sic "IN" and companies get sic
			// "CO". Contacts add nothing, because their name stays empty.
			if (0 == parIndexFields1.IndexOf("SIC") || 0 == parIndexFields2.IndexOf("SIC") || 0 == parIndexFields3.IndexOf("SIC"))
			{
				string sCompanyName2 = "";
				bool isIndividualCompanySearch = false;
				if (xEntry.GetType().Equals(typeof(Company)) == true)
				{
					sCompanyName2 = ((Company)xEntry).CompanyName.ToString().Replace("&amp;", "&");
				}
				else if (xEntry.GetType().Equals(typeof(Individual)) == true)
				{
					sCompanyName2 = ((Individual)xEntry).CompanyName.ToString();
					isIndividualCompanySearch = true;
				}
				if (0 < sCompanyName2.Length)
				{
					if (isIndividualCompanySearch)
					{

						if (0 < sCompanyName2.Length)
						{
							reVal.Add(MxSearchString.MakeAND(MxSearchString.MakeEQ("sic", "IN"), MxSearchString.MakeEQ("m_company_name", sCompanyName2)));
						}

					}
					else
					{
						reVal.Add(MxSearchString.MakeAND(MxSearchString.MakeEQ("sic", "CO"), MxSearchString.MakeEQ("m_company_name", sCompanyName2)));
					}
				}
			}
			if (0 == parIndexFields1.IndexOf("Phone Numbers") || 0 == parIndexFields2.IndexOf("Phone Numbers") || 0 == parIndexFields3.IndexOf("Phone Numbers"))
			{

				int arrLength2 = 0;
				string phoneWildCard = "_";
				string sEntryPhone1 = xEntry.Phone1.ToString();
				if (0 < sEntryPhone1.Length)
				{
					int phoneCount;
					// Phone1 counts only if it contains an underscore, as do the other three
					// numbers below.
					if (-1 >= sEntryPhone1.IndexOfAny(phoneWildCard.ToCharArray()))
					{
						phoneCount = arrLength2;
					}
					else
					{
						phoneCount = 1;
					}
					arrLength2 = phoneCount;
				}
				string sEntryPhone2 = xEntry.Phone2.ToString();
				if (0 < sEntryPhone2.Length && -1 < sEntryPhone2.IndexOfAny(phoneWildCard.ToCharArray()))
				{
					arrLength2++;
				}
				string sEntryPhone3 = xEntry.Phone3.ToString();
				if (0 < sEntryPhone3.Length && -1 < sEntryPhone3.IndexOfAny(phoneWildCard.ToCharArray()))
				{
					arrLength2++;
				}
				string sEntryPhone4 = xEntry.Phone4.ToString();
				if (0 < sEntryPhone4.Length && -1 < sEntryPhone4.IndexOfAny(phoneWildCard.ToCharArray()))
				{
					arrLength2++;
				}
				// No qualifying phone number means no criterion, and the zero-length array is
				// never built.
				if (0 < arrLength2)
				{
					string[] UnnormalizedPhoneArray = new string[arrLength2];
					int arrIndex = 0;
					if (0 < sEntryPhone1.Length && -1 < sEntryPhone1.IndexOfAny(phoneWildCard.ToCharArray()))
					{
						UnnormalizedPhoneArray[0] = MxSearchString.MakeEQ("m_unnorm_phone_1", sEntryPhone1);
						arrIndex = 1;
					}
					if (0 < sEntryPhone2.Length && -1 < sEntryPhone2.IndexOfAny(phoneWildCard.ToCharArray()))
					{
						UnnormalizedPhoneArray[arrIndex] = MxSearchString.MakeEQ("m_unnorm_phone_1", sEntryPhone2);
						arrIndex++;
					}
					if (0 < sEntryPhone3.Length && -1 < sEntryPhone3.IndexOfAny(phoneWildCard.ToCharArray()))
					{
						UnnormalizedPhoneArray[arrIndex] = MxSearchString.MakeEQ("m_unnorm_phone_1", sEntryPhone3);
						arrIndex++;
					}
					if (0 < sEntryPhone4.Length && -1 < sEntryPhone4.IndexOfAny(phoneWildCard.ToCharArray()))
					{
						UnnormalizedPhoneArray[arrIndex] = MxSearchString.MakeEQ("m_unnorm_phone_1", sEntryPhone4);
					}
					if (arrLength2 == 1)
					{
						if (parNarrowWhere.Length > 0)
						{
							reVal.Add(MxSearchString.MakeAND(parNarrowWhere, UnnormalizedPhoneArray[0]));
						}
						else
						{
							reVal.Add(UnnormalizedPhoneArray[0]);
						}
					}
					else if (parNarrowWhere.Length > 0)
					{
						reVal.Add(MxSearchString.MakeAND(parNarrowWhere, MxSearchString.MakeOR(UnnormalizedPhoneArray)));
					}
					else
					{
						reVal.Add(MxSearchString.MakeOR(UnnormalizedPhoneArray));
					}
				}

			}
			// Email terms are never ANDed with parNarrowWhere here.
			if (0 == parIndexFields1.IndexOf("Email") || 0 == parIndexFields2.IndexOf("Email") || 0 == parIndexFields3.IndexOf("Email"))
			{
				int arrLength3 = 0;
				string sEntryEmailAddress1 = xEntry.EmailAddress1.ToString().Trim();
				if (0 < sEntryEmailAddress1.Length)
					arrLength3 = 1;
				string sEmailAddress = xsEmailAddress.Trim();
				if (0 < sEmailAddress.Length)
					arrLength3++;
				string sEmailAddress1 = xsEmailAddress1.Trim();
				if (0 < sEmailAddress1.Length)
					arrLength3++;

				if (0 < arrLength3)
				{
					string[] EmailAddressArray = new string[arrLength3];
					int arrIndex2 = 0;
					if (0 < sEntryEmailAddress1.Length)
					{
						EmailAddressArray[0] = MxSearchString.MakeLIKE("emailaddress", sEntryEmailAddress1);
						arrIndex2 = 1;
					}
					if (0 < sEmailAddress.Length)
					{
						EmailAddressArray[arrIndex2] = MxSearchString.MakeLIKE("emailaddress", sEmailAddress);
						arrIndex2++;
					}
					if (0 < sEmailAddress1.Length)
					{
						EmailAddressArray[arrIndex2] = MxSearchString.MakeLIKE("emailaddress", sEmailAddress1);
					}
					if (arrLength3 == 1)
					{
						reVal.Add(EmailAddressArray[0]);
					}
					else
					{
						reVal.Add(MxSearchString.MakeOR(EmailAddressArray));
					}
				}
			}
			return reVal;
		}
        #endregion METHODS
		/// <summary>
		/// The account manager the customer (an entry key) is assigned to, by user id; isTransferred
		/// tells whether that is another user than the logged-in one. An opportunity or an entry
		/// with no manager gives "".
		/// </summary>
		private string GetAssignedResource(string xCustomerString, ref bool isTransferred)
		{
			// Reset first so an early return always reports not transferred.
			isTransferred = false;
			MxKey customerKey = new MxKey(xCustomerString);
			if (customerKey.IsForObject("Opportunity"))
				return "";
			// Only the first manager returned by ReadAccountManagers is considered.
			List<string> managers = ReadAccountManagers(xCustomerString);
			if (0 == managers.Count)
				return "";
			string sManagerId = User.GetUserIdFromKey(managers[0]);
			// The user ids are compared case-insensitively.
			isTransferred = 0 != string.Compare(sManagerId, GetLoggedInUserId(), true);
			return sManagerId;
		}
    }
}
