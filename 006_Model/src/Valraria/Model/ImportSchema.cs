using System;
using System.Linq;

namespace Valraria.Model
{
	/// <summary>
	/// Import Local object schema definitions
	/// </summary>
	public class ImportSchema : MxObjectSchema
	{
		/// <summary>
		/// Import status type
		/// </summary>
		public enum Status
		{
			/// <summary>
			/// Unknown
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// Ready
			/// </summary>
			Ready = 1,
			/// <summary>
			/// Import is in Progress
			/// </summary>
			InProgress = 2,
			/// <summary>
			/// Import is complete
			/// </summary>
			Done = 3,
			/// <summary>
			/// Import has Failed
			/// </summary>
			Failed = 4
		}

		/// <summary>
		/// Enumeration values
		/// </summary>
		public class StatusSchema : RefIntegerSchema
		{
			/// <summary>
			/// Ctor
			/// </summary>
			/// <param name="ctx"></param>
			/// <param name="code"></param>
			public StatusSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
			{
			}

			/// <summary>
			/// Display value of type
			/// </summary>
			/// <param name="value"></param>
			/// <returns></returns>
			public override string GetDisplayValue(int value)
			{
				// Any value outside 1 to 4 shows as "Unknown", matching Status.Unknown = 0. These
				// strings must be kept in step with the Status enum.
				switch(value)
				{
					default:
						return "Unknown";
					case 1:
						return "Ready";
					case 2:
						return "In Progress";
					case 3:
						return "Done";
					case 4:
						return "Failed";
				}
			}
		}

		/// <summary>
		/// GetObjectType
		/// </summary>
		/// <value></value>
		public override string ValrariaType { get { return "Import"; } }

		/// <summary>
		/// Minimum Version: (SFX Version, DLL Build version 2)
		/// </summary>
		static public readonly VersionInfo Version_Current = new VersionInfo(0, 2);

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="ctx"></param>
		/// <param name="code"></param>
		public ImportSchema(IAccessContext ctx, FieldCode code)
			: base(ctx, code)
		{
			// The version is fixed at Version_Current, since this schema reads no compatibility
			// version from the context.
			Version = Version_Current;
			Entry = true;
		}

		/// <summary>
		/// Format Import.Property() property list
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="includeLabels"></param>
		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// All import timestamps share this context, so they are read as stored in UTC.
			IDateTimeContext dtc = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true  };
			Add(new FieldCode(Code, "__id"), (fieldCode) => new MxEntityKeySchema("entid", AContext, fieldCode, (keySchema) => { return new ImportKey(keySchema); }) { Sortable = true }, propertyName);
			Add(new FieldCode(Code, "__owner"), (fieldCode) => new UidSchema(AContext, fieldCode) { Sortable = true }, propertyName);
			Add(new FieldCode(Code, "__crdate"), (fieldCode) => new DateTimeSchema(dtc, AContext, fieldCode) { Sortable = true }, propertyName);
			Add(new FieldCode(Code, "fn"), (fieldCode) => new StringSchema(AContext, fieldCode) { Sortable = true }, propertyName);
			Add(new FieldCode(Code, "status"), (fieldCode) => new StatusSchema(AContext, fieldCode) { Sortable = true }, propertyName);
			Add(new FieldCode(Code, "idf"), (fieldCode) => new StringSchema(AContext, fieldCode), propertyName);
			// The template link is nullable and cannot be queried, so an import may exist without
			// a template.
			Add(new FieldCode(Code, "itid"), (fieldCode) => new MxInt32KeySchema("itid", AContext, fieldCode, (keySchema) => { return new FavoriteListKey(keySchema); }) { Queryable = new string[0], Nullable = true }, propertyName);
			// Start and end stay null until the import has run, so both are nullable.
			Add(new FieldCode(Code, "imstart"), (fieldCode) => new DateTimeSchema(dtc, AContext, fieldCode) { Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "imover"), (fieldCode) => new DateTimeSchema(dtc, AContext, fieldCode) { Nullable = true, Sortable = true }, propertyName);
			// The record counts are nullable so that an import that has not run holds no counts
			// rather than zeros.
			Add(new FieldCode(Code, "imrecd"), (fieldCode) => new IntegerSchema(AContext, fieldCode) { Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "imkept"), (fieldCode) => new IntegerSchema(AContext, fieldCode) { Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "imdupl"), (fieldCode) => new IntegerSchema(AContext, fieldCode) { Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "imrejc"), (fieldCode) => new IntegerSchema(AContext, fieldCode) { Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "osql"), (fieldCode) => new StringSchema(AContext, fieldCode) { Queryable = new string[0], Assignable = false }, propertyName);
		}

		/// <summary>
		/// Return Display Value of Import
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public string GetDisplayValue(IImportObject o)
		{
			// A null object gives null, and an import with no name gives an empty string.
			if (o != null)
			{
				if (o.HasPropertyValue("fn"))
				{
					return ((IMultiValue)o).Property<IStringValue>("fn").Value;
				}
				return "";
			}
			return null;
		}

		/// <summary>
		/// Call to validate remote message
		/// </summary>
		/// <param name="v"></param>
		/// <param name="msg"></param>
		/// <returns></returns>
		public override bool Validate(IValue v, ref string msg)
		{
			if (v != null)
			{
				// Only ImportObject and its subclasses pass; any other value fails without a
				// message.
				if (typeof(ImportObject).IsAssignableFrom(v.GetType()))
				{
					return DoValidate(v as MxMultiValue, ref msg);
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Import Object
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public override T CreateObject<T>()
		{
			// Returns null for reference types when T cannot hold an ImportObject.
			if (typeof(T).IsAssignableFrom(typeof(ImportObject)))
			{
				return new ImportObject(this) as T;
			}
			return default(T);
		}
	}
}
