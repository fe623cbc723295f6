/*
 * Reads and writes the web form mapping of a search catalog through one shared Misc COM object,
 * filtering rows by the web form mapping table id and the catalog id. SetWebFormMapping fetches
 * the current row with GetWebFormMapping, then inserts, updates or deletes through the internal
 * methods. Those methods rely on WebFormMapping to copy fields and to build key filters. Each
 * operation clears the Misc object first, and COM errors are rethrown as MxMaAccessComException
 * with the COM error text.
 */
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
	public class WebFormMappingAccess : MxAbAccess
	{
		/// <summary>
		/// Created in the constructor, cleared at the start of every operation and released by
		/// Dispose; all methods on one instance share it.
		/// </summary>
		private BridaTix.IMisc m_maaMisc;

		#region Private Methods
		internal void InsertWebFormMapping(WebFormMapping objectData)
		{
			try
			{
				m_maaMisc.Clear();
				bool bDummyPropsSet=false;
				// The properties flag is ignored on insert since the whole row is written.
				if(objectData.WriteToMisc(m_maaMisc, true, ref bDummyPropsSet)==false)
					throw new MxSaveObjectPropsException();
				if(m_maaMisc.Insert()==false)
					throw new MxMaAccessInsertException("MISC");
				// ReadFromMisc refreshes the object and its key from the stored row.
				objectData.ReadFromMisc(m_maaMisc);
			}
			catch(COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		internal void UpdateWebFormMapping(WebFormMapping objectData)
		{
			try
			{
				m_maaMisc.Clear();
				// The object's key becomes a sub filter on the two ids before Select(1) looks for
				// the row.
				objectData.ApplyKeyToMisc(ref m_maaMisc);
				if(m_maaMisc.Select(1)==true)
				{
					bool bPropertiesSet=false;
					if(objectData.WriteToMisc(m_maaMisc, false, ref bPropertiesSet)==false)
						throw new MxSaveObjectPropsException();
					// When WriteToMisc assigned no column, no Update is sent and the object is not
					// reread.
					if(bPropertiesSet)
					{
						if(m_maaMisc.Update()==false)
							throw new MxMaAccessUpdateException("MISC");
						else
							objectData.ReadFromMisc(m_maaMisc);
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

		internal void DeleteWebFormMapping(string sKey)
		{
			try
			{
				bool bIsWebFormMappingKey=false;
				using(MxKey key=new MxKey(sKey))
				{
					// Only WebFormMapping keys are accepted; other keys fail here before any COM
					// call.
					bIsWebFormMappingKey=key.IsForObject("WebFormMapping");
				}
				if(bIsWebFormMappingKey==false)
					throw new MxKeyTypeException(sKey);

				m_maaMisc.Clear();
				WebFormMapping.SetMiscFromKey(ref m_maaMisc, sKey);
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
					// Releases the Misc object; the finally runs base cleanup even if that throws.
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

		public WebFormMappingAccess(BridaTix.IMaHost maHost, string loginString)
			: base()
		{
			// If InitAbFields or CreateObject throws, the base is disposed before the exception
			// leaves the constructor.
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
		public WebFormMapping GetWebFormMapping(SearchCatalog sc)
		{
			WebFormMapping oMapping;
			try
			{
				m_maaMisc.Clear();
				m_maaMisc.Table_Id=(int) eMxTableId.eMxTableId_WebFormMapping;
				m_maaMisc.Type_Id=sc.m_SearchCatalogId.m_iValue;

				// No matching row yields null, which SetWebFormMapping treats as no mapping.
				if(m_maaMisc.Select(1)==true)
				{
					oMapping=new WebFormMapping();
					oMapping.ReadFromMisc(m_maaMisc);
					m_maaMisc.EndSelect();
				}
				else
					oMapping=null;
			}
			catch(COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}

			return oMapping;
		}

		public void SetWebFormMapping(WebFormMapping mapping, SearchCatalog sc)
		{
			// No old row and a non-null mapping inserts it with ids stamped from the catalog; an
			// old row and a null mapping deletes it; both present copies Data and Owner onto the
			// old object and updates it, keeping its ids; neither present does nothing.
			WebFormMapping oldMapping=GetWebFormMapping(sc);

			if(oldMapping==null)
			{
				if(mapping!=null)
				{
					mapping.Table_Id.m_iValue=(int) eMxTableId.eMxTableId_WebFormMapping;
					mapping.Type_Id.m_iValue=sc.m_SearchCatalogId.m_iValue;
					InsertWebFormMapping(mapping);
				}
			}
			else if(null==mapping)
				DeleteWebFormMapping(oldMapping.m_key.ToString());
			else
			{
				oldMapping.Data.m_sValue=mapping.Data.m_sValue;
				oldMapping.Owner.m_sValue=mapping.Owner.m_sValue;
				UpdateWebFormMapping(oldMapping);
			}
		}
		#endregion
	}
}
