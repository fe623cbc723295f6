// Stand-in for the session, campaign-tracking and e-mail profile members of the BridaTix MaHost COM server (see
// MaHost.cs), which can't be had here. They work on the host's in-memory tables:
//   CampaignActLib     ProgID, ActID, RedirectionURL, RedirectionURL1..4 (landing pages of links 0..4) and the counts
//                      CountEmailOpened, CountEmailURLClicked, CountEmailURLClicked1..4, CountUnsubsribedClicked
//   CampaignAccStatus  ProgID, ActID, ClientID, ContactNo and the flags OpenedEmail, ClickedLink, ClickedLink1..4,
//                      UnsubsribeClicked: one row per recipient of a campaign step, added on its first event; a count
//                      goes up when a recipient's flag is first set
//   CampaignAccounts   ClientID, ContactNo, AccFullName, AccEMail: the contacts campaigns reach
//   EmailTypes         Email_Type, Name, Description: the e-mail types an address may subscribe to
//   EmailProfileTbl    Email_Address, Email_Type, Enroll_Date: one row per type an address is subscribed to
//   Operations         Stamp, Login: the operations begun with OperationStart and not yet ended
// Every call needs a login string that AddLogin registered, as CreateObject does. Init checks the product's access
// (licence) key: this stand-in holds no licence and makes no key, so it refuses every key but the one a test's own
// call hands it through AcceptAccessKey.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace BridaTix.Server
{
    public partial class MaHost
    {
        public MaHost()
        {
        }

        /// <summary>A host on the data of another: the instances of the server share its databases.</summary>
        protected MaHost(MaHost server)
        {
            tables = server.tables;
            logins = server.logins;
        }

        private static string acceptedAccessKey;

        /// <summary>For tests only: the access key Init accepts from now on (null: none).</summary>
        public static void AcceptAccessKey(string key)
        {
            acceptedAccessKey = key;
        }

        public void Init(string sAppName, string sAbKey, int nMode, string sProduct, string sAccessKey)
        {
            if (!string.IsNullOrEmpty(sAccessKey) && sAccessKey != acceptedAccessKey)
            {
                throw new COMException("The access key of " + sProduct + " is not licensed.", unchecked((int)0x80040112));
            }
        }

        private void CheckLogin(string sLoginStr)
        {
            if (sLoginStr == null || !logins.ContainsKey(sLoginStr))
            {
                throw new COMException("Not logged in: " + sLoginStr, unchecked((int)0x80070005));
            }
        }

        private static bool Is(Dictionary<string, object> row, string column, object value)
        {
            object stored;
            row.TryGetValue(column, out stored);
            return Values.Compare(stored, value) == 0;
        }

        public string OperationStart(string sLoginStr)
        {
            CheckLogin(sLoginStr);
            string stamp = Guid.NewGuid().ToString("B");
            Table("Operations").Add(new { Stamp = stamp, Login = sLoginStr });
            return stamp;
        }

        public void OperationEnd(string sLoginStr, string sStamp)
        {
            CheckLogin(sLoginStr);
            Table operations = Table("Operations");
            lock (operations.rows)
            {
                if (operations.rows.RemoveAll(r => Is(r, "Stamp", sStamp) && Is(r, "Login", sLoginStr)) == 0)
                {
                    throw new COMException("No operation " + sStamp + " was started.");
                }
            }
        }

        /// <summary>Records an e-mail opened (0), link clicked (1, gives its landing page) or unsubscribe clicked (2).</summary>
        public bool UpdateCampaignStatistics(string sLoginStr, int nProgId, int nActId, string sClientId, int nContactNo, int nRequestType, int nUrlIndex, ref object pUrl)
        {
            CheckLogin(sLoginStr);
            string link = nUrlIndex == 0 ? "" : nUrlIndex.ToString(CultureInfo.InvariantCulture);
            string flag, count;
            if (nRequestType == 0)
            {
                flag = "OpenedEmail";
                count = "CountEmailOpened";
            }
            else if (nRequestType == 1 && nUrlIndex >= 0 && nUrlIndex <= 4)
            {
                flag = "ClickedLink" + link;
                count = "CountEmailURLClicked" + link;
            }
            else if (nRequestType == 2)
            {
                flag = "UnsubsribeClicked";
                count = "CountUnsubsribedClicked";
            }
            else
            {
                return false;
            }
            Table steps = Table("CampaignActLib"), recipients = Table("CampaignAccStatus");
            lock (steps.rows)
            {
                lock (recipients.rows)
                {
                    Dictionary<string, object> step = steps.rows.Find(r => Is(r, "ProgID", nProgId) && Is(r, "ActID", nActId));
                    if (step == null)
                    {
                        return false;
                    }
                    Dictionary<string, object> recipient = recipients.rows.Find(r => Is(r, "ProgID", nProgId) && Is(r, "ActID", nActId)
                        && Is(r, "ClientID", sClientId) && Is(r, "ContactNo", nContactNo));
                    if (recipient == null)
                    {
                        recipient = Server.Table.NewRow();
                        recipient["ProgID"] = nProgId;
                        recipient["ActID"] = nActId;
                        recipient["ClientID"] = sClientId;
                        recipient["ContactNo"] = nContactNo;
                        recipients.Insert(recipient);
                    }
                    if (!Is(recipient, flag, 1))
                    {
                        recipient[flag] = 1;
                        object counted;
                        step.TryGetValue(count, out counted);
                        step[count] = Convert.ToInt32(counted ?? 0) + 1;
                    }
                    if (nRequestType == 1)
                    {
                        object url;
                        step.TryGetValue("RedirectionURL" + link, out url);
                        pUrl = url;
                    }
                }
            }
            return true;
        }

        private Dictionary<string, object> Contact(string sClientId, int nContactNo)
        {
            return Table("CampaignAccounts").Rows.FirstOrDefault(r => Is(r, "ClientID", sClientId) && Is(r, "ContactNo", nContactNo));
        }

        /// <summary>The address given, else the contact's own.</summary>
        private string Address(string sClientId, int nContactNo, string sEmail)
        {
            if (!string.IsNullOrEmpty(sEmail))
            {
                return sEmail;
            }
            Dictionary<string, object> contact = Contact(sClientId, nContactNo);
            object address = null;
            if (contact != null)
            {
                contact.TryGetValue("AccEMail", out address);
            }
            return address as string;
        }

        private object TypeColumn(int nEmailType, string column)
        {
            Dictionary<string, object> type = Table("EmailTypes").Rows.FirstOrDefault(r => Is(r, "Email_Type", nEmailType));
            object value = null;
            if (type != null)
            {
                type.TryGetValue(column, out value);
            }
            return value;
        }

        /// <summary>Ends the subscription of an address to one e-mail type, or to all; gives that type's name.</summary>
        public bool UnsubscribeEmail(string sLoginStr, string sClientId, int nContactNo, string sEmail, int nEmailType, bool bAll, ref object pTypeName)
        {
            CheckLogin(sLoginStr);
            string address = Address(sClientId, nContactNo, sEmail);
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            Table profiles = Table("EmailProfileTbl");
            lock (profiles.rows)
            {
                profiles.rows.RemoveAll(r => Is(r, "Email_Address", address) && (bAll || Is(r, "Email_Type", nEmailType)));
            }
            pTypeName = TypeColumn(nEmailType, "Name") ?? "";
            return true;
        }

        /// <summary>The contact's name and address, and each e-mail type as id, name, description, subscribed.</summary>
        public void ReadEmailProfile(string sLoginStr, string sClientId, int nContactNo, string sEmail, ref object pName, ref object pAddress, ref object pTypes)
        {
            CheckLogin(sLoginStr);
            Dictionary<string, object> contact = Contact(sClientId, nContactNo);
            object name = null, address = null;
            if (contact != null)
            {
                contact.TryGetValue("AccFullName", out name);
                contact.TryGetValue("AccEMail", out address);
            }
            string profileAddress = string.IsNullOrEmpty(sEmail) ? address as string : sEmail;
            IList<Dictionary<string, object>> subscribed = Table("EmailProfileTbl").Rows.Where(r => Is(r, "Email_Address", profileAddress)).ToList();
            List<Dictionary<string, object>> types = Table("EmailTypes").Rows.OrderBy(r => r["Email_Type"], Values.Comparer).ToList();
            object[,] list = new object[types.Count, 4];
            for (int i = 0; i < types.Count; i++)
            {
                object typeName, description;
                types[i].TryGetValue("Name", out typeName);
                types[i].TryGetValue("Description", out description);
                list[i, 0] = types[i]["Email_Type"];
                list[i, 1] = typeName ?? "";
                list[i, 2] = description ?? "";
                list[i, 3] = !string.IsNullOrEmpty(profileAddress) && subscribed.Any(r => Is(r, "Email_Type", types[i]["Email_Type"]));
            }
            pName = name;
            pAddress = address;
            pTypes = list;
        }

        /// <summary>Subscribes an address to an e-mail type, or ends its subscription.</summary>
        public bool SaveEmailProfile(string sLoginStr, string sClientId, int nContactNo, string sEmail, int nEmailType, bool bSubscribed)
        {
            CheckLogin(sLoginStr);
            string address = Address(sClientId, nContactNo, sEmail);
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            Table profiles = Table("EmailProfileTbl");
            lock (profiles.rows)
            {
                bool found = profiles.rows.Any(r => Is(r, "Email_Address", address) && Is(r, "Email_Type", nEmailType));
                if (bSubscribed && !found)
                {
                    profiles.Add(new { Email_Address = address, Email_Type = nEmailType, Enroll_Date = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) });
                }
                else if (!bSubscribed)
                {
                    profiles.rows.RemoveAll(r => Is(r, "Email_Address", address) && Is(r, "Email_Type", nEmailType));
                }
            }
            return true;
        }
    }
}
