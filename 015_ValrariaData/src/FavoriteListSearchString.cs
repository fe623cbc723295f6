/*
 * Turns a parsed search string into filter calls on a favorites access object. The caller passes
 * that object to SetFilters, which stores it and then runs the generic filter pass. That pass
 * calls back into the Do* overrides here, which write criteria, sub-filter groups and key lookups
 * onto the stored object. A related-to search first looks up the referenced record's data machine
 * id and sequence number. It then reads the matching favorites data rows and adds each row's type
 * to a sub-filter group. Every helper object created from the host is cleared and released before
 * returning.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using BridaTix;
using Valraria.Data;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	public class FavoriteListSearchString : MxSearchString
	{
		/// <summary>
		/// Set by SetFilters; every Do* override writes to it, so it must be assigned before
		/// filtering starts.
		/// </summary>
		protected IFavorites maAccessObj = null;

		public FavoriteListSearchString(IMaHost pMaHost, String sLoginString, String s)
		{
			// If initialisation fails, the partly built object is disposed before the exception is
			// rethrown.
			try
			{
				maHost = pMaHost;
				loginString = sLoginString;
				InitString(s);
			}
			catch (Exception)
			{
				Dispose();
				throw;
			}
		}

		public FavoriteListSearchString()
		{
			try
			{
				InitString("");
			}
			catch (Exception)
			{
				Dispose();
				throw;
			}
		}

		public void SetFilters(ref IFavorites pMaAccessObj)
		{
			// This must be stored first, because SetFiltersGeneric calls the overrides that
			// dereference it.
			maAccessObj = pMaAccessObj;
			SetFiltersGeneric();
		}

		protected override void DoKeyFilter(String sKeyValue)
		{
			FavoriteList.convertKeyToProeprties(ref maAccessObj, sKeyValue);
		}

		protected override void DoStartFilter(Int32 iType)
		{
			// An iType of 1 opens an AND group; any other value opens a non-AND group, and the
			// group is never negated.
			Byte bAnd = 1 == iType ? (Byte)1 : (Byte)0;
			maAccessObj.SubFilterStart(bAnd != 0, false);
		}

		protected override void DoEndFilter()
		{
			maAccessObj.SubFilterEnd();
		}

		protected override String VerifyField(String sField, Int32 iOpCode, ref MxFieldInfo fldInfo)
		{
			// Every field name is accepted unchanged, with no field metadata attached.
			fldInfo = null;
			return sField;
		}

		protected override void DoEqualFilter(String sFriendlyField, String sField, String sSearch, Boolean bNeg)
		{
			// A negated term on any field other than related-to throws before the switch is
			// reached.
			if (bNeg && 0 != sFriendlyField.CompareTo(MxKeywordFields.sFavListRelatedTo))
				throw new MxSupportedKeywordSearchStringException("Negation is only supported for the related-to keyword");

			switch (sFriendlyField)
			{
				case MxKeywordFields.sFavListType:
					Int32 i = 0;
					try
					{
						// Text that is not an integer becomes -1, so "abc" filters on Type_Id -1.
						i = Int32.Parse(sSearch);
					}
					catch (Exception)
					{
						i = -1;
					}
					maAccessObj.Type_Id = i;
					break;
				case MxKeywordFields.sFavListDescription:
					maAccessObj.Description = sSearch;
					break;
				case MxKeywordFields.sFavListRelatedTo:
					{
						Int32 t;
						Int32 d;
						Int32 o;
						o = -1;
						t = 0;
						d = 0;

						try
						{	// Check to see if the input is valid using the MxKey class.
							MxKey theMxKey = new MxKey(sSearch);

							// The object category code o is 0 for account, person, division or
							// user-defined keys, 1 for cases, 2 for opportunities and 3 for
							// activities; keys of any other type leave o at -1.
							if (theMxKey.IsForObject("Account") || theMxKey.IsForObject("Person") || theMxKey.IsForObject("Division") || theMxKey.IsForObject("UserDef"))
							{
								o = 0;
								GetDbIdSeqNo(sSearch, ref t, ref d);
							}
							else if (theMxKey.IsForObject(MxObjectNames.sCase))
							{
								o = 1;
								GetDbIdSeqNo(sSearch, ref t, ref d);
							}
							else if (theMxKey.IsForObject(MxObjectNames.sOpportunity))
							{
								o = 2;
								GetDbIdSeqNo(sSearch, ref t, ref d);
							}
							else if (theMxKey.IsForObject("Activity"))
							{
								o = 3;
								GetDbIdSeqNo(sSearch, ref t, ref d);
							}
						}
						catch (Exception)
						{
							// Parse or lookup errors are treated the same as an unresolved key.
							o = -1;
							t = 0;
							d = 0;
						}
						// If the related record could not be resolved, nothing can be found.
						if (-1 == o || 0 == t || 0 == d)
						{
							// An unresolved key is marked on the filter with 8239 instead of
							// throwing, so a bad key just gives an empty result.
							maAccessObj.Related_To = 8239;
							break;
						}
						IFavoritesData ia = maHost.CreateObject("MxFavData", loginString) as IFavoritesData;
						ia.Clear();
						ia.Data_Machine_Id_Ref = t;
						ia.Sequence_Number_Ref = d;
						if (ia.Select(0))
						{
							maAccessObj.Related_To = o;
							// Each matching row assigns its Type_Id inside one group opened with
							// the negation flag. The group is closed after the last row.
							maAccessObj.SubFilterStart(false, bNeg);
							do
							{
								maAccessObj.Type_Id = ia.Type_Id;
							} while (ia.GetNext());
							maAccessObj.SubFilterEnd();
							ia.EndSelect();
						}
						else if (2007 == ia.GetLastEventCode())
						{
							// When the lookup reports event code 2007, a negated term still
							// filters on the category code, while a plain term is marked
							// unresolved.
							if (bNeg)
								maAccessObj.Related_To = o;
							else
								maAccessObj.Related_To = 8239;
						}
						else
							maAccessObj.Related_To = 8239;

						ia.Clear();
						MxSearchString.ReleaseComObject(ia);
					}
					break;
				default:
					throw new MxVerifyFieldSearchStringException(MxKeywordFields.sFavListDataMachineId + " :" + sField);
			}
		}

		// Helper function to extract the data machine id and sequence number from a valraria key string.
		//
		protected void GetDbIdSeqNo(String sKey, ref Int32 iDataMachineId, ref Int32 iSeqNum)
		{
			// The outputs start at zero, so a key that matches nothing reports 0/0 to the caller.
			iDataMachineId = 0;
			iSeqNum = 0;

			MxKey theMxKey = new MxKey(sKey);

			if (theMxKey.IsForObject(MxObjectNames.sCase))
			{
				ICSCase ics = maHost.CreateObject(MxObjectNames.sCase, loginString) as ICSCase;
				ics.Clear();
				String sCaseId = theMxKey.Value1;
				if (0 < sCaseId.Length)
				{
					ics.Case_Id = sCaseId;
				}
				if (ics.Select(0))
				{
					iDataMachineId = ics.Data_Machine_Id;
					iSeqNum = ics.Sequence_Number;
					ics.EndSelect();
				}
				ics.Clear();
				Marshal.ReleaseComObject(ics);
			}
			else if (theMxKey.IsForObject(MxObjectNames.sOpportunity))
			{
				IOppSearcher ioppSearcher = maHost.CreateObject(MxObjectNames.sOppSearcher, loginString) as IOppSearcher;
				ioppSearcher.Clear();
				String sOppId = theMxKey.Value1;
				if (!String.IsNullOrEmpty(sOppId))
				{
					ioppSearcher.Opp_Id = sOppId;
				}
				if (ioppSearcher.Select(0))
				{
					iDataMachineId = ioppSearcher.Data_Machine_Id;
					iSeqNum = ioppSearcher.Sequence_Number;
					ioppSearcher.EndSelect();
				}
				ioppSearcher.Clear();
				Marshal.ReleaseComObject(ioppSearcher);
			}
			else if (theMxKey.IsForObject("Activity"))
			{
			}
			else
			{
				IAccount ia = maHost.CreateObject("MxAcct", loginString) as IAccount;
				ia.Clear();
				String sClientId = theMxKey.Value1;
				// Value2 must parse as an integer; otherwise this throws, and DoEqualFilter's
				// catch handles it.
				Int32 iContactNumber = Int32.Parse(theMxKey.Value2);
				if (0 < sClientId.Length)
				{
					// Client id and contact number are combined in one AND group, so both must
					// match.
					ia.SubFilterStart(true, false);
					ia.Client_Id = sClientId;
					ia.Contact_Number = iContactNumber;
					ia.SubFilterEnd();
				}

				if (ia.Select(0))
				{
					iDataMachineId = ia.Data_Machine_Id;
					iSeqNum = ia.Sequence_Number;
					ia.EndSelect();
				}
				else
				{
					iDataMachineId = 0;
					iSeqNum = 0;
				}
				ia.Clear();
				MxSearchString.ReleaseComObject(ia);
			}
		}

		/// <summary>
		/// This attribute lets catch and finally blocks run even for corrupted-state exceptions
		/// during disposal.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(Boolean bDisposing)
		{
			// Both paths end in base disposal, and the true path does so from a finally block.
			if (bDisposing)
			{
				try
				{
					// do nothing
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
