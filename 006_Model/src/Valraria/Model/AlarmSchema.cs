/*
 * Describes the schema of an alarm value. It stamps the current version on construction, registers
 * the alarm's sub-properties, validates candidate values and builds AlarmField instances.
 * Validation rejects null and any value not assignable to AlarmField, then hands the rest of the
 * checks to DoValidate.
 */
using System;

namespace Valraria.Model
{
	public class AlarmSchema : MxMultiValueSchema
	{
		public static readonly VersionInfo Version_Current = new VersionInfo( (short)0, (short)1 );
		public override string ValrariaType
		{
			get
			{
				return "L-11588";
			}
		}

		public AlarmSchema( IAccessContext ctx, FieldCode code )
			: base( ctx, code )
		{
			Version = Version_Current;
		}

		public override bool Validate( IValue v, ref string msg )
		{
			if ( v == null )
			{
				return false;
			}
			if ( !typeof( AlarmField ).IsAssignableFrom( v.GetType() ) )
			{
				return false;
			}
			return DoValidate( v as MxMultiValue, ref msg );
		}

		protected override void AddProperty( string propertyName, bool includeLabels = false )
		{
			// Int32
			Add( new FieldCode( Code, "L-16448" ),
				c => new IntegerSchema( AContext, c ) { Name = "L-16448" }, propertyName );
			// Date/Time
			var dtContext = Code.FID.Contains( "L-11599" ) ?
				new DelegatingDateTimeContext( AContext.DateTimeContext ) { IsDatabaseUtc = true } :
				AContext.DateTimeContext;
			// Both date/time properties share dtContext. When the schema's FID contains "L-11599",
			// they use a wrapper around the access context's date/time context with IsDatabaseUtc
			// set; otherwise they use that context directly.
			Add( new FieldCode( Code, "L-16684" ),
				c => new DateTimeSchema( dtContext, AContext, c, "L-16684" ) { Nullable = true }, propertyName );
			Add( new FieldCode( Code, "L-11612" ),
				c => new DateTimeSchema( dtContext, AContext, c, "L-11612" ) { Nullable = true }, propertyName );
			Add( new FieldCode( Code, "L-16462" ),
				c => new StringSchema( AContext, c ) { Assignable = false, Queryable = new string[0] }, propertyName );
		}

		/// <summary>
		/// Returns null when T cannot hold an AlarmField, so asking for an unrelated type yields no
		/// object rather than an exception.
		/// </summary>
		public override T CreateObject<T>()
		{
			if ( typeof( T ).IsAssignableFrom( typeof( AlarmField ) ) )
			{
				return new AlarmField( this ) as T;
			}
			return null;
		}
	}
}
