/*
 * Copies an Outlook contact's name, company, business address, phones, first e-mail address and
 * web page into a LeadInfo, and asks the server to save it as a lead assigned to the current user.
 * When m_bPopExistsMessage is on and the contact has an address, it first searches for leads with
 * that address and lets the user cancel. It returns true, with created filled, only when the
 * server reports success and returns a non-empty key. Exceptions propagate to the caller after the
 * trace Leave is written.
 */
using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    /// <summary>Creates a lead on the server from an Outlook contact (LEADENTRY).</summary>
    public class LeadSaver
    {
        /// <summary>When true, a lead with the same e-mail address is looked for first and the user asked.</summary>
        public bool m_bPopExistsMessage = true;

        /// <summary>
        /// One connection object serves both the duplicate search and the save.
        /// </summary>
        private readonly TalkToServer m_TalkToServer = new TalkToServer();

        public bool SaveLeadToValraria(NameSpace session, ContactItem contact, out ValrariaLead created)
        {
            Logger.Enter("SaveLeadToValraria");
            created = null;
            bool saved = false;
            try
            {
                string email = contact.Email1Address ?? "";
                // A contact without an e-mail address skips the duplicate check.
                if (m_bPopExistsMessage && email.Length > 0)
                {
                    ArrayList found = new ArrayList(), owners = new ArrayList(), readAccess = new ArrayList();
                    // Only a successful search with a match that the user answers No to stops the
                    // save. A failed search, or one with no match, goes on to save.
                    if (m_TalkToServer.SearchLeads(TalkToServer.SearchClientsHow.ByEmail, new ArrayList { email }, ref found, ref owners, ref readAccess)
                        && found.Count > 0
                        && MessageBox.Show(string.Format(UtilitiesResString.ResString("LEAD_NAME_EMAIL_EXISTS"), contact.FullName, email),
                            UtilitiesResString.ResString("VALRARIA"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        // Returning inside try still runs the finally block, so the trace stays
                        // balanced.
                        return false;
                    }
                }

                TalkToServer.LeadInfo info = new TalkToServer.LeadInfo();
                info.FirstName = contact.FirstName ?? "";
                info.LastName = contact.LastName ?? "";
                info.CompanyName = contact.CompanyName ?? "";
                // The contact's Title fills the salutation field.
                info.MrMs = contact.Title ?? "";
                info.AddressStreet1 = contact.BusinessAddressStreet ?? "";
                info.AddressCity = contact.BusinessAddressCity ?? "";
                info.AddressState = contact.BusinessAddressState ?? "";
                info.AddressPostalCode = contact.BusinessAddressPostalCode ?? "";
                info.AddressCountry = contact.BusinessAddressCountry ?? "";
                info.Phone1 = contact.BusinessTelephoneNumber ?? "";
                info.Phone2 = contact.MobileTelephoneNumber ?? "";
                info.EmailAddress = email;
                info.Website = contact.BusinessHomePage ?? "";
                info.AssignedTo = Options.m_sUserID;

                string key;
                // Both conditions are required: a true result with an empty key counts as a
                // failure.
                saved = m_TalkToServer.SaveLead(info, out key) && !string.IsNullOrEmpty(key);
                if (saved)
                    created = new ValrariaLead(key, info.FirstName, info.LastName, info.CompanyName, email, info.AssignedTo, info.Status, info.Source);
                else
                    m_TalkToServer.DiagnoseFailedCall();
            }
            finally
            {
                Logger.Leave("SaveLeadToValraria");
            }
            return saved;
        }
    }
}
