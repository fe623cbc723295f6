/*
 * Keeps one EntryTypeUdfList per entry type, built from a fixed table that pairs each
 * EntryTypeEnum with a session key. The constructor creates every list from the session, then
 * loads them all using the StrResourceMgr stored in the session. Callers then find a list either
 * by entry type or by its KeyFieldListKey, and read or change its assigned fields through these
 * wrappers. ClearCache is static and removes the session entries behind every list.
 */
using System;
using Valraria.Data;

namespace RenvaZa.Preferences.KeyFields
{
	public class EntryTypeUdfLists
	{
		/// <summary>
		/// Filled by InitLists in descriptor table order; lookups scan it linearly and return the
		/// first match.
		/// </summary>
		public EntryTypeUdfList[] Lists;
		
		static private EntryTypeUdfListDescriptor[] GetDescriptorList(){
			return new EntryTypeUdfListDescriptor[] {
				new EntryTypeUdfListDescriptor(EntryTypeEnum.CompanyLead, "_CompanyLeadUdfList"),
				new EntryTypeUdfListDescriptor(EntryTypeEnum.Company,     "_CompanyUdfList"),
				new EntryTypeUdfListDescriptor(EntryTypeEnum.IndividualLead, "_IndividualLeadUdfList"),
				new EntryTypeUdfListDescriptor(EntryTypeEnum.Individual, "_IndividualUdfList"),
				new EntryTypeUdfListDescriptor(EntryTypeEnum.ContactLead, "_ContactUdfLeadList"),
				new EntryTypeUdfListDescriptor(EntryTypeEnum.Contact,  "_ContactUdfList"),
				new EntryTypeUdfListDescriptor(EntryTypeEnum.Opportunity, "_OpportunityUdfList"),
				new EntryTypeUdfListDescriptor(EntryTypeEnum.Campaign, "_CampaignUdfList"),
				new EntryTypeUdfListDescriptor(EntryTypeEnum.CSCase, "_CSCaseUdfList")
			};
		}

		private void InitLists(System.Web.SessionState.HttpSessionState Session){
			EntryTypeUdfListDescriptor[] descriptorList = GetDescriptorList();
			Lists = new EntryTypeUdfList[descriptorList.Length];
			int i=0;
			foreach (EntryTypeUdfListDescriptor ld in descriptorList){
				Lists[i++] = new EntryTypeUdfList(Session, ld);
			}
		}

		static public void ClearCache(System.Web.SessionState.HttpSessionState Session){
			foreach (EntryTypeUdfListDescriptor ld in GetDescriptorList()){
				// Each descriptor's own key is cleared together with its "_hash" and
				// "_basicfieldshash" variants, all set to null.
				string sidOld  = ld.SessionID;
				string sidHash = sidOld + "_hash";
				string sidBasicFieldsHash = sidOld + "_basicfieldshash";
				Session[sidOld]  = null;
				Session[sidHash] = null;
				Session[sidBasicFieldsHash] = null;
			}
		}		
		
		public EntryTypeUdfLists(System.Web.SessionState.HttpSessionState Session, UdfAccess udfAccess, DetailFieldAccess dfAccess, bool isDefaultList){
			InitLists(Session);
			// The resource manager must already be in the session under this key; the cast fails
			// if another type is stored there.
			StrResourceMgr strResMgr = (StrResourceMgr)Session["StringResourceManager"];
			ReadAllLists(udfAccess, dfAccess, isDefaultList, strResMgr);
		}
		
		public void ReadAllLists(UdfAccess udfAccess, DetailFieldAccess dfAccess, bool isDefaultList, StrResourceMgr strResMgr){
            foreach (EntryTypeUdfList item in Lists)
            {
                item.ReadList(udfAccess, dfAccess, isDefaultList, strResMgr);
            }
        }
		
		public void ClearAssignedFields(System.Web.SessionState.HttpSessionState Session){
			EntryTypeUdfList.ClearAssignedFields(Session);
		}

		public EntryTypeUdfList GetUdfListByKeyFieldListKey(string KeyFieldListKey){
			foreach (EntryTypeUdfList item in Lists){
				if (item.KeyFieldListKey == KeyFieldListKey)
					return item;
			}
			// Fallback when no list carries the key: the key is read as a number and cast to
			// EntryTypeEnum, so non-numeric text throws FormatException.
			return GetUdfListByEntryType((EntryTypeEnum)Convert.ToInt32(KeyFieldListKey));
		}

		public EntryTypeUdfList GetUdfListByEntryType(EntryTypeEnum EntryType){
			foreach (EntryTypeUdfList item in Lists){
				if (item.Type == EntryType){
					return item;
				}
			}
			// Null means no descriptor covers this entry type; callers that dereference the result
			// need a type from the table.
			return null;
		}

		public void SetAssignedFields(EntryTypeEnum EntryType, UdfDefinitionList AssignedFields, string KeyFieldListKey){
			EntryTypeUdfList item = GetUdfListByEntryType(EntryType);
			// Recording the key here lets later key-based calls find this list before the numeric
			// fallback.
			item.KeyFieldListKey = KeyFieldListKey;
			item.SetAssignedFields(AssignedFields);
		}

		public void SetAssignedFields(UdfDefinitionList AssignedFields, string KeyFieldListKey){
			GetUdfListByKeyFieldListKey(KeyFieldListKey).SetAssignedFields(AssignedFields);
		}

		public UdfDefinitionList GetAssignedFields(string KeyFieldListKey){
			return GetUdfListByKeyFieldListKey(KeyFieldListKey).GetAssignedFields();
		}

		public void AddToAssignedFields(string KeyFieldListKey, string UdfKey){
			GetUdfListByKeyFieldListKey(KeyFieldListKey).AddToAssignedFields(UdfKey);
		}

		public void RemoveFromAssignedFields(string KeyFieldListKey, string UdfKey)	{
			GetUdfListByKeyFieldListKey(KeyFieldListKey).RemoveFromAssignedFields(UdfKey);
		}
	}
}
