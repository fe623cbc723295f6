using System;

namespace Valraria.Data
{
	
	/// <summary>
	/// Summary description for FavoriteList.
	/// </summary>
	public class FavoriteList : MxAbObject
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sKeyToSpecifyType"></param>
		public FavoriteList(string sKeyToSpecifyType)
		{
			bool bOK=false;

			try
			{
				Reset();

				MxKey keyTest = new MxKey(sKeyToSpecifyType);

				// The key only picks the Rel_To value here. Every favorite-group and saved, filter
				// and attachment list maps to 0, the same as an unrecognised key.
				if(keyTest.IsForObject("$FAVGRP") ||
				   keyTest.IsForObject("$FAVSAVLST") ||
				   keyTest.IsForObject("$FAVFILLST") ||
				   keyTest.IsForObject("$FAVATCLST"))
				{
					m_Rel_To.m_iValue = 0;
					bOK = true;
				}
				else if(keyTest.IsForObject("$FAVLST"))
				{
					m_Rel_To.m_iValue = 1;
					bOK = true;
				}
				else if(keyTest.IsForObject("$AUSERSTMP"))
				{
					m_Rel_To.m_iValue = 2;
					bOK = true;
				}
				else if(keyTest.IsForObject("$GROUPTMP"))
				{
					m_Rel_To.m_iValue = 3;
					bOK = true;
				}
				else
				{
					// any other case means FAVLIST_REL_TO_USER
					m_Rel_To.m_iValue = 0;
					bOK = true;
				}

			}
			finally
			{
				// Only runs when construction threw before bOK was set, so a half-built object
				// still releases its base resources before the exception leaves.
				if (!bOK) base.Dispose (true);
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public FavoriteList()
		{
			bool bOK=false;

			try
			{
				Reset();

				m_Rel_To.m_iValue = 0;

				bOK = true;
			}
			finally
			{
				if (!bOK) base.Dispose (true);
			}
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		void FinalDestructor()
		{
		}

		/// <summary>
		/// Resets all fields, creating them on first use.
		/// </summary>
		public void Reset()
		{
			// Labels are only filled when populateFieldLabels is set, and otherwise stay empty.
			// The choice is made once, when each field is first created.
			bool bRefresh = this.populateFieldLabels;

			MxInteger pField_FavLst_Id;
			// The first call creates each field and adds it to FieldList. Later calls only clear
			// the value, so FieldList never gets a field twice.
			if (null == (pField_FavLst_Id = m_FavLst_Id))
			{
				string tmpStr2 = (bRefresh? "Favorite List Id":"");
				m_FavLst_Id = pField_FavLst_Id = new MxInteger("FavLst_Id",tmpStr2,0,1000000  ,false);
				FieldList.Add (pField_FavLst_Id);
			}
			else
			{
				pField_FavLst_Id.m_iValue = 0;
			}

			MxInteger pField_Rel_To;
			if (null == (pField_Rel_To = m_Rel_To))
			{
				string tmpStr3 = (bRefresh? "Rel_To":"");
				// Rel_To is limited to 0..3, which matches the four values the key-type
				// constructor and convertKeyToProeprties can assign.
				m_Rel_To =  pField_Rel_To = new MxInteger("Rel_To",tmpStr3,0,3,false);
				FieldList.Add (pField_Rel_To);
			}
			else
			{
				pField_Rel_To.m_iValue = 0;
			}

			MxString pField_Owner;
			if  (null ==  (pField_Owner = Owner))
			{
				string tmpStr4 = (bRefresh? "Owner":"");
				Owner = pField_Owner = new MxString("Owner", tmpStr4,  0, 500,  true);
				FieldList.Add (pField_Owner);
			}
			else 
			{
				pField_Owner.m_sValue = "";
			}

			MxString pField_ReadAccess;
			if  (null ==  (pField_ReadAccess = ReadAccess))
			{
				string tmpStr5 = (bRefresh? "Read Access":"");
				ReadAccess = pField_ReadAccess = new MxString("ReadAccess", tmpStr5,  0, 500,  true);
				FieldList.Add (pField_ReadAccess );
			}
			else 
			{
				pField_ReadAccess .m_sValue = "";
			}

			MxString Name_Field ;
			if  (null ==  (Name_Field = Name))
			{
				string tmpStr6 = (bRefresh? "Name":"");
				Name = Name_Field = new MxString("Name",tmpStr6, 0, 39 , true);
				FieldList.Add (Name_Field );
			}
			else 
			{
				Name_Field .m_sValue = "";
			}

			MxString pField_Creator;
			if  (null ==  (pField_Creator = Creator))
			{
				string tmpStr7 = (bRefresh? "Creator":"");
				Creator = pField_Creator = new MxString("Creator", tmpStr7,  0, 500,  true);
				FieldList.Add (pField_Creator);
			}
			else 
			{
				pField_Creator .m_sValue = "";
			}

			MxDateTime pField_CreationDate;
			if  (null ==  (pField_CreationDate = CreationDate))
			{
				string tmpStr8 = (bRefresh? "Creation Date":"");
				CreationDate = pField_CreationDate = new MxDateTime("CreationDate", tmpStr8, true, false);
				FieldList.Add (pField_CreationDate);
			}
			else 
			{
				pField_CreationDate.ValueNoCheck = "";
			}

			MxString pField_Description;
			if  (null ==  (pField_Description = Description))
			{
				string tmpStr9 = (bRefresh? "Description":"");
				Description = pField_Description = new MxString("Description", tmpStr9,  0, 7999 , true);
				FieldList.Add (pField_Description);
			}
			else 
			{
				pField_Description.m_sValue = "";
			}

			MxString pField_AssociatedColumnSetup;
			if  (null ==  (pField_AssociatedColumnSetup = AssociatedColumnSetup))
			{
				string tmpStr10 = (bRefresh? "Associated Column Setup":"");
				AssociatedColumnSetup = pField_AssociatedColumnSetup = new MxString("AssociatedColumnSetup",tmpStr10, 0, 500,  true);
				FieldList.Add (pField_AssociatedColumnSetup);
			}
			else 
			{
				pField_AssociatedColumnSetup.m_sValue = "";
			}

			// These flags are set on every call, not only on creation, so they are in place even
			// after the fields already exist.
			Name.m_bMandatory = true;

			Owner.m_bMustBeUserOrGroupKey = true;
			Owner.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
			Owner.m_bOptionListExclusive = true;

			ReadAccess.m_bMustBeUserOrGroupKey = true;
			ReadAccess.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
			ReadAccess.m_bOptionListExclusive = true;

			// The key is rebuilt from the id, which was just reset to 0, so a reset object carries
			// the key for id 0.
			setKey();
		}

		/// <summary>
		/// Reads the properties from the favorite list record.
		/// </summary>
		/// <param name="pFavoriteList"></param>
		/// <returns></returns>
		// These forward to getFavoriteListProperties and SetFieldLabels.
		internal bool Read(BridaTix.IFavorites pFavoriteList) { return getFavoriteListProperties(pFavoriteList); }
		internal void Initialize(BridaTix.IMaHost ma, string conId, System.Resources.ResourceManager theFieldNamesResource) { SetFieldLabels(ma, conId, theFieldNamesResource); }

		internal bool getFavoriteListProperties(BridaTix.IFavorites pFavoriteList)
		{
			object oTmp = null;

			// Type
			//
			m_FavLst_Id.m_iValue = pFavoriteList.Type_Id;

			// Related type
			//
			int iFavLstRelType = pFavoriteList.Related_To;
			// Related_To is copied as it is, with no check against the 0..3 range declared on the
			// field.
			m_Rel_To.m_iValue = iFavLstRelType;

			// Description
			//
			string sTmp = pFavoriteList.Description;
			// The record's Description column holds the list name. The longer text shown as
			// Description comes from GetDescription below.
			Name.m_sValue = sTmp;

			// Creator
			//
			string sTmpCreator = User.GetUserKeyFromId(pFavoriteList.Creator_Id);
			Creator.m_sValue = sTmpCreator;

			// Creation date
			//
			CreationDate.ValueNoCheck = pFavoriteList.DateCol;

			// Associated column setup
			//
			AssociatedColumnSetup.m_sValue = "";
			// A setup id of 0 means there is no linked layout, so the field stays empty rather
			// than holding a key built from 0.
			if (pFavoriteList.Ref_Setup_Id != 0)
			{
				string sAssociatedColumnSetupKey = ColumnSetup.ConvertToKey(pFavoriteList.Ref_Setup_Id);
				AssociatedColumnSetup.m_sValue = sAssociatedColumnSetupKey;
			}
			
			// Owner, Read Access
			//
			if (pFavoriteList.Private == 0)
			{
				Owner.m_sValue = "";
				ReadAccess.m_sValue = "";
			}
			else
			{
				string sTmpOwner = User.GetUserKeyFromId(pFavoriteList.Owner_Id);
				Owner.m_sValue = sTmpOwner;

				// Read access is only looked at inside a private record, so a public record never
				// shows a reader.
				if (pFavoriteList.ReadPriv == 0)
				{
					ReadAccess.m_sValue = "";
				}
				else
				{
					string sTmpReadAccess = User.GetUserKeyFromId(pFavoriteList.ReadOnly_Id);
					ReadAccess.m_sValue = sTmpReadAccess;
				}
			}

			// Description
			//
			oTmp = new Object();
			Description.m_sValue = "";
			// The description stays empty when GetDescription returns false or hands back null.
			if (pFavoriteList.GetDescription(out oTmp) && oTmp!=null)
			{
				string sTmpDesc = oTmp.ToString();
				Description.m_sValue = sTmpDesc;
			}

			// The id may have changed above, so the key has to be rebuilt to match it.
			setKey();

			return true;
		}

		/// <summary>
		/// Writes the properties to the favorite list record.
		/// </summary>
		/// <param name="pFavoriteList"></param>
		/// <param name="bUpdateIfNecessary"></param>
		/// <param name="pReturnSomethingChanged"></param>
		/// <returns></returns>
		internal virtual bool setFavoriteListProperties(BridaTix.IFavorites pFavoriteList, bool bUpdateIfNecessary, ref bool pReturnSomethingChanged)
		{
			// An empty name goes through checkMandatory before any record property is compared or written.
			if (Name.m_sValue.Length == 0)
			{
				Name.checkMandatory();
			}

			pReturnSomethingChanged = false;


			// Without bUpdateIfNecessary, an object with id 0 is not written at all and the call
			// returns false. Rel_To is also left alone on that path.
			if (!bUpdateIfNecessary)
			{
				if (m_FavLst_Id.m_iValue == 0)
				{
					// FavLst_Id not set but we will not add a new Favorite List so just return
					return false;
				}
			}
			else
			{
				if (FieldPublicEqual(pFavoriteList.Related_To,m_Rel_To.m_iValue, ref pReturnSomethingChanged))
				{
					pFavoriteList.Related_To = m_Rel_To.m_iValue;
				}
			}

			// Data_Type is always written as 0, whatever the record held before.
			if (FieldPublicEqual(pFavoriteList.Data_Type,0, ref pReturnSomethingChanged))
			{
				pFavoriteList.Data_Type = 0;
			}

			// The name goes into the record's Description column, mirroring
			// getFavoriteListProperties.
			if (FieldPublicEqual(pFavoriteList.Description, Name.m_sValue, ref pReturnSomethingChanged))
			{
				string sTmpStr = Name.m_sValue;
				pFavoriteList.Description = sTmpStr;
			}

			if (FieldPublicEqual(pFavoriteList.DateCol, CreationDate.Value, ref pReturnSomethingChanged))
			{
				pFavoriteList.DateCol = CreationDate.Value;
			}

			Int32 iTmpInt=0;
			// If the setup key cannot be converted, 0 is stored, which unlinks the layout instead
			// of failing the whole write.
			try
			{
				if (AssociatedColumnSetup.m_sValue.Length > 0) 
				{
					iTmpInt = ColumnSetup.ConvertToId (AssociatedColumnSetup.m_sValue);
				}
			}
			catch (System.Exception)
			{
				iTmpInt = 0;
			}

			if (FieldPublicEqual(pFavoriteList.Ref_Setup_Id, iTmpInt, ref pReturnSomethingChanged))
			{
				pFavoriteList.Ref_Setup_Id = iTmpInt;				
			}

			if (FieldPublicEqual(pFavoriteList.Creator_Id, User.GetUserIdFromKey(Creator.m_sValue), ref pReturnSomethingChanged))
			{
				string sTmpStr = Creator.m_sValue;
				pFavoriteList.Creator_Id = User.GetUserIdFromKey(sTmpStr);
			}

			// A non-empty Owner marks the record private. An empty one clears both Private and
			// ReadPriv, so a public record never keeps read restrictions.
			if (Owner.m_sValue.Length != 0)
			{
				string sTmpOwner = User.GetUserIdFromKey(Owner.m_sValue);

				if (FieldPublicEqual(pFavoriteList.Private,1, ref pReturnSomethingChanged))
				{
					pFavoriteList.Private = 1;
				}
				
				// The owner key is converted once before the comparison so the same value is both
				// compared and stored.
				if (FieldPublicEqual(pFavoriteList.Owner_Id,sTmpOwner, ref pReturnSomethingChanged))
				{
					pFavoriteList.Owner_Id = sTmpOwner;
				}

				if (ReadAccess.m_sValue.Length != 0)
				{
					string sTmpReadAccess = User.GetUserIdFromKey(ReadAccess.m_sValue);

					if (FieldPublicEqual(pFavoriteList.ReadPriv,1, ref pReturnSomethingChanged))
					{
						pFavoriteList.ReadPriv= 1;
					}

					if (FieldPublicEqual(pFavoriteList.ReadOnly_Id,sTmpReadAccess, ref pReturnSomethingChanged))
					{
						pFavoriteList.ReadOnly_Id = sTmpReadAccess;
					}
				}
				else
				{
					if (FieldPublicEqual(pFavoriteList.ReadPriv,0, ref pReturnSomethingChanged))
					{
						pFavoriteList.ReadPriv = 0;
					}
				}
			}
			else
			{
				if (FieldPublicEqual(pFavoriteList.Private,0, ref pReturnSomethingChanged))
				{
					pFavoriteList.Private = 0;
				}

				if (FieldPublicEqual(pFavoriteList.ReadPriv,0, ref pReturnSomethingChanged))
				{
					pFavoriteList.ReadPriv = 0;
				}
			}

			return true;
		}
	

		/// <summary>
		/// Builds the key of a favorite list from its type id.
		/// </summary>
		/// <param name="typeId"></param>
		/// <returns></returns>
		static public string ConvertTypeIdToKey(int typeId)
		{
			// Example: type id 42 gives the key for object FAVLST with value "42", in MxKey's own
			// text form.
			MxKey key = new MxKey();
			key.ObjectName="FAVLST";
			key.Value= typeId.ToString();

			return key.ToString();
		}


		/// <summary>
		/// Sets the key from the favorite list id.
		/// </summary>
		internal void setKey()
		{
			m_key.ObjectName="FAVLST";
			// This uses the ToString of the MxInteger field itself, not the typeId overload in
			// ConvertTypeIdToKey.
			m_key.Value= m_FavLst_Id.ToString();
		}

		/// <summary>
		/// Returns the favorite list id held in a key.
		/// </summary>
		/// <param name="sKey"></param>

        internal static int convertKeyToCode(string sKey)
		{
			MxKey key = new MxKey(sKey);

			if (key.IsForObject("FAVLST"))
			{
				// Convert.ToInt32 throws when the key value is not a number. Only FAVLST keys are
				// accepted here.
				return Convert.ToInt32(key.Value);
			}
			else 
			{
				throw new MxKeyTypeException(sKey);
			}
		}

		/// <summary>
		/// Sets the record properties from this object's key.
		/// </summary>
		/// <param name="pFavoriteList"></param>
        internal void convertKeyToProeprties(ref BridaTix.IFavorites pFavoriteList)
		{
			convertKeyToProeprties(ref pFavoriteList, m_key.ToString());
		}

		/// <summary>
		/// Sets the record properties from a key.
		/// </summary>
		/// <param name="pFavoriteList"></param>
		/// <param name="sKey"></param>
		static internal void convertKeyToProeprties(ref BridaTix.IFavorites pFavoriteList,string sKey)
		{
			MxKey key = new MxKey(sKey);

			// A FAVLST key sets only Type_Id. The $-keys set only Related_To, with the same
			// mapping the constructor uses. Any other key throws, whereas the constructor would
			// fall back to 0.
			if (key.IsForObject("FAVLST"))
			{
				pFavoriteList.Type_Id = Convert.ToInt32(key.Value);
			}
			else if (key.IsForObject("$FAVGRP") ||
					 key.IsForObject("$FAVSAVLST") ||
					 key.IsForObject("$FAVFILLST") ||
					 key.IsForObject("$FAVATCLST"))
			{
				pFavoriteList.Related_To = 0;
			}
			else if (key.IsForObject("$FAVLST"))
			{
				pFavoriteList.Related_To = 1;
			}
			else if (key.IsForObject("$AUSERSTMP"))
			{
				pFavoriteList.Related_To = 2;
			}
			else if (key.IsForObject("$GROUPTMP"))
			{
				pFavoriteList.Related_To = 3;
			}
			else
			{
				throw new MxKeyTypeException(sKey);
			}
		}

		/// <summary>
		/// Resets the favorite list id from a key.
		/// </summary>
		public override void ResetKey(string sKey)
		{
			MxKey key = new MxKey(sKey);

			if (!key.IsForObject("FAVLST"))
			{
				throw new MxKeyTypeException(sKey);
			} 

			// The id must be set before setKey, because the key is built from it.
			m_FavLst_Id.m_iValue = Convert.ToInt32(key.Value);

			setKey();
		}

		public string DisplayName
		{
			get
			{
				return Name.m_sValue;
			}
		}

		public string AssociatedColumnSetupName
		{
			get
			{
				return m_AssocColumnSetupName;
			}
		}

		public int RelatedToValue
		{
			get
			{
				return m_Rel_To.m_iValue;
			}
		}

		public int FavoriteListId
		{
			get
			{
				return m_FavLst_Id.m_iValue;
			}
		}

		
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					FinalDestructor();
				}
				finally
				{
					base.Dispose (disposing);
				}
			}
			else
			{
				base.Dispose (disposing);
			}
		}
	
		internal MxInteger m_FavLst_Id;

		internal MxInteger m_Rel_To;

		public MxString Owner;

		public MxString ReadAccess;

		public MxString Name;

		public MxString Creator;

		public MxDateTime CreationDate;

		public MxString Description;

		public MxString AssociatedColumnSetup;

		internal string m_AssocColumnSetupName;

		// Separates the list ids kept in one config value ("5,7,3").
		internal const string LIST_ID_SEPARATOR = ",";
		// The search field of a list's type description (it holds its own name).
		internal const string TYPE_DESC = "TYPE_DESC";
	};


	
	/// <summary>
	/// Summary description for FavoriteListList.
	/// </summary>
	public class FavoriteListList : System.Collections.CollectionBase, IDisposable
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public FavoriteListList()
		{
		}

		void FinalDestructor()
		{
		}

		/// <summary>
		/// Adds a favorite list.
		/// </summary>
		/// <param name="pFavoriteList"></param>
		/// <returns></returns>
		public int Add(FavoriteList pFavoriteList)
		{
			return List.Add(pFavoriteList);
		}

		/// <summary>
		/// Removes the favorite list at the given index.
		/// </summary>
		/// <param name="iIndex"></param>
		public void Remove(int iIndex)
		{
			Int32 iIndex_ = iIndex;
			Int32 iCount_ = Count-1;

			// Valid indexes run from 0 to Count-1. Anything else, including any index on an empty
			// list, throws OverflowException rather than the collection's own exception.
			if ((iIndex_ >= 0) && (iIndex_ <= iCount_))
			{
				List.RemoveAt(iIndex);
			}
			else
			{
				throw new System.OverflowException("IDS_E_INDEX");
			}
		}

		/// <summary>
		/// Inserts a favorite list at the given index.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void Insert(int index, FavoriteList value) 
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Replaces the favorite list at the given index.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void SetItem(int index, FavoriteList value) 
		{
			List[index] = value;
		}

		/// <summary>
		/// Finds a favorite list by its key.
		/// </summary>
		/// <param name="sKey"></param>
		/// <returns></returns>
		public FavoriteList GetItem(string sKey)
		{
			// This is a linear search with an ordinal, case-sensitive match. It assumes every
			// entry is a FavoriteList, since a null entry would throw here.
			for (Int32 i=0,iEnd=List.Count ; i<iEnd ; i++)
			{
				FavoriteList pItem = List[i] as FavoriteList;

				string s = pItem.m_key.ToString();

				// With duplicate keys, the first match wins.
				if (0 == s.CompareTo(sKey))
				{
					return pItem;
				}
			}

			throw new MxFindObjectException(sKey);
		}

		/// <summary>
		/// Finds a favorite list by its key.
		/// </summary>
		/// <param name="sKey"></param>
		/// <returns></returns>
		public FavoriteList this[ string sKey ]  
		{
			get
			{
				// This repeats GetItem. A missing key throws MxFindObjectException instead of
				// returning null.
				for (Int32 i=0,iEnd=List.Count ; i<iEnd ; i++)
				{
					FavoriteList pItem = List[i] as FavoriteList;

					string s = pItem.m_key.ToString();

					if (0 == s.CompareTo(sKey))
					{
						return pItem;
					}
				}

				throw new MxFindObjectException(sKey);
			}
		}

		/// <summary>
		/// Gets or sets the favorite list at the given index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public FavoriteList this[ int index ]  
		{
			get
			{
				return List[index] as FavoriteList;
			}
			set
			{
				List[index] = value;
			}
		}

		/// <param name="disposing"></param>
		protected virtual void Dispose (bool disposing)
		{
			// Only explicit disposal calls FinalDestructor. There is no finalizer here, so
			// SuppressFinalize only stops one a subclass might add.
			if (disposing) 
			{
				FinalDestructor();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
	
	public class FavoriteListItemData
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public FavoriteListItemData()
		{
		}

		public uint DataMachineId;

		public uint SequenceNumber;
	};
}
