using System;
using System.Runtime.InteropServices;
using System.Collections;
using Valraria;
using BridaTix;


namespace Valraria.Data
{	
	///<summary>
	///Maps to [Link] table; used for company library items.
	///</summary>
	public class CompanyLibInfo : MxAbObject
	{
		///<summary>The item type that distinguishes the Link table items of type folder.</summary>
		public static int EntityType_CompanyLibFolder = 1001;
		///<summary>Standard IOppLink.Type for File/Folder items.</summary>
		public static int CompanyRecord_Type = 15;
		
		internal int m_iCompanyLibInfoId;
		internal int m_iParentFolderId;
		// The id a link holds when it has none (Reset's "0 means no ID").
		internal const int mxc_intNoValue = 0;
		
		public LibraryDataType m_DataType;


		///<summary>[Field] Title; maps to field <c>MesName</c>; 
		///valid for <c> IOppLink.MesName</c>.</summary>
		public MxString Name;

		/// <summary>
		/// Takes only the numeric value from the key and does not check its object type.
		/// </summary>
		internal static int CompanyLibInfoIdOf(string pKeyString)
		{
				MxKey key = new MxKey(pKeyString);
				return Convert.ToInt32(key.Value);
		}
		
		/// <summary>
		/// Folder keys use Link.CompositeName and item keys use Link.HistoryName;
		/// ResetKeyFromProperties follows the same rule.
		/// </summary>
		internal static string KeyStringOfCompanyLibFolder(int iCompanyLibFolderId)
		{
			MxKey result = new MxKey();
			result.ObjectName = Link.CompositeName;
			result.Value = iCompanyLibFolderId.ToString(); 
			return result.ToString();
		}
		
		internal static string KeyStringOfCompanyLibItem(int iCompanyLibInfoId)
		{
			MxKey result = new MxKey();
			result.ObjectName =  Link.HistoryName;
			result.Value = iCompanyLibInfoId.ToString();
			return result.ToString();
		}
		
		
	
		///<summary>
		///A constructor.
		///</summary>
		public CompanyLibInfo()
		{	bool bThrowException = false;
			try
			{
				// Reset builds the Name field on first use, so it must run before any read or
				// insert touches Name.
				Reset();
				bThrowException = true; 	
			}
			finally //to release all COM interface object if constructor fails
			{
				if(!bThrowException) base.Dispose(true);
			} // try/finally
		}
	
		private void Cleanup()
		{
		}
		
	#region properties
	
	 
		
	public LibraryDataType DataType
	{
		get
		{  return m_DataType;} 
	}
	
	/// <summary>
	/// The parent folder is always shown as a folder key. For ID 12 the key has the CompositeName
	/// object and value "12"; the setter keeps only the numeric value.
	/// </summary>
	public string ParentFolder
	{
		get
		{  MxKey key = new MxKey();
			key.ObjectName = Link.CompositeName;
			key.Value = m_iParentFolderId.ToString();
			return key.ToString();
		}
		set
		{	MxKey key =  new MxKey(value);
			m_iParentFolderId = Convert.ToInt32(key.Value);
		}
	}
	
	#endregion
	
		public virtual void Reset()
		{
			MxString temp = Name;
			// A second Reset empties the existing field instead of adding a second Name to
			// FieldList.
			if (temp != null)
				temp.m_sValue = "";
			else
			{
				Name = new MxString(RS.TITLE, 
					populateFieldLabels ? RS.TITLE : "",
					0, 255, true);
				FieldList.Add(Name);
			}
			
			// 0 means no ID; Insert refuses an update while the ID is still 0.
			m_iCompanyLibInfoId = 0;
			m_iParentFolderId = 0;
			}
	
		/// <exception cref="MxKeyTypeException"></exception>
		public override void ResetKey(string sKey)
		{
			MxKey key =  new MxKey(sKey); 
			m_iCompanyLibInfoId = Convert.ToInt32(key.Value);
			// The key type follows m_DataType, so a folder key given to an item object is rebuilt
			// as an item key.
			ResetKeyFromProperties();
		}
		
		internal void ResetKeyFromProperties()
		{	if (m_DataType == LibraryDataType.Folder)
                this.m_key.ObjectName = Link.CompositeName;
            else
				this.m_key.ObjectName = Link.HistoryName;
			this.m_key.Value = m_iCompanyLibInfoId.ToString(); 
		}
		
			///<exception cref="COMException"> </exception>
		internal void CopyDataToLetters(ref ILetters accessHistory)
		{	CopyKeyToLetters(ref accessHistory, m_key.ToString());
		} 
		
		
		
		internal void CopyDataToLinks(ref IOppLink accessLinks)
		{	CopyKeyToLinks(ref accessLinks, m_key.ToString());
		} 
		
		internal static void CopyKeyToLetters(ref ILetters accessHistory, string sKey)
		{	MxKey key = new MxKey(sKey);
			// Letters records accept only item and link keys; folder keys are rejected.
			if (!key.IsForObject(Link.HistoryName ) && !key.IsForObject(Link.LinkName ))
				throw new MxKeyTypeException(sKey);
			accessHistory.Record_Id = Convert.ToInt32(key.Value);      
		}
		
		internal static void CopyKeyToLinks(ref IOppLink accessLinks, string sKey)
		{	MxKey key =  new MxKey(sKey); 
			if (!key.IsForObject (Link.CompositeName )
				&& !key.IsForObject (Link.HistoryName )
				&& !key.IsForObject (Link.LinkName ))
				throw new MxKeyTypeException(sKey);
			accessLinks.Step_Id = Convert.ToInt32(key.Value);      
			// Every link written through a key gets CompanyRecord_Type (15).
			accessLinks.Type = Data.CompanyLibInfo.CompanyRecord_Type; 
		}
	
	
		
		#region for use by our private classes
		
		
		
		
		/// <param name="accessHistory"> </param>
		/// <returns>Always <c>true</c>.</returns>
		internal virtual bool Read(ILetters accessHistory)
		{
			return true;
		}
		
	
		
		
		#endregion

		
		///<summary>
		///Reads the item fields from <paramref name="accessLink"/>.
		///</summary>
		///<returns>Always <c>true</c>.</returns>
		internal virtual bool Read(IOppLink accessLink)
		{	
			
			// The no-value marker is carried over unchanged, so an empty Step_Id stays empty.
			if (accessLink.Step_Id != mxc_intNoValue)
				m_iCompanyLibInfoId = accessLink.Step_Id;
			else
				m_iCompanyLibInfoId = mxc_intNoValue;

			m_iParentFolderId = accessLink.Standing_Id;
			Name.m_sValue = accessLink.MesName;

			// The key is rebuilt after the fields are read, so it always matches the ID just read.
			ResetKeyFromProperties();

			return true;
		} // Read()
		
		
		

		
		///<summary>
		///Copies the item ID to <paramref name="accessHistory"/>.
		///</summary>
		///<param name="accessHistory"> </param>
		///<param name="bNewRecord"><c>true</c> for a new record; <c>false</c> requires an item ID.</param>
		///<param name="bNoRenew">Updated by the field comparisons.</param>
		///<returns><c>false</c> if an existing record has no item ID, otherwise <c>true</c>.</returns>
		internal virtual bool Insert(ILetters accessHistory, bool bNewRecord, ref bool bNoRenew)
		{	
			bNoRenew = false;
			
			// An update needs a real ID; with 0 it returns false so the caller can throw.
			if (!bNewRecord && m_iCompanyLibInfoId == 0)
				return false;

			if (FieldPublicEqual(accessHistory.Record_Id, m_iCompanyLibInfoId, ref bNoRenew))
				accessHistory.Record_Id = m_iCompanyLibInfoId;
			
			return true;
		}
		
		///<summary>
		///Copies the changed item fields to <paramref name="accessLinks"/>.
		///</summary>
		internal virtual bool Insert(IOppLink accessLinks, bool bNewRecord, ref bool bNoRenew)
		{	
			MxString temp;
			bNoRenew = false;

			// For a new record Step_Id is not written, so the ID comes from the insert itself.
			if (!bNewRecord)
			{
				if (m_iCompanyLibInfoId == 0)
					return false;
				if (FieldPublicEqual(accessLinks.Step_Id, m_iCompanyLibInfoId, ref bNoRenew))
					accessLinks.Step_Id =  m_iCompanyLibInfoId;
			}

			if (FieldPublicEqual(accessLinks.Standing_Id, m_iParentFolderId, ref bNoRenew))
				accessLinks.Standing_Id = m_iParentFolderId;
		
			temp =  Name;
			if (FieldPublicEqual(accessLinks.MesName, temp.m_sValue, ref bNoRenew))
				accessLinks.MesName = temp.m_sValue;
		
			// Type is set only on insert; updates keep whatever type the record already has.
			if (bNewRecord)
				accessLinks.Type = CompanyRecord_Type;
			
			return true;
		}
	
		///<summary>
		///The un-constructor.
		///</summary>
		///<param name="disposing"> If you do not call Dispose()explicitly, your resources (including COM 
		///interface) will not be freed.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				try	
				{
					Cleanup();
				}
				finally 
				{
					base.Dispose(true);	
				} // try/finally
			}
			else
				base.Dispose(false);	
		}
	}
	
	///<summary>
	///A strongly typed collection class to hold <see cref="CompanyLibInfo"/> objects. 
	///</summary>
	///
	///<remarks>
	///<para>In this class, using an indexer is faster than using foreach.</para>
	///</remarks>
	public class CompanyLibInfoList : CollectionBase, IDisposable
	{
	
		///<summary>
		///A constructor.
		///</summary>
		public CompanyLibInfoList()
		{
		}
		
		
		
		
		private void Cleanup()
		{}
		
		///<summary>
		///Adds a <see cref="CompanyLibInfo"/> object to the collection.
		///</summary>
		public int Add(CompanyLibInfo pCompanyLibInfo)
		{
			return List.Add(pCompanyLibInfo);
		}
		
		
		
	
		///<summary>
		///Removes a <see cref="CompanyLibInfo"/> object by its index.
		///</summary>
		///<param name="iIndex">An integer of index.</param>
		public void Remove(int iIndex)
		{
			int iLowBound = 0;
			int iHighBound = this.Count-1;
			
			// Out-of-range indexes throw OverflowException rather than the
			// ArgumentOutOfRangeException that List.RemoveAt would raise.
			if (iIndex < iLowBound || iIndex > iHighBound)
			{
				throw new OverflowException(RS.OBJECT_NOT_FOUND);
			} // if   
			
			List.RemoveAt(iIndex);
		}
		


		
		///<summary>
		///Inserts a <see cref="CompanyLibInfo"/> object at the specified index.
		///</summary>
		///<param name="index">A zero-based integer index.</param>
		///<param name="value">A <see cref="CompanyLibInfo"/> to be inserted.</param>
		public void Insert(int index, CompanyLibInfo value)
		{
			List.Insert(index, value);
		}
		




		///<summary>
		///Updates a <see cref="CompanyLibInfo"/> object at the specified index.
		///</summary>
		///<param name="index">A zero-based integer index.</param>
		///<param name="value">A <see cref="CompanyLibInfo"/> to be updated.</param>
		public void SetItem(int index, CompanyLibInfo value)
		{
			List[index] = value;
		}
		




		///<summary>
		///Retrives a <see cref="CompanyLibInfo"/> object by its key.
		///</summary>
		///<param name="sKey">A <see cref="CompanyLibInfo"/> source key.</param>
		///<returns>Returns a <see cref="CompanyLibInfo"/> object if found, otherwise throws an exception.</returns>
		/// <exception cref="MxFindObjectException"> </exception>
		public CompanyLibInfo GetItem(string sKey)
		{	int iLowBound = 0;			
			CompanyLibInfo pCompanyLibInfoItem;
			string sSourceKey;
		
			for(int i = iLowBound; i <  List.Count; ++i)
			{	
				pCompanyLibInfoItem = List[i] as CompanyLibInfo;
				sSourceKey = pCompanyLibInfoItem.m_key.ToString();
				// Keys are compared as exact strings, and the first match wins when keys repeat.
				if(0 == sSourceKey.CompareTo(sKey) )
					return pCompanyLibInfoItem;
			} // for
		
			throw new MxFindObjectException(sKey); 
		}
		
		
		



		///<summary>
		///Gets a <see cref="CompanyLibInfo"/> object by its source key.
		///</summary>
		public CompanyLibInfo this[ string sKey ]  // string indexer
		{	
			get 
			{
				return GetItem(sKey);
			}
		}
		
		///<summary>
		///Gets a <see cref="CompanyLibInfo"/> object by its index in the collection or update an existed one.
		///</summary>
		public CompanyLibInfo this[ int index ]  // int indexer
		{
			get
			{		
				return List[index] as CompanyLibInfo;
			}
			set
			{
				List[index] = value;
			}
		}
		
		
	
		///<summary>
		///The un-constructor.
		///</summary>
		///<param name="disposing"> If you do not call Dispose()explicitly, your resources (including COM 
		///interface) will not be freed.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)		   
				Cleanup();  
		}

		///<summary>Releases the resources of this collection.</summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize( this );  
		} //Disposed
	}
	
	///<summary>A company library folder item.</summary>
	public class CompanyLibFolderInfo : CompanyLibInfo
	{
		
		///<summary>
		///A constructor.
		///</summary>
		public CompanyLibFolderInfo() : base()
		{
			bool bThrowException = false;
			try
			{
				// Runs after the base constructor, whose Reset set the key while the type was
				// still the default; Reset below puts the folder key in place.
				m_DataType = LibraryDataType.Folder;  
				Reset();

				bThrowException = true; 	
			}
			finally
			{
				if (!bThrowException) base.Dispose(true);
			} // try/finally
		}
		
		
		#region interface for use with our private classes
		
		public override void Reset()
		{
			base.Reset();
			
			ResetKeyFromProperties ();
		}
		
		
		
		internal override bool Read(IOppLink accessLink)
		{	
			base.Read (accessLink);
			return true;
		}
		
		
		/// <summary>Copies the changed folder fields to <paramref name="accessLinks"/>.</summary>
		internal override bool Insert(IOppLink accessLinks, bool bNewRecord,
			ref bool bNoRenew)
		{
			bool bResult = base.Insert(accessLinks, bNewRecord, ref bNoRenew);

			// Folders always have Icon_Type 0; a different stored value is overwritten and counts
			// as a change.
			if (FieldPublicEqual(accessLinks.Icon_Type, 0, ref bNoRenew))
				accessLinks.Icon_Type = 0;
			
			return bResult;
		}
		
		#endregion
	}

}
