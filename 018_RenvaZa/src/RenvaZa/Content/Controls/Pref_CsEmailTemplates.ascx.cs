/*
 * Lists notification email templates for either customers or users in a grid and lets the user
 * pick one by clicking a row in the browser. A client script, registered on every load, stores the
 * clicked row's key, name and element id in three hidden fields and moves the highlight;
 * GetCurrentEmailTemplate later rebuilds a template object from those fields on the server.
 * LoadEmailTemplates must run first, since it records which list was bound and clears any earlier
 * selection.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Collections.Generic;
using System.Data;

using Valraria.Data;

namespace RenvaZa.Content.Controls
{
    public class Pref_CsEmailTemplates : System.Web.UI.UserControl
    {
        protected HiddenField hdfForCustomer;
        protected HiddenField hdfCurrentTempKey;
        protected HiddenField hdfCurrentTempId;
        protected HiddenField hdfCurrentTempName;
        protected GridView gdvTemplates;

        protected AddressBookMaster AbMaster
        {
            get { return Valraria.Web.ValrariaSession.AbMaster; }
        }

        protected string LoginString
        {
            get
            {
                return Session["loginString"] as string;
            }
        }

        protected StrResourceMgr StrResMgr
        {
            get { return (StrResourceMgr)Session["StringResourceManager"]; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (StrResMgr == null) return;    //get out because we haven't logged in yet

            if (!IsPostBack)
            {
                gdvTemplates.Columns[0].HeaderText = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_COL_TEMP_NAME", true);
                gdvTemplates.Columns[1].HeaderText = StrResMgr.GetString(-1, "FLD_PREF_CS_NOTI_COL_TEMP_TYPE", true);
            }

            // to add script
            string sClientScript = "function gridrow_click(curKeyCtrlId, curKey, curNameCtrlId, curName, curIdCtrlId, curId) {   \n" +
                "if ($get(curIdCtrlId).value !== '') {     \n" +
                "$get($get(curIdCtrlId).value).style.backgroundColor = ''; \n" +
                "}; \n" +
                "$get(curKeyCtrlId).value = curKey;   \n" +
                "$get(curIdCtrlId).value = curId;   \n" +
                "$get(curNameCtrlId).value = curName;   \n" +
                "$get(curId).style.backgroundColor = '#C0FFC0'; }";
            // The block is registered under this type and the key "RowClick", so the page gets it
            // once even when several instances of the control run.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "RowClick", sClientScript, true);
        }


        public void LoadEmailTemplates(bool forCustomer)
        {
            CSCaseAccess csca = AbMaster.CreateCSCaseAccess(LoginString);
            List<CSCase.NotificationEmailTemplate> templates;
            if (forCustomer)
                templates = csca.GetCustomerEmailTemplateList();
            else
                templates = csca.GetUserEmailTemplateList();

            foreach (CSCase.NotificationEmailTemplate temp in templates)
            {
                // Names are HTML-encoded in the template objects themselves before binding.
                temp.Name = Server.HtmlEncode(temp.Name);
            }

            gdvTemplates.DataSource = templates;
            gdvTemplates.DataBind();

            hdfForCustomer.Value = forCustomer.ToString();
            // Clearing the selection fields makes GetCurrentEmailTemplate return null until a row
            // is clicked.
            hdfCurrentTempKey.Value = hdfCurrentTempId.Value = hdfCurrentTempName.Value = "";
        }

        public CSCase.NotificationEmailTemplate GetCurrentEmailTemplate()
        {
            // This parse runs before the key check, so hdfForCustomer must hold "True" or "False"
            // from LoadEmailTemplates; an empty value makes Convert.ToBoolean throw.
            bool forUser = !Convert.ToBoolean(hdfForCustomer.Value);
            if (string.IsNullOrEmpty(hdfCurrentTempKey.Value))
                return null;
            else
                return new CSCase.NotificationEmailTemplate(hdfCurrentTempKey.Value, hdfCurrentTempName.Value, forUser);
        }

        protected void gdvTemplates_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // add the attribute
                string key = ((HiddenField)e.Row.FindControl("hfdTempKey")).Value;
                // The row id is the key with '/', '\' and '=' replaced by 'A', so "ab/c=" becomes
                // "abAcA"; the same id goes on the row and into the script call, which uses it to
                // find and highlight the row.
                string id = key.Replace('/', 'A').Replace('\\', 'A').Replace('=', 'A');
                // Key and name are JavaScript-string encoded because they are placed inside
                // single-quoted arguments of the onclick handler.
                e.Row.Attributes["onclick"] = string.Format("gridrow_click('{0}', '{1}', '{2}', '{3}', '{4}', '{5}');", hdfCurrentTempKey.ClientID, HttpUtility.JavaScriptStringEncode(key), hdfCurrentTempName.ClientID,
                       HttpUtility.JavaScriptStringEncode(((Label)e.Row.FindControl("hdfTempName")).Text), hdfCurrentTempId.ClientID, id);
                e.Row.Attributes["id"] = id;
                e.Row.Style["cursor"] = "pointer";
            }
        }
    }
}
