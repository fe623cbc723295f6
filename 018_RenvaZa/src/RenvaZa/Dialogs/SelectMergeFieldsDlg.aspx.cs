/*
 * Serves a dialog that lets the user pick a merge field from a list shown in an embedded frame.
 * OnInit fills the localized strings, then Page_Load checks the login session, wires the buttons
 * to client script and reads the owner type, target and entry key from the query string. On the
 * first request it builds the owner-type choices and the frame. On later postbacks the frame is
 * rebuilt for the owner type picked in the radio list. Each value passed to the frame is
 * URL-encoded, and the whole address is attribute-encoded.
 */
using System;
using System.Text;
using System.Resources;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using RenvaZa.Controls;

namespace RenvaZa.Dialogs
{
	public partial class SelectMergeFieldsDlg : System.Web.UI.Page
	{
		#region variables

		/// <summary>
		/// Null when the session has no resource manager; later methods call it without a null
		/// check.
		/// </summary>
		private StrResourceMgr m_StrResMgr;
		protected string interfaceStringDialogTitle					= "";
		protected string interfaceStringAvailableFld				= "";
		protected string interfaceStringSelFld						= "";
		protected string interfaceStringDuplicateKeyfield			= "";
		protected string interfaceStringSearchField					= "";

		/// <summary>
		/// Set from the query string by SetOwnerType and SetABEntryKey on every request, before
		/// they are used to build the frame address.
		/// </summary>
		public string m_sTarg										= "";
		public int m_iOwnerType										= 0;
		public string abEntryKey									= "";

		#endregion

		#region set interface strings

		private void SetInterfaceStrings()
		{
			m_StrResMgr = ( StrResourceMgr )Session[ "StringResourceManager" ];
			if ( m_StrResMgr == null )
			{
				return;
			}

			interfaceStringDialogTitle = m_StrResMgr.GetString( -1, "GEN_SEL_MERGE_FLD_DIALOG_TITLE", true );

			title.InnerText = m_StrResMgr.GetString( -1, "FLD_SEL_MERGE_AVAILABLE_FLD", true );
			interfaceStringSelFld = m_StrResMgr.GetString( -1, "FLD_SEL_MERGE_FLD_SEL_FLD", true );
			interfaceStringDuplicateKeyfield = m_StrResMgr.GetString( -1, "MSG_DUPLICATE_KEYFIELD", true );
			interfaceStringSearchField = m_StrResMgr.GetString( -1, "GEN_SEARCH_FIELD", true );
			
			OkButton.Text = m_StrResMgr.GetString( -1, "GEN_DIALOG_INSERT", true );
			CancelButton.Text = m_StrResMgr.GetString( -1, "GEN_DIALOG_CLOSE", true );
			// Runs the page's binding expressions, so anything bound to the interface strings sees
			// the localized values.
			this.DataBind();
		}

		#endregion

		#region Form handling

		protected void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				// A missing login entry makes ToString throw, and the catch turns that into a
				// client script that alerts, sets a fixed return value for the opener and closes
				// the window.
				string sLogin = Session["loginString"].ToString();
			}
			catch
			{
				string s = @"
                        alert('The session has expired. You must log out and log in again to continue.'); 
						window.returnValue = 'sesExp888';
						window.close();
					";

				Page.ClientScript.RegisterClientScriptBlock(GetType(), "sessionexp", s, true);

				return;
			}

			// Returning false from the OK handler stops the button's postback, leaving submission
			// to doSubmit.
			OkButton.Attributes.Add("onclick", "doSubmit();return false;");
			CancelButton.Attributes.Add("onclick", "doCancel();");

			// Must run before LoadMergeFieldList, which reads m_sTarg, m_iOwnerType and
			// abEntryKey.
			SetOwnerType();
			SetABEntryKey();

			if ( !IsPostBack )
			{
				bool bOpenedFromKF = Request.QueryString[ "openedFromKF" ] != null && Request.QueryString[ "openedFromKF" ] == "true";
				bool bIsModify = Request.QueryString[ "IsModify" ] != null && Request.QueryString[ "IsModify" ] == "true";
				hidOpenedFrom.Value = bOpenedFromKF.ToString().ToLower();
				hidIsModify.Value = bIsModify.ToString().ToLower();
				
				PopulateOwnerTypeRadioButtonList();
				LoadMergeFieldList( m_iOwnerType.ToString(), abEntryKey );
				if ( bIsModify )
				{
					OkButton.Text = m_StrResMgr.GetString( -1, "GEN_TXT_CHANGE", true );
				}
			}
			else
			{
				// Controls added in code are not kept across postbacks, so the frame is added
				// again here, using the owner type now picked in the radio list.
				if ( rblOwnerType.Visible )
				{
					LoadMergeFieldList( rblOwnerType.SelectedValue, abEntryKey );
				}
			}

			SetDefaultButton( OkButton.ID );
		}

		public void SetDefaultButton( string ControlID )
		{
			String script = string.Format( "submitButton = document.getElementById (\"{0}\" );", ControlID );

			Controls.Add( new LiteralControl( SessionVars.ScriptEnclose( script ) ) );
		}

		#endregion

		private void SetOwnerType()
		{
			if ( Request.QueryString[ "ownertype" ] != null )
			{
				try
				{
					// Any value that is not an integer, such as ownertype=abc, falls back to 0, as
					// does a missing parameter.
					m_iOwnerType = int.Parse( Request.QueryString[ "ownertype" ].ToString() );

				}
				catch ( Exception )
				{
					m_iOwnerType = 0;
				}
			}
			else
			{
				m_iOwnerType = 0;
			}

			if ( Request.QueryString[ "targ" ] != null )
			{
				try
				{
					m_sTarg = Request.QueryString[ "targ" ].ToString();

				}
				catch ( Exception )
				{
					m_sTarg = "";
				}
			}
			else
			{
				m_sTarg = "";
			}

		}

		private void SetABEntryKey()
		{
			if ( Request.QueryString[ "ownertype" ] != null )
			{
				try
				{					
					abEntryKey = Request.QueryString[ "abentrykey" ].ToString();

				}
				catch ( Exception )
				{
					abEntryKey = "";
				}
			}
			else
			{
				abEntryKey = "";
			}

		}

		private void PopulateOwnerTypeRadioButtonList()
		{
			// The owner-type choice is made visible only when an entry key was given.
			if ( !String.IsNullOrEmpty(abEntryKey) )
			{
				rblOwnerType.Visible = true;

				rblOwnerType.Items.Clear();
				rblOwnerType.Items.Add( new ListItem( m_StrResMgr.GetString( -1, "GEN_MERGE_FIELD_OWNER_TYPE_ABENTRY", true ), "1" ) );
				rblOwnerType.Items.Add( new ListItem( m_StrResMgr.GetString( -1, "GEN_MERGE_FIELD_OWNER_TYPE_CSCASE", true ), "3" ) );
				rblOwnerType.Items.Add( new ListItem( m_StrResMgr.GetString( -1, "GEN_MERGE_FIELD_OWNER_TYPE_OPP", true ), "2" ) );

				// Selects the item whose value equals the owner type; for an owner type that
				// matches none, such as 0, nothing is selected and SelectedValue is empty on
				// postback.
				foreach ( ListItem li in rblOwnerType.Items )
				{
					if ( li.Value == m_iOwnerType.ToString() )
					{
						li.Selected = true;
						return;
					}
				}
			}
		}

		private void LoadMergeFieldList( string ownerType, string abEntryKey )
		{
			// The key-field flags are read again from the query string because this method also
			// runs on postbacks.
			bool bOpenedFromKF = Request.QueryString[ "openedFromKF" ] != null && Request.QueryString[ "openedFromKF" ] == "true";
			if ( bOpenedFromKF )
			{
				hidForKeyField.Value = "true";
				title.InnerText = m_StrResMgr.GetString( -1, "GEN_ADD_KEY_FIELD_DIALOG_TITLE", true );
				if ( Request.QueryString[ "IsModify" ] != null && Request.QueryString[ "IsModify" ] == "true" )
				{
					title.InnerText = m_StrResMgr.GetString( -1, "GEN_MODIFY_KEY_FIELD_DIALOG_TITLE", true );
				}
			}

			// Each part is URL-encoded so a value holding & or = cannot split into extra
			// parameters; for example, a targ of a&b becomes a%26b.
			string sUrl = "MergeFieldList.aspx?targ=" + HttpUtility.UrlEncode( m_sTarg ) + "&ownertype=" + HttpUtility.UrlEncode( ownerType ) + "&abentrykey=" + HttpUtility.UrlEncode( abEntryKey );
			if ( bOpenedFromKF )
			{
				sUrl += "&openedFromKF=true";

				if ( Request.QueryString[ "abEntryType" ] != null && Request.QueryString[ "abEntryType" ].Length > 0 )
				{
					sUrl = sUrl + "&abEntryType=" + HttpUtility.UrlEncode( Request.QueryString[ "abEntryType" ].ToString() );
				}

				if ( Request.QueryString[ "isDefaultList" ] != null && Request.QueryString[ "isDefaultList" ].Length > 0 )
				{
					sUrl = sUrl + "&isDefaultList=" + HttpUtility.UrlEncode( Request.QueryString[ "isDefaultList" ].ToString() );
				}
			}

			// The address is attribute-encoded as well, since it is placed inside a double-quoted
			// src attribute.
			string sHtml = "<iframe id='iframeMergeFieldList' src=\"" + HttpUtility.HtmlAttributeEncode( sUrl );

			IFramePlaceHolder.Controls.Add( new LiteralControl( sHtml + "\" width=\"100%\" height=\"405px\" style='margin-top:4px;'></iframe>" ) );
		}

		#region Web Form Designer generated code

		protected override void OnInit( EventArgs e )
		{
			// The interface strings are set before InitializeComponent and base.OnInit, so they
			// are set only when the "StringResourceManager" session entry exists already at init,
			// before Page_Load checks the session.
			SetInterfaceStrings();
			InitializeComponent();
			base.OnInit( e );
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
