/*
 * Edits a stored duplicate-checking rule for address-book entries. The controls are a master
 * checkbox, a partial-match checkbox, a user dropdown and three match lists, each holding up to
 * three field dropdowns, with one list shown at a time. On the first load, Page_Load localizes the
 * labels, fills every dropdown from option lists and calls LoadSettings. LoadSettings copies the
 * rule into the controls and then reapplies Mode. The Mode setter and the selection handlers share
 * one cascade: a field left at index 0 disables and resets the fields after it, and list 1's first
 * field at index 0 also empties the later lists. SaveSettings copies the controls back into the
 * rule and writes it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valraria.Data;
using Valraria.Web;
using RenvaZa.Controls;

namespace RenvaZa.Content.Controls
{
	public partial class Pref_AbDupCheck : UserControl
	{
		/// <summary>
		/// These read session or shared state on each access and are not cached; StrResMgr is null
		/// when the session has no resource manager.
		/// </summary>
		protected AddressBookMaster AbMaster		{ get { return ValrariaSession.AbMaster; } }
		protected string LoginString				{ get { return Session[ "loginString" ] as string; } }
		protected StrResourceMgr StrResMgr			{ get { return ( StrResourceMgr )Session[ "StringResourceManager" ]; } }

		/// <summary>
		/// The mode is kept as the enum name in a hidden field so it survives postbacks; the getter
		/// parses that name, so a hidden field without a valid name makes it throw.
		/// </summary>
		public PageState Mode
		{
			get { return (PageState)Enum.Parse( typeof( PageState ), hdfCtrlMode.Value ); }
			set
			{
				hdfCtrlMode.Value = Enum.GetName( typeof( PageState ), value );

				// Only Modify mode lets the master checkbox change; the other inputs are editable
				// only in Modify mode with checking turned on, while View mode switches the
				// dropdowns to their view rendering.
				ckCheckDups.Enabled = value == PageState.Modify ;
				ddlDupList.Enabled = ckCheckDups.Checked;
				ddlDupList.ViewMode = value == PageState.View;
				ddlList1_1stField.ViewMode = ddlList1_2ndField.ViewMode = ddlList1_3rdField.ViewMode = ddlList2_1stField.ViewMode = ddlList2_2ndField.ViewMode = ddlList2_3rdField.ViewMode = ddlList3_1stField.ViewMode = ddlList3_2ndField.ViewMode = ddlList3_3rdField.ViewMode = value == PageState.View;
				ddlList1_1stField.Enabled = ddlList1_2ndField.Enabled = ddlList1_3rdField.Enabled = ddlList2_1stField.Enabled = ddlList2_2ndField.Enabled = ddlList2_3rdField.Enabled = ddlList3_1stField.Enabled = ddlList3_2ndField.Enabled = ddlList3_3rdField.Enabled = value == PageState.Modify && ckCheckDups.Checked;
				// The handlers ignore their arguments, so calling them with nulls reapplies the
				// cascade: for example, with list 1's second field at index 0, the third field is
				// disabled and reset to index 0.
				ddlList1_1stField_SelectedIndexChanged( null, null );
				ddlList1_2ndField_SelectedIndexChanged( null, null );
				ddlList2_1stField_SelectedIndexChanged( null, null );
				ddlList2_2ndField_SelectedIndexChanged( null, null );
				ddlList3_1stField_SelectedIndexChanged( null, null );
				ddlList3_2ndField_SelectedIndexChanged( null, null );
				ddlDupEnteredBy.ViewMode = value == PageState.View;
				ckAllowPartialMatch.Enabled = ddlDupEnteredBy.Enabled = value == PageState.Modify && ckCheckDups.Checked;
			}

		}

		protected void Page_Load( object sender, EventArgs e )
		{
			// Without a resource manager in session nothing is filled or loaded, and the message
			// area is not reset on this request.
			var strResMgr = ( StrResourceMgr )Session[ "StringResourceManager" ];
			if ( strResMgr == null )
				return;

			// Controls keep their items and selections in view state across postbacks, so filling
			// and loading happen only on the first request.
			if ( !IsPostBack )
			{	// Localization

				// The checkbox's own text is blanked and a separate label carries it; pointing the
				// label's for attribute at the checkbox's client ID lets a click on the text
				// toggle the box.
				ckCheckDups.Text = "";
				lblCheckDupsText.InnerText = strResMgr.GetString( -1, "GEN_PREF_FOR_AB_DUPCHK_CHECKDUP", false );
				lblCheckDupsText.Attributes[ "for" ] = ckCheckDups.ClientID;

				lblDupList.Text = strResMgr.GetFieldLabel( -1, "GEN_PREF_FOR_AB_DUPCHK_DUPCHKLIST" );
				lblFldToMatchs.Text = strResMgr.GetString( -1, "GEN_PREF_FOR_AB_DUPCHK_FLD_TO_MATCH", true );
				lblList1_1stField.Text = lblList2_1stField.Text = lblList3_1stField.Text = strResMgr.GetString( -1, "GEN_PREF_FOR_AB_DUPCHK_1ST_MATCH", true );
				lblList1_2ndField.Text = lblList2_2ndField.Text = lblList3_2ndField.Text = strResMgr.GetString( -1, "GEN_PREF_FOR_AB_DUPCHK_2ND_MATCH", true );
				lblList1_3rdField.Text = lblList2_3rdField.Text = lblList3_3rdField.Text = strResMgr.GetString( -1, "GEN_PREF_FOR_AB_DUPCHK_3RD_MATCH", true );

				ckAllowPartialMatch.Text = "";
				lblAllowPartialMatchText.InnerText = strResMgr.GetString( -1, "GEN_PREF_FOR_AB_DUPCHK_ALLOW_PARTIAL_MATCH", true );
				lblAllowPartialMatchText.Attributes[ "for" ] = ckAllowPartialMatch.ClientID;

				lblDupEnterBy.Text = strResMgr.GetFieldLabel( -1, "GEN_PREF_FOR_AB_DUPCHK_DUP_ENTERBY" );

				// Values 1 to 3 stand for the three lists; ddlDupList_SelectedIndexChanged uses
				// the selected index to pick the matching view.
				ddlDupList.Items.Add( new ListItem( strResMgr.GetString( -1, "GEN_AB_DUP_CHKLIST_1_NAME", true ), "1" ) );
				ddlDupList.Items.Add( new ListItem( strResMgr.GetString( -1, "GEN_AB_DUP_CHKLIST_2_NAME", true ), "2" ) );
				ddlDupList.Items.Add( new ListItem( strResMgr.GetString( -1, "GEN_AB_DUP_CHKLIST_3_NAME", true ), "3" ) );

				// All nine field dropdowns are filled from this one option list, read once.
				OptionList optionList = AbMaster.CreateOptionAccess( LoginString ).ReadList( OptionListType.ABDupCheckingMatchFields );
				PopulateMatchFields( ddlList1_1stField, optionList, strResMgr );
				PopulateMatchFields( ddlList1_2ndField, optionList, strResMgr );
				PopulateMatchFields( ddlList1_3rdField, optionList, strResMgr );
				PopulateMatchFields( ddlList2_1stField, optionList, strResMgr );
				PopulateMatchFields( ddlList2_2ndField, optionList, strResMgr );
				PopulateMatchFields( ddlList2_3rdField, optionList, strResMgr );
				PopulateMatchFields( ddlList3_1stField, optionList, strResMgr );
				PopulateMatchFields( ddlList3_2ndField, optionList, strResMgr );
				PopulateMatchFields( ddlList3_3rdField, optionList, strResMgr );

				OptionList modifierOptionList = AbMaster.CreateOptionAccess( LoginString ).ReadList( OptionListType.ABDupCheckingModifierField, "", "", -1, false );
				// The key for the "*" user id marks the all-users entry and an empty value marks
				// the none entry; every other option keeps its own display text.
				String userAll = User.GetUserKeyFromId( "*" );
				foreach ( Option op in modifierOptionList )
				{
					String text = op.DisplayValue;
					String value = op.FieldValue;
					if ( value == "" )
						text = strResMgr.GetString( -1, "GEN_PREF_NONE", true );
					else if ( value == userAll )
						text = strResMgr.GetString( -1, "GEN_PREF_ALL_USERS", true );

					ddlDupEnteredBy.Items.Add( new ListItem( text, value ) );
				}

				// LoadSettings runs after the lists are filled, since selecting a stored value
				// needs the items present.
				LoadSettings();
			}
			// This is hidden at the start of every request that passes the resource check; event
			// handlers run after Page_Load, so a message they show still appears in that response.
			divMessage.Visible = false;
			divMessage.InnerText = "";
		}

		/// <summary>
		/// The bound items are cleared at once and rebuilt so each known code, the empty one and
		/// "1" to "7", gets localized text; any other code keeps the option's DisplayValue.
		/// </summary>
		private void PopulateMatchFields( DropDownListEx ddlFields, OptionList opList, StrResourceMgr strResMgr )
		{
			ddlFields.DataTextField = "DisplayValue"; 
			ddlFields.DataValueField = "FieldValue";
			ddlFields.DataSource = opList;
			ddlFields.DataBind();

			ddlFields.Items.Clear();
			foreach ( Option op in opList )
			{
				String value = op.FieldValue;
				String text = op.DisplayValue;
				switch ( value )
				{
					case "":
						text = strResMgr.GetString( -1, "GEN_AB_DUP_MATCH_FIELD_NONE", true );
						break;
					case "1":
						text = strResMgr.GetString( -1, "GEN_AB_DUP_MATCH_FIELD_NAME", true );
						break;
					case "2":
						text = strResMgr.GetString( -1, "GEN_AB_DUP_MATCH_FIELD_CITY", true );
						break;
					case "3":
						text = strResMgr.GetString( -1, "GEN_AB_DUP_MATCH_FIELD_PROV", true );
						break;
					case "4":
						text = strResMgr.GetString( -1, "GEN_AB_DUP_MATCH_FIELD_ZIP", true );
						break;
					case "5":
						text = strResMgr.GetString( -1, "GEN_AB_DUP_MATCH_FIELD_NAME_FOR_IND", true );
						break;
					case "6":
						text = strResMgr.GetString( -1, "GEN_AB_DUP_MATCH_FIELD_ALLPHONE", true );
						break;
					case "7":
						text = strResMgr.GetString( -1, "GEN_AB_DUP_MATCH_FIELD_ALLEMAIL", true );
						break;
				}
				ddlFields.Items.Add( new ListItem( text, value ) );
			}
		}

		/// <summary>
		/// Reads the stored rule first and changes only these fields, so the other parts of the
		/// rule keep their stored values; always returns true.
		/// </summary>
		public Boolean SaveSettings()
		{
			AbEntryAccess entryAccess = AbMaster.CreateAbEntryAccess( LoginString );
			var dupCheckingRule = entryAccess.ReadDuplicateCheckingRule();

			dupCheckingRule.Enabled = ckCheckDups.Checked;
			dupCheckingRule.AllowPartialMatch = ckAllowPartialMatch.Checked;
			dupCheckingRule.OverwriteUser = ddlDupEnteredBy.SelectedValue;

			SaveMatchList( dupCheckingRule.DuplicateCheckList1, ddlList1_1stField, ddlList1_2ndField, ddlList1_3rdField );
			SaveMatchList( dupCheckingRule.DuplicateCheckList2, ddlList2_1stField, ddlList2_2ndField, ddlList2_3rdField );
			SaveMatchList( dupCheckingRule.DuplicateCheckList3, ddlList3_1stField, ddlList3_2ndField, ddlList3_3rdField );

			entryAccess.UpdateDuplicateCheckingRule( dupCheckingRule );

			return true;
		}

		/// <summary>
		/// Copies the three selected values, in order, into the list's first, second and third
		/// field codes; LoadMatchList does the reverse.
		/// </summary>
		public void SaveMatchList( AbDuplicateCheckingRule.AbDupCheckList list, DropDownListEx ddl1stField, DropDownListEx ddl2ndField, DropDownListEx ddl3rdField )
		{
			list.FirstFieldCode = ddl1stField.SelectedValue;
			list.SecondFieldCode = ddl2ndField.SelectedValue;
			list.ThirdFieldCode = ddl3rdField.SelectedValue;
		}

		public Boolean LoadSettings()
		{
			AbDuplicateCheckingRule rule;
			AbEntryAccess entryAccess = AbMaster.CreateAbEntryAccess( LoginString );
			rule = entryAccess.ReadDuplicateCheckingRule();

			ckCheckDups.Checked = rule.Enabled;
			ckAllowPartialMatch.Checked = rule.AllowPartialMatch;
			ddlDupEnteredBy.SelectedValue = rule.OverwriteUser;

			LoadMatchList( rule.DuplicateCheckList1, ddlList1_1stField, ddlList1_2ndField, ddlList1_3rdField );
			LoadMatchList( rule.DuplicateCheckList2, ddlList2_1stField, ddlList2_2ndField, ddlList2_3rdField );
			LoadMatchList( rule.DuplicateCheckList3, ddlList3_1stField, ddlList3_2ndField, ddlList3_3rdField );

			// Assigning Mode to itself reruns the setter, so the enabled and view states and the
			// cascade follow the values just loaded; this needs the hidden field to hold a mode
			// name already.
			Mode = Mode;
			return true;
		}

		public void LoadMatchList( AbDuplicateCheckingRule.AbDupCheckList list, DropDownListEx ddl1stField, DropDownListEx ddl2ndField, DropDownListEx ddl3rdField )
		{
			ddl1stField.SelectedValue = list.FirstFieldCode;
			ddl2ndField.SelectedValue = list.SecondFieldCode;
			ddl3rdField.SelectedValue = list.ThirdFieldCode;
		}

		protected void ckCheckDups_CheckedChanged( object sender, EventArgs e )
		{
			// Same enable rule as the Mode setter, but here ddlDupList also joins the
			// Modify-and-checked condition.
			ckAllowPartialMatch.Enabled = ddlDupEnteredBy.Enabled = ddlDupList.Enabled = Mode == PageState.Modify && ckCheckDups.Checked;
			ddlList1_1stField.Enabled = ddlList1_2ndField.Enabled = ddlList1_3rdField.Enabled = ddlList2_1stField.Enabled = ddlList2_2ndField.Enabled = ddlList2_3rdField.Enabled = ddlList3_1stField.Enabled = ddlList3_2ndField.Enabled = ddlList3_3rdField.Enabled = Mode == PageState.Modify && ckCheckDups.Checked;
			// When checking is switched on while list 1 has no first field, lists 1 and 2 are
			// seeded with fixed item positions; these are indices, so they depend on the order of
			// the option list read in Page_Load.
			if ( ddlList1_1stField.SelectedIndex == 0 && ckCheckDups.Checked )
			{
				ddlList1_1stField.SelectedIndex = 1;
				ddlList1_2ndField.SelectedIndex = 6;
				ddlList2_1stField.SelectedIndex = 1;
				ddlList2_2ndField.SelectedIndex = 4;
			}
		}

		protected void ddlDupList_SelectedIndexChanged( object sender, EventArgs e )
		{
			// Dropdown index 0 to 2 selects the view at the same position in the MultiView.
			mtvMatchLists.ActiveViewIndex = ddlDupList.SelectedIndex;
		}

		/// <summary>
		/// Index 0 is treated as no field chosen.
		/// </summary>
		protected void ddlList1_1stField_SelectedIndexChanged( object sender, EventArgs e )
		{
			ddlList1_2ndField.Enabled = ddlList1_1stField.SelectedIndex != 0;
			// Clearing list 1 also clears list 2's first field, which in turn clears list 3's
			// first field, and shows the message formatted with "1".
			if ( ddlList1_1stField.SelectedIndex == 0 )
			{
				ddlList1_2ndField.SelectedIndex = 0;
				ddlList1_2ndField_SelectedIndexChanged( null, null );
				ddlList2_1stField.SelectedIndex = 0;
				ddlList2_1stField_SelectedIndexChanged( null, null );
				divMessage.Visible = true;
				divMessage.InnerText = string.Format( StrResMgr.GetString( -1, "MSG_PREF_ABDUP_DISABLE_FOLLOWING_DUPLISTS", true ), "1" );
			}
			ddlList2_1stField.Enabled = ddlList1_1stField.SelectedIndex != 0;
		}

		protected void ddlList1_2ndField_SelectedIndexChanged( object sender, EventArgs e )
		{
			ddlList1_3rdField.Enabled = ddlList1_2ndField.SelectedIndex != 0;
			if ( !ddlList1_3rdField.Enabled )
			{
				ddlList1_3rdField.SelectedIndex = 0;
			}
		}

		protected void ddlList2_1stField_SelectedIndexChanged( object sender, EventArgs e )
		{
			ddlList2_2ndField.Enabled = ddlList2_1stField.SelectedIndex != 0;
			if ( ddlList2_1stField.SelectedIndex == 0 )
			{
				ddlList2_2ndField.SelectedIndex = 0;
				ddlList2_2ndField_SelectedIndexChanged( null, null );
				ddlList3_1stField.SelectedIndex = 0;
				ddlList3_1stField_SelectedIndexChanged( null, null );
				// Skipped when list 1's handler has already shown its message, so a cascade that
				// starts at list 1 reports "1", not "2".
				if ( !divMessage.Visible )
				{
					divMessage.Visible = true;
					divMessage.InnerText = string.Format( StrResMgr.GetString( -1, "MSG_PREF_ABDUP_DISABLE_FOLLOWING_DUPLISTS", true ), "2" );
				}
			}
			ddlList3_1stField.Enabled = ddlList2_1stField.SelectedIndex != 0;
		}

		protected void ddlList2_2ndField_SelectedIndexChanged( object sender, EventArgs e )
		{
			ddlList2_3rdField.Enabled = ddlList2_2ndField.SelectedIndex != 0;
			if ( !ddlList2_3rdField.Enabled )
			{
				ddlList2_3rdField.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// List 3 is the last list, so clearing its first field affects only its own later fields.
		/// </summary>
		protected void ddlList3_1stField_SelectedIndexChanged( object sender, EventArgs e )
		{
			ddlList3_2ndField.Enabled = ddlList3_1stField.SelectedIndex != 0;
			if ( ddlList3_1stField.SelectedIndex == 0 )
			{
				ddlList3_2ndField.SelectedIndex = 0;
				ddlList3_2ndField_SelectedIndexChanged( null, null );
			}
		}

		protected void ddlList3_2ndField_SelectedIndexChanged( object sender, EventArgs e )
		{
			ddlList3_3rdField.Enabled = ddlList3_2ndField.SelectedIndex != 0;
			if ( !ddlList3_3rdField.Enabled )
			{
				ddlList3_3rdField.SelectedIndex = 0;
			}
		}

	}
}
