/*
 * Represents a single territory as a set of Mx field objects registered in FieldList, identified
 * by an m_key whose object name is "Territory" and whose value is the territory id. Reset builds
 * or clears those fields, LoadFromObject fills them from a BridaTix ITerritory, and LoadValues
 * copies a subset back. Every path that changes the id ends by calling loadCurrentValues, which
 * keeps m_key in step with it. Static helpers convert between key strings and integer ids and turn
 * status codes into text. TerritoryList is a typed collection searched by key string or by index.
 */
using System;
using System.Collections;
using System.Resources;
using BridaTix;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	#region Territory
	[Serializable]
	public class Territory : MxAbObject
	{
		#region Constructors/Destructors
		/// <summary>
		/// Reset creates every field, so a failure part-way disposes the half-built object before
		/// the exception is rethrown to the caller.
		/// </summary>
		public Territory()
		{
			try
			{
				// Call helper routine to populate all the objects
				Reset();
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		#endregion Constructors/Destructors
		#region Public Methods

		internal MxInteger TerritoryId;
		public MxString Name;
		public MxString AlternateSortValue;
		public MxString Creator;
		public MxDateTime CreationDate;
		public MxString ModifiedBy;
		public MxDateTime LastModifyDate;
		public MxDateTime LastApplyDate;
		/// <summary>
		/// Holds the bit storage that CatchAll reads through a ref; it is not itself added to
		/// FieldList.
		/// </summary>
		internal MxBitMaster CatchAllMaster;
		public MxBoolean CatchAll;
		internal ArrayList m_ManagerList;

		public ArrayList AccountManagers
		{
			get { return m_ManagerList; }
		}

		/// <summary>
		/// Each block either clears an existing field or creates it and adds it to FieldList, so
		/// repeated calls reuse fields instead of adding duplicates, and FieldList keeps creation
		/// order. Labels are filled only when populateFieldLabels is true. The manager list is
		/// replaced with a new empty list on every call.
		/// </summary>
		public void Reset()
		{
			// Clear the member fields
			{
				MxInteger tm1 = TerritoryId;
				if (tm1 != null)
				{
					tm1.m_iValue = 0;
				}
				else
				{
					FieldList.Add(
						TerritoryId = new MxInteger(
							"TerritoryId", (populateFieldLabels ? (string)"Territory Id" : ""),
							0, 60, false
						)
					);
				}
			}
			{
				MxString tm1 = Name;
				if (tm1 != null)
				{
					tm1.m_sValue = "";
				}
				else
				{
					FieldList.Add(
						Name = new MxString(
							"Territory", (populateFieldLabels ? (string)"" : ""),
							1, 79, true
						)
					);
				}
			}
			{
				MxString tm1 = AlternateSortValue;
				if (tm1 != null)
				{
					tm1.m_sValue = "";
				}
				else
				{
					FieldList.Add(
						AlternateSortValue = new MxString(
							"AlternateSortValue", (populateFieldLabels ? (string)"UDF Definition" : ""),
							0, 30, false
						)
					);
				}
			}
			{
				MxString tm1 = Creator;
				if (tm1 != null)
				{
					tm1.m_sValue = "";
				}
				else
				{
					FieldList.Add(
						Creator = new MxString(
							"Creator", (populateFieldLabels ? (string)"Creator Id" : ""),
							0, 500, false
						)
					);
				}
			}
			{
				MxDateTime tm1 = CreationDate;
				if (tm1 != null)
				{
					tm1.ValueNoCheck = "";
				}
				else
				{
					FieldList.Add(
						CreationDate = new MxDateTime(
							"CreateDate", (populateFieldLabels ? (string)"Create Date" : ""),
							false, false
						)
					);
				}
			}
			{
				MxString tm1 = ModifiedBy;
				if (tm1 != null)
				{
					tm1.m_sValue = "";
				}
				else
				{
					FieldList.Add(
						ModifiedBy = new MxString(
							"ModifyBy", (populateFieldLabels ? (string)"Modified By Id" : ""),
							0, 500, false
						)
					);
				}
			}
			{
				MxDateTime tm1 = LastModifyDate;
				if (tm1 != null)
				{
					tm1.ValueNoCheck = "";
				}
				else
				{
					FieldList.Add(
						LastModifyDate = new MxDateTime(
							"LastModifyDate", (populateFieldLabels ? (string)"Last Modify Date" : ""),
							false, false
						)
					);
				}
			}
			{
				MxDateTime tm1 = LastApplyDate;
				if (tm1 != null)
				{
					tm1.ValueNoCheck = "";
				}
				else
				{
					FieldList.Add(
						LastApplyDate = new MxDateTime(
							"LastApplyDate", (populateFieldLabels ? (string)"Last Apply Date" : ""),
							true, true
						)
					);
				}
			}
			{
				// CatchAllMaster must exist before CatchAll is built, since CatchAll receives it
				// by ref; later resets clear CatchAll by zeroing the master's value.
				MxBitMaster tm1 = CatchAllMaster;
				if (tm1 != null)
				{
					tm1.m_iValue = 0;
				}
				else
				{
					CatchAllMaster = new MxBitMaster(0);
				}
			}
			{
				MxBoolean tm1 = CatchAll;
				if (tm1 != null)
				{
					tm1.master.m_iValue = 0;
				}
				else
				{
					FieldList.Add(
						CatchAll = new MxBoolean(
							"CatchAll", (populateFieldLabels ? (string)"All Unassigned" : ""),
							ref CatchAllMaster, 1, false, false
						)
					);
				}
			}

			// Initialize the manager list
			m_ManagerList = new ArrayList();
			// Rebuilds m_key from the id that was just reset.
			loadCurrentValues();
		}

		/// <summary>
		///		Load the private variables from the provided Server object
		/// </summary>
		/// <param name="iTerritory">Object where to load the private variables from</param>
		/// <returns>Boolean indicating success or failure</returns>
		internal bool LoadFromObject(BridaTix.ITerritory iTerritory)
		{
			// Creator and modifier ids are stored as user keys and the sort order as an alternate
			// sort value, not as raw numbers.
			this.TerritoryId.m_iValue = iTerritory.Territory_Id;

			this.Name.m_sValue = iTerritory.Name;
			this.AlternateSortValue.m_sValue = UdfDefinition.getAlternateSortValue(iTerritory.SortOrder);
			this.Creator.m_sValue = User.GetUserKeyFromId(iTerritory.Creator_Id);
			this.CreationDate.ValueNoCheck = iTerritory.Create_Date;
			this.ModifiedBy.m_sValue = User.GetUserKeyFromId(iTerritory.Modified_By_Id);
            this.LastModifyDate.ValueNoCheck = iTerritory.Last_Modify_Date;
            this.LastApplyDate.ValueNoCheck = iTerritory.LastApplied_Date;
			
			// Sets the master to 1 when Catalog_Id is zero or negative and to 0 otherwise, for
			// example 0 gives 1 and 5 gives 0.
			this.CatchAllMaster.m_iValue = (iTerritory.Catalog_Id <= 0 ? 1 : 0);

			// Refreshes m_key from the newly loaded id.
			loadCurrentValues();
			return true;
		}

		/// <summary>
		///		Load the territory into the ITerritory
		/// </summary>
		/// <param name="iTerritory">Territory to load values into</param>
		internal virtual bool LoadValues(
			BridaTix.ITerritory iTerritory,
			bool creating,
			ref bool changed
		)
		{
			// An empty name is checked with ValidateRequired before anything is copied.
			if (Name.m_sValue.Length == 0)
				Name.ValidateRequired();

			// Only Territory_Id, Name and LastApplied_Date are copied back; each FieldPublicEqual call can
			// set changed to true when the values differ.
			changed = false;
			// When updating, an id of 0 means there is no stored record, so it returns false with
			// changed left false; when creating, the id is not copied at all.
			if (!creating)
			{
				if (0 == TerritoryId.m_iValue)
					return false;
				if (FieldPublicEqual(iTerritory.Territory_Id, TerritoryId.m_iValue, ref changed))
					iTerritory.Territory_Id = TerritoryId.m_iValue;
			}

			if (FieldPublicEqual(iTerritory.Name, Name.m_sValue, ref changed))
				iTerritory.Name = Name.m_sValue;

            // Uses the checked Value of the date, unlike the ValueNoCheck path used when loading.
            if (FieldPublicEqual(iTerritory.LastApplied_Date, LastApplyDate.Value, ref changed))
                iTerritory.LastApplied_Date = LastApplyDate.Value;

			return true;
		}

		internal void loadCurrentValues()
		{
			m_key.ObjectName = "Territory";
			m_key.Value = TerritoryId.ToString();
		}

		internal void SaveKeyToObject(ref BridaTix.ITerritory objTerr)
		{
			// Round-trips m_key through its string form, so the same parsing and object-name check
			// as LoadKeyFromString apply.
			LoadKeyFromString(ref objTerr, m_key.ToString());
		}

		internal static void LoadKeyFromString(ref BridaTix.ITerritory objTerr
											   , string sKey)
		{
			// Parse the key and make sure the table name is right
			MxKey tmpKey = new MxKey(sKey);
			// The id is written only when positive, so a key with value 0 leaves objTerr's
			// existing id unchanged; a value that is not an integer makes the conversion throw.
			if (tmpKey.IsForObject("Territory"))
			{
				int terrtID = Convert.ToInt32(tmpKey.Value);
				if (terrtID > 0)
				{
					objTerr.Territory_Id = terrtID;
				}

			}
			else
			{
				throw new MxKeyTypeException(sKey);
			}
		}

		/// <summary>
		/// Unlike LoadKeyFromString, any parsed id, including 0 or a negative one, is stored; a key
		/// for another object throws MxKeyTypeException before the id changes.
		/// </summary>
		public override void ResetKey(string sKey)
		{
			MxKey tmpKey = new MxKey(sKey);
			if (tmpKey.IsForObject("Territory"))
			{
				int terrtId = Convert.ToInt32(tmpKey.Value);
				TerritoryId.m_iValue = terrtId;
			}
			else
			{
				throw new MxKeyTypeException(sKey);
			}

			loadCurrentValues();
		}


		/// <summary>
		/// Unrecognised codes map to "Unknown"; the chosen word is then looked up in the
		/// TerritoryStatus resources of this assembly. Codes "1" and "0" give "Active" and
		/// "Stopped" here but "Running" and "Paused" in GetTerritoryStatusString.
		/// </summary>
		public string GetTerritoryStatusDisplayValue(string territoryStatusFieldValue)
		{
			string displayValue = "Unknown";
			switch (territoryStatusFieldValue)
			{
				case "2":
					displayValue = "Listed";
					break;
				case "1":
					displayValue = "Active";
					break;
				case "0":
					displayValue = "Stopped";
					break;
				case "-1":
					displayValue = "Error";
					break;
				case "3":
					displayValue = "Completed";
					break;
			}
			ResourceManager resourceManager = new ResourceManager("TerritoryStatus", this.GetType().Assembly);
			return GetStringValue(resourceManager, displayValue);
		}

		/// <summary>
		/// Returns the untranslated word, or an empty string for any unlisted code, without a
		/// resource lookup.
		/// </summary>
		public static string GetTerritoryStatusString(string territoryStatusFieldValue)
		{
			string territoryStatusString;
			switch (territoryStatusFieldValue)
			{
				case "2":
					territoryStatusString = "Listed";
					break;
				case "1":
					territoryStatusString = "Running";
					break;
				case "0":
					territoryStatusString = "Paused";
					break;
				case "-1":
					territoryStatusString = "Error";
					break;
				case "3":
					territoryStatusString = "Completed";
					break;
				default:
					territoryStatusString = "";
					break;
			}

			return territoryStatusString;
		}

		/// <summary>
		/// A null or empty key gives 0, a key for another object throws MxKeyTypeException, and a
		/// value that does not parse also gives 0.
		/// </summary>
		public static int ConvertToTerritoryId(string territoryKey)
		{
			int territoryId = 0;
			if ((territoryKey != null) && (territoryKey.Length > 0))
			{
				MxKey tk;
				tk = new MxKey(territoryKey);
				if (tk.IsForObject("Territory"))
					{
						try
						{
							territoryId = Int32.Parse(tk.Value);
						}
						catch (Exception)
						{
							territoryId = 0;
						}
						tk.Dispose();
					}
				else
				{
					throw new MxKeyTypeException(territoryKey);
				}
			}
			return territoryId;
		}

		/// <summary>
		/// Ids of 0 or below give an empty string; for example, 42 gives the string form of a key
		/// with object name "Territory" and value "42".
		/// </summary>
		public static string ConvertToTerritoryKey(int territoryId)
		{
			string territoryKey = "";
			if (territoryId > 0)
			{				
				MxKey tk;
				tk = new MxKey();
				tk.ObjectName = "Territory";
				tk.Value = Convert.ToString(territoryId);
				territoryKey = tk.ToString();
				tk.Dispose();
			}
			return territoryKey;
		}

		#endregion Public Methods


		///	-	Overrides the IDisposable Dispose method.
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The finally block makes sure the base class releases its resources even if cleanup
			// throws.
			if (disposing)
			{
				try
				{
					cleanup();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void cleanup()
		{
		}
	}
	#endregion Territory

	#region TerritoryList
	[Serializable]
	public class TerritoryList : CollectionBase, IDisposable
	{
		#region Constructors/Destructors
        
		public TerritoryList()
		{
		}
	
		#endregion Constructors/Destructors

		private void cleanup()
		{
		}

		public int Add(Territory pTerritory)
		{
			// Returns the index at which the territory was stored.
			return List.Add(pTerritory);
		}
	
		/// <summary>
		/// Valid indexes run from 0 to Count - 1; with Count 3, index 3 or -1 throws
		/// OverflowException.
		/// </summary>
		public void Remove(int iIndex)
		{
			// Check to see if there is a Territory at the supplied index.
			if (iIndex > Count - 1 || iIndex < 0)
				throw(new System.OverflowException("Index was out of range."));
			else
				List.RemoveAt(iIndex);
		}

		/// <summary>
		/// Insert a Territory inside the list.
		/// </summary>
		public void Insert(int index, Territory value)
		{
			List.Insert(index, value);
		}

		public void SetItem(int index, Territory value)
		{
			List[index] = value;
		}

		/// <summary>
		/// Linear search that returns the first territory whose key string compares equal to sKey;
		/// if nothing matches, including on an empty list, it throws MxFindObjectException instead
		/// of returning null.
		/// </summary>
		public Territory GetItem(string sKey)
		{
			for (int j = 0; j < List.Count; j++)
			{
				Territory anItem = List[j] as Territory;
				string cmpKey = anItem.m_key.ToString();
				if (cmpKey.CompareTo(sKey) == 0)
					return anItem;
			}

			throw new MxFindObjectException(sKey);
		}

		/// <summary>
		/// Same search and failure behaviour as GetItem.
		/// </summary>
		public Territory this[string sKey]
		{
			get
			{
				for (int j = 0; j < List.Count; j++)
				{
					Territory anItem = List[j] as Territory;
					string cmpKey = anItem.m_key.ToString();
					if (cmpKey.CompareTo(sKey) == 0)
						return anItem;
				}

				throw new MxFindObjectException(sKey);
			}
		}

		/// <summary>
		/// Get an Territory inside the list.
		/// </summary>
		public Territory this[int index]
		{
			// The cast yields null, not an exception, for an entry that is not a Territory.
			get { return List[index] as Territory; }
			set { List[index] = value; }
		}


		#region Implementation of IDisposable
		///	-	Dispose IDisposable implementation
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				cleanup();
			}
		}

		public void Dispose()
		{
			// Suppresses finalization after disposal; the class declares no finalizer of its own.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

	}
	#endregion TerritoryList
}
