using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Reads and writes saved searches (search catalogs). A catalog is one row of the server's
	/// search catalog table; its search string is stored as that catalog's item rows, one per
	/// native record that SearchCatalogStringParser makes of the string, in ItemNo order, and is
	/// rebuilt from them when read.
	/// </summary>
	public class SearchCatalogAccess : MxAbAccess
	{
		private ISearchCatalog maAccessObj;
		private ISearchCatalogItems maAccessItemsObj;

		/// <summary>When true, a read "like" value gets a trailing wildcard, as the user typed it.</summary>
		public bool bAppendWildCards = true;

		public SearchCatalogAccess(IMaHost pMaHost, string sLoginString)
		{
			bool success = false;
			try
			{
				InitAbFields(ref pMaHost, sLoginString);
				maAccessObj = pMaHost.CreateObject("MaAccessBO.cSearchCatalog", sLoginString) as ISearchCatalog;
				maAccessItemsObj = pMaHost.CreateObject("MaAccessBO.cSearchCatalogItems", sLoginString) as ISearchCatalogItems;
				success = true;
			}
			finally
			{
				if (!success)
					base.Dispose(true);
			}
		}

		public SearchCatalogList ReadList(string sSearchString)
		{
			return ReadList(sSearchString, 0);
		}

		public SearchCatalogList ReadList(string sSearchString, int iMaxRecords)
		{
			SearchCatalogList list = new SearchCatalogList();
			try
			{
				maAccessObj.Clear();
				if (!string.IsNullOrEmpty(sSearchString))
				{
					using (SearchCatalogSearchString srch = new SearchCatalogSearchString(m_pMaHost, m_sLoginString, sSearchString))
					{
						srch.SetFilters(ref maAccessObj);
					}
				}
				if (maAccessObj.Select(iMaxRecords))
				{
					do
					{
						SearchCatalog catalog = new SearchCatalog();
						catalog.LoadFromRecord(maAccessObj);
						list.Add(catalog);
					} while (maAccessObj.GetNext());
					maAccessObj.EndSelect();
				}
			}
			catch (COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			return list;
		}

		/// <summary>The key of the catalog of this name, or "" when there is none.</summary>
		public string ReadSearchCatalogKey(string sName)
		{
			foreach (SearchCatalog catalog in ReadList("", 0))
			{
				if (string.Equals(catalog.Name.m_sValue, sName, StringComparison.OrdinalIgnoreCase))
					return catalog.m_key.ToString();
			}
			return "";
		}

		/// <summary>Adds the catalog; it then holds the id and key the server gave it.</summary>
		public void Insert(SearchCatalog pCatalog)
		{
			try
			{
				bool changed = false;
				maAccessObj.Clear();
				if (!pCatalog.SaveToRecord(maAccessObj, true, ref changed))
					throw new MxSaveObjectPropsException();
				if (!maAccessObj.Insert())
					throw new MxMaAccessInsertException(maAccessObj.GetLastEventDesc());
				pCatalog.LoadFromRecord(maAccessObj);
			}
			catch (COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void Update(SearchCatalog pCatalog)
		{
			string sKey = pCatalog.m_key.ToString();
			try
			{
				maAccessObj.Clear();
				SearchCatalog.ApplyKeyToRecord(ref maAccessObj, sKey);
				if (!maAccessObj.Select(1))
					throw new MxFindObjectException(sKey);
				bool changed = false;
				bool saved = pCatalog.SaveToRecord(maAccessObj, false, ref changed);
				if (saved && changed && !maAccessObj.Update())
				{
					maAccessObj.EndSelect();
					throw new MxMaAccessUpdateException(maAccessObj.GetLastEventDesc());
				}
				maAccessObj.EndSelect();
				if (!saved)
					throw new MxSaveObjectPropsException();
			}
			catch (COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void Delete(SearchCatalog pCatalog)
		{
			Delete(pCatalog.m_key.ToString());
		}

		/// <summary>Deletes the catalog and its search string.</summary>
		public void Delete(string sKey)
		{
			try
			{
				maAccessObj.Clear();
				SearchCatalog.ApplyKeyToRecord(ref maAccessObj, sKey);
				if (!maAccessObj.Select(1))
					throw new MxFindObjectException(sKey);
				DeleteItems(maAccessObj.Catalog_Id);
				bool deleted = maAccessObj.Delete();
				maAccessObj.EndSelect();
				if (!deleted)
					throw new MxMaAccessComException(maAccessObj.GetLastEventDesc());
			}
			catch (COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void SetSearchString(SearchCatalog pCatalog, string sSearchString)
		{
			SetSearchString(pCatalog.m_key.ToString(), sSearchString);
		}

		/// <summary>Stores the search string of the catalog, read for the catalog's own record type.</summary>
		public void SetSearchString(string sKey, string sSearchString)
		{
			SetSearchStringForObjectType(sKey, sSearchString, ObjectTypeOfKey(sKey));
		}

		/// <summary>Stores the search string of the catalog, its fields read as fields of the given record type.</summary>
		public void SetSearchStringForObjectType(string sKey, string sSearchString, int iObjectType)
		{
			int catalogId = SearchCatalog.ConvertToId(sKey);
			SearchCatalogNativeRecordList records;
			using (SearchCatalogStringParser parser = new SearchCatalogStringParser(m_pMaHost, m_sLoginString, sSearchString))
			{
				parser.searchCatalogAccess = this;
				parser.objectType = iObjectType;
				parser.SetFilters(ref maAccessObj);
				records = parser.nativeRecords ?? new SearchCatalogNativeRecordList();
			}
			try
			{
				DeleteItems(catalogId);
				int itemNo = 0;
				foreach (SearchCatalogNativeRecord record in records)
				{
					maAccessItemsObj.Clear();
					maAccessItemsObj.Catalog_Id = catalogId;
					maAccessItemsObj.ItemNo = ++itemNo;
					maAccessItemsObj.Type = record.Type;
					maAccessItemsObj.Type_Id = record.TypeId;
					maAccessItemsObj.Code_Id = record.CodeId;
					maAccessItemsObj.NotFlag = record.NotFlag;
					maAccessItemsObj.Style_Id = record.StyleId;
					maAccessItemsObj.StartValue = record.StartValue;
					maAccessItemsObj.EndValue = record.EndValue;
					maAccessItemsObj.StartValueAge = record.StartValueAge;
					maAccessItemsObj.EndValueAge = record.EndValueAge;
					if (!maAccessItemsObj.Insert())
						throw new MxMaAccessInsertException(maAccessItemsObj.GetLastEventDesc());
				}
			}
			catch (COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		/// <summary>The catalog's search string, its fields named as fields of the catalog's own record type.</summary>
		public string ReadSearchString(string sKey)
		{
			return ReadSearchStringForObjectType(sKey, ObjectTypeOfKey(sKey));
		}

		/// <summary>
		/// The search string to run for the catalog. The entry type, status and lead settings held
		/// in the catalog's property flags are not added to it.
		/// </summary>
		public string ReadFullSearchString(string sKey)
		{
			return ReadSearchString(sKey);
		}

		/// <summary>Rebuilds the catalog's search string from its item rows; "" when it has none.</summary>
		public string ReadSearchStringForObjectType(string sKey, int iObjectType)
		{
			List<SearchCatalogNativeRecord> records = ReadItems(SearchCatalog.ConvertToId(sKey));
			// Each open group collects its terms; an item of type 3 opens an AND group, 4 an OR
			// group, 5 closes the last one opened.
			Stack<List<string>> groups = new Stack<List<string>>();
			Stack<bool> groupIsAnd = new Stack<bool>();
			groups.Push(new List<string>());
			foreach (SearchCatalogNativeRecord record in records)
			{
				switch (record.Type)
				{
					case 3:
					case 4:
						groups.Push(new List<string>());
						groupIsAnd.Push(record.Type == 3);
						break;
					case 5:
						if (groupIsAnd.Count == 0)
							throw new MxProcessSearchStringException(sKey);
						string[] parts = groups.Pop().ToArray();
						groups.Peek().Add(groupIsAnd.Pop() ? MxSearchString.MakeAND(parts) : MxSearchString.MakeOR(parts));
						break;
					case 1:
					case 8:
						groups.Peek().Add(MakeUdfTerm(record));
						break;
					case 6:
					case 7:
						groups.Peek().Add(MakeFieldTerm(record, iObjectType));
						break;
				}
			}
			List<string> top = groups.Pop();
			if (groups.Count != 0)
				throw new MxProcessSearchStringException(sKey);
			return top.Count == 0 ? "" : MxSearchString.MakeAND(top.ToArray());
		}

		/// <summary>
		/// The server's id of a field of a record type, from the field definitions of that type;
		/// throws for a field it has none for.
		/// </summary>
		public int GetMaAccessInfo(string sFriendlyField, int iObjectType)
		{
			foreach (MxFieldDef fieldDef in FieldDefinitions(iObjectType))
			{
				if (fieldDef.FieldName == sFriendlyField)
					return fieldDef.FieldId;
			}
			throw new MxVerifyFieldSearchStringException("Unknown field in search catalog. " + sFriendlyField);
		}

		private string GetFriendlyField(int iFieldId, int iObjectType)
		{
			foreach (MxFieldDef fieldDef in FieldDefinitions(iObjectType))
			{
				if (fieldDef.FieldId == iFieldId)
					return fieldDef.FieldName;
			}
			throw new MxVerifyFieldSearchStringException("Unknown field in search catalog. " + iFieldId);
		}

		/// <summary>Address-book catalogs search the fields of contacts and companies; other types have no field list.</summary>
		private List<MxFieldDef> FieldDefinitions(int iObjectType)
		{
			List<MxFieldDef> fields = new List<MxFieldDef>();
			if (iObjectType == SearchCatalog.CatalogTypeAbEntry)
			{
				fields.AddRange(MxFieldDef.ComposeFieldList(MxAbEntityType.MXABENTITYCONTACT, null, null));
				fields.AddRange(MxFieldDef.ComposeFieldList(MxAbEntityType.MXABENTITYCOMPANY, null, null));
			}
			return fields;
		}

		private string LikeValue(string sStored)
		{
			string s = sStored.Replace("%", "*");
			return bAppendWildCards && s != MxSearchString.NoValueAssignedCode ? s + "*" : s;
		}

		private string MakeFieldTerm(SearchCatalogNativeRecord record, int iObjectType)
		{
			string field = GetFriendlyField(record.TypeId, iObjectType);
			bool neg = record.NotFlag != 0;
			if (record.EndValue.Length > 0 && record.EndValue != MxSearchString.NoValueAssignedCode)
				return neg ? MxSearchString.MakeNRANGE(field, record.StartValue, record.EndValue) : MxSearchString.MakeRANGE(field, record.StartValue, record.EndValue);
			// The parser keeps the value of field 6843 as the code id.
			string value = record.TypeId == 6843 ? Convert.ToString(record.CodeId) : LikeValue(record.StartValue);
			return neg ? MxSearchString.MakeNLIKE(field, value) : MxSearchString.MakeLIKE(field, value);
		}

		private string MakeUdfTerm(SearchCatalogNativeRecord record)
		{
			MxKey key = new MxKey();
			key.ObjectName = "UDF";
			key.Value = Convert.ToString(record.TypeId) + MxKey.DELIM + Convert.ToString(record.StyleId);
			string field = key.ToString();
			bool neg = record.NotFlag != 0;
			// A range on an age style keeps its bounds in the age slots; an age range keeps its
			// search value in the first age slot and its dates in the value slots.
			if (record.EndValueAge.Length > 0)
				return neg ? MxSearchString.MakeNRANGE(field, record.StartValueAge, record.EndValueAge) : MxSearchString.MakeRANGE(field, record.StartValueAge, record.EndValueAge);
			if (record.StartValueAge.Length > 0)
				return neg ? MxSearchString.MakeNAGERANGE(field, record.StartValueAge, record.StartValue, record.EndValue) : MxSearchString.MakeAGERANGE(field, record.StartValueAge, record.StartValue, record.EndValue);
			if (record.EndValue.Length > 0 && record.EndValue != MxSearchString.NoValueAssignedCode)
				return neg ? MxSearchString.MakeNRANGE(field, record.StartValue, record.EndValue) : MxSearchString.MakeRANGE(field, record.StartValue, record.EndValue);
			if (record.CodeId != 0)
				return neg ? MxSearchString.MakeNEQ(field, Convert.ToString(record.CodeId)) : MxSearchString.MakeEQ(field, Convert.ToString(record.CodeId));
			return neg ? MxSearchString.MakeNLIKE(field, LikeValue(record.StartValue)) : MxSearchString.MakeLIKE(field, LikeValue(record.StartValue));
		}

		/// <summary>The record type a catalog key names in its second part.</summary>
		private static int ObjectTypeOfKey(string sKey)
		{
			SearchCatalog.ConvertToId(sKey);
			return Convert.ToInt32(new MxKey(sKey).Value2);
		}

		private List<SearchCatalogNativeRecord> ReadItems(int iCatalogId)
		{
			List<SearchCatalogNativeRecord> records = new List<SearchCatalogNativeRecord>();
			List<int> order = new List<int>();
			try
			{
				maAccessItemsObj.Clear();
				maAccessItemsObj.Catalog_Id = iCatalogId;
				if (maAccessItemsObj.Select(0))
				{
					do
					{
						SearchCatalogNativeRecord record = new SearchCatalogNativeRecord();
						record.CatalogId = maAccessItemsObj.Catalog_Id;
						record.Type = maAccessItemsObj.Type;
						record.TypeId = maAccessItemsObj.Type_Id;
						record.CodeId = maAccessItemsObj.Code_Id;
						record.NotFlag = maAccessItemsObj.NotFlag;
						record.StyleId = maAccessItemsObj.Style_Id;
						record.StartValue = maAccessItemsObj.StartValue ?? "";
						record.EndValue = maAccessItemsObj.EndValue ?? "";
						record.StartValueAge = maAccessItemsObj.StartValueAge ?? "";
						record.EndValueAge = maAccessItemsObj.EndValueAge ?? "";
						order.Add(maAccessItemsObj.ItemNo);
						records.Add(record);
					} while (maAccessItemsObj.GetNext());
					maAccessItemsObj.EndSelect();
				}
			}
			catch (COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			SearchCatalogNativeRecord[] sorted = records.ToArray();
			Array.Sort(order.ToArray(), sorted);
			return new List<SearchCatalogNativeRecord>(sorted);
		}

		private void DeleteItems(int iCatalogId)
		{
			maAccessItemsObj.Clear();
			maAccessItemsObj.Catalog_Id = iCatalogId;
			if (maAccessItemsObj.Select(0))
			{
				do
				{
					maAccessItemsObj.Delete();
				} while (maAccessItemsObj.GetNext());
				maAccessItemsObj.EndSelect();
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					MxAccess.ReleaseComObject(maAccessItemsObj);
					MxAccess.ReleaseComObject(maAccessObj);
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
	}
}
