/*
 * Keeps one layout string per user grid and fills them from a BridaTix.IUsers record. Reset must
 * run first. Its first call creates each MxString and adds it to FieldList, and later calls only
 * blank the existing values, so the list gains each grid once. Load then replaces most of those
 * values with what Valraria.Data.User.ToGridLayout returns for the matching store column. The
 * eleven grid fields are public and are read and written through their m_sValue.
 */
using System.Web;

namespace Valraria.Data
{
    public partial class User
    {
        [System.Serializable]
        public partial class DefaultColumnSetupsClass : MxAbObject
        {
            /// <summary>
            /// Each field holds the string for one grid. All of them are null until Reset creates
            /// them.
            /// </summary>
            public MxString AddressBookGrid;
            public MxString ContactGrid;
            public MxString OpportunityGrid;
            public MxString OpportunityFollowingGrid;
            public MxString CustomerServiceGrid;
            public MxString CustomerServiceFollowingGrid;
            public MxString CampaignGrid;
            public MxString CampaignRolesGrid;
            public MxString TaskGrid;
            public MxString RelatedEntriesGrid;
            public MxString ContactFollowingGrid;

            /// <summary>
            /// Leaves every grid field null, so Reset has to be called before Load or before any
            /// read of the fields.
            /// </summary>
            public DefaultColumnSetupsClass ()
            {
            }

            private void lu ()
            {
            }

            /// <summary>
            /// Can be called again to clear the grids. A field that already exists keeps its object
            /// and its place in FieldList, and only its value is set to the empty string. Because
            /// of this, FieldList never holds two entries for one grid, however often Reset runs.
            /// </summary>
            internal void Reset ()
            {
                // The null test separates the first call, which builds and registers the field,
                // from later calls, which only clear it. The same pattern repeats for every grid
                // below.
                if (AddressBookGrid == null)
                {
                    // Each grid passes its own number to ar.coe as the first argument. Every grid
                    // passes 26750 for the second argument, and when populateFieldLabels is false
                    // the second argument is the empty string instead.
                    AddressBookGrid = new MxString (ar.coe (28204), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    // Registration happens only in this branch, right after construction. That is
                    // what keeps each grid in FieldList exactly once.
                    FieldList.Add (AddressBookGrid);
                }
                else
                {
                    // Clearing the existing object instead of building a new one keeps the field
                    // and the FieldList entry pointing at the same object.
                    AddressBookGrid.m_sValue = "";
                }
                if (ContactGrid == null)
                {
                    ContactGrid = new MxString (ar.coe (28220), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    FieldList.Add (ContactGrid);
                }
                else
                {
                    ContactGrid.m_sValue = "";
                }
                if (OpportunityGrid == null)
                {
                    OpportunityGrid = new MxString (ar.coe (28104), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    FieldList.Add (OpportunityGrid);
                }
                else
                {
                    OpportunityGrid.m_sValue = "";
                }
                if (OpportunityFollowingGrid == null)
                {
                    OpportunityFollowingGrid = new MxString (ar.coe (28120), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    FieldList.Add (OpportunityFollowingGrid);
                }
                else
                {
                    OpportunityFollowingGrid.m_sValue = "";
                }
                if (CustomerServiceGrid == null)
                {
                    CustomerServiceGrid = new MxString (ar.coe (28145), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    FieldList.Add (CustomerServiceGrid);
                }
                else
                {
                    CustomerServiceGrid.m_sValue = "";
                }
                if (CustomerServiceFollowingGrid == null)
                {
                    CustomerServiceFollowingGrid = new MxString (ar.coe (28037), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    FieldList.Add (CustomerServiceFollowingGrid);
                }
                else
                {
                    CustomerServiceFollowingGrid.m_sValue = "";
                }
                if (CampaignGrid == null)
                {
                    CampaignGrid = new MxString (ar.coe (28066), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    FieldList.Add (CampaignGrid);
                }
                else
                {
                    CampaignGrid.m_sValue = "";
                }
                if (CampaignRolesGrid == null)
                {
                    CampaignRolesGrid = new MxString (ar.coe (28079), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    FieldList.Add (CampaignRolesGrid);
                }
                else
                {
                    CampaignRolesGrid.m_sValue = "";
                }
                if (TaskGrid == null)
                {
                    TaskGrid = new MxString (ar.coe (27969), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    FieldList.Add (TaskGrid);
                }
                else
                {
                    TaskGrid.m_sValue = "";
                }
                if (RelatedEntriesGrid == null)
                {
                    RelatedEntriesGrid = new MxString (ar.coe (27978), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    FieldList.Add (RelatedEntriesGrid);
                }
                else
                {
                    RelatedEntriesGrid.m_sValue = "";
                }
                if (ContactFollowingGrid == null)
                {
                    ContactFollowingGrid = new MxString (ar.coe (27997), (populateFieldLabels ? ar.coe (26750) : ""), 0, 500, true);
                    FieldList.Add (ContactFollowingGrid);
                }
                else
                {
                    ContactFollowingGrid.m_sValue = "";
                }
            }

            /// <summary>
            /// Loads the layouts from the user store through ToGridLayout. It requires Reset to have run first;
            /// otherwise these fields are null and the assignments throw. The second argument to ToGridLayout
            /// is passed per grid, and grids that belong together pass the same value. The
            /// opportunity pair passes 1, the customer-service pair passes 2, and the campaign grid
            /// passes 3. ContactFollowingGrid and TaskGrid are not assigned here, so they keep the empty
            /// value set by Reset.
            /// </summary>
            internal void Load (BridaTix.IUsers users)
            {
                // Column names do not always follow the grid names: AddressBookGrid reads
                // Client_Col_Code and OpportunityGrid reads OMS_Column_Code. Check this mapping
                // when a grid or column is renamed.
                AddressBookGrid.m_sValue = Valraria.Data.User.ToGridLayout (users.Client_Col_Code, 0);
                OpportunityGrid.m_sValue = Valraria.Data.User.ToGridLayout (users.OMS_Column_Code, 1);
                OpportunityFollowingGrid.m_sValue = Valraria.Data.User.ToGridLayout (users.Opp_Following_Column_Code, 1);
                CustomerServiceGrid.m_sValue = Valraria.Data.User.ToGridLayout (users.CS_Column_Code, 2);
                CustomerServiceFollowingGrid.m_sValue = Valraria.Data.User.ToGridLayout (users.CS_Following_Column_Code, 2);
                CampaignGrid.m_sValue = Valraria.Data.User.ToGridLayout (users.Campaign_Clients_Code, 3);
                // CampaignRolesGrid passes 0, not the 3 used by CampaignGrid, so the two do not
                // share that argument.
                CampaignRolesGrid.m_sValue = Valraria.Data.User.ToGridLayout (users.Campaign_Roles_Code, 0);
                // RelatedEntriesGrid also passes 0, as AddressBookGrid and ContactGrid do.
                RelatedEntriesGrid.m_sValue = Valraria.Data.User.ToGridLayout (users.Related_Entries_Code, 0);
                // ContactGrid is read from Contact_Col_Code. Any code that saves this
                // layout must write back to that same column for a load and save to round-trip.
                ContactGrid.m_sValue = Valraria.Data.User.ToGridLayout (users.Contact_Col_Code, 0);
            }
        }
    }
}
