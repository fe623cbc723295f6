/*
 * Defines the web form mapping record and a typed list of such records. A WebFormMapping holds
 * table id, type id, owner and data fields, which Reset registers once in FieldList, and its key
 * is built from the two ids. ReadFromMisc and WriteToMisc copy those fields to and from a Misc COM
 * row, translating Owner to and from the row's Private flag and owner id. SetMiscFromKey and
 * ApplyKeyToMisc turn a key into a search filter on that row for the access class's update and
 * delete calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	#region Web Form Mapping
	/// <summary>
	/// Web form mapping stored for a search catalog
	/// </summary>
	[Serializable]
	public class WebFormMapping : MxAbObject
	{
		internal MxInteger Table_Id;
		internal MxInteger Type_Id;
		public MxString Data;
		public MxString Owner;

		public WebFormMapping()
		{
			// If Reset throws, the finally disposes the base so a partly built object does not
			// keep its resources.
			bool bSucceeded=false;
			try
			{
				Reset();
				bSucceeded=true;
			}
			finally
			{
				if(bSucceeded==false)
					base.Dispose(true);
			}
		}
		#region IDisposable override
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
		#endregion

		#region Reset object
		/// <summary>
		/// Member variables are reset along with list of fields...
		/// </summary>
		public void Reset()
		{
			// Fields are created and added to FieldList only on the first call; later calls just
			// clear values, so calling Reset again never adds duplicate fields.
			if(Table_Id==null)
			{
				// Labels are filled only when populateFieldLabels is true, otherwise they are
				// empty strings.
				Table_Id=new MxInteger("IntParam3", (populateFieldLabels==true) ? "Table Id" : "", 0, 59999, false);
				FieldList.Add(Table_Id);
			}
			else
				Table_Id.m_iValue=0;

			if(Type_Id==null)
			{
				Type_Id=new MxInteger("IntParam4", (populateFieldLabels==true) ? "Type id" : "", 0, 999999999, false);
				FieldList.Add(Type_Id);
			}
			else
				Type_Id.m_iValue=0;

			if(Owner==null)
			{
				Owner=new MxString("StringParam1", (populateFieldLabels==true) ? "Owner" : "", 0, 60, true);
				FieldList.Add(Owner);
			}
			else
				Owner.m_sValue="";

			if(Data==null)
			{
				Data=new MxString("StringParam2", (populateFieldLabels==true) ? "Data" : "", 0, 999999, true);
				FieldList.Add(Data);
			}
			else
				Data.m_sValue="";

			// Rebuilds the key from the cleared ids so it matches the reset values.
			UpdateKey();
		}
		
		static public int FavoriteListTypeId(string favoriteListKey)
		{
			return FavoriteList.convertKeyToCode(favoriteListKey);
		}
		static public string FavoriteListKey(int favoriteListTypeId)
		{
			return FavoriteList.ConvertTypeIdToKey(favoriteListTypeId);
		}

		static public string SearchCatalogKey(int searchCatalogId)
		{
			// The key names the Misc object, and its value is the catalog id, the key separator
			// and the default id; for id 42 the value starts with 42 followed by the separator.
			MxKey key=new MxKey();
			key.ObjectName="Misc";
			key.Value=searchCatalogId.ToString() + MxAbObject.MX_KEY_SEPARATOR + MxAbObject.MX_DEFAULT_ID;
			return key.ToString();
		}
		#endregion

		#region Read/Write object
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool ReadFromMisc(BridaTix.IMisc misc)
		{
			Table_Id.m_iValue=(int) misc.Table_Id;
			Type_Id.m_iValue=misc.Type_Id;

			Data.m_sValue=misc.TextCol;
			// A Private value of zero means no owner and leaves Owner empty; any other value maps
			// Owner_Id to a user key.
			if(0==misc.Private)
				Owner.m_sValue="";
			else
				Owner.m_sValue=User.GetUserKeyFromId(misc.Owner_Id);

			// Refreshes the key from the ids just read; the method always returns true.
			UpdateKey();

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual bool WriteToMisc(BridaTix.IMisc misc, bool bNewObject, ref bool bPropertiesSet)
		{
			// Each column is assigned only when FieldPublicEqual returns true; bPropertiesSet is
			// passed by reference and is what the update path reads to decide whether to send an
			// Update.
			if(FieldPublicEqual(misc.Table_Id, Table_Id.m_iValue, ref bPropertiesSet))
				misc.Table_Id=(int) Table_Id.m_iValue;
			if(FieldPublicEqual(misc.Type_Id, Type_Id.m_iValue, ref bPropertiesSet))
				misc.Type_Id=Type_Id.m_iValue;
			string sText=Data.m_sValue;
			if(FieldPublicEqual(misc.TextCol, sText, ref bPropertiesSet))
				misc.TextCol=Data.m_sValue;
			// An empty Owner clears the Private flag and leaves Owner_Id untouched; a non-empty
			// Owner sets Private to 1 and writes the user id looked up from the owner key.
			if(0==Owner.m_sValue.Length)
			{
				if(FieldPublicEqual(misc.Private, 0, ref bPropertiesSet))
					misc.Private=0;
			}
			else
			{
				string sOwner=User.GetUserIdFromKey(Owner.m_sValue);
				if(FieldPublicEqual(misc.Private, 1, ref bPropertiesSet))
					misc.Private=1;
				if(FieldPublicEqual(misc.Owner_Id, sOwner, ref bPropertiesSet))
					misc.Owner_Id=sOwner;
			}
			return true;
		}

		internal void UpdateKey()
		{
			m_key.ObjectName="WebFormMapping";
			// The value is the Table_Id text, the separator, then the Type_Id text; SetMiscFromKey
			// and ResetKey read the two parts back as Value1 and Value2.
			m_key.Value=Table_Id.ToString() + MxAbObject.MX_KEY_SEPARATOR + Type_Id.ToString();
		}

		internal void ApplyKeyToMisc(ref BridaTix.IMisc misc)
		{
			SetMiscFromKey(ref misc, m_key.ToString());
		}

		static internal void SetMiscFromKey(ref BridaTix.IMisc misc, string sKey)
		{
			// fill in misc object with data needed to search, inside a sub filter
			MxKey key=new MxKey(sKey);
			// Only keys naming WebFormMapping are accepted, and both parts must parse as Int32 or
			// Convert.ToInt32 throws before the filter is finished.
			if(key.IsForObject("WebFormMapping")==true)
			{
				misc.SubFilterStart(true, false);
				misc.Table_Id=Convert.ToInt32(key.Value1);
				misc.Type_Id=Convert.ToInt32(key.Value2);
				misc.SubFilterEnd();
			}
			else
				throw new MxKeyTypeException(sKey);
		}

		public override void ResetKey(string sKey)
		{
			MxKey key=new MxKey(sKey);
			// Sets only the two ids from the key and rebuilds it; Data and Owner keep their
			// values.
			if(key.IsForObject("WebFormMapping")==true)
			{
				Table_Id.m_iValue=Convert.ToInt32(key.Value1);
				Type_Id.m_iValue=Convert.ToInt32(key.Value2);
				UpdateKey();
			}
			else
				throw new MxKeyTypeException(sKey);
		}
		#endregion	// Read/Write object
	}
	#endregion	// WebFormMapping object

	#region WebFormMappingList
	[Serializable]
	public class WebFormMappingList : System.Collections.CollectionBase, IDisposable
	{
		public WebFormMappingList()
		{}
		#region IDisposable override
		protected virtual void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
		{
		}

		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Add, Remove, Count and public elements...
		public int Add(Valraria.Data.WebFormMapping pWebFormMapping)
		{
			return List.Add(pWebFormMapping);
		}

		public void Remove(int iIndex)
		{
			// Valid indexes run from 0 to Count-1; with Count 3, index 3 or -1 throws
			// OverflowException with the given message and nothing is removed.
			if(iIndex<0 || iIndex>(Count-1))
				throw (new System.OverflowException("WebFormMappingInvalidIndex"));
			else
				List.RemoveAt(iIndex);
		}
		#endregion
		#region User methods...
		public void Insert(int index, Valraria.Data.WebFormMapping value)
		{
			List.Insert(index, value);
		}

		public void SetItem(int index, Valraria.Data.WebFormMapping value)
		{
			List[index]=value;
		}

		public WebFormMapping GetItem(string sKey)
		{
			// get WebFormMapping object for WebFormMapping key sKey
			WebFormMapping list_item;
			for (int i=0; i<List.Count; i++)
			{
				list_item=List[i] as WebFormMapping;
				// Linear scan comparing each item's key text with String.CompareTo, a
				// culture-sensitive comparison; the first match is returned and no match throws
				// MxFindObjectException.
				if (list_item.m_key.ToString().CompareTo(sKey)==0)
					return list_item;
			}
			throw new MxFindObjectException(sKey);
		}
		#endregion

		public WebFormMapping this[string sKey]
		{
			// method overloading based on numbers or strings
			get {return GetItem(sKey);}
		}

		public WebFormMapping this[int index]
		{
			// The as cast yields null for an element that is not a WebFormMapping.
			get {return List[index] as WebFormMapping;}
			set {List[index]=value;}
		}
	}
	#endregion	// Collection class
}
