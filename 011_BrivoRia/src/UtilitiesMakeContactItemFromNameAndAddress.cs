/*
 * Looks in the folder from Utilities.GetContactsFolder for a contact whose first email address
 * equals the given address, or creates one there with a name derived from ContactName. NewContact
 * becomes true only for a created contact, whose address is also written through the MAPI helper
 * after saving. If the folder cannot be found a message is shown and null returned; other errors
 * are shown and whatever contact was obtained so far is returned.
 */
using Interop.MaOutlAddinMAPIHelperLib;

using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;

namespace BrivoRia
{
    public static class UtilitiesMakeContactItemFromNameAndAddress
    {
        // creates new contact item in the default Valraria addressbook with the email address given
        public static ContactItem MakeContactItemFromNameAndAddress(
            Microsoft.Office.Interop.Outlook.NameSpace Session, string EmailAddress, string ContactName, ref bool NewContact)
        {
            ContactItem Client = null;

            Logger.Enter("MakeContactItemFromNameAndAddress");
            try
            {
                Items items = null;
                MAPIFolder ContactFolder = null;

                try
                {
                    ContactFolder = Utilities.GetContactsFolder(Session);
                    if (ContactFolder == null)
                    {
                        MessageBox.Show(UtilitiesResString.ResString("GAL_DEFAULT_AB"), UtilitiesResString.ResString("VALRARIA"));
                        return null;
                    }
                }
                catch (System.Exception)
                {
                    MessageBox.Show(UtilitiesResString.ResString("GAL_DEFAULT_AB"), UtilitiesResString.ResString("VALRARIA"));
                    return null;
                }

                // NewContact is reset only once the folder is known; the two early returns above
                // leave the caller's value as it was.
                NewContact = false;
                // Double quotes are doubled so the address stays inside the quoted Restrict
                // filter; a null address searches for an empty one.
                string filterAddress = (EmailAddress ?? "").Replace("\"", "\"\"");
                items = ContactFolder.Items.Restrict("[Email1Address] = \"" + filterAddress + "\"");
                if (items.Count == 0)
                {
                    Client = (ContactItem)ContactFolder.Items.Add(OlItemType.olContactItem);

                    ContactName = ContactName.Trim().Trim(new char[] { '\'' });
                    if (ContactName.Contains("@") || ContactName.Contains("."))
                    {
                        // assume it's an email address
                        int AtPos = ContactName.IndexOf('@');
                        if (AtPos > 0)
                        {
                            ContactName = ContactName.Substring(0, AtPos);
                        }

                        ContactName = ContactName.Replace('.', ' ');
                    }

                    // Splitting on single spaces keeps empty parts. "Mary Ann Lee" gives first
                    // name Mary, middle name Ann and last name Lee, and "A B C D" leaves C out.
                    // One or two parts go to FullName unchanged, and "A  B", with two spaces,
                    // counts as three parts with an empty middle name.
                    string[] NameParts = ContactName.Split(new char[] { ' ' });
                    if (NameParts.Length < 3)
                    {
                        Client.FullName = ContactName;
                    }
                    else if (NameParts.Length >= 3)
                    {
                        Client.FirstName = NameParts[0];
                        Client.LastName = NameParts[NameParts.Length - 1];
                        Client.MiddleName = NameParts[1];
                    }

                    Client.Email1AddressType = "SMTP";
                    Client.Email1Address = EmailAddress;
                    Client.Save();

                    Client.Email1Address = EmailAddress;

                    NewContact = true;
                }
                else
                {
                    Client = (ContactItem)items.GetFirst();
                }


                if (Client != null)
                {
                    // Postpone to avoid hitting "UseMapiAsDefault issue". Till then, the client is still be in a query path and we are not yet "updating".
                    if (NewContact == true)
                    {
                        MAPIHelper helper = null;
                        helper = UtilitiesGetMAPIHelper.GetMAPIHelper();
                        // The folder lookup above only succeeds through a logged-in helper, which
                        // GetMAPIHelper keeps cached, so the same helper is returned here.
                        helper.UpdateContactEmailAddress(Client.EntryID, EmailAddress);
                    }
                }
            }
            catch (System.Exception Ex)
            {
                // Errors, including a null ContactName, are shown to the user. Client may then be
                // a newly added item that was not fully filled in, or null.
                UtilitiesShowException.ShowException(Ex);
            }

            Logger.Leave("MakeContactItemFromNameAndAddress");

            return Client;
        }
    }
}
