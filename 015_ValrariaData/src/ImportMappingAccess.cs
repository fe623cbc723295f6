/*
 * Keeps the import mapping of a search catalog in a row of a shared Misc COM object, found by
 * Table_Id set to the catalog table id and Type_Id set to the catalog id. SetImportMapping reads
 * the current row through GetImportMapping, then chooses to insert, update or delete through the
 * internal methods. Each of those methods clears the one Misc object before building a filter or
 * row. Any COMException raised inside them is rethrown as MxMaAccessComException carrying the COM
 * error text.
 */
using BridaTix;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	public class ImportMappingAccess : MxAbAccess
	{
		#region Private Members
		/// <summary>
		/// Created in the constructor and reused by every method here; each operation calls Clear
		/// on it before building a new filter or row, and Dispose releases it.
		/// </summary>
		private BridaTix.IMisc m_maaMisc;
		#endregion

		#region Private Methods
		internal void InsertImportMapping(ImportMapping objectData)
		{
			try
			{
				m_maaMisc.Clear();
				bool bDummyPropsSet=false;
				// The true argument marks a new object; the properties flag is not read afterwards
				// because an insert writes the row regardless.
				if(objectData.CopyToObject(m_maaMisc, true, ref bDummyPropsSet)==false)
					throw new MxSaveObjectPropsException();
				if(m_maaMisc.Insert()==false)
					throw new MxMaAccessInsertException(StringLookup.coe(125887));
				// Reads the inserted row back so the object reflects the row as stored.
				objectData.GetDataFrom(m_maaMisc);
			}
			catch(COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		internal void UpdateImportMapping(ImportMapping objectData)
		{
			try
			{
				m_maaMisc.Clear();
				// The key columns become the search filter, and Select(1) then positions on the
				// matching row.
				objectData.GetKeyColumns(ref m_maaMisc);
				if(m_maaMisc.Select(1)==true)
				{
					bool bPropertiesSet=false;
					if(objectData.CopyToObject(m_maaMisc, false, ref bPropertiesSet)==false)
						throw new MxSaveObjectPropsException();
					// CopyToObject reports through bPropertiesSet whether any column was assigned;
					// when none was, no Update is sent and the object is not reread.
					if(bPropertiesSet)
					{
						if(m_maaMisc.Update()==false)
							throw new MxMaAccessUpdateException(StringLookup.coe(125814));
						else
							objectData.GetDataFrom(m_maaMisc);
					}

					m_maaMisc.EndSelect();
				}
				else
					throw new MxFindObjectException();
			}
			catch(COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		internal void DeleteImportMapping(string sKey)
		{
			try
			{
				bool bIsImportMappingKey=false;
				using(MxKey key=new MxKey(sKey))
				{
					// The key passes if it names either of the two object types returned by these
					// lookups; any other key is rejected before the Misc object is touched.
					bIsImportMappingKey=key.IsForObject(StringLookup.coe(76502)) || key.IsForObject(StringLookup.coe(76516));
				}
				if(bIsImportMappingKey==false)
					throw new MxKeyTypeException(sKey);

				m_maaMisc.Clear();
				ImportMapping.GetKeyColumns(ref m_maaMisc, sKey);
				if(m_maaMisc.Select(1)==true)
				{
					if(m_maaMisc.Delete()==false)
						throw new MxMaAccessDeleteException();
					m_maaMisc.EndSelect();
				}
				else
					throw new MxFindObjectException();
			}
			catch(COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}
		#endregion

		#region Constructor/Destructor
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				try
				{
					// Releases the Misc object first; the finally makes base cleanup run even if
					// that release throws.
					Dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}

		public ImportMappingAccess(BridaTix.IMaHost maHost, string loginString)
			: base()
		{
			// bSucceeded stays false if InitAbFields or CreateObject throws, and the finally then
			// disposes the base so a half-built object does not keep its resources.
			bool bSucceeded=false;
			try
			{
				base.InitAbFields(ref maHost, loginString);
				m_maaMisc=maHost.CreateObject("Misc", loginString) as BridaTix.IMisc;
				bSucceeded=true;
			}
			finally
			{
				if(bSucceeded==false)
					base.Dispose(true);
			}
		}
		#endregion

		private void Dispose()
		{
			m_maaMisc.Clear();
			MxAccess.ReleaseComObject(m_maaMisc);
		}

		#region Get & Set
		public ImportMapping GetImportMapping(SearchCatalog sc)
		{
			ImportMapping mapping;
			try
			{
				m_maaMisc.Clear();
				// The filter pairs the catalog table id with the catalog id, the same pair
				// SetImportMapping stamps on a new mapping before inserting it.
				m_maaMisc.Table_Id=(int) eMxTableId.eMxTableId_Cat;
				m_maaMisc.Type_Id=sc.m_SearchCatalogId.m_iValue;

				// When no row matches, null is returned rather than an exception, and
				// SetImportMapping reads that as no existing mapping.
				if(m_maaMisc.Select(1)==true)
				{
					mapping=new ImportMapping();
					mapping.GetDataFrom(m_maaMisc);
					m_maaMisc.EndSelect();
				}
				else
					mapping=null;
			}
			catch(COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}

			return mapping;
		}

		public void SetImportMapping(ImportMapping mapping, SearchCatalog sc)
		{
			// No old row and a non-null mapping inserts; an old row and a null mapping deletes it
			// by its key; both present copies Data and Owner onto the old object and updates it;
			// neither present does nothing.
			ImportMapping oldMapping=GetImportMapping(sc);

			if(oldMapping==null)
			{
				if(mapping!=null)
				{
					mapping.Table_Id.m_iValue=(int) eMxTableId.eMxTableId_Cat;
					mapping.Type_Id.m_iValue=sc.m_SearchCatalogId.m_iValue;
					InsertImportMapping(mapping);
				}
			}
			else if(null==mapping)
				DeleteImportMapping(oldMapping.m_key.ToString());
			else
			{
				// Only Data and Owner are carried over, so the stored table and type ids stay as
				// they are and any ids on the passed mapping are ignored.
				oldMapping.Data.m_sValue=mapping.Data.m_sValue;
				oldMapping.Owner.m_sValue=mapping.Owner.m_sValue;
				UpdateImportMapping(oldMapping);
			}
		}
		#endregion
	}
}
