/*
 * Holds a single record lookup against one of several BridaTix tables, chosen by an integer table
 * type, and copies the found record's fields into an Evaluator.Client. Callers construct it with
 * an ID and contact number, then call init to create the table object through MaHost, then lookup
 * to select the row, then CopyClientBasicFields to read it. For opportunity and campaign types the
 * select stays open until finishedLookup, so the copy must happen before that call. Type values
 * matching no branch get no table object, and lookup and copy then do nothing.
 */
using System.Collections.Generic;

namespace Valraria.SharedUtilities.Calculation
{
    internal class TableSet
    {
        /// <summary>
        /// Every type value up to and including 7, negatives and zero too, maps to the Clients
        /// table. This check is always made first, so the other constants only count when they are
        /// above 7.
        /// </summary>
        private const int CLIENT_TABLES_MAX = 7;
        private const int CASES_TABLE = 32;
        private const int CAMPAIGNS_TABLE = 256;
        private const int OPPORTUNITIES_TABLE = 32768;

        /// <summary>
        /// Set by init and lookup as markers only; nothing in this class reads them.
        /// </summary>
        public bool  isInit;
        public bool isLookedUp;
        public BridaTix.Clients maClients;
        public BridaTix.CSCase maCSCase;
        public BridaTix.Opportunity maOppTbl;
        public BridaTix.CampaignData maCampaigns;
        public BridaTix.Detail maDetail;

        /// <summary>
        /// Used as the key for every table kind: client ID, opportunity ID, case ID or campaign ID.
        /// </summary>
        public string m_ClientID;
        /// <summary>
        /// Only applied to the Clients table; the other lookups ignore it.
        /// </summary>
        public int m_ContactNumber;

        private int m_client_type;     //such as CONTACTS_TABLE, OPPORTUNITIES_TABLE,....


        /// <summary>
        /// Creates only the table object that matches client_type. Detail is created whatever the
        /// type, even one that matches no branch.
        /// </summary>
        public void init(int client_type, string  loginString, BridaTix.MaHost MaHost)
        {
            isInit = true;
            m_client_type = client_type;

            if (m_client_type <= CLIENT_TABLES_MAX)
            {
                maClients = (BridaTix.Clients)MaHost.CreateObject("Clients", loginString);
            }
            else if (OPPORTUNITIES_TABLE == m_client_type)
            {
                maOppTbl = (BridaTix.Opportunity)MaHost.CreateObject("Opportunity", loginString);

            }
            else if (CASES_TABLE == m_client_type)
            {
                maCSCase = (BridaTix.CSCase)MaHost.CreateObject("CSCase", loginString);
            }
            else if (CAMPAIGNS_TABLE == m_client_type)
            {
                maCampaigns = (BridaTix.CampaignData)MaHost.CreateObject("CampaignData", loginString);
            }            

            maDetail = (BridaTix.Detail)MaHost.CreateObject("Detail", loginString);

        }

        /// <summary>
        /// Requires init first, since it uses the table object created there. Clear resets the
        /// previous search before the key is set.
        /// </summary>
        public void lookup()
        {
            isLookedUp = true;

            if (m_client_type <= CLIENT_TABLES_MAX)
            {
                maClients.Clear();
                maClients.Client_Id = m_ClientID;
                maClients.Contact_Number = m_ContactNumber;

                maClients.Select(1);
                // Clients and cases end their select here. Opportunities and campaigns leave it
                // open for finishedLookup to close.
                maClients.EndSelect();                
            }
            else if (OPPORTUNITIES_TABLE == m_client_type)
            {
                maOppTbl.Clear();
                maOppTbl.Opp_Id = m_ClientID;
                // Opportunity number is fixed at 0, so m_ContactNumber has no effect on this
                // search.
                maOppTbl.Opp_Number = 0;
                maOppTbl.Select(1);
            }
            else if (CASES_TABLE == m_client_type)
            {
                maCSCase.Clear();
                maCSCase.Case_Id = m_ClientID;
                maCSCase.Select(1);
                maCSCase.EndSelect();
            }
            else if (CAMPAIGNS_TABLE == m_client_type)
            {
                maCampaigns.Clear();
                maCampaigns.CampID = m_ClientID;
                maCampaigns.Select(1);                
            }
        }

        /// <summary>
        /// Closes the selects that lookup left open, so for opportunities and campaigns it belongs
        /// after CopyClientBasicFields.
        /// </summary>
        public void finishedLookup()
        {
            if (m_client_type <= CLIENT_TABLES_MAX)
            {
            }
            else if (OPPORTUNITIES_TABLE == m_client_type)
            {
                maOppTbl.EndSelect();
            }
            else if (CASES_TABLE == m_client_type)
            {
            }
            else if (CAMPAIGNS_TABLE == m_client_type)
            {
                maCampaigns.EndSelect();
            }                                
        }

        /// <summary>
        /// Reads from the table object positioned by lookup, so lookup must come first. The copy
        /// path depends on the type: basic fields, then extended fields only when the matching
        /// Evaluator lookup returns true. Cases get basic fields only.
        /// </summary>
        public void CopyClientBasicFields( Evaluator.Client c, List<PostfixFormula.FieldItem> basicFields, string loginString, BridaTix.MaHost MaHost, string uniqueDatabaseId)
        {
            if (m_client_type <= CLIENT_TABLES_MAX)
            {
                // The key values are taken before the address re-select below overwrites
                // maClients.
                c.m_clientID = maClients.Client_Id;            // for key mapping on inbound
                c.m_contactNumber = (uint)maClients.Contact_Number; // for key mapping on inbound
                FieldConversion.CopyClientBasicFields(c, maClients, basicFields, uniqueDatabaseId);

                // recopy address fields if this is secondary address
                if (maClients.Address_Id != maClients.Contact_Number)
                {
                    // search the address
                    string save_id = maClients.Client_Id;
                    // Saved before Clear wipes the current record's values.
                    int save_address_id = maClients.Address_Id;
                    maClients.Clear();
                    maClients.Client_Id = save_id;
                    maClients.Contact_Number = save_address_id;
                    if(maClients.Select(1))
                    {
                        // recopy the basic fields
                        FieldConversion.ReCopyClientAddressFields(c, maClients, basicFields);
                    }
                    // After this, maClients holds the address row's select state, not the original
                    // contact, when it is passed to the extended lookup below.
                    maClients.EndSelect();
                }

                if (Evaluator.LookUpExtendedAbFields(c, loginString, MaHost, maClients))
                {
                    FieldConversion.CopyClientExtendedFieldsAb(c, basicFields);                         
                }
            }
            else if (OPPORTUNITIES_TABLE == m_client_type)
            {
                FieldConversion.CopyOppBasicFields( c, maOppTbl, basicFields, uniqueDatabaseId);

                if (Evaluator.LookUpExtendedOppFields(c, loginString, MaHost, maOppTbl))
                {
                    FieldConversion.CopyClientExtendedFieldsOpp(c, basicFields);                                            
                }
            }
            else if (CASES_TABLE == m_client_type)
            {
                FieldConversion.CopyCSBasicFields(c, maCSCase, basicFields, uniqueDatabaseId);
            }
            else if (CAMPAIGNS_TABLE == m_client_type)
            {
                FieldConversion.CopyCampaignBasicFields(c, maCampaigns, basicFields, uniqueDatabaseId);

                if (Evaluator.LookUpExtendedCampaignFields(c, loginString, MaHost, maCampaigns))
                {
                    FieldConversion.CopyClientExtendedFieldsCampaign(c, basicFields);                    
                }
            }
        }

        //constructor
        public  TableSet(string ClientID, int ContactNumber)
        {
            // The flags start false. They only change through init and lookup.
            isInit = false;
            isLookedUp = false;

            m_ClientID = ClientID;
            m_ContactNumber = ContactNumber;
        }
        
        

    }
}
