/*
 * Builds the per-session catalogue of fields that can be picked as key fields for one entry type,
 * and the subset the user has assigned. ReadList gathers definitions from two data sources and
 * merge-field options from four lists, then turns the options into MaxField entries. It fills
 * UdfList, a key-to-definition table and a table of basic fields for the current request. Assigned
 * lists are kept in one session Hashtable, indexed by KeyFieldListKey. That key is saved in
 * session under SessionID + "Key". The Add and Remove methods read the current list, change it and
 * write it back through SetAssignedFields.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Collections.Generic;
using Valraria.Data;

namespace RenvaZa.Preferences.KeyFields
{
	/// <summary>
	/// Carries an entry type and a session ID together, so the second constructor can take both in
	/// one argument.
	/// </summary>
	public class EntryTypeUdfListDescriptor
	{
		public EntryTypeEnum Type;
		public string SessionID;

		public EntryTypeUdfListDescriptor(EntryTypeEnum type, string sessionID)
		{
			Type = type;
			SessionID = sessionID;
		}
	}

	public class EntryTypeUdfList
	{
		private const int MAX_KEY_FIELD_COUNT_PER_LIST = 8;

		public EntryTypeEnum Type;
		public UdfDefinitionList UdfList;
		/// <summary>
		/// Used as a prefix: KeyFieldListKey is stored in session under this value followed by
		/// "Key".
		/// </summary>
		private string SessionID;

		/// <summary>
		/// Chooses which assigned list in AssignedFieldsHash is read or written. GetAssignedFields
		/// returns an empty list while it is null. SetAssignedFields needs it non-null, because a
		/// Hashtable rejects a null key.
		/// </summary>
		public string KeyFieldListKey;

		/// <summary>
		/// Loaded lazily from session by InitAssignedFieldsHash and written back whole by
		/// SetAssignedFields, so every instance in a session shares the same table.
		/// </summary>
		private Hashtable AssignedFieldsHash;
		/// <summary>
		/// Maps each definition's Key to the definition. It stays null until ReadList runs, and the
		/// string overload of AddToAssignedFields depends on it.
		/// </summary>
		private Hashtable UdfListHash;

		/// <summary>
		/// Static and shared by every session; ReadList replaces it whole, so the last reader wins.
		/// Lookups made during a request use the table that request built.
		/// </summary>
		public static Hashtable BasicFieldsHash;

		private const string AssignedFieldsSessionID = "_AssignedKFFields";

		/// <summary>
		/// Key in HttpContext.Items, which lives for one request only, unlike the static field
		/// above.
		/// </summary>
		private const string BasicFieldsItemKey = "_BasicKFFields";

		/// <summary>
		/// Does nothing when there is no current HTTP request.
		/// </summary>
		private static void SetRequestBasicFieldsHash(Hashtable hash)
		{
			if (HttpContext.Current != null)
				HttpContext.Current.Items[BasicFieldsItemKey] = hash;
		}

		private System.Web.SessionState.HttpSessionState Session;

		/// <summary>
		/// Both constructors leave UdfList and UdfListHash null, so ReadList must run before any
		/// method that enumerates or looks them up.
		/// </summary>
		public EntryTypeUdfList(System.Web.SessionState.HttpSessionState SessionObject, EntryTypeEnum EntryType, string UniqueSessionId)
		{
			Type = EntryType;
			SessionID = UniqueSessionId;
			this.UdfList = null;
			UdfListHash = null;
			SetRequestBasicFieldsHash(null);
			Session = SessionObject;
		}

		public EntryTypeUdfList(System.Web.SessionState.HttpSessionState SessionObject, EntryTypeUdfListDescriptor Descriptor)
		{
			Type = Descriptor.Type;
			SessionID = Descriptor.SessionID;
			this.UdfList = null;
			UdfListHash = null;
			SetRequestBasicFieldsHash(null);
			Session = SessionObject;
		}

		/// <summary>
		/// Merges definitions from the key-field UDF source and the detail-field source with
		/// definitions taken from merge-field options. The result is sorted and indexed.
		/// </summary>
		public void ReadList(UdfAccess udfAccess, DetailFieldAccess dfAccess, bool isDefaultList, StrResourceMgr strResMgr)
		{
			// Restores the list key that an earlier SetAssignedFields saved in session.
			if (this.Session[SessionID + "Key"] != null)
			{
				KeyFieldListKey = (string)this.Session[SessionID + "Key"];
			}
			string parentKey = GetParentKey(isDefaultList);

			UdfDefinitionList udfDefList = udfAccess.ReadUdfDefinitionListForKeyFields(parentKey);
			UdfDefinitionList tmpUdfDefList = dfAccess.ReadUdfDefinitionList(parentKey);
			ArrayList udfList = new ArrayList();
			foreach (UdfDefinition def in udfDefList)
			{
				udfList.Add(def);
			}
			foreach (UdfDefinition def in tmpUdfDefList)
			{
				udfList.Add(def);
			}

			// Session must hold CurrentAddressBookKey and loggedInUser; otherwise these casts and
			// calls throw.
			string sAbKey = Session["CurrentAddressBookKey"].ToString();
			string sUserId = ((Valraria.Data.User)Session["loggedInUser"]).UserId.Value;

			Valraria.Data.OptionList abEntryList = Valraria.Data.Column.GetAbEntryMergeFieldList(sAbKey, sUserId);
			// campaignList is filled from GetOpportunityMergeFieldList and emailList from
			// GetCampaignMergeFieldList.
			Valraria.Data.OptionList campaignList = Valraria.Data.Column.GetOpportunityMergeFieldList(sAbKey, sUserId);
			Valraria.Data.OptionList emailList = Valraria.Data.Column.GetCampaignMergeFieldList(sAbKey, sUserId);
			Valraria.Data.OptionList caseMergeList = Valraria.Data.Column.GetCSCaseMergeFieldList(sAbKey, sUserId);

			// The four lists are added in the order address book, case, opportunity, campaign,
			// then sorted. They are copied back into abEntryList, which afterwards holds all four.
			ArrayList mergeList = new ArrayList(abEntryList.Count);
			foreach (Option option in abEntryList) mergeList.Add(option);
			foreach (Option option in caseMergeList) mergeList.Add(option);
			foreach (Option option in campaignList) mergeList.Add(option);
			foreach (Option option in emailList) mergeList.Add(option);

			mergeList.Sort(new Comparers.OptionsComparer());
			abEntryList.Clear();
			foreach (var item in mergeList)
				abEntryList.Add((Valraria.Data.Option)item);

			var maxFields = new ArrayList();
			foreach (Valraria.Data.Option item in abEntryList)
			{
				// The AlternateSortValue is not valid on all columns. 
				int nAlternateSortValue = 0;
				// Any option whose AlternateSortValue is not an integer, or is 0, is skipped. For
				// example "12" is kept with sort value 12, while "0" or "abc" goes to the catch
				// and continues.
				try
				{
					nAlternateSortValue = Int32.Parse(item.AlternateSortValue);
					if (nAlternateSortValue == 0) throw (new System.Exception());
				}
				catch (System.Exception)
				{
					continue;
				}
				string sDisplayValue = item.DisplayValue;
				// These three field values get localized labels instead of DisplayValue. The
				// comparison uses uppercase, so letter case in FieldValue does not matter.
				if (item.FieldValue.ToUpperInvariant().Equals("M.TOTALSUBSCRIBERSOPENEDEMAILS"))
					sDisplayValue = strResMgr.GetString(-1, "GEN_KEYFIELD_UNIQUE_OPENED_EMAILS", true);
				if (item.FieldValue.ToUpperInvariant().Equals("M.TOTALSUBSCRIBERSVISITEDLANDINGPAGEURL"))
					sDisplayValue = strResMgr.GetString(-1, "GEN_KEYFIELD_UNIQUE_CLICKS", true);
				if (item.FieldValue.ToUpperInvariant().Equals("O.TEAMNAME"))
					sDisplayValue = strResMgr.GetString(-1, "GEN_TXT_SALESTEAM", true);

				// The field value is passed wrapped in brackets; for example O.TEAMNAME becomes
				// [O.TEAMNAME].
				MaxField maxField = new MaxField(sDisplayValue, "[" + item.FieldValue + "]", nAlternateSortValue);
				maxFields.Add(maxField); // Combine field lists before assigning to UdfList. 
			}

			Hashtable basicFields = new Hashtable();
			foreach (MaxField maxField in maxFields)
			{
				// Keys are stored uppercased and the first MaxField wins. A later duplicate is
				// left out of basicFields, but its Definition is still added to udfList.
				if (!basicFields.ContainsKey(maxField.Key.ToUpperInvariant()))
				{
					basicFields.Add(maxField.Key.ToUpperInvariant(), maxField);
				}

				if (maxField.Definition != null)
				{
					var def = maxField.Definition;
					udfList.Add(def);
				}
			}

			// Sets both the shared static table and this request's copy, so
			// getFieldNameForBasicField in this request uses what was just built.
			BasicFieldsHash = basicFields;
			SetRequestBasicFieldsHash(basicFields);
			// Hashtable.Add throws if two definitions share a Key, so the combined sources must
			// not repeat one.
			udfList.Sort(new Comparers.UDFComparer());
			this.UdfList = new UdfDefinitionList();
			UdfListHash  = new Hashtable();
			foreach(UdfDefinition def in udfList)
			{
				this.UdfList.Add(def);
				UdfListHash.Add(def.Key, def);
			}
		}

		/// <summary>
		/// Looks in the dictionary for the entity type (1, 2, 3 or 5) and returns the first key
		/// whose value equals typeId or whose key equals "[U.typeId]". For example typeId 7 also
		/// matches the key "[U.7]". Any other entity type, or no match, returns "".
		/// </summary>
		public static string getFieldKeyForBasicField(int entityType, int typeId)
		{
			String sDefFieldKey = "";
			String sCandidate = String.Format("[U.{0}]", typeId);
			if (entityType == 1)//AB
			{
				// We need to match against typeId or sCandidate, but we should return the first one. 
				foreach (KeyValuePair<String, int> pair in MaxField.ABKeyFieldDict)
				{
					if (pair.Value.Equals(typeId) || pair.Key.Equals(sCandidate))
					{
						return pair.Key;
					}
					else if (pair.Value.Equals(1) && typeId == 2)
					{
						// For entity type 1, typeId 2 also matches an entry whose value is 1.
						// Whichever matching entry comes first in enumeration is returned.
						return pair.Key;
					}
				}
			}
			else if (entityType == 2)//Opp
			{
				foreach (KeyValuePair<String, int> pair in MaxField.OppKeyFieldDict)
				{
					if (pair.Value.Equals(typeId) || pair.Key.Equals(sCandidate))
					{
						return pair.Key;
					}
				}
			}
			else if (entityType == 3)//Cam
			{
				foreach (KeyValuePair<String, int> pair in MaxField.CamKeyFieldDict)
				{
					if (pair.Value.Equals(typeId) || pair.Key.Equals(sCandidate))
					{
						return pair.Key;
					}
				}
			}
			else if (entityType == 5)//CS
			{
				foreach (KeyValuePair<String, int> pair in MaxField.CSKeyFieldDict)
				{
					if (pair.Value.Equals(typeId) || pair.Key.Equals(sCandidate))
					{
						return pair.Key;
					}
				}
			}
			return sDefFieldKey;
		}

		/// <summary>
		/// Returns the MaxField label for the key found above, or "" when no key is found, the key
		/// is absent, or the entry is not a MaxField.
		/// </summary>
		public static string getFieldNameForBasicField(int entityType, int typeId)
		{
			String sFieldKey = getFieldKeyForBasicField(entityType, typeId);
			String sFieldName = "";
			if (String.IsNullOrEmpty(sFieldKey))
			{
				return sFieldName;
			}

			// Throws if ReadList has not run since a list was constructed in this request, because
			// the request's table is then null.
			Hashtable basicFields = (HttpContext.Current != null && HttpContext.Current.Items.Contains(BasicFieldsItemKey))
				? (Hashtable)HttpContext.Current.Items[BasicFieldsItemKey] : BasicFieldsHash;
			// basicFields keys are uppercased and sFieldKey is used as given, so only an uppercase
			// dictionary key can match.
			if (basicFields.ContainsKey(sFieldKey) && basicFields[sFieldKey].GetType() == typeof(MaxField))
				sFieldName = ((MaxField)basicFields[sFieldKey]).Label;

			return sFieldName;
		}

		private bool CanShowThisUDF(Valraria.Data.UdfDefinition udf)
		{
			// Rejects type IDs above 59999, IDs 58850 to 58853, 59950, and 59900 unless
			// Editions.IsTeamEdtion is true. For example 60000 is rejected, and 59900 is allowed
			// only in that edition.
			int nTypeID = udf.TypeId;
			bool isAllowed = true;

			//  Lead Banner, Lead Sent Reference, Lead Source Policy No, Lead Source Unique, Lead Source URL. 
			if (nTypeID > 59999 || nTypeID == 58850 || nTypeID == 58851 || nTypeID == 58852 || nTypeID == 58853 ||
			     (nTypeID == 59900 && !Valraria.Portal.Shared.Editions.IsTeamEdtion()) || nTypeID == 59950)
			{
				isAllowed = false;
			}

			return isAllowed;
		}
		private string GetParentKey(bool isDefaultList)
		{
			return GetParentKeyByEntryType(this.Type, isDefaultList);
		}

		/// <summary>
		/// Company, Individual and Contact types, with their lead variants, use their own entity
		/// key, or the AbEntry key when isDefaultList is true. Opportunity, Campaign and CSCase
		/// ignore isDefaultList, and any other type throws.
		/// </summary>
		public static string GetParentKeyByEntryType(EntryTypeEnum EntryType, bool isDefaultList)
		{
			switch (EntryType)
			{
				case EntryTypeEnum.CompanyLead:
				case EntryTypeEnum.Company:
					if (!isDefaultList)
						return (new Company()).Key;
					else
						return (new AbEntry()).Key;
				case EntryTypeEnum.IndividualLead:
				case EntryTypeEnum.Individual:
					if (!isDefaultList)
						return (new Individual()).Key;
					else
						return (new AbEntry()).Key;
				case EntryTypeEnum.ContactLead:
				case EntryTypeEnum.Contact:
					if (!isDefaultList)
						return (new Contact()).Key;
					else
						return (new AbEntry()).Key;
				case EntryTypeEnum.Opportunity:
					return (new Opportunity()).Key;
				case EntryTypeEnum.Campaign:
					return (new AutomatedCampaign()).Key;
                case EntryTypeEnum.CSCase:
					return (new CSCase()).Key;

				default:
					throw (new InvalidEntryTypeException());
			}
		}

		/// <summary>
		/// Removes the session table, dropping every assigned list, not just one KeyFieldListKey.
		/// </summary>
		public static void ClearAssignedFields(System.Web.SessionState.HttpSessionState Session)
		{
			Session.Remove(AssignedFieldsSessionID);
		}

		/// <summary>
		/// Stores the list under KeyFieldListKey, then saves both the key and the whole table in
		/// session.
		/// </summary>
		public void SetAssignedFields(UdfDefinitionList AssignedFields)
		{
			InitAssignedFieldsHash();
			Session[SessionID + "Key"] = KeyFieldListKey;
			this.AssignedFieldsHash[KeyFieldListKey] = AssignedFields;
			Session[AssignedFieldsSessionID] = this.AssignedFieldsHash;
		}

		private void InitAssignedFieldsHash()
		{
			if (this.AssignedFieldsHash == null)
			{
				if(Session[AssignedFieldsSessionID] == null)
				{
					this.AssignedFieldsHash = new Hashtable();
				}
				else
				{
					this.AssignedFieldsHash = (Hashtable)Session[AssignedFieldsSessionID];
				}
			}
		}

		/// <summary>
		/// Returns the stored list object itself, so callers that change it change the table. When
		/// the key is missing, the new empty list is not stored until SetAssignedFields runs.
		/// </summary>
		public UdfDefinitionList GetAssignedFields()
		{
			InitAssignedFieldsHash();

			if (this.KeyFieldListKey != null && this.AssignedFieldsHash.ContainsKey(KeyFieldListKey))
			{
				return (UdfDefinitionList)this.AssignedFieldsHash[KeyFieldListKey];
			}
			else
			{
				return new UdfDefinitionList();
			}
		}

		/// <summary>
		/// Appends the first UdfList definition whose Key matches; nothing is added when none does.
		/// Duplicates are not checked, and UdfList must already be filled by ReadList.
		/// </summary>
		public void AddToAssignedFields(string UdfKey)
		{
			InitAssignedFieldsHash();

			UdfDefinitionList udfs = this.GetAssignedFields();

			foreach (UdfDefinition udf in this.UdfList)
			{
				if (udf.Key == UdfKey)
				{
					udfs.Add(udf);
					break;
				}
			}

			this.SetAssignedFields(udfs);
		}

		/// <summary>
		/// Replaces the assigned list from an encoded string. Entries are separated by "__||__" and
		/// fields by "__##__" in this order: key, detail label, type ID, misc label, right-column
		/// flag. For example "K1__##__Name__##__5__##____##__True" becomes one entry.
		/// </summary>
		public void AddToAssignedFields(string keyFieldNames, bool bIncludeBasicFields, int codeId )
		{
			InitAssignedFieldsHash();
			UdfDefinitionList udfs = this.GetAssignedFields();
			// This clears the stored list itself, so an empty or fully rejected input leaves no
			// fields assigned.
			udfs.Clear();

			if (string.IsNullOrEmpty(keyFieldNames))
			{
				this.SetAssignedFields(udfs);
				return;
			}

			string[] pairs = keyFieldNames.Split(new string[] { "__||__" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < pairs.Length; i++)
			{
				if (!String.IsNullOrEmpty(pairs[i]))
				{
					string[] parts = pairs[i].Split(new string[] { "__##__" }, StringSplitOptions.None);
					// Entries with fewer than five parts or an empty key are skipped.
					if (parts.Length >= 5 && !String.IsNullOrEmpty(parts[0]))
					{
						string isUdfKey = parts[0];
						string sDetailFieldLabel = parts[1];

						string sTypeId = parts[2];
						string sMiscFieldLabel = parts[3];

						// -2 marks an empty type ID. A non-numeric one throws here, outside the
						// try below, and ends the whole call.
						int nTypeId = -2;
						if (!String.IsNullOrEmpty(sTypeId))
						{
							nTypeId = System.Convert.ToInt32(sTypeId);
						}

						// Key 99999 marks a date entry and 99998 a misc entry. The listed type IDs
						// are class types that are handled without a UdfListHash lookup.
						bool isDateType = isUdfKey == "99999";
						bool isMiscType = isUdfKey == "99998";
						bool isClassType = nTypeId == 57998 || nTypeId == 59900 || nTypeId == 60030 || nTypeId == 60031 || nTypeId == 60044 || nTypeId == 60059;

						bool isUDFType = isClassType || (isDateType || isMiscType);
						// Ordinary entries count as found only if their key is in UdfListHash,
						// which ReadList builds.
						bool isUdfFound = !isUDFType && 
										  this.UdfListHash.ContainsKey(isUdfKey);

						// Fallback: the entry is accepted if its type ID is a value in the
						// dictionary for codeId. For codeId 1, type 2 is checked as 1, but TypeId
						// is later reparsed from sTypeId and keeps 2.
						if (!isUdfFound && !isUDFType)
						{
							switch (codeId)
							{
								case 1:
									if (nTypeId == 2) nTypeId = 1;
									isUDFType = MaxField.ABKeyFieldDict.ContainsValue(nTypeId);
									break;
								case 2:
									isUDFType = MaxField.OppKeyFieldDict.ContainsValue(nTypeId);
									break;
								case 3:
									isUDFType = MaxField.CamKeyFieldDict.ContainsValue(nTypeId);
									break;
								case 5:
									isUDFType = MaxField.CSKeyFieldDict.ContainsValue(nTypeId);
									break;
							}
						}

						// A found entry takes its type, code and field name from the definition
						// and its description from the misc label.
						if (isUdfFound)
						{
							UdfDefinition foundUdf = (UdfDefinition)this.UdfListHash[isUdfKey];
							KeyFieldDefinition udf = new KeyFieldDefinition();

							udf.KeyFieldFakeKey = isUdfKey;
							udf.IsUdfField = true;
							udf.TypeId = foundUdf.TypeId;
							udf.CodeId = foundUdf.CodeId;
							udf.FieldName = foundUdf.FieldName;
							udf.KeyFieldDescriptionValue = sMiscFieldLabel;
							udf.RightColumn = parts[4].ToUpperInvariant().Equals("TRUE");
							udfs.Add(udf);
						}
						else if (isUDFType)
						{
							KeyFieldDefinition udf = new KeyFieldDefinition();
							udf.IsUdfField = false;

							try
							{
								// Date and misc entries both get CodeId and TypeId 6.
								if (isDateType)
								{
									udf.CodeId = 6;
									udf.TypeId = 6;
								}
								else if (isMiscType)
								{
									udf.CodeId = 6;
									udf.TypeId = 6;
									if (sMiscFieldLabel.Length > 0)
									{
										udf.KeyFieldDescriptionValue = sMiscFieldLabel;
									}
								}
								else
								{
									if (nTypeId == 57998) //contact individual type - need to set class type Id
									{
										udf.CodeId = 57999;
										udf.IsUdfField = true; //need to set field type to UDF so server can fetch value
									}
									else if (nTypeId == 60030 || nTypeId == 60031 || nTypeId == 59900 || nTypeId == 60044 ||
											 nTypeId == 60059) //individual position - need to set class type Id
									{
										// These type IDs get CodeId 0 and are marked as UDF
										// fields.
										udf.CodeId = 0;
										udf.IsUdfField = true; //need to set field type to UDF so server can fetch value
									}
									else
									{
										udf.CodeId = codeId;
									}

									udf.TypeId = System.Convert.ToInt32(sTypeId);
								}

								udf.FieldName = sDetailFieldLabel;
								udf.RightColumn = parts[4].ToUpperInvariant().Equals("TRUE");

								// Entries with a negative type ID or an empty detail label are
								// dropped, for example one whose second part is "".
								if (udf.TypeId < 0 || String.IsNullOrEmpty(udf.FieldName))
								{
									continue;
								}
								udfs.Add(udf);
							}
							catch{}
						}
					}
				}
			}
			// Saved even when nothing was accepted, which stores the cleared list.
			this.SetAssignedFields(udfs);
		}

		/// <summary>
		/// Removes only the first entry whose Key matches, then saves the list.
		/// </summary>
		public void RemoveFromAssignedFields(string UdfKey)
		{
			InitAssignedFieldsHash();
			UdfDefinitionList udfs = this.GetAssignedFields();

			for (int ii = 0; ii < udfs.Count; ii++)
			{
				if (udfs[ii].Key == UdfKey)
				{
					udfs.Remove(ii);
					break;
				}
			}

			this.SetAssignedFields(udfs);
		}
	}
}
