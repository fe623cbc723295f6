using System;
using System.Collections.Generic;
using Valraria.Data;

namespace Valraria.Wireless
{
	/// <summary>
	/// A field a saved search may test, as the search prompt dialog handles it: its code as the search string names it
	/// (a record field's name, or a user-defined field's key), its kind, and for a user-defined field its definition.
	/// </summary>
	public class MaxField
	{
		public MaxField(string key, MxFieldDataType type)
		{
			Key = key;
			Type = type;
			EntryPickerParameterString = "";
		}

		public string Key { get; private set; }

		public MxFieldDataType Type { get; set; }

		/// <summary>The user-defined field's definition (null for a record field).</summary>
		public UdfDefinition Definition { get; set; }

		public bool IsDate { get; set; }
		public bool IsNumeric { get; set; }
		public bool IsDuration { get; set; }

		/// <summary>Whether the field holds the key of an address book entry (picked with the entry search).</summary>
		public bool IsAbEntryKey { get; set; }

		/// <summary>What the entry search of an entry key field looks for ("contacts_only" for a contact's key).</summary>
		public string EntryPickerParameterString { get; set; }
	}

	/// <summary>A record field whose values come from an option list (users, groups, fixed codes).</summary>
	public class MaxFieldUser : MaxField
	{
		public MaxFieldUser(string key, MxField field)
			: base(key, MxFieldDataType.OptionField)
		{
			mxField = field;
			// numbered lists (status, stage, probability) read as ranges in the order of their values
			DoMakeRangeFromPrevious = field is MxInteger;
		}

		public MxField mxField;

		public bool DoMakeRangeFromPrevious;
	}

	/// <summary>The fields an owner type's searches may test: its record's fields and, with the right to read them,
	/// its user-defined fields.</summary>
	public class MaxFields
	{
		private readonly List<MaxField> fields = new List<MaxField>();

		/// <summary>The key of the owner type's records, under which its user-defined fields are defined.</summary>
		public static string OwnerObjectKey(string ownerType)
		{
			switch (ownerType)
			{
				case MaxFieldOwnerType.Opportunity: return new Opportunity().Key;
				case MaxFieldOwnerType.CustomerCase: return new CSCase().Key;
				case MaxFieldOwnerType.Campaign: return new Campaign().Key;
				case MaxFieldOwnerType.Task: return new Task().Key;
				default: return new AbEntry().Key;
			}
		}

		/// <summary>The field whose code is <paramref name="code"/> (case ignored); null when there is none.</summary>
		public MaxField GetFieldByCleanCode(string code)
		{
			foreach (MaxField field in fields)
				if (string.Equals(field.Key, code, StringComparison.OrdinalIgnoreCase))
					return field;
			return null;
		}

		/// <summary>Adds the fields of <paramref name="record"/>, their codes prefixed with <paramref name="prefix"/>.</summary>
		protected void AddRecordFields(MxAbObject record, string prefix)
		{
			foreach (MxField field in record.FieldList)
			{
				string key = prefix + field.FieldName;
				if (string.IsNullOrEmpty(field.FieldName) || GetFieldByCleanCode(key) != null)
					continue;
				if (field.OptionListDefined && (field is MxString || field is MxInteger))
				{
					fields.Add(new MaxFieldUser(key, field));
					continue;
				}
				MaxField maxField = new MaxField(key, TypeOf(field))
				{
					IsDate = field is MxDateTime,
					IsNumeric = field is MxInteger || field is MxLong || field is MxDouble,
					IsDuration = field is MxDuration
				};
				if (field is MxString && field.FieldName.EndsWith("Key", StringComparison.OrdinalIgnoreCase))
				{
					maxField.IsAbEntryKey = true;
					if (field.FieldName.IndexOf("Contact", StringComparison.OrdinalIgnoreCase) >= 0)
						maxField.EntryPickerParameterString = "contacts_only";
				}
				fields.Add(maxField);
			}
		}

		/// <summary>Adds the user-defined fields of the owner type's records when the user may read them.</summary>
		protected void AddUserFields(ValrariaDataAccess mda, bool udfRead, string ownerType)
		{
			if (!udfRead)
				return;
			foreach (UdfDefinition definition in mda.UdfAccess.ReadUdfDefinitionList(OwnerObjectKey(ownerType)))
			{
				if (GetFieldByCleanCode(definition.Key) != null)
					continue;
				fields.Add(new MaxField(definition.Key, MxFieldDataType.UserField)
				{
					Definition = definition,
					IsDate = definition.DataType == MxFieldType.MX_FIELD_TYPE_DATE,
					IsNumeric = definition.DataType == MxFieldType.MX_FIELD_TYPE_DOUBLE || definition.DataType == MxFieldType.MX_FIELD_TYPE_INT,
					IsDuration = definition.DataType == MxFieldType.MX_FIELD_TYPE_DURATION
				});
			}
		}

		private static MxFieldDataType TypeOf(MxField field)
		{
			if (field is MxDateTime)
				return MxFieldDataType.DateTime;
			if (field is MxDouble)
				return MxFieldDataType.Double;
			if (field is MxInteger || field is MxLong)
				return MxFieldDataType.Integer;
			if (field is MxTable)
				return MxFieldDataType.Table;
			if (field is MxString)
				return MxFieldDataType.String;
			return MxFieldDataType.Unknown;
		}
	}

	/// <summary>The fields of address book entries (companies, individuals and contacts).</summary>
	public class MaxAbEntryFields : MaxFields
	{
		/// <param name="prefix">"ABENTRY_" when the entry's fields are tested by a case or opportunity search.</param>
		/// <param name="standardFieldsOnly">Lists the entry's record fields only (the linked entry's fields that a case
		/// or opportunity search names with the prefix).</param>
		public MaxAbEntryFields(ValrariaDataAccess mda, bool udfRead, string prefix, bool standardFieldsOnly = false)
		{
			AddRecordFields(new Company(), prefix);
			AddRecordFields(new Individual(), prefix);
			AddRecordFields(new Contact(), prefix);
			if (!standardFieldsOnly)
				AddUserFields(mda, udfRead, MaxFieldOwnerType.AbEntry);
		}
	}

	public class MaxCSCaseFields : MaxFields
	{
		public MaxCSCaseFields(ValrariaDataAccess mda, bool udfRead)
		{
			AddRecordFields(new CSCase(), "");
			AddUserFields(mda, udfRead, MaxFieldOwnerType.CustomerCase);
		}
	}

	public class MaxOpportunityFields : MaxFields
	{
		public MaxOpportunityFields(ValrariaDataAccess mda, bool udfRead)
		{
			AddRecordFields(new Opportunity(), "");
			AddUserFields(mda, udfRead, MaxFieldOwnerType.Opportunity);
		}
	}

	public class MaxCampaignFields : MaxFields
	{
		public MaxCampaignFields(ValrariaDataAccess mda, bool udfRead)
		{
			AddRecordFields(new Campaign(), "");
			AddUserFields(mda, udfRead, MaxFieldOwnerType.Campaign);
		}
	}

	public class MaxTaskFields : MaxFields
	{
		public MaxTaskFields(ValrariaDataAccess mda, bool udfRead)
		{
			AddRecordFields(new Task(), "");
			AddUserFields(mda, udfRead, MaxFieldOwnerType.Task);
		}
	}

	/// <summary>The data types of user-defined fields that the search prompt tells apart (a definition's DataType).</summary>
	public static class MxUserFieldDataType
	{
		/// <summary>A list of items to pick from (a table field).</summary>
		public const int UserList = MxFieldType.MX_FIELD_TYPE_TABLE;
	}

	/// <summary>The option lists of users (and groups) that OptionAccess.ReadSearchList fills with the address book's
	/// users: a search on them offers "current user" and "public" as well.</summary>
	public enum MxSystemOptionId
	{
		User = 82001,
		Salesperson = 82024,
		CSPerson = 82025,
		ConfiguredUsers = 82038,
		CurrentUserGroup = 82053
	}
}
