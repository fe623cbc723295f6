/*
 * Moves a user-defined field or folder into another folder from the admin page. The move is
 * checked first: a mandatory field, or a folder holding mandatory fields, cannot enter a hidden
 * folder, folder nesting is capped at three levels, and duplicate names are refused. It then
 * stores the new parent and reloads the list. Small helper types hold page state, and the sort
 * helpers return sorted copies of data lists. A separate worker saves one setup through a
 * UdfAccess and reports progress and outcome in a session value.
 */
using System;
using System.Collections;
using Valraria.Data;
using System.Web.SessionState;
using System.Web.Services;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using RenvaZa.Comparers;
using RenvaZa;

namespace RenvaZa {
public partial class Content_UDFs : MaxAdminContentPage
{
    public enum TableID
    {
        AB_TABLE = 7,
        CS_TABLE = 32,
        CAMPAIGN_TABLE = 256,
        OPP_TABLE = 32768
    };

    private enum UdfMandatoryControlsType
    {
        Alphanumeric, Numeric, Date, Table
    };

    /// <summary>
    /// Groups the controls that make up one mandatory-option section, so the four kinds in
    /// UdfMandatoryControlsType can be handled alike.
    /// </summary>
    private class UdfMandatoryControls
    {
        public CheckBox Inactive;
        public RadioButtonList MandatoryOptions;
        public HiddenField SavedMandatoryOption;
        public Button InsertFieldForMandatoryCondition;
        public TextBox MandatoryFormulaText;
    };

    /// <summary>
    /// Copies the button's client ID and enabled flag when constructed; later changes to the button
    /// are not reflected here.
    /// </summary>
    private class ImageButtonsEnableStatus
    {
        public string ClientID;
        public bool Enabled;

        public ImageButtonsEnableStatus(Valraria.Web.UI.ImageLinkButton button)
        {
            ClientID = button.ClientID;
            Enabled = button.Enabled;
        }
    };

    /// <summary>
    /// Pairs a tree node with the collection of members shown under it and the name used for its
    /// items; nodes built by the text constructors only expand when selected.
    /// </summary>
    private class RootNode
    {
        public TreeNode Node;
        public CollectionBase MemberList;
        public string ItemName;

        public RootNode(string NodeText, string NodeValue, CollectionBase Members)
        {
            Node = new TreeNode(NodeText, NodeValue);
            Node.SelectAction = TreeNodeSelectAction.Expand;
            MemberList = Members;
            ItemName = NodeText;
        }

        /// <summary>
        /// Unlike the first constructor, the item name can differ from the node text.
        /// </summary>
        public RootNode(string NodeText, string NodeValue, CollectionBase Members, string ItemDisplayName)
        {
            Node = new TreeNode(NodeText, NodeValue);
            Node.SelectAction = TreeNodeSelectAction.Expand;
            MemberList = Members;
            ItemName = ItemDisplayName;
        }

        /// <summary>
        /// Wraps an existing node; ItemName stays null and the select action is left as the node
        /// already has it.
        /// </summary>
        public RootNode(TreeNode ExistingNode, CollectionBase Members)
        {
            Node = ExistingNode;
            MemberList = Members;
        }

        public RootNode()
        {
            Node = null;
            MemberList = null;
        }
    }


    /// <summary>
    /// Runs the checks in order and stops at the first failure, leaving the warning shown and the
    /// folder list focused; only after all pass is the setup written and the main panel restored.
    /// </summary>
    protected void UdfMoveToSubmitButton_Click(Object sender, EventArgs e)
    {

        UdfSetup oUdfSetup = GetCurrentUdfSetupFromSession();
        string strNewFolderKey = UdfMoveToFolder.SelectedValue;
        string strMandatoryOption = UdfMoveToMandatory.Value;
        bool isHiddenFolder = false;
        // Besides the path, this reports through the ref flag whether the target folder is hidden,
        // which the mandatory check below needs.
        string strNewPath = ReadUdfSetupParentFolder(strNewFolderKey, false, ref isHiddenFolder);


        // Validation code.
        if (strNewFolderKey != "" && 0 < strMandatoryOption.Length)
        {
            // "field" means the moved item is itself mandatory, "folder" that it contains
            // mandatory fields; both are refused only when the target is hidden.
            if (strMandatoryOption == "field")
            {
                if (isHiddenFolder)
                {
                    UdfMoveToWarning.Visible = true;
                    UdfMoveToWarning.Text = "A mandatory user-defined field cannot be moved into a hidden folder. " +
                                            "In order to move this user-defined field into a hidden folder you " +
                                            "must remove the mandatory option for this user-defined field.";

                    UdfMoveToFolder.Focus();

                    return;
                }
            }
            else if (strMandatoryOption == "folder")
            {
                if (isHiddenFolder)
                {
                    UdfMoveToWarning.Visible = true;
                    UdfMoveToWarning.Text = "This folder contains one or more mandatory fields.  In order to " +
                                            "move it into a hidden folder you must remove the mandatory option " +
                                            "from any user-defined fields it contains.";

                    UdfMoveToFolder.Focus();

                    return;
                }
            }
        }


        //Check the folder level,cannot over 3
        if (oUdfSetup.GetType().Equals(typeof(UdfSetupFolder)))
        {
            // Only folders are depth-checked, since moving a field adds no nesting; on failure the
            // warning is set inside IsFolderLevelOverLimit.
            if (IsFolderLevelOverLimit(oUdfSetup.Key, strNewPath))
            {
                return;
            }
        }
 

        // end of folder level check
        
        if (this.CheckForDuplicateUdfNameInFolder(strNewFolderKey, oUdfSetup.Name.ToString(), oUdfSetup.Key, 
                                                    UdfMoveToWarning, false))
        {
			UdfMoveToFolder.Focus();
            return;
        }

        // Reparenting happens on the in-memory setup from session, then WriteToDatabase persists
        // it.
        oUdfSetup.ParentFolder.Value = strNewFolderKey;
        oUdfSetup.AlternateSortValue.Value = "999999999999"; 
                
        this.WriteToDatabase(oUdfSetup, false, 
                             "", 
                             this.isSaaS,
                             -1,
                             "");
        HideAllPanels();
        MainUdfPanel.Visible = true;
        // Passing false here, unlike the cancel handler's true, is the only difference in how the
        // list is reloaded after a move.
        this.ReloadUdfListFromAnActivePanel(false);
    }

    /// <summary>
    /// Target depth is the number of non-empty segments in the backslash path, so a root path
    /// counts as 0. The moved folder adds one level plus its children's depth. Example: target
    /// "A\B" gives 2; a folder whose children depth is 1 gives 2; 2 + 2 = 4 &gt; 3, so it is
    /// rejected. With no subfolders, 2 + 1 = 3 passes.
    /// </summary>
    private bool IsFolderLevelOverLimit(string fromKey,string toPath)
    {
        bool retValue = false;        
        
        string[] pathArray = toPath.Split(new string[] { "\\"}, StringSplitOptions.RemoveEmptyEntries);
        int toLevel = pathArray.Length;

        int fromLevel = getSelectFolderChildrenDepth(fromKey);
        fromLevel += 1;


        if (fromLevel + toLevel > 3)
        {
            UdfMoveToWarning.Visible = true;
            UdfMoveToWarning.Text = m_StrResMgr.GetString(-1, "MSG_UDF_FOLDERLEVEL_OVERLIMIT", true);
            retValue = true;
        }
        else
        {
            // A passing check also hides any earlier warning so it does not linger.
            UdfMoveToWarning.Visible = false;
            UdfMoveToWarning.Text = "";
            retValue = false;
        }

        return retValue;
    }


    /// <summary>
    /// Leaves the setup unchanged, clears validation state and returns to the main list with
    /// breadcrumb rebuilt.
    /// </summary>
    protected void UdfMoveToCancelButton_Click(Object sender, EventArgs e)
    {
        this.ClearValidators();
        HideAllPanels();
        this.MainUdfPanel.Visible = true;
        this.WriteSubTitleBreadCrumb();
        this.ReloadUdfListFromAnActivePanel(true);
    }

    /// <summary>
    /// The three sort helpers share one pattern: copy the items into an ArrayList, sort it with a
    /// type-specific comparer, and rebuild a new list, so the input list keeps its order.
    /// ArrayList.Sort is not stable, so items the comparer treats as equal may change relative
    /// order.
    /// </summary>
    private OptionList SortOptionList(OptionList oList)
    {
        ArrayList myArrayList = new ArrayList(oList);

        myArrayList.Sort(new OptionsComparer());

        OptionList oRetVal = new OptionList();

        foreach (Option listItem in myArrayList)
        {
            oRetVal.Add(listItem);
        }

        return oRetVal;
    }

    private UdfSetupList SortUdfSetupList(UdfSetupList oList)
    {
        ArrayList myArrayList = new ArrayList(oList);

        myArrayList.Sort(new UdfSetupComparer());

        UdfSetupList oRetVal = new UdfSetupList();

        foreach (UdfSetup listItem in myArrayList)
        {
            oRetVal.Add(listItem);
        }

        return oRetVal;
    }

    private UdfSetupTableItemList SortUdfSetupItemList(UdfSetupTableItemList oList)
    {
        ArrayList myArrayList = new ArrayList(oList);

        myArrayList.Sort(new UdfSetupTableItemComparer());

        UdfSetupTableItemList oRetVal = new UdfSetupTableItemList();

        foreach (UdfSetupTableItem listItem in myArrayList)
        {
            oRetVal.Add(listItem);
        }

        return oRetVal;
    }

    protected string strLoadingWait = "";

}

/// <summary>
/// Holds everything one save needs, taken from the caller at construction, so DoSave works only
/// from these fields and the session passed in.
/// </summary>
public class UdfSaveWorkerClass
{
    // Constructor 
    public UdfSaveWorkerClass(System.Web.SessionState.HttpSessionState session,
                                 AddressBookMaster AbMaster,
                                 string LoginString,
                                 UdfSetup CurrentUdfSetup,
                                 string strDescription,
                                 bool isNew,
                                 string newFormula
                             )
    {
        this.Session = session;
        this.m_AbMaster = AbMaster;
        this.m_LoginString = LoginString;
        this.currentUdfSetup = CurrentUdfSetup;
        this.sDescription = strDescription;
        // The resource manager is taken from the session under "StringResourceManager" and is used
        // only to build the error text in DoSave.
        this.strResMgr = (StrResourceMgr)Session["StringResourceManager"];
        this.isNew = isNew;
        this.newFormula = newFormula;

        // The data access object is created once per worker and shared by DoSave,
        // MoveUpNewUDFSetup and ReadUdfSetup.
        uac = m_AbMaster.CreateUdfAccess(m_LoginString);
    }


    public void DoSave()
    {
     

         try
         {

            // The session value moves from "save_pressed" to "true" on success or to an error
            // message on failure, so whatever reads it later can tell which stage was reached.
            Session["__max_formual_udf_saved__"] = "save_pressed";

            // An existing setup is always updated; a new one is written only when a formula was
            // supplied.
            if (!isNew || newFormula.Length > 0)
            {
                if (isNew)
                    //this is for a new createion
                {
                    // Only the three formula setup types receive the new formula; any other type
                    // is saved as it is.
                    if (this.currentUdfSetup is UdfSetupAlphanumericFormula)
                    {
                        ((UdfSetupAlphanumericFormula)this.currentUdfSetup).Formula.Value = newFormula;
                    }
                    else if (this.currentUdfSetup is UdfSetupDateFormula)
                    {
                        ((UdfSetupDateFormula)this.currentUdfSetup).Formula.Value = newFormula;
                    }
                    else if (this.currentUdfSetup is UdfSetupNumericFormula)
                    {
                        ((UdfSetupNumericFormula)this.currentUdfSetup).Formula.Value = newFormula;
                    }

                }

                uac.UdfSetupUpdate(this.currentUdfSetup);

            }
         
            Session["__max_formual_udf_saved__"] = true.ToString().ToLower();
        }
        catch(Exception e)
        {
            // Any exception from the update is caught and turned into the resource message
            // followed by the exception text, stored where the success flag would go.
            string errorMsg = strResMgr.GetString( -1,  "MSG_UDF_UNABLE_WRITE_TO_DB", true) + e.Message;
            Session["__max_formual_udf_saved__"] = errorMsg;
        }

   }



    /// <summary>
    /// Does nothing unless both setups exist and have non-empty sort values. If the selected item
    /// is a folder, the new setup is moved up once per item the data layer counts in its folder.
    /// Otherwise it is moved up one step at a time, rereading its sort value after each move, until
    /// it is no greater than the selected one, then moved down once. Example: new 50, selected 30,
    /// it rises until its value is at most 30, then drops one place.
    /// </summary>
    private void MoveUpNewUDFSetup(UdfSetup newSetup, UdfSetup selectedSetup)
    {
            
        if ( newSetup != null  
             && newSetup.AlternateSortValue.Value != ""
             && selectedSetup != null
             && selectedSetup.AlternateSortValue.Value != ""
            ) {    
               long newUdfSetupAlternateSortValue = Convert.ToInt64(newSetup.AlternateSortValue.Value);
               long selectedUdfSetupAlternateSortValue = Convert.ToInt64(selectedSetup.AlternateSortValue.Value);
               
               if (selectedSetup.GetType().Equals(typeof(UdfSetupFolder))) {
               int shiftStep = uac.GetNumberOfUdfSetupInTheSameFolder(newSetup);
               // move up such number of steps.

               for (int i = 0; i < shiftStep; i++) {
                 uac.UdfSetupMoveUp(newSetup.Key);  
               }
               // Returning here skips the final move down, which applies only to the non-folder
               // branch.
               return;
               } else {                         
                while (newUdfSetupAlternateSortValue > selectedUdfSetupAlternateSortValue)
                {
                    uac.UdfSetupMoveUp(newSetup.Key);
                    UdfSetup freshNewUdfSetup = new UdfSetup();

                    freshNewUdfSetup = this.ReadUdfSetup(newSetup.Key);

                    newUdfSetupAlternateSortValue = Convert.ToInt64(freshNewUdfSetup.AlternateSortValue.Value);   

                }
               }
             

                uac.UdfSetupMoveDown(newSetup.Key);

            }
    
    }


       /// <summary>
       /// Chooses the read method from the session value "UdfClient" (AB, OPP, CS, CAM or USER),
       /// queries by the key wrapped with MxSearchString.MakeKEY and takes the first result. An
       /// unknown client, a missing session value, an empty result or any other exception all yield
       /// null.
       /// </summary>
       private UdfSetup ReadUdfSetup(string udfSetupKey)
       {
           UdfAccess accessOne = uac;
           UdfSetup      udf       = null;

           try {
             if (Session["UdfClient"].ToString().CompareTo("AB") == 0) {
                UdfSetupList uList = accessOne.ReadAbEntryUdfSetupList(MxSearchString.MakeKEY(udfSetupKey));
                udf = uList[0];
             } else if (Session["UdfClient"].ToString().CompareTo("OPP") == 0) {
               UdfSetupList uList = accessOne.ReadOpportunityUdfSetupList(MxSearchString.MakeKEY(udfSetupKey));
                udf = uList[0];
             } else if (Session["UdfClient"].ToString().CompareTo("CS") == 0) {
                UdfSetupList uList = accessOne.ReadCSCaseUdfSetupList(MxSearchString.MakeKEY(udfSetupKey));
                udf = uList[0];
             } else if (Session["UdfClient"].ToString().CompareTo("CAM") == 0) {
                UdfSetupList uList = accessOne.ReadCampaignUdfSetupList(MxSearchString.MakeKEY(udfSetupKey));
                udf = uList[0];
             } else if (Session["UdfClient"].ToString().CompareTo("USER") == 0) {
                UdfSetupList uList = accessOne.ReadUserUdfSetupList(MxSearchString.MakeKEY(udfSetupKey));
                udf = uList[0];
             }
        }  catch {}

        return udf;

}


    

    /// <summary>
    /// Kept as a field because the worker is given the session at construction rather than reading
    /// one from a page.
    /// </summary>
    private System.Web.SessionState.HttpSessionState Session;
    
    private AddressBookMaster m_AbMaster;
    private string m_LoginString;
    private UdfSetup currentUdfSetup;
    private string sDescription;
    StrResourceMgr strResMgr;
    private bool isNew;
    private string newFormula;
    private UdfAccess uac;
    
}
}
