/*
 * Maps one activity record between a BridaTix.IOMSObject and a set of typed Mx fields. Reset
 * builds or clears the fields and gives the object a fresh artificial id. ReadFrom copies a record
 * into the fields and WriteTo copies them back, and each of the three ends with m_key matching the
 * id through SetKey. Several fields travel in the record's general-purpose slots. The role
 * reference is carried as a numeric id in Interval, turned into a key string on read and parsed
 * back to a number on write.
 */
using System;
using System.Text;
using BridaTix;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for OpportunityActivity.
    /// </summary>
    [Serializable]
    public class OpportunityActivity : MxAbObject
    {
        /// <summary>
        /// SetKey copies this id into m_key, so anything that changes the id directly must call
        /// SetKey afterward or key lookups will miss the object.
        /// </summary>
        internal MxInteger OpportunityActivityId;
        public MxString Name;
        public MxString Description;
        public MxDouble Cost;
        /// <summary>
        /// Holds an MxKey string for the associated role, or empty; only the key's numeric value
        /// reaches the record, in pObject.Interval.
        /// </summary>
        public MxString RoleKey;
        public MxInteger IconType;
        public MxString Priority;
        public MxInteger Alarm;
        public MxInteger LeadMinutes;
        public MxInteger EffortSeconds;
        public MxInteger Order;

        public OpportunityRole AssociatedRole;
        public Task ActivityTask;

        public OpportunityActivity()
		{
			try
			{
				// If Reset throws, the base part is disposed before rethrowing, because the caller
				// never receives an instance it could dispose.
				Reset();
			}
			catch ( Exception )
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Each field is created and added to FieldList only while it is null; later calls just
		/// clear its value, so Reset never adds a field to FieldList twice and callers holding a
		/// field keep the same instance.
		/// </summary>
		public void Reset()
		{
            if ( OpportunityActivityId == null )
				FieldList.Add( OpportunityActivityId = new MxInteger( "OpportunityActivityId", populateFieldLabels?otypes.oType.GetString(68582) /* Opportunity Activity Id */ : "", 1, 1000000000, false ) );
			else
				OpportunityActivityId.m_iValue = 0;
			if ( Name == null )
				FieldList.Add( Name = new MxString( "Name", populateFieldLabels?otypes.oType.GetString(68522) /* Name */ : "", 0, 60, true ) );
			else
				Name.m_sValue = "";
			if ( Description == null )
				FieldList.Add( Description = new MxString( "Description", populateFieldLabels?otypes.oType.GetString(68423) /* Description */ : "", 0, 255, true ) );
			else
				Description.m_sValue = "";
			if ( Cost == null )
				FieldList.Add( Cost = new MxDouble( "Cost", populateFieldLabels?otypes.oType.GetString(68459) /* Estimated Marketing Cost */ : "", 0.0d, 9999999999.0d, 2, true ) );
			else
				Cost.m_dValue = 0.0d;
			if ( RoleKey == null )
				FieldList.Add( RoleKey = new MxString( "RoleKey", populateFieldLabels?otypes.oType.GetString(68360) /* Key */ : "", 0, 500, true ) );
			else
				RoleKey.m_sValue = "";
			if ( IconType == null )
				FieldList.Add( IconType = new MxInteger( "IconType", populateFieldLabels?otypes.oType.GetString(68400) /* Icon */ : "", 0, 9, true ) );
			else
				IconType.m_iValue = 0;
			if ( Priority == null )
				FieldList.Add( Priority = new MxString( "Priority", populateFieldLabels?otypes.oType.GetString(68305) /* Priority */ : "", 0, 3, true ) );
			else
				Priority.m_sValue = "";
			if ( Alarm == null )
				FieldList.Add( Alarm = new MxInteger( "Alarm", populateFieldLabels?otypes.oType.GetString(68338) /* Alarm */ : "", 0, 1, true ) );
			else
				Alarm.m_iValue = 0;
			if ( LeadMinutes == null )
				FieldList.Add( LeadMinutes = new MxInteger( "LeadMinutes", populateFieldLabels?otypes.oType.GetString(68240) /* Lead Minutes */ : "", 0, 1000000000, true ) );
			else
				LeadMinutes.m_iValue = 0;
			if ( EffortSeconds == null )
				FieldList.Add( EffortSeconds = new MxInteger( "EffortSeconds", populateFieldLabels?otypes.oType.GetString(68276) /* Effort Seconds */ : "", 0, 1000000000, true ) );
			else
				EffortSeconds.m_iValue = 0;
			if ( Order == null )
				FieldList.Add( Order = new MxInteger( "Order", populateFieldLabels?otypes.oType.GetString(68200) /* Order */ : "", 0, 1000000, false ) );
			else
				Order.m_iValue = 0;

			// Set on every call, whether or not Priority was just created, so the application
			// priority option list stays attached after a reset.
			Priority.m_iOptionListId = Convert.ToInt32( OptionListID.OPTIONLIST_APP_PRIORITY );
			Priority.m_bOptionListExclusive = false;

			AssociatedRole = null;

			// Each Reset drops any previous AssociatedRole and Task and starts with a new,
			// separate Task.
			ActivityTask = new Task();

			Name.m_bMandatory = true;
            // A fresh artificial key replaces the zero written above, and SetKey then copies it
            // into m_key.
            OpportunityActivityId.m_iValue = MxObject.GetNewArtificialKey();
            SetKey();
        }

        /// <summary>
        /// Copies the record into the fields. IconType comes from Activity_Cnt, Priority from
        /// szDummy1, Alarm from iDummy1, LeadMinutes from lDummy2 and EffortSeconds from lDummy1.
        /// It ends with SetKey so m_key names the record's Step_Id, and it always returns true.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal bool ReadFrom( BridaTix.IOMSObject pObject )
        {
            OpportunityActivityId.m_iValue = pObject.Step_Id;
            Name.m_sValue = pObject.Name;
            Description.m_sValue = pObject.Description;
            Cost.m_dValue = pObject.Cost;
            // A positive Interval is taken as the role id: 42 becomes an MxKey with the role
            // object name and value "42", and RoleKey stores that key's string; zero or a negative
            // value leaves RoleKey empty.
            if ( 0 < pObject.Interval )
            {
                MxKey key = new MxKey();
                key.ObjectName = otypes.oType.GetString(68108) /* Opportunity Role */;
                key.Value = Convert.ToString( pObject.Interval );
                RoleKey.m_sValue = key.ToString();
            }
            else
                RoleKey.m_sValue = "";
            IconType.m_iValue = pObject.Activity_Cnt;
            Priority.m_sValue = pObject.szDummy1;
            Alarm.m_iValue = pObject.iDummy1;
            LeadMinutes.m_iValue = pObject.lDummy2;
            EffortSeconds.m_iValue = pObject.lDummy1;

            SetKey();

			return true;
        }

        /// <summary>
        /// Copies the fields back into the same record slots ReadFrom reads. Each assignment is
        /// guarded by FieldPublicEqual, which also receives bChanged by reference; bChanged is
        /// cleared first so it reflects only this call.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal virtual bool WriteTo( BridaTix.IOMSObject pObject, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bNew, ref bool bChanged )
        {
            // An empty name is passed to Name.checkMandatory before anything is written.
            if ( Name.m_sValue.Length == 0 )
                Name.checkMandatory();

            bChanged = false;

            // For an existing record, a zero id means there is no record to match, so the method
            // returns false before any field is written. A new record is instead marked with
            // Dynamic_Strat 1 and Rec_Type 0, and it gets Orig_Step_Id only when the id is
            // positive.
            if ( !bNew )
            {
                if ( 0 == OpportunityActivityId.m_iValue )
                    return false;
                else
                {
                    if ( FieldPublicEqual( pObject.Step_Id, OpportunityActivityId.m_iValue, ref bChanged ) )
                        pObject.Step_Id = OpportunityActivityId.m_iValue;
                }
            }
			else
			{
                pObject.Dynamic_Strat = 1;
				pObject.Rec_Type = 0;
				if ( 0 < OpportunityActivityId.m_iValue )
					pObject.Orig_Step_Id = OpportunityActivityId.m_iValue;
			}
			if ( FieldPublicEqual( pObject.Name, Name.m_sValue, ref bChanged ) )
				pObject.Name = Name.m_sValue;
			if ( FieldPublicEqual( pObject.Description, Description.m_sValue, ref bChanged ) )
				pObject.Description = Description.m_sValue;
			if ( FieldPublicEqual( pObject.Cost, Cost.m_dValue, ref bChanged ) )
				pObject.Cost = Cost.m_dValue;
			if ( FieldPublicEqual( pObject.Activity_Cnt, IconType.m_iValue, ref bChanged ) )
				pObject.Activity_Cnt = IconType.m_iValue;
			// The role key is parsed back to its number: a key for the role object with value "42"
			// writes 42 to Interval, while an empty key or a key for another object type writes 0.
			// int.Parse throws if the key's value is not numeric.
			if ( 0 < RoleKey.m_sValue.Length )
			{
				MxKey key = new MxKey( RoleKey.m_sValue );
				if ( key.IsForObject( otypes.oType.GetString(68108) /* Opportunity Role */ ) )
				{
					if ( FieldPublicEqual( pObject.Interval, int.Parse( key.Value ), ref bChanged ) )
						pObject.Interval = int.Parse( key.Value );
				}
				else
				{
					if ( FieldPublicEqual( pObject.Interval, 0, ref bChanged ) )
						pObject.Interval = 0;
				}
			}
			else
			{
				if ( FieldPublicEqual( pObject.Interval, 0, ref bChanged ) )
					pObject.Interval = 0;
			}
			if ( FieldPublicEqual( pObject.szDummy1, Priority.m_sValue, ref bChanged ) )
				pObject.szDummy1 = Priority.m_sValue;
			if ( FieldPublicEqual( pObject.iDummy1, Alarm.m_iValue, ref bChanged ) )
				pObject.iDummy1 = Alarm.m_iValue;
			if ( FieldPublicEqual( pObject.lDummy2, LeadMinutes.m_iValue, ref bChanged ) )
				pObject.lDummy2 = LeadMinutes.m_iValue;
			if ( FieldPublicEqual( pObject.lDummy1, EffortSeconds.m_iValue, ref bChanged ) )
				pObject.lDummy1 = EffortSeconds.m_iValue;

			return true;
        }

        /// <summary>
        /// Builds m_key from the activity object name and the id; the list lookups compare against
        /// this key's string.
        /// </summary>
        internal void SetKey()
        {
            m_key.ObjectName = otypes.oType.GetString(68124) /* Opportunity Activity */;
            m_key.Value = OpportunityActivityId.ToString();
        }

		/// <summary>
		/// Takes the id from a key string and rebuilds m_key. A key for another object type throws
		/// MxKeyTypeException, and Convert.ToInt32 throws if the value is not numeric.
		/// </summary>
		public override void ResetKey( string sKey )
		{
			MxKey key = new MxKey( sKey );
			if ( key.IsForObject( otypes.oType.GetString(68124) /* Opportunity Activity */ ) )
			{
                OpportunityActivityId.m_iValue = Convert.ToInt32(key.Value);
            }
			else
				throw new MxKeyTypeException ( sKey );

            SetKey();
        }

		/// <summary>
		/// Writes the key's id into Step_Id only when it is positive, so a zero or negative id
		/// leaves Step_Id as it was; a key for another object type throws MxKeyTypeException.
		/// </summary>
		internal static void SetRecordKey( ref BridaTix.IOMSObject pObject, string sKey )
		{
			MxKey key = new MxKey( sKey );
			if ( key.IsForObject( otypes.oType.GetString(68124) /* Opportunity Activity */ ) )
			{
                int id = Convert.ToInt32(key.Value);
                if ( 0 < id )
					pObject.Step_Id = id;
 			}
			else
				throw new MxKeyTypeException ( sKey );
		}

		/// <summary>
		/// Uses this object's own m_key, so the record receives whatever id SetKey last stored.
		/// </summary>
		internal void SetRecordKey( ref BridaTix.IOMSObject pObject )
		{
			SetRecordKey( ref pObject, m_key.ToString() );
		}

		/// <summary>
		/// Forwards the disposing flag unchanged to the base class.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose ( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing )
		{
			if ( disposing )
				base.Dispose(true);
			else
				base.Dispose(false);
		}
    }
}
