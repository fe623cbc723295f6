using System;
using System.Collections;
using BridaTix;
using System.Runtime.ExceptionServices;
using Dart.PowerTCP.Mail;
using System.Web;

namespace Valraria.Data
{
	#region class SalesProcess

	/// <summary>
	///  MxSalesProcess object class.
	/// </summary>
	[Serializable]
	public class SalesProcess : MxAbObject
	{
		#region data members
		/// <summary>
		/// Identity is the pair ProcessId plus ProcessNumber; UpdateKey joins them with IDENT_NUM
		/// into the object key.
		/// </summary>
		private string ProcessId;
		private int ProcessNumber;
		/// <summary>
		/// The original id and number are only loaded from the table and never written back; they
		/// feed OriginalProcessKey.
		/// </summary>
		private string OriginalProcessId;
		private int OriginalProcessNumber;
		private int Type;
		public MxString Description;
		#endregion         // data members

		#region constructor/destructor
		/// <summary>
		/// Constructs a new instance of a SalesProcess object. 
		/// </summary>
		public SalesProcess() : base()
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
		/// Cleanup for the SalesProcess object.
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
		/// Reset the SalesProcess object.
		/// </summary>
		public void Reset()
		{
			// Description is created and added to FieldList only once; later resets only clear its
			// value, so FieldList never holds the field twice.
			if ( this.Description == null)
			{
				if (this.populateFieldLabels)
					Description	=	new MxString(MxSalesProcessField.DESCRIPTION, MxSalesProcessLabel.DESCRIPTION, 
											 1, 80, true);
				else
					Description	=	new MxString(MxSalesProcessField.DESCRIPTION, "", 
											 1, 80, true);
				this.FieldList.Add( Description );
			}
			else
				Description.m_sValue = "";

			// A reset ProcessId of null still gives a key, since string concatenation treats null
			// as empty: the value becomes IDENT_NUM followed by "0".
			ProcessId = null;
			ProcessNumber = 0;
			Type = 0;
			// The key is rebuilt last so that it matches the cleared id and number.
			this.UpdateKey();
		}
		#endregion		// public methods
        
		#region protected methods
		/// <summary>
		/// Helper method to populate information into the SalesProcess object.
		/// </summary>
		internal bool PopulateByPhysicalDataObject(ISalesProcessTbl pMaAccessObj)
		{
			Description.m_sValue = pMaAccessObj.Description;
			ProcessId = pMaAccessObj.Process_Id;
			ProcessNumber = pMaAccessObj.Process_Number;
			OriginalProcessId = pMaAccessObj.Original_Process_Id;
			OriginalProcessNumber = pMaAccessObj.Original_Process_Number;
			Type = pMaAccessObj.Type;
			UpdateKey();
			return true;
		}

		/// <summary>
		/// Helper method to write the object to the physical data object.
		/// </summary>
		internal virtual bool WriteToPhysicalDataObject(ISalesProcessTbl pMaAccessObj, bool bCompleteWriteOperation, ref bool bChanged)
		{
			// bChanged starts false and is set by FieldPublicEqual only when
			// Description differs from the table value.
			bChanged = false;

			// needs to get called first in the event MaAccess has RI
			if (bCompleteWriteOperation)
			{
				// note, type is excluded from the Write complete
				pMaAccessObj.Process_Id = ProcessId;
				// Key columns are written before any data column. Type is read from the table but
				// is never written here.
				pMaAccessObj.Process_Number = ProcessNumber;
			}

			if (FieldPublicEqual(pMaAccessObj.Description, Description.m_sValue, ref bChanged))
			{
				pMaAccessObj.Description = Description.m_sValue;
			}
			

			return true;
		}

		/// <summary>
		/// Helper method to create a key from the object.
		/// </summary>
		internal static string CreateKey(string processId, int processNumber)
		{
			MxKey key = new MxKey();
			key.ObjectName = MxObjectIdValue.SALES_PROCESS;
			// processId.ToString() throws NullReferenceException on a null id, unlike UpdateKey,
			// which concatenates null as empty.
			key.Value = processId.ToString() + MxObjectIdValue.IDENT_NUM + Convert.ToString(processNumber);
			return key.ToString();
		}
        
		/// <summary>
		/// Helper method to update the key inside the object.
		/// </summary>
		internal void UpdateKey()
		{
			m_key.ObjectName = MxObjectIdValue.SALES_PROCESS;
			m_key.Value = this.ProcessId + MxObjectIdValue.IDENT_NUM + Convert.ToString(this.ProcessNumber);
		}

		/// <summary>
		/// Helper method to populate the physical data layer object with primary keys.
		/// </summary>
		internal void PopulatePhysicalDataObjectWithKeys(ref ISalesProcessTbl pMaAccessObj)
		{
			PopulatePhysicalDataObjectWithKeys(ref pMaAccessObj, this.m_key.ToString());
		}

		/// <summary>
		/// Helper method to populate the physical data layer object with primary keys.
		/// </summary>
		internal static void PopulatePhysicalDataObjectWithKeys(ref ISalesProcessTbl pMaAccessObj, string sKey)
		{
			MxKey key = new MxKey(sKey);

			if (key.IsForObject(MxObjectIdValue.SALES_PROCESS))
			{
				pMaAccessObj.Process_Id = key.Value1;
				pMaAccessObj.Process_Number = Convert.ToInt32(key.Value2);
			}
			else
				throw new MxKeyTypeException(sKey);
		}
		#endregion		// protected methods

		#region public static methods

		public static string ToSalesProcessKey(string processId, int processNumber) { return CreateKey(processId, processNumber); }
        
		/// <summary>
		/// On a key for another object type, processNumber is left unchanged while Value1 is still
		/// returned. On a parse failure it returns null and sets processNumber to -1.
		/// </summary>
		public static string GetProcessIdFromKey(string key, ref int processNumber)
		{
			try
			{
				MxKey objKey = new MxKey(key);
				if (objKey.IsForObject(MxObjectIdValue.SALES_PROCESS))
					processNumber = Convert.ToInt32(objKey.Value2);
				return objKey.Value1;
			}
			catch (Exception )
			{
				processNumber = -1;
				return null;
			}
		}
		#endregion		// public methods

		#region public properties
		/// <summary>
		/// Resets the key into the object.
		/// </summary>
		public override void ResetKey(string sKey)
		{
			// The key must name a sales process; otherwise MxKeyTypeException is thrown and the
			// current id and number stay untouched.
			MxKey key = new MxKey(sKey);
            
			if (key.IsForObject(MxObjectIdValue.SALES_PROCESS))
			{
				this.ProcessId = key.Value1;
				this.ProcessNumber = Convert.ToInt32(key.Value2);
			}
			else
				throw new MxKeyTypeException(sKey);
			this.UpdateKey();
		}

		/// <summary>
		/// Provide the key for this object's original process.
		/// </summary>
		public string OriginalProcessKey
		{
			// A null or empty original id gives "" rather than a key, so callers can test for "no
			// original process".
			get
			{
				// if not specified, return empty string.
				if ( string.IsNullOrEmpty(OriginalProcessId) ) return "";

				MxKey key = new MxKey();
				key.ObjectName = MxObjectIdValue.SALES_PROCESS;
				key.Value = this.OriginalProcessId.ToString() + MxObjectIdValue.IDENT_NUM + Convert.ToString( this.OriginalProcessNumber );
				return key.ToString();
			}
		}

		#endregion
	}
	#endregion     // class SalesProcess

	#region class SalesProcessList

    /// <summary>
    ///  MxSalesProcessList object class.
    /// </summary>
	[Serializable]
    public class SalesProcessList : CollectionBase, IDisposable
    {
        #region constructor/destructor
        /// <summary>
        /// Constructs a new instance of a SalesProcessList object. 
        /// </summary>
        public SalesProcessList() : base()                 
        {
        }

        /// <summary>
        /// Cleanup for the SalesProcessList object.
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
        /// Add a SalesProcess object to list at end.
        /// </summary>
        /// <param name="pSalesProcess">The SalesProcess object to add</param>
        /// <returns>The index at which the value has been added</returns>
        public int Add(SalesProcess pSalesProcess)
        {
            return List.Add(pSalesProcess);
        }

        /// <summary>
        /// Remove a SalesProcess object from list with index specified.
        /// </summary>
        /// <param name="iIndex">position of the SalesProcess object in the list </param>
        public void Remove(int iIndex)
        {   
            // An index outside 0..Count-1 raises OverflowException instead of the
            // ArgumentOutOfRangeException that RemoveAt would give.
            if ((iIndex < 0) || (iIndex > (this.Count - 1)))
                throw new System.OverflowException(ApplicationStrings.INDEX_OUT_OF_RANGE);
            List.RemoveAt(iIndex);
        }

        /// <summary>
        /// Insert a SalesProcess into the list at the specified position.
        /// </summary>
        /// <param name="index">The position relative to 0 at which the SalesProcess object to be inserted</param>
        /// <param name="value">The SalesProcess object to insert</param>
        public void Insert(int index, SalesProcess value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Set a SalesProcess into the list at the specified position.
        /// </summary>
        /// <param name="index">The position relative to 0 at which the SalesProcess object to be set</param>
        /// <param name="value">The SalesProcess object to set</param>
        public void SetItem(int index, SalesProcess value)
        {
            List[index] = value;
        }
		
		/// <summary>
		/// Gets the value of a SalesProcess from the list as specified by the key.
		/// </summary>
		/// <param name="sKey">The key to use to find the SalesProcess object</param>
		public SalesProcess GetItem(string sKey)
		{  
			// Linear search by exact, culture-sensitive string comparison of keys. The first match
			// wins. An entry that is not a SalesProcess, such as null, causes a
			// NullReferenceException.
			for (int iIndex = 0; iIndex < List.Count; iIndex++)
			{
				SalesProcess obj = List[iIndex] as SalesProcess;
				if (obj.m_key.ToString().CompareTo(sKey) == 0)
					return obj;
			}
			throw new MxFindObjectException(sKey);
		}
        #endregion        // public methods

        #region public properties
        /// <summary>
        /// Retrieve the value of an SalesProcess from the list as specified by the key.
        /// </summary>
        public SalesProcess this[string sKey]
        {  
            get
            { 
				for (int iIndex = 0; iIndex < List.Count; iIndex++)
				{
					SalesProcess obj = List[iIndex] as SalesProcess;
					if (obj.m_key.ToString().CompareTo(sKey) == 0)
						return obj;
				}
				throw new MxFindObjectException(sKey);
			}
        }

        /// <summary>
        /// Retrieve the value of an SalesProcess from the list at the specified position
        /// </summary>
        /// <param name="index">The specified position</param>
        public SalesProcess this[int index]    
        {
            get { return List[index] as SalesProcess; }
            set { List[index] = value; }
        }
        #endregion         // public properties

        #region IDisposable implementation
        /// <summary>
        /// Dispose SalesProcessList object
        /// </summary>			
        public void Dispose()
        {
            Dispose(true);			
            GC.SuppressFinalize(this);
        }
        #endregion
    }
	#endregion			// class SalesProcessList
}
