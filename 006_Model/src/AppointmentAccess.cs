using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

internal class AppointmentAccess : AppointmentWriter, IAppointmentAccess
{
	// Names the appointment access reads: the mapper's trace prefix, the two attendee columns and the
	// wave-register column, the custom-text property, and the start-text operator.
	private const string MX_TRIG_DISABLE = "MX_TRIG_DISABLE";
	private const string MX_TABLE_APPTMAIN = "MX_TABLE_APPTMAIN";
	private const string MX_TABLE_APPTSUB = "MX_TABLE_APPTSUB";
	private const string MX_TABLE_WAVEREGISTER = "MX_TABLE_WAVEREGISTER";
	private const string MX_FIELD_APPT_CUST_TEXT = "MX_FIELD_APPT_CUST_TEXT";
	private const string MX_FIELD_STARTTEXT = "MX_FIELD_STARTTEXT";
	// The recurring id is matched by equality, the first of the key operators.
	private const string MX_COLUMN_RECURRINGID = "EQUAL_TO";
	private const string MX_COLUMN_ID = AppointmentSchema.MX_COLUMN_ID;
	private const string MX_COLUMN_NUMBER = AppointmentSchema.MX_COLUMN_NUMBER;
	private const string MX_PROPERTY_KEY = AppointmentSchema.MX_PROPERTY_KEY;
	private const string MX_FIELD_STARTDATE = AppointmentSchema.MX_FIELD_STARTDATE;
	private const string MX_FIELD_APPT_USERS = AppointmentSchema.MX_FIELD_USERS;

	/// <summary>
	/// Default appointment alarm duration ( lead time)
	/// </summary>
	static private readonly TimeSpan DEFAULT_LEAD_TIME = new TimeSpan( 0 , 10 , 0 );

	/// <summary>
	/// Default appointment email time ( 24 hours notice).
	/// </summary>
	static private readonly TimeSpan DEFAULT_APPT_EMAIL = new TimeSpan( 24 , 0 , 0 );

	/// <summary>
	/// The security context for the access object.
	///
	/// This is set using the SetSecurity method.
	/// </summary>
	protected ISecContext SecurityContext = null;

	/// <summary>
	/// The constructor for the access class.
	/// </summary>
	/// <param name="c">The initial IAccessContext object</param>
	/// <param name="d">An optional callback for the access object.</param>
	/// <remarks>
	///
	/// <para>The access class implements the IDisposable interface, and
	/// the Dispose method must be called on an object when it is no longer required.
	/// This frees up the database connection in the IAccessContext object.</para>
	/// </remarks>
	public AppointmentAccess( IAccessContext c , Action<IAppointmentAccess> d = null ) : base( c )
	{
	}

	public IAppointmentObject Read( AppointmentKey key )
	{
		return null;
	} // Read

	/// <summary>
	/// Sets the security context for the Appointment access class.
	/// </summary>
	/// <param name="sctx">The security context to activate.</param>
	public void SetSecurity( ISecContext sctx )
	{
		SecurityContext = sctx;
	} // SetSecurity

	/// <summary>
	/// Create a new object in the valraria database.
	/// </summary>
	/// <param name="o">The object to be created. When you create the object your should not specify the key, or set the Key for the object. When the
	/// method returns successfully the object be updated to contain the assigned key for the new object.</param>
	/// <param name="scope">The scope contains a list of the properties to be set in the new record. All other fields will be set to default values.</param>
	/// <returns>True if the object was created, and false otherwise.</returns>
	public bool Create( ref IAppointmentObject o , IScope scope )
	{
		if ( o == null )
			throw new ObjectNotFoundException( "[:object:]" , ErrorCode.InvalidParameter );

		ApptSecHandler ash = new ApptSecHandler( SecurityContext );
		if ( !ash.CanCreate() )
			throw new MxAccessDeniedException( ErrorCode.CreateAccessDenied , (MxFieldSchema)( o.Schema ) );

		string secured = null;
		// Candidate users for securing, in priority order. At present this is only the current
		// user.
		var ops = new List<UidKey>( new UidKey[] {
			o.Schema[AppointmentSchema.MX_FIELD_OWNERID].CreateObject<UidKey>( s => s.Assign( Context.CurrentUserId ) )
		} );
		var attendees = new HashSet<string>();

		// The owner defaults to the current user when none is set.
		var ownerId = o.HasPropertyValue( AppointmentSchema.MX_FIELD_OWNERID ) ? o.Property<UidKey>( AppointmentSchema.MX_FIELD_OWNERID ).Uid : Context.CurrentUserId;

		if ( o.HasPropertyValue( AppointmentSchema.MX_FIELD_USERS ) )
		{
			ApptUserEnumField aufs = o.Property<ApptUserEnumField>( AppointmentSchema.MX_FIELD_USERS );
			// The record is secured to the first candidate who is also an attendee. Failing that,
			// it goes to the owner, then the current user, then the first attendee. With an empty
			// attendee list First() throws.
			foreach ( UidKey ukey in ops )
			{
				if ( aufs.Exists( aoa => aoa.Key.Equals( ukey ) ) )
				{
					secured = ukey.Uid;
					break;
				}
			}

			AppointmentSchema schema = o.Schema;
			if ( secured == null )
			{
				if ( aufs.Exists( aoa => aoa.Key.Equals( schema[AppointmentSchema.MX_FIELD_OWNERID].CreateObject<UidKey>( s => s.Assign( ownerId ) ) ) ) )
					secured = ownerId;
				else if ( aufs.Exists( aoa => aoa.Key.Equals( schema[AppointmentSchema.MX_FIELD_OWNERID].CreateObject<UidKey>( s => s.Assign( Context.CurrentUserId ) ) ) ) )
					secured = Context.CurrentUserId;
				else
					secured = aufs.First().Key.Uid;
			}

			foreach ( ApptUserObject aoa in aufs )
				attendees.Add( aoa.Key.Uid );
		}
		else
			secured = ownerId;

		bool mustCreateRecurringPattern = false;
		string eid = null;
		int en = 0;
		int rid = 0;
		int erid = 0;
		var rpo = o.Property<RecurringPatternObject>( AppointmentSchema.MX_FIELD_APPT_RECURRINGPATTERN );
		if ( rpo.HasValue )
		{
			// This means the object has recurring pattern, but it could have a key or not..
			if ( rpo.Key.HasValue ) // recurring pattern is already created for this appointment.
			{
				AppointmentKey ekey = null;
				RecurringPatternObject orig = LoadRecurrencePattern( rpo.Key , rpo.Schema , ref ekey , ref rid );

				// An existing pattern is accepted only if it matches the stored one. In that case
				// the new appointment joins the stored series: it takes the series id and the next
				// number after the master's, for example master number 4 gives 5. A changed
				// pattern on an already keyed series is rejected.
				if ( ( orig != null ) && orig.EqualsSubset( rpo ) )
				{
					// only the appointment key has changed (ie. they are cut/pasting).. the key needs to be changed to that of the recurring appt.
					eid = ekey.Id;
					en = ekey.Number + 1;
					erid = rpo.Key.Id;

					// update the key
					orig.CopyTo( rpo );
				}
				else
					throw new MxException( "" );
			}
			else // the recurring pattern is new...
			{
				// A new pattern gets a fresh random id here. The key is assigned to the object
				// only after the records have been inserted successfully.
				erid = NextRandomValue();
				mustCreateRecurringPattern = true;
			}
		}

		InsertAppointmentRecords( o , scope , ownerId , secured , attendees , ref eid , ref en , ref rid , ref erid );
		// eid and en are filled either from the recurring master or, if still null, from the
		// inserted record.
		o.Key.Assign( eid , en , secured );

		if ( mustCreateRecurringPattern )
			o.Property<RecurringPatternObject>( AppointmentSchema.MX_FIELD_APPT_RECURRINGPATTERN ).Key.Assign( erid );

		return true;
	} // Create

	/// <summary>
	/// Create appointment object.
	/// </summary>
	/// <param name="appointment">The appointment to be created.</param>
	/// <param name="scope">The scope of the properties to be saved.</param>
	/// <param name="ownerId">The owner of the appointment.</param>
	/// <param name="securedId">The user the appointment is secured to.</param>
	/// <param name="attendees">The attendees of the appointment.</param>
	/// <param name="id">The appointment id.</param>
	/// <param name="number">The appointment number.</param>
	/// <param name="type">The appointment type.</param>
	/// <param name="recurringId">The recurring pattern id.</param>
	protected void InsertAppointmentRecords( IAppointmentObject appointment , IScope scope , string ownerId , string securedId , HashSet<string> attendees , ref string id , ref int number , ref int type , ref int recurringId )
	{
		// The process lock is taken before the transaction begins. It serializes writers of this
		// type on the shared connection, so key numbers and master/sub rows are not interleaved.
		using ( AccessBase.ProcessLock _sbc = new AccessBase.ProcessLock( Connection , this.GetType().FullName ) )
		using ( SqlTransaction _tx = Connection.BeginTransaction() )
		using ( SqlCommand c1 = new SqlCommand( "" , Connection , _tx ) )
		{
			StringBuilder sb = new StringBuilder( 1024 );
			AppointmentData recs = new AppointmentData();
			List<SecureRecordBase.DataColumn> atncols = new List<SecureRecordBase.DataColumn>();
			AppointmentSqlMapper _zdb = new AppointmentSqlMapper( Context , c1 , MX_TRIG_DISABLE );
			AppointmentData.Record r = CreateNewRecord( appointment , _tx , ownerId , securedId , id , number , type , recurringId );
			recs.Add( r );

			_zdb.OnBeforeBuild( true );
			Fields = _zdb.BuildMultiValueProperties( appointment.Schema , scope );

			// This may add further records to recs, one per attendee, beside the master record r.
			// All of them are inserted in the loop below.
			SaveAppointmentFields( _tx , appointment , Fields , r , attendees , recs );

			atncols.Add( _zdb.FindOrAddField( MX_TABLE_APPTMAIN ) );
			atncols.Add( _zdb.FindOrAddField( MX_TABLE_APPTSUB ) );
			foreach ( AppointmentData.Record s0 in recs )
			{
				sb.Clear();
				_zdb.ResetCommandParameters();

				// Missing alarm and email dates are derived from the start. For example, a start
				// at 09:00 gives a lead date of 08:50 and an email date of 09:00 on the day
				// before.
				if ( !s0.LeadDate.HasValue )
					s0.LeadDate = ( s0.StartDate - DEFAULT_LEAD_TIME );

				if ( !s0.EmailDate.HasValue )
					s0.EmailDate = ( s0.StartDate - DEFAULT_APPT_EMAIL );

				_zdb.AppendColumnsAndValues( sb , s0.Columns , atncols );
				c1.CommandText = sb.ToString();
				// ExecuteScalar returns the identity of the inserted row. Later updates address
				// each row by this RecordId.
				s0.RecordId = Convert.ToInt32( c1.ExecuteScalar() );
			}

			// Save appt custom txt fields
			if ( appointment.HasProperty( MX_FIELD_APPT_CUST_TEXT ) )
			{
				StringValue pv = appointment.Property<StringValue>( MX_FIELD_APPT_CUST_TEXT );

				// An empty custom text writes no row. Updates handle it by passing null instead.
				if ( pv.HasValue && ( pv.Value.Length > 0 ) )
				{
					SqlQueryBuilder _textBuilder = new SqlQueryBuilder( Context , c1 , null );
					_textBuilder.OnBeforeBuild( true );

					object[] values = _textBuilder.BuildInsertValues( ( (DateTimeSchema)( appointment.Schema[AppointmentSchema.MX_FIELD_STARTDATE] ) ).DateTimeContext , EntityType.Appointment , r.Id , r.Number );

					// Parse out the custom text fields
					SecureRecordBase.DataColumn.SetStringColumn( pv.Value , _textBuilder.FindOrAddField( StringTableLoader.GetString( 91830 ) ) , ( index , value ) =>
					{
						values[index] = value;
					} );

					// Write the values to the master record
					_textBuilder.ResetCommandParameters();
					// Custom text and user-defined fields reuse the master record's Id and Number.
					// They must run after the insert loop, inside the same transaction, so that a
					// failure rolls everything back together.
					_textBuilder.InsertAndGetId( values );
				}
			}

			HashSet<int> h = GetUdfTypeIds( appointment );
			if ( h.Count > 0 )
			{
				using ( SqlCommand c2 = new SqlCommand( "" , Connection , _tx ) )
				{
					UdfSqlBuilder _ssa = new UdfSqlBuilder( Context , c2 , StringTableLoader.GetString( 191412 ) );
					AppointmentKey k1 = appointment.Schema[AppointmentSchema.MX_PROPERTY_KEY].CreateObject<AppointmentKey>();
					k1.Assign( r.Id , r.Number );
					_ssa.SetStringEnumFields( k1 , appointment , h );
				}
			}

			_tx.Commit();

			// If it was a recurring pattern, the id and number would have been already set.
			if ( id == null )
			{
				id = r.Id;
				number = r.Number;
				type = r.Type;
				recurringId = r.RecurringId;
			}
		}
	} // InsertAppointmentRecords

	/// <summary>
	/// Updates a object in the valraria database with changes to the object properties.
	/// </summary>
	/// <param name="o">The object to be updated, which should have changes tracked. Passed with the ref keyword, so that it can be updated</param>
	/// <param name="scope">The scope contains a list of the properties to be updated in the record. Any changes not listed in the scope will not be updated</param>
	/// <param name="updateHint">An optional list of objects that will be used by the code to determine what will be updated. FOR INTERNAL USE ONLY!</param>
	/// <returns>True if the update succeded, False otherwise</returns>
	/// <remarks>
	/// <para>Note that all the scope must all be at the same level. So you cannot include a record in both the master and sub file. You cannot also
	/// mix normal and udf fields.</para>
	///
	/// </remarks>
	public bool Update( ref IAppointmentObject o , IScope scope , IEnumerable<UidKey> updateHint )
	{
		if ( o == null )
			throw new ObjectNotFoundException( "[:object:]" , ErrorCode.InvalidParameter );

		if ( !o.Key.HasValue )
			throw new InvalidKeyException( (MxFieldSchema)( o.Schema ) );

		UpdateAppointmentRecords( null , o , null , updateHint , scope );
		return true;
	} // Update

	/// <summary>
	/// Updates a object in the valraria database with changes to the object properties.
	/// </summary>
	/// <param name="o">The object to be updated, which should have changes tracked.</param>
	/// <param name="scope">The scope contains a list of the properties to be updated in the record. Any changes not listed in the scope will not be updated</param>
	/// <param name="q">The query which select which objects to update. This is applied in addition to the access rights of the user.</param>
	/// <param name="updateHint">An optional list of objects that will be used by the code to determine what will be updated. FOR INTERNAL USE ONLY!</param>
	/// <returns>The number of updated objects</returns>
	/// <remarks>
	/// <para>Note that all the scope must all be at the same level. So you cannot include a record in both the master and sub file. You cannot also
	/// mix normal and udf fields.</para>
	/// </remarks>
	public int Update( IAppointmentObject o , IScope scope , Clause q , IEnumerable<UidKey> updateHint )
	{
		IAppointmentObject o1 = o;

		List<UidKey> iflist = new List<UidKey>();
		// The key hint holds the appointment's secured user and the current user, in that order.
		// The search then picks rows tied to either of them.
		iflist.Add( o1.Schema[AppointmentSchema.MX_FIELD_OWNERID].CreateObject<UidKey>( uid => uid.Assign( o1.Key.Uid ) ) );
		iflist.Add( o1.Schema[AppointmentSchema.MX_FIELD_OWNERID].CreateObject<UidKey>( uid => uid.Assign( Context.CurrentUserId ) ) );

		// Update the appointments..
		return UpdateMatchingAppointments( q , o1 , iflist , updateHint , scope );
	} // Update

	/// <summary>
	/// Do the update of the appointment records.
	/// </summary>
	/// <param name="query">The query for the appointments to be updated.</param>
	/// <param name="appointment">The appointment to update.</param>
	/// <param name="keyHint">The list of ids to be retrieved.</param>
	/// <param name="updateHint">The updated lists.</param>
	/// <param name="scope">The scope.</param>
	/// <returns>The number of updated appointments.</returns>
	public int UpdateMatchingAppointments( Clause query , IAppointmentObject appointment , IEnumerable<UidKey> keyHint , IEnumerable<UidKey> updateHint , IScope scope )
	{
		int j = 0;

		if ( appointment == null )
			throw new ObjectNotFoundException( "[:object:]" );

		if ( !appointment.Key.HasValue )
			throw new InvalidKeyException( (MxFieldSchema)( appointment.Schema ) );

		Scope readScope = new Scope( scope );
		// When that field is in scope, four related fields are added to the read scope. The
		// searcher then returns what is needed to shift dates across the set.
		if ( readScope.Contains( StringTableLoader.GetString( 49820 ) ) )
		{
			readScope.Add( StringTableLoader.GetString( 49830 ) );
			readScope.Add( StringTableLoader.GetString( 192250 ) );
			readScope.Add( StringTableLoader.GetString( 192139 ) );
			readScope.Add( StringTableLoader.GetString( 192166 ) );
		}

		// Read the matching appointments so the dates of the whole set can be moved together
		List<IAppointmentObject> found = new List<IAppointmentObject>();
		using ( AppointmentSearcher searcher = new AppointmentSearcher( Context , null ) )
		{
			searcher.SetSecurity( SecurityContext );
			searcher.KeyHint.AddRange( keyHint );
			if ( searcher.Read( appointment.Schema , readScope , query , 0 ) )
			{
				foreach ( IAppointmentObject item in searcher )
					found.Add( item );
			}
		}

		DateTimeField newStart = appointment.Property<DateTimeField>( AppointmentSchema.MX_FIELD_STARTDATE );
		DateTimeField newEnd = appointment.Property<DateTimeField>( AppointmentSchema.MX_FIELD_ENDDATE );
		// A time-based shift is used only when the new start has both a date and a time. Otherwise
		// every member is truncated to a whole day and moved by whole dates.
		bool hasTime = newStart.HasDate && newStart.HasTime;

		// The edited appointment must be among the rows the searcher returned. If security or the
		// query filtered it out, the set cannot be shifted and the call fails as if the
		// appointment had been deleted.
		IAppointmentObject current = found.Find( candidate => candidate.Key.Equals( appointment.Key ) );
		if ( current == null )
			throw new MxAppointmentDeletionException();

		// The base dates come from the stored copy of the edited appointment, not the incoming
		// one. The difference between stored and new values gives the shift for the whole set, so
		// both sides are normalized the same way by hasTime.
		DateTimeField baseStart = NormalizeDateField( AppointmentSchema.MX_FIELD_STARTDATE , hasTime , current.Property<DateTimeField>( AppointmentSchema.MX_FIELD_STARTDATE ) );
		DateTimeField baseEnd = NormalizeDateField( AppointmentSchema.MX_FIELD_ENDDATE , hasTime , current.Property<DateTimeField>( AppointmentSchema.MX_FIELD_ENDDATE ) );
		TimeSpan startShift = DateFieldDifference( hasTime , newStart , baseStart );
		TimeSpan endShift = DateFieldDifference( hasTime , newEnd , baseEnd );

		// Update the appointment itself first
		UpdateAppointmentRecords( appointment.Key , appointment , null , updateHint , scope );
		j++;

		foreach ( IAppointmentObject other in found )
		{
			if ( !other.Key.Equals( appointment.Key ) )
			{
				DateTimeField otherStart = other.Property<DateTimeField>( AppointmentSchema.MX_FIELD_STARTDATE );
				DateTimeField otherEnd = other.Property<DateTimeField>( AppointmentSchema.MX_FIELD_ENDDATE );

				if ( hasTime )
				{
					IDateTimeContext startContext = ( (DateTimeSchema)( other.Schema[AppointmentSchema.MX_FIELD_STARTDATE] ) ).DateTimeContext;
					IDateTimeContext endContext = ( (DateTimeSchema)( other.Schema[AppointmentSchema.MX_FIELD_ENDDATE] ) ).DateTimeContext;

					// Each member gets its own daylight adjustment relative to the base date. This
					// lets members on the other side of a daylight-saving change keep their local
					// clock time after the shift.
					TimeSpan startAdjust = DaylightAdjustment( startContext , otherStart.Value , baseStart.Value );
					TimeSpan endAdjust = DaylightAdjustment( endContext , otherEnd.Value , baseEnd.Value );

					otherStart.SetDateTime( ConvertToUtcTime( startContext , otherStart.HasDate && !otherStart.HasTime , startAdjust , AppointmentSchema.MX_FIELD_STARTDATE , otherStart.Value , baseStart.Value ) );
					otherEnd.SetDateTime( ConvertToUtcTime( endContext , otherEnd.HasDate && !otherEnd.HasTime , endAdjust , AppointmentSchema.MX_FIELD_ENDDATE , otherEnd.Value , baseEnd.Value ) );
				}
				else
				{
					DateTime startValue = otherStart.Value;
					DateTime endValue = otherEnd.Value;
					// In date-only mode the time of day is dropped before the shift, so members
					// differ from the base by whole days only.
					otherStart.SetDate( new DateTime( startValue.Year , startValue.Month , startValue.Day ) );
					otherEnd.SetDate( new DateTime( endValue.Year , endValue.Month , endValue.Day ) );
				}

				// Every other appointment in the set is moved by the same amounts as the edited
				// one. For example, if the edited start moves from 09:00 to 10:30, startShift is
				// 1:30 and another member at 14:00 the next day goes to 15:30. The shared
				// appointment object is reused as the carrier, so its dates are overwritten on
				// each pass.
				appointment.RecalculateDates( otherStart.Value.Add( startShift ) , otherEnd.Value.Add( endShift ) );
				UpdateAppointmentRecords( other.Key , appointment , keyHint , updateHint , scope );
				j++;
			}
		} // foreach

		return j;
	} // UpdateMatchingAppointments

	/// <summary>
	/// Delete an object from the SaaBase. Note that the object must have a valid key before this
	/// function can be called.
	/// </summary>
	/// <param name="o">The object to be deleted.</param>
	public void Delete( IAppointmentObject o )
	{
		if ( o == null )
			throw new ObjectNotFoundException( "[:object:]" );

		if ( !o.Key.HasValue )
			throw new InvalidKeyException( (MxFieldSchema)( o.Schema ) );

		DeleteByRecurringOption( o.Schema , o.Key , RecurringOption.Current );
	} // Delete

	/// <summary>
	/// Delete objects from the Valraria database using a query
	/// </summary>
	/// <param name="q">The query which will determine which records are selected for deletion.</param>
	/// <returns>The number of records deleted</returns>
	public int Delete( Clause q )
	{
		List<AppointmentKey> keys = FindAppointmentKeys( q );
		return ( keys == null ) ? 0 : DeleteAppointmentKeys( keys );
	} // Delete

	/// <summary>
	/// Attempts to read an appoinment from the saabase. This function returns null if the record does not exist.
	/// </summary>
	/// <param name="key">The key for the record to be retrieved.</param>
	/// <returns>The appointment data for that record, or null if it does not exist.</returns>
	public AppointmentData LoadAppointmentData( AppointmentKey key )
	{
		AppointmentData _records = null;

		using ( SqlCommand c1 = Connection.CreateCommand() )
		{
			try
			{
				// Read the record
				StringBuilder sb = new StringBuilder( 1024 );
				AppointmentSqlMapper _zdb = new AppointmentSqlMapper( Context , c1 , MX_TRIG_DISABLE );
				_zdb.OnBeforeBuild( false );
				_zdb.AppendSelect( sb );
				_zdb.AppendTableHeader( sb );
				StringBuilder sb1 = sb;
				string s1 = "( " + AppointmentSchema.MX_COLUMN_ID + " = @apptId and " + AppointmentSchema.MX_COLUMN_NUMBER + " = @apptNumber )";

				_zdb.AppendBlock2( sb1 , s1 );

				c1.CommandText = sb.ToString();
				// A null key id is sent as an empty string, since a null parameter value would not
				// bind.
				c1.Parameters.Add( "@apptId" , SqlDbType.VarChar ).Value = key.Id ?? string.Empty;
				c1.Parameters.Add( "@apptNumber" , SqlDbType.Int ).Value = key.Number;
				SqlDataReader dr = c1.ExecuteReader();
				try
				{
					if ( dr.HasRows )
					{
						_records = new AppointmentData();
						while ( dr.Read() )
							_records.Add( dr );
					}
				}
				finally { dr.Dispose(); }
			} // try
			finally { c1.Dispose(); }
		} // using
		// Null is returned for no rows, never an empty set. Callers test only for null.
		return ( _records == null ) || ( _records.Count <= 0 ) ? null : _records;
	} // LoadAppointmentData

	/// <summary>
	/// Obtains a list of appointments that match the given query.
	/// </summary>
	/// <param name="c">The query</param>
	/// <returns>A list of appoinment keys, or null if none match</returns>
	public List<AppointmentKey> FindAppointmentKeys( Clause c )
	{
		List<AppointmentKey> _records = null;
		using ( SqlCommand c1 = Connection.CreateCommand() )
		{
			try
			{
				StringBuilder sb = new StringBuilder( 1024 );
				AppointmentSqlMapper _zdb = new AppointmentSqlMapper( Context , c1 , MX_TRIG_DISABLE );
				_zdb.RequireField( StringTableLoader.GetString( 73343 ) );
				_zdb.RequireField( StringTableLoader.GetString( 73230 ) );

				string sw_where = _zdb.ToSql( c );

				_zdb.AppendSelect( sb );
				_zdb.AppendTableHeader( sb );
				_zdb.AppendBlock2( sb , sw_where );

				c1.CommandText = sb.ToString();
				using ( SqlDataReader dr = c1.ExecuteReader() )
				{
					if ( dr.HasRows )
					{
						_records = new List<AppointmentKey>();
						SecureRecordBase.DataColumn w_bns_mxId = _zdb.FindOrAddField( StringTableLoader.GetString( 192178 ) );
						SecureRecordBase.DataColumn w_bns_seqNr = _zdb.FindOrAddField( StringTableLoader.GetString( 192065 ) );

						while ( dr.Read() )
							_records.Add( Schema[AppointmentSchema.MX_PROPERTY_KEY].CreateObject<AppointmentKey>( k => k.Assign(
								SecureRecordBase.DataColumn.ReadString( ordinal => dr[ordinal] , w_bns_mxId , null ) ,
								SecureRecordBase.DataColumn.ReadInt32( ordinal => dr[ordinal] , w_bns_seqNr , null ) ) ) );
					}
				} // using
			} // try
			finally { c1.Dispose(); }
		} // using
		// Null is returned when nothing matches. Delete(Clause) maps this to 0.
		return _records;
	} // FindAppointmentKeys

	/// <summary>
	/// Read a single Recurring Appointment Master ZIDs record, if it exists, and return a RecurringPatternObject.
	/// If the master record does not exist, the references are left unchanged, and null is returned.
	/// </summary>
	/// <param name="rkey">The key for the record to be retrieved.</param>
	/// <param name="schema">The schema for the record to be created.</param>
	/// <param name="ekey">AppointmentKey set from the read</param>
	/// <param name="rid">RecurringId set from the read</param>
	/// <returns>RecurringPatternObject or null</returns>
	public RecurringPatternObject LoadRecurrencePattern( RecurringPatternKey rkey , RecurringPatternSchema schema , ref AppointmentKey ekey , ref int rid )
	{
		RecurringPatternObject o = null;

		using ( SqlCommand c1 = Connection.CreateCommand() )
		{
			// Read the record
			StringBuilder sb = new StringBuilder( 1024 );
			AppointmentSqlMapper _zdb = new AppointmentSqlMapper( Context , c1 , MX_TRIG_DISABLE );

			_zdb.RequireField( StringTableLoader.GetString( 73343 ) );
			_zdb.RequireField( StringTableLoader.GetString( 73230 ) );
			_zdb.RequireField( StringTableLoader.GetString( 29200 ) );
			_zdb.RequireField( StringTableLoader.GetString( 70480 ) );
			_zdb.RequireField( StringTableLoader.GetString( 70501 ) );
			_zdb.RequireField( StringTableLoader.GetString( 70516 ) );
			_zdb.RequireField( StringTableLoader.GetString( 70521 ) );
			_zdb.RequireField( StringTableLoader.GetString( 70415 ) );
			_zdb.RequireField( StringTableLoader.GetString( 70430 ) );
			_zdb.RequireField( StringTableLoader.GetString( 70447 ) );
			_zdb.RequireField( StringTableLoader.GetString( 70460 ) );

			string secondwhere = _zdb.ToSql( new RecurringPatternKeyClause( MX_COLUMN_RECURRINGID , schema[KeySchema.MX_PROPERTY_KEY] as KeySchema , rkey ) );

			_zdb.AppendSelect( sb );
			_zdb.AppendTableHeader( sb );
			_zdb.AppendBlock2( sb , secondwhere );
			_zdb.AppendColumnList( sb , StringTableLoader.GetString( 48300 ) , new string[] { StringTableLoader.GetString( 73230 ) } );
			c1.CommandText = sb.ToString();

			using ( SqlDataReader dr = c1.ExecuteReader() )
			{
				// Only the first row is used. The column list orders rows so that the first is the
				// series master. If there is no row, ekey and rid are left unchanged and null is
				// returned.
				if ( dr.HasRows && dr.Read() )
				{
					ekey = Schema[AppointmentSchema.MX_PROPERTY_KEY].CreateObject<AppointmentKey>( k => k.Assign(
						SecureRecordBase.DataColumn.ReadString( ordinal => dr[ordinal] , _zdb.FindOrAddField( StringTableLoader.GetString( 192178 ) ) , null ) ,
						SecureRecordBase.DataColumn.ReadInt32( ordinal => dr[ordinal] , _zdb.FindOrAddField( StringTableLoader.GetString( 192065 ) ) , null ) ) );
					rid = SecureRecordBase.DataColumn.ReadInt32( ordinal => dr[ordinal] , _zdb.FindOrAddField( StringTableLoader.GetString( 29200 ) ) , 0 );

					// read the recurring pattern, since this is the master appt.
					o = schema.CreateObject<RecurringPatternObject>();
					// set the key
					o.Key.Assign( SecureRecordBase.DataColumn.ReadInt32( ordinal => dr[ordinal] , _zdb.FindOrAddField( StringTableLoader.GetString( 70480 ) ) , 0 ) );
					// set the date-times
					SqlClauseBuilder.DateTimeClause2.AssignDateTimeFromContext( dr[_zdb.FindOrAddField( StringTableLoader.GetString( 70501 ) ).Ordinal] , ( schema[StartText2Schema.MX_PROPERTY_STARTDATE] as DateTimeSchema ).DateTimeContext , null , o.Property<DateTimeField>( StartText2Schema.MX_PROPERTY_STARTDATE ) );
					SqlClauseBuilder.DateTimeClause2.AssignDateTimeFromContext( dr[_zdb.FindOrAddField( StringTableLoader.GetString( 70516 ) ).Ordinal] , ( schema[EndDateSchema.MX_PROPERTY_ENDDATE] as DateTimeSchema ).DateTimeContext , null , o.Property<DateTimeField>( EndDateSchema.MX_PROPERTY_ENDDATE ) );
					// set the recurring pattern
					SqlClauseBuilder.ColumnValueWriter.ReadInteger( ordinal => dr[ordinal] , _zdb.FindOrAddField( StringTableLoader.GetString( 70521 ) ) , 0 , o.Property<IntegerField>( RecurringPatternSchema.MX_PROPERTY_RECURRINGPATTERNTYPE ) );
					// set the interval for the recurring pattern
					SqlClauseBuilder.ColumnValueWriter.ReadInteger( ordinal => dr[ordinal] , _zdb.FindOrAddField( StringTableLoader.GetString( 70415 ) ) , 0 , o.Property<IntegerField>( RecurringPatternSchema.MX_PROPERTY_INTERVAL ) );
					// set the day of the week mask
					SqlClauseBuilder.ColumnValueWriter.ReadInteger( ordinal => dr[ordinal] , _zdb.FindOrAddField( StringTableLoader.GetString( 70430 ) ) , 0 , o.Property<IntegerField>( RecurringPatternSchema.MX_PROPERTY_DAYSOFWEEK ) );
					// set the calendar day of the month
					SqlClauseBuilder.BooleanClause2.LoadBoolean( ordinal => dr[ordinal] , _zdb.FindOrAddField( StringTableLoader.GetString( 70447 ) ) , false , o.Property<BooleanFieldValue>( RecurringPatternSchema.MX_PROPERTY_CALCULATIONDAY ) );
					// set the end date.
					SqlClauseBuilder.BooleanClause2.LoadBoolean( ordinal => dr[ordinal] , _zdb.FindOrAddField( StringTableLoader.GetString( 70460 ) ) , false , o.Property<BooleanFieldValue>( RecurringPatternSchema.MX_PROPERTY_HASENDTIME ) );
				}
			} // using
		} // using

		return o;
	} // LoadRecurrencePattern

	/// <summary>
	/// Delete a appointment with a given key
	/// </summary>
	/// <param name="schema">The schema for the appointment being delete</param>
	/// <param name="key">The key for the appointment.</param>
	/// <param name="option">Specifies if the other recurring objects should be deleted</param>
	/// <returns>The number of appointment objects deleted.</returns>
	internal int DeleteByRecurringOption( AppointmentSchema schema , AppointmentKey key , RecurringOption option )
	{
		int _ret = 0;
		IEnumerable<AppointmentKey> _list = null;

		switch ( option )
		{
			case RecurringOption.Current:
				// Current deletes just this key. FutureOnly and All find every appointment sharing
				// the series id, and FutureOnly adds a start-date filter.
				_list = key.AsEnumerable();
				break;

			case RecurringOption.FutureOnly:
				_list = FindAppointmentKeys(
					new LogicalClause(
						"and" ,
						new Clause[] {
							new AppointmentKeyClause( MX_COLUMN_RECURRINGID , schema[MX_PROPERTY_KEY] as KeySchema , key ) { IdOnly = true } ,
							new DateTimeClause( MX_FIELD_STARTTEXT , schema[MX_FIELD_STARTDATE] as DateTimeSchema , ">=" ) } ) );
				break;

			case RecurringOption.All:
				_list = FindAppointmentKeys(
					new AppointmentKeyClause( MX_COLUMN_RECURRINGID , schema[MX_PROPERTY_KEY] as KeySchema , key ) { IdOnly = true } );
				break;
		} // Switch

		// An unknown option leaves _list null, so nothing is deleted and 0 is returned.
		if ( _list != null )
			_ret = DeleteAppointmentKeys( _list );

		return _ret;
	} // DeleteByRecurringOption

	/// <summary>
	/// Deletes a list of appointments.
	/// </summary>
	/// <param name="keys">The list of appointments to delete.</param>
	/// <returns>The number of appointments deleted</returns>
	internal int DeleteAppointmentKeys( IEnumerable<AppointmentKey> keys )
	{
		int v = 0;
		ApptSecHandler s = new ApptSecHandler( SecurityContext );

		foreach ( AppointmentKey ak in keys )
		{
			// Keys whose rows have gone, or which the user may not update, are skipped silently
			// and not counted.
			var ars = LoadAppointmentData( ak );

			if ( ars != null )
			{
				var ard = ars.GetMasterRecord( ( ( ak.HasUid ) ? ak.Uid.AsEnumerable() : null ) );
				var aclos = ars.GetSecDescriptor( ard );

				if ( s.CanUpdate( aclos ) )
				{
					DeleteAppointmentRecords( ak );
					v = v + 1;
				}
			}
		}
		return v;
	} // DeleteAppointmentKeys

	/// <summary>
	/// Delete an appointment with a given key from the appointment tables.
	/// </summary>
	/// <param name="key">The key of the appointment to delete.</param>
	public void DeleteAppointmentRecords( AppointmentKey key )
	{
		// All three table deletes for one key share a transaction, so a partial delete is never
		// committed.
		using ( AccessBase.ProcessLock _sbc = new AccessBase.ProcessLock( Connection , this.GetType().FullName ) )
		using ( SqlTransaction _tx = Connection.BeginTransaction() )
		using ( SqlCommand c1 = new SqlCommand( "" , Connection , _tx ) )
		{
			var q0 = SqlClauseBuilder.AddParameter( c1 , SqlDbType.VarChar , key.Id , MX_COLUMN_ID );
			var q1 = SqlClauseBuilder.AddParameter( c1 , SqlDbType.Int , key.Number , MX_COLUMN_NUMBER );

			c1.CommandText = string.Format( StringTableLoader.GetString( 71126 ) , q0 , q1 );
			c1.ExecuteNonQuery();

			c1.CommandText = string.Format( StringTableLoader.GetString( 71065 ) , q0 , q1 );
			c1.ExecuteNonQuery();

			c1.CommandText = string.Format( StringTableLoader.GetString( 71018 ) , q0 , q1 );
			c1.ExecuteNonQuery();

			_tx.Commit();
		}
	} // DeleteAppointmentRecords

	/// <summary>
	/// Updates an entry in the Appointment tables.
	/// </summary>
	/// <param name="key">The key of the appointment to update.</param>
	/// <param name="appointment">The object containing the different values for the appointment.</param>
	/// <param name="keyHint">The list of users if the regarding has changed.</param>
	/// <param name="updateHint">The list of users that the appointment was distrubuted to.</param>
	/// <param name="scope">The scope that holds which fields for the appointment can be updated.</param>
	protected void UpdateAppointmentRecords( AppointmentKey key , IAppointmentObject appointment , IEnumerable<UidKey> keyHint , IEnumerable<UidKey> updateHint , IScope scope )
	{
		HashSet<string> h = new HashSet<string>();
		AppointmentData r = null;
		bool bRecalcuRepeat = false;

		using ( AccessBase.ProcessLock _sbc = new AccessBase.ProcessLock( Connection , this.GetType().FullName ) )
		using ( SqlTransaction _tx = Connection.BeginTransaction() )
		using ( SqlCommand c1 = new SqlCommand( "" , Connection , _tx ) )
		{
			bool ynoref = true;
			bool bp = false;
			IEnumerable<string> gau = null;
			bool recurringCleared = false;
			StringBuilder sb = new StringBuilder( 1024 );

			AppointmentSqlMapper _zdb = new AppointmentSqlMapper( Context , c1 , MX_TRIG_DISABLE );
			AppointmentKey k;

			if ( key != null )
			{
				k = key;
				// When the key differs from the appointment's own key, the values are being
				// carried over to another member of a set. In that case ynoref turns off and the
				// alarm type is protected below.
				if ( !key.Equals( appointment.Key ) )
					ynoref = false;
			}
			else
				k = appointment.Key;

			_zdb.OnBeforeBuild( true );
			_zdb.AppendSelect( sb );
			_zdb.AppendTableHeader( sb );
			_zdb.AppendBlock2( sb , "( " + AppointmentSchema.MX_COLUMN_ID + " = @apptId and " + AppointmentSchema.MX_COLUMN_NUMBER + " = @apptNumber )" );

			c1.CommandText = sb.ToString();
			c1.Parameters.Add( "@apptId" , SqlDbType.VarChar ).Value = k.Id ?? string.Empty;
			c1.Parameters.Add( "@apptNumber" , SqlDbType.Int ).Value = k.Number;
			using ( SqlDataReader dr = c1.ExecuteReader() )
			{
				if ( dr.HasRows )
				{
					r = new AppointmentData();
					while ( dr.Read() )
						r.Add( dr );
				}
			}

			// Check the record we read earlier...
			if ( ( r == null ) || ( r.Count == 0 ) )
				throw new MxAppointmentDeletionException(); // The record being updated was not able to be retrieved...

			// Changes are made on a clone, cso. The clone is compared with the original r
			// afterwards to decide which rows to update, insert or delete.
			r.CloneTo( out AppointmentData cso );

			// The master record is chosen by the key's user if present, otherwise by keyHint
			// users, then updateHint users, then any record.
			AppointmentData.Record _rsd = ( k.HasUid
				? cso.GetMasterRecord( k.Uid.AsEnumerable() )
				: ( keyHint != null )
					? cso.GetMasterRecord( keyHint.Select( uk => uk.Uid ) )
					: ( updateHint != null )
						? cso.GetMasterRecord( updateHint.Select( uk => uk.Uid ) )
						: cso.GetMasterRecord( null ) );

			ApptSecHandler s1 = new ApptSecHandler( SecurityContext );
			IApptSecDescriptor iasd = cso.GetSecDescriptor( _rsd );

			// Without full update rights, only the attendee list may be changed, and only for the
			// users returned. A null result means the method returns quietly with no change.
			if ( !s1.CanUpdate( iasd ) )
			{
				// The user cannot update the appointment, but if they can update the 
				// attendee list, then they should be able to change the attendees
				gau = s1.CanUpdateUsers( iasd );
				if ( gau == null )
					return;

				bp = true;
			}
			else if ( ( updateHint != null ) && ( updateHint.Count() > 0 ) )
			{
				// Need to check that the current user has the right to edit the appt 
				// associated with this user. Otherwise, if checking user list for one 
				// user, check other user's would be skipping the security check.
				if ( r.GetAttendees().Intersect( updateHint.Select( ukey => ukey.Uid ) ).Count() == 0 )
					return;
			}

			if ( bp )
			{
				if ( ( updateHint != null ) && ( updateHint.Count() > 0 ) )
				{
					foreach ( string _item in gau.Intersect( updateHint.Select( usuk => usuk.Uid ) ) )
						h.Add( _item );
				}
				else
				{
					if ( gau.Contains( _rsd.OwnerId ) )
						h.Add( _rsd.OwnerId );
				}
			}
			else
			{
				if ( ( updateHint != null ) && ( updateHint.Count() > 0 ) )
				{
					foreach ( string _rec in r.GetAttendees().Intersect( updateHint.Select( uk => uk.Uid ) ) )
						h.Add( _rec );
				}
				else
				{
					foreach ( var _rec in r.GetAttendees() )
						h.Add( _rec );
				}

			} // else

			// No users left to write for means access is denied.
			if ( h.Count == 0 )
				throw new MxAccessDeniedException( ErrorCode.UpdateAccessDenied , (MxFieldSchema)( appointment.Schema ) , k );

			Fields = _zdb.BuildMultiValueProperties( appointment.Schema , scope );
			if ( !bp )
				SaveAppointmentFields( _tx , appointment , Fields , _rsd , h , cso );
			else
			{
				SecureRecordBase.ColumnBinding crl2 = Fields.Find( ssi => ModelHelpers.EqualSysCaseless( ssi.ID , MX_FIELD_APPT_USERS ) );
				if ( crl2 != null )
					ApplyAttendeeValues( appointment.Property<ApptUserEnumField>( crl2.ID ) , (AppointmentSqlMapper.ApptUserSqlGroup)crl2 , _rsd , h , cso );
			}

			foreach ( KeyValuePair<AppointmentData.Record , int> v in CompareByHash<AppointmentData.Record>( r , cso ) )
			{
				sb.Clear();
				_zdb.ResetCommandParameters();
				SecureRecordBase.DataColumn co;

				// Hash comparison gives 0 for a changed row that exists on both sides, a positive
				// value for a new row, and a negative value for a removed row.
				if ( v.Value == 0 )
				{
					AppointmentData.Record z = v.Key;
					AppointmentData.Record _old = r.GetRecord( v.Key.RecordId );

					// A moved start also moves dates that depend on it. The last flag is set when
					// the row's owner is outside the users being written.
					if ( z.StartDate != _old.StartDate )
						_zdb.ShiftRelatedDates( Fields , z , _old , !h.Contains( z.OwnerId ) );

					if ( ( ( z.RecurringId == 0 ) && ( _old.RecurringId != 0 ) ) )
						recurringCleared = true;

					if ( !ynoref )
					{
						// When values are copied to another member of a set, the repeating-tone
						// alarm state of that member is kept. The edit turns it neither on nor off
						// there.
						if ( ( z.AlertFlag == (int)AlarmType.RepeatingAlarmTone ) && ( _old.AlertFlag != (int)AlarmType.RepeatingAlarmTone ) )
							z.AlertFlag = _old.AlertFlag;
						else if ( ( z.AlertFlag != (int)AlarmType.RepeatingAlarmTone ) && ( _old.AlertFlag == (int)AlarmType.RepeatingAlarmTone ) )
							z.AlertFlag = _old.AlertFlag;
					}

					if ( !z.LeadDate.HasValue )
						z.LeadDate = ( z.StartDate - DEFAULT_LEAD_TIME );

					if ( !z.EmailDate.HasValue )
						z.EmailDate = ( z.StartDate - DEFAULT_APPT_EMAIL );

					object[] av = z.Columns;
					object[] av2 = _old.Columns;

					// Update the record..
					if ( _zdb.TryAppendChangedColumns( sb , av , av2 , null ) )
					{
						_zdb.AppendTableName( sb , true );
						co = _zdb.FindOrAddField( MX_TABLE_WAVEREGISTER );
						_zdb.AppendBlock2( sb , string.Format( StringTableLoader.GetString( 93424 ) , co.Name , _zdb.AddFieldParameter( co , v.Key.RecordId , StringTableLoader.GetString( 6337 ) ) ) );

						c1.CommandText = sb.ToString();
						c1.ExecuteNonQuery();
						bRecalcuRepeat = true;
					}
				}
				else if ( v.Value > 0 )
				{
					List<SecureRecordBase.DataColumn> acd = new List<SecureRecordBase.DataColumn>();
					AppointmentData.Record _rno = v.Key;
					if ( !_rno.LeadDate.HasValue )
						_rno.LeadDate = ( _rno.StartDate - DEFAULT_LEAD_TIME );

					if ( !_rno.EmailDate.HasValue )
						_rno.EmailDate = ( _rno.StartDate - DEFAULT_APPT_EMAIL );

					acd.Add( _zdb.FindOrAddField( MX_TABLE_APPTMAIN ) );
					acd.Add( _zdb.FindOrAddField( MX_TABLE_APPTSUB ) );
					_zdb.AppendColumnsAndValues( sb , _rno.Columns , acd );
					c1.CommandText = sb.ToString();

					v.Key.RecordId = Convert.ToInt32( c1.ExecuteScalar() );
					bRecalcuRepeat = true;
				}
				else
				{
					_zdb.AppendAlias( sb );
					_zdb.AppendTableName( sb , true );
					co = _zdb.FindOrAddField( MX_TABLE_WAVEREGISTER );
					_zdb.AppendBlock2( sb , string.Format( StringTableLoader.GetString( 93424 ) , co.Name , _zdb.AddFieldParameter( co , v.Key.RecordId , StringTableLoader.GetString( 6337 ) ) ) );

					c1.CommandText = sb.ToString();
					c1.ExecuteNonQuery();
					bRecalcuRepeat = true;
				}
			} // Foreach

			if ( !bp )
			{
				if ( appointment.HasProperty( MX_FIELD_APPT_CUST_TEXT ) )
				{
					IDateTimeContext dtc = ( (DateTimeSchema)( appointment.Schema[AppointmentSchema.MX_FIELD_STARTDATE] ) ).DateTimeContext;
					StringValue pv = appointment.Property<StringValue>( MX_FIELD_APPT_CUST_TEXT );

					using ( SqlCommand c2 = new SqlCommand( "" , Connection , _tx ) )
					{
						SqlQueryBuilder.AddKeyParameters( c2 , k , pv.HasValue && ( pv.Value.Length > 0 ) ? pv.Value : null , Context.CurrentUserId , dtc.Now );
					}

					bRecalcuRepeat = true;
				}

				HashSet<int> h2 = GetUdfTypeIds( appointment );
				if ( h2.Count > 0 )
				{
					using ( SqlCommand c3 = new SqlCommand( "" , Connection , _tx ) )
					{
						UdfSqlBuilder _ssa = new UdfSqlBuilder( Context , c3 , StringTableLoader.GetString( 191412 ) );
						bRecalcuRepeat |= _ssa.UpdateStringEnumFields( k , appointment , h2 );
					}
				}
			}

			// When a record leaves its series, its key is reassigned. This must happen before the
			// row insert below, which uses k.
			if ( recurringCleared )
			{
				UpdateAppointmentKey( _tx , ref k , _zdb );
				bRecalcuRepeat = true;
			}

			// Runs only when something was actually written, within the same transaction.
			if ( bRecalcuRepeat )
				InsertAppointmentRow( _tx , k , _zdb );

			_tx.Commit();
		}
	} // UpdateAppointmentRecords

	/// <summary>
	/// Collects the type ids of the user defined fields in the scope of the object.
	/// </summary>
	/// <param name="c">The appointment object.</param>
	/// <returns>The type ids of the user defined fields.</returns>
	protected HashSet<int> GetUdfTypeIds( IAppointmentObject c )
	{
		HashSet<int> hs = new HashSet<int>();

		// Check the fields for user defined field types
		foreach ( string fld in c.GetScope() )
		{
			// Only schema fields whose code is a user-defined field add a type id. Each type is
			// counted once.
			if ( c.Schema[fld].Code is UdfFieldCode udfc )
				hs.Add( udfc.TypeId );
		} // foreach

		return hs;
	} // GetUdfTypeIds

	/// <summary>
	/// Copy the time of day of the start and end dates from one object to another.
	/// </summary>
	/// <param name="c">The object with the derived properites</param>
	/// <param name="d">The object where the source properties are set.</param>
	protected void CopyTimeOfDay( IAppointmentObject c , IAppointmentObject d )
	{
		DateTimeField _dtf = c.Property<DateTimeField>( AppointmentSchema.MX_FIELD_STARTDATE );
		DateTimeField _dtf2 = d.Property<DateTimeField>( AppointmentSchema.MX_FIELD_STARTDATE );
		// Only the clock time is copied from d. The date and DateTimeKind of c are kept. For
		// example, c on 3 May plus d at 14:30 gives 3 May 14:30.
		_dtf.SetDateTime( new DateTime( _dtf.Value.Year , _dtf.Value.Month , _dtf.Value.Day , _dtf2.Value.Hour , _dtf2.Value.Minute , _dtf2.Value.Second , _dtf2.Value.Millisecond , _dtf.Value.Kind ) );

		DateTimeField _dtfEnd = c.Property<DateTimeField>( AppointmentSchema.MX_FIELD_ENDDATE );
		DateTimeField _dtfEnd2 = d.Property<DateTimeField>( AppointmentSchema.MX_FIELD_ENDDATE );
		_dtfEnd.SetDateTime( new DateTime( _dtfEnd.Value.Year , _dtfEnd.Value.Month , _dtfEnd.Value.Day , _dtfEnd2.Value.Hour , _dtfEnd2.Value.Minute , _dtfEnd2.Value.Second , _dtfEnd2.Value.Millisecond , _dtfEnd.Value.Kind ) );
	} // CopyTimeOfDay
}
