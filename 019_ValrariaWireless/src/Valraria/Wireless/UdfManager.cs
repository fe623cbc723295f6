using System;
using System.Web.SessionState;
using Valraria.Data;

namespace Valraria.Wireless
{
	/// <summary>A user-defined field of an entry as the details pages show it: its definition and its value.</summary>
	public class MyUdf
	{
		public MyUdf(UdfDefinition definition)
		{
			this.definition = definition;
		}

		public UdfDefinition definition;

		public string Key
		{
			get { return definition.Key; }
		}

		public string Name
		{
			get { return definition.FieldName; }
		}

		/// <summary>The key of the field that holds the value.</summary>
		public string FieldKey
		{
			get { return definition.Field == null ? "" : definition.Field.Key; }
		}

		/// <summary>The value as text in the pages' culture ("" when the field has none).</summary>
		public string DisplayValue
		{
			get { return definition.Field == null ? "" : definition.Field.ToFriendlyString(MaxData.GetPortalCulture()); }
		}
	}

	/// <summary>Finds user-defined fields in the lists the data layer reads.</summary>
	public static partial class UdfManager
	{
		/// <summary>The definition of the given field type in <paramref name="list"/> (null when it isn't there).</summary>
		public static UdfDefinition GetUdfDefByID(UdfDefinitionList list, int typeId)
		{
			if (list == null)
				return null;
			foreach (UdfDefinition definition in list)
				if (definition.TypeId == typeId)
					return definition;
			return null;
		}

		/// <summary>The field of the given type in <paramref name="list"/> with its value (null when it isn't there).</summary>
		public static MyUdf GetMyUdfByID(UdfDefinitionList list, int typeId)
		{
			UdfDefinition definition = GetUdfDefByID(list, typeId);
			return definition == null ? null : new MyUdf(definition);
		}

		/// <summary>The definition of the user-defined field <paramref name="fieldKey"/> of the owner type's records
		/// (MaxFieldOwnerType), read through <paramref name="access"/> (user-defined or detail fields) once a session.</summary>
		public static UdfDefinitionList ReadUdfDefinitionList(HttpSessionState session, UdfAccess access, string ownerType, string fieldKey, bool includeItems)
		{
			string cacheKey = "__udfdef_" + access.GetType().Name + "_" + ownerType + "_" + fieldKey + "_" + includeItems;
			UdfDefinitionList list = session == null ? null : session[cacheKey] as UdfDefinitionList;
			if (list == null)
			{
				list = access.ReadUdfDefinitionList(MaxFields.OwnerObjectKey(ownerType), fieldKey, includeItems);
				if (session != null)
					session[cacheKey] = list;
			}
			return list;
		}
	}
}
