/*
 * Maps one opportunity step between a BridaTix.IOMSObject record and typed Mx fields, following
 * the same Reset, ReadFrom, WriteTo and key pattern as OpportunityActivity. A step owns a list of
 * activities and a list of follow-up tasks, and Reset replaces both with empty lists. The static
 * Reorder renumbers Order across a whole step list by start date and current order. GetStep finds
 * a step in a list by its id.
 */
using System;
using System.Collections;
using BridaTix;
using System.Text;
using System.Collections.Generic;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for OpportunityStep.
    /// </summary>
    [Serializable]
    public class OpportunityStep : MxAbObject
    {
        /// <summary>
        /// SetKey mirrors this id into m_key; change it only through Reset, ReadFrom or ResetKey,
        /// or call SetKey afterward.
        /// </summary>
        internal MxInteger OpportunityStepId;
        public MxString Name;
        public MxString Description;
        public MxDateTime StartDate;
        public MxDouble Cost;
        public MxInteger EffortSeconds;
        public MxInteger DurationSeconds;
        public MxInteger Order;

        public OpportunityActivityList Activities;

        public TaskList FollowUpTasks;

        public OpportunityStep()
		{
			try
			{
				Reset();
			}
			catch ( Exception )
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Creates each field only while it is null and otherwise just clears it; StartDate is
		/// cleared through ValueNoCheck. Activities and FollowUpTasks are replaced by new empty
		/// lists on every call, and a new artificial id ends up in m_key.
		/// </summary>
		public void Reset()
		{
			if ( OpportunityStepId == null )
				FieldList.Add( OpportunityStepId = new MxInteger( "OpportunityStepId", populateFieldLabels?otypes.oType.GetString(68144) /* Opportunity Step Id */ : "", 1, 1000000000, false ) );
			else
				OpportunityStepId.m_iValue = 0;
			if ( Name == null )
				FieldList.Add( Name = new MxString( "Name", populateFieldLabels?otypes.oType.GetString(68072) /* Name */ : "", 0, 60, true ) );
			else
				Name.m_sValue = "";
			if ( Description == null )
				FieldList.Add( Description = new MxString( "Description", populateFieldLabels?otypes.oType.GetString(67969) /* Description */ : "", 0, 255, true ) );
			else
				Description.m_sValue = "";
			if ( StartDate == null )
				FieldList.Add( StartDate = new MxDateTime( "StartDate", populateFieldLabels?otypes.oType.GetString(68001) /* Start Date */ : "", true, true ) );
			else
				StartDate.ValueNoCheck = "";
			if ( EffortSeconds == null )
				FieldList.Add( EffortSeconds = new MxInteger( "EffortSeconds", populateFieldLabels?otypes.oType.GetString(68031) /* Effort Seconds */ : "", 0, 1000000000, false ) );
			else
				EffortSeconds.m_iValue = 0;
			if ( DurationSeconds == null )
				FieldList.Add( DurationSeconds = new MxInteger( "DurationSeconds", populateFieldLabels?otypes.oType.GetString(67937) /* Duration Seconds */ : "", 0, 1000000000, true ) );
			else
				DurationSeconds.m_iValue = 0;
			if ( Cost == null )
				FieldList.Add( Cost = new MxDouble( "Cost", populateFieldLabels?otypes.oType.GetString(67861) /* Cost */ : "", 0.0d, 1000000000.0d, 2, false ) );
			else
				Cost.m_dValue = 0.0d;
			if ( Order == null )
				FieldList.Add( Order = new MxInteger( "Order", populateFieldLabels?otypes.oType.GetString(67886) /* Order */ : "", 0, 1000000, false ) );
			else
				Order.m_iValue = 0;

			Activities = new OpportunityActivityList();

			FollowUpTasks = new TaskList();

			Name.m_bMandatory = true;
            OpportunityStepId.m_iValue = MxObject.GetNewArtificialKey();
            SetKey();
        }

        /// <summary>
        /// The record slots are crossed against the field names: DurationSeconds comes from
        /// Interval and EffortSeconds from Duration. WriteTo writes them back the same way. Always
        /// returns true.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal bool ReadFrom( BridaTix.IOMSObject pObject )
        {
            OpportunityStepId.m_iValue = pObject.Step_Id;
            Name.m_sValue = pObject.Name;
            Description.m_sValue = pObject.Description;
            DurationSeconds.m_iValue = pObject.Interval;
            EffortSeconds.m_iValue = pObject.Duration;
            Cost.m_dValue = pObject.Cost;

            SetKey();

			return true;
        }

        /// <summary>
        /// Same flow as OpportunityActivity.WriteTo: bChanged is cleared, each record field is
        /// assigned only when FieldPublicEqual returns true, and an existing record with id 0
        /// returns false before any field is written.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal virtual bool WriteTo( BridaTix.IOMSObject pObject, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bNew, ref bool bChanged )
        {
            if ( Name.m_sValue.Length == 0 )
                Name.checkMandatory();

            bChanged = false;

            if ( !bNew )
            {
                if ( 0 == OpportunityStepId.m_iValue )
                    return false;
                else
                {
                    if ( FieldPublicEqual( pObject.Step_Id, OpportunityStepId.m_iValue, ref bChanged ) )
                        pObject.Step_Id = OpportunityStepId.m_iValue;
                }
            }
			else
			{
                pObject.Dynamic_Strat = 1;
				pObject.Rec_Type = 0;
				if ( 0 < OpportunityStepId.m_iValue )
					pObject.Orig_Step_Id = OpportunityStepId.m_iValue;
			}
			// Every step record is written with Type 2, through the same change check as the other
			// fields.
			if ( FieldPublicEqual( pObject.Type, 2, ref bChanged ) )
				pObject.Type = 2;
			if ( FieldPublicEqual( pObject.Name, Name.m_sValue, ref bChanged ) )
				pObject.Name = Name.m_sValue;
			if ( FieldPublicEqual( pObject.Description, Description.m_sValue, ref bChanged ) )
				pObject.Description = Description.m_sValue;
			if ( FieldPublicEqual( pObject.Duration, EffortSeconds.m_iValue, ref bChanged ) )
				pObject.Duration = EffortSeconds.m_iValue;
			if ( FieldPublicEqual( pObject.Interval, DurationSeconds.m_iValue, ref bChanged ) )
				pObject.Interval = DurationSeconds.m_iValue;
			if ( FieldPublicEqual( pObject.Cost, Cost.m_dValue, ref bChanged ) )
				pObject.Cost = Cost.m_dValue;
			// An empty StartDate is filled with the current local time, formatted with the pattern
			// from GetString(19272). This changes the step's own field rather than the record, and
			// it happens whether or not anything else changed.
			if ( 0 == StartDate.DateValue.Length )
				StartDate.DateValue = DateTime.Now.ToString(otypes.oType.GetString(19272) /* MM/dd/yy hh:mm:ss.fff */);

			return true;
        }

        /// <summary>
        /// Sorts the steps by a string key made of StartDate.DateValue followed by Order's text
        /// padded with zeros to 8 characters, then numbers Order 1, 2, 3 in that order. The padding
        /// keeps numeric order within one date: "3" and "12" become "00000003" and "00000012", so 3
        /// sorts first. Only Order values change; pList itself is not reassigned.
        /// </summary>
        public static void Reorder ( ref OpportunityStepList pList )
        {
            StringBuilder key;
            SortedList tList = new SortedList();
            foreach (OpportunityStep tStep in pList)
            {
                key = new StringBuilder().Append(tStep.StartDate.DateValue);
                key.Append(tStep.Order.ToString().PadLeft(8, '0'));
                // A SortedList throws on a duplicate key, so two steps with the same date and
                // order get an artificial key appended until the key is unique. The extended key
                // sorts after the one it extends, so the step met first stays first.
                while ( tList.Contains(key.ToString()) )
                    key.Append(Convert.ToString(MxObject.GetNewArtificialKey()));
                tList.Add ( key.ToString(), tStep );
            }

            // Values come out in key order, so positions are numbered from 1.
            int iCtr = 1;
            foreach ( OpportunityStep tStep in tList.Values )
            {
                tStep.Order.m_iValue = iCtr;
                iCtr++;
            }
        }

        /// <summary>
        /// Builds m_key from the step object name and the id, matching what ResetKey and
        /// SetRecordKey parse.
        /// </summary>
        internal void SetKey()
        {
            m_key.ObjectName = otypes.oType.GetString(67784) /* Opportunity Step */;
            m_key.Value = OpportunityStepId.ToString();
        }

		/// <summary>
		/// A key for another object type throws MxKeyTypeException; otherwise the id is replaced
		/// and m_key is rebuilt.
		/// </summary>
		public override void ResetKey( string sKey )
		{
			MxKey key = new MxKey( sKey );
			if ( key.IsForObject( otypes.oType.GetString(67784) /* Opportunity Step */ ) )
			{
                OpportunityStepId.m_iValue = Convert.ToInt32(key.Value);
            }
			else
				throw new MxKeyTypeException ( sKey );

            SetKey();
        }

		/// <summary>
		/// Writes the key's id into Step_Id only when it is positive; a key for another object type
		/// throws MxKeyTypeException.
		/// </summary>
		internal static void SetRecordKey( ref BridaTix.IOMSObject pObject, string sKey )
		{
			MxKey key = new MxKey( sKey );
			if ( key.IsForObject( otypes.oType.GetString(67784) /* Opportunity Step */ ) )
			{
                int id = Convert.ToInt32(key.Value);
                if ( 0 < id )
					pObject.Step_Id = id;
 			}
			else
				throw new MxKeyTypeException ( sKey );
		}

        /// <summary>
        /// Returns the first step whose id equals id, or null when none does, unlike the lists'
        /// GetItem, which throws.
        /// </summary>
        internal static OpportunityStep GetStep(OpportunityStepList pList, int id)
        {
            foreach (OpportunityStep tStep in pList)
                if (id == tStep.OpportunityStepId.m_iValue)
                    return tStep;
            return null;
        }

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
