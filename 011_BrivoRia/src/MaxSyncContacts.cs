/*
 * Converts contacts between Outlook ContactItem objects and rows of a sync XML document, and
 * applies server rows back to the Outlook contacts folder. MaxSyncContactInstance holds one
 * contact as plain strings. It is filled either from an Outlook item or from a server XML row,
 * writes itself out as a Row element, and pushes its values into Outlook through Apply.
 * MaxSyncContacts works on whole sets: it restricts the default contacts folder to a sync
 * category, parses the server's Contacts table into instances, applies each one while collecting
 * Id/NewId rows for created and deleted contacts, and renders a list of instances into a request
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using System.Xml;

namespace BrivoRia
{
    /// <summary>
    /// One contact flattened to strings. Both Init overloads and Render2XML must list the same
    /// fields under the same XML names; otherwise a value written by Render2XML would not be read
    /// back by Init(XmlElement). IsNew and IsDeleted come from the base class, and in this class
    /// only the XML constructor sets them.
    /// </summary>
    public class MaxSyncContactInstance : MaxSyncInstance
    {
        /// <summary>
        /// For machine contacts this is the Outlook EntryID. For server rows it is the trimmed Id
        /// attribute, which Apply replaces with the Outlook EntryID after creating a new contact.
        /// </summary>
        public string EntryId { get; private set; }
        #region Strings Properties
        public string Company { get; private set; }
        public string Department { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string MiddleName { get; private set; }
        public string Title { get; private set; }        
        public string NamePrefix { get; private set; }
        public string AddressCountry { get; private set; }
        public string AddressState { get; private set; }
        public string AddressCity { get; private set; }
        public string AddressStreet { get; private set; }
        public string AddressPostalCode { get; private set; }
        public string Email { get; private set; }
        public string Email2 { get; private set; }
        public string Email3 { get; private set; }
        public string Website { get; private set; }
        public string PhoneAssistant { get; private set; }
        public string PhoneBusinessFax { get; private set; }
        public string PhoneBusiness { get; private set; }
        public string PhoneBusiness2 { get; private set; }
        public string PhoneCallback { get; private set; }
        public string PhoneCar { get; private set; }
        public string PhoneHomeFax { get; private set; }
        public string PhoneHome { get; private set; }
        public string PhoneHome2 { get; private set; }
        public string PhoneISDN { get; private set; }
        public string PhoneCell { get; private set; }
        public string PhoneOther { get; private set; }
        public string PhonePager { get; private set; }
        public string PhonePrimaryFax { get; private set; }
        public string PhonePrimary { get; private set; }
        public string PhoneRadio { get; private set; }
        public string PhoneTelex { get; private set; }
        public string PhoneTTYTDD { get; private set; }
        public string PhoneCompanyMain { get; private set; }
        #endregion
        
        #region XML Field Enum

        /// <summary>
        /// Element names used in the server XML. Init(XmlElement) reads these exact names and
        /// Render2XML writes them, so renaming one changes the format in both directions.
        /// </summary>
        const string XMLFIELD_COMPANY = "Company";
        const string XMLFIELD_DEPARTMENT = "Department";
        const string XMLFIELD_FIRSTNAME = "First_Name";
        const string XMLFIELD_LASTNAME = "Last_Name";
        const string XMLFIELD_INITIAL = "Initial";
        const string XMLFIELD_TITLE = "Title";        
        const string XMLFIELD_MRMS = "MrMs";
        const string XMLFIELD_COUNTRY = "Country";
        const string XMLFIELD_STATE = "State_Province";
        const string XMLFIELD_CITY = "City";
        const string XMLFIELD_STREET = "Street";
        const string XMLFIELD_ZIP = "Zip_Code";

        const string XMLFIELD_EMAIL_1 = "Email_1";
        const string XMLFIELD_EMAIL_2 = "Email_2";
        const string XMLFIELD_EMAIL_3 = "Email_3";
        const string XMLFIELD_WEBSITE = "Web_Site";

        const string XMLFIELD_ASSISTANT_TELEPHONE_NUMBER = "PhoneAssistant";
        const string XMLFIELD_BUSINESS_FAX_NUMBER = "PhoneBusinessFax";
        const string XMLFIELD_BUSINESS_TELEPHONE_NUMBER = "PhoneBusiness";
        const string XMLFIELD_BUSINESS2_TELEPHONE_NUMBER = "PhoneBusiness2";
        const string XMLFIELD_CALLBACK_TELEPHONE_NUMBER = "PhoneCallback";
        const string XMLFIELD_CAR_TELEPHONE_NUMBER = "PhoneCar";
        const string XMLFIELD_HOME_FAX_NUMBER = "PhoneHomeFax";
        const string XMLFIELD_HOME_TELEPHONE_NUMBER = "PhoneHome";
        const string XMLFIELD_HOME2_TELEPHONE_NUMBER = "PhoneHome2";
        const string XMLFIELD_ISDN_NUMBER = "PhoneISDN";
        const string XMLFIELD_MOBILE_TELEPHONE_NUMBER = "PhoneCell";
        const string XMLFIELD_OTHER_TELEPHONE_NUMBER = "PhoneOther";
        const string XMLFIELD_PAGER_TELEPHONE_NUMBER = "PhonePager";
        const string XMLFIELD_PRIMARY_FAX_NUMBER = "PhonePrimaryFax";
        const string XMLFIELD_PRIMARY_TELEPHONE_NUMBER = "PhonePrimary";
        const string XMLFIELD_RADIO_TELEPHONE_NUMBER = "PhoneRadio";
        const string XMLFIELD_TELEX_NUMBER = "PhoneTelex";
        const string XMLFIELD_TTYTDD_PHONE_NUMBER = "PhoneTTYTDD";        
        const string XMLFIELD_COMPANY_MAIN_PHONE_NUMBER = "PhoneCompanyMain";
        #endregion

        #region Constructors
        public MaxSyncContactInstance(ContactItem OutlookCnt)
        {
            Init(OutlookCnt);
        }
        public MaxSyncContactInstance(XmlElement xml)
        {
            Init(xml);
        }
        #endregion

        #region Private Init Methods
        /// <summary>
        /// Copies values straight from the Outlook item, and takes the address from its business
        /// address fields only.
        /// </summary>
        private void Init(ContactItem OutlookCnt)
        {
            EntryId = OutlookCnt.EntryID;
            Company = OutlookCnt.CompanyName;
            Department = OutlookCnt.Department;
            FirstName = OutlookCnt.FirstName;
            LastName = OutlookCnt.LastName;
            MiddleName = OutlookCnt.MiddleName;
            Title = OutlookCnt.JobTitle;
            // The names cross over here: NamePrefix receives Outlook's Title and Title receives
            // JobTitle. Apply writes them back the same way, so both sides must change together.
            NamePrefix = OutlookCnt.Title;
            AddressCountry = OutlookCnt.BusinessAddressCountry;
            AddressState = OutlookCnt.BusinessAddressState;
            AddressCity = OutlookCnt.BusinessAddressCity;
            AddressStreet = OutlookCnt.BusinessAddressStreet;
            AddressPostalCode = OutlookCnt.BusinessAddressPostalCode;
            Email = OutlookCnt.Email1Address;
            Email2 = OutlookCnt.Email2Address;
            Email3 = OutlookCnt.Email3Address;
            Website = OutlookCnt.BusinessHomePage;
            PhoneAssistant = OutlookCnt.AssistantTelephoneNumber;
            PhoneBusinessFax = OutlookCnt.BusinessFaxNumber;
            PhoneBusiness = OutlookCnt.BusinessTelephoneNumber;
            PhoneBusiness2 = OutlookCnt.Business2TelephoneNumber;
            PhoneCallback = OutlookCnt.CallbackTelephoneNumber;
            PhoneCar = OutlookCnt.CarTelephoneNumber;
            PhoneHomeFax = OutlookCnt.HomeFaxNumber;
            PhoneHome = OutlookCnt.HomeTelephoneNumber;
            PhoneHome2 = OutlookCnt.Home2TelephoneNumber;
            PhoneISDN = OutlookCnt.ISDNNumber;
            PhoneCell = OutlookCnt.MobileTelephoneNumber;
            PhoneOther = OutlookCnt.OtherTelephoneNumber;
            PhonePager = OutlookCnt.PagerNumber;
            // PhonePrimaryFax is read from OtherFaxNumber, and Apply writes it back to
            // OtherFaxNumber as well.
            PhonePrimaryFax = OutlookCnt.OtherFaxNumber;
            PhonePrimary = OutlookCnt.PrimaryTelephoneNumber;
            PhoneRadio = OutlookCnt.RadioTelephoneNumber;
            PhoneTelex = OutlookCnt.TelexNumber;
            PhoneTTYTDD = OutlookCnt.TTYTDDTelephoneNumber;

            PhoneCompanyMain = OutlookCnt.CompanyMainTelephoneNumber;
        }
        private void Init(XmlElement xml)
        {
            // Trimmed. For existing contacts, Apply passes this value to GetItemFromID, and
            // ApplyServerXml echoes it back as Id.
            EntryId = xml.GetAttribute("Id").Trim();
            // These two flags are read only here. They choose the create, update or delete path in
            // Apply.
            IsNew = GetBoolAttribute(xml, XML_ATTRIBUTE_NEW);
            IsDeleted = GetBoolAttribute(xml, XML_ATTRIBUTE_DELETED);
            
            Company = GetXmlFieldStringValue(xml, XMLFIELD_COMPANY);
            Department = GetXmlFieldStringValue(xml, XMLFIELD_DEPARTMENT);
            FirstName = GetXmlFieldStringValue(xml, XMLFIELD_FIRSTNAME);
            LastName = GetXmlFieldStringValue(xml, XMLFIELD_LASTNAME);
            // The server's Initial element carries MiddleName, and Render2XML writes it back under
            // the same name.
            MiddleName = GetXmlFieldStringValue(xml, XMLFIELD_INITIAL);
            Title = GetXmlFieldStringValue(xml, XMLFIELD_TITLE);
            NamePrefix = GetXmlFieldStringValue(xml, XMLFIELD_MRMS);
            AddressCountry = GetXmlFieldStringValue(xml, XMLFIELD_COUNTRY);
            AddressState = GetXmlFieldStringValue(xml, XMLFIELD_STATE);
            AddressCity = GetXmlFieldStringValue(xml, XMLFIELD_CITY);
            AddressStreet = GetXmlFieldStringValue(xml, XMLFIELD_STREET);
            AddressPostalCode = GetXmlFieldStringValue(xml, XMLFIELD_ZIP);
            Email = GetXmlFieldStringValue(xml, XMLFIELD_EMAIL_1);
            Email2 = GetXmlFieldStringValue(xml, XMLFIELD_EMAIL_2);
            Email3 = GetXmlFieldStringValue(xml, XMLFIELD_EMAIL_3);
            Website = GetXmlFieldStringValue(xml, XMLFIELD_WEBSITE);
            PhoneAssistant = GetXmlFieldStringValue(xml, XMLFIELD_ASSISTANT_TELEPHONE_NUMBER);
            PhoneBusinessFax = GetXmlFieldStringValue(xml, XMLFIELD_BUSINESS_FAX_NUMBER);
            PhoneBusiness = GetXmlFieldStringValue(xml, XMLFIELD_BUSINESS_TELEPHONE_NUMBER);
            PhoneBusiness2 = GetXmlFieldStringValue(xml, XMLFIELD_BUSINESS2_TELEPHONE_NUMBER);
            PhoneCallback = GetXmlFieldStringValue(xml, XMLFIELD_CALLBACK_TELEPHONE_NUMBER);
            PhoneCar = GetXmlFieldStringValue(xml, XMLFIELD_CAR_TELEPHONE_NUMBER);
            PhoneHomeFax = GetXmlFieldStringValue(xml, XMLFIELD_HOME_FAX_NUMBER);
            PhoneHome = GetXmlFieldStringValue(xml, XMLFIELD_HOME_TELEPHONE_NUMBER);
            PhoneHome2 = GetXmlFieldStringValue(xml, XMLFIELD_HOME2_TELEPHONE_NUMBER);
            PhoneISDN = GetXmlFieldStringValue(xml, XMLFIELD_ISDN_NUMBER);
            PhoneCell = GetXmlFieldStringValue(xml, XMLFIELD_MOBILE_TELEPHONE_NUMBER);
            PhoneOther = GetXmlFieldStringValue(xml, XMLFIELD_OTHER_TELEPHONE_NUMBER);
            PhonePager = GetXmlFieldStringValue(xml, XMLFIELD_PAGER_TELEPHONE_NUMBER);
            PhonePrimaryFax = GetXmlFieldStringValue(xml, XMLFIELD_PRIMARY_FAX_NUMBER);
            PhonePrimary = GetXmlFieldStringValue(xml, XMLFIELD_PRIMARY_TELEPHONE_NUMBER);
            PhoneRadio = GetXmlFieldStringValue(xml, XMLFIELD_RADIO_TELEPHONE_NUMBER);
            PhoneTelex = GetXmlFieldStringValue(xml, XMLFIELD_TELEX_NUMBER);
            PhoneTTYTDD = GetXmlFieldStringValue(xml, XMLFIELD_TTYTDD_PHONE_NUMBER);
            PhoneCompanyMain = GetXmlFieldStringValue(xml, XMLFIELD_COMPANY_MAIN_PHONE_NUMBER);
        }        
        #endregion

        #region Render to XML
        /// <summary>
        /// Writes Id as an attribute and each field through the base-class RenderProperty2Xml, in
        /// the same order that Init(XmlElement) reads them. This method sets no New or Deleted
        /// attribute itself.
        /// </summary>
        public void Render2XML(XmlDocument xml, XmlElement node)
        {
            node.SetAttribute("Id", EntryId);
            RenderProperty2Xml(xml, node, XMLFIELD_COMPANY, Company);
            RenderProperty2Xml(xml, node, XMLFIELD_DEPARTMENT, Department);
            RenderProperty2Xml(xml, node, XMLFIELD_FIRSTNAME, FirstName);
            RenderProperty2Xml(xml, node, XMLFIELD_LASTNAME, LastName);
            RenderProperty2Xml(xml, node, XMLFIELD_INITIAL, MiddleName);
            RenderProperty2Xml(xml, node, XMLFIELD_TITLE, Title);
            RenderProperty2Xml(xml, node, XMLFIELD_MRMS, NamePrefix);
            RenderProperty2Xml(xml, node, XMLFIELD_COUNTRY, AddressCountry);
            RenderProperty2Xml(xml, node, XMLFIELD_STATE, AddressState);
            RenderProperty2Xml(xml, node, XMLFIELD_CITY, AddressCity);
            RenderProperty2Xml(xml, node, XMLFIELD_STREET, AddressStreet);
            RenderProperty2Xml(xml, node, XMLFIELD_ZIP, AddressPostalCode);
            RenderProperty2Xml(xml, node, XMLFIELD_EMAIL_1, Email);
            RenderProperty2Xml(xml, node, XMLFIELD_EMAIL_2, Email2);
            RenderProperty2Xml(xml, node, XMLFIELD_EMAIL_3, Email3);
            RenderProperty2Xml(xml, node, XMLFIELD_WEBSITE, Website);
            RenderProperty2Xml(xml, node, XMLFIELD_ASSISTANT_TELEPHONE_NUMBER, PhoneAssistant);
            RenderProperty2Xml(xml, node, XMLFIELD_BUSINESS_FAX_NUMBER, PhoneBusinessFax);
            RenderProperty2Xml(xml, node, XMLFIELD_BUSINESS_TELEPHONE_NUMBER, PhoneBusiness);
            RenderProperty2Xml(xml, node, XMLFIELD_BUSINESS2_TELEPHONE_NUMBER, PhoneBusiness2);
            RenderProperty2Xml(xml, node, XMLFIELD_CALLBACK_TELEPHONE_NUMBER, PhoneCallback);
            RenderProperty2Xml(xml, node, XMLFIELD_CAR_TELEPHONE_NUMBER, PhoneCar);
            RenderProperty2Xml(xml, node, XMLFIELD_HOME_FAX_NUMBER, PhoneHomeFax);
            RenderProperty2Xml(xml, node, XMLFIELD_HOME_TELEPHONE_NUMBER, PhoneHome);
            RenderProperty2Xml(xml, node, XMLFIELD_HOME2_TELEPHONE_NUMBER, PhoneHome2);
            RenderProperty2Xml(xml, node, XMLFIELD_ISDN_NUMBER, PhoneISDN);
            RenderProperty2Xml(xml, node, XMLFIELD_MOBILE_TELEPHONE_NUMBER, PhoneCell);
            RenderProperty2Xml(xml, node, XMLFIELD_OTHER_TELEPHONE_NUMBER, PhoneOther);
            RenderProperty2Xml(xml, node, XMLFIELD_PAGER_TELEPHONE_NUMBER, PhonePager);
            RenderProperty2Xml(xml, node, XMLFIELD_PRIMARY_FAX_NUMBER, PhonePrimaryFax);
            RenderProperty2Xml(xml, node, XMLFIELD_PRIMARY_TELEPHONE_NUMBER, PhonePrimary);
            RenderProperty2Xml(xml, node, XMLFIELD_RADIO_TELEPHONE_NUMBER, PhoneRadio);
            RenderProperty2Xml(xml, node, XMLFIELD_TELEX_NUMBER, PhoneTelex);
            RenderProperty2Xml(xml, node, XMLFIELD_TTYTDD_PHONE_NUMBER, PhoneTTYTDD);
            RenderProperty2Xml(xml, node, XMLFIELD_COMPANY_MAIN_PHONE_NUMBER, PhoneCompanyMain);
        }
        #endregion

        #region Apply server XML to Outlook
        /// <summary>
        /// Pushes this instance into Outlook. A new row creates a contact tagged with the sync
        /// category; any other row is looked up by EntryId. A deleted row either deletes the
        /// Outlook item or, when bDeleteOutlookContact is false, only strips the sync category and
        /// saves. Otherwise every field is written, the item is saved, and a new item's EntryID is
        /// copied into EntryId. A failed lookup is logged and ends the call without an exception.
        /// </summary>
        public void Apply(Microsoft.Office.Interop.Outlook._Application Application, string sSyncCategory, bool bDeleteOutlookContact)
        {
            ContactItem outCont = null;
            if (IsNew)
            {
                outCont = (ContactItem)Application.CreateItem(OlItemType.olContactItem);
                // Categories is overwritten rather than appended because the item has just been
                // created. This tag is what GetOutlookContactsInCategory later filters on.
                outCont.Categories = sSyncCategory;
            }
            else
            {
                NameSpace oMapi = Application.GetNamespace("MAPI");
                try
                {
                    // The 'as' cast yields null when the id resolves to something other than a
                    // contact, and the null check below turns that into a silent return.
                    outCont = oMapi.GetItemFromID(EntryId, System.Reflection.Missing.Value) as ContactItem;
                }
                catch (System.Exception ex)
                {
                    Logger.Log(String.Format("Unable to find '{0}' Contact to Outlook. Error:\r\n{1}\r\n{2}", FirstName + " " + LastName,ex.Message,ex.StackTrace));
                    return;
                }
            }
            // Only the lookup path can arrive here with null. Returning before the try also keeps
            // the finally block from running on a null reference.
            if (outCont == null)
            {
                return;
            }
            try
            {
                // A deleted row returns before any field is written, and the finally block still
                // releases the COM reference.
                if (IsDeleted)
                {
                    if (bDeleteOutlookContact)
                    {
                        outCont.Delete();
                    }
                    else
                    {
                        // Only the sync category is removed; any other categories are kept.
                        outCont.Categories = string.Join(", ", (outCont.Categories ?? "")
                            .Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(c => c.Trim())
                            .Where(c => c.Length > 0 && !string.Equals(c, sSyncCategory, StringComparison.OrdinalIgnoreCase))
                            .ToArray());
                        // Example: with Categories "Work; Sync, Home" and sSyncCategory "sync",
                        // the split, trim and case-insensitive filter above leave "Work, Home",
                        // which is saved here. The contact stays in Outlook but no longer carries
                        // the sync category.
                        outCont.Save();
                    }
                    // This message is logged for both the delete branch and the category-strip
                    // branch.
                    Logger.Log(String.Format("Delete contact '{0}' from Outlook", FirstName + " " + LastName));
                    return;
                }
                // Name, address, email and web fields are assigned unconditionally, so a null or
                // empty server value clears the matching Outlook field.
                outCont.CompanyName = Company;
                outCont.Department = Department;
                outCont.FirstName = FirstName;
                outCont.LastName = LastName;
                outCont.MiddleName = MiddleName;
                outCont.JobTitle = Title;
                outCont.Title = NamePrefix;
                outCont.BusinessAddressCountry = AddressCountry;
                outCont.BusinessAddressState = AddressState;
                outCont.BusinessAddressCity = AddressCity;
                outCont.BusinessAddressStreet = AddressStreet;
                outCont.BusinessAddressPostalCode = AddressPostalCode;
                outCont.Email1Address = Email;
                outCont.Email2Address = Email2;
                outCont.Email3Address = Email3;

                outCont.BusinessHomePage = Website;
                // Unlike the fields above, phone numbers are written only when non-empty. An empty
                // value from the server therefore leaves the existing Outlook number in place.
                if (!string.IsNullOrEmpty(PhoneAssistant))
                {
                    outCont.AssistantTelephoneNumber = PhoneAssistant;
                }
                if (!string.IsNullOrEmpty(PhoneBusinessFax))
                {
                    outCont.BusinessFaxNumber = PhoneBusinessFax;
                }
                if (!string.IsNullOrEmpty(PhoneBusiness))
                {
                    outCont.BusinessTelephoneNumber = PhoneBusiness;
                }
                if (!string.IsNullOrEmpty(PhoneBusiness2))
                {
                    outCont.Business2TelephoneNumber = PhoneBusiness2;
                }
                if (!string.IsNullOrEmpty(PhoneCallback))
                {
                    outCont.CallbackTelephoneNumber = PhoneCallback;
                }
                if (!string.IsNullOrEmpty(PhoneCar))
                {
                    outCont.CarTelephoneNumber = PhoneCar;
                }
                if (!string.IsNullOrEmpty(PhoneHomeFax))
                {
                    outCont.HomeFaxNumber = PhoneHomeFax;
                }
                if (!string.IsNullOrEmpty(PhoneHome))
                {
                    outCont.HomeTelephoneNumber = PhoneHome;
                }
                if (!string.IsNullOrEmpty(PhoneHome2))
                {
                    outCont.Home2TelephoneNumber = PhoneHome2;
                }
                if (!string.IsNullOrEmpty(PhoneISDN))
                {
                    outCont.ISDNNumber = PhoneISDN;
                }
                if (!string.IsNullOrEmpty(PhoneCell))
                {
                    outCont.MobileTelephoneNumber = PhoneCell;
                }
                if (!string.IsNullOrEmpty(PhoneOther))
                {
                    outCont.OtherTelephoneNumber = PhoneOther;
                }
                if (!string.IsNullOrEmpty(PhonePager))
                {
                    outCont.PagerNumber = PhonePager;
                }
                if (!string.IsNullOrEmpty(PhonePrimaryFax))
                {
                    outCont.OtherFaxNumber = PhonePrimaryFax;
                }
                if (!string.IsNullOrEmpty(PhonePrimary))
                {
                    outCont.PrimaryTelephoneNumber = PhonePrimary;
                }
                if (!string.IsNullOrEmpty(PhoneRadio))
                {
                    outCont.RadioTelephoneNumber = PhoneRadio;
                }
                if (!string.IsNullOrEmpty(PhoneTelex))
                {
                    outCont.TelexNumber = PhoneTelex;
                }
                if (!string.IsNullOrEmpty(PhoneTTYTDD))
                {
                    outCont.TTYTDDTelephoneNumber = PhoneTTYTDD;
                }
                if (!string.IsNullOrEmpty(PhoneCompanyMain))
                {
                    outCont.CompanyMainTelephoneNumber = PhoneCompanyMain;
                }

                // EntryID is read only after Save because a newly created Outlook item has no
                // EntryID until it is saved.
                outCont.Save();
                if (IsNew)
                {
                    // This overwrites the server id. ApplyServerXml keeps the old value beforehand
                    // so it can report both.
                    EntryId = outCont.EntryID;
                }
            }
            finally
            {
                // Releases the runtime-callable wrapper for the contact on every exit from the
                // try, including both delete paths.
                if (System.Runtime.InteropServices.Marshal.IsComObject(outCont)) System.Runtime.InteropServices.Marshal.ReleaseComObject(outCont);
            }
        }
        #endregion
    }


    /// <summary>
    /// Works on whole sets of contacts for one Outlook application. It reads the category-filtered
    /// folder, applies a server response and renders a request.
    /// </summary>
    public class MaxSyncContacts
    {
        public const string XMLTAG_CONT_TABLE_NAME = "Contacts";
        /// <summary>
        /// The Outlook application used for folder access; it is also passed to each
        /// MaxSyncContactInstance.Apply.
        /// </summary>
        Microsoft.Office.Interop.Outlook._Application m_Application;
        
        public MaxSyncContacts(Microsoft.Office.Interop.Outlook._Application Application)
        {
            m_Application = Application;
        }


        /* Outlook methods */
        #region OutlookMethods
        public Microsoft.Office.Interop.Outlook.Items GetOutlookContactsInCategory(string sCategory)
        {
            // Restricts the default Contacts folder to items in sCategory. The first filter is a
            // DASL query on Keywords, the property holding Outlook categories, using LIKE '%...%',
            // so any item whose categories contain the text matches. If Outlook rejects that
            // filter, Jet-syntax filters with the French and then the German property name are
            // tried, and these compare the whole category value for equality.
            Microsoft.Office.Interop.Outlook.MAPIFolder apptFolder = m_Application.Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
            Microsoft.Office.Interop.Outlook.Items ContFolderItems = apptFolder.Items;
            // Single quotes are doubled so the name stays inside each filter's quoted literal. For
            // example, Team's becomes Team''s.
            string sFilterCategory = (sCategory ?? "").Replace("'", "''");
            string strFilter = string.Format(@"@SQL=(""urn:schemas-microsoft-com:office:office#Keywords"" LIKE '%{0}%')", sFilterCategory);
            try
            {
                return ContFolderItems.Restrict(strFilter);
            }
            catch (System.Exception ex)
            {
                try
                {
                    // Jet-syntax fallback using the French property name; it matches the entire
                    // Categories value rather than a substring.
                    strFilter = "[Catégories]='" + sFilterCategory + "'";
                    return ContFolderItems.Restrict(strFilter);
                }
                catch (System.Exception)
                {
                    try
                    {
                        strFilter = "[Kategorien]='" + sFilterCategory + "'";
                        return ContFolderItems.Restrict(strFilter);
                    }
                    catch (System.Exception)
                    {
                        // Rethrows the exception from the first DASL attempt, not the one from
                        // either localized fallback.
                        throw ex;
                    }
                }
            }
 
        }
        #endregion


        #region Load server XML document
        /// <summary>
        /// Reads the first Contacts element anywhere in the document and turns each of its child
        /// nodes into an instance. If there is no Contacts element, the result is an empty list.
        /// Every child must be an element, because a text, whitespace or comment node would make
        /// the XmlElement cast throw.
        /// </summary>
        private static List<MaxSyncContactInstance> LoadFromXML(XmlDocument xmlDoc)
        {
            List<MaxSyncContactInstance> parseResult = new List<MaxSyncContactInstance>();
            XmlNodeList tabNameNodes = xmlDoc.GetElementsByTagName(XMLTAG_CONT_TABLE_NAME);
            if (tabNameNodes.Count > 0)
            {
                XmlNodeList drows = tabNameNodes[0].ChildNodes;
                for (int i = 0; i < drows.Count; i++)
                {
                    parseResult.Add(new MaxSyncContactInstance((XmlElement)drows[i]));
                }

            }
            return parseResult;
        }
        #endregion

        #region Apply server XML
        /*Apply from server*/
        public string ApplyServerXml(XmlDocument xmlServerResponse, string sSyncCategory, bool bDeleteOutlookContact)
        {
            // Collects Row fragments into the returned string. A new contact yields Id set to the
            // server id and NewId set to the Outlook EntryID; a deleted one yields an empty NewId;
            // an updated one adds nothing. For example, a new row with Id "7" that Outlook saves
            // as EntryID "E1" adds <Row Id="7" NewId="E1"/>.
            string sResult = "";

            Logger.Log("Apply Contacts from server...");
            List<MaxSyncContactInstance> contList = LoadFromXML(xmlServerResponse);
            foreach (MaxSyncContactInstance cont in contList)
            {
                Logger.Log("------------------------------------------");
                Logger.Log("Comany: " + cont.Company);
                Logger.Log("First name: " + cont.FirstName);
                Logger.Log("Last name: " + cont.LastName);
                Logger.Log("Email 1: " + cont.Email);

                // Captured before Apply, because Apply replaces EntryId with the Outlook EntryID
                // for new contacts.
                string oldEntryId = cont.EntryId;

                cont.Apply(m_Application, sSyncCategory, bDeleteOutlookContact);


                if (cont.IsNew)
                {
                    sResult += String.Format("<{0} {1}=\"{2}\" {3}=\"{4}\"/>", "Row", "Id", oldEntryId, "NewId", cont.EntryId);
                }
                else
                    if (cont.IsDeleted)
                    {
                        sResult += String.Format("<{0} {1}=\"{2}\" {3}=\"\"/>", "Row", "Id", oldEntryId, "NewId");
                    }

            }
            Logger.Log("End apply Contacts from server");
            return sResult;
        }
        #endregion

        #region Render machine XML to server request
        /// <summary>
        /// Appends a Contacts element under the document's existing root, so xmlDoc must already
        /// have a DocumentElement. It then adds one Row per contact, giving the same table-and-Row
        /// shape that LoadFromXML reads.
        /// </summary>
        public void RenderToXml(XmlDocument xmlDoc, List<MaxSyncContactInstance> ContList)
        {
            XmlElement table = xmlDoc.CreateElement(XMLTAG_CONT_TABLE_NAME);
            xmlDoc.DocumentElement.AppendChild(table);

            foreach (MaxSyncContactInstance cont in ContList)
            {
                XmlElement row = xmlDoc.CreateElement("Row");
                cont.Render2XML(xmlDoc, row);
                table.AppendChild(row);
            }

        }
        #endregion
    }
}
