using System;

namespace Valraria.Model
{
	/// <summary>
	/// Schema object for a formula expression field.
	/// </summary>
	public class FormulaExpressionSchema : MxFieldSchema
	{
		/// <summary>
		/// Return the type code for this object.
		/// </summary>
		public override string ValrariaType
		{
			get { return MinorType.FormulaExpression; }
		} // ValrariaType

		/// <summary>
		/// Formula fields always accept null.
		/// </summary>
		public FormulaExpressionSchema(IAccessContext ctx, FieldCode code)
			: base(ctx, code)
		{
			Nullable = true;
		} // FormulaExpressionSchema

		/// <summary>
		/// Make sure that an object has the correct value type.
		/// </summary>
		public override bool Validate(IValue v, ref string msg)
		{
			// Verify the type is correct
			if (!typeof(IFormulaExpression).IsAssignableFrom(v.GetType()))
			{
				return false;
			} // if not a suitable type
			return true;
		} // Validate

		/// <summary>
		/// Create a generic formula expression of this schema type.
		/// </summary>
		public override T CreateObject<T>()
		{
			// An exact IFormulaExpression request gives a bare expression with no schema. Any
			// other T gives a field, or null when T doesn't fit.
			if (typeof(T) == typeof(IFormulaExpression))
				return new FormulaExpression() as T; // not a field
			return new FormulaExpressionField(this) as T;
		} // CreateObject
	} // class FormulaExpressionSchema : MxFieldSchema

	public class FormulaExpression : MxValue, IFormulaExpression
	{
		public override bool HasValue
		{
			// An empty rule string still counts as a value, and only null is empty.
			get { return Rule != null; }
		} // HasValue

		public string Rule { get; set; }

		/// <summary>
		/// Return a display string for a client.
		/// </summary>
		public override string DisplayValue
		{
			get
			{
				if (HasValue)
					return String.Format("{{{0}}}", Rule);
				else
					return "";
			} // get DisplayValue
		} // DisplayValue

		/// <summary>
		/// Make a new formula expression.
		/// </summary>
		public FormulaExpression()
		{
			Rule = null;
		} // FormulaExpression

		/// <summary>
		/// Reset to default constructed state.
		/// </summary>
		public override void Clear()
		{
			Rule = null;
			base.Clear();
		} // Clear

		/// <summary>
		/// Copy this object to another.
		/// </summary>
		public override void CopyTo(IValue obj)
		{
			IFormulaExpression to = obj as IFormulaExpression;
			if (!(obj is IFormulaExpression))
				throw new MxInvalidCastException(obj, MinorType.FormulaExpression);

			to.Rule = Rule;

			// Call the base so that we still see our own etag.
			base.CopyTo(obj);
		} // CopyTo

		/// <summary>
		/// Optimize this structure for communications.
		/// </summary>
		public override void Compact(IValue o)
		{
			// Never compact
		} // Compact

		/// <summary>
		/// Compare two objects for equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Exact-type checks are not made, so a field and a bare expression with the same rule
			// are equal.
			return Equals(obj as FormulaExpression);
		} // Equals

		/// <summary>
		/// Compare two objects for equality.
		/// </summary>
		public virtual bool Equals(IValue obj)
		{
			return Equals(obj as FormulaExpression);
		} // Equals

		/// <summary>
		/// Compare two objects for equality.
		/// </summary>
		public bool Equals(FormulaExpression obj)
		{
			if (obj == null)
				return false;

			// Comparison is ordinal, and two null rules are equal.
			if (Rule == null)
				return obj.Rule == null;
			else if (!Rule.Equals(obj.Rule))
				return false;
			
			return true;
		} // Equals

		/// <summary>
		/// Get a hash code for this object.
		/// </summary>
		public override int GetHashCode()
		{
			if (Rule != null)
				return Rule.GetHashCode();

			return 0;
		} // GetHashCode

		/// <summary>
		/// Return the data in formatted string for debug traces.
		/// </summary>
		public override string ToString()
		{
			if (HasValue)
				return String.Format("{{{0}}}", Rule);
			return "";
		} // ToString
	} // class FormulaExpression : MxValue

	/// <summary>
	/// A formula expression field value.
	/// </summary> 
	public class FormulaExpressionField : FormulaExpression, IFormulaExpressionField
	{
		private FormulaExpressionSchema sch;
		/// <summary>
		/// Schema access.
		/// </summary>
		public FormulaExpressionSchema Schema
		{
			get { return sch; }
			protected set { sch = value; }
		} // Schema

		/// <summary>
		/// Make a new formula expression field.
		/// </summary>
		public FormulaExpressionField(FormulaExpressionSchema sch)
		{
			Schema = sch;
		} // FormulaExpressionField
	} // class FormulaExpressionField
} // namespace
