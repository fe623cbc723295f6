using Valraria.Model;
using System;

namespace Valraria.Model
{
	/// <summary>
	/// Schema for a two-level security access field.
	/// </summary>
	public class SecAccess2LvlSchema : MxMultiValueSchema
	{
		/// <summary>
		/// Resource names for the two child access lists' labels.
		/// </summary>
		private const string PublicResource = "SecAccess2Lvl.Public";
		private const string PublicAccessResource = "SecAccess2Lvl.PublicAccess";

		protected IAccessContext context;

		public override string ValrariaType
		{
			get { return MajorType.SecAccess2Lvl;	}
		}

		/// <summary>
		/// Are multiple values permitted?
		/// </summary>
		private bool multi;
		public bool Multi { get { return multi; } set { multi = value; } }

		/// <summary>
		/// Create a new security access schema.
		/// </summary>
		public SecAccess2LvlSchema(IAccessContext ctx, FieldCode code)
			: base(ctx, code, "A")
		{
			context = ctx;
			// Marks this schema as having options.
			HasOption = true;
		} // SecAccess2LvlSchema


		/// <summary>
		/// Registers the four child fields under this field's code. Each child schema is built
		/// lazily from its own derived code.
		/// </summary>
		protected override void AddProperty(string propertyName, bool includeLabels = false)
		{
			// Children are given the current Multi value when they are built, so Multi must be set
			// before properties are added.
			Add(new FieldCode(Code, MinorType.Public), c => new SecAccessSchema(context, c, PublicResource) { Multi = Multi }, propertyName);
			// The edit-access list uses a uid item schema that can be queried only by the reserved
			// user codes.
			Add(new FieldCode(Code, MinorType.PublicAccess), c => new SecAccessSchema(context, c, PublicAccessResource,
						new UidSchema(context, new FieldCode(c, MinorType.PublicAccess_Id))
						{
							Queryable = new string[] { ReservedCodes.BuiltinUsers, ReservedCodes.Creator, ReservedCodes.Managers, ReservedCodes.Null }
						})
						{
							Queryable = new string[] { ReservedCodes.BuiltinUsers, ReservedCodes.Creator, ReservedCodes.Managers, ReservedCodes.Null },
							Multi = Multi
						}, propertyName);
			// Not assignable and with an empty queryable list, so it can't be set or used as a
			// filter directly.
			Add(new FieldCode(Code, MinorType.PublicAccess_Id), c => new StringSchema(AContext, c) { Queryable = new string[0], Assignable = false }, propertyName);

			// A hidden, non-null identifier. MakePublic fills it in and it is used as the display
			// value.
			Add(new FieldCode(Code, MinorType.Guid), c => new MetadataSchema(AContext, c) { Name="UID", ResourceId=null, Nullable=false, Assignable=false, Internal=true}, propertyName);
		} // AddProperty




		/// <summary>
		/// Return the display value for a secure folder.
		/// </summary>
		public string GetDisplayValue(ISecAccess2Lvl o)
		{
			if (o == null)
				return null;

			// Shows the guid child rather than the access lists, and returns an empty string when
			// the guid is unset.
			return o.HasPropertyValue(MinorType.Guid) ? o.Property<IStringValue>(MinorType.Guid).Value : "";
		} // GetDisplayValue

		/// <summary>
		/// Create a generic object of this schema type.
		/// </summary>
		public override T CreateObject<T>()
		{
			// Returns null when T isn't compatible with SecAccess2LvlObject.
			return new SecAccess2LvlObject(this) as T;
		} // CreateObject

		/// <summary>
		/// Make sure that an object has the correct value type.
		/// </summary>
		public override bool Validate(IValue v, ref string msg)
		{
			if (v == null)
				return false;

			// Verify the type is correct
			if (!typeof(ISecAccess2Lvl).IsAssignableFrom(v.GetType()))
			{
				return false;
			} // if not a suitable type
			return true;
		} // Validate

		/// <summary>
		/// Get attributes for serialization.
		/// </summary>
		public override void GetAttributes(Attributes attrb)
		{
			// Writes only the multi flag, and no base attributes.
			attrb.SetValue(AttributeName.IsMulti, Multi);
		} // GetAttributes
	} // class SecAccess2LvlSchema

} // namespace
