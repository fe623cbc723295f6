using System;
using System.Collections;
using BridaTix;
using System.Runtime.ExceptionServices;
using Dart.PowerTCP.Mail;
using System.Web;

namespace Valraria.Data
{
	#region class SalesProcessStage

	/// <summary>
	///  MxSalesProcessStage object class.
	/// </summary>
	[Serializable]
	public class SalesProcessStage : MxAbObject
	{
		#region data members
		/// <summary>
		/// The stage key is RecordId alone, and RecordId is -1 until the stage is loaded or its key
		/// is reset. StageId and StageNumber identify the stage within its process.
		/// </summary>
		private int RecordId;
		internal string StageId;		// justification of internal: OpportunitySearchString accesses the data member directly.
		internal int StageNumber;		// justification of internal: same as above.
		internal bool	m_bCurrentStage;
		private bool	m_bOppInProgress;
		private DateTime	m_StageStartDateTime;
		private double	m_nElapsedDays;
		private string Process_Id;
		private int Process_Number;
		public MxString Description;
		public MxInteger ProbabilityClose;
		public MxInteger TargetAge;
		#endregion

		#region constructor/destructor
		/// <summary>
		/// Constructs a new instance of a SalesProcessStage object. 
		/// </summary>
		/// <remarks>
		/// Pre: the key string must be one for a
		///     StageProcess object
		/// </remarks>
		public SalesProcessStage(string sSalesProcessKey) : base()
		{
			// Reset runs first because it clears Process_Id and Process_Number; the key then fills
			// them. A non-process key throws and disposes the object.
			try
			{
				// Reset()
				this.Reset();
				MxKey key = new MxKey(sSalesProcessKey);
				if (key.IsForObject(MxObjectIdValue.SALES_PROCESS))
				{
					Process_Id = key.Value1;
					Process_Number = Convert.ToInt32(key.Value2);
				}
				else
					throw new MxKeyTypeException(sSalesProcessKey);
			}
			catch
			{
				// clean up 
				this.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Constructs a new instance of a SalesProcessStage object. 
		/// </summary>
		public SalesProcessStage() : base()
		{
			try
			{
				// Reset()
				this.Reset();
			}
			catch
			{
				// clean up 
				this.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Cleanup for the SalesProcessStage object.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Free unmanaged objects
				try
				{
					// Free other resources
				}
				finally
				{
					// call to base
					base.Dispose(true);
				}
			}
			else
			{
				// Free unmanaged resources
				base.Dispose(false);
			}
		}
		#endregion		// constructor/destructor

		#region public methods
		/// <summary>
		/// Reset the SalesProcessStage object.
		/// </summary>
		public void Reset()
		{
			if ( this.Description == null)
			{
				if (this.populateFieldLabels)
					Description	=	new MxString(MxSalesProcessStageField.DESCRIPTION, MxSalesProcessStageLabel.DESCRIPTION, 
											 1, 80, true);
				else
					Description	=	new MxString(MxSalesProcessStageField.DESCRIPTION, "", 
											 1, 80, true);
				this.FieldList.Add( Description );
			}
			else
				Description.m_sValue = "";

			// Probability is limited to 0..100 and target age to 0..100000000. Like Description,
			// each field is added to FieldList only on first creation.
			if ( this.ProbabilityClose == null)
			{
				if ( this.populateFieldLabels)
					ProbabilityClose = new MxInteger(MxSalesProcessStageField.PROBABILITY_OF_CLOSE, MxSalesProcessStageLabel.PROBABILITY_OF_CLOSE, 
													 0, 100, true);
				else
					ProbabilityClose = new MxInteger(MxSalesProcessStageField.PROBABILITY_OF_CLOSE, "", 
													 0, 100, true);
				this.FieldList.Add( ProbabilityClose );
			}
			else
			{
				ProbabilityClose.m_iValue = 0;
			}

			if ( this.TargetAge == null)
			{
				if ( this.populateFieldLabels)
					TargetAge = new MxInteger(MxSalesProcessStageField.TARGET_AGE, MxSalesProcessStageLabel.TARGET_AGE, 
													 0, 100000000, true);
				else
					TargetAge = new MxInteger(MxSalesProcessStageField.TARGET_AGE, "", 
													 0, 100000000, true);
				this.FieldList.Add( TargetAge );
			}
			else
			{
			    TargetAge.m_iValue = 0;
			}

			RecordId = -1;
			m_bCurrentStage = false;
			m_bOppInProgress = false;
			// Start time defaults to the current UTC time, so GetAge on a fresh stage gives about
			// zero days.
			m_StageStartDateTime = DateTime.UtcNow;
			m_nElapsedDays = 0.0;
			StageId = null;
			StageNumber = 0;
			Process_Id = null;
			Process_Number = 0;
			this.UpdateKey();
		}
		#endregion		// public methods
        
		#region protected methods
		/// <summary>
		/// Helper method to populate information into the SalesProcessStage object.
		/// </summary>
		internal bool PopulateByPhysicalDataObject(ISalesProcessStageTbl pMaAccessObj)
		{
			Description.m_sValue = pMaAccessObj.Description;

			ProbabilityClose.m_iValue = pMaAccessObj.Probability_Close;
			TargetAge.m_iValue = pMaAccessObj.Target_Age;

			RecordId = pMaAccessObj.Record_Id;
			m_nElapsedDays = pMaAccessObj.Elapsed_Days;

			StageId = pMaAccessObj.Stage_Id;
			StageNumber = pMaAccessObj.Stage_Number;

			string sCurrentStageId = pMaAccessObj.Current_Stage_Id;
			int iCurrentStageNumber = pMaAccessObj.Current_Stage_Number;
			string sStageChangeDate = pMaAccessObj.Current_Stage_Change_Date;
            
			// The stage is current only when the table's current stage id is non-empty and both
			// its id and number match this stage.
			m_bCurrentStage = !string.IsNullOrEmpty(sCurrentStageId) && 
							(sCurrentStageId == StageId) &&
							(iCurrentStageNumber == StageNumber);

			// An opportunity status below 3 counts as in progress; only then does GetAge measure
			// live elapsed time.
			int i = pMaAccessObj.Opportunity_Status < 3 ? 1 : 0;
			m_bOppInProgress = ( i != 0);

			m_StageStartDateTime = DateTime.UtcNow;
            // A missing or unparseable change date leaves the start time at UtcNow. Parsing uses
            // the invariant culture, so the stored text must be in an invariant-culture format.
            if (!string.IsNullOrEmpty(sStageChangeDate))
            {
			    try
			    {
					m_StageStartDateTime = DateTime.Parse(sStageChangeDate, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (Exception )
				{
					// do nothing.
				}
			}
			Process_Id = pMaAccessObj.Process_Id;
			Process_Number = pMaAccessObj.Process_Number;

			this.UpdateKey();
			return true;
		}

		/// <summary>
		/// Helper method to write the object to the physical data object.
		/// </summary>
		internal virtual bool WriteToPhysicalDataObject(ISalesProcessStageTbl pMaAccessObj, bool bCompleteWriteOperation, ref bool bChanged)
		{
			bChanged = false;

			// needs to get called first in the event pMaAccessObj has RI
			if (bCompleteWriteOperation)
			{
				// As in SalesProcess, the parent process keys are set before the data columns.
				// StageId, StageNumber and RecordId are never written here.
				pMaAccessObj.Process_Id = Process_Id;
				pMaAccessObj.Process_Number = Process_Number;
			}

			if (FieldPublicEqual(pMaAccessObj.Description, Description.m_sValue, ref bChanged))
			{
				pMaAccessObj.Description = Description.m_sValue;
			}

			if ( FieldPublicEqual( pMaAccessObj.Probability_Close, ProbabilityClose.m_iValue, ref bChanged))
			{
				pMaAccessObj.Probability_Close = ProbabilityClose.m_iValue;
			}
			if ( FieldPublicEqual( pMaAccessObj.Target_Age, TargetAge.m_iValue, ref bChanged))
			{
				pMaAccessObj.Target_Age = TargetAge.m_iValue;
			}

			return true;
		}

		/// <summary>
		/// Helper method to create a key from the object.
		/// </summary>
		internal static string CreateKey(int Record_Id)
		{
			MxKey key = new MxKey();
			key.ObjectName = MxObjectIdValue.SALES_PROCESS_STAGE;
			key.Value = Convert.ToString(Record_Id);
			return key.ToString();
		}
        
		/// <summary>
		/// Helper method to update the key inside the object.
		/// </summary>
		internal void UpdateKey()
		{
			m_key.ObjectName = MxObjectIdValue.SALES_PROCESS_STAGE;
			m_key.Value = Convert.ToString(this.RecordId);
		}

		/// <summary>
		/// Helper method to populate the physical data layer object with primary keys.
		/// </summary>
		internal void PopulatePhysicalDataObjectWithKeys(ref ISalesProcessStageTbl pMaAccessObj)
		{
			PopulatePhysicalDataObjectWithKeys(ref pMaAccessObj, this.m_key.ToString());
		}

		/// <summary>
		/// Helper method to populate the physical data layer object with primary keys.
		/// </summary>
		internal static void PopulatePhysicalDataObjectWithKeys(ref ISalesProcessStageTbl pMaAccessObj, string sKey)
		{
			MxKey key = new MxKey(sKey);

			if (key.IsForObject(MxObjectIdValue.SALES_PROCESS_STAGE))
			{
				pMaAccessObj.Record_Id = Convert.ToInt32( key.Value );
			}
			else
				throw new MxKeyTypeException(sKey);
		}
		#endregion		// protected methods

		#region public static methods

		public static string ToSalesProcessStageKey(int Record_Id) { return CreateKey(Record_Id); }
        
		/// <summary>
		/// Returns -1 both for a key of another type and for a key that fails to parse, which is
		/// the same value as an unsaved RecordId.
		/// </summary>
		public static int GetRecordIdFromKey(string key)
		{
			try
			{
				MxKey objKey = new MxKey(key);
				if (objKey.IsForObject(MxObjectIdValue.SALES_PROCESS_STAGE))
					return Convert.ToInt32(objKey.Value);
				else
					return -1;
			}
			catch (Exception )
			{
				return -1;
			}
		}
		#endregion		// public methods

		#region public properties
		/// <summary>
		/// Resets the key into the object.
		/// </summary>
		public override void ResetKey(string sKey)
		{
			MxKey key = new MxKey(sKey);
            
			if (key.IsForObject(MxObjectIdValue.SALES_PROCESS_STAGE))
			{
				this.RecordId = Convert.ToInt32(key.Value);
			}
			else
				throw new MxKeyTypeException(sKey);
			this.UpdateKey();
		}

		/// <summary>
		/// Provide the (old-style) search key for opportunities that use this sales process stage.
		/// </summary>
		/// <returns>Old-style ObjectName||Id00SearchString||Id key value for use in opportunity-based search strings.</returns>
		public string OpportunitySearchKey
		{
			get
			{
				// Uses IDENT_NUM_OLD rather than IDENT_NUM, so this text differs from the
				// sales-process key format.
				return StageId + MxObjectIdValue.IDENT_NUM_OLD + Convert.ToString( this.StageNumber );
			}
		}

		/// <summary>
		/// Is this the "current" sales process stage object (for a particular sales process)?
		/// </summary>
		/// <returns>true if this is the current stage; false, otherwise.</returns>
		public bool Current
		{
			get
			{
				return m_bCurrentStage;
			}
		}

		/// <summary>
		/// Computes age of the current stage.
		/// </summary>
		/// <param name="userLocalNow">A DateTime in the user's time zone.</param>
		/// <returns><para>If the associated sales process is not the opportunity's current process, then
		/// the stored number of elapsed days is returned.</para><para>If the opportunity is no longer
		/// in progress, return the stored number of elapsed days. </para> 
		/// <para>Otherwise, returned the TotalDays of the timespan of the userLocalNow value subtracted
		/// from the stored start time.</para></returns>
		/// <remarks>It is the responsibility of the caller to provide DateTime which is in the user's
		/// timezone.  The DateTime returned by system methods such as System.DateTime.Now is in the
		/// webserver's timezone and is therefore not suitable.</remarks>
		public double GetAge(DateTime userLocalNow)
		{
			// Live age applies only to the current stage of an in-progress opportunity, for
			// example now 10.5 days after the start gives 10.5. The start may have come from UTC
			// or a parsed date; no time-zone conversion is done here.
			if ( m_bCurrentStage && m_bOppInProgress )
			{
				TimeSpan elapsedTime = userLocalNow - m_StageStartDateTime;
				return elapsedTime.TotalDays;
			}
			return m_nElapsedDays;
		}
		#endregion
	}
	#endregion     // class SalesProcessStage

	#region class SalesProcessStageList

    /// <summary>
    ///  MxSalesProcessStageList object class.
    /// </summary>
	[Serializable]
    public class SalesProcessStageList : CollectionBase, IDisposable
    {
        #region constructor/destructor
        /// <summary>
        /// Constructs a new instance of a SalesProcessStageList object. 
        /// </summary>
		public SalesProcessStageList() : base()                 
        {
        }

        /// <summary>
        /// Cleanup for the SalesProcessStageList object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free managed objects
            }
        }
        #endregion
		
        #region public methods
        /// <summary>
        /// Add a SalesProcessStage object to list at end.
        /// </summary>
        /// <param name="pSalesProcessStage">The SalesProcessStage object to add</param>
        /// <returns>The index at which the value has been added</returns>
        public int Add(SalesProcessStage pSalesProcessStage)
        {
            return List.Add(pSalesProcessStage);
        }

        /// <summary>
        /// Remove a SalesProcessStage object from list with index specified.
        /// </summary>
        /// <param name="iIndex">position of the SalesProcessStage object in the list </param>
        public void Remove(int iIndex)
        {   
            // Same bounds rule as SalesProcessList.Remove: only 0..Count-1 is accepted, anything
            // else raises OverflowException.
            if ((iIndex < 0) || (iIndex > (this.Count - 1)))
                throw new System.OverflowException(ApplicationStrings.INDEX_OUT_OF_RANGE);
            List.RemoveAt(iIndex);
        }

        /// <summary>
        /// Insert a SalesProcessStage into the list at the specified position.
        /// </summary>
        /// <param name="index">The position relative to 0 at which the SalesProcessStage object to be inserted</param>
        /// <param name="value">The SalesProcessStage object to insert</param>
        public void Insert(int index, SalesProcessStage value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Set a SalesProcessStage into the list at the specified position.
        /// </summary>
        /// <param name="index">The position relative to 0 at which the SalesProcessStage object to be set</param>
        /// <param name="value">The SalesProcessStage object to set</param>
        public void SetItem(int index, SalesProcessStage value)
        {
            List[index] = value;
        }
		
		/// <summary>
		/// Gets the value of a SalesProcessStage from the list as specified by the key.
		/// </summary>
		/// <param name="sKey">The key to use to find the SalesProcessStage object</param>
		public SalesProcessStage GetItem(string sKey)
		{  
			// The first stage whose record-id key matches exactly is returned. Unsaved stages all
			// share the key for -1, so only the first of them is found.
			for (int iIndex = 0; iIndex < List.Count; iIndex++)
			{
				SalesProcessStage obj = List[iIndex] as SalesProcessStage;
				if (obj.m_key.ToString().CompareTo(sKey) == 0)
					return obj;
			}
			throw new MxFindObjectException(sKey);
		}
        #endregion        // public methods

        #region public properties
        /// <summary>
        /// Retrieve the value of an SalesProcessStage from the list as specified by the key.
        /// </summary>
        public SalesProcessStage this[string sKey]
        {  
            get
            { 
				for (int iIndex = 0; iIndex < List.Count; iIndex++)
				{
					SalesProcessStage obj = List[iIndex] as SalesProcessStage;
					if (obj.m_key.ToString().CompareTo(sKey) == 0)
						return obj;
				}
				throw new MxFindObjectException(sKey);
			}
        }

        /// <summary>
        /// Retrieve the value of an SalesProcessStage from the list at the specified position
        /// </summary>
        /// <param name="index">The specified position</param>
        public SalesProcessStage this[int index]    
        {
            get { return List[index] as SalesProcessStage; }
            set { List[index] = value; }
        }
        #endregion         // public properties

        #region IDisposable implementation
        /// <summary>
        /// Dispose SalesProcessStageList object
        /// </summary>			
        public void Dispose()
        {
            Dispose(true);			
            GC.SuppressFinalize(this);
        }
        #endregion
    }
	#endregion			// class SalesProcessStageList
}
