/*
 * Describes the fields of an activity visibility object and creates such objects. The constructor
 * sets version 0.1 and marks the schema as an entry. AddProperty registers six fields, none of
 * them assignable: a uid key, two two-level status fields, a boolean and two strings, each with
 * its own query operators. CreateObject and Validate accept only ActivityVisibilityObject, or a
 * subclass in the case of Validate.
 */
namespace Valraria.Model
{
	/// <summary>
	/// Schema for <see cref="Valraria.Model.ActivityVisibilityObject"/>
	/// </summary>
	public class ActivityVisibilitySchema : MxObjectSchema
	{
		#region Version information
		/// <summary>
		/// The current version for this object
		/// </summary>
		public static readonly VersionInfo Version_Current = new VersionInfo((short)0, (short)1);
		#endregion Version information

		#region Public properties
		/// <summary>
		/// Valraria type name.
		/// </summary>
		public override string ValrariaType => ValrariaTypes.ActivityVisibility;
		#endregion Public properties

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="ctx">Access Context</param>
		/// <param name="code">FieldCode</param>
		public ActivityVisibilitySchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			Version = Version_Current;
			Entry = true;
		}
		#endregion Constructors

		#region Overrides
		/// <summary>
		/// Create an object that conforms to this schema.
		/// </summary>
		public override T CreateObject<T>() => typeof(T).IsAssignableFrom(typeof(ActivityVisibilityObject)) ? new ActivityVisibilityObject(this) as T : default(T);

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// The key schema gets a factory that wraps each key schema in an
			// ActivityVisibilityKey, and it can only be queried with equal and not equal.
			Add(new FieldCode(Code, FieldId.Key_CODE), (c) => new UidKeySchema(FieldId.Key_NAME, AContext, c, (k) => new ActivityVisibilityKey(k)) { Assignable = false, Queryable = new[] { QueryableOp.Equal, QueryableOp.NotEqual } }, propertyName);
			// An empty Queryable array gives this field no query operators.
			Add(new FieldCode(Code, FieldId.ColumnLabel_CODE), (c) => new SecStatus2LvlSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
			Add(new FieldCode(Code, FieldId.Text_CODE), (c) => new SecStatus2LvlSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
			Add(new FieldCode(Code, FieldId.IsPremissionSet_CODE), (c) => new BooleanSchema(AContext, c) { Assignable = false, Queryable = new[] { QueryableOp.Equal, QueryableOp.NotEqual } }, propertyName);
			// The help and instruction ids are plain strings that can't be sorted and offer no
			// options.
			Add(new FieldCode(Code, FieldId.HelpID_CODE), (c) => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0], Sortable = false, HasOption = false }, propertyName);
			Add(new FieldCode(Code, FieldId.InstructionID_CODE), (c) => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0], Sortable = false, HasOption = false }, propertyName);
		}

		public override bool Validate(IValue v, ref string msg)
		{
			if (v == null)
				return false;
			
			// A value of any other type fails without calling DoValidate and leaves msg as it was
			// passed in.
			return typeof(ActivityVisibilityObject).IsAssignableFrom(v.GetType()) ? DoValidate(v as MxMultiValue, ref msg) : false;
		}
		#endregion Overrides
	}
}
