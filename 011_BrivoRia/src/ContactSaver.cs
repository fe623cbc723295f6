using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    /// <summary>
    /// Creates an address book entry on the server from an Outlook contact (ABENTRY), as an individual, a
    /// company with its contact, or a contact of an existing company, after Options.m_nDefaultContactType.
    /// </summary>
    public class ContactSaver
    {
        /// <summary>When true, an entry with the same e-mail address is looked for first and the user asked.</summary>
        public bool m_bPopExistsMessage = true;

        private readonly TalkToServer m_TalkToServer = new TalkToServer();

        /// <summary>
        /// Returns true only when the server saves the entry and hands back a key. In every other
        /// case created stays null, including when the user declines at the duplicate prompt. An
        /// exception is not caught here; it reaches the caller after the finally block logs the
        /// exit.
        /// </summary>
        public bool SaveContactToValraria(NameSpace session, ContactItem contact, out ValrariaContact created)
        {
            Logger.Enter("SaveContactToValraria");
            created = null;
            bool saved = false;
            try
            {
                string email = contact.Email1Address ?? "";
                // The duplicate check runs only when the contact has a first e-mail address. If
                // the search call itself fails, the save goes ahead without asking.
                if (m_bPopExistsMessage && email.Length > 0)
                {
                    ArrayList found = new ArrayList();
                    if (m_TalkToServer.SearchClients(true, false, TalkToServer.SearchClientsHow.ByEmail, new ArrayList { email }, ref found)
                        && found.Count > 0
                        && MessageBox.Show(string.Format(UtilitiesResString.ResString("CONTACT_NAME_EMAIL_EXISTS"), contact.FullName, email),
                            UtilitiesResString.ResString("VALRARIA"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        // The user answered anything but Yes, so nothing is saved. The finally
                        // block still logs the exit.
                        return false;
                    }
                }

                // Null Outlook fields become empty strings, so the Length tests below and the name
                // built after the save never see null.
                TalkToServer.ContactInfo info = new TalkToServer.ContactInfo();
                info.FirstName = contact.FirstName ?? "";
                info.MiddleName = contact.MiddleName ?? "";
                info.LastName = contact.LastName ?? "";
                info.CompanyName = contact.CompanyName ?? "";
                info.MrMs = contact.Title ?? "";
                info.EmailAddress1 = email;
                info.EmailAddress2 = contact.Email2Address ?? "";
                info.EmailAddress3 = contact.Email3Address ?? "";
                info.AddressStreet = contact.BusinessAddressStreet ?? "";
                info.AddressCity = contact.BusinessAddressCity ?? "";
                info.AddressState = contact.BusinessAddressState ?? "";
                info.AddressPostalCode = contact.BusinessAddressPostalCode ?? "";
                info.AddressCountry = contact.BusinessAddressCountry ?? "";
                info.Phone1 = contact.BusinessTelephoneNumber ?? "";
                info.Phone2 = contact.MobileTelephoneNumber ?? "";
                info.Phone3 = contact.HomeTelephoneNumber ?? "";
                info.Phone4 = contact.BusinessFaxNumber ?? "";
                info.Website = contact.BusinessHomePage ?? "";
                info.Department = contact.Department ?? "";

                TalkToServer.CreateClientsHow how = TalkToServer.CreateClientsHow.Individual;
                ValrariaContact.TContactType type = ValrariaContact.TContactType.Individual;
                // A contact without a company name is always saved as an individual, whatever the
                // default contact type is.
                if (info.CompanyName.Length > 0 && Options.m_nDefaultContactType != Options.TContactType.Individual)
                {
                    how = TalkToServer.CreateClientsHow.CompanyAndContact;
                    type = ValrariaContact.TContactType.Contact;
                    // Only the Contact default looks for an existing company. For Company "Jones
                    // Ltd", if the search returns a company-type entry, the new contact is created
                    // under it through ParentKey. If there is no match, or the search fails, it
                    // falls back to creating both a company and a contact. In both cases type
                    // stays Contact.
                    if (Options.m_nDefaultContactType == Options.TContactType.Contact)
                    {
                        // A contact joins the company of that name when the address book has one.
                        ArrayList companies = new ArrayList();
                        if (m_TalkToServer.SearchClients(true, false, TalkToServer.SearchClientsHow.ByCompany, new ArrayList { info.CompanyName }, ref companies))
                        {
                            foreach (ValrariaContact c in companies)
                            {
                                // The first match of company type wins; matches of other types are
                                // skipped.
                                if (c.Type == ValrariaContact.TContactType.Company)
                                {
                                    info.ParentKey = c.Key;
                                    how = TalkToServer.CreateClientsHow.Contact;
                                    break;
                                }
                            }
                        }
                    }
                }

                string key;
                // A successful call that returns an empty key still counts as a failure.
                saved = m_TalkToServer.SaveContact(how, info, out key) && !string.IsNullOrEmpty(key);
                if (saved)
                {
                    // For example, "Bob" and "Jones" give "Jones, Bob", and a contact with no
                    // first name gives just "Jones".
                    string name = info.FirstName.Length > 0 ? info.LastName + ", " + info.FirstName : info.LastName;
                    created = new ValrariaContact(name, info.CompanyName, email, key, type);
                }
                else
                {
                    m_TalkToServer.DiagnoseFailedCall();
                }
            }
            finally
            {
                Logger.Leave("SaveContactToValraria");
            }
            return saved;
        }
    }
}
