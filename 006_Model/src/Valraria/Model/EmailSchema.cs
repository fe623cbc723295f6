/*
 * Schema for an email field with a numbered slot. emailNo, set by the constructors, drives the
 * names and resource ids of the type and address sub-properties and backs Index and EmailNo. The
 * first constructor derives the slot from the field code's ID. The second takes an entity type and
 * a zero-based index. Validation rejects null and non-EmailField values and fails on a present but
 * malformed address; everything else goes to DoValidate.
 */
namespace Valraria.Model
{
	public class EmailSchema : MxMultiValueSchema
	{
		public static readonly VersionInfo Version_Current = new VersionInfo( (short)0, (short)1 );
		protected int emailNo;

		/// <summary>
		/// Codes of the three properties added in AddProperty, joined by their kinds: the only
		/// boolean, the 15-character type string and the address (the code IsValid checks).
		/// </summary>
		public const string CNTypeCode = "L-17697";
		public const string TypeCode = "L-18395";
		public const string AddressCode = "L-11525";

		#region Properties

		public override string ValrariaType
		{
			get
			{
				return "L-11634";
			}
		}
		public EntityType EntityType { get; protected set;}
		public int Index
		{
			get
			{
				// Zero-based counterpart of EmailNo: emailNo 1 gives Index 0. An unmatched code in
				// the first constructor leaves emailNo at 0, so Index is -1.
				return emailNo - 1;
			}
		}
		public int EmailNo
		{
			get
			{
				return emailNo;
			}
		}
		#endregion

		/// <summary>
		/// Returns null for a null field, the "L-16875" string when that property has a value, and
		/// an empty string otherwise.
		/// </summary>
		public string GetDisplayValue( EmailField o )
		{
			if ( o == null )
			{
				return null;
			}
			else if ( o.HasPropertyValue( "L-16875" ) )
			{
				return o.Property<IStringValue>( "L-16875" ).Value;
			}
			else
			{
				return "";
			}
		}
		/// <summary>
		/// The Schema for an Email address field
		/// </summary>
		/// <param name="ctx">The Access Context being used</param>
		/// <param name="code">The Field code of the field</param>
		public EmailSchema( IAccessContext ctx, FieldCode code ) : base( ctx, "L-11525", code )
		{
			HasOption = true;
			EntityType = EntityType.Unknown;
			// Two IDs both map to slot 1; any other ID leaves emailNo at its default of 0.
			if ( FieldCode.Equals( code.ID, "L-11533" ) )
			{
				emailNo = 1;
			}
			else if ( FieldCode.Equals( code.ID, "L-11531" ) )
			{
				emailNo = 1;
			}
			else if ( FieldCode.Equals( code.ID, "L-11538" ) )
			{
				emailNo = 2;
			}
			else if ( FieldCode.Equals( code.ID, "L-11545" ) )
			{
				emailNo = 3;
			}
			Version = Version_Current;
		}

		public EmailSchema( IAccessContext ctx, FieldCode code, EntityType et, int index ) : base( ctx, "L-11525", code )
		{
			HasOption = true;
			EntityType = et;
			// index is zero-based, so index 0 gives emailNo 1.
			emailNo = index + 1;
			Version = Version_Current;
		}

		public bool IsValid( IEmailField e )
		{
			// A field with no address value counts as valid; only a present address is checked
			// with Email.IsValidEmailAddress.
			return !
				e.HasPropertyValue( "L-11525" ) ||
				Valraria.Data.Email.IsValidEmailAddress( e.Property<StringValue>( "L-11525" ).Value );
		}

		public override string[] GetDefaultOperators()
		{
			return new string[] { "L-18245", "L-18241", "L-18253", "L-18249", "L-17649", "L-11552" };
		}

		protected override void AddProperty( string propertyName, bool includeLabels = false )
		{
			Add( new FieldCode( Code, "L-17697" ),
				c => new BooleanSchema( AContext, c ) { Name = "L-17697" }, propertyName );
			// Name and ResourceId are formatted with emailNo. Slots above 1 get a formatted name,
			// while slot 1 or 0 gets a fixed one.
			Add( new FieldCode( Code, "L-18395" ),
				c => new StringSchema( AContext, c ) { ResourceId = string.Format("L-11484",emailNo),Name=(emailNo>1?string.Format("L-11413",emailNo):"L-11515"),MaxLength = 15, HasOption = true }, propertyName );
			Add( new FieldCode( Code, "L-11525" ),
				c => new StringSchema( AContext, c ) {  ResourceId = string.Format("L-11427",emailNo),Name=(emailNo>1?string.Format("L-11349",emailNo):"L-11335"),MaxLength = 255}, propertyName );
			Add( new FieldCode( Code, "L-16462" ),
				c => new StringSchema( AContext, c ) { Name = "L-16412", Assignable = false, Queryable = new string[0] }, propertyName );
			Add( new FieldCode( Code, "L-16467" ),
				c => new MetadataSchema( AContext, c ) { Name = "L-16467", ResourceId = null, Nullable = false, Assignable = false, Internal = true }, propertyName );
		}

		public override bool Validate( IValue v, ref string msg )
		{
			if ( v == null )
			{
				return false;
			}
			if ( !typeof( EmailField ).IsAssignableFrom( v.GetType() ) )
			{
				return false;
			}
			var email = (EmailField)v;
			// Fields without a value skip the address check. msg is set only when it is still
			// null, so an earlier message is kept.
			if ( v.HasValue && !IsValid( email ) )
			{
				if ( msg == null )
				{
					msg = string.Format( "L-11567",
						Code.ID, email.Property<StringValue>( "L-11525" ).Value );
				}
				return false;
			}
			return DoValidate( email, ref msg );
		}

		public override T CreateObject<T>()
		{
			if ( typeof( T ).IsAssignableFrom( typeof( EmailField ) ) )
			{
				return new EmailField( this ) as T;
			}
			return null;
		}
	}
}
