/*
 * Describes the Task object type: its version, its type name, how TaskObject instances are built
 * and displayed, and its full set of properties. AddProperty registers each property as a field
 * code paired with a factory that builds the field's schema from that code. All date fields
 * registered in one call share a date-time context that treats database values as UTC. Validation
 * accepts only TaskObject instances and passes them to the base multi-value validation.
 */
using System;


namespace Valraria.Model
{
    public class TaskSchema : MxObjectSchema
    {
        #region Properties

        /// <summary>
        /// A public static field that is not readonly, shared by all TaskSchema instances; each
        /// constructor assigns it to Version, so reassigning it affects schemas created afterwards.
        /// </summary>
        public static VersionInfo CurrentVersion = new VersionInfo( 1, 4 );

        public override string ValrariaType
        {
            get { return "Task"; }
        }

        #endregion

        #region Constructors

        public TaskSchema( IAccessContext ctx, FieldCode code )
            : base( ctx, code )
        {
            Version = CurrentVersion;
            Entry = true;
        }

        #endregion //constructors

        #region Methods

        public override T CreateObject<T>()
        {
            // T may be TaskObject or any type TaskObject can be assigned to; any other T yields
            // the default, which is null for a reference type.
            if( typeof( T ).IsAssignableFrom( typeof( TaskObject ) ) )
                return new TaskObject( this ) as T;

            return default(T);
        }

        public string GetDisplayValue( ITaskObject o )
        {
            // Returns null for a null task, the string property's value when the task has that
            // property, and an empty string otherwise. The casts throw if the object does not
            // implement IHasPropertyValue or IMultiValue.
            if( o == null )
                return null;
            else if( ( ( IHasPropertyValue )o ).HasPropertyValue( StringTableLoader.GetString( 16875 ) ) )
                return ( ( IMultiValue )o ).Property<IStringValue>( StringTableLoader.GetString( 16875 ) ).Value;
            else
                return string.Empty;
        }

        protected override void AddProperty( string propertyName, bool includeLabels )
        {
            // Wraps the context's date-time context so that only these task date fields get the
            // UTC flag; every DateTimeSchema lambda below captures this one instance.
            DelegatingDateTimeContext dtCtx = new DelegatingDateTimeContext( AContext.DateTimeContext );
            dtCtx.IsDatabaseUtc = true; // Task date values from the database are UTC

            // Each Add pairs a FieldCode built from this schema's Code with a lambda that receives
            // that code and returns the field's schema; propertyName is passed along with every
            // call.
            Add( new FieldCode( Code, StringTableLoader.GetString( 16533 ) ), c => new MxInt32KeySchema( StringTableLoader.GetString( 62102 ), AContext, c, s => new TaskKey(s) ), propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 29366 ) ) { MaxID = StringTableLoader.GetString( 29435 ) }, c => new UidSchema( AContext, c ) { ResourceId = StringTableLoader.GetString( 62110 ), Name = StringTableLoader.GetString( 29435 ), HasOption = true }, propertyName );
            // This date field takes dates only (AllowDate 1, AllowTime 0) and is the only date
            // field here marked sortable.
            Add( new FieldCode( Code, StringTableLoader.GetString( 53437 ) ), c => new DateTimeSchema( dtCtx, AContext, c ) { ResourceId = StringTableLoader.GetString( 62125 ), Name = StringTableLoader.GetString( 53302 ), AllowDate = 1, AllowTime = 0, Sortable = true }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 62144 ) ) { MaxID = StringTableLoader.GetString( 62164 ) }, c => new DateTimeSchema( dtCtx, AContext, c ) { ResourceId = StringTableLoader.GetString( 62125 ), Name = StringTableLoader.GetString( 53302 ), Nullable = true }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 8472 ) ) { MaxID = StringTableLoader.GetString( 62182 ) }, c => new DateTimeSchema( dtCtx, AContext, c ) { ResourceId = StringTableLoader.GetString( 62143 ), Name = StringTableLoader.GetString( 62037 ) }, propertyName );
            // String field capped at three characters and marked as having options.
            Add( new FieldCode( Code, StringTableLoader.GetString( 31943 ) ), c => new StringSchema( AContext, c ) { ResourceId = StringTableLoader.GetString( 62052 ), Name = StringTableLoader.GetString( 31943 ), MaxLength = 3, HasOption = true }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 32651 ) ), c => new BooleanSchema( AContext, c ) { ResourceId = StringTableLoader.GetString( 62070 ), Name = StringTableLoader.GetString( 32651 ) }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 62187 ) ), c => new IntegerSchema( AContext, c ) { ResourceId = StringTableLoader.GetString( 61953 ), Name = StringTableLoader.GetString( 8333 ) }, propertyName );
            // Long text field allowing up to 9216 characters, with its own MaxID on the field
            // code.
            Add( new FieldCode( Code, StringTableLoader.GetString( 62204 ) ) { MaxID = StringTableLoader.GetString( 55472 ) }, c => new StringSchema( AContext, c ) { ResourceId = StringTableLoader.GetString( 61971 ), Name = StringTableLoader.GetString( 61985 ), MaxLength = 9216, HasOption = true }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 17713 ) ), c => new DateTimeSchema( dtCtx, AContext, c ) { ResourceId = StringTableLoader.GetString( 62002 ), Name = StringTableLoader.GetString( 30980 ) }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 17705 ) ), c => new UidSchema( AContext, c ) { ResourceId = StringTableLoader.GetString( 61896 ), Name = StringTableLoader.GetString( 17705 ) }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 16642 ) ), c => new AbEntrySchema( AContext, c, ClientType.AbEntry ) { ResourceId = StringTableLoader.GetString( 61913 ), Name = StringTableLoader.GetString( 16642 ), Assignable = false }, propertyName );
            // Key fields take a creator lambda so the key schema produces the matching key type,
            // here AbEntryKey.
            Add( new FieldCode( Code, StringTableLoader.GetString( 16485 ) ) { MaxID = StringTableLoader.GetString( 62085 ) }, c => new MxEntityKeySchema( StringTableLoader.GetString( 16485 ), AContext, c, s => new AbEntryKey( s ) ), propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 32052 ), new string[ ] { StringTableLoader.GetString( 32062 ) } ), c => new TaskSecStatusSchema( AContext, c ) { Assignable = false }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 16462 ) ), c => new StringSchema( AContext, c ) { Assignable = false, Queryable = new string[ ] { } /*hidden*/ }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 53030 ) ), c => new MutableKeySchema( AContext, c ) { Nullable = true, AllowedTargets = new string[ ] { StringTableLoader.GetString( 31800 ) } }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 31820 ) ), c => new MutableObjectSchema( AContext, c ) { ResourceId = StringTableLoader.GetString( 61929 ), Name = StringTableLoader.GetString( 31820 ), Nullable = true, Assignable = false, AllowedTargets = new string[] { StringTableLoader.GetString( 31748 ), StringTableLoader.GetString( 31766 ), StringTableLoader.GetString( 31769 ), StringTableLoader.GetString( 31790 ), StringTableLoader.GetString( 31800 ) } }, propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 64356 ) ), c => new MxEntityKeySchema( StringTableLoader.GetString( 64356 ), AContext, c, s => new LeadKey( s ) ), propertyName );
            Add( new FieldCode( Code, StringTableLoader.GetString( 16684 ) ), c => new LeadSchema( AContext, c, ClientType.Lead ) { ResourceId = StringTableLoader.GetString( 61951 ), Name = StringTableLoader.GetString( 16684 ), Assignable = false }, propertyName );
        }

        internal override ISecStatus CreatePropertySecStatus( SecStatusSchema schema, MxFieldSchema inherited, ISecStatus other )
        {
            // Every task property gets a two-level security status whose state comes from the
            // inherited schema's Assignable flag.
            SecStatus2LvlField ss = schema.CreateObject<SecStatus2LvlField>();
            ss.Update( inherited.Assignable );

            return ss;
        }

        public override bool Validate( IValue v, ref string msg )
        {
            if( v == null )
                return false;

            if( !typeof( TaskObject ).IsAssignableFrom( v.GetType() ) )
                return false;

            // The type check above guarantees v is a TaskObject; the base DoValidate then checks
            // it as a multi-value.
            return DoValidate( v as MxMultiValue, ref msg );
        }

        #endregion
    }
}
