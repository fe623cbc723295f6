/*
 * Builds the column definitions for one column set, mapping each column key to a
 * ColumnSetupNativeFieldInfo that holds a native column name, a display label and two integer type
 * codes. Set first stores the address-book key and the customization user id on the instance. For
 * each column it then asks MxAbObject.GetCustomizedSharedStrings, with those two values, for a
 * customized label, and falls back to the assembly's string resources when that gives null. The
 * column-set number decides which of several independent if-blocks run, so one number can pull in
 * contact, account, activity and detail columns together. The includeDetails flag is read only
 * inside the mobile and mobile-license branch.
 */
using System.Collections;
using System.Data;
using System.Resources;
using Valraria;

namespace Valraria.Data
{
	public partial class Column : Valraria.Data.MxAbObject
	{

		/// <summary>
		/// Returns a new Hashtable whose keys are the MAX*_COLUMN_NAME constants and whose values
		/// are ColumnSetupNativeFieldInfo objects, built from every block whose condition matches
		/// customizeS. The blocks are separate if statements, not an else-if chain, so their
		/// entries add up. If the set constants are distinct, Mobile with includeDetails true
		/// yields 26 contact + 27 account + 8 activity + 11 detail = 72 entries, and MobileLicense
		/// yields 73. Either mobile set with includeDetails false yields 61, Agent 8 + 5 = 13,
		/// Outlook 27 and AddressBook 37 + 27 = 64. Any other number returns an empty table.
		/// </summary>
		internal Hashtable Set(int customizeS, string addrBookKey, string customizationUserId, bool includeDetails)
		{
			
			// Both fields are overwritten before any column is built, and every label lookup below
			// reads them. After a call they hold this call's values on the instance, even if a
			// later Add throws and the table never reaches the caller.
			m_AddrBookKey = addrBookKey;
			m_CustomizationUserId = customizationUserId;

			// A new ResourceManager is created on each call for the base name
			// Valraria.Data.StringResources.strings. GetType() returns the runtime type, so for a
			// subclass in another assembly the resources are searched in that assembly, not in the
			// one that declares Column. GetString resolves names with the current UI culture,
			// returns null for a missing name and throws MissingManifestResourceException when no
			// resource set for the base name can be found.
			ResourceManager resources = new ResourceManager("Valraria.Data.StringResources.strings", GetType().Assembly);
			// cisf is the table that gets returned. Hashtable.Add throws ArgumentException when
			// the key is already present and ArgumentNullException for a null key. Within one
			// call, every key added by all matching blocks must therefore differ, so a new column
			// must not reuse a MAX* key that another running block adds. Hashtable enumeration is
			// not guaranteed to follow insertion order, so the order of the Add calls does not set
			// the column order a caller sees when it walks the table.
			Hashtable cisf = new Hashtable();
			// add the individual columns.
			string value;

						// Contact columns for the two mobile sets. Each column resolves its label
						// in two steps: a non-null entry in the customized shared strings for this
						// address book and user wins, otherwise the resource of the same name is
						// used. All columns share the local value, and each branch assigns it
						// before the Add, so no label carries over from one column to the next. A
						// new column that skipped the assignment would reuse the previous column's
						// label.
						if ((ValrariaMobileColumnSet == customizeS) || (ValrariaMobileLicenseColumnSet == customizeS))
						{
							// ContactID
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_ContactID"] != null)
                            {
								// The customized strings are requested again here to read the
								// entry the test above found non-null. Both calls pass the same
								// key and user id, and a customized label always takes precedence
								// over the resource of the same name.
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_ContactID"];
                            }
							else
                            {
								// Reached when the customized strings give null for
								// Col_Contact_ContactID. The resource of that name then supplies
								// the label, and a missing resource leaves value null, which is
								// passed on into the field info unchanged.
								value = resources.GetString("Col_Contact_ContactID");
                            }
							// Entry 1 of the 26 in the mobile contact block. The arguments, in
							// order, are the native column constant, the resolved label, the key
							// again, the grouped type flags and the data type, both cast to int.
							// The grouped flags combine mxGroupCounter and mxLONG with a bitwise
							// OR. The address-book set adds this key with mxGroupCounter alone, so
							// changing the flags of one set does not reach the other.
							cisf.Add(MAXCONTACTID_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(CONTACT___ID_COLUMN_NAME, value, MAXCONTACTID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupCounter|MxGroupedDataType.mxLONG), (int)MxDataType.mxDBLONG));

							// TMAccountName
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_TMAccountName"] != null)
							{
								// Label names and Hashtable keys are separate: labels are looked
								// up by Col_Contact_* resource names, while entries are keyed by
								// MAX* constants. Renaming one therefore leaves the other
								// unchanged.
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_TMAccountName"];
							}
							else
							{
								// The fallback resource name matches the customized name tested
								// above. Both must change together, or the customized label and
								// the default label would stop describing the same column.
								value = resources.GetString("Col_Contact_TMAccountName");
							}
							// Entry 2 of 26. A plain string column, grouped as mxGroupString with
							// data type mxSTR, the pair most columns in this method use.
							cisf.Add(MAXCONTACT_TMACCOUNT_NAME_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_TMACCOUNT_NAME_COLUMN_NAME, value, MAXCONTACT_TMACCOUNT_NAME_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// TMAccessNumber
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_TMAccessNumber"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_TMAccessNumber"];
							}
							else
							{
								value = resources.GetString("Col_Contact_TMAccessNumber");
							}
							// Entry 3 of 26 is typed unlike the string columns around it. Its
							// grouped flags are mxGroupString ORed with mxCOUNTER, and its data
							// type is mxLONG rather than mxSTR.
							cisf.Add(MAXCONTACT_TMACCESS_NUMBER_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_TMACCESS_NUMBER_COLUMN_NAME, value, MAXCONTACT_TMACCESS_NUMBER_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString | MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxLONG));

							// City
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_City"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_City"];
							}
							else
							{
								value = resources.GetString("Col_Contact_City");
							}
							// Entry 4 of 26. The address-book set also adds MAXCITY_COLUMN_NAME,
							// but labels it from Col_Account_City instead of Col_Contact_City. The
							// two Adds sit in different branches and do not collide unless the set
							// constants coincide.
							cisf.Add(MAXCITY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(CITY_COLUMN_NAME, value, MAXCITY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// CompanyName
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_CompanyName"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_CompanyName"];
							}
							else	
							{
								value = resources.GetString("Col_Contact_CompanyName");
							}
							// Entry 5 of 26, a string column under the company-name key. No other
							// set in this method adds this key.
							cisf.Add(MAXCOMPANY_NAME_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(COMPANY_NAME_COLUMN_NAME, value, MAXCOMPANY_NAME_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Country
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Country"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Country"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Country");
							}
							// Entry 6 of 26. As with city, the address-book set adds
							// MAXCOUNTRY_COLUMN_NAME too, with its label taken from
							// Col_Account_Country.
							cisf.Add(MAXCOUNTRY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(COUNTRY_COLUMN_NAME, value, MAXCOUNTRY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// EmailAddress
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_EmailAddress"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_EmailAddress"];
							}
							else
							{
								value = resources.GetString("Col_Contact_EmailAddress");
							}
							// Entries 7 to 9 are three e-mail columns, each with its own key,
							// label and native constant. Only the first,
							// MAXEMAIL_ADDRESS_COLUMN_NAME, also appears in the address-book set,
							// with the same arguments.
							cisf.Add(MAXEMAIL_ADDRESS_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(EMAIL_ADDRESS_COLUMN_NAME, value, MAXEMAIL_ADDRESS_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// EmailAddress2
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_EmailAddress2"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_EmailAddress2"];
							}
							else
							{
								value = resources.GetString("Col_Contact_EmailAddress2");
							}
							cisf.Add(MAXEMAIL_ADDRESS2_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(EMAIL_ADDRESS2_COLUMN_NAME, value, MAXEMAIL_ADDRESS2_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// EmailAddress3
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_EmailAddress3"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_EmailAddress3"];
							}
							else
							{
								value = resources.GetString("Col_Contact_EmailAddress3");
							}
							// Entry 9 of 26, the last of the three e-mail columns.
							cisf.Add(MAXEMAIL_ADDRESS3_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(EMAIL_ADDRESS3_COLUMN_NAME, value, MAXEMAIL_ADDRESS3_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Fax
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Fax"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Fax"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Fax");
							}
							// Entry 10 of 26. The address-book set adds its fax column under
							// MAXFAX_PHONE_COLUMN_NAME rather than this key, so the two sets
							// expose fax under different keys.
							cisf.Add(MAXFAX_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(FAX_COLUMN_NAME, value, MAXFAX_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Home Phone
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_HomePhone"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_HomePhone"];
							}
							else	
							{
								value = resources.GetString("Col_Contact_HomePhone");
							}
							// Entry 11 of 26. The address-book set adds the same
							// MAXHOME_PHONE_COLUMN_NAME key but passes
							// CONTACT_HOME_PHONE_COLUMN_NAME as the native name. A caller reading
							// the first constructor argument therefore gets a different constant
							// depending on the set.
							cisf.Add(MAXHOME_PHONE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(HOME_PHONE_COLUMN_NAME, value, MAXHOME_PHONE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Modified User
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_LastModifiedBy"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_LastModifiedBy"];
							}
							else
							{
								value = resources.GetString("Col_Contact_LastModifiedBy");
							}
							// Entry 12 of 26, labelled from Col_Contact_LastModifiedBy. The
							// account block adds a separate MAXACCOUNT_MODIFIED_USER_COLUMN_NAME
							// entry labelled from Col_Account_LastModifiedBy, so both coexist in
							// the mobile sets without a duplicate-key exception.
							cisf.Add(MAXMODIFIED_USER_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MODIFIED_USER_COLUMN_NAME, value, MAXMODIFIED_USER_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressCity
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCity"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCity"];
							}
							else
							{
								value = resources.GetString("Col_Contact_MailingAddressCity");
							}
							// Entries 13 to 23 are the mailing-address columns: city, company or
							// contact, country, county, postal code, state or province and five
							// street lines.
							cisf.Add(MAXMAILING_ADDRESS_CITY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_CITY_COLUMN_NAME, value, MAXMAILING_ADDRESS_CITY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressCompanyOrContact
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCompOrCont"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCompOrCont"];
							}
							else
							{
								value = resources.GetString("Col_Contact_MailingAddressCompOrCont");
							}
							// Entry 14 of 26. The key is the unqualified
							// MAXMAILING_ADDRESS_COMPANYORCONTACT_COLUMN_NAME, while the third
							// argument is read from MyMaxContactData. Key and third argument are
							// written as different expressions here, so editing one does not
							// update the other.
							cisf.Add(MAXMAILING_ADDRESS_COMPANYORCONTACT_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_COMPANYORCONTACT_COLUMN_NAME, value, MyMaxContactData.MAXMAILING_ADDRESS_COMPANYORCONTACT_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressCountry
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCountry"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCountry"];
							}
							else
							{
								value = resources.GetString("Col_Contact_MailingAddressCountry");
							}
							cisf.Add(MAXMAILING_ADDRESS_COUNTRY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_COUNTRY_COLUMN_NAME, value, MAXMAILING_ADDRESS_COUNTRY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressCounty
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCounty"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCounty"];
							}
							else
							{
								value = resources.GetString("Col_Contact_MailingAddressCounty");
							}
							// Entry 16 of 26.
							cisf.Add(MAXMAILING_ADDRESS_COUNTY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_COUNTY_COLUMN_NAME, value, MAXMAILING_ADDRESS_COUNTY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressPostalCode
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressPostalCode"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressPostalCode"];
							}
							else
							{
								value = resources.GetString("Col_Contact_MailingAddressPostalCode");
							}
							// Entry 17 of 26.
							cisf.Add(MAXMAILING_ADDRESS_POSTALCODE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_POSTALCODE_COLUMN_NAME, value, MAXMAILING_ADDRESS_POSTALCODE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStateOrProvince
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressStateOrProvince"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressStateOrProvince"];
							}
							else
							{
								value = resources.GetString("Col_Contact_MailingAddressStateOrProvince");
							}
							// Entry 18 of 26. The key constant is spelled STATE_OR_PROVINCE, while
							// the native constant is spelled STATEORPROVINCE.
							cisf.Add(MAXMAILING_ADDRESS_STATE_OR_PROVINCE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_STATEORPROVINCE_COLUMN_NAME, value, MAXMAILING_ADDRESS_STATE_OR_PROVINCE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStreetAddress1
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address1"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address1"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Address1");
							}
							// Entry 19 of 26. The five street lines take their labels from
							// Col_Contact_Address1 to Col_Contact_Address5, not from names that
							// contain MailingAddress, so the label name cannot be derived from the
							// key.
							cisf.Add(MAXMAILING_ADDRESS_STREETADDRESS1_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_STREETADDRESS1_COLUMN_NAME, value, MAXMAILING_ADDRESS_STREETADDRESS1_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStreetAddress2
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address2"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address2"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Address2");
							}
							// Entry 20 of 26. This key is
							// MAXMAILINGADDRESS_STREETADDRESS2_COLUMN_NAME, without the underscore
							// after MAILING that the other street keys carry. The address-book set
							// uses the same spelling, so both sets share one key.
							cisf.Add(MAXMAILINGADDRESS_STREETADDRESS2_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_STREETADDRESS2_COLUMN_NAME, value, MAXMAILINGADDRESS_STREETADDRESS2_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStreetAddress3
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address3"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address3"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Address3");
							}
							cisf.Add(MAXMAILING_ADDRESS_STREET_ADDRESS3_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_STREET_ADDRESS3_COLUMN_NAME, value, MAXMAILING_ADDRESS_STREET_ADDRESS3_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStreetAddress4
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address4"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address4"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Address4");
							}
							cisf.Add(MAXMAILING_ADDRESS_STREET_ADDRESS4_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_STREET_ADDRESS4_COLUMN_NAME, value, MAXMAILING_ADDRESS_STREET_ADDRESS4_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStreetAddress5
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address5"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address5"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Address5");
							}
							// Entry 23 of 26, the last street line, so the mobile sets expose all
							// five lines as separate columns.
							cisf.Add(MAXMAILING_ADDRESS_STREET_ADDRESS5_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(MAILING_ADDRESS_STREET_ADDRESS5_COLUMN_NAME, value, MAXMAILING_ADDRESS_STREET_ADDRESS5_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Valraria Link
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_ValrariaLink"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_ValrariaLink"];
							}
							else
							{
								value = resources.GetString("Col_Contact_ValrariaLink");
							}
							// Entry 24 of 26. The address-book set reuses this key with
							// CONTACT_VALRARIA_LINK_COLUMN_NAME as the native name.
							cisf.Add(MAXVALRARIA_LINK_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(VALRARIA_LINK_COLUMN_NAME, value, MAXVALRARIA_LINK_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// PhoneNumber
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_PhoneNumber"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_PhoneNumber"];
							}
							else
							{
								value = resources.GetString("Col_Contact_PhoneNumber");
							}
							// Entry 25 of 26, labelled from Col_Contact_PhoneNumber. The
							// address-book phone column uses the key MAXPHONE_COLUMN_NAME and the
							// label Col_Contact_Phone, so the mobile and address-book tables share
							// no phone key.
							cisf.Add(MAXPHONE_NUMBER_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(PHONE_NUMBER_COLUMN_NAME, value, MAXPHONE_NUMBER_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Total Attendees
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_TotalAttendees"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_TotalAttendees"];
							}
							else
							{
								value = resources.GetString("Col_Contact_TotalAttendees");
							}
							// Entry 26 of 26, the last contact column, so a mobile table holds 26
							// entries at this point. The address-book set adds this same key with
							// the same native name and flags.
							cisf.Add(MAXTOTAL_ATTENDEES_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(TOTAL_ATTENDEES_COLUMN_NAME, value, MAXTOTAL_ATTENDEES_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

						}

						
						// Account columns, 27 entries, for the two mobile sets and the Outlook
						// set. Because this is a separate if, a mobile set arrives here after the
						// contact block. For the Outlook set this is the first block and, if the
						// constants are distinct, the only one, so an Outlook table holds 27
						// entries; Outlook does not appear in any condition below.
						if ((customizeS == ValrariaMobileColumnSet) || (customizeS == ValrariaMobileLicenseColumnSet) || (customizeS == ValrariaOutlookColumnSet))
						{
							// AccountID
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_AccountID"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_AccountID"];
							}
							else
							{
								value = resources.GetString("Col_Account_AccountID");
							}
							// Entry 1 of 27, grouped mxGroupCounter|mxLONG with data type
							// mxDBLONG, the same pairing as the contact ID. The address-book set
							// adds this key with mxGroupString|mxCOUNTER and labels it from
							// Col_Contact_AccountID. Its separate MAXACCOUNT_ACCOUNTID_COLUMN_NAME
							// entry uses the Col_Account_AccountID label read here.
							cisf.Add(MAXACCOUNTID_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT___ID_COLUMN_NAME, value, MAXACCOUNTID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupCounter|MxGroupedDataType.mxLONG), (int)MxDataType.mxDBLONG));

							// AccountName
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_AccountName"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_AccountName"];
							}
							else
							{
								value = resources.GetString("Col_Account_AccountName");
							}
							// Entry 2 of 27. The agent set also adds MAXACCOUNT_NAME_COLUMN_NAME,
							// with a different native constant, and the address-book set adds it
							// with mxCOUNTER ORed in. Each set passes its own arguments for this
							// one key.
							cisf.Add(MAXACCOUNT_NAME_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_NAME_COLUMN_NAME, value, MAXACCOUNT_NAME_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// WebPage
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_WebPage"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_WebPage"];
							}
							else
							{
								value = resources.GetString("Col_Account_WebPage");
							}
							// Entry 3 of 27. The address-book set also adds this key, grouped
							// mxGroupString|mxCOUNTER instead of mxGroupString alone.
							cisf.Add(MAXACCOUNT_WEBPAGE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_WEBPAGE_COLUMN_NAME, value, MAXACCOUNT_WEBPAGE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));


							// BillingAddressStreetAddress1
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress1"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress1"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingAddressStreetAddress1");
							}
							// Entries 4 to 8 are the billing street lines, labelled
							// Col_Account_BillingAddressStreetAddress1 to 5. The address-book set
							// adds them with the same keys, labels, native names and flags.
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STREETADDRESS1_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STREETADDRESS1_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STREETADDRESS1_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingAddressStreetAddress2
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress2"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress2"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingAddressStreetAddress2");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STREETADDRESS2_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STREETADDRESS2_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STREETADDRESS2_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingAddressStreetAddress3
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress3"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress3"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingAddressStreetAddress3");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STREETADDRESS3_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STREETADDRESS3_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STREETADDRESS3_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingAddressStreetAddress4
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress4"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress4"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingAddressStreetAddress4");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STREETADDRESS4_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STREETADDRESS4_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STREETADDRESS4_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingAddressStreetAddress5
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress5"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress5"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingAddressStreetAddress5");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STREETADDRESS5_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STREETADDRESS5_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STREETADDRESS5_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));


							// BillingCity
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCity"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCity"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingCity");
							}
							// Entries 9 to 13 are billing city, country, county, postal code and
							// state or province. The city label is Col_Account_BillingCity, which
							// drops the AddressStreetAddress part the street labels carry, so
							// label names cannot be derived from one pattern.
							cisf.Add(MAXACCOUNT_BILLINGCITY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGCITY_COLUMN_NAME, value, MAXACCOUNT_BILLINGCITY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingCountry
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCountry"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCountry"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingCountry");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_COUNTRY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_COUNTRY_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_COUNTRY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingCounty
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCounty"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCounty"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingCounty");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_COUNTY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_COUNTY_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_COUNTY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingPostalCode
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingPostalCode"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingPostalCode"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingPostalCode");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_POSTALCODE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_POSTALCODE_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_POSTALCODE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingStateOrProvince
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingStateOrProvince"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingStateOrProvince"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingStateOrProvince");
							}
							// Entry 13 of 27. The key ends in BILLINGADDRESS_STATE_COLUMN_NAME,
							// while the native constant ends in STATEORPROVINCE_COLUMN_NAME.
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STATE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STATEORPROVINCE_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));


							// ShippingAddressStreetAddress1
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress1"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress1"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingAddressStreetAddress1");
							}
							// Entries 14 to 18 repeat the street-line pattern for shipping, and
							// entries 19 to 23 cover shipping city, country, county, postal code
							// and state. The address-book set adds the same ten keys with the same
							// arguments.
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS1_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STREETADDRESS1_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS1_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingAddressStreetAddress2
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress2"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress2"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingAddressStreetAddress2");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS2_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STREETADDRESS2_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS2_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingAddressStreetAddress3
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress3"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress3"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingAddressStreetAddress3");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS3_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STREETADDRESS3_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS3_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingAddressStreetAddress4
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress4"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress4"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingAddressStreetAddress4");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS4_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STREETADDRESS4_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS4_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingAddressStreetAddress5
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress5"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress5"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingAddressStreetAddress5");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS5_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STREETADDRESS5_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS5_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));


							// ShippingCity
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCity"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCity"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingCity");
							}
							// Entry 19 of 27.
							cisf.Add(MAXACCOUNT_SHIPPINGCITY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGCITY_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGCITY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingCountry
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCountry"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCountry"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingCountry");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_COUNTRY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_COUNTRY_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_COUNTRY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingCounty
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCounty"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCounty"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingCounty");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_COUNTY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_COUNTY_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_COUNTY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingPostalCode
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingPostalCode"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingPostalCode"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingPostalCode");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_POSTALCODE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_POSTALCODE_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_POSTALCODE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingStateOrProvince
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingStateOrProvince"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingStateOrProvince"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingStateOrProvince");
							}
							// Entry 23 of 27, the last shipping column.
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STATE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STATEORPROVINCE_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));


							// Main Phone
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_Main_Phone"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_Main_Phone"];
							}
							else
							{
								value = resources.GetString("Col_Account_Main_Phone");
							}
							// Entries 24 to 26 are main phone, main fax and toll-free phone. Their
							// label names separate words with underscores, as in
							// Col_Account_Main_Phone, unlike the billing and shipping labels.
							cisf.Add(MAXACCOUNT_MAIN_PHONE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_MAIN_PHONE_COLUMN_NAME, value, MAXACCOUNT_MAIN_PHONE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Main Fax
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_Main_Fax"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_Main_Fax"];
							}
							else
							{
								value = resources.GetString("Col_Account_Main_Fax");
							}
							cisf.Add(MAXACCOUNT_MAIN_FAX_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_MAIN_FAX_COLUMN_NAME, value, MAXACCOUNT_MAIN_FAX_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Toll Free Phone
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_Toll_Free_Phone"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_Toll_Free_Phone"];
							}
							else
							{
								value = resources.GetString("Col_Account_Toll_Free_Phone");
							}
							cisf.Add(MAXACCOUNT_TOLL_FREE_PHONE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_TOLL_FREE_PHONE_COLUMN_NAME, value, MAXACCOUNT_TOLL_FREE_PHONE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Modified User
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_LastModifiedBy"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_LastModifiedBy"];
							}
							else
							{
								value = resources.GetString("Col_Account_LastModifiedBy");
							}
							// Entry 27 of 27. A mobile table now holds 26 + 27 = 53 entries. An
							// Outlook table holds these 27 and reaches the return with nothing
							// more added, if the set constants are distinct.
							cisf.Add(MAXACCOUNT_MODIFIED_USER_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(ACCOUNT_MODIFIED_USER_COLUMN_NAME, value, MAXACCOUNT_MODIFIED_USER_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

						}

						// Activity columns, 8 entries, shared by the two mobile sets and the agent
						// set. For a mobile set this brings the table to 53 + 8 = 61. For the
						// agent set these are its first 8 entries, and 5 more follow in the agent
						// block.
						if ((customizeS == ValrariaMobileColumnSet) || 
							(customizeS == ValrariaMobileLicenseColumnSet) ||
							(customizeS == ValrariaAgentColumnSet))
						{
							// Activity Date
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Activity_Date"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Activity_Date"];
							}
							else
							{
								value = resources.GetString("Col_Activity_Activity_Date");
							}
							// Entry 1 of 8, a date column grouped mxGroupDate with data type
							// mxDATE. The address-book set adds the same key and native name, but
							// with mxGroupDate|mxCOUNTER and a label from
							// Col_Contact_Activity_Date instead of Col_Activity_Activity_Date.
							cisf.Add(MAXACTIVITY_DATE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACTIVITY_DATE_COLUMN_NAME, value, MAXACTIVITY_DATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupDate), (int)MxDataType.mxDATE));

							// ExpiryDate
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Expiry_Date"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Expiry_Date"];
							}
							else
							{
								value = resources.GetString("Col_Activity_Expiry_Date");
							}
							// Entry 2 of 8. The key is MAXEXPIRY_DATE_COLUMN_NAME, and the native
							// constant is EXPIRYDATE_COLUMN_NAME, spelled without the underscore.
							cisf.Add(MAXEXPIRY_DATE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(EXPIRYDATE_COLUMN_NAME, value, MAXEXPIRY_DATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupDate), (int)MxDataType.mxDATE));

							// ActivityID
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Activity_ID"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Activity_ID"];
							}
							else
							{
								value = resources.GetString("Col_Activity_Activity_ID");
							}
							// Entry 3 of 8, grouped mxGroupString with data type mxDBLONG. The
							// grouped flags and the data type are passed independently, so a
							// numeric data type can sit in the string group.
							cisf.Add(MAXACTIVITYID_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACTIVITYID_COLUMN_NAME, value, MAXACTIVITYID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

							// Description
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Description"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Description"];
							}
							else
							{
								value = resources.GetString("Col_Activity_Description");
							}
							// Entry 4 of 8, a plain string column.
							cisf.Add(MAXACTIVITY_DESCRIPTION_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACTIVITY_DESCRIPTION_COLUMN_NAME, value, MAXACTIVITY_DESCRIPTION_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Link ID
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Link_ID"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Link_ID"];
							}
							else
							{
								value = resources.GetString("Col_Activity_Link_ID");
							}
							// Entry 5 of 8, grouped mxGroupString with data type mxDBLONG, like
							// the activity ID.
							cisf.Add(MAXLINKID_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(LINKID_COLUMN_NAME, value, MAXLINKID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

							// Owner
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Owner"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Owner"];
							}
							else
							{
								value = resources.GetString("Col_Activity_Owner");
							}
							// Entry 6 of 8, a plain string column; no other set in this method
							// adds this key.
							cisf.Add(MAXOWNER_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(OWNER_COLUMN_NAME, value, MAXOWNER_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Start Date
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_StartDate"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_StartDate"];
							}
							else
							{
								value = resources.GetString("Col_Activity_StartDate");
							}
							// Entry 7 of 8, the second date column in this block, typed like the
							// activity date with mxGroupDate and mxDATE.
							cisf.Add(MAXSTARTDATE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(STARTDATE_COLUMN_NAME, value, MAXSTARTDATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupDate), (int)MxDataType.mxDATE));

							// Subject
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Subject"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Activity_Subject"];
							}
							else
							{
								value = resources.GetString("Col_Activity_Subject");
							}
							// Entry 8 of 8, the last activity column, so a mobile table holds 61
							// entries here.
							cisf.Add(MAXSUBJECT_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(SUBJECT_COLUMN_NAME, value, MAXSUBJECT_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

						}

						// Detail columns for the two mobile sets only. Nothing in this branch is
						// added unless includeDetails is true: the license check below still runs,
						// but it tests includeDetails again. With includeDetails false, neither
						// mobile set gains any entry here, and each ends at 61.
						if (customizeS == ValrariaMobileColumnSet || customizeS == ValrariaMobileLicenseColumnSet)
						{
							// Comparing a bool with true is the same as testing it directly. The
							// 11 columns that follow take a mobile table from 61 to 72 entries.
							if(includeDetails == true)
							{
								// Labelled from Col_Security_LastModify, the same label name the
								// address-book set uses for this key.
								if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Security_LastModify"] != null)
								{
									value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Security_LastModify"];
								}
								else
								{
									// This fallback is the same resource the address-book block
									// reads for its last-modified column, so a single resource
									// change relabels both sets.
									value = resources.GetString("Col_Security_LastModify");
								}
								// Entry 62 for a mobile set, grouped mxGroupDate|mxCOUNTER with
								// data type mxDIRDATE. The address-book set adds this key with the
								// same flags and native name.
								cisf.Add(MAXLAST_MODIFIED_COLUMN_NAME, new 
									ColumnSetupNativeFieldInfo(LAST_MODIFIED_COLUMN_NAME, value, MAXLAST_MODIFIED_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupDate|MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxDIRDATE));

								// AccountID
								if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Account_ID"] != null)
								{
									value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Account_ID"];
								}
								else
								{
									value = resources.GetString("Col_Contact_Account_ID");
								}
								// Entry 63. MAXACCOUNTIDR_COLUMN_NAME is a different key from
								// MAXACCOUNTID_COLUMN_NAME, which the account block has already
								// added, so both sit in one mobile table. The label comes from
								// Col_Contact_Account_ID.
								cisf.Add(MAXACCOUNTIDR_COLUMN_NAME, new 
									ColumnSetupNativeFieldInfo(ACCOUNT___ID_R_COLUMN_NAME, value, MAXACCOUNTIDR_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

                                // UserID
                                if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_User_ID"] != null)
                                {
                                    value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_User_ID"];
                                }
                                else
                                {
                                    value = resources.GetString("Col_Contact_User_ID");
                                }
                                // Entry 64, grouped mxGroupString|mxCOUNTER with data type mxINT,
                                // the same as the address-book set's entry for this key.
                                cisf.Add(MAXCONTACT_USER_ID_COLUMN_NAME, new
                                    ColumnSetupNativeFieldInfo(CONTACT_USER_ID_COLUMN_NAME, value, MAXCONTACT_USER_ID_COLUMN_NAME, 
                                    (int)(MxGroupedDataType.mxGroupString | MxGroupedDataType.mxCOUNTER),
                                    (int)MxDataType.mxINT));

                                // CreateDate
                                if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Create_Date"] != null)
								{
									value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Create_Date"];
								}
								else
								{
									value = resources.GetString("Col_Contact_Create_Date");
								}
								// Entry 65, keyed MAXCREATEDATE_COLUMN_NAME, labelled
								// Col_Contact_Create_Date and grouped mxGroupDate with mxDATE. The
								// address-book set instead uses the key
								// MAXCREATE_DATE_COLUMN_NAME, the label Col_Contact_CreateDate,
								// mxGroupDate|mxCOUNTER and mxDIRDATE.
								cisf.Add(MAXCREATEDATE_COLUMN_NAME, new 
									ColumnSetupNativeFieldInfo(CREATEDATE_COLUMN_NAME, value, MAXCREATEDATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupDate), (int)MxDataType.mxDATE));

								// LastName
								if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_LastName"] != null)
								{
									value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_LastName"];
								}
								else
								{
									value = resources.GetString("Col_Contact_LastName");
								}
								// Entry 66. The address-book set adds this key with the same
								// arguments.
								cisf.Add(MAXLAST_NAME_COLUMN_NAME, new 
									ColumnSetupNativeFieldInfo(LAST_NAME_COLUMN_NAME, value, MAXLAST_NAME_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

								// FirstName
								if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_FirstName"] != null)
								{
									value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_FirstName"];
								}
								else
								{
									value = resources.GetString("Col_Contact_FirstName");
								}
								// Entry 67. The address-book set adds this key with mxCOUNTER ORed
								// into the grouped flags.
								cisf.Add(MAXFIRST_NAME_COLUMN_NAME, new 
									ColumnSetupNativeFieldInfo(FIRST_NAME_COLUMN_NAME, value, MAXFIRST_NAME_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

								// CarrierID
								if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Carrier_ID"] != null)
								{
									value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Carrier_ID"];
								}
								else
								{
									value = resources.GetString("Col_Contact_Carrier_ID");
								}
								// Entries 68, 69, 71 and 72, the carrier, division, occupation and
								// source IDs, are each grouped mxGroupString with data type
								// mxDBLONG.
								cisf.Add(MAXCARRIERID_COLUMN_NAME, new
									ColumnSetupNativeFieldInfo(CARRIERID_COLUMN_NAME, value, MAXCARRIERID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

								// DivisionID
								if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Division_ID"] != null)
								{
									value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Division_ID"];
								}
								else
								{
									value = resources.GetString("Col_Contact_Division_ID");
								}
								cisf.Add(MAXDIVISIONID_COLUMN_NAME, new 
									ColumnSetupNativeFieldInfo(DIVISIONID_COLUMN_NAME, value, MAXDIVISIONID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

								// CreatedUser
								if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Create_User"] != null)
								{
									value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Create_User"];
								}
								else
								{
									value = resources.GetString("Col_Contact_Create_User");
								}
								// Entry 70. The agent set also adds MAXCREATED_USER_COLUMN_NAME,
								// from the same label name, but passes
								// CONTACT_CREATED_USER_COLUMN_NAME as the native name.
								cisf.Add(MAXCREATED_USER_COLUMN_NAME, new 
									ColumnSetupNativeFieldInfo(CREATED_USER_COLUMN_NAME, value, MAXCREATED_USER_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));


								// OccupationID
								if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Occupation_ID"] != null)
								{
									value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Occupation_ID"];
								}
								else
								{
									value = resources.GetString("Col_Contact_Occupation_ID");
								}
								cisf.Add(MAXOCCUPATIONID_COLUMN_NAME, new 
									ColumnSetupNativeFieldInfo(OCCUPATIONID_COLUMN_NAME, value, MAXOCCUPATIONID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

								// SourceID
								if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Source_ID"] != null)
								{
									value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Source_ID"];
								}
								else
								{
									value = resources.GetString("Col_Contact_Source_ID");
								}
								// Entry 72, the last detail column, so with includeDetails true a
								// Mobile table holds 72 entries here.
								cisf.Add(MAXSOURCEID_COLUMN_NAME, new 
									ColumnSetupNativeFieldInfo(SOURCEID_COLUMN_NAME, value, MAXSOURCEID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

							}

							// Only the license set gets one more column, and only when
							// includeDetails is true, which gives it 73 entries. The plain mobile
							// set stops at 72, or at 61 without details.
							if(customizeS == ValrariaMobileLicenseColumnSet)
							{
								// ContactID
								if(includeDetails == true)
								{
									// The label name ends in _x, so it is a separate resource from
									// the Col_Contact_ContactID that labels the contact ID column.
									if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_ContactID_x"] != null)
									{
										value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_ContactID_x"];
									}
									else
									{
										value = resources.GetString("Col_Contact_ContactID_x");
									}
									// Entry 73. MAXCONTACTID_R_COLUMN_NAME differs from
									// MAXCONTACTID_COLUMN_NAME, added first in the contact block,
									// so both fit in one table.
									cisf.Add(MAXCONTACTID_R_COLUMN_NAME, new 
										ColumnSetupNativeFieldInfo(CONTACT___ID_R_COLUMN_NAME, value, MAXCONTACTID_R_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));
								}
							}
						}

						// Agent columns, 5 entries, added after the 8 activity columns for 13 in
						// total. This block does not read includeDetails.
						if(ValrariaAgentColumnSet == customizeS)
						{
							// WindowHandle
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Window_Handle"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Window_Handle"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Window_Handle");
							}
							// Entry 9 for the agent set, grouped mxGroupString with data type
							// mxDBLONG.
							cisf.Add(MAXWINDOWHANDLE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(CONTACT_WINDOW_HANDLE_COLUMN_NAME, value, MAXWINDOWHANDLE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

							// Contact-name label. No other set in this method adds
							// MAXCONTACT_NAME_COLUMN_NAME.
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Contact_Name"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Contact_Name"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Contact_Name");
							}
							cisf.Add(MAXCONTACT_NAME_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(CONTACT_NAME_COLUMN_NAME, value, MAXCONTACT_NAME_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Reuses the Col_Account_AccountName label of the account block. That
							// block does not run for the agent set, so this is the only
							// account-name entry an agent table gets if the constants are
							// distinct.
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_AccountName"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_AccountName"];
							}
							else
							{
								value = resources.GetString("Col_Account_AccountName");
							}
							// Entry 11. The native name is CONTACT_ACCOUNT_NAME_COLUMN_NAME, where
							// the mobile and address-book sets pass ACCOUNT_NAME_COLUMN_NAME for
							// the same key.
							cisf.Add(MAXACCOUNT_NAME_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(CONTACT_ACCOUNT_NAME_COLUMN_NAME, value, MAXACCOUNT_NAME_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Same label name as the created-user detail column of the mobile
							// sets, so customizing it relabels both.
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Create_User"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Create_User"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Create_User");
							}
							// Entry 12, with CONTACT_CREATED_USER_COLUMN_NAME as the native name,
							// where the mobile detail column passes CREATED_USER_COLUMN_NAME.
							cisf.Add(MAXCREATED_USER_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(CONTACT_CREATED_USER_COLUMN_NAME, value, MAXCREATED_USER_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// The label name Abstract_Data_Type lacks the Col_ prefix the other
							// label names carry. Both sources are still searched by this exact
							// name.
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Abstract_Data_Type"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Abstract_Data_Type"];
							}
							else
							{
								value = resources.GetString("Abstract_Data_Type");
							}
							// Entry 13, the last agent column, grouped mxGroupCounter alone with
							// data type mxSHORT, the same pair the address-book set uses for its
							// data-group column.
							cisf.Add(MAXDATA_TYPE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(CONTACT_RECORD_TYPE_COLUMN_NAME, value, MAXDATA_TYPE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupCounter), (int)MxDataType.mxSHORT));

						}

						// First of two consecutive blocks for the address-book set, which together
						// add 37 + 27 = 64 entries. This block repeats several keys the mobile
						// sets use, but with the flags and labels written here, so each set's
						// definition of a shared key is maintained separately.
						if(ValrariaAddressBookColumnSet == customizeS )
						{

							// AccountID
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Account_ID"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Account_ID"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Account_ID");
							}
							// Entry 1 of 64, with arguments identical to the mobile detail column
							// for this key.
							cisf.Add(MAXACCOUNTIDR_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT___ID_R_COLUMN_NAME, value, MAXACCOUNTIDR_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

							// UserID
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_User_ID"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_User_ID"];
							}
							else
							{
								value = resources.GetString("Col_Contact_User_ID");
							}
							// Entry 2 of 64, with the same flags and data type as the mobile
							// detail entry.
							cisf.Add(MAXCONTACT_USER_ID_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(CONTACT_USER_ID_COLUMN_NAME, value, MAXCONTACT_USER_ID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString | MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxINT));

							// LastModify
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Security_LastModify"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Security_LastModify"];
							}
							else
							{
								value = resources.GetString("Col_Security_LastModify");
							}
							// Entry 3 of 64, identical to the mobile last-modified detail entry.
							cisf.Add(MAXLAST_MODIFIED_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(LAST_MODIFIED_COLUMN_NAME, value, MAXLAST_MODIFIED_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupDate|MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxDIRDATE));

							// Labelled from Col_Deleted_Exist, the only label in this method drawn
							// from a Col_Deleted_ name.
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Deleted_Exist"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Deleted_Exist"];
							}
							else
							{
								value = resources.GetString("Col_Deleted_Exist");
							}
							// Entry 4 of 64, grouped mxGroupString with data type mxINT; this key
							// appears only in the address-book set.
							cisf.Add(MAXEXIST_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(EXIST_COLUMN_NAME, value, MAXEXIST_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxINT));

							// LastAccess
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Security_LastAccess"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Security_LastAccess"];
							}
							else
							{
								value = resources.GetString("Col_Security_LastAccess");
							}
							// Entries 5 and 8, last access and last update, are grouped
							// mxGroupDate|mxCOUNTER with mxDIRDATE, like the last-modified entry.
							cisf.Add(MAXLAST_ACCESS_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(LAST_ACCESS_COLUMN_NAME, value, MAXLAST_ACCESS_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupDate|MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxDIRDATE));

							// NUCGroupMask
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_NUCGroupMask"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_NUCGroupMask"];
							}
							else
							{
								value = resources.GetString("Col_Contact_NUCGroupMask");
							}
							// Entries 6 and 7 are grouped mxGroupString with data type mxDBLONG.
							// These two keys appear only in the address-book set.
							cisf.Add(MAXNUCGROUPMASK_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(NUCGROUPMASK_COLUMN_NAME, value, MAXNUCGROUPMASK_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

							// NUCOrganizations
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_NUCOrganizations"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_NUCOrganizations"];
							}
							else
							{
								value = resources.GetString("Col_Contact_NUCOrganizations");
							}
							cisf.Add(MAXNUCORGANIZATIONS_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(NUCORGANIZATIONS_COLUMN_NAME, value, MAXNUCORGANIZATIONS_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

							// LastUpdate
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Security_LastUpdate"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Security_LastUpdate"];
							}
							else
							{
								value = resources.GetString("Col_Security_LastUpdate");
							}
							// Entry 8 of 64.
							cisf.Add(MAXLAST_UPDATE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(LAST_UPDATE_COLUMN_NAME, value, MAXLAST_UPDATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupDate|MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxDIRDATE));

							// LastName
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_LastName"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_LastName"];
							}
							else
							{
								value = resources.GetString("Col_Contact_LastName");
							}
							// Entry 9 of 64.
							cisf.Add(MAXLAST_NAME_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(LAST_NAME_COLUMN_NAME, value, MAXLAST_NAME_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// The label name Col_Contact_CreateDate has no underscore, unlike the
							// Col_Contact_Create_Date the mobile detail column reads. They are
							// separate resources and separate customization entries.
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_CreateDate"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_CreateDate"];
							}
							else
							{
								value = resources.GetString("Col_Contact_CreateDate");
							}
							// Entry 10 of 64, keyed MAXCREATE_DATE_COLUMN_NAME and grouped
							// mxGroupDate|mxCOUNTER with mxDIRDATE.
							cisf.Add(MAXCREATE_DATE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(CREATE_DATE_COLUMN_NAME, value, MAXCREATE_DATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupDate|MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxDIRDATE));

							// ActivityDate
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Activity_Date"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Activity_Date"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Activity_Date");
							}
							// Entry 11. Same key and native constant as the first column of the
							// activity block, but grouped mxGroupDate|mxCOUNTER and labelled from
							// Col_Contact_Activity_Date.
							cisf.Add(MAXACTIVITY_DATE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACTIVITY_DATE_COLUMN_NAME, value, MAXACTIVITY_DATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupDate|MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxDATE));

							// ContactID
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Contact_ID"] != null)
							{
								// The label name is Col_Contact_Contact_ID, not the
								// Col_Contact_ContactID the mobile sets read for this key.
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Contact_ID"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Contact_ID");
							}
							// Entry 12, grouped mxGroupCounter without the mxLONG that the mobile
							// sets OR in.
							cisf.Add(MAXCONTACTID_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(CONTACT___ID_COLUMN_NAME, value, MAXCONTACTID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupCounter), (int)MxDataType.mxDBLONG));

							// AccountID
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_AccountID"] != null)
							{
								// The label is Col_Contact_AccountID. The Col_Account_AccountID
								// label goes to the separate MAXACCOUNT_ACCOUNTID_COLUMN_NAME
								// entry further down.
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_AccountID"];
							}
							else
							{
								value = resources.GetString("Col_Contact_AccountID");
							}
							// Entry 13, grouped mxGroupString|mxCOUNTER. The account block of the
							// mobile and Outlook sets groups this key as mxGroupCounter|mxLONG.
							cisf.Add(MAXACCOUNTID_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT___ID_COLUMN_NAME, value, MAXACCOUNTID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString|MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxDBLONG));

							// FirstName
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_FirstName"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_FirstName"];
							}
							else
							{
								value = resources.GetString("Col_Contact_FirstName");
							}
							// Entries 14 to 16, first name, account name and web page, have
							// mxCOUNTER ORed into mxGroupString. The same keys in the mobile sets
							// use mxGroupString alone.
							cisf.Add(MAXFIRST_NAME_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(FIRST_NAME_COLUMN_NAME, value, MAXFIRST_NAME_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString|MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxSTR));

							// AccountName
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_AccountName"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_AccountName"];
							}
							else
							{
								value = resources.GetString("Col_Account_AccountName");
							}
							cisf.Add(MAXACCOUNT_NAME_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_NAME_COLUMN_NAME, value, MAXACCOUNT_NAME_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString|MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxSTR));

							// WebPage
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_WebPage"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_WebPage"];
							}
							else
							{
								value = resources.GetString("Col_Account_WebPage");
							}
							cisf.Add(MAXACCOUNT_WEBPAGE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_WEBPAGE_COLUMN_NAME, value, MAXACCOUNT_WEBPAGE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString|MxGroupedDataType.mxCOUNTER), (int)MxDataType.mxSTR));

							// AccountID
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_AccountID"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_AccountID"];
							}
							else
							{
								value = resources.GetString("Col_Account_AccountID");
							}
							// Entry 17. MAXACCOUNT_ACCOUNTID_COLUMN_NAME, with native name
							// ACCOUNTID_COLUMN_NAME, is a key of its own, so it coexists with
							// MAXACCOUNTID_COLUMN_NAME from entry 13. It is grouped
							// mxGroupCounter.
							cisf.Add(MAXACCOUNT_ACCOUNTID_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNTID_COLUMN_NAME, value, MAXACCOUNT_ACCOUNTID_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupCounter), (int)MxDataType.mxDBLONG));

							// BillingAddressStreetAddress1
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress1"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress1"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingAddressStreetAddress1");
							}
							// Entries 18 to 27 are the billing street lines, city, country,
							// county, postal code and state or province. They match entries 4 to
							// 13 of the account block in keys, labels, native names and flags.
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STREETADDRESS1_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STREETADDRESS1_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STREETADDRESS1_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingAddressStreetAddress2
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress2"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress2"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingAddressStreetAddress2");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STREETADDRESS2_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STREETADDRESS2_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STREETADDRESS2_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingAddressStreetAddress3
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress3"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress3"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingAddressStreetAddress3");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STREETADDRESS3_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STREETADDRESS3_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STREETADDRESS3_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingAddressStreetAddress4
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress4"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress4"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingAddressStreetAddress4");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STREETADDRESS4_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STREETADDRESS4_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STREETADDRESS4_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingAddressStreetAddress5
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress5"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingAddressStreetAddress5"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingAddressStreetAddress5");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STREETADDRESS5_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STREETADDRESS5_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STREETADDRESS5_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingCity
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCity"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCity"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingCity");
							}
							cisf.Add(MAXACCOUNT_BILLINGCITY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGCITY_COLUMN_NAME, value, MAXACCOUNT_BILLINGCITY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingCountry
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCountry"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCountry"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingCountry");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_COUNTRY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_COUNTRY_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_COUNTRY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingCounty
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCounty"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingCounty"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingCounty");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_COUNTY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_COUNTY_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_COUNTY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingPostalCode
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingPostalCode"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingPostalCode"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingPostalCode");
							}
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_POSTALCODE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_POSTALCODE_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_POSTALCODE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// BillingStateOrProvince
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingStateOrProvince"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_BillingStateOrProvince"];
							}
							else
							{
								value = resources.GetString("Col_Account_BillingStateOrProvince");
							}
							// Entry 27 of 64, the last billing column.
							cisf.Add(MAXACCOUNT_BILLINGADDRESS_STATE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_BILLINGADDRESS_STATEORPROVINCE_COLUMN_NAME, value, MAXACCOUNT_BILLINGADDRESS_STATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingAddressStreetAddress1
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress1"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress1"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingAddressStreetAddress1");
							}
							// Entries 28 to 37 are the shipping columns, matching entries 14 to 23
							// of the account block.
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS1_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STREETADDRESS1_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS1_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingAddressStreetAddress2
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress2"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress2"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingAddressStreetAddress2");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS2_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STREETADDRESS2_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS2_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingAddressStreetAddress3
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress3"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress3"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingAddressStreetAddress3");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS3_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STREETADDRESS3_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS3_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingAddressStreetAddress4
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress4"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress4"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingAddressStreetAddress4");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS4_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STREETADDRESS4_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS4_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingAddressStreetAddress5
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress5"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingAddressStreetAddress5"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingAddressStreetAddress5");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS5_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STREETADDRESS5_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STREETADDRESS5_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingCity
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCity"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCity"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingCity");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGCITY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGCITY_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGCITY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingCountry
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCountry"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCountry"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingCountry");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_COUNTRY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_COUNTRY_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_COUNTRY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingCounty
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCounty"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingCounty"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingCounty");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_COUNTY_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_COUNTY_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_COUNTY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingPostalCode
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingPostalCode"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingPostalCode"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingPostalCode");
							}
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_POSTALCODE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_POSTALCODE_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_POSTALCODE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// ShippingStateOrProvince
							if(MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingStateOrProvince"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_ShippingStateOrProvince"];
							}
							else
							{
								value = resources.GetString("Col_Account_ShippingStateOrProvince");
							}
							// Entry 37, the last column of the first address-book block.
							cisf.Add(MAXACCOUNT_SHIPPINGADDRESS_STATE_COLUMN_NAME, new 
								ColumnSetupNativeFieldInfo(ACCOUNT_SHIPPINGADDRESS_STATEORPROVINCE_COLUMN_NAME, value, MAXACCOUNT_SHIPPINGADDRESS_STATE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));
						}

						//////////////////////////////////////
						// Addressbook data starts here
						////////////////////////////////////////
						if (customizeS == ValrariaAddressBookColumnSet)
						{
							// Department
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Department"] != null)
							{
								// Second address-book block. It is entered under the same
								// condition as the block above, so it runs right after it. Its
								// keys must differ from the 37 already added or Add throws. It
								// adds 27 entries, bringing the table to 64.
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Department"];
							}
							else 
							{
								value = resources.GetString("Col_Contact_Department");
							}
							// Entry 38 of 64. Department, and division after it, appear only in
							// the address-book set.
							cisf.Add(MAXDEPARTMENT_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(DEPARTMENT_COLUMN_NAME, value, MAXDEPARTMENT_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Division
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Division"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Division"];
							}
							else 
							{
								value = resources.GetString("Col_Contact_Division");
							}
							cisf.Add(MAXDIVISION_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(DIVISION_COLUMN_NAME, value, MAXDIVISION_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Email Address
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_EmailAddress"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_EmailAddress"];
							}
							else
							{
								value = resources.GetString("Col_Contact_EmailAddress");
							}
							// Entry 40, with the same key, native constant and flags as the first
							// e-mail column of the mobile contact block.
							cisf.Add(MAXEMAIL_ADDRESS_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(EMAIL_ADDRESS_COLUMN_NAME, value, MAXEMAIL_ADDRESS_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// City
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_City"] != null)
							{
								// The city label comes from Col_Account_City here, while the
								// mobile sets label the same key from Col_Contact_City.
								// Customizing one label name does not change the other set.
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_City"];
							}
							else 
							{
								value = resources.GetString("Col_Account_City");
							}
							// Entry 41, with the same native constant CITY_COLUMN_NAME as the
							// mobile sets.
							cisf.Add(MAXCITY_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CITY_COLUMN_NAME, value, MAXCITY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Phone
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Phone"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Phone"];
							}
							else 
							{
								value = resources.GetString("Col_Contact_Phone");
							}
							// Entry 42, keyed MAXPHONE_COLUMN_NAME with native name
							// PHONE_COLUMN_NAME, and labelled from Col_Contact_Phone, a different
							// resource from Col_Contact_PhoneNumber.
							cisf.Add(MAXPHONE_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(PHONE_COLUMN_NAME, value, MAXPHONE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Country
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_Country"] != null)
							{
								// Country likewise reads the Col_Account_Country label rather than
								// the contact one the mobile sets use.
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Account_Country"];
							}
							else 
							{
								value = resources.GetString("Col_Account_Country");
							}
							cisf.Add(MAXCOUNTRY_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(COUNTRY_COLUMN_NAME, value, MAXCOUNTRY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// FaxPhone
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_FaxPhone"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_FaxPhone"];
							}
							else 
							{
								value = resources.GetString("Col_Contact_FaxPhone");
							}
							// Entry 44, keyed MAXFAX_PHONE_COLUMN_NAME, labelled
							// Col_Contact_FaxPhone, with native name
							// CONTACT_FAX_PHONE_COLUMN_NAME.
							cisf.Add(MAXFAX_PHONE_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_FAX_PHONE_COLUMN_NAME, value, MAXFAX_PHONE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Title
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Title"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Title"];
							}
							else 
							{
								value = resources.GetString("Col_Contact_Title");
							}
							// Entry 45; the title column appears only in this set.
							cisf.Add(MAXTITLE_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(TITLE_COLUMN_NAME, value, MAXTITLE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// HomePhone
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_HomePhone"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_HomePhone"];
							}
							else
							{
								value = resources.GetString("Col_Contact_HomePhone");
							}
							// Entry 46, with native name CONTACT_HOME_PHONE_COLUMN_NAME.
							cisf.Add(MAXHOME_PHONE_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_HOME_PHONE_COLUMN_NAME, value, MAXHOME_PHONE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressCity
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCity"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCity"];
							}
							else 
							{
								value = resources.GetString("Col_Contact_MailingAddressCity");
							}
							// Entries 47 to 58 use the same keys and label names as the mailing
							// and link columns of the mobile contact block. Each native name,
							// however, is a CONTACT_* constant, for example
							// CONTACT_MAILING_ADDRESS_CITY_COLUMN_NAME where the mobile set passes
							// MAILING_ADDRESS_CITY_COLUMN_NAME.
							cisf.Add(MAXMAILING_ADDRESS_CITY_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_CITY_COLUMN_NAME, value, MAXMAILING_ADDRESS_CITY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressCountry
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCountry"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCountry"];
							}
							else 
							{
								value = resources.GetString("Col_Contact_MailingAddressCountry");
							}
							cisf.Add(MAXMAILING_ADDRESS_COUNTRY_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_COUNTRY_COLUMN_NAME, value, MAXMAILING_ADDRESS_COUNTRY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressCounty
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCounty"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCounty"];
							}
							else 
							{
								value = resources.GetString("Col_Contact_MailingAddressCounty");
							}
							cisf.Add(MAXMAILING_ADDRESS_COUNTY_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_COUNTY_COLUMN_NAME, value, MAXMAILING_ADDRESS_COUNTY_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressPostalCode
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressPostalCode"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressPostalCode"];
							}
							else
							{
								value = resources.GetString("Col_Contact_MailingAddressPostalCode");
							}
							// Entry 50. The native constant here is
							// CONTACT_MAILING_ADDRESS_POSTAL_COLUMN_NAME, ending in POSTAL rather
							// than POSTALCODE.
							cisf.Add(MAXMAILING_ADDRESS_POSTALCODE_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_POSTAL_COLUMN_NAME, value, MAXMAILING_ADDRESS_POSTALCODE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStateOrProvince
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressStateOrProvince"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressStateOrProvince"];
							}
							else
							{
								value = resources.GetString("Col_Contact_MailingAddressStateOrProvince");
							}
							// Entry 51.
							cisf.Add(MAXMAILING_ADDRESS_STATE_OR_PROVINCE_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_STATEORPROVINCE_COLUMN_NAME, value, MAXMAILING_ADDRESS_STATE_OR_PROVINCE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStreetAddress1
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address1"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address1"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Address1");
							}
							cisf.Add(MAXMAILING_ADDRESS_STREETADDRESS1_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_STREETADDRESS1_COLUMN_NAME, value, MAXMAILING_ADDRESS_STREETADDRESS1_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStreetAddress2
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address2"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address2"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Address2");
							}
							cisf.Add(MAXMAILINGADDRESS_STREETADDRESS2_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_STREETADDRESS2_COLUMN_NAME, value, MAXMAILINGADDRESS_STREETADDRESS2_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStreetAddress3
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address3"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address3"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Address3");
							}
							cisf.Add(MAXMAILING_ADDRESS_STREET_ADDRESS3_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_STREET_ADDRESS3_COLUMN_NAME, value, MAXMAILING_ADDRESS_STREET_ADDRESS3_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStreetAddress4
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address4"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address4"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Address4");
							}
							cisf.Add(MAXMAILING_ADDRESS_STREET_ADDRESS4_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_STREET_ADDRESS4_COLUMN_NAME, value, MAXMAILING_ADDRESS_STREET_ADDRESS4_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressStreetAddress5
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address5"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Address5"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Address5");
							}
							// Entry 56, the last street line.
							cisf.Add(MAXMAILING_ADDRESS_STREET_ADDRESS5_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_STREET_ADDRESS5_COLUMN_NAME, value, MAXMAILING_ADDRESS_STREET_ADDRESS5_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MailingAddressCompanyOrContact
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCompOrCont"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MailingAddressCompOrCont"];
							}
							else
							{
								value = resources.GetString("Col_Contact_MailingAddressCompOrCont");
							}
							// Entry 57. As in the mobile contact block, the third argument is read
							// from MyMaxContactData.
							cisf.Add(MAXMAILING_ADDRESS_COMPANYORCONTACT_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MAILING_ADDRESS_COMPANY_CONTACT_COLUMN_NAME, value, MyMaxContactData.MAXMAILING_ADDRESS_COMPANYORCONTACT_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Valraria Link
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_ValrariaLink"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_ValrariaLink"];
							}
							else
							{
								value = resources.GetString("Col_Contact_ValrariaLink");
							}
							// Entry 58.
							cisf.Add(MAXVALRARIA_LINK_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_VALRARIA_LINK_COLUMN_NAME, value, MAXVALRARIA_LINK_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// MobilePhone
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MobilePhone"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_MobilePhone"];
							}
							else
							{
								value = resources.GetString("Col_Contact_MobilePhone");
							}
							// Entry 59; the mobile phone column appears only in this set.
							cisf.Add(MAXMOBILE_PHONE_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_MOBILE_PHONE_COLUMN_NAME, value, MAXMOBILE_PHONE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Number
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Number"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_Number"];
							}
							else
							{
								value = resources.GetString("Col_Contact_Number");
							}
							// Entry 60, grouped mxGroupString with data type mxDBLONG.
							cisf.Add(MAXNUMBER_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(CONTACT_NUMBER_COLUMN_NAME, value, MAXNUMBER_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxDBLONG));

							// NamePrefix
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_NamePrefix"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_NamePrefix"];
							}
							else 
							{
								value = resources.GetString("Col_Contact_NamePrefix");
							}
							// Entry 61, keyed MAXNAME_PREFIX_COLUMN_NAME with native name
							// NAMEPREFIX_COLUMN_NAME.
							cisf.Add(MAXNAME_PREFIX_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(NAMEPREFIX_COLUMN_NAME, value, MAXNAME_PREFIX_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// WebPage
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_WebPage"] != null)
							{
								// The label is Col_Contact_WebPage, separate from the
								// Col_Account_WebPage label of entry 16.
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_WebPage"];
							}
							else 
							{
								value = resources.GetString("Col_Contact_WebPage");
							}
							// Entry 62. MAXWEB_PAGE_COLUMN_NAME is distinct from the
							// MAXACCOUNT_WEBPAGE_COLUMN_NAME of entry 16, so both fit in one
							// table.
							cisf.Add(MAXWEB_PAGE_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(WEB_PAGE_COLUMN_NAME, value, MAXWEB_PAGE_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							//Total Attendees

							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_TotalAttendees"] != null)
							{
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Contact_TotalAttendees"];
							}
							else
							{
								value = resources.GetString("Col_Contact_TotalAttendees");
							}
							// Entry 63, identical in key, native name and flags to the last column
							// of the mobile contact block.
							cisf.Add(MAXTOTAL_ATTENDEES_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(TOTAL_ATTENDEES_COLUMN_NAME, value, MAXTOTAL_ATTENDEES_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupString), (int)MxDataType.mxSTR));

							// Code for group column:  Datagroup all
							if (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Datagroup_all"] != null)
							{
								// The group-column label is resolved through the same two sources
								// as every other label.
								value = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["Col_Datagroup_all"];
							}
							else 
							{
								value = resources.GetString("Col_Datagroup_all");
							}
							// Entry 64 of 64, with native constant VALRARIA_CODE_ALL_COLUMN_NAME,
							// grouped mxGroupCounter with mxSHORT.
							cisf.Add(MAXALL_COLUMN_NAME, new
								ColumnSetupNativeFieldInfo(VALRARIA_CODE_ALL_COLUMN_NAME, value, MAXALL_COLUMN_NAME, (int)(MxGroupedDataType.mxGroupCounter), (int)MxDataType.mxSHORT));
						}

			// Returns the table as built; when no condition matched, it is the empty Hashtable
			// created at the start. Apart from the two fields set at the start, the method itself
			// writes no instance state.
			return cisf;
		}
	}
}
