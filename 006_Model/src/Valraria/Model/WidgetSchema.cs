/*
 * Defines the schemas of a dashboard widget and a widget layout, plus the object that holds one
 * widget's values. WidgetLayoutSchema registers the layout's fields, one of which is a Widgets
 * enumeration field; WidgetSchema registers each widget's key, action, row, title and settings
 * XML. Both schemas mark themselves internal at version 0.1. WidgetObject builds each property
 * from the field schema its code names.
 */
using System;

namespace Valraria.Model
{
	/// <summary>
	/// Schema of one dashboard widget in a layout: its key, the action it runs, its row, its title and
	/// its settings document (the elements WidgetEnumField writes and reads).
	/// </summary>
	public class WidgetSchema : MxObjectSchema
	{
		public override string ValrariaType
		{
			get { return "Widget"; }
		}

		public WidgetSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			Version = new VersionInfo(0, 1);
			Internal = true;
		}

		public override T CreateObject<T>()
		{
			// A new object bound to this schema is returned when T is WidgetObject or a base type
			// or interface of it; any other T gets null rather than an exception.
			return typeof(T).IsAssignableFrom(typeof(WidgetObject)) ? new WidgetObject(this) as T : null;
		}

		public override bool Validate(IValue v, ref string msg)
		{
			// Null and non-widget values are rejected here, so DoValidate only ever sees widget
			// objects.
			if (v == null || !typeof(WidgetObject).IsAssignableFrom(v.GetType()))
				return false;
			return DoValidate(v as MxMultiValue, ref msg);
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// The key schema turns each key it handles into a WidgetKey through this factory;
			// Action, Row and Title accept null, and Settings holds XML.
			Add(new FieldCode(Code, "Key"), c => new KeySchema("Widget", AContext, c, k => new WidgetKey(k)), propertyName);
			Add(new FieldCode(Code, "Action"), c => new StringSchema(AContext, c) { Nullable = true }, propertyName);
			Add(new FieldCode(Code, "Row"), c => new IntegerSchema(AContext, c) { Nullable = true }, propertyName);
			Add(new FieldCode(Code, "Title"), c => new StringSchema(AContext, c) { Nullable = true }, propertyName);
			Add(new FieldCode(Code, "Settings"), c => new XmlSchema(AContext, c), propertyName);
		}
	}

	/// <summary>
	/// Schema of a dashboard layout: its id, key, time stamp, name, owner and the widgets it places.
	/// </summary>
	public class WidgetLayoutSchema : MxObjectSchema
	{
		public override string ValrariaType
		{
			get { return "WidgetLayout"; }
		}

		public WidgetLayoutSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			Version = new VersionInfo(0, 1);
			Internal = true;
		}

		public override T CreateObject<T>()
		{
			return typeof(T).IsAssignableFrom(typeof(WidgetLayoutObject)) ? new WidgetLayoutObject(this) as T : null;
		}

		public override bool Validate(IValue v, ref string msg)
		{
			if (v == null || !typeof(WidgetLayoutObject).IsAssignableFrom(v.GetType()))
				return false;
			return DoValidate(v as MxMultiValue, ref msg);
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// Stored date-times are UTC in the database, as for widget configurations.
			var dateTimeContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };

			// Only the Id and DateTime fields are sortable, and DateTime reads through the UTC
			// context built above.
			Add(new FieldCode(Code, FieldName.Id), c => new MxInt32KeySchema("WidgetLayout", AContext, c, cc => new WidgetLayoutKey(cc)) { Sortable = true }, propertyName);
			// Key cannot be assigned, and its empty Queryable list allows no query operators.
			Add(new FieldCode(Code, FieldName.Key), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
			Add(new FieldCode(Code, FieldName.DateTime), c => new DateTimeSchema(dateTimeContext, AContext, c) { Sortable = true }, propertyName);
			// Name offers equality and range comparisons but no contains operators.
			Add(new FieldCode(Code, FieldName.Name), c => new StringSchema(AContext, c) { Queryable = new string[] { OperatorList.Equal, OperatorList.NotEqual, OperatorList.LessThanOrEqual, OperatorList.GreaterThanOrEqual } }, propertyName);
			Add(new FieldCode(Code, FieldName.UserId), c => new UidSchema(AContext, c), propertyName);
			// CreatedBy cannot be assigned, unlike UserId.
			Add(new FieldCode(Code, FieldName.CreatedBy), c => new UidSchema(AContext, c) { Assignable = false }, propertyName);
			Add(new FieldCode(Code, "Widgets"), c => new WidgetEnumSchema(AContext, c), propertyName);
		}
	}

	/// <summary>One widget of a layout.</summary>
	public class WidgetObject : MxObject, IWidgetObject
	{
		public WidgetObject(WidgetSchema sch)
		{
			Schema = sch;
		}

		public WidgetSchema Schema { get; protected set; }

		public WidgetKey Key
		{
			get { return Property<WidgetKey>("Key"); }
		}

		public override string DisplayValue
		{
			// The display value is the title, or null when no title is set.
			get { return HasPropertyValue("Title") ? Property<IStringValue>("Title").Value : null; }
		}

		public override MxKey GetKey()
		{
			return Key;
		}

		public override void CopyTo(IObject _to, IScope scope)
		{
			var to = _to as WidgetObject;
			if (to == null)
				throw new MxInvalidCastException(_to, Schema.ValrariaType);

			// The target takes this schema before copying, so its properties are created from the
			// same field schemas.
			to.Schema = Schema;
			// A null scope falls back to this object's own codes. A property is copied when it has
			// a value or its field is nullable, so an unset nullable field overwrites the target
			// with an empty value, while an unset non-nullable field leaves the target as it was.
			foreach (string scode in (scope ?? this).GetScope())
			{
				if (HasPropertyValue(scode) || Schema[scode].Nullable)
					Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
			}
		}

		public override bool Equals(MxObject o)
		{
			if (o == null || !typeof(WidgetObject).IsAssignableFrom(o.GetType()))
				return false;
			return base.Equals(o);
		}

		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			// A field schema passed in by the caller wins; otherwise the schema is looked up by
			// code.
			fsch = fsch ?? Schema[scode];
			return fsch.CreateObject<IValue>();
		}

		public void ResetKey(WidgetKey key)
		{
			// A null key clears the existing key property in place instead of replacing it.
			if (key != null)
				key.CopyTo(Property<WidgetKey>("Key"));
			else
				Property<WidgetKey>("Key").Clear();
		}

		protected override string ResolvePropertyCode(ref string fcode)
		{
			// fcode is first rewritten relative to this schema's ID, then ParseScode takes the
			// property code from it; both calls update the caller's fcode.
			fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
			return FieldCode.ParseScode(ref fcode);
		}
	}
}
