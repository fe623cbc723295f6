/*
 * Edits two preference trees: system field items (user-defined setup table entries) and
 * locations/resources. Selecting a tree node stores its code and key in ViewState. The submit and
 * cancel handlers read them back on the next postback, validate and save through the access
 * objects, then rebuild the affected tree branch. Session keeps mirrored root-node lists, which
 * back lookups and the duplicate-name check and are replaced after each location/resource save.
 * Deleting is a two-step wizard: a delete button stores the checked nodes and asks for
 * confirmation, Yes deletes and refreshes, and No restores the controls.
 */
using System;
using System.Collections;
using System.Text;
using System.Web.UI.WebControls;
using RenvaZa.Comparers;
using Valraria.Data;
using Control=System.Web.UI.Control;

namespace RenvaZa {
	public partial class Content_Preferences : MaxAdminContentPage {
		/// <summary>
		/// Handles the Click event of the SubmitButton control.
		/// </summary>
		protected void SystemFieldSubmitButton_Click(object sender, EventArgs e) {
			UdfAccess stg = CreateUdfAccess();
			// A null key means no node selection was recorded, so there is nothing to save. An
			// empty key means the "add new" node was chosen.
			string nodeKey = ViewState["CurrentKey"] as string;
			if (nodeKey == null) return;
			string nodeCode = ViewState["CurrentCode"] as string;

			RootNodeMirror rootNode;
			UdfSetupTableItem sysField;
			// rootNode is used later to clear its member list and to find the tree branch to
			// refresh. sysField is only used on the modify branch.
			FindSystemFieldPreference(nodeCode, nodeKey, out rootNode, out sysField);

			//make sure the name is not empty
			if (SystemFieldValue.Text.Trim() == string.Empty)
				throw new Exception(m_StrResMgr.GetString(-1, "MSG_PREF_EMPTY_VAL"));

			// The comparison ignores case and skips the item whose key equals nodeKey. So renaming
			// item K1 from "Email" to "EMAIL" passes. Adding "email" as a new item (key "") fails
			// because "K1" differs from "". On a duplicate, nothing is saved and the form stays
			// open with the error shown.
			if (CheckSystemFieldDuplicate(nodeCode, nodeKey, SystemFieldValue.Text)) {
				DisplaySystemFieldDupeErrorMessage(true);
				return;
			}

			//save the data and operation
			if (nodeKey == "") { //add new member
				sysField = new UdfSetupTableItem();
				sysField.Name.Value = SystemFieldValue.Text;
				sysField.RequestedBy.Value = SystemFieldRequestedBy.SelectedValue;
				sysField.Owner.Value = SystemFieldFullAccess.SelectedValue;
				sysField.ReadAccess.Value = "";
				sysField.IsInactive.Value = SystemFieldHidden.Checked;
				// The flag is true only when the category dropdown's selected value is exactly
				// "1".
				sysField.ItemFlag1.Value = (SystemFieldCategoryBy.SelectedValue == "1" ? 1 : 0) != 0;
				if (SystemFieldDefaultEmailTypeCheck.Checked)
                {
					// This runs only when the default checkbox is ticked, and before the new item
					// is inserted and its Default value set.
					init_defaultValue(stg, nodeCode, sysField.Key);
				}
				// Default is stored as 1 or 0, mirroring the checkbox.
				sysField.Default.Value = (SystemFieldDefaultEmailTypeCheck.Checked)?1:0;
				// sysField is passed by ref, and its Key is read right after this call to save the
				// description and dependencies.
				stg.UdfSetupTableItemInsert(nodeCode, ref sysField);
				// The cached members of the root mirror are cleared. RefreshUpdatedNode below
				// refills them from a fresh read.
				rootNode.MemberList.Clear();
				nodeKey = sysField.Key;
				// The description is saved separately, keyed by the item key, so on insert it has
				// to wait until the key has been read back.
				stg.SetUdfSetupTableItemDescription(nodeKey, SystemFieldDescriptionText.Text);
			} else { //modify existing member
				sysField.Name.Value = SystemFieldValue.Text;
				sysField.RequestedBy.Value = SystemFieldRequestedBy.SelectedValue;
				sysField.Owner.Value = SystemFieldFullAccess.SelectedValue;
				sysField.ReadAccess.Value = "";
				sysField.IsInactive.Value = SystemFieldHidden.Checked;
				sysField.ItemFlag1.Value = (SystemFieldCategoryBy.SelectedValue == "1" ? 1 : 0) != 0;
				if (SystemFieldDefaultEmailTypeCheck.Checked) {
					init_defaultValue(stg, nodeCode, nodeKey);
				}
				sysField.Default.Value = (SystemFieldDefaultEmailTypeCheck.Checked)?1:0;
				stg.UdfSetupTableItemUpdate(nodeCode, ref sysField);
				stg.SetUdfSetupTableItemDescription(nodeKey, SystemFieldDescriptionText.Text);
			}

			// Category dependencies are saved only for the product setup. The hidden field holds
			// comma-separated keys, and empty entries are dropped, so "a,,b," becomes [a, b]. An
			// empty field passes an empty list.
			if (nodeCode == stg.ReadCSCaseProductUdfSetup().Key) {
				string[] keys = ProductCategoryKeyList.Value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				ArrayList categoryKeys = new ArrayList();
				categoryKeys.AddRange(keys);
				stg.SaveDependencies(nodeKey, categoryKeys);
			}

			//get previously selected node
			UdfSetupList runUdfSetup = ReadUdfSetupList(nodeCode);
			if (runUdfSetup.Count > 0) {
				UdfSetupTable FreshUdfSetup = (UdfSetupTable) runUdfSetup[0];
				// Only the children of each top-level node are searched, and the search stops at
				// the first match.
				for (int node = 0; node < SystemFieldsTreeView.Nodes.Count; node++)
					if (RefreshUpdatedNode(rootNode, FreshUdfSetup, SystemFieldsTreeView.Nodes[node].ChildNodes)) break;
			}
			// The edit panel is closed and the main list is shown again.
			MainSystemFieldsPanel.Visible = true;
			SystemFieldPanel.Visible = false;
			SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_SYS_FLD");
			ClearSysNoItemSelectedMessage(ButtonLocation.Both);
		}

		/// <summary>
		/// Searches one level of nodes for the node whose value equals the root mirror's value. It
		/// clears that node's children, updates the mirror's MemberList with the fresh items, and
		/// rebuilds the branch through PopulateUDFTreeBranch. It returns true once a node matched.
		/// </summary>
		private bool RefreshUpdatedNode(RootNodeMirror oResultRootNode, UdfSetupTable FreshUdfSetup, TreeNodeCollection NodeList) {
			foreach (TreeNode tn in NodeList) {
				if (tn.Value == oResultRootNode.Node.Value) {
					tn.ChildNodes.Clear();
					RootNode node = new RootNode(oResultRootNode.Node.Text, oResultRootNode.Node.Value, FreshUdfSetup.Items,
					oResultRootNode.ItemName);
					oResultRootNode.MemberList = FreshUdfSetup.Items;
					PopulateUDFTreeBranch(node);
					// The parent is collapsed and then re-expanded so that only the refreshed
					// branch stays open beneath it.
					if (node.Node.Parent != null) {
						node.Node.Parent.CollapseAll();
						node.Node.Parent.Expand();
					}
					node.Node.Expanded = true;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks the system field duplicate.
		/// </summary>
		/// <param name="NodeCode">The node code.</param>
		/// <param name="NodeKey">The node key.</param>
		/// <param name="itemNameToCheck">The item name to check.</param>
		/// <returns>true if duplicate value is exist.</returns>
		private bool CheckSystemFieldDuplicate(string NodeCode, string NodeKey, string itemNameToCheck) {
			// The session list holds the root mirrors. The part of a node value before the first
			// comma is its code, so "7,K2" has code "7".
			ArrayList nodes = (ArrayList)Session[Content_Preferences.SystemFieldsSessionVarID];
			itemNameToCheck = itemNameToCheck.ToUpper();
			foreach (RootNodeMirror node in nodes) {
				if (node.Node.Value.Split(',')[0] == NodeCode) {
					foreach (UdfSetupTableItem item in (UdfSetupTableItemList)node.MemberList) {
						// Both sides are upper-cased, so "email" and "Email" count as the same
						// name unless they share the key being edited.
						if (item.Name.Value.ToUpper().CompareTo(itemNameToCheck) == 0 && item.Key != NodeKey)
							return true;
					}
					// Only the first root whose code matches is checked.
					break;
				}
			}
			return false;
		}

		/// <summary>
		/// Handles the Click event of the SystemFieldCancelButton control.
		/// </summary>
		protected void SystemFieldCancelButton_Click(object sender, EventArgs e) {
			// Without a duplicate error, Cancel returns to the main panel. With the error shown,
			// the button reads OK, and the form stays open so the entry can be corrected.
			if (!SystemFieldDupeErrorMessage.Visible) {
				MainSystemFieldsPanel.Visible = true;
				SystemFieldPanel.Visible = false;
				SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_SYS_FLD");
			}
			else if (SystemFieldDupeErrorMessage.Visible) {
				// The product category list is refilled from the sorted case-category items. The
				// keys already held in the hidden field are passed along with them.
				UdfSetupTable udfSetupTable = (UdfSetupTable) CreateUdfAccess().ReadCSCaseCategoryUdfSetup();
				UdfSetupTableItemList orderedList = SortUdfSetupTableItemListByDisplayName(udfSetupTable.Items);
				string[] keys = ProductCategoryKeyList.Value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				ArrayList dependentKeys = new ArrayList();
				dependentKeys.AddRange(keys);

				FillProductCategories(dependentKeys, orderedList);
			}

			// This restores the Cancel caption, re-enables the inputs and shows the submit button
			// again.
			DisplaySystemFieldDupeErrorMessage(false);
			ClearSysNoItemSelectedMessage(ButtonLocation.Both);

			string nodeKey = ViewState["CurrentKey"] as string;

			if (nodeKey != null) {
				string nodeCode = ViewState["CurrentCode"] as string;
				if (nodeCode != null) {
					RootNodeMirror rootNode;
					UdfSetupTableItem sysField;

					FindSystemFieldPreference(nodeCode, nodeKey, out rootNode, out sysField);
					// The tree is collapsed, and then only the top node and the child matching the
					// current root are expanded.
					SystemFieldsTreeView.CollapseAll();

					for (int node = 0; node < SystemFieldsTreeView.Nodes.Count; node++) {
						for (int child = 0; child < SystemFieldsTreeView.Nodes[node].ChildNodes.Count; child++) {
							if (SystemFieldsTreeView.Nodes[node].ChildNodes[child].Value == rootNode.Node.Value) {
								SystemFieldsTreeView.Nodes[node].Expand();
								SystemFieldsTreeView.Nodes[node].ChildNodes[child].Expand();
								// Setting the counter to Count ends the outer loop once the inner
								// break has run.
								node = SystemFieldsTreeView.Nodes.Count;
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends every element of oList to oResultList without clearing it first, and returns
		/// oResultList.
		/// </summary>
		private static UdfDefinitionList CopyUdfList(UdfDefinitionList oResultList, UdfDefinitionList oList) {
			foreach (UdfDefinition oElement in oList)
				oResultList.Add(oElement);
			return oResultList;
		}

		/// <summary>
		/// Appends the options of oList to oResultList and returns the same list it was given.
		/// </summary>
		private static OptionList CopyOptionList(OptionList oResultList, OptionList oList) {
			foreach (Option oElement in oList)
				oResultList.Add(oElement);
			return oResultList;
		}

		/// <summary>
		/// Deletes every checked tree value, then refreshes each root code touched, once. Values
		/// look like "code,key" or "code,x,key". The key is the third part if there is one,
		/// otherwise the second; "5,a,K9" gives code "5" and key "K9".
		/// </summary>
		private void DeleteTreeItems(ArrayList oTopRoots, TreeView oTreeViewControl, PopulateTreeBranchMethod populator) {
			ArrayList filteredRoots = new ArrayList();

			foreach (string treeValue in CheckedNodes) {
				string[] parts = treeValue.Split(',');
				string nodeCode = parts[0], value;
				if (parts.Length > 2)
					value = parts[2];
				else if (parts.Length > 1)
					value = parts[1];
				else
					value = string.Empty;
				MxKey key = new MxKey(value);
				// The kind of object is taken from the key itself through MxKey, not from the root
				// code.
				if (key.IsForObject("UdfSetupTableItem")) {
					UdfSetup setup = new UdfSetup();

					setup.ResetKey(nodeCode);

					// For these two setup ids, a dependent removal runs before the item itself is
					// deleted.
					if (setup.Id == 60041)
						CreateCSCaseAccess().RemoveStatusAvbailability(value);
					else if (setup.Id == 60057)
						CreateEmailProfileAccess().RemoveByEmailType(value);

					CreateUdfAccess().UdfSetupTableItemDelete(value);
				} else if (key.IsForObject("SalesProcess")) {
					SalesProcess process = CreateSalesProcessAccess().ReadSalesProcessByKey(value);
					CreateSalesProcessAccess().Delete(process);
				} else if (key.IsForObject("SalesProcessStage")) {
					try {
						CreateSalesProcessAccess().DeleteStage(value);
					} catch (Exception) {
						// If deleting a stage fails, the code is blanked. The loop then skips
						// adding it, so its root is not refreshed.
						nodeCode = string.Empty;
					}
				} else if (key.IsForObject("OppStage")) {
					foreach (OpportunityStage item in CreateOpportunityAccess().ReadOpportunityStageList()) {
						if (item.Key == value) {
							CreateOpportunityAccess().DeleteOpportunityStage(item);
							break;
						}
					}
				} else if (key.IsForObject("OppCompRe")) {
					foreach (OpportunityCompletionReason item in
						CreateOpportunityAccess().ReadOpportunityCompletionReasonList(int.Parse(nodeCode))) {
						if (item.Key == value) {
							CreateOpportunityAccess().DeleteOpportunityCompletionReason(item);
							break;
						}
					}
				} else if (key.IsForObject("MxResponseReason")) {
					CampaignAccess campaignAccess = CreateCampaignAccess();
					foreach (
						CampaignReason item in campaignAccess.ReadCampaignReasonList((CampaignReasonType) Convert.ToInt32(nodeCode))) {
						// Reason keys are matched without regard to case. A reason that is still
						// active is left undeleted.
						if (string.Compare(item.Key, value, true) == 0) {
							if (campaignAccess.IsCampaignReasonActive(item.Key))
								break;

							campaignAccess.Delete(item);
							break;
						}
					}
				}

				if (string.IsNullOrEmpty(nodeCode)) continue;
				// Codes are added only once, so deleting several items under one root refreshes
				// that root once.
				if (!filteredRoots.Contains(nodeCode))
					filteredRoots.Add(nodeCode);
			}

			foreach (string nodeCode in filteredRoots) {
				foreach (RootNodeMirror node in oTopRoots) {
					if (node.Node.Value.Split(',')[0] == nodeCode) {
						// These codes are refreshed by their dedicated status refresh methods
						// instead of the generic tree refresh.
						if (nodeCode == "10" ||
							 nodeCode == "11" ||
							 nodeCode == "12" ||
							 nodeCode == "16")
							RefreshOppStatusBranches(nodeCode);
						else if (nodeCode == "17" ||
								  nodeCode == "18" ||
								  nodeCode == "19")
							RefreshCampStatusBranches(nodeCode);
						else if (node.MemberList.GetType().Name == "SalesProcessList") {
							OppCategoriesTreeView.Nodes[0].CollapseAll();
							RefreshOppProcesses(nodeCode);
							OppCategoriesTreeView.Nodes[0].Expanded = true;
						} else if (node.MemberList.GetType().Name == "SalesProcessStageList") {
							OppCategoriesTreeView.Nodes[0].CollapseAll();
							RefreshOppProcesses(nodeCode);
							OppCategoriesTreeView.Nodes[0].Expanded = true;
						} else
							RefreshTreeNode(oTreeViewControl, populator, nodeCode, node);
					}
				}
			}
		}

		private void DisplaySystemFieldDupeErrorMessage(bool DoDisplay) {
			if (DoDisplay) {
				// The typed name is HTML-encoded before it is put into the message.
				SystemFieldDupeErrorMessage.Text = string.Format(m_StrResMgr.GetString(-1, "MSG_UDF_TABLE_ITEM_NAME_EXSITS"), Server.HtmlEncode(SystemFieldValue.Text));
				SystemFieldCancelButton.ImageUrl = "~/images/buttons/btnOK.gif";
				SystemFieldCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_OK");
			} else {
				SystemFieldCancelButton.ImageUrl = "~/images/buttons/btnCancel.gif";
				SystemFieldCancelButton.Text = m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
			}
			// While the duplicate error shows, the name and access fields are disabled and Submit
			// is hidden. The only way forward is OK, handled by SystemFieldCancelButton_Click.
			SystemFieldValue.Enabled = !DoDisplay;
			SystemFieldRequestedBy.Enabled = !DoDisplay;
			SystemFieldFullAccess.Enabled = !DoDisplay;
			SystemFieldSubmitButton.Visible = !DoDisplay;
			SystemFieldDupeErrorMessage.Visible = DoDisplay;
		}

		/// <summary>
		/// Reads the fresh setup for the code. It refreshes the tree only when at least one setup
		/// is returned, and then uses the first one.
		/// </summary>
		private void RefreshTreeNode(TreeView oTreeViewControl, PopulateTreeBranchMethod populator, string NodeCode, RootNodeMirror oNode) {
			UdfSetupList runUdfSetup = ReadUdfSetupList(NodeCode);
			if (runUdfSetup.Count > 0) {
				UdfSetupTable FreshUdfSetup = (UdfSetupTable) runUdfSetup[0];
				RefreshTreeNodeLoop(oTreeViewControl.Nodes, populator, NodeCode, oNode, FreshUdfSetup);
			}
		}

		/// <summary>
		/// A depth-first search over the whole tree. The first node whose value equals the mirror's
		/// value is rebuilt by the given populator and its mirror's MemberList is replaced; the
		/// search then stops and returns true.
		/// </summary>
		private bool RefreshTreeNodeLoop(TreeNodeCollection NodeList, PopulateTreeBranchMethod populator, string NodeCode, RootNodeMirror oNode, UdfSetupTable FreshUdfSetup) {
			foreach (TreeNode tn in NodeList) {
				if (tn.Value == oNode.Node.Value) {
					RootNode node = new RootNode(oNode.Node.Text, oNode.Node.Value, FreshUdfSetup.Items);
					oNode.MemberList = FreshUdfSetup.Items;
					populator(node);
					return true;
				}
				if (tn.ChildNodes.Count > 0)
					if (RefreshTreeNodeLoop(tn.ChildNodes, populator, NodeCode, oNode, FreshUdfSetup)) return true;
			}
			return false;
		}

		/// <summary>
		/// Tries the four readers in order with the filter KEY("code") and stops at the first one
		/// that returns a non-empty list. For a case setup, an empty AbEntry result moves on to the
		/// CSCase reader, which ends the loop.
		/// </summary>
		private UdfSetupList ReadUdfSetupList(string NodeCode) {
			UdfAccess stg = CreateUdfAccess();
			ReadSomeUdfSetupList[] methods = {
													 stg.ReadAbEntryUdfSetupList,
													 stg.ReadCSCaseUdfSetupList,
													 stg.ReadOpportunityUdfSetupList,
													 stg.ReadCampaignUdfSetupList
												 };
			UdfSetupList runUdfSetup = null;
			for (int i = 0; (null == runUdfSetup || 0 == runUdfSetup.Count) && i < methods.Length; i++)
				runUdfSetup = methods[i](string.Format("KEY(\"{0}\")", NodeCode), true);
			// As a last resort, the company library document category setup is wrapped in a
			// one-item list when its key equals the code.
			if (null == runUdfSetup || 0 == runUdfSetup.Count) {
				UdfSetup setup = stg.ReadCompanyLibraryDocumentCategoryUdfSetup();
				if (setup.Key == NodeCode) {
					runUdfSetup = new UdfSetupList();
					runUdfSetup.Add(setup);
				}
			}
			return runUdfSetup;
		}

		private void LoadLocationsAndResources() {
			PreferencesMultiView.SetActiveView(LocationsResourcesView);
			SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_LOCATION_RES");
			LocationsResourcesTreeView.RootNodeStyle.CssClass = "rootnode";
			LocationsResourcesTreeView.NodeStyle.CssClass = "itemnode";

			ResourceAccess stg = CreateResourceAccess();
			ResourceList locations = stg.GetLocationList();
			ResourceList resources = stg.GetRecourseList();

			ArrayList rootNodes = new ArrayList();
			// The root node values "L" and "R" are the codes later used to tell locations from
			// resources.
			rootNodes.Add(new RootNode(m_StrResMgr.GetString(-1, "GEN_TXT_LOCATION"), "L", locations));
			rootNodes.Add(new RootNode(m_StrResMgr.GetString(-1, "GEN_TXT_RES"), "R", resources));

			foreach (RootNode rootNode in rootNodes) {
				PopulateTreeBranch(rootNode);
				rootNode.Node.Expanded = false;
				LocationsResourcesTreeView.Nodes.Add(rootNode.Node);
			}

			// The mirror stored here is what FindLocResourcePreference searches on later
			// postbacks.
			Session[LocResSessionVarID] = MirrorRootNodes(rootNodes);
		}

		private void PopulateTreeBranch(RootNode node) {
			// The "add new" child's value is the bare root code with no comma. GetNodeCodeAndKey
			// therefore yields an empty key for it, which means add mode.
			TreeNode addNew = new TreeNode(ADD_NEW_VALUE_LINK, node.Node.Value);
			node.Node.ChildNodes.Add(addNew);
			foreach (Resource item in SortResourceList((ResourceList)node.MemberList)) {
				TreeNode addNode = new TreeNode();
				addNode.Text = "<u>" + Server.HtmlEncode(item.Name.Value) + "</u>";
				// Item values are "code,key", for example "L,K1". The name is HTML-encoded for
				// both the display text and the tooltip.
				addNode.Value = node.Node.Value + "," + item.Key;
				addNode.ShowCheckBox = true;
				addNode.ToolTip = Server.HtmlEncode(item.Name.Value);
				addNode.SelectAction = TreeNodeSelectAction.Select;
				node.Node.ChildNodes.Add(addNode);
			}
		}

		public void LocationsResourcesTreeView_SelectedNodeChanged(object sender, EventArgs e) {
			// The session mirror is required for the lookup below, so its absence is treated as an
			// expired session.
			if (Session[Content_Preferences.LocResSessionVarID] == null)
				throw new SessionExpiredException();

			string NodeCode, NodeKey;
			GetNodeCodeAndKey(LocationsResourcesTreeView, out NodeCode, out NodeKey);

			RootNodeMirror rootNode;
			Resource locRes;
			FindLocResourcePreference(NodeCode, NodeKey, out rootNode, out locRes);

			// The last character of the root's ItemName is dropped before the item label is
			// appended. For example, "Resources" becomes "Resource" followed by that label.
			string ItemName = rootNode.ItemName.Substring(0, rootNode.ItemName.Length - 1) + " " + m_StrResMgr.GetString(-1, "GEN_TXT_ITEM");
			ItemLabel.Text = CreateFormHeaderText(NodeKey, ItemName);
			LocResLabel.Text = ItemName + ":";

			LocationText.Text = "";
			if (NodeKey != string.Empty) {
				LocationText.Text = locRes.Name.Value;
				SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_LCATION_RES_MODIFY_ITEM");
			} else
				SectionSubTitle.Text = m_StrResMgr.GetString(-1, "GEN_PREF_FOR_LOCATION_RES_ADD_ITEM");

			MainFormPanel.Visible = false;
			LocResPanel.Visible = true;

			// Deselecting the node lets the same node raise SelectedNodeChanged again the next
			// time it is clicked.
			LocationsResourcesTreeView.SelectedNode.Selected = false;
		}

		/// <summary>
		/// Finds the root mirror whose value equals the code exactly. An empty key stops there with
		/// a null resource. Otherwise it returns the first resource with that key, and both outputs
		/// stay null when nothing matches.
		/// </summary>
		private void FindLocResourcePreference(string NodeCode, string NodeKey, out RootNodeMirror oResultNode,
			out Resource oResultResource) {
			oResultNode = null;
			oResultResource = null;
			foreach (RootNodeMirror node in (ArrayList)Session[LocResSessionVarID])
				if (NodeCode == node.Node.Value) {
					oResultNode = node;
					if (NodeKey == string.Empty) break;
					foreach (Resource res in (ResourceList)node.MemberList)
						if (res.Key == NodeKey) {
							oResultResource = res;
							return;
						}
					break;
				}
		}

		private void GetNodeCodeAndKey(TreeView oTreeControl, out string NodeCode, out string NodeKey) {
			TreeNode node = oTreeControl.SelectedNode;
			NodeCode = string.Empty;
			NodeKey = string.Empty;

			if (node != null) {
				// Only the first two comma-separated parts are used. With no selection, both
				// values are empty strings.
				string[] values = node.Value.Split(',');
				NodeCode = values[0];
				if (values.Length > 1) NodeKey = values[1];
			}

			// The submit and cancel handlers read these back on later postbacks.
			ViewState["CurrentCode"] = NodeCode;
			ViewState["CurrentKey"] = NodeKey;
		}

		protected void SubmitLocationButton_Click(object sender, EventArgs e) {
			string nodeCode = ViewState["CurrentCode"] as string;
			string nodeKey = ViewState["CurrentKey"] as string;
			RootNodeMirror rootNode;
			Resource locRes;

			ResourceAccess stg = CreateResourceAccess();
			string name = LocationText.Text.Trim();

			//make sure the name is not empty
			if (name == string.Empty)
				throw new Exception(m_StrResMgr.GetString(-1, "MSG_PREF_EMPTY_VAL"));

			//save the data and operation
			if (nodeKey == "") { //add new member
				// A new location expands the first tree root and a new resource the second. Any
				// other code inserts nothing.
				if (nodeCode == "L") {
					stg.InsertLocation(name);
					LocationsResourcesTreeView.Nodes[0].Expand();
				} else {
					if (nodeCode == "R") {
						stg.InsertResource(name);
						LocationsResourcesTreeView.Nodes[1].Expand();
					}
				}
			} else { //modify existing member
				// For modify, the resource object comes from the session mirror. Its name is
				// changed and then passed to Update.
				FindLocResourcePreference(nodeCode, nodeKey, out rootNode, out locRes);
				locRes.Name.Value = name;
				stg.Update(locRes);
			}

			ResourceAccess rStg = CreateResourceAccess();
			ResourceList locations = rStg.GetLocationList();
			ResourceList resources = rStg.GetRecourseList();

			ArrayList rootNodes = new ArrayList();
			rootNodes.Add(new RootNode(m_StrResMgr.GetString(-1, "GEN_TXT_LOCATION"), "L", locations));
			rootNodes.Add(new RootNode(m_StrResMgr.GetString(-1, "GEN_TXT_RES"), "R", resources));

			foreach (TreeNode treeNode in LocationsResourcesTreeView.Nodes)
				foreach (RootNode rootNodeEl in rootNodes)
					if (treeNode.Value == rootNodeEl.Node.Value) {
						treeNode.ChildNodes.Clear();
						// The displayed tree node replaces the new RootNode's own node, so the
						// population fills the visible tree.
						rootNodeEl.Node = treeNode;
						PopulateTreeBranch(rootNodeEl);
						break;
					}
			// The mirror is replaced so later lookups see the saved data.
			Session[LocResSessionVarID] = MirrorRootNodes(rootNodes);

			//restore the location/resource multiview
			MainFormPanel.Visible = true;
			LocResPanel.Visible = false;
			ClearLocResNoItemSelectedMessage(ButtonLocation.Both);
		}

		protected void CancelLocationButton_Click(object sender, EventArgs e) {
			MainFormPanel.Visible = true;
			LocResPanel.Visible = false;
			ClearLocResNoItemSelectedMessage(ButtonLocation.Both);

			string nodeKey = ViewState["CurrentKey"] as string;

			if (nodeKey != null) {
				string nodeCode = ViewState["CurrentCode"] as string;
				if (nodeCode != null) {
					RootNodeMirror rootNode;
					Resource locRes;

					// After cancelling, the root that matches the current root mirror is expanded
					// again.
					FindLocResourcePreference(nodeCode, nodeKey, out rootNode, out locRes);
					for (int node = 0; node < LocationsResourcesTreeView.Nodes.Count; node++)
						if (LocationsResourcesTreeView.Nodes[node].Value == rootNode.Node.Value) {
							LocationsResourcesTreeView.Nodes[node].Expand();
						}
				}
			}
		}

		/// <summary>
		/// Top hides the first "no item selected" message, Bottom hides the second, and Both hides
		/// both.
		/// </summary>
		private void ClearLocResNoItemSelectedMessage(ButtonLocation location) {
			if (location == ButtonLocation.Both || location == ButtonLocation.Top)
				DeleteLocResNoItemSelected.Visible = false;
			if (location == ButtonLocation.Both || location == ButtonLocation.Bottom)
				DeleteLocResNoItemSelected2.Visible = false;
		}

		protected void DeleteLocResButton_OnClick(object sender, EventArgs e) {
			// The top message is shown first and stays visible only when no node is checked.
			DeleteLocResNoItemSelected.Visible = true;
			ClearLocResNoItemSelectedMessage(ButtonLocation.Bottom);
			// Once nodes are checked, they are stored, the confirm step is shown, and the tree and
			// the other delete button are disabled so the selection cannot change before
			// confirmation.
			if (LocationsResourcesTreeView.CheckedNodes.Count > 0) {
				LocationsResourcesTreeView.CollapseAll();
				StoreCheckedNodes(LocationsResourcesTreeView);
				ClearLocResNoItemSelectedMessage(ButtonLocation.Both);
				DeleteLocResMultiView.SetActiveView(DeleteLocResWizardStep2);

				LocationsResourcesTreeView.Enabled = false;
				DeleteLocResButton2.Enabled = false;
			}
		}

		protected void DeleteLocResButton2_OnClick(object sender, EventArgs e) {
			// This is the same flow for the bottom button, which shows the second message and
			// disables the first button.
			DeleteLocResNoItemSelected2.Visible = true;
			ClearLocResNoItemSelectedMessage(ButtonLocation.Top);
			if (LocationsResourcesTreeView.CheckedNodes.Count > 0) {
				LocationsResourcesTreeView.CollapseAll();
				StoreCheckedNodes(LocationsResourcesTreeView);
				ClearLocResNoItemSelectedMessage(ButtonLocation.Both);
				DeleteLocResMultiView2.SetActiveView(DeleteLocResWizard2Step2);

				LocationsResourcesTreeView.Enabled = false;
				DeleteLocResButton.Enabled = false;
			}
		}

		protected void DeleteLocResNoButton_OnClick(object sender, EventArgs e) {
			// Both wizards are returned to step one and the controls are re-enabled, with nothing
			// deleted.
			DeleteLocResMultiView.SetActiveView(DeleteLocResWizardStep1);
			DeleteLocResMultiView2.SetActiveView(DeleteLocResWizard2Step1);

			LocationsResourcesTreeView.Enabled = true;
			DeleteLocResButton.Enabled = true;
			DeleteLocResButton2.Enabled = true;
		}

		protected void DeleteLocResYesButton_OnClick(object sender, EventArgs e) {
			// Deletion runs first, then both wizards and the controls are reset.
			DeleteResourceTreeItems(LocationsResourcesTreeView, PopulateTreeBranch);
			DeleteLocResMultiView.SetActiveView(DeleteLocResWizardStep1);
			DeleteLocResMultiView2.SetActiveView(DeleteLocResWizard2Step1);

			LocationsResourcesTreeView.Enabled = true;
			DeleteLocResButton.Enabled = true;
			DeleteLocResButton2.Enabled = true;
		}

		/// <summary>
		/// Each stored value is "code,key". Code "L" loads a location and any other code loads a
		/// resource before it is deleted. Both tree branches are then rebuilt from fresh lists.
		/// </summary>
		private void DeleteResourceTreeItems(TreeView oTreeViewControl, PopulateTreeBranchMethod populator) {
			ArrayList filteredRoots = new ArrayList();
			ResourceAccess stg = CreateResourceAccess();

			foreach (string treeValue in CheckedNodes) {
				string[] parts = treeValue.Split(',');
				string NodeCode = parts[0],
					value = string.Empty;
				if (parts.Length > 1)
					value = parts[1];

				Resource locRes;
				if (NodeCode == "L")
					locRes = stg.GetLocation(value);
				else
					locRes = stg.GetResource(value);

				stg.Delete(locRes);

				filteredRoots.Add(NodeCode);
			}

			ResourceList locations = stg.GetLocationList();
			ResourceList resources = stg.GetRecourseList();

			ArrayList rootNodes = new ArrayList();
			rootNodes.Add(new RootNode(m_StrResMgr.GetString(-1, "GEN_TXT_LOCATION"), "L", locations));
			rootNodes.Add(new RootNode(m_StrResMgr.GetString(-1, "GEN_TXT_RES"), "R", resources));

			foreach (TreeNode treeNode in LocationsResourcesTreeView.Nodes)
				foreach (RootNode rootNodeEl in rootNodes)
					if (treeNode.Value == rootNodeEl.Node.Value) {
						treeNode.ChildNodes.Clear();
						rootNodeEl.Node = treeNode;
						PopulateTreeBranch(rootNodeEl);
						break;
					}
		}

		/// <summary>
		/// Copies the list into an ArrayList, sorts it with the comparer and copies the result into
		/// a new list, so the input keeps its order. ArrayList.Sort is not stable, so equal items
		/// may change places.
		/// </summary>
		private ResourceList SortResourceList(ResourceList oList) {
			ArrayList sorter = new ArrayList(oList);
			sorter.Sort(new ResourceComparer());
			ResourceList retVal = new ResourceList();
			foreach (Resource resource in sorter)
				retVal.Add(resource);
			return retVal;
		}

		/// <summary>
		/// This is the same copy-sort-copy approach using AppMemberComparer.
		/// </summary>
		private AppMemberList SortAppMemberList(AppMemberList oList) {
			ArrayList sorter = new ArrayList(oList);
			sorter.Sort(new AppMemberComparer());
			AppMemberList retVal = new AppMemberList();
			foreach (AppMember suobject in sorter)
				retVal.Add(suobject);
			return retVal;
		}

		/// <summary>
		/// This is the same copy-sort-copy approach using OptionsComparer.
		/// </summary>
		private OptionList SortOptionList(OptionList oList) {
			ArrayList sorter = new ArrayList(oList);
			sorter.Sort(new OptionsComparer());
			OptionList retVal = new OptionList();
			foreach (Option suobject in sorter)
				retVal.Add(suobject);
			return retVal;
		}

		/// <summary>
		/// This is the same copy-sort-copy approach using UdfSetupTableItemComparer, and it returns
		/// a new list.
		/// </summary>
		private UdfSetupTableItemList SortUdfSetupTableItemList(UdfSetupTableItemList udfSetupTableItemList) {
			ArrayList sorter = new ArrayList(udfSetupTableItemList);
			sorter.Sort(new UdfSetupTableItemComparer());
			UdfSetupTableItemList retVal = new UdfSetupTableItemList();
			foreach (UdfSetupTableItem suobject in sorter)
				retVal.Add(suobject);
			return retVal;
		}
	}
}
