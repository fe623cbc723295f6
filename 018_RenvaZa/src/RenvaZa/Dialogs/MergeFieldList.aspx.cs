/*
 * Builds the merge-field picker dialog as an ASP.NET TreeView with a root for basic fields and,
 * when the logged-in user may read UDFs, a second root for UDFs grouped into nested folders.
 * Page_Load reads the query string and calls SetOwnerType, which hands the owner type, target
 * filter and entry type to the static SetupFields; that method fills FieldsBasic with MaxField
 * items built from the data layer's merge-field options and FieldsUdf with the UDF definitions for
 * the owner's object key. Those two lists are the shared state that the tree builders read. The
 * UDF tree must be built first, because it captures the label of the U.57998 UDF that the basic
 * builders then use. Each leaf node links to a client-side displayField call keyed by "_" plus a
 * numeric id, and the static ReadUDFDescription web method serves a UDF setup description without
 * using any page state.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using RenvaZa.Comparers;
using System.Web;
using System.Web.UI.WebControls;

using RenvaZa.Utilities;
using Valraria.Data; 
using Valraria.Portal.Shared;
using Valraria.Web;
using OptionsComparer = RenvaZa.Comparers.OptionsComparer;
using FieldDataType = RenvaZa.Utilities.UdfDef.FieldDataType;
using Page = System.Web.UI.Page;

namespace RenvaZa.Dialogs
{
    public class MergeFieldList : MaxAdminContentPage
    {
        /// <summary>
        /// Assigned in SetInterfaceStrings, which Page_Load runs before anything else, so every
        /// later lookup of localized text in the instance methods relies on that order.
        /// </summary>
        private StrResourceMgr m_StrResMgr;
        /// <summary>
        /// This delegate is needed to avoid some null ref exception while calling the ReadUDFDescription method
        /// </summary>
        /// <param name="searchString">the main criteria that is passed to DAL</param>
        /// <param name="readItems">to specify if we need items or only the Udfsets</param>
        /// <returns>the setupList containing the type of setup</returns>
        delegate UdfSetupList ReadSomeUdfSetupList(string searchString, bool readItems);
        /// <summary>
        /// Filled by SetInterfaceStrings; these are protected so that the page markup, which
        /// derives from this class, can read them.
        /// </summary>
        protected string interfaceStringDialogTitle = "";
        protected string interfaceStringLoading = "";
        protected string interfaceStringMsgFoundFields = "";

        /// <summary>
        /// Set through the out parameters of SetupFields and read by the tree builders; FieldsBasic
        /// holds MaxField items and FieldsUdf holds UdfDefinition items.
        /// </summary>
        private ArrayList FieldsBasic;
        private ArrayList FieldsUdf;
        /// <summary>
        /// Starts at the address book value and is overwritten by SetOwnerType from the "ownertype"
        /// query value; the switch in SetupFields uses the literals 1 to 5 for the same values.
        /// </summary>
        private int OwnerType = OwnerTypeDef.ABENTRY;
        /// <summary>
        /// Only the values "date" and "sudf" change behaviour: "date" keeps date fields only, and
        /// "sudf" drops the fields that the builders exclude from that mode.
        /// </summary>
        private string Targ = "";
        private string abEntryKey = ""; // The current AB entry key for checking UDFs based on AB subtype
        private int abEntryType;      // The current AB entry type for checking column properties
        /// <summary>
        /// True only when the "openedFromKF" query value is exactly "true" (case-sensitive); it
        /// selects the key-field builder and changes UDF folder paths and filtering.
        /// </summary>
        private bool bFromKeyFields = false;
        // Enum of AB entry type, this AB entry type is only used for loading column properties
        private static class AbEntryType
        {
            /// <summary>
            /// The six values form three pairs (company, individual, contact) of lead and non-lead;
            /// every test in this class checks both members of a pair, so lead status alone never
            /// changes which fields appear.
            /// </summary>
            public static int COMPANY_LEAD = 0;
            public static int COMPANY_NONLEAD = 1;
            public static int INDIVIDUAL_LEAD = 2;
            public static int INDIVIDUAL_NONLEAD = 3;
            public static int CONTACT_LEAD = 4;
            public static int CONTACT_NONLEAD = 5;
        }
        private static class OwnerTypeDef
        { 
            /// <summary>
            /// SetupFields also handles a value of 5 for tasks, which has no constant here; the
            /// tree builders then apply none of their owner-specific branches to it.
            /// </summary>
            public static int ABENTRY = 1;
            public static int OPPORTUNITY = 2;
            public static int CSCASE = 3;
            public static int CAMPAIGN = 4;
        }
        // Enum of image index in the tree view control
        private enum Images
        { 
            /// <summary>
            /// These values are the enum's own numbering and differ from a MaxField's
            /// AssociatedIcon; GetImageURL maps icons 1 to 6 onto AlphanumericIcon through
            /// FormulaIcon.
            /// </summary>
            CollapseIcon = 0, 
            ExpandIcon = 1, 
            AlphanumericIcon = 2, 
            NumericIcon = 3, 
            DateIcon = 4, 
            TableIcon = 5, 
            YesNoIcon = 6,
            FormulaIcon = 7,
            FolderIcon = 8
        }

        /// <summary>
        /// Set localized strings used for user interface
        /// Since all items on this page are dynamically generated, it is easier to get the strings in aspx.cs code than thee in the aspx code
        /// </summary>
        private void SetInterfaceStrings()
        {
            // Cached in the field so that the static-looking calls further down all use the page's
            // resource manager.
            m_StrResMgr = this.StrResMgr;

            this.interfaceStringDialogTitle = m_StrResMgr.GetString(-1, "GEN_MERGE_FLD_LIST_DIALOG_TITLE", true);
            // Single quotes in the message become \' so the text can sit inside a single-quoted
            // script string.
            this.interfaceStringMsgFoundFields = m_StrResMgr.GetString(-1, "MSG_MULTI_FIELD_FOUND", true).Replace("'", "\\'");
            lblWait.InnerText = this.m_StrResMgr.GetString(-1, "GEN_LOADING_WAIT", true); // Loading ... (wait)
        }
        /// <summary>
        /// Get corresponding image path of the specified image enumeration
        /// Images include icons used for folder open/close and icons of different valraria field/udf type
        /// </summary>
        /// <param name="img">Image enumeration value</param>
        /// <returns>Image path string of the image specified in the enumeration argument</returns>
        private string GetImagePath(Images img)
        {
            // Every enum member has a branch below; a value outside the enum falls through and
            // yields an empty path.
            string sPath = "";          
            if (img == Images.CollapseIcon)
                sPath = "../Images/collapse.gif";
            else if (img == Images.ExpandIcon)
                sPath = "../Images/expand.gif";
            else if (img == Images.AlphanumericIcon)
                sPath = "../Images/Content/UDFs/ICO_UDF_alphanumeric_16.gif";
            else if (img == Images.NumericIcon)
                sPath = "../Images/Content/UDFs/ICO_UDF_numeric_16.gif";
            else if (img == Images.DateIcon)
                sPath = "../Images/Content/UDFs/ICO_UDF_date_16.gif";
            else if (img == Images.TableIcon)
                sPath = "../Images/Content/UDFs/ICO_UDF_table_16.gif";
            else if (img == Images.YesNoIcon)
                sPath = "../Images/Content/UDFs/ICO_UDF_yesno_16.gif";
            else if (img == Images.FormulaIcon)
                sPath = "../Images/Content/UDFs/ICO_UDF_formula_16.gif";
            else if (img == Images.FolderIcon)
                sPath = "../Images/Content/UDFs/ICO_UDF_folder_16.gif";

            return sPath;
        }
        //
        // Attributes
        //
        protected System.Web.UI.HtmlControls.HtmlGenericControl pageTitle = null;
        protected System.Web.UI.HtmlControls.HtmlForm FieldsList;
        protected System.Web.UI.WebControls.Panel LoadingPanel;
        protected System.Web.UI.HtmlControls.HtmlGenericControl lblWait;
        protected System.Web.UI.WebControls.Panel TreeViewPanel;
        protected System.Web.UI.WebControls.TreeView TreeViewControl;
        //
        // Methods
        //

        /// <summary>
        /// We should not allow user to set "Territory" or "Territory status" merge field when context is "Account"/"lead".
        /// </summary>        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Stops the request before any parameter is read when the session has no master
            // object, since every data access below is created from it.
            if (ValrariaSession.AbMaster == null)
                throw new System.UnauthorizedAccessException();
            
            SetInterfaceStrings();
            // Computed before SetOwnerType runs, because SetupFields receives this flag and
            // filters with it.
            bFromKeyFields=((Request.QueryString["openedFromKF"]!=null)&&(Request.QueryString["openedFromKF"]=="true"));
            TreeViewControl.NodeStyle.HorizontalPadding = Unit.Pixel(5);
            TreeViewControl.NodeStyle.Font.Name = "Arial";
            TreeViewControl.NodeStyle.Font.Size = FontUnit.Point(8);
            // Giving selected nodes the same colour as ordinary nodes keeps a clicked field from
            // looking highlighted.
            TreeViewControl.SelectedNodeStyle.ForeColor = TreeViewControl.NodeStyle.ForeColor;
            TreeViewControl.RootNodeStyle.Font.Bold = true;
            
            // Retrieve AB entry type from page parameter
            if (Request.QueryString["abEntryType"] != null && Request.QueryString["abEntryType"].Length > 0)
            {
                // A value that is not numeric or that overflows a 16-bit integer, such as "abc" or
                // "40000", is swallowed here and abEntryType keeps its default of 0
                // (COMPANY_LEAD).
                try
                {
                    // Read before SetOwnerType because SetupFields picks the entry object for key
                    // fields from this value.
                    abEntryType = Convert.ToInt16(Request.QueryString["abEntryType"]);
                }
                catch
                {
                }
            }

            // Retrieve fields based on owner type
            SetOwnerType();

            //Set the image path in script block to override default this.ResolveClientUrl path in js
            this.Page.RegisterClientScriptBlock("decl", 
                                                "<script language=javascript>var colBtnUrl = '" 
                                                + GetImagePath(Images.CollapseIcon) 
                                                + "'; var expBtnUrl = '" 
                                                + GetImagePath(Images.ExpandIcon) 
                                                + "'; </script>");

            // Build tree view
            if (FieldsBasic != null && FieldsUdf != null)
            {
                // Reset tree
                TreeViewControl.Nodes.Clear();

                // Build basic statck
                TreeNode basicRootFolder = new TreeNode(m_StrResMgr.GetString(-1, "GEN_MERGE_FLD_LIST_BASIC", true));
                // Clicking a root only expands or collapses it and never selects it as a field.
                basicRootFolder.Expanded = true;
                basicRootFolder.SelectAction = TreeNodeSelectAction.Expand;
                // Left null when the user lacks UDF read rights, in which case only the basic root
                // is added to the tree.
                TreeNode udfRootFolder = null;
            
                // Filled by reference from BuildUDFFieldsTree; if the UDF tree is not built or has
                // no U.57998 definition, the basic [U.57998] node gets an empty label.
                string LeadStatusUDFLabel = "";          
                string UniqueOpenedEmailsLabel = m_StrResMgr.GetString(-1, "GEN_KEYFIELD_UNIQUE_OPENED_EMAILS", true);
                string TotalUniqueClicksLabel = m_StrResMgr.GetString(-1, "GEN_KEYFIELD_UNIQUE_CLICKS", true);

                // The session must hold the logged-in user; a missing entry causes a
                // NullReferenceException on the rights check.
                User loggedInUser = (User)Session["loggedInUser"];
                if (loggedInUser.Rights.UdfRead.Value)
                {            
                    // Build UDF stack
                    udfRootFolder = new TreeNode(m_StrResMgr.GetString(-1, "GEN_MERGE_FLD_LIST_UDF", true));
                    udfRootFolder.Expanded = true;
                    udfRootFolder.SelectAction = TreeNodeSelectAction.Expand;

                    // Runs before either basic builder so that the lead status label is known by
                    // the time the basic nodes are labelled.
                    BuildUDFFieldsTree(udfRootFolder, ref LeadStatusUDFLabel);
                }

                // Key-field mode uses strict per-owner whitelists and resolves numeric ids; the
                // normal builder applies the target filters instead.
                if (!bFromKeyFields)
                    BuildBasicFieldsTree(basicRootFolder, LeadStatusUDFLabel);
                else
                    BuildBasicFieldsTreeForKeyFields(basicRootFolder, LeadStatusUDFLabel, UniqueOpenedEmailsLabel, TotalUniqueClicksLabel);

                // Add the root nodes to tree
                TreeViewControl.Nodes.Add(basicRootFolder);
                // The UDF root goes after the basic root, so the basic fields always come first in
                // the tree.
                if (udfRootFolder != null)
                {
                    TreeViewControl.Nodes.Add(udfRootFolder);
                }
            }
            else
            {
                // Shown only if either field list is null after SetOwnerType.
                SessionVars.Alert(this, m_StrResMgr.GetString(-1, "GEN_MERGE_FLD_LIST_OWNER_TYPE_UNKNOWN", true));
            }
        }

        // Sets up the ownertype and target parameters based on querystring
        private void SetOwnerType()
        {
            // A missing value defaults to the address book owner; a value that is present but not
            // numeric makes int.Parse throw a FormatException.
            if (Request.QueryString["ownertype"] != null)
                OwnerType = int.Parse(Request.QueryString["ownertype"].ToString());
            else
                OwnerType = OwnerTypeDef.ABENTRY; // Default to AB
            if (Request.QueryString["targ"] != null)
            {
                try
                {
                    // Any other value is kept as given and acts as no filter in the builders.
                    Targ = Request.QueryString["targ"].ToString();
                }
                catch (Exception)
                {
                    Targ = "";
                }
            }
            else
                Targ = "";
            // The entry key is set here for the tree builders, which rename, sort and filter by
            // it; SetupFields itself does not use it.
            SetABEntryKey();

            // The raw "isDefaultList" value is forwarded; only the address book branch compares it
            // with a localized string.
            SetupFields(out FieldsBasic, out FieldsUdf, OwnerType, abEntryType, Targ, Request.QueryString["isDefaultList"], bFromKeyFields, m_StrResMgr);
        }

        private void SetABEntryKey()
        {
            if (Request.QueryString["abentrykey"] != null)
                this.abEntryKey = Request.QueryString["abentrykey"].ToString();
            else
                this.abEntryKey = "";
        }

        /// <summary>
        /// Matching is exact and case-sensitive: any key beginning with "C." and the listed "U."
        /// keys count. SetupFields uses this to drop them from the opportunity, case and campaign
        /// lists, but not from the address book or task lists.
        /// </summary>
        private static bool IsClientField(string s)
        {
            if (s.StartsWith("C.") ||
                s == "U.333" ||
                s == "U.57998" ||
                s == "U.58850" ||
                s == "U.58851" ||
                s == "U.58852" ||
                s == "U.58853" ||
                s == "U.59900" ||
                s == "U.60017" ||
                s == "U.60030" ||
                s == "U.60031" ||
                s == "U.60035" ||
                s == "U.60040" ||
                s == "U.60059")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds both field lists for one owner type: it fetches the owner's merge-field options,
        /// filters them, sorts them, drops the U.59900 options when no company UDF has that type
        /// id, turns the rest into MaxField items, and then reads and sorts the UDF definitions for
        /// the owner's object key. It needs the session entries "loginString",
        /// "CurrentAddressBookKey" and "loggedInUser" and throws when any is missing.
        /// </summary>
        internal static void SetupFields(out ArrayList FieldsBasic, out ArrayList FieldsUdf, int OwnerType, int abEntryType, string Targ, string isDefaultList, bool bFromKeyFields, StrResourceMgr m_StrResMgr)
        {
            // Both out lists are assigned before anything can fail or return early, so an unknown
            // owner type still hands back two empty lists.
            FieldsBasic = new ArrayList();
            FieldsUdf = new ArrayList();

            string loginString = HttpContext.Current.Session["loginString"].ToString();
            // Used only by the opportunity branch to check for a corporate currency key.
            ColumnSetupAccess setupAccess = ValrariaSession.AbMaster.CreateColumnSetupAccess(loginString);
            string CurrentAddressBookKey = HttpContext.Current.Session["CurrentAddressBookKey"].ToString();
            string UserId = ((User)HttpContext.Current.Session["loggedInUser"]).UserId.Value;

            OptionList objOptionList = null;
            string objectKey = "";
            switch (OwnerType)
            {
                // Besides the stored list, a hand-built entry type icon option is appended; the
                // builders recognise it by the key Y.888888.
                case 1: // Address book entry
                    objOptionList = Valraria.Data.Column.GetAbEntryMergeFieldList(CurrentAddressBookKey, UserId);
                    Option colRecordType = new Option(-2, "Entry Type Icon", "Y.888888", "4");
                    objOptionList.Add(colRecordType);

                    // Without key fields a plain AbEntry is used. With key fields the entry type
                    // decides between Company, Individual and Contact unless isDefaultList equals
                    // the localized address book shortcut text; an entry type outside 0 to 5 also
                    // keeps the plain AbEntry.
                    AbEntry ab_obj = new AbEntry();
                    if (bFromKeyFields)
                    {
                        if (isDefaultList == m_StrResMgr.GetString(-1, "GEN_SHORTCUT_AB", true)) { ab_obj = new AbEntry(); }
                        else if ((abEntryType == AbEntryType.COMPANY_LEAD) || (abEntryType == AbEntryType.COMPANY_NONLEAD))
                            ab_obj = new Company();
                        else if ((abEntryType == AbEntryType.INDIVIDUAL_LEAD) || (abEntryType == AbEntryType.INDIVIDUAL_NONLEAD))
                            ab_obj = new Individual();
                        else if ((abEntryType == AbEntryType.CONTACT_LEAD) || (abEntryType == AbEntryType.CONTACT_NONLEAD))
                            ab_obj = new Contact();
                    }
                    // The object key chosen here decides which UDF definitions are read at the end
                    // of the method.
                    objectKey = ab_obj.Key;
                    break;
                case 2: // Opportunity
                    objOptionList = new OptionList();
                    OptionList tmp = Valraria.Data.Column.GetOpportunityMergeFieldList(CurrentAddressBookKey, UserId);

                    // A corporate currency counts as available when the stored key is non-empty.
                    bool isCoporateCurrencyAvailable = 0 < setupAccess.ReadCorporateCurrencyKey().Length;

                    foreach (Option option in tmp)
                    {
                        // Because && binds tighter than ||, this keeps every option when a
                        // corporate currency exists, and otherwise drops only
                        // O.RevenueCurrencyKey, O.RevenueCurrencyCode and
                        // O.CorporateActualRevenue.
                        bool isValid = isCoporateCurrencyAvailable || !option.FieldValue.Equals("O.RevenueCurrencyKey") && !option.FieldValue.Equals("O.RevenueCurrencyCode") && !option.FieldValue.Equals("O.CorporateActualRevenue");

                        // For a date target the two close-date fields are removed even when they
                        // are valid otherwise.
                        isValid = isValid && !(Targ == "date" &&
                            (option.FieldValue.Equals("O.EstimatedCloseDate") ||
                            option.FieldValue.Equals("O.CloseDate")));

                        if (isValid && !IsClientField(option.FieldValue))
                            objOptionList.Add(option);
                    }
                    // Opportunity UDFs are read with the key of a fresh Opportunity object.
                    objectKey = new Opportunity().Key;
                    break;
                case 3: // Customer service case
                    objOptionList = new OptionList();
                    OptionList csTmp = Valraria.Data.Column.GetCSCaseMergeFieldList(CurrentAddressBookKey, UserId);
                    foreach (Option option in csTmp)
                    {
                        if (!IsClientField(option.FieldValue))
                        {
                            // For a date target the case deadline time is left out as well.
                            if (!(Targ == "date" && option.FieldValue == "S.DeadlineTime"))
                                objOptionList.Add(option);
                        }
                    }
                    objectKey = new CSCase().Key;
                    break;
                case 4: // Campaign
                    objOptionList = new OptionList();
                    OptionList campaignTmp = Valraria.Data.Column.GetCampaignMergeFieldList(CurrentAddressBookKey, UserId);
                    foreach (Option option in campaignTmp)
                    {
                        if (!IsClientField(option.FieldValue))
                            objOptionList.Add(option);
                    }
                    objectKey = new CSCase().Key;
                    // Campaign UDFs are read with the key of a fresh AutomatedCampaign object.
                    objectKey = new AutomatedCampaign().Key;
                    break;
                case 5: // Task
                    // Task options are taken as returned, with no client-field or date filtering
                    // at this stage.
                    objOptionList = Valraria.Data.Column.GetTaskMergeFieldList(CurrentAddressBookKey, UserId);
                    objectKey = new Task().Key;
                    break;
                default:
                    // An unknown owner type leaves both lists empty, so the tree ends up with
                    // empty roots.
                    return;
            }

            // The options are copied into an ArrayList so they can be sorted with OptionsComparer,
            // and the original list is then cleared and refilled in sorted order.
            ArrayList optionAList = new ArrayList(objOptionList.Count);
            foreach (Option opt in objOptionList)
            {
                optionAList.Add(opt);
            }
            optionAList.Sort(new OptionsComparer());
            objOptionList.Clear();

            bool bHasAddressFormatUDF = false;

            DetailFieldAccess detailData = ValrariaSession.AbMaster.CreateDetailFieldAccess(loginString);
            detailData.SetObjectCulture(CultureInfo.CurrentCulture.ToString());

            // Only the company UDF definitions are scanned, whatever the owner type; the first
            // definition with type id 59900 ends the scan.
            foreach (UdfDefinition udfDef in detailData.ReadUdfDefinitionList(new Company().Key))
            {
                if (udfDef.TypeId == 59900)
                {
                    bHasAddressFormatUDF = true;
                    break;
                }
            }

            foreach (object opt in optionAList)
            {
                // IndexOf matches anywhere in the field value, so with no such UDF any option
                // whose value contains "U.59900" is dropped, while all options pass when one
                // exists.
                if (bHasAddressFormatUDF || ((Valraria.Data.Option)opt).FieldValue.IndexOf("U.59900") == -1)
                {
                    objOptionList.Add((Valraria.Data.Option)opt);
                }
            }

            // Ordinal comparison, so only the exact lower-case "date" turns on date filtering.
            bool searchingForDates = (Targ.CompareTo("date") == 0);

            foreach (Option opt in objOptionList)
            {
                int assocIcon = 0;
                try
                {
                    // The option's alternate sort value carries the icon number; for example "3"
                    // gives the date icon, while "abc" or "0" sends control to the catch and the
                    // option is skipped.
                    assocIcon = int.Parse(opt.AlternateSortValue);// take this variable as image id in order to avoid changing class MaxField
                    if (assocIcon == 0)
                        throw new Exception();
                }
                catch (Exception)
                {
                    continue; // Ignore any value found that is not a valid image index AND DO NOT DISPLAY IT IN LISTS
                } // dissregard invalid types

                // In date mode only options whose icon number is 3 remain.
                if (searchingForDates && (assocIcon != 3))//field value is 3 when type is date
                    continue;
                // The field value is wrapped in brackets, for example "O.CloseDate" becomes
                // "[O.CloseDate]"; the builders compare these bracketed keys after upper-casing
                // them.
                MaxField mf = new MaxField(opt.DisplayValue, "[" + opt.FieldValue + "]", assocIcon);
                // Territory and territory status are added only when the session's edition offers
                // territory management; every other option is added unconditionally.
                if (opt.FieldValue.ToUpperInvariant().Equals("C.TERRITORY") || opt.FieldValue.ToUpperInvariant().Equals("C.TERRITORYSTATUS"))
                {
                    if (Editions.isTerritoryManagementAvailable(System.Web.HttpContext.Current.Session))
                        FieldsBasic.Add(mf);
                }
                else
                    FieldsBasic.Add(mf);
            }

            // Add UDF fields
            UdfDefinitionList udfFieldList = new UdfDefinitionList();
            UdfAccess udfAccess = ValrariaSession.AbMaster.CreateUdfAccess(loginString);
            udfAccess.SetObjectCulture(CultureInfo.CurrentCulture.ToString());
            // FieldsUdf is replaced by a new list holding the definitions for the object key
            // chosen in the switch, sorted with UDFComparer.
            FieldsUdf = new ArrayList(udfAccess.ReadUdfDefinitionList(objectKey));

            FieldsUdf.Sort(new UDFComparer());
            // The "sudf" filter does not apply when the dialog was opened from key fields.
            bool searchForSudfs = Targ.CompareTo("sudf") == 0 && !bFromKeyFields;
            for (int index = 0; index < FieldsUdf.Count; index++)
            {
                UdfDefinition udfDef = (UdfDefinition)FieldsUdf[index];
                // In "sudf" mode HourMinute definitions are removed from FieldsUdf itself, so
                // BuildUDFFieldsTree never sees them.
                if (searchForSudfs && udfDef.DataType == (int)FieldDataType.HourMinute)
                {
                    FieldsUdf.RemoveAt(index);
                    // Stepping back after RemoveAt keeps the element that moved into this slot
                    // from being skipped; for example, removing index 2 of 5 moves the old index 3
                    // to 2, and the loop checks it next.
                    index--;  // if we remove an item, reset the index to make sure the next field is not missed
                    continue;
                }

                if (searchForSudfs)
                {
                    // Only add udfs which support being useed in a SUDF:   but don't add formula fields, becasue they can't be used to creat SUDFs
                    if (!udfDef.FormulaStyle)
                        udfFieldList.Add(udfDef);
                }
                else
                    if (searchingForDates)
                {
                    if (udfDef.DataType == (int)FieldDataType.Date)
                        udfFieldList.Add(udfDef);
                }
                else
                    udfFieldList.Add(udfDef);
            }


        }

        /// <summary>
        /// Whitelist used when isDefaultList names the address book shortcut. Each "&amp;&amp;
        /// !IsTeamEdtion()" binds only to the key just before it, so those keys are shown only
        /// outside the team edition, while the keys without it are shown in any edition. Territory
        /// keys are allowed only with territory management. Keys must already be upper-case and
        /// bracketed.
        /// </summary>
        private bool IsValidForKeyFieldAB(string fieldKey)
        {
            if (fieldKey.Equals("[C.CLIENTID]") ||
                fieldKey.Equals("[U.60031]") && !Editions.IsTeamEdtion() ||
                fieldKey.Equals("[C.OWNER]") ||
                fieldKey.Equals("[C.READACCESS]") ||
                fieldKey.Equals("[U.57998]") && !Editions.IsTeamEdtion() ||
                fieldKey.Equals("[C.LEADSTATUS]") && !Editions.IsTeamEdtion() ||
                fieldKey.Equals("[C.ACCOUNTMANAGER]") ||
                fieldKey.Equals("[C.PARTNER]") && !Editions.IsTeamEdtion() ||
                fieldKey.Equals("[U.60030]") ||
                fieldKey.Equals("[C.REPORTSTO]") ||
                fieldKey.Equals("[U.59900]") && !Editions.IsTeamEdtion() ||
                fieldKey.Equals("[U.60059]"))
            {
                return true;
            }
            else if (fieldKey.Equals("[C.TERRITORY]") || fieldKey.Equals("[C.TERRITORYSTATUS]"))
                if (Editions.isTerritoryManagementAvailable(Session))
                    return true;

            return false;
        }

        /// <summary>
        /// Per-type whitelist: companies and individuals allow the account manager, U.59900 and
        /// territory keys but not REPORTSTO, while contacts allow REPORTSTO but not those three.
        /// Any type outside 0 to 5 matches no branch and returns false, which hides every address
        /// book field.
        /// </summary>
        private bool IsValidForKeyFieldAB(int type, string fieldKey)
        {
            if ((type == AbEntryType.COMPANY_LEAD) ||
                (type == AbEntryType.COMPANY_NONLEAD) ||
                (type == AbEntryType.INDIVIDUAL_LEAD) ||
                (type == AbEntryType.INDIVIDUAL_NONLEAD))
            {
                if (fieldKey.Equals("[C.CLIENTID]") ||
                    fieldKey.Equals("[U.60031]") && !Editions.IsTeamEdtion() ||
                    fieldKey.Equals("[C.OWNER]") ||
                    fieldKey.Equals("[C.READACCESS]") ||
                    fieldKey.Equals("[U.57998]") && !Editions.IsTeamEdtion() ||
                    fieldKey.Equals("[C.LEADSTATUS]") && !Editions.IsTeamEdtion() ||
                    fieldKey.Equals("[C.ACCOUNTMANAGER]") ||
                    fieldKey.Equals("[C.PARTNER]") && !Editions.IsTeamEdtion() ||
                    fieldKey.Equals("[U.60030]") ||
                    fieldKey.Equals("[U.59900]") && !Editions.IsTeamEdtion() ||
                    fieldKey.Equals("[U.60059]")) 
                {
                    return true;
                }
                else if (fieldKey.Equals("[C.TERRITORY]") || fieldKey.Equals("[C.TERRITORYSTATUS]"))
                    if (Editions.isTerritoryManagementAvailable(Session))
                        return true;
            }
            else if ((type == AbEntryType.CONTACT_LEAD) || (type == AbEntryType.CONTACT_NONLEAD))
            {
                if (fieldKey.Equals("[C.CLIENTID]") ||
                    fieldKey.Equals("[U.60031]") && !Editions.IsTeamEdtion() ||
                    fieldKey.Equals("[U.60030]") ||
                    fieldKey.Equals("[C.REPORTSTO]") ||
                    fieldKey.Equals("[C.OWNER]") ||
                    fieldKey.Equals("[C.READACCESS]") ||
                    fieldKey.Equals("[C.PARTNER]") && !Editions.IsTeamEdtion() ||
                    fieldKey.Equals("[C.LEADSTATUS]") && !Editions.IsTeamEdtion() ||
                    fieldKey.Equals("[U.57998]") && !Editions.IsTeamEdtion() ||
                    fieldKey.Equals("[U.60059]"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Opportunity whitelist for key fields; the campaign name and revenue currency key are
        /// allowed only outside the team edition.
        /// </summary>
        private bool isValidForKeyFieldOpp(string fieldKey)
        {
            if (fieldKey.Equals("[O.OPPORTUNITYID]") ||
                fieldKey.Equals("[O.STATUSNAME]") ||
                fieldKey.Equals("[O.STARTDATE]") ||
                fieldKey.Equals("[O.DISPLAYCLOSEDATE]") ||
                fieldKey.Equals("[U.60044]") ||
                fieldKey.Equals("[O.ACTUALREVENUE]") ||
                fieldKey.Equals("[O.COST]") ||
                fieldKey.Equals("[O.TEAMNAME]") ||
                fieldKey.Equals("[O.TEAMLEADER]") ||
                fieldKey.Equals("[O.CAMPAIGNNAME]") && !Editions.IsTeamEdtion() ||
                fieldKey.Equals("[O.REVENUECURRENCYKEY]") && !Editions.IsTeamEdtion() ||
                fieldKey.Equals("[O.OPPORTUNITYAGE]"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Case whitelist for key fields, with no edition conditions.
        /// </summary>
        private bool isValidForKeyFieldCS(string fieldKey)
        {
            if (fieldKey.Equals("[S.QUEUENAME]") ||
                fieldKey.Equals("[S.TYPENAME]") ||
                fieldKey.Equals("[S.REASONNAME]") ||
                fieldKey.Equals("[S.ORIGINNAME]") ||
                fieldKey.Equals("[S.DEADLINEDATE]") ||
                fieldKey.Equals("[S.STATUSNAME]") ||
                fieldKey.Equals("[S.CASEOWNER]") ||
                fieldKey.Equals("[S.ASSIGNEDTO]") ||
                fieldKey.Equals("[S.PRIORITYNAME]") ||
                fieldKey.Equals("[S.SEVERITYNAME]"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Campaign whitelist for key fields, with no edition conditions.
        /// </summary>
        private bool isValidForKeyFieldCam(string fieldKey)
        {
            if (fieldKey.Equals("[M.CAMPAIGNID]") ||
                fieldKey.Equals("[M.STATUSNAME]") ||
                fieldKey.Equals("[M.STARTDATE]") ||
                fieldKey.Equals("[M.COMPLETIONDATE]") ||
                fieldKey.Equals("[M.FORECASTREVENUE]") ||
                fieldKey.Equals("[M.BUDGET]") ||
                fieldKey.Equals("[M.TOTALSUBSCRIBERSOPENEDEMAILS]") ||
                fieldKey.Equals("[M.TOTALSUBSCRIBERS]") ||
                fieldKey.Equals("[M.TOTALSUBSCRIBERSUNSUBSCRIBED]") ||
                fieldKey.Equals("[M.TOTALSUBSCRIBERSVISITEDLANDINGPAGEURL]") ||
                fieldKey.Equals("[M.TOTALSUBSCRIBERSREPLIED]") ||
                fieldKey.Equals("[M.TOTALSUBSCRIBERSBOUNCED]")
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks FieldsBasic, keeps only the fields on the owner's whitelist, resolves a numeric id
        /// for each, fixes some labels, and adds one leaf per field under rootFolder. The leaves
        /// are sorted by label only when abEntryKey is set.
        /// </summary>
        private void BuildBasicFieldsTreeForKeyFields(TreeNode rootFolder, string LeadStatusLabel, string UniqueOpenedEmailsLabel, string TotalUniqueClicksLabel)
        {
            IEnumerator enumBasic = FieldsBasic.GetEnumerator();

            // Get the UDFSetup key of SUDF in AB, used to replace MGD and SIC in Client External table
            MxKey updSetupKey = null;
            if (OwnerType == OwnerTypeDef.ABENTRY)
            {
                updSetupKey = new MxKey(abEntryKey);
            }

            while (enumBasic.MoveNext())
            {
                // Each field's key is upper-cased once so that it matches the whitelists and the
                // id dictionaries, which use upper-case bracketed keys.
                MaxField field = (MaxField)enumBasic.Current;

                int id = field.ID;
                string fieldKey = field.Key.ToUpperInvariant();
                if (OwnerType == OwnerTypeDef.ABENTRY)
                {
                    // Matches the localized address book shortcut text exactly; any other value,
                    // or none, sends the field through the per-type whitelist instead.
                    if (Request.QueryString["isDefaultList"] != null && Request.QueryString["isDefaultList"].ToString().Equals(m_StrResMgr.GetString(-1, "GEN_SHORTCUT_AB", true)))
                    {
                        if (!IsValidForKeyFieldAB(fieldKey)) continue;
                    }
                    else
                        if (!IsValidForKeyFieldAB(abEntryType, fieldKey)) continue;
                    // A negative id has no direct script id, so one is derived from the key;
                    // fields with ids of zero or more keep their own.
                    if (id < 0)
                    {
                        if (fieldKey.Contains("U."))
                        {
                            // Takes the five characters after "[U."; for example "[U.60031]" gives
                            // 60031.
                            id = Convert.ToInt32(fieldKey.Substring(3, 5));
                        }
                        else
                            if (MaxField.ABKeyFieldDict.ContainsKey(fieldKey))
                        {
                            // A key missing from the dictionary keeps its negative id, and the
                            // script key becomes for example "_-2".
                            id = MaxField.ABKeyFieldDict[fieldKey];
                        }
                    }
                    //set the field name "name" of company as "individual", for the individual case lists.
                    if (id == 1 && (this.abEntryType == AbEntryType.CONTACT_LEAD || this.abEntryType == AbEntryType.CONTACT_NONLEAD))
                    {
                        // Id 1 is remapped to 2 for contact entry types.
                        id = 2;
                    }
                }
                else
                    if (OwnerType == OwnerTypeDef.OPPORTUNITY)
                {
                    if (!isValidForKeyFieldOpp(fieldKey)) continue;
                    if (id < 0)
                    {
                        if (fieldKey.Contains("U."))
                            id = Convert.ToInt32(fieldKey.Substring(3, 5));
                        else
                            if (MaxField.OppKeyFieldDict.ContainsKey(fieldKey))
                            id = MaxField.OppKeyFieldDict[fieldKey];
                    }
                }
                else
                    if (OwnerType == OwnerTypeDef.CSCASE)
                {
                    if (!isValidForKeyFieldCS(fieldKey)) continue;
                    if (id < 0)
                    {
                        if (fieldKey.Contains("U."))
                            id = Convert.ToInt32(fieldKey.Substring(3, 5));
                        else
                            if (MaxField.CSKeyFieldDict.ContainsKey(fieldKey))
                            id = MaxField.CSKeyFieldDict[fieldKey];
                    }
                }
                else
                        if (OwnerType == OwnerTypeDef.CAMPAIGN)
                {
                    if (!isValidForKeyFieldCam(fieldKey)) continue;
                    if (id < 0)
                    {
                        if (fieldKey.Contains("U."))
                            id = Convert.ToInt32(fieldKey.Substring(3, 5));
                        else
                            if (MaxField.CamKeyFieldDict.ContainsKey(fieldKey))
                            id = MaxField.CamKeyFieldDict[fieldKey];
                    }
                }

                // The script key is the id with a leading underscore, for example id 60031 gives
                // "_60031"; it is both the node value and the first displayField argument.
                string FieldScriptKey = "_" + id.ToString();
                string label = field.Label;

                // The lead status and the two campaign counters take labels passed in from
                // Page_Load instead of their stored names.
                if (field.Key.ToUpperInvariant().CompareTo("[U.57998]") == 0)
                    label = LeadStatusLabel;
                else if (field.Key.ToUpperInvariant().CompareTo("[M.TOTALSUBSCRIBERSOPENEDEMAILS]") == 0)
                    label = UniqueOpenedEmailsLabel;
                else if (field.Key.ToUpperInvariant().CompareTo("[M.TOTALSUBSCRIBERSVISITEDLANDINGPAGEURL]") == 0)
                    label = TotalUniqueClicksLabel;
                //the label of opp fields designate based on \MaxAdmin\Content\Dialogs\MergeFieldList.aspx.cs->SetupFields(...)
                //rename the columns of Opp according to 'field label', it is the only place to rename the labels in this condition
                if (OwnerType == OwnerTypeDef.OPPORTUNITY)
                {
                    // Only these two opportunity keys are relabelled, with localized sales team
                    // and leader texts.
                    if (fieldKey == "[O.TEAMNAME]")
                        label = m_StrResMgr.GetString(-1, "GEN_TXT_SALESTEAM", true);
                    else if (fieldKey == "[O.TEAMLEADER]")
                        label = m_StrResMgr.GetString(-1, "GEN_TXT_LEADER", true);
                }

                string imageUrl = GetImageURL(field);
                // A field backed by a UDF definition always shows the definition's field name,
                // which overrides the relabelling above.
                if (field.Definition != null) label = field.Definition.FieldName;

                //to rename the fieldLabel for serial of abEntryKey(those fieldlabels are only applying to personalized email)
                if (!String.IsNullOrEmpty(abEntryKey))
                {
                    // Turned into an underscore identifier form only for the entry-key context,
                    // for example "Date Last Modified" becomes "Date_Last_Modified".
                    label = RenameMergeField(label);
                }

                // The node text is HTML-encoded for display, while the value keeps the raw script
                // key.
                TreeNode basicFolder = new TreeNode(Server.HtmlEncode(label), FieldScriptKey, imageUrl);
                basicFolder.SelectAction = TreeNodeSelectAction.Select;
                // The label is JavaScript-encoded before it is placed inside a double-quoted
                // JavaScript string here.
                basicFolder.NavigateUrl = String.Format("javascript:displayField(\"{0}\",\"{1}\");", FieldScriptKey, HttpUtility.JavaScriptStringEncode(label));

                //to sort basicFolder for serial of abEntryKey(those fieldlabels are only applying to personalized email)
                if (!String.IsNullOrEmpty(abEntryKey))
                {
                    // Sorted insertion: the loop counts the children whose text is less than the
                    // new text and inserts at the first child that is not. For children "City" and
                    // "Phone" and a new "Name", index reaches 1 and the node goes between them.
                    if (rootFolder.ChildNodes.Count == 0)
                    {
                        rootFolder.ChildNodes.Add(basicFolder);
                    }
                    else
                    {
                        int index = 0;
                        foreach (TreeNode oldBasicFolder in rootFolder.ChildNodes)
                        {
                            if (Comparer.DefaultInvariant.Compare(oldBasicFolder.Text, basicFolder.Text) == -1)
                            {
                                ++index;
                                continue;
                            }
                            else
                            {
                                rootFolder.ChildNodes.AddAt(index, basicFolder);
                                break;
                            }
                        }

                        // When every existing child sorts before the new node, the loop never
                        // inserts, index equals the child count and the node is appended; after an
                        // AddAt the count grows past index, so this cannot add the node twice.
                        if (index == rootFolder.ChildNodes.Count)
                        {
                            rootFolder.ChildNodes.Add(basicFolder);
                        }
                    }
                }
                else
                {
                    rootFolder.ChildNodes.Add(basicFolder);
                }

                // After a leaf labelled "Name", an extra "Name_and_Address" leaf with script key
                // "_" is appended at the end instead of being sorted in; later sorted insertions
                // still compare against it.
                if (!String.IsNullOrEmpty(abEntryKey) && label == "Name")
                {
                    FieldScriptKey = "_";
                    label = "Name_and_Address";
                    imageUrl = GetImagePath(Images.AlphanumericIcon);
                    basicFolder = new TreeNode(label, FieldScriptKey, imageUrl);
                    basicFolder.SelectAction = TreeNodeSelectAction.Select;
                    basicFolder.NavigateUrl = String.Format("javascript:displayField(\"{0}\",\"{1}\");", FieldScriptKey, label);

                    rootFolder.ChildNodes.Add(basicFolder);
                }
            }
        }

        /// <summary>
        /// Walks FieldsBasic and applies the currency, "sudf", date and personalized-email filters
        /// in turn, then adds one leaf per remaining field using the field's own id. Leaves are
        /// sorted by label when abEntryKey is set.
        /// </summary>
        private void BuildBasicFieldsTree(TreeNode rootFolder, string LeadStatusLabel)
        {
            // Build AB static fields
            // NOTE: Because the atrributes name are tmp names, we have to use the key - field Name to identify the attrib.
            IEnumerator enumBasic = FieldsBasic.GetEnumerator();
            // The corporate currency check here uses quota access, unlike the setup access used in
            // SetupFields.
            bool bCurrencyAvailable = 0 < CreateQuotaAccess().ReadCorporateCurrencyKey().Length;

            // Both comparisons are ordinal and case-sensitive, so "Date" or "SUDF" enable neither
            // mode.
            bool bSearchingForSUDFS = (string.Compare(Targ, "sudf") == 0);
            bool bSearchingForDates = (string.Compare(Targ, "date") == 0);

            while (enumBasic.MoveNext())
            {
                MaxField field = (MaxField)enumBasic.Current;
                // Don't add the currency field label
                if (!bCurrencyAvailable && field.Label.ToUpper().CompareTo("CURRENCY") == 0)
                    continue;
                // When building a SUDF - don't allow them to use dates or 'special' UDFs refering to sic or mgd
                if (bSearchingForSUDFS)
                {
                    // In "sudf" mode every key listed below is skipped; each test upper-cases the
                    // key and compares it with a bracketed upper-case literal.
                    if (field.Key.ToUpperInvariant().CompareTo("[U.60035]") == 0) // Area Code
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[U.60040]") == 0) // Timezone
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.CLIENTNAME]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.CONTACTNUMBER]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[U.330]") == 0) // Web Site
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[U.333]") == 0) // E-Mail
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[Y.888888]") == 0) // Entry Type Icon
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.FAX]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.OWNER]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.READACCESS]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[U.57998]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.PORTALPIN]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.LEADSTATUS]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.MIDDLENAME]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.FULLNAME]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.NAMEANDADDRESS]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.PRIVATE]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.RECEIVESMAIL]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[U.60017]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.SECURITY]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.EMAILADDRESSDEFAULT]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.EMAILADDRESSDEFAULTDESCRIPTION]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.PARTNER]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[C.VISITORID]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[U.60057]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[S.DEADLINETIME]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[S.SOLUTIONNOTE]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[S.ELAPSEDTIME]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[S.CASEAGE]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[O.CLOSEDREVENUE]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[O.CAMPAIGNNAME]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[O.COMPETITORS]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[U.60045]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[O.FORECASTEDREVENUE]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[O.PARTNERS]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[O.RATING]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[O.LOSTTO]") == 0)
                        continue;
                    if (field.Key.ToUpperInvariant().CompareTo("[O.OPPORTUNITYAGE]") == 0)
                        continue;

                }

                // Date mode keeps only fields with icon 3, which SetupFields has already enforced
                // for every owner type; this second check also covers any field added another way.
                if (bSearchingForDates && field.AssociatedIcon != 3 /* Date type icon is 3 */)
                    continue;

                if (bSearchingForDates && ((field.Key.ToUpperInvariant().CompareTo("[O.CLOSEDATE]") == 0) || (field.Key.ToUpperInvariant().CompareTo("[O.ESTIMATEDCLOSEDATE]") == 0) || (field.Key.ToUpperInvariant().CompareTo("[S.DEADLINETIME]") == 0)))
                    continue; // The formula equations used to calculate estimated close dates are not available in valraria 11. Ideally tis test should look to see if the field is actually a formula, but that info does not exist.

                if (bSearchingForSUDFS && ((field.Key.ToUpperInvariant().CompareTo("[O.CURRENTSTAGEAGE]") == 0) || (field.Key.ToUpperInvariant().CompareTo("[O.CURRENTSTAGEAGEGAP]") == 0) || (field.Key.ToUpperInvariant().CompareTo("[O.CURRENTSTAGETARGETAGE]") == 0)))
                    continue; // The formula equations used to calculate estimated close dates are not available in valraria 11. Ideally tis test should look to see if the field is actually a formula, but that info does not exist.

                // These relabellings change the MaxField object stored in FieldsBasic, not a copy
                // made for this tree.
                if (bSearchingForSUDFS && field.Key.ToUpperInvariant().CompareTo("[U.58851]") == 0)
                    field.Label = "Web Site";

                if (bSearchingForSUDFS && field.Key.ToUpperInvariant().CompareTo("[O.TEAMLEADER]") == 0)
                    field.Label = this.m_StrResMgr.GetString(-1, "GEN_SETUP_UDF_FORMULA_OPPORTUNITY_LEADER", true);

                if (bSearchingForSUDFS && field.Key.ToUpperInvariant().CompareTo("[S.QUEUENAME]") == 0)
                    field.Label = "Queue";

                // remove these fields from personalized email
                if (!String.IsNullOrEmpty(abEntryKey) &&
                    (field.Key.ToUpperInvariant().CompareTo("[U.60040]") == 0 || // Timezone
                    field.Key.ToUpperInvariant().CompareTo("[C.CLIENTNAME]") == 0 || // Client Name
                    field.Key.ToUpperInvariant().CompareTo("[C.CREATIONDATE]") == 0 || // Creation Date
                    field.Key.ToUpperInvariant().CompareTo("[C.CREATOR]") == 0 || // Creator
                    field.Key.ToUpperInvariant().CompareTo("[U.333]") == 0 || // Email (1)
                    field.Key.ToUpperInvariant().CompareTo("[Y.888888]") == 0 || // Entry Type
                    field.Key.ToUpperInvariant().CompareTo("[U.60035]") == 0 || // Area Code
                    field.Key.ToUpperInvariant().CompareTo("[C.LASTMODIFYDATE]") == 0 || // Date Last Modified
                    field.Key.ToUpperInvariant().CompareTo("[C.MODIFIEDBY]") == 0 || // Modified By
                    field.Key.ToUpperInvariant().CompareTo("[C.RECEIVESMAIL]") == 0 || // Receives Mail
                    field.Key.ToUpperInvariant().CompareTo("[U.60017]") == 0 || // Receiving Subscriptions
                    field.Key.ToUpperInvariant().CompareTo("[C.SECURITY]") == 0)) // Security
                    continue;

                // Unlike the key-field builder, no id is derived here, so a negative id gives a
                // script key such as "_-2".
                string FieldScriptKey = "_" + field.ID.ToString();
                string label = field.Label;

                // The definition name applied next still overrides this label when the field has a
                // definition.
                if (field.Key.ToUpperInvariant().CompareTo("[U.57998]") == 0)
                    label = LeadStatusLabel;

                string imageUrl = GetImageURL(field);
                if (field.Definition != null) label = field.Definition.FieldName;

                //to rename the fieldLabel for serial of abEntryKey(those fieldlabels are only applying to personalized email)
                if (!String.IsNullOrEmpty(abEntryKey))
                {
                    // Runs after the definition name has been applied, so the renamed form is what
                    // both the node text and the sorted insertion use.
                    label = RenameMergeField(label);
                }

                // The text is HTML-encoded, and the label in the link is JavaScript-encoded, as
                // for the key-field nodes.
                TreeNode basicFolder = new TreeNode(Server.HtmlEncode(label), FieldScriptKey, imageUrl);
                basicFolder.SelectAction = TreeNodeSelectAction.Select;
                // The label is JavaScript-encoded before it is placed inside a double-quoted
                // JavaScript string here.
                basicFolder.NavigateUrl = String.Format("javascript:displayField(\"{0}\",\"{1}\");", FieldScriptKey, HttpUtility.JavaScriptStringEncode(label));

                //to sort basicFolder for serial of abEntryKey(those fieldlabels are only applying to personalized email)
                if (!String.IsNullOrEmpty(abEntryKey))
                {
                    // Same sorted insertion as in the key-field builder: insert before the first
                    // child whose text does not sort lower, otherwise append.
                    if (rootFolder.ChildNodes.Count == 0)
                    {
                        rootFolder.ChildNodes.Add(basicFolder);
                    }
                    else
                    {
                        int index = 0;
                        foreach (TreeNode oldBasicFolder in rootFolder.ChildNodes)
                        {
                            if (Comparer.DefaultInvariant.Compare(oldBasicFolder.Text, basicFolder.Text) == -1)
                            {
                                ++index;
                                continue;
                            }
                            else
                            {
                                rootFolder.ChildNodes.AddAt(index, basicFolder);
                                break;
                            }
                        }

                        if (index == rootFolder.ChildNodes.Count)
                        {
                            rootFolder.ChildNodes.Add(basicFolder);
                        }
                    }
                }
                else
                {
                    rootFolder.ChildNodes.Add(basicFolder);
                }

                // The extra "Name_and_Address" leaf follows the same rule as in the key-field
                // builder.
                if (!String.IsNullOrEmpty(abEntryKey) && label == "Name")
                {
                    FieldScriptKey = "_";
                    label = "Name_and_Address";
                    imageUrl = GetImagePath(Images.AlphanumericIcon);
                    basicFolder = new TreeNode(label, FieldScriptKey, imageUrl);
                    basicFolder.SelectAction = TreeNodeSelectAction.Select;
                    basicFolder.NavigateUrl = String.Format("javascript:displayField(\"{0}\",\"{1}\");", FieldScriptKey, label);

                    rootFolder.ChildNodes.Add(basicFolder);
                }
            }
        }

        //rename the columns of AB according to 'field label', refer to class AbEntryUserDefinedField(), function RenameMergeFields(...)
        //the purpose of renaming the label name is to make them commom to 'Filter by' and 'personalized email', the common labels are very useful.
        private string RenameMergeField(string fieldLabel)
        {
            // Opportunity and case labels first get owner-specific replacements, then every label
            // has separators turned into underscores. " / " is replaced first so that "A / B"
            // becomes "A_B" rather than "A___B"; an opportunity "Products/Services" becomes
            // "Opportunity_Products_Services". Replace matches substrings, so these words are also
            // rewritten inside longer labels.
            string renameMergeField = fieldLabel;
            if (OwnerType != OwnerTypeDef.ABENTRY)
            {
                if (OwnerType == OwnerTypeDef.OPPORTUNITY)
                {
                    // Replacements run in chain order, each on the result of the one before it.
                    renameMergeField = renameMergeField.Replace("Categories", "Opportunity_Categories")
                                                       .Replace("Contact Name", "Opportunity_Contact_Name")
                                                       .Replace("IDentification", "Opportunity_Id")
                                                       .Replace("Products/Services", "Opportunity_Products_Services");
                }
                else if (OwnerType == OwnerTypeDef.CSCASE)
                {
                    renameMergeField = renameMergeField.Replace("Categories", "Case_Categories")
                                                       .Replace("Created By", "Case_Creator")
                                                       .Replace("Products/Services", "Case_Products_Services");
                }
            }

            // Address book labels skip the owner-specific replacements and get only this separator
            // step.
            return renameMergeField.Replace(" / ", "_").Replace("/", "_").Replace(" ", "_");

        }

        /// <summary>
        /// Adds one leaf per UDF in FieldsUdf that passes the entry-set, "sudf", date and type-id
        /// filters, placing it under nested folder nodes built from the definition's
        /// backslash-separated folder path. It also passes back, by reference, the U.57998 field
        /// name for the basic builders.
        /// </summary>
        private void BuildUDFFieldsTree(TreeNode rootFolder, ref string LeadStatusUDFLabel)
        {
            // Add UDF fields
            ArrayList udfFieldList = FieldsUdf;

            bool bFound;
            // Maps paths such as "ROOT|Sales|West" to their folder nodes so that UDFs sharing a
            // folder reuse one node instead of creating duplicates.
            System.Collections.Hashtable subFolderTable = new System.Collections.Hashtable();
            // Read only for an address book owner whose entry key is neither empty nor
            // "SendEmail"; it stays null otherwise, which keeps every UDF.
            UdfDefinitionList udfDefinitionList = null;
            // build UDFs list from CampaignAttachmentsSetup for Campaign send email, see CSS campaigns_email.js
            if (OwnerType == OwnerTypeDef.ABENTRY && abEntryKey != "" && abEntryKey != "SendEmail")
                udfDefinitionList = CreateUdfAccess().ReadUdfDefinitionAndUdfList(abEntryKey, true);

            // The "sudf" mode is off when opened from key fields, matching the filter in
            // SetupFields.
            bool bSearchingForSUDFS = (Targ.CompareTo("sudf") == 0 && !bFromKeyFields);
            bool bSearchingForDates = (Targ.CompareTo("date") == 0);

            foreach (UdfDefinition udfObj in udfFieldList)
            {
                // When the entry's definition list was read, a UDF is kept only if that list holds
                // one with the same Folder and FieldName; the match is exact and case-sensitive.
                if (udfDefinitionList != null)
                {
                    bFound = false;
                    // Add UDF to the tree only *IF* the UDF Set does not exist for the AB type of the AB Entry
                    foreach (UdfDefinition singleUdfObj in udfDefinitionList)
                    {
                        // Compare Folder and FieldName 
                        if (singleUdfObj.Folder == udfObj.Folder && 
                            singleUdfObj.FieldName == udfObj.FieldName)
                        {
                            bFound = true;
                            break;
                        }
                    }
                }
                else
                {
                    bFound = true;
                }

                // Formula UDFs are never offered in "sudf" mode, and only date UDFs are offered in
                // date mode.
                if (bSearchingForSUDFS && udfObj.FormulaStyle)
                    bFound = false;

                if (bSearchingForDates && udfObj.DataType != (int)FieldDataType.Date)
                    bFound = false;

                // These type ids never get a leaf, even when every other filter passes.
                if (bFound && udfObj.TypeId != 58850 && udfObj.TypeId != 58851
                    && udfObj.TypeId != 58852 && udfObj.TypeId != 58853 && udfObj.TypeId != 58854 && udfObj.TypeId != 59900)
                {
                    // The script key uses the type id, for example type 60100 gives "_60100", so
                    // UDFs sharing a type id share a script key; the definition key sent as the
                    // third argument tells them apart.
                    string FieldScriptKey = "_" + udfObj.TypeId.ToString();
                    //There will be an asterisk in the UDF lists of the Merge field box, if UDF is mandatory.
                    string label = udfObj.FieldName;

                    //Note the difference between NavigateURL and FieldScriptKey, NavigateUrl is used to disinguish those UDFs that
                    //have duplicated Key as we added an _ in FieldScriptKey
                    string Folder = udfObj.Folder.Replace(@"\", @"\\");
                    string NavigateUrl = udfObj.Key;

                    if (!String.IsNullOrEmpty(Folder))
                    {
                        Folder = Folder + @"\\";
                    }

                    // The label is captured before the key-field skip below, so the basic tree
                    // still receives it even when this UDF gets no leaf.
                    if (udfObj.TypeId == 57998)  // U.57998
                    {
                        LeadStatusUDFLabel = label;
                    }
                    // In key-field mode the path sent to the client is just the field name,
                    // without its folder.
                    if (bFromKeyFields)
                    {
                        //U.57998 is LeadStatusUDFLabel, this can only be set in account or opportunities, not in a campaign UDF list
                        if (udfObj.TypeId == 57998)
                            continue;
                        else
                            Folder = label;
                    }
                    else
                        Folder = Folder + label;

                    string imageUrl = GetImageURL(udfObj);
                    // The " (*)" for mandatory UDFs is added only to the displayed text, after the
                    // path argument has been built from the plain name.
                    label = udfObj.FieldName + ((udfObj.Mandatory) ? " (*)" : "");

                    TreeNode basicFolder = new TreeNode(Server.HtmlEncode(label), FieldScriptKey, imageUrl);
                    basicFolder.SelectAction = TreeNodeSelectAction.Select;
                    // Unlike the basic leaves, this call passes three arguments: the script key,
                    // the encoded folder path and the definition key.
                    basicFolder.NavigateUrl = String.Format("javascript:displayField(\"{0}\",\"{1}\", \"{2}\");", FieldScriptKey, HttpUtility.JavaScriptStringEncode(Folder), NavigateUrl);
                    if (udfObj.Folder != String.Empty)
                    {
                        // A path without a backslash is treated as one folder; otherwise each
                        // segment is one level, for example "A\B" gives folders A and B.
                        string[] folderNames = { udfObj.Folder };
                        if (udfObj.Folder.IndexOf('\\') > -1)
                        {
                            folderNames = udfObj.Folder.Split('\\');
                        }

                        string parentFolderFullKey = "";
                        string fullFolderKey = "ROOT|";
                        int j = 0;
                        foreach (string folderName in folderNames)
                        {
                            bool bFirstFolder = j == 0;
                            // The post-increment makes j count segments, so bLastFolder is true
                            // only on the final segment, where the leaf is attached.
                            bool bLastFolder = j++ == folderNames.Length - 1;
                            fullFolderKey = fullFolderKey + folderName;
                            // An existing folder node is reused; the leaf is attached only when
                            // this is the last segment of its path.
                            if (subFolderTable.ContainsKey(fullFolderKey))
                            {
                                if (bLastFolder)
                                    ((TreeNode)subFolderTable[fullFolderKey]).ChildNodes.Add(basicFolder);
                            }
                            else
                            {
                                //Owner is the option to be hidden in campaign; and please do not encoding the string without any notice!
                                TreeNode udfFolder = new TreeNode(Server.HtmlEncode(folderName));
                                //NOTE: Adjust the value of Expanded to add folder child nodes.
                                udfFolder.Expanded = false;
                                udfFolder.ImageUrl = GetImagePath(Images.FolderIcon);
                                udfFolder.SelectAction = TreeNodeSelectAction.Expand;
                                udfFolder.Selected = false;
                                // A new folder gets the leaf only on the last segment; the first
                                // segment hangs from rootFolder, and deeper ones hang from the
                                // parent node created or found in the step before.
                                if (bLastFolder)
                                    udfFolder.ChildNodes.Add(basicFolder);
                                if (bFirstFolder)
                                    rootFolder.ChildNodes.Add(udfFolder);
                                else
                                {
                                    if (subFolderTable.ContainsKey(parentFolderFullKey))
                                        ((TreeNode)subFolderTable[parentFolderFullKey]).ChildNodes.Add(udfFolder);
                                }
                                // Registering the node here lets later UDFs with the same path
                                // prefix find it, for example a second UDF under "A\B" reuses both
                                // "ROOT|A" and "ROOT|A|B".
                                subFolderTable.Add(fullFolderKey, udfFolder);
                            }
                            parentFolderFullKey = fullFolderKey;
                            // The trailing "|" separates levels, so folder "AB" and the path "A\B"
                            // map to different keys ("ROOT|AB" and "ROOT|A|B").
                            fullFolderKey = fullFolderKey + "|";
                        }
                    }
                    else
                    {
                        rootFolder.ChildNodes.Add(basicFolder);
                    }
                }
            }
        }

        /// <summary>
        /// A bare UDF definition always takes its icon from the data type and styles.
        /// </summary>
        private string GetImageURL(UdfDefinition mxField)
        {
            return GetUDFImageURL(mxField);
        }

        /// <summary>
        /// A field with a UDF definition uses the UDF icon rules; otherwise its icon number picks
        /// the image, with 1 to 6 mapped in order and any other number, such as 0 or 7, shown as
        /// alphanumeric.
        /// </summary>
        private string GetImageURL(MaxField mxField)
        {
            if (mxField.Definition != null)
            {
                return GetUDFImageURL(mxField.Definition);
            }

            string imagePath = "";
            switch (mxField.AssociatedIcon)
            {
                case 1:
                    imagePath = GetImagePath(Images.AlphanumericIcon);
                    break;
                case 2:
                    imagePath = GetImagePath(Images.NumericIcon);
                    break;
                case 3:
                    imagePath = GetImagePath(Images.DateIcon);
                    break;
                case 4:
                    imagePath = GetImagePath(Images.TableIcon);
                    break;
                case 5:
                    imagePath = GetImagePath(Images.YesNoIcon);
                    break;
                case 6:
                    imagePath = GetImagePath(Images.FormulaIcon);
                    break;
                default:
                    imagePath = GetImagePath(Images.AlphanumericIcon);
                    break;
            }
            return imagePath;
        }

        /// <summary>
        /// The icon follows the data type: Bool shows yes/no or table by YesNoStyle, Date and
        /// Numeric show the formula icon when FormulaStyle is set, Formula always shows it, and any
        /// other type shows formula or alphanumeric.
        /// </summary>
        private string GetUDFImageURL(UdfDefinition udfDef)
        {
            string imagePath;
            switch (udfDef.DataType)
            {
                case (int)UdfDef.FieldDataType.Bool:
                    if (udfDef.YesNoStyle)
                        imagePath = GetImagePath(Images.YesNoIcon);
                    else
                        imagePath = GetImagePath(Images.TableIcon);
                    break;
                case (int)UdfDef.FieldDataType.Date:
                    if (udfDef.FormulaStyle)
                        imagePath = GetImagePath(Images.FormulaIcon);
                    else
                        imagePath = GetImagePath(Images.DateIcon);
                    break;
                case (int)UdfDef.FieldDataType.Numeric:
                    if (udfDef.FormulaStyle)
                        imagePath = GetImagePath(Images.FormulaIcon);
                    else
                        imagePath = GetImagePath(Images.NumericIcon);
                    break;
                case (int)UdfDef.FieldDataType.Formula:
                    imagePath = GetImagePath(Images.FormulaIcon);
                    break;
                default:
                    if (udfDef.FormulaStyle)
                        imagePath = GetImagePath(Images.FormulaIcon);
                    else
                        imagePath = GetImagePath(Images.AlphanumericIcon);
                    break;
            }
            return imagePath;
        }

        /// <summary>
        /// A page method callable from script, working only from the session; it returns null when
        /// the session has no master object.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string ReadUDFDescription(string Key)
        {
            string udfDescription = "";

            if (ValrariaSession.AbMaster == null)
            {
                udfDescription = null;
                return null;
            }

            //hard code the last 7 UDF keys for person entity because we don't know which UDFSetup
            //it belongs to a priori. Other UDF is read from corresponding UDF setup lists
            //In total, there are 8 UDF setup lists: Company, Contact, Campaign, Case, Opportunity, Promotion, CSTicket, HDTicket
            string loginString = HttpContext.Current.Session["loginString"].ToString();
            UdfAccess udf_access = ValrariaSession.AbMaster.CreateUdfAccess(loginString);
            // The readers are tried in this order: address book, case, opportunity, campaign,
            // user.
            ReadSomeUdfSetupList[] callbacks = {udf_access.ReadAbEntryUdfSetupList, 
                                      udf_access.ReadCSCaseUdfSetupList, udf_access.ReadOpportunityUdfSetupList, 
                                      udf_access.ReadCampaignUdfSetupList, 
                                      udf_access.ReadUserUdfSetupList };

            UdfSetupList setupList = null;
            int i = 0;
            string setupKey = "";
            // The key is placed inside a quoted search literal, so it may not contain a quote of its own
            if ((Key ?? "").IndexOf('"') < 0)
            {
                // For a key K the search text is KEY("K").
                string searchString = "KEY(\"" + Key + "\")";
                do
                {
                    // Reading stops at the first reader that returns any setup, for example a key
                    // found only among opportunity setups is looked up in the address book, case
                    // and opportunity lists, in that order; if none match, the last reader's empty
                    // list remains.
                    setupList = callbacks[i++](searchString, true);
                } while (i < callbacks.Length && setupList.Count == 0);

                if (setupList.Count > 0)
                {
                    // Only the first matching setup is used; when nothing matched, setupKey stays
                    // empty and the description is requested for an empty key.
                    setupKey = setupList[0].Key;
                }
            }

            udfDescription = udf_access.GetUdfSetupDescription(setupKey);
            if (udfDescription.Length > 0)
            {
                // Each double quote becomes \" so the description can sit inside a double-quoted
                // script string on the client.
                udfDescription = udfDescription.Replace("\"", "\\\"");
            }

            return udfDescription;
        }

        #region Web Form Designer generated code
        /// <summary>
        /// The empty InitializeComponent runs before base.OnInit so any control wiring would exist
        /// before the base class initializes the page.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
