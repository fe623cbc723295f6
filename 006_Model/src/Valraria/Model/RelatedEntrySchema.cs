/*
 * Schema for related-entry records. It builds fixed key, entry, note, date and profile properties,
 * and adds user-defined fields on demand through the context's UDF definition access, keyed by
 * this schema's client type. AddProperty uses the requested property name to choose between the
 * marker for the whole UDF collection and a single UDF field. PreReadDynamicProperties loads those
 * definitions ahead of time in one batch, and Validate accepts only RelatedEntryObject values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Valraria.Model;
using Valraria.Model.Access;

namespace Valraria.Model
{
	public class RelatedEntrySchema : UdfObjectSchema
	{
		public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 2);

		///<inheritdoc/>
		public override string ValrariaType
		{
			get
			{
				return "_relatedEntry";
			}
		}

		/// <summary>
		/// The base receives ClientType.Unknown; the UDF reads below pass this.clientType.
		/// </summary>
		public RelatedEntrySchema(IAccessContext ctx, FieldCode code) : base(ctx, code, ClientType.Unknown)
		{
			this.Version = CurrentVersion;
			this.Entry = true;
		}

		public override T CreateObject<T>()
		{

			// Any T that RelatedEntryObject cannot be assigned to yields default, which is null
			// for reference types.
			if (typeof(T).IsAssignableFrom(typeof(RelatedEntryObject)))
				return new RelatedEntryObject(this) as T;

			return default;
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// The definition records from the full overload are dropped, and that overload always
			// returns them as null anyway.
			AddProperty(propertyName, includeLabels, out IEnumerable<UdfDefinitionRecord> DefinitionRecords);
		}

		protected override void AddProperty(string propertyName, bool includeLabels, out IEnumerable<UdfDefinitionRecord> DefinitionRecords)
		{
			DefinitionRecords = null;

			// The fixed properties are passed to Add with the requested name on every call, before
			// any UDF handling.
			Add(new FieldCode(this.Code, "Key"), c => new MxEntityKeySchema("_contactKey", this.AContext, c, key => new RelatedEntryKey(key)) 
			{ Name = "Key", Sortable = true }, propertyName);
			Add(new FieldCode(this.Code, "PrimaryAbEntry"), c => new MxEntityKeySchema("_abEntryKey", this.AContext, c, key => new AbEntryKey(key as MxFieldSchema)) 
			{ Name = "Primary AbEntry", Queryable = new string[] { "Key", "Id" }, Sortable = true }, propertyName);
			Add(new FieldCode(this.Code, "SecondaryMajorEntry"), c => new MxEntityKeySchema("_abEntryKey", this.AContext, c, key => new AbEntryKey(key as MxFieldSchema)) 
			{ Name = "Secondary Major Entry", Queryable = new string[] { "Key", "Id" }, Sortable = true}, propertyName);
			Add(new FieldCode(this.Code, "AbEntry"), c => new AbEntrySchema(this.AContext, c, ClientType.AbEntry)
			{ Name = "AbEntry", Nullable = true, Assignable = false }, propertyName);
			Add(new FieldCode(this.Code, "RelationshipNote"), c => new StringSchema(this.AContext, c) { Name = "RelationshipNote" }, propertyName);
			Add(new FieldCode(this.Code, "LastModified"), c => new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, c) { Name = "Last Modified", Sortable = true }, propertyName);
			Add(new FieldCode(this.Code, "Task"), c => new MxEntityKeySchema("_contactKey", this.AContext, c, key => new RelatedEntryKey(key)) 
			{ Name = "Task", Queryable = new string[] { }, Nullable = true, Assignable = false }, propertyName);
			Add(new FieldCode(this.Code, "Profile"), c => new StringSchema(this.AContext, c) { Name = "Profile", Assignable = false, Queryable = new string[] { } }, propertyName);


			Action<UdfDefinitionRecord> fnCreateUdfProperty = c =>
			{
				// A missing definition record counts as type 0; only records typed as
				// SystemTypes.Udf add a field.
				int typeId = c?.TypeId ?? 0;
				if (typeId == (int)Valraria.Model.SystemTypes.Udf)
				{
					Add(new UdfFieldCode(this.Code, "Udf", c), fc => CreateUdfProperty(fc, c), propertyName);
				}
			};


			if (propertyName != null)
				if (propertyName.IndexOf("Udf_", StringComparison.OrdinalIgnoreCase) < 0)
				{
					string lowercasedValue = propertyName.ToLower();
					if (lowercasedValue == "udf_relatedentry")
						propertyName = UdfDefinitionRecord.TypeId2Code((int)SystemTypes.Udf);
				}

			// With no specific name, the UDF definition is read by the Udf system type id and
			// added as the collection entry.
			if (propertyName == null)
			{
				//just add Udf collection marker
				fnCreateUdfProperty(this.AContext.UdfDefinitionAccess.ReadById((int)this.clientType, (int)SystemTypes.Udf));
				return;
			}

			// "Udf_" anywhere in the name, in any case, selects a single definition looked up by
			// code; other names add no UDF property.
			if (propertyName != null && propertyName.IndexOf("Udf_", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				//just add this property
				fnCreateUdfProperty(this.AContext.UdfDefinitionAccess.ReadByCode((int)this.clientType, propertyName));
				return;
			}
		}

		public override void PreReadDynamicProperties(IEnumerable<string> scodes)
		{
			// A null list falls back to a Read for this client type with a null filter instead of
			// a by-code pre-read.
			if (scodes != null)
			{
				// The set drops duplicate codes, so each one is pre-read only once.
				HashSet<string> preReadCodes = new HashSet<string>();
				foreach (var scode in scodes)
				{
					if (scode.IndexOf("Udf_", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						preReadCodes.Add(scode);
					}
					else
					{
						string lowercasedValue = scode.ToLower();
						if (lowercasedValue == "udf_relatedentry")
						{
							preReadCodes.Add(UdfDefinitionRecord.TypeId2Code((int)SystemTypes.Udf));
						}
					}
				}
				// The batch call is skipped when no code matched, so an empty or UDF-free list
				// reads nothing.
				if(preReadCodes.Count > 0)
				{
					this.AContext.UdfDefinitionAccess.PreReadByCode((int)this.clientType,preReadCodes);
				}
			}
			else
				this.AContext.UdfDefinitionAccess.Read((int)this.clientType, null);

		}

		/// <summary>
		/// Retrieves the application collection applicable for the schema object.
		/// </summary>
		/// <returns>Returns the application collection applicable for the schema object.</returns>
		public override List<string> GetAppliesTo(int clientType)
		{
			// The client type argument is ignored, and a new empty list comes back on each call.
			return new List<string>();
		}

		/// <summary>
		/// Validates the specified value.
		/// </summary>
		/// <param name="v">The value to validate.</param>
		/// <param name="msg">The specified reference that will contains the error message.</param>
		/// <returns>Returns a value whether the specified value is valid.>/returns>
		public override bool Validate(IValue v, ref string msg)
		{
			if (v == null)
			{
				// Failures here leave msg unchanged; only DoValidate receives it.
				return false;
			}
			else if (!typeof(RelatedEntryObject).IsAssignableFrom(v.GetType()))
			{
				return false;
			}
			return this.DoValidate(v as MxMultiValue, ref msg);
		}

	}
}
