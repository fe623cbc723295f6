/*
 * Holds one sync schedule record as a set of typed Mx field objects, covering identifiers,
 * recurrence settings, external database connection details and sync table and criteria. It moves
 * that record between BridaTix.IMECISyncScheduleTbl rows and the MxAbObject base. The constructor
 * calls Reset, which builds each field once and registers it in FieldList, or only clears its
 * value on later calls. Load copies a row's columns into the fields, while ExportTo and ExportKey
 * write only the record id back to a row. Each path that changes RecordId ends in UpdateKey, so
 * m_key stays in step with that field.
 */
using BridaTix;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for MECISyncSchedule.
    /// </summary>
    public class MECISyncSchedule : MxAbObject
	{
		#region Constructor

		public MECISyncSchedule()
		{
			// If Reset throws partway, the object is disposed through the base before the
			// exception is rethrown, so base disposal still runs for a half-built instance.
			try
			{
				this.Reset();
			}
			catch
			{
                this.Dispose(true/*Disposing managed resources*/);
				throw;
			}
		}
		#endregion	

		#region Instance Variables
		/// <summary>
		/// RecordId is the identifying field: UpdateKey builds the key value from it, and ResetKey
		/// and ExportKey translate between it and the key string.
		/// </summary>
		public	MxInteger					RecordId;
		public	MxInteger					Personal;
		public	MxInteger					Enabled;
		public  MxInteger					RecurType;
		public  MxInteger					RecurDataInt;
		public  MxDateTime					RecurDataDate;
		public  MxString					MaxExtraInfo;
		public  MxString					ExtType;
		public  MxString					ExtDbName;
		public  MxString					ExtExtraInfo;
		public  MxString					ExtDbUserId;
		public  MxString					ExtDbPassword;
		public  MxString					SyncTable;
		public  MxString					SyncCriteria;
		public  MxString					SyncCriteriaExt;
		public  MxString					MaxUserId;
		#endregion

		#region Methods
		/// <summary>
		/// This method does no work, but Dispose still calls it before base disposal.
		/// </summary>
		private void ReleaseManagedResources()
		{
		}

		/// <summary>
		/// Reset the object's properties.
		/// </summary>
		public	void					Reset()
		{
			{
				// Each block follows one pattern. On the first call the field is created, labelled
				// from ar.coe only when populateFieldLabels is set, and added to FieldList. On
				// later calls only its value is cleared, integers to 0 and strings to an empty
				// string, so FieldList never gets the same field twice. RecordId is the only field
				// built with false as its last argument.
				if (this.RecordId == null) 
				{
					this.RecordId = new MxInteger( "RecordId",
											this.populateFieldLabels ? (string) ar.coe( 117870 ) : "",
											int.MinValue,
											int.MaxValue,
											false );
					FieldList.Add(this.RecordId);
				}
				else
					this.RecordId.m_iValue=0;
			}
			{
				if (this.Personal == null) 
				{
					this.Personal = new MxInteger( "Personal",
											this.populateFieldLabels ? (string) ar.coe( 117881 ) : "",
											int.MinValue,
											int.MaxValue,
											true );
					FieldList.Add(this.Personal);
				}
				else
					this.Personal.m_iValue=0;
			}
			{
				if (this.Enabled == null) 
				{
					this.Enabled = new MxInteger( "Enabled",
											this.populateFieldLabels ? (string) ar.coe( 117773 ) : "",
											int.MinValue,
											int.MaxValue,
											true );
					FieldList.Add(this.Enabled);
				}
				else
					this.Enabled.m_iValue=0;
			}
			{
				if ( this.RecurType == null )
				{
					this.RecurType = new MxInteger( "RecurType",
											this.populateFieldLabels ? (string) ar.coe( 117783 ) : "",
											int.MinValue,
											int.MaxValue,
											true ); 
					FieldList.Add( this.RecurType );
				}
				else
					this.RecurType.m_iValue = 0;
			}			
			{
				if ( this.RecurDataInt == null )
				{
					this.RecurDataInt = new MxInteger( "RecurDataInt",
											this.populateFieldLabels ? (string) ar.coe( 117805 ) : "",
											int.MinValue,
											int.MaxValue,
											true ); 
					FieldList.Add( this.RecurDataInt );
				}
				else
					this.RecurDataInt.m_iValue = 0;
			}
			{
				if ( this.RecurDataDate == null )
				{
					// The date field takes two flags instead of bounds, and it is cleared through
					// ValueNoCheck rather than a backing member.
					this.RecurDataDate = new MxDateTime( "RecurDataDate",
										 this.populateFieldLabels ? (string) ar.coe( 115657 ) : "",
										 true , true );
					FieldList.Add( this.RecurDataDate );
				}
				else
                    this.RecurDataDate.ValueNoCheck = "";
			}		
			{
				if (this.SyncTable == null) 
				{
					// Fields enter FieldList in the order of these blocks, so SyncTable is added
					// before MaxExtraInfo even though it is declared later.
					this.SyncTable = new MxString( "SyncTable",
											   this.populateFieldLabels ? (string) ar.coe( 115687 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.SyncTable);
				}
				else
					this.SyncTable.m_sValue="";
			}
			{
				if (this.MaxExtraInfo == null) 
				{
					this.MaxExtraInfo = new MxString( "MaxExtraInfo",
											   this.populateFieldLabels ? (string) ar.coe( 115709 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.MaxExtraInfo);
				}
				else
					this.MaxExtraInfo.m_sValue="";
			}
			{
				if (this.ExtType == null) 
				{
					this.ExtType = new MxString( "ExtType",
											   this.populateFieldLabels ? (string) ar.coe( 115609 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.ExtType);
				}
				else
					this.ExtType.m_sValue="";
			}
			{
				if (this.ExtDbName == null) 
				{
					this.ExtDbName = new MxString( "ExtDbName",
											   this.populateFieldLabels ? (string) ar.coe( 115627 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.ExtDbName);
				}
				else
					this.ExtDbName.m_sValue="";
			}
			{
				if (this.ExtExtraInfo == null) 
				{
					this.ExtExtraInfo = new MxString( "ExtExtraInfo",
											   this.populateFieldLabels ? (string) ar.coe( 115521 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.ExtExtraInfo);
				}
				else
					this.ExtExtraInfo.m_sValue="";
			}
			{
				if (this.ExtDbUserId == null) 
				{
					this.ExtDbUserId = new MxString( "ExtDbUserId",
											   this.populateFieldLabels ? (string) ar.coe( 115549 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.ExtDbUserId);
				}
				else
					this.ExtDbUserId.m_sValue="";
			}
			{
				if (this.ExtDbPassword == null) 
				{
					this.ExtDbPassword = new MxString( "ExtDbPassword",
											   this.populateFieldLabels ? (string) ar.coe( 115575 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.ExtDbPassword);
				}
				else
					this.ExtDbPassword.m_sValue="";
			}
			{
				// SyncTable was already created earlier in this method, so this block always takes
				// its else branch and clears the value again.
				if (this.SyncTable == null) 
				{
					this.SyncTable = new MxString( "SyncTable",
											   this.populateFieldLabels ? (string) ar.coe( 115687 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.SyncTable);
				}
				else
					this.SyncTable.m_sValue="";
			}
			{
				if (this.SyncCriteria == null) 
				{
					this.SyncCriteria = new MxString( "SyncCriteria",
											   this.populateFieldLabels ? (string) ar.coe( 115477 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.SyncCriteria);
				}
				else
					this.SyncCriteria.m_sValue="";
			}
			{
				if (this.SyncCriteriaExt == null) 
				{
					this.SyncCriteriaExt = new MxString( "SyncCriteriaExt",
											   this.populateFieldLabels ? (string) ar.coe( 115505 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.SyncCriteriaExt);
				}
				else
					this.SyncCriteriaExt.m_sValue="";
			}
			{
				if (this.MaxUserId == null) 
				{
					this.MaxUserId = new MxString( "MaxUserId",
											   this.populateFieldLabels ? (string) ar.coe( 115411 ) : "",
											0,
											255,
											true );
					FieldList.Add(this.MaxUserId);
				}
				else
					this.MaxUserId.m_sValue="";
			}


			// The key is rebuilt last because clearing RecordId changes it; after a second Reset
			// the key reflects RecordId 0.
			this.UpdateKey();
		}
	
		/// <summary>
		/// Copy values of properties from SQL object to Public properties.
		/// </summary>
		/// <returns> true if succeed, otherwise false.</returns>
		public	bool				Load(BridaTix.IMECISyncScheduleTbl pMECISyncScheduleTbl )
		{
			// Integers and strings are assigned to their backing members directly, and the date
			// goes through ValueNoCheck. All fields must already exist, which the constructor's
			// call to Reset ensures.
			this.RecordId.m_iValue=pMECISyncScheduleTbl.Record_Id;
			this.Personal.m_iValue=pMECISyncScheduleTbl.Personal;
			this.Enabled.m_iValue=pMECISyncScheduleTbl.Enabled;
			this.RecurType.m_iValue = pMECISyncScheduleTbl.RecurType;
			this.RecurDataInt.m_iValue=pMECISyncScheduleTbl.RecurDataInt;
			RecurDataDate.ValueNoCheck = pMECISyncScheduleTbl.RecurDataDate;
			this.MaxExtraInfo.m_sValue=pMECISyncScheduleTbl.MaxExtraInfo;
			this.ExtType.m_sValue=pMECISyncScheduleTbl.ExtType;
			this.ExtDbName.m_sValue=pMECISyncScheduleTbl.ExtDbName;
			this.ExtExtraInfo.m_sValue=pMECISyncScheduleTbl.ExtExtraInfo;
			this.ExtDbUserId.m_sValue=pMECISyncScheduleTbl.ExtDbUserId;
			this.ExtDbPassword.m_sValue=pMECISyncScheduleTbl.ExtDbPassword;
			this.SyncTable.m_sValue=pMECISyncScheduleTbl.SyncTable;
			this.SyncCriteria.m_sValue=pMECISyncScheduleTbl.SyncCriteria;
			this.SyncCriteriaExt.m_sValue=pMECISyncScheduleTbl.SyncCriteriaExt;
			this.MaxUserId.m_sValue=pMECISyncScheduleTbl.MaxUserId;

			// This call is needed because RecordId has just been replaced; without it m_key would
			// still name the previous record.
			this.UpdateKey();

			// The method always returns true; a failure reading the table surfaces as an exception
			// instead.
			return true;
		}




		/// <summary>
		/// (Update) our key to reflect a change in our identifying field(s).
		/// This method is provided for those objects that need it, and must
		/// be provided manually for those objects that have a non-standard key.
		/// 
		/// Note: this is not a true accessor.  I didn't want it confused with
		/// a get/set interface.
		/// </summary>
		internal virtual void UpdateKey()
		{
			// The object name must equal the string that ExportKey and ResetKey test with
			// IsForObject, or keys made here are rejected there with MxKeyTypeException.
			this.m_key.ObjectName = "MECIScheduleList";	// Keep Synchronised with ObjectName.
            // Concatenating with an empty string turns RecordId into its string form, which
            // becomes the key value.
            this.m_key.Value      = "" + this.RecordId;
		}
	
		/// <summary>
		/// Export the specified object to the specified BridaTix.IMECISyncScheduleTbl.
		/// </summary>
		/// <param name="table">BridaTix.IMECISyncScheduleTbl to update.</param>
		internal void ExportTo( ref BridaTix.IMECISyncScheduleTbl table )
		{
			// Only the record id reaches the table: the current key is turned into a string and
			// then parsed back by ExportKey.
			MECISyncSchedule.ExportKey(ref table, this.m_key.ToString());
		}

		/// <summary>
		/// Export the specified key to the specified BridaTix.IMECISyncScheduleTbl.
		/// </summary>
		/// <param name="table">BridaTix.IMECISyncScheduleTbl to update.</param>
		/// <param name="sKey">Key to export.</param>
		internal static void ExportKey( ref BridaTix.IMECISyncScheduleTbl table, string sKey )
		{
			MxKey key = new MxKey(sKey);
			// A key for another object type is rejected before any column of the table is touched.
			if ( !key.IsForObject( "MECIScheduleList" ))
				throw new MxKeyTypeException(sKey);
			{
				// Convert.ToInt32 throws a FormatException for non-numeric text and an
				// OverflowException for numbers outside the int range.
				table.Record_Id = System.Convert.ToInt32(key.Value1);
			}
		}

        public override void ResetKey(string sKey)
		{
			// This reverses UpdateKey: the key string is checked, its value is parsed into
			// RecordId, and UpdateKey then rebuilds m_key from that field so both agree.
			MxKey key = new MxKey(sKey);
			if (!key.IsForObject( "MECIScheduleList" ))
				throw new MxKeyTypeException(sKey);
			{
				// Parsing happens before RecordId is assigned, so an unparsable key leaves the
				// record unchanged.
				int recordId = System.Convert.ToInt32(key.Value);
				this.RecordId.m_iValue = recordId;
			}

			UpdateKey();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The finally block makes base disposal run even if releasing this class's own
				// resources throws.
				try
				{
					this.ReleaseManagedResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// On the non-disposing path only the base is called, with false.
				base.Dispose(false);
			}
		}

		#endregion
	}
}
