using System;

namespace Valraria.Model
{
	/// <summary>
	/// Free time object schema definitions
	/// </summary>
	public class FreeTimeSchema : MxObjectSchema
	{
		/// <summary>
		/// GetObjectType
		/// </summary>
		/// <value></value>
		public override string ValrariaType { get { return "FreeTime"; } }

		/// <summary>
		/// Minimum Version
		/// </summary>
		static public readonly VersionInfo Version_Current = new VersionInfo(0, 1);


		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="ctx"></param>
		/// <param name="code"></param>
		public FreeTimeSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			// The version is fixed at Version_Current (0, 1), since this schema reads no
			// compatibility version from the context.
			Version = Version_Current;
			Entry = true;
		}

		/// <summary>
		/// Format FreeTime.Property() property list
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="includeLabels"></param>
		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			IDateTimeContext dtc = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true  };
			Add(new FieldCode(Code, "__id"), (fieldCode) => new KeySchema("entid", AContext, fieldCode, (keySchema) => { return new FreeTimeKey(keySchema); }), propertyName);
			Add(new FieldCode(Code, "ftname"), (fieldCode) => new StringSchema(AContext, fieldCode), propertyName);
			Add(new FieldCode(Code, "osql"), (fieldCode) => new StringSchema(AContext, fieldCode), propertyName);
			// Start and end accept a date only, with no time part, so an entry covers whole days.
			Add(new FieldCode(Code, "ftstart"), (fieldCode) => new DateTimeSchema(dtc, AContext, fieldCode) { AllowDate = DateTimePart.On, AllowTime = DateTimePart.Off }, propertyName);
			Add(new FieldCode(Code, "ftend"), (fieldCode) => new DateTimeSchema(dtc, AContext, fieldCode) { AllowDate = DateTimePart.On, AllowTime = DateTimePart.Off }, propertyName);
			// The security status cannot be assigned through this schema.
			Add(new FieldCode(Code, "ftsecstatus"), (fieldCode) => new ApptSecStatusSchema(AContext, fieldCode) { Assignable = false }, propertyName);
		}

		/// <summary>
		/// Return Display Value of FreeTime
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public string GetDisplayValue(IFreeTimeObject o)
		{
			if (o != null)
			{
				// The name is read from "ftname"; an entry without a name shows as
				// an empty string.
				if (o.HasPropertyValue("ftname"))
				{
					return ((IMultiValue)o).Property<IStringValue>("ftname").Value;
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
				// This check accepts FreeTimeObject values.
				if (typeof(FreeTimeObject).IsAssignableFrom(v.GetType()))
				{
					return DoValidate(v as MxMultiValue, ref msg);
				}
				return false;
			}
			return false;
		}
		
		/// <summary>
		/// Creates FreeTimeObject
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public override T CreateObject<T>()
		{
			// The first check passes for T being IFreeTimeObject or one of its base types; the
			// second also covers the FreeTimeObject class itself. Any other T gives null.
			if (typeof(T).IsAssignableFrom(typeof(IFreeTimeObject)))
			{
				return new FreeTimeObject(this) as T;
			}
			if (typeof(T).IsAssignableFrom(typeof(FreeTimeObject)))
			{
				return new FreeTimeObject(this) as T;
			}
			return default(T);
		}
	}
}
