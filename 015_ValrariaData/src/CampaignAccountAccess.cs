using System;
using System.Xml.Serialization;
using BridaTix;
using System.Runtime.InteropServices;



namespace Valraria.Data
{
	///<summary>
	///<para>Data access helper class for the 'CampaignAccount' business object.</para>
	///</summary>
	public class CampaignAccountAccess : MxAbAccess
	{
		/// <summary>
		/// Holds the COM campaign-account access object; it is released only through Dispose, so
		/// every path that creates it must end in Dispose.
		/// </summary>
		private BridaTix.ICampaignAccounts	maAccessObj;


		/// <summary>
		/// Runs InitAbFields before creating the campaign-account object; if either step throws,
		/// the finally block disposes the base so no half-built COM objects stay alive.
		/// </summary>
		public CampaignAccountAccess(BridaTix.IMaHost pMaHost, String sLoginString): base()
		{
			bool bOkToDispose = false;

			try
			{
				// Non-standard construction - the helper class wraps two
				// separate objects.

				// 1) Initialize the contact aspect of the helper.
				this.InitAbFields(ref pMaHost, sLoginString);

				// 2) Initialize the CampaignAccount aspect of the the helper.
				maAccessObj = pMaHost.CreateObject(MxCampaignAccount.CAMPAIGNACCOUNT_INTERFACE_NAME, sLoginString) as BridaTix.ICampaignAccounts;

				// Set only after both objects exist; anything thrown earlier leaves this false and
				// triggers the dispose below.
				bOkToDispose = true;
			}
			finally
			{
				if (false == bOkToDispose)
					base.Dispose(true);
			}
		}

		private void maReleaseRelease()
		{
			MxAccess.ReleaseComObject(maAccessObj);
		}


		/// <summary>
		/// Retrieve CampaignAccount list from Valraria.
		/// </summary>
		/// <param name="sSearchString">This search string defines a subset of the complete CampaignAccount collection.
		/// The CampaignAccount collection returned is the subset of available CampaignAccount records that meet all of the conditions expressed by
		/// the CampaignAccount search string. </param>
		/// <param name="iMaxRecords">Maximum number of records to be returned.</param>
		/// <returns></returns>
		public CampaignAccountList ReadList(String sSearchString, int iMaxRecords)
		{
			CampaignAccountList pCampaignAccountList = new CampaignAccountList();
			CampaignAccount pCampaignAccount;

			try
			{
				// Clears leftover filters and field values from the previous call, because the
				// same COM object is reused for every read, insert, update and delete.
				maAccessObj.Clear();

				// A null or empty search string applies no filter, so the select returns every
				// record up to iMaxRecords.
				if ((null != sSearchString) && (0 != sSearchString.Length))
					{
						CampaignAccountSearchString pCampaignAccountSearchString = new CampaignAccountSearchString(
						   m_pMaHost, m_sLoginString, sSearchString);
						pCampaignAccountSearchString.SetFilters(ref maAccessObj);
					}

				// The overloads below pass 0 here; the shown code gives 0 no special meaning of
				// its own.
				bool bFound = maAccessObj.Select(iMaxRecords);
				if (true == bFound)
				{
					while (true == bFound)
					{
						// Fill list with the key values of the found recs.
						pCampaignAccount = new CampaignAccount();
						// Copies host, login and field-label resources into the new item before
						// ComeFromCampaignAccountsObject fills its values.
						pCampaignAccount.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						// Records whose ComeFromCampaignAccountsObject returns false are skipped rather than failing
						// the whole read.
						if (true == pCampaignAccount.ComeFromCampaignAccountsObject(maAccessObj))
							pCampaignAccountList.Add(pCampaignAccount);

						bFound = maAccessObj.GetNext();
					}

					// Called only after a successful select; the no-records and error branches
					// never open a select that needs closing.
					maAccessObj.EndSelect();
				}
				else if (2007 == maAccessObj.GetLastEventCode())
				{
					// No records found. Leave the list empty.
				}
				else
					throw new MxMaAccessReadException(maAccessObj.GetLastEventDesc());

			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// Wraps COM failures so callers see one exception type; the original text survives
				// only as the string from ToString.
				throw new MxMaAccessComException(e.ToString());
			}

			return pCampaignAccountList;
		}

		/// <summary>
		/// Retrieve CampaignAccount list from Valraria.
		/// </summary>
		/// <param name="sSearchString">This search string defines a subset of the complete CampaignAccount collection.
		/// The CampaignAccount collection returned is the subset of available CampaignAccount records that meet all of the conditions expressed by
		/// the CampaignAccount search string.</param>
		/// <returns></returns>
		public CampaignAccountList ReadList(String sSearchString)
		{
			return ReadList(sSearchString, 0);
		}

		/// <summary>
		/// Retrieve CampaignAccount list from Valraria.
		/// </summary>
		/// <returns></returns>
		public CampaignAccountList ReadList()
		{
			// Same as ReadList(null) in effect: both skip the filter step.
			return ReadList("", 0);
		}


		/// <summary>
		/// Insert new CampaignAccount in Valraria.
		/// </summary>
		/// <param name="pCampaignAccount">The CampaignAccount object to insert in Valraria.</param>
		public void Insert(CampaignAccount pCampaignAccount)
		{
			try
			{
				maAccessObj.Clear();

				bool bIsPropValueValidForServer = false;

				// Insert mode does not demand an existing id; a false return means the object's
				// fields could not be written to the access object.
				if (true == pCampaignAccount.PopulateCampaignAccountsObject(maAccessObj, true, ref bIsPropValueValidForServer))
				{
					if (true == maAccessObj.Insert())
					{
						// Reads the record back so values set by the server, such as a new id,
						// reach the caller's object.
						pCampaignAccount.ComeFromCampaignAccountsObject(maAccessObj);
					}
					else
						throw new MxMaAccessInsertException(maAccessObj.GetLastEventDesc());
				}
				else
					throw new MxSaveObjectPropsException();
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		/// <summary>
		/// Update CampaignAccount in Valraria.
		/// </summary>
		/// <param name="pCampaignAccount">The CampaignAccount object to update in Valraria.</param>
		public void Update(CampaignAccount pCampaignAccount)
		{
			try
			{
				maAccessObj.Clear();
				// The key must be set and selected first, so the update applies to the located
				// record and not to whatever the object last held.
				pCampaignAccount.GenerateValrariaKey(ref maAccessObj);
				if (true == maAccessObj.Select(1))
				{
					bool bIsPropValueValidForServer = false;
					if (true == pCampaignAccount.PopulateCampaignAccountsObject(maAccessObj, false, ref bIsPropValueValidForServer))
					{
						// When nothing differs from the stored record, no update is sent and no
						// exception is thrown; the method returns silently.
						if(true == bIsPropValueValidForServer)
						{
							if (true == maAccessObj.Update())
							{
								pCampaignAccount.ComeFromCampaignAccountsObject(maAccessObj);
							}
							else
								throw new MxMaAccessUpdateException(maAccessObj.GetLastEventDesc());
						}
					}
					else
						throw new MxSaveObjectPropsException();
				}
				else
					throw new MxFindObjectException();
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		/// <summary>
		/// Delete CampaignAccount from Valraria.
		/// </summary>
		/// <param name="sKey">The key of the CampaignAccount object to delete from Valraria.</param>
		public void Delete(String sKey)
		{
			try
			{
				// Set the keys of the specified object, even if it does not exist
				// in the database, so we can test it.
				bool bIsForObject = false;
				// Only the key type is checked here; the key string must name a CampaignAccount or
				// the delete is refused before any COM call.
				using (MxKey pKey = new MxKey(sKey))
				{
					bIsForObject = pKey.IsForObject(MxCampaignAccount.CAMPAIGNACCOUNT_OBJECT_NAME);
				}

				if (false == bIsForObject)
					throw new MxKeyTypeException(sKey);

				maAccessObj.Clear();
				// Sets the key fields even when no such record exists, so the select below can
				// report a missing record as MxFindObjectException.
				CampaignAccount.GenerateValrariaKeyStatic(ref maAccessObj, sKey);

				bool bFound = maAccessObj.Select(1);
				if (true == bFound)
				{
					// If we found it, then delete it.

					if (false == maAccessObj.Delete())
						throw new MxMaAccessDeleteException();
				}
				else
					throw new MxFindObjectException();
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		/// <summary>
		/// Delete CampaignAccount from Valraria.
		/// </summary>
		/// <param name="pCampaignAccount">The CampaignAccount object to delete from Valraria.</param>
		public void Delete(CampaignAccount pCampaignAccount)
		{
			try
			{
				maAccessObj.Clear();
				pCampaignAccount.GenerateValrariaKey(ref maAccessObj);

				bool bFound = maAccessObj.Select(1);
				if (true == bFound)
				{
					// When we found the object in Valraria, delete it.
					if (false == maAccessObj.Delete())
						throw new MxMaAccessDeleteException();
				}
				else
					throw new MxFindObjectException();
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}


		/// <summary>
		/// Dispose of this access object and any resources held, including
		/// any native COM objects held. This method was added so code could
		/// force the clean up of native COM objects. This method must remain
		/// "protected" so no consumer can access it by mistake. Marshal.ReleaseComObject
		/// has it's own "Dispose" method of the same name. We don't want to
		/// "override" that by accident. So code which wishes to force the
		/// clean up of the native COM objects must cast this to type "IDisposable"
		/// and then call the dispose method.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The native object is released only on an explicit dispose; the finalizer path leaves
			// it to the base.
			if (true == disposing)
			{
				try
				{
					// Get rid of any native Valraria access objects.
					maReleaseRelease();
				}
				finally
				{
					// Do this after ours so any exceptions
					// raised from above are naturally tunneled through.
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}

	}
}
