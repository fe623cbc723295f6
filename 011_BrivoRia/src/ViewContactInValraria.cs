/*
 * Opens the Valraria web view for a set of Outlook contacts. After the server confirms its
 * interface version, the contacts' first email addresses are searched as clients. The keys of the
 * found clients go into one LIST parameter for an auto-login URL, which is opened in a browser.
 * When nothing is found the user is told either that an email is needed or that there is nothing
 * to view; a failed search goes to DiagnoseFailedCall.
 */
using Microsoft.Office.Interop.Outlook;

using System.Web;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;

namespace BrivoRia
{
    public class ViewContactInValraria
    {
        public ViewContactInValraria()
        {
        }

        public void ViewContacts(ArrayList items)
        {
            TalkToServer server = new TalkToServer();
            // A mismatched interface version ends the call before any search.
            if (!server.ValidateInterfaceVersion())
            {
                return;
            }

            TalkToServer.SearchClientsHow how = TalkToServer.SearchClientsHow.ByEmail;
            ArrayList clients = new ArrayList();

            ArrayList emails = new ArrayList();
            for (int i = 0; i < items.Count; i++)
            {
                // Every element must be a ContactItem or the cast throws; an empty or null address
                // is still added, so the list has one entry per contact.
                ContactItem contact = (ContactItem)items[i];
                emails.Add(contact.Email1Address);
            }

            //create empty arrays here to pass as a place holders for the emails not found
            ArrayList ccEmailList = new ArrayList();
            ArrayList valrariaIdNotFoundEmailList = new ArrayList();
            ArrayList emailsClientKeysFound = new ArrayList();

            if (server.SearchClients(false, false, how, emails, ref clients, ref ccEmailList, ref valrariaIdNotFoundEmailList, ref emailsClientKeysFound))
            {
                if (clients.Count > 0)
                {
                    System.Text.StringBuilder sbKeyList = new System.Text.StringBuilder();
                    sbKeyList.Append("LIST(");
                    // Two found clients with keys K1 and K2 give "LIST(K1,K2)", which is
                    // URL-encoded as a single parameter.
                    for (int i = 0; i < clients.Count; i++)
                    {
                        ValrariaContact client = (ValrariaContact)clients[i];
                        if (i > 0)
                            sbKeyList.Append(",");
                        sbKeyList.Append(client.Key);
                    }

                    sbKeyList.Append(")");

                    string strParam = HttpUtility.UrlEncode(sbKeyList.ToString());

                    string url = server.GetAutoLoginURL(strParam);
                    try
                    {
                        Process.Start(url);
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // Mono 6 no longer hands a URL to the desktop's opener (mono#19836): the same opener, called directly.
                        Process.Start("xdg-open", "\"" + url + "\"");
                    }
                }
                else if (emails.Count == 0 || emails[0] == null || ((string)emails[0]).Length == 0)
                {
                    string strMessage = UtilitiesResString.ResString("MSG_WARN_EMAIL_NEEDED");
                    System.Windows.Forms.MessageBox.Show(strMessage, UtilitiesResString.ResString("VALRARIA_CRM"));
                }
                else
                {
                    string strMessage = UtilitiesResString.ResString("NOTHING_TO_VIEW_IN_MAX");
                    System.Windows.Forms.MessageBox.Show(strMessage, UtilitiesResString.ResString("VALRARIA_CRM"));
                }
            }
            else
            {
                // A false return from SearchClients means the call itself failed, as opposed to
                // finding no clients, so the server object is asked to diagnose it.
                server.DiagnoseFailedCall();
            }

            clients.Clear();
        }
    }
}
