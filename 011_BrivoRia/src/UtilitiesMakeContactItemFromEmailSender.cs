/*
 * Opens or creates the Outlook contact for the sender of the message with the given entry id. The
 * MAPI helper supplies the sender's name and address, and MakeContactItemFromNameAndAddress
 * matches them against the contacts folder or adds a new contact, setting NewContact when it
 * creates one. Returns null when no MAPI helper could log in.
 */
using Interop.MaOutlAddinMAPIHelperLib;

namespace BrivoRia
{
    public static class UtilitiesMakeContactItemFromEmailSender
    {
        // create/open a contact item for a SENDER of given email
        public static Microsoft.Office.Interop.Outlook.ContactItem MakeContactItemFromEmailSender(
            Microsoft.Office.Interop.Outlook.NameSpace Session, string EmailEntryId, ref bool NewContact)
        {
            Logger.Enter("MakeContactItemFromEmailSender");

            MAPIHelper helper = null;
            string SenderName = "";
            string SenderEmail = "";

            helper = UtilitiesGetMAPIHelper.GetMAPIHelper();
            if (helper == null)
            {
                Logger.Leave("MakeContactItemFromEmailSender");
                return null;
            }
            helper.GetSenderNameAndAddress(EmailEntryId, out SenderName, out SenderEmail);

            Logger.Leave("MakeContactItemFromEmailSender");

            return UtilitiesMakeContactItemFromNameAndAddress.MakeContactItemFromNameAndAddress(
                Session, SenderEmail, SenderName, ref NewContact);
        }
    }
}
