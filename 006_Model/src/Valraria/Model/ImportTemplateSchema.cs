using System;
using System.Linq;

namespace Valraria.Model
{
	/// <summary>
	/// Valraria Import Template Schema
	/// </summary>
	public class ImportTemplateSchema : MxObjectSchema
	{
		/// <summary>
		/// Valraria Import Template
		/// </summary>
		override public string ValrariaType { get { return "ImportTemplate"; } }

		/// <summary>
		/// Minimum Version: (SFX Version, DLL Build version 2)
		/// </summary>
		static public readonly VersionInfo Version_Current = new VersionInfo(0, 2);

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="ctx"></param>
		/// <param name="code"></param>
		public ImportTemplateSchema(IAccessContext ctx, FieldCode code)
			: base(ctx, code)
		{
			// The version is fixed at Version_Current, since this schema reads no compatibility
			// version from the context.
			Version = Version_Current;
			Entry = true;
		}

		/// <summary>
		/// Creates ImportTemplateObject
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public override T CreateObject<T>()
		{
			// T must be a type a ImportTemplateObject can be assigned to, such as the class itself
			// or one of its base types or interfaces; otherwise the result is null.
			if (typeof(T).IsAssignableFrom(typeof(ImportTemplateObject)))
			{
				return new ImportTemplateObject(this) as T;
			}
			return default;
		}

		/// <summary>
		/// Adds Properties
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="includeLabels"></param>
		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// Creation dates are read as stored in UTC and converted through the context's
			// date-time settings.
			IDateTimeContext dtc = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true  };
			Add(new FieldCode(Code, "__id"), (fieldCode) => new MxInt32KeySchema("ITKeyId", AContext, fieldCode, (keySchema) => { return new ImportTemplateKey(keySchema); }) { Sortable = true }, propertyName);
			Add(new FieldCode(Code, "__owner"), (fieldCode) => new UidSchema(AContext, fieldCode) { Sortable = true }, propertyName);
			Add(new FieldCode(Code, "__crdate"), (fieldCode) => new DateTimeSchema(dtc, AContext, fieldCode) { Sortable = true }, propertyName);
			Add(new FieldCode(Code, "fn"), (fieldCode) => new StringSchema(AContext, fieldCode) { Sortable = true }, propertyName);
			Add(new FieldCode(Code, "idf"), (fieldCode) => new StringSchema(AContext, fieldCode) , propertyName);
			// An empty Queryable list and Assignable = false keep "osql" out of queries and
			// assignment.
			Add(new FieldCode(Code, "osql"), (fieldCode) => new StringSchema(AContext, fieldCode) { Queryable = new string[0], Assignable = false }, propertyName);
		}

		/// <summary>
		/// Gets Display value
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public string GetDisplayValue(IImportTemplateObject o)
		{
			// A null object gives null, and a template with no "fn" value gives an empty string.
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
		/// Validates ImportTemplateObject
		/// </summary>
		/// <param name="v"></param>
		/// <param name="msg"></param>
		/// <returns></returns>
		public override bool Validate(IValue v, ref string msg)
		{
			if (v != null)
			{
				// Values of any other type fail validation without a message.
				if (typeof(ImportTemplateObject).IsAssignableFrom(v.GetType()))
				{
					return DoValidate(v as MxMultiValue, ref msg);
				}
				return false;
			}
			return false;
		}
	}
}
