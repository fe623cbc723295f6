/*
 * Opens or creates an Outlook contact for each To, CC and BCC recipient of the message with the
 * given entry id. The MAPI helper supplies the three address strings, and
 * EmailSaver.ParseNameAddressList appends their names and addresses into two parallel lists.
 * MakeContactItemFromNameAndAddress then turns each pair into a ContactItem. Without a logged-in
 * helper an empty list is returned.
 */
using System.Collections;
using Interop.MaOutlAddinMAPIHelperLib;

namespace BrivoRia
{
    public static class UtilitiesMakeContactItemFromEmailRecipients
    {
        // create/open a contact item for EVERY email recipient, return an ArrayList of these ContactItems
        public static ArrayList MakeContactItemFromEmailRecipients(
            Microsoft.Office.Interop.Outlook.NameSpace Session, string EmailEntryId)
        {
            Logger.Enter("MakeContactItemFromEmailRecipients");

            MAPIHelper helper = null;
            ArrayList itemsArrayList = new ArrayList();
            string ToAddresses, CCAddresses, BCCAddresses;
            ToAddresses = CCAddresses = BCCAddresses = "";

            ArrayList ContactNames = new ArrayList();
            ArrayList EmailAddresses = new ArrayList();

            helper = UtilitiesGetMAPIHelper.GetMAPIHelper();
            if (helper == null)
            {
                Logger.Leave("MakeContactItemFromEmailRecipients");
                return itemsArrayList;
            }
            helper.GetRecipients(EmailEntryId, out ToAddresses, out CCAddresses, out BCCAddresses);

            // All three calls append to the same two lists, so To entries come first, then CC,
            // then BCC.
            EmailSaver.ParseNameAddressList(ToAddresses, ref EmailAddresses, ref ContactNames);
            EmailSaver.ParseNameAddressList(CCAddresses, ref EmailAddresses, ref ContactNames);
            EmailSaver.ParseNameAddressList(BCCAddresses, ref EmailAddresses, ref ContactNames);

            // open/create contact items for each email recipient
            for (int i = 0; i < ContactNames.Count; i++)
            {
                bool NewContact = false;
                // EmailAddresses is read with the same index as ContactNames, so the parser must
                // keep both lists the same length. A null result from the contact lookup is still
                // added to the list.
                Microsoft.Office.Interop.Outlook.ContactItem Contact = 
                    UtilitiesMakeContactItemFromNameAndAddress.MakeContactItemFromNameAndAddress(
                    Session, (string)ContactNames[i], (string)EmailAddresses[i], ref NewContact);
                itemsArrayList.Add(Contact);
            }

            Logger.Leave("MakeContactItemFromEmailRecipients");

            return itemsArrayList;
        }
    }
}
