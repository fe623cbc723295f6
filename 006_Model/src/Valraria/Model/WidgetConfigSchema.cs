using System;

namespace Valraria.Model
{
	/// <summary>
	/// Schema of a Widget Configuration
	/// </summary>
	public class WidgetConfigSchema : MxObjectSchema
	{
		/// <summary>
		/// Get Valraria type name
		/// </summary>
		public override string ValrariaType
		{
			get { return "WidgetConfig"; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public WidgetConfigSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			// Internal marks this schema as one that is not meant for general use.
			Version = new VersionInfo(0, 1);
			Internal = true;
		}

		/// <summary>
		/// Create object instance for this schema.
		/// </summary>
		public override T CreateObject<T>()
		{
			// Unrelated types get null rather than an exception.
			return typeof(T).IsAssignableFrom(typeof(WidgetConfigObject)) ? new WidgetConfigObject(this) as T : null;
		}

		/// <summary>
		/// Validate an system object instance.
		/// </summary>
		public override bool Validate(IValue v, ref string msg)
		{
			if (v == null)
				return false;
			// Only widget config objects can be validated; null or any other type fails without a
			// message.
			if (!typeof(WidgetConfigObject).IsAssignableFrom(v.GetType()))
				return false;

			return DoValidate(v as MxMultiValue, ref msg);
		}

		/// <summary>
		/// add a single property to this schema.
		/// </summary>
		/// <param name="propertyName">name of the property</param>
		/// <param name="includeLabels">whether or not to include labels.</param>
		protected override void AddProperty(string propertyName, bool includeLabels)
		{
            // Stored date-times are treated as UTC in the database.
            var dateTimeContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };

            // The id field builds WidgetConfigKey objects and can be sorted.
            Add(new FieldCode(Code, FieldName.Id), c => new MxInt32KeySchema("Widget", AContext, c, cc => new WidgetConfigKey(cc)) { Sortable = true }, propertyName);
            // The key text cannot be assigned and is excluded from queries.
            Add(new FieldCode(Code, FieldName.Key), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
            Add(new FieldCode(Code, FieldName.DateTime), c => new DateTimeSchema(dateTimeContext, AContext, c) { Sortable = true }, propertyName);
            // Names can be queried only with equal, not-equal and the two inclusive range
            // operators.
            Add(new FieldCode(Code, FieldName.Name), c => new StringSchema(AContext, c) { Queryable = new string[] { OperatorList.Equal, OperatorList.NotEqual, OperatorList.LessThanOrEqual, OperatorList.GreaterThanOrEqual } }, propertyName);
            Add(new FieldCode(Code, FieldName.UserId), c => new UidSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, FieldName.XmlStream), c => new XmlSchema(AContext, c), propertyName);
        }
	}
}
