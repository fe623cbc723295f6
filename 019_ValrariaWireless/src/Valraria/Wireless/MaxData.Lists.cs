using System;
using System.Collections;
using System.Globalization;
using System.Web.SessionState;
using System.Web.UI;
using Valraria.Data;

namespace Valraria.Wireless
{
	// The helpers of the mobile pages for option lists, user-defined fields, detail rows and saved searches.
	public static partial class MaxData
	{
		#region Option lists

		/// <summary>The options a field may take.</summary>
		public static OptionList ReadOptionList(Page page, OptionAccess access, MxField field)
		{
			return access.ReadSearchList(field);
		}

		/// <summary>The text of the option a field holds (the field's own text when no option matches).</summary>
		public static string GetOptionListDisplayValue(Page page, OptionAccess access, MxField field)
		{
			string value = field.ToFriendlyString(CultureInfo.InvariantCulture);
			foreach (Option option in access.ReadSearchList(field))
				if (option.FieldValue == value)
					return option.DisplayValue;
			return field.ToFriendlyString(GetPortalCulture());
		}

		/// <summary>The options sorted by their text.</summary>
		public static OptionList SortOptionList(OptionList list)
		{
			ArrayList options = new ArrayList(list);
			options.Sort(new OptionDisplayValueComparer());
			OptionList sorted = new OptionList();
			foreach (Option option in options)
				sorted.Add(option);
			return sorted;
		}

		/// <summary>A list field's items sorted by their sort value.</summary>
		public static OptionList SortUdfTableItems(UdfDefinition definition)
		{
			ArrayList options = new ArrayList(definition.Items);
			options.Sort(new OptionSortValueComparer());
			OptionList sorted = new OptionList();
			foreach (Option option in options)
				sorted.Add(option);
			return sorted;
		}

		private class OptionDisplayValueComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return Comparer.DefaultInvariant.Compare(((Option)x).DisplayValue, ((Option)y).DisplayValue);
			}
		}

		private class OptionSortValueComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return Comparer.DefaultInvariant.Compare(((Option)x).AlternateSortValue, ((Option)y).AlternateSortValue);
			}
		}

		#endregion

		#region Detail rows

		/// <summary>One row of an entry's details: label, value and "*" for a mandatory field; no row (an empty list)
		/// for an empty value unless blank fields are shown.</summary>
		public static ArrayList buildDisplayItem(HttpSessionState session, string label, string value, bool mandatory, bool showBlank)
		{
			ArrayList row = new ArrayList();
			if (string.IsNullOrEmpty(value) && !showBlank)
				return row;
			row.Add(label ?? "");
			row.Add(value ?? "");
			row.Add(mandatory ? "*" : "");
			return row;
		}

		/// <summary>The detail row of a user-defined field (an empty list when there is no field).</summary>
		public static ArrayList getDisplayField(HttpSessionState session, UdfDefinition udf, bool showBlank, MxDurationNames durationNames)
		{
			if (udf == null || udf.Field == null)
				return new ArrayList();
			string value = udf.Field.ToFriendlyString(GetPortalCulture(), "", durationNames);
			return buildDisplayItem(session, udf.FieldName, value, udf.Mandatory, showBlank);
		}

		/// <summary>The field a key field definition stands for: a user-defined field of the entry, or a system field.</summary>
		public static UdfDefinition getUDFById(UdfDefinitionList udfDefList, UdfDefinitionList sysUdfDefList, KeyFieldDefinition definition)
		{
			UdfDefinition udf = definition.IsUdfField ? UdfManager.GetUdfDefByID(udfDefList, definition.TypeId) : null;
			return udf ?? UdfManager.GetUdfDefByID(sysUdfDefList, definition.TypeId);
		}

		/// <summary>Remembers the key of the entry the user is working in (the session's "__max_parent_keys").</summary>
		public static void AddKeyToSessionHashTable(Page page, string key)
		{
			Hashtable keys = page.Session["__max_parent_keys"] as Hashtable;
			if (keys == null)
			{
				keys = new Hashtable();
				page.Session["__max_parent_keys"] = keys;
			}
			if (!string.IsNullOrEmpty(key))
				keys[key] = DateTime.Now;
		}

		#endregion

		#region Saved searches

		/// <summary>Whether a saved search asks the user for values before it runs.</summary>
		public static bool DoesSearchCatalogNeedPromptForValues(SearchCatalog catalog)
		{
			return catalog.PropertyAbEntryPromptValues.Value || catalog.PropertyOpportunityPromptValues.Value
				|| catalog.PropertyCampaignPromptValues.Value || catalog.PropertyCSCasePromptValues.Value;
		}

		/// <summary>Whether a saved search of the owner type (ABENTRY, OPPORTUNITY, CSCASE, CAMPAIGN) matches all its
		/// conditions (rather than any).</summary>
		public static bool IsMatchAllSearch(string ownerType, SearchCatalog catalog)
		{
			switch ((ownerType ?? "").Replace("_A", ""))
			{
				case "OPPORTUNITY": return !catalog.PropertyOpportunityOr.Value;
				case "CSCASE": return !catalog.PropertyCSCaseOr.Value;
				case "CAMPAIGN": return !catalog.PropertyCampaignOr.Value;
				default: return !catalog.PropertyAbEntryOr.Value;
			}
		}

		#endregion
	}
}
