/*
 * Defines the schema for audit log objects. The constructor fixes the version and marks the schema
 * as internal and as an entry. AddProperty registers the log's fields, each as a code under this
 * schema's Code together with a lambda that builds its child schema and the property name passed
 * in. CreateObject and Validate deal only with AuditLogObject.
 */
using System;

namespace Valraria.Model
{
	// The meta for the Audit Log object. (The internal values used to track values in the context
	// of their implemenation under the covers.)
	public partial class AuditLogSchema : MxObjectSchema
	{
		public static readonly VersionInfo Version_Current = new VersionInfo( (short)0, (short)4 );
		public override string ValrariaType
		{
			get
			{
				return "L-11771";
			}
		}

		public AuditLogSchema( IAccessContext ctx, FieldCode code )
			: base( ctx, code )
		{
			Version = Version_Current;
			Internal = true;
			Entry = true;
		}

		public override T CreateObject<T>()
		{
			if ( typeof( T ).IsAssignableFrom( typeof( AuditLogObject ) ) )
			{
				return new AuditLogObject( this ) as T;
			}
			return null;
		}

		protected override void AddProperty( string propertyName, bool includeLabels )
		{
			// The key schema gets a factory that wraps each key schema in an AuditLogKey. Like the
			// other fields below with an empty Queryable array, it has no query operators.
			Add( new FieldCode( Code, "L-16533" ),
				c => new KeySchema( "Audit Log", AContext, c, k => (MxKey)new AuditLogKey( (KeySchema)k ) ) { Queryable = new string[0] }, propertyName );
			// This date/time field is the only one marked Sortable, and its FieldCode takes an
			// extra code.
			Add( new FieldCode( Code, "L-17713", "L-11658" ),
				c => new DateTimeSchema( AContext.DateTimeContext, AContext, c ) { Sortable = true }, propertyName );
			Add( new FieldCode( Code, "L-17705" ),
				c => new UidSchema( AContext, c ), propertyName );
			// String lengths are capped per field through MaxLength: 128, 36, 64 (also internal),
			// 1, and 256 for the queryable one.
			Add( new FieldCode( Code, "L-11666" ),
				c => new StringSchema( AContext, c ) { MaxLength = 128 }, propertyName );
			Add( new FieldCode( Code, "L-11686" ),
				c => new StringSchema( AContext, c ) { MaxLength = 36 }, propertyName );
			Add( new FieldCode( Code, "L-11683" ),
				c => new StringSchema( AContext, c ) { MaxLength = 64, Internal = true }, propertyName );
			Add( new FieldCode( Code, "L-16571" ),
				c => new StringSchema( AContext, c ) { MaxLength = 1 }, propertyName );
			Add( new FieldCode( Code, "L-31915" ),
				c => new StringSchema( AContext, c ) { MaxLength = 256, Queryable = new[] { "L-18245", "L-18241" } }, propertyName );
			Add( new FieldCode( Code, "L-16529" ),
				c => new MutableKeySchema( AContext, c ) { Queryable = new[] { "L-18245", "L-18241" } }, propertyName );
			Add( new FieldCode( Code, "L-16462" ),
				c => new StringSchema( AContext, c ) { Assignable = false, Queryable = new string[0] }, propertyName );
			// The three object-reference fields share the same settings: not assignable, no query
			// operators, and the same seven allowed target codes.
			Add( new FieldCode( Code, "L-11695" ),
				c => new MutableObjectSchema( AContext, c ) { Assignable = false, Queryable = new string[0], AllowedTargets = new[] { @"L", @"O", @"M", @"b", @"c", @"K", @"n" } }, propertyName );
			Add( new FieldCode( Code, "L-11700" ),
				c => new MutableObjectSchema( AContext, c ) { Assignable = false, Queryable = new string[0], AllowedTargets = new[] { @"L", @"O", @"M", @"b", @"c", @"K", @"n" } }, propertyName );
			Add( new FieldCode( Code, "L-30766" ),
				c => new MutableObjectSchema( AContext, c ) { Assignable = false, Queryable = new string[0], AllowedTargets = new[] { @"L", @"O", @"M", @"b", @"c", @"K", @"n" } }, propertyName );
		}

		/// <summary>
		/// Null and anything not assignable to AuditLogObject fail; every other value goes through
		/// DoValidate.
		/// </summary>
		public override bool Validate( IValue v, ref string msg )
		{
			if ( v == null )
			{
				return false;
			}
			if ( !typeof( AuditLogObject ).IsAssignableFrom( v.GetType() ) )
			{
				return false;
			}
			return DoValidate( v as MxMultiValue, ref msg );
		}
	}
}
