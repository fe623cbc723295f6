using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Text;
using Valraria;
using Valraria.Conversion;
using BridaTix;
using System.Runtime.InteropServices;
using Valraria.Security;
using System.Security;
using System.Xml.Serialization;
using Valraria.SharedUtilities.Calculation;
using System.Diagnostics;
using System.Data;

namespace Valraria.Data
{
	public partial class UdfAccess : MxAbAccess
	{
		/// <summary>
		/// Returns a list of all udf's whose type id's it needs values from in order to calculate.  Take plenty of care
		/// that the MxAbObject model that you are using is logically accessible; as it is possible to make calls that
		/// may cause Stack overflow as it searches...
		/// </summary>
		public string[] GetTypeIdsOfDependentUDFs( MxAbObject proposedParent )
		{
			TableID tableId  = GetTableIdForParent( proposedParent );

			UdfCalculation udfCalc = new UdfCalculation();
			String typeIdsLst = "";
			udfCalc.GetDependentUdfTypeIds(tableId, out typeIdsLst, m_sLoginString, m_pMaHost);

			// Empty entries are dropped, so an empty result gives an empty array rather than a
			// single blank id.
			return typeIdsLst.Split(Constants.UNIT_SEPARATOR.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries );
		}

        /// <summary>
        /// Returns a list of all udf's whose type id's it needs values from in order to calculate 
        /// If it is mandatory validation.
        /// </summary>
        public string[] GetNeededFieldsForMandatoryCheck( MxAbObject proposedParent )
		{
            TableID tableId = GetTableIdForParent(proposedParent);

            UdfCalculation udfCalc = new UdfCalculation();
            String typeIdsLst = "";
            udfCalc.GetNeededFieldsForMandatoryCheck(tableId, out typeIdsLst, m_sLoginString, m_pMaHost);

            return typeIdsLst.Split(Constants.UNIT_SEPARATOR.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        }

		/// <summary>
		/// Given the details of the current operation being performed (naught, add, edit),
		/// this method returns all mandatory UDF's that are visible and editable.		
		/// The list contains all type Id'd fields.  Access checking is done,so
		/// use this method when validating fields.
		/// </summary>
		public Dictionary<string,int> GetCalculatedMandatoryFields( MxAbObject proposedParent, string[] neededValues )
		{
			//First, load the given formula from the table contained within.
            TableID tableId = GetTableIdForParent(proposedParent);
			UdfCalculation udfCalc = new UdfCalculation();
			
			StringBuilder lists = new StringBuilder();
			bool first = true;
            for (int i = 0; i < neededValues.Length; i++)
            {
				// The separator is placed only between values, so an empty array yields an empty
				// string.
				if (!first)
				{ lists.Append( Constants.UNIT_SEPARATOR ); }
				lists.Append( neededValues[i] );

				first = false;
            }

			String typeIdsLst = "";
			String ifMandLst = "";
			udfCalc.GetCalculatedMandatoryFields(tableId, lists.ToString(), out typeIdsLst, out ifMandLst, m_sLoginString, m_pMaHost);

			// typeIdsLst and ifMandLst are parallel lists: flag i belongs to type id i. The flag
			// list must have at least as many entries as the id list, or indexing mandVals throws.
			string[] typeIds = typeIdsLst.Split( Constants.UNIT_SEPARATOR.ToCharArray() );
			string[] mandVals = ifMandLst.Split( Constants.UNIT_SEPARATOR.ToCharArray() );

			Dictionary<string,int> calculatedTypeIds = new Dictionary<string, int>();
			
			// Now determine if they are mandatory and add.
			for ( int i = 0; i < typeIds.Length; i++ )
			{
				// Only the text "1" counts as mandatory; any other flag value becomes 0.
				int value = ((mandVals[i] == "1")) ? 1 : 0; 
				// Empty ids are skipped, and for a repeated id the first flag wins.
				if ( (typeIds[i].Length > 0) && (!calculatedTypeIds.ContainsKey( typeIds[i] )) )
				{
					calculatedTypeIds.Add( typeIds[i], value );
				}
			}

			return calculatedTypeIds;
		}
		/// <summary>
		/// Allows you to retrieve the symbolic mathematical formula for a given udf, used
		/// when displaying field details within the UI
		/// </summary>
		/// <remarks>The text is returned as you would read it, so x+z is a mathematical string and IF([1002/25243]>[1002/25243],10,50) is
		/// a conditional Alphanumeric string;  see Help for in depth description of conditionals.
		/// </remarks>
		/// <param name="dbId">As per GUID structure, 1000 is table id, identifies what table the udf definition is from</param>
		/// <param name="seqNo">As per GUID structure, 25243 is the unique identifier for the object, in this case the udf definition</param>
		/// <param name="type">0 is result formula, 1 is conditional formula, 2 is mandatory formula</param>
		/// <returns>An empty string if read fails</returns>
		public string ReadFormulaExpression( long dbId, long seqNo, int type )
		{
			//First, load the given formula from the table contained within.
			string result = "";
			// Any failure while loading returns an empty string and does not throw.
			try
			{
				UdfCalculation udfCalc = new UdfCalculation();
                //Mandatory 2, result 0 conditional 1
                if (2 == type)//Mandatory
                {
                    // The casts to uint truncate, so ids that are negative or larger than
                    // uint.MaxValue do not reach the loader unchanged.
                    udfCalc.LoadMandatoryFormula(ref result, (uint)dbId, (uint)seqNo, m_sLoginString, m_pMaHost);
                }
                else //LoadFormula
                {
                    udfCalc.LoadFormula(ref result, (uint)dbId, (uint)seqNo, m_sLoginString, m_pMaHost);
                }
			}
			catch ( Exception )
			{
				result = "";
			}

			return result;
		}

        /// <summary>
        /// Reads the alphanumeric col for UDFEntry value
        /// </summary>
        /// <param name="detail">Detail interface</param>
        /// <param name="cliendId">record</param>
        /// <param name="contNumber">record</param>
        /// <param name="tyepId">record</param>
        /// <returns></returns>
        internal string ReadUDFEntryValue(IDetail detail, string cliendId, int contNumber, int tyepId)
        {
            string s = "";
            // The detail object is cleared before and after the read so that criteria set by a
            // caller, or left behind here, do not carry over between uses of the same object.
            detail.Clear();
            detail.Client_Id = cliendId;
            detail.Contact_Number = contNumber;
            detail.Type_Id = tyepId;
            // If no row matches, an empty string is returned.
            if (detail.Select(1))
            {
                s = detail.AlphaNumericCol;
                detail.EndSelect();
            }
            detail.Clear();
            return s;
        }
        internal Dictionary<string, MxFieldList> GetUdfFromCSCaseCondition(ICSCase condition, List<int> typeIdsList)
		{
			Dictionary<string, MxFieldList> results = new Dictionary<string, MxFieldList>();

			// An empty type id list returns at once, before any COM object is created.
			if(typeIdsList.Count == 0) return results;

            IDetail detail = m_pMaHost.CreateObject(Constants.MXN_DETAIL_OBJECT, m_sLoginString) as IDetail;


			try
			{
				detail.Clear();
				detail.SetSortOrder(Constants.MXD_DETAIL_CLIENT_ID);
				detail.SetSortOrder(Constants.MXD_DETAIL_CONTACT_NUMBER);
				detail.SetSortOrder(Constants.MXD_DETAIL_SEQUENCE_NO);
				detail.SetSortOrder(Constants.MXD_DETAIL_TYPE_ID);

				// The type ids are set between SubFilterStart and SubFilterEnd, which lets one
				// assignment per id build a combined filter rather than each id replacing the
				// last.
				detail.SubFilterStart(false,false);
				foreach (int id in typeIdsList)
					detail.Type_Id = id;
				detail.SubFilterEnd();

				if (detail.SelectWithCSCaseCondition(condition))
				{
					MxTable tbl = null;
					string currentRecord = Constants.STR_EMPTY_STRING;
					do
					{
						// Rows arrive sorted by client, contact, sequence and type, so
						// AddFieldToDictionary can tell from currentRecord when a new record
						// starts and group fields per record.
						currentRecord = SetKeyValueDataToUDFDictionary(ref results, ref detail, ref tbl, currentRecord);
					}
					while (detail.GetNext());
					detail.EndSelect();

				}
				else
				{
					// Having no records leaves the dictionary empty. Any other failed select
					// releases the detail object first and then throws a read exception.
					if (BridaTix.CommonEventCodes.COMMON_READ_NO_RECORDS != detail.GetLastEventCode())
					{
						string message = detail.GetLastEventDesc().ToString();
						MxAccess.ReleaseComObject(detail);
						throw new MxMaAccessReadException( message );
					}
				}
				

			}
			catch(COMException x)
			{
				// A COM failure releases the detail object and is rethrown wrapped in
				// MxMaAccessComException.
				MxAccess.ReleaseComObject(detail);
				throw new MxMaAccessComException(x.ToString());
			}

			MxAccess.ReleaseComObject(detail);

			return results;
		}

        internal Dictionary<string, MxFieldList> GetUdfFromCampaignCondition(ICampaignSearcher condition, List<int> typeIdsList)
        {
            Dictionary<string, MxFieldList> results = new Dictionary<string, MxFieldList>();

            if (typeIdsList.Count == 0) return results;

            IDetail detail = m_pMaHost.CreateObject(Constants.MXN_DETAIL_OBJECT, m_sLoginString) as IDetail;


            try
            {
                detail.Clear();
                detail.SetSortOrder(Constants.MXD_DETAIL_CLIENT_ID);
                detail.SetSortOrder(Constants.MXD_DETAIL_CONTACT_NUMBER);
                detail.SetSortOrder(Constants.MXD_DETAIL_SEQUENCE_NO);
                detail.SetSortOrder(Constants.MXD_DETAIL_TYPE_ID);

                detail.SubFilterStart(false, false);
                foreach (int id in typeIdsList)
                    detail.Type_Id = id;
                detail.SubFilterEnd();

                if (detail.SelectWithCampaignCondition(condition))
                {
                    MxTable tbl = null;
                    string currentRecord = Constants.STR_EMPTY_STRING;
                    do
                    {
                        currentRecord = SetKeyValueDataToUDFDictionary(ref results, ref detail, ref tbl, currentRecord);
                    }
                    while (detail.GetNext());
                    detail.EndSelect();

                }
                else
                {
                    if (BridaTix.CommonEventCodes.COMMON_READ_NO_RECORDS != detail.GetLastEventCode())
                    {
                        string message = detail.GetLastEventDesc().ToString();
                        MxAccess.ReleaseComObject(detail);
                        throw new MxMaAccessReadException(message);
                    }
                }


            }
            catch (COMException x)
            {
                MxAccess.ReleaseComObject(detail);
                throw new MxMaAccessComException(x.ToString());
            }

            MxAccess.ReleaseComObject(detail);

            return results;
        }

        internal Dictionary<string, MxFieldList> GetUdfFromOppCondition(IOppSearcher condition, List<int> typeIdsList)
        {
            Dictionary<string, MxFieldList> results = new Dictionary<string, MxFieldList>();

            if (typeIdsList.Count == 0) return results;

            IDetail detail = m_pMaHost.CreateObject(Constants.MXN_DETAIL_OBJECT, m_sLoginString) as IDetail;


            try
            {
                detail.Clear();
                detail.SetSortOrder(Constants.MXD_DETAIL_CLIENT_ID);
                detail.SetSortOrder(Constants.MXD_DETAIL_CONTACT_NUMBER);
                detail.SetSortOrder(Constants.MXD_DETAIL_SEQUENCE_NO);
                detail.SetSortOrder(Constants.MXD_DETAIL_TYPE_ID);

                detail.SubFilterStart(false, false);
                foreach (int id in typeIdsList)
                    detail.Type_Id = id;
                detail.SubFilterEnd();

                if (detail.SelectWithOppCondition(condition))
                {
                    MxTable tbl = null;
                    string currentRecord = Constants.STR_EMPTY_STRING;
                    do
                    {
                        currentRecord = SetKeyValueDataToUDFDictionary(ref results, ref detail, ref tbl, currentRecord);
                    }
                    while (detail.GetNext());
                    detail.EndSelect();

                }
                else
                {
                    if (BridaTix.CommonEventCodes.COMMON_READ_NO_RECORDS != detail.GetLastEventCode())
                    {
                        string message = detail.GetLastEventDesc().ToString();
                        MxAccess.ReleaseComObject(detail);
                        throw new MxMaAccessReadException(message);
                    }
                }


            }
            catch (COMException x)
            {
                MxAccess.ReleaseComObject(detail);
                throw new MxMaAccessComException(x.ToString());
            }

            MxAccess.ReleaseComObject(detail);

            return results;
        }

        internal Dictionary<string, MxFieldList> GetUdfFromAccountCondition(IAccount condition, List<int> typeIdsList)
        {
            Dictionary<string, MxFieldList> results = new Dictionary<string, MxFieldList>();

            if (typeIdsList.Count == 0) return results;

            IDetail detail = m_pMaHost.CreateObject(Constants.MXN_DETAIL_OBJECT, m_sLoginString) as IDetail;


            try
            {
                detail.Clear();
                detail.SetSortOrder(Constants.MXD_DETAIL_CLIENT_ID);
                detail.SetSortOrder(Constants.MXD_DETAIL_CONTACT_NUMBER);
                detail.SetSortOrder(Constants.MXD_DETAIL_SEQUENCE_NO);
                detail.SetSortOrder(Constants.MXD_DETAIL_TYPE_ID);

                detail.SubFilterStart(false, false);
                foreach (int id in typeIdsList)
                    detail.Type_Id = id;
                detail.SubFilterEnd();

                if (detail.SelectWithAccountCondition(condition))
                {
                    MxTable tbl = null;
                    string currentRecord = Constants.STR_EMPTY_STRING;
                    do
                    {
                        currentRecord = SetKeyValueDataToUDFDictionary(ref results, ref detail, ref tbl, currentRecord);
                    }
                    while (detail.GetNext());
                    detail.EndSelect();

                }
                else
                {
                    if (BridaTix.CommonEventCodes.COMMON_READ_NO_RECORDS != detail.GetLastEventCode())
                    {
                        string message = detail.GetLastEventDesc().ToString();
                        MxAccess.ReleaseComObject(detail);
                        throw new MxMaAccessReadException(message);
                    }
                }


            }
            catch (COMException x)
            {
                MxAccess.ReleaseComObject(detail);
                throw new MxMaAccessComException(x.ToString());
            }

            MxAccess.ReleaseComObject(detail);

            return results;
        }

        internal int GetTypeIdFromProcessId(string processId)
		{
			// The process ID is in fact the sequence number of the Table Favorites entry within
			// the Type Name table, which has been transferred into a GUID key in our terminology.
			// The key needs to be converted into an MxKey object so that the sequence number portion
			// can be extracted, but the key is a format that cannot be used to select a Type Name row
			// from the database.  In fact, the "type ID" stored in the Type Name table for tabs has
			// been given the Process ID value too, so to obtain the Type ID, a second database read
			// is needed...
			int typeId = -1;

			MxKey key = new MxKey( processId );
			int seqNo;
			try
			{
				// If the key's value is not numeric, the method returns -1 without creating a COM
				// object.
				seqNo = System.Convert.ToInt32( key.Value );
			}
			catch ( Exception )
			{
				return -1;
			}

			IFavorites search = m_pMaHost.CreateObject( Constants.MXN_FAVORITE_INTERFACE, m_sLoginString) as IFavorites;
	
			// Setup criteria appropriately to locate the Actual Type ID that the given
			// tab configures for then return it - or "-1" if not able to find it.    
			search.Clear();
			// The first read finds the favourite entry by its sequence number and takes its
			// process id. The second read finds the row for that process whose Related_To is 9999,
			// and that row holds the real type id.
			search.Type_Id = seqNo;
			
			// We go via the seqNo param as we may have "altered" the Type ID and do
			// not want to report that one here, but the real one.

			if ( search.Select( 1 ) )
			{
				int procId = search.Process_Id;
				
                search.Clear();
				search.Process_Id = procId;
				search.Related_To = 9999;
				
				// If either read finds nothing, -1 is returned.
				if ( search.Select( 1 ) )
				{
					typeId = search.Type_Id;
					search.EndSelect();
				}
			}
            search.Clear();
			
			// We have to clean up the object ourselves here, since in the case above where we do
			// not call EndSelect() the object is still needing release, which avoids the memory
			// leak warning (object's reference count is one higher than zero).
			MxAccess.ReleaseComObject( search );

			return typeId;
		}

		internal void CopyAutoDef(int iParentTypeID, string strDestFolderName, string strSourceFolderKey)
		{
			// Each setup in the source folder is copied into the destination folder. A setup whose
			// type is not one of the listed ones is not copied.
			System.Collections.IEnumerator enImport = ReadUdfSetupList(iParentTypeID, MxSearchString.MakeEQ(Constants.MXD_UDF_SETUP_NAME, strSourceFolderKey), false).GetEnumerator();
			while(enImport.MoveNext())
			{
				UdfSetup odef = enImport.Current as UdfSetup;

				if(odef.GetType().Equals(typeof(UdfSetupAlphanumeric)))
				{
					UdfSetupAlphanumeric odefImport = new UdfSetupAlphanumeric(odef as UdfSetupAlphanumeric);

					// Overwrite the copied folder name with the new one
					odefImport.ParentFolder.Value = strDestFolderName;

					UdfSetupInsert(odefImport);

				}
				else if(odef.GetType().Equals(typeof(UdfSetupNumeric)))
				{
					UdfSetupNumeric odefImport = new UdfSetupNumeric(odef as UdfSetupNumeric);

					// Overwrite the copied folder name with the new one
					odefImport.ParentFolder.Value = strDestFolderName;
					UdfSetupInsert(odefImport);

				}
				else if(odef.GetType().Equals(typeof(UdfSetupDate)))
				{
					UdfSetupDate odefImport = new UdfSetupDate(odef as UdfSetupDate);

					// Overwrite the copied folder name with the new one
					odefImport.ParentFolder.Value = strDestFolderName;
					UdfSetupInsert(odefImport);
				}
				else if(odef.GetType().Equals(typeof(UdfSetupTable)))
				{
					UdfSetupTable odefImport = new UdfSetupTable(odef as UdfSetupTable);

					// Overwrite the copied folder name with the new one
					odefImport.ParentFolder.Value = strDestFolderName;
					UdfSetupInsert(odefImport);

					UdfSetupTable odefTemp = null;
					
					try
					{
						// The source setup is read again with its items, so that its table items
						// can be inserted under the new setup's key, since item keys are derived
						// from the key of the setup that holds them.
						odefTemp = ReadUdfSetupList(iParentTypeID,MxSearchString.MakeKEY(odef.Key), true)[0] as UdfSetupTable;

						// This is a significant part of the method and warrants some
						// explanation.  The important thing to note here is that the
						// udfsetuptable.items keys rely on the key of the setup they are
						// contained within.  This means that we must be able to calculate
						// what the item.items keys will be before we add them to the database.
						// This is normally done in the add method
                    
						// Add the items in the table to the new table or the one with pre-existing keys
						System.Collections.IEnumerator enTable = odefTemp.Items.GetEnumerator();
						while(enTable.MoveNext())
						{
							UdfSetupTableItem odefItem = enTable.Current as UdfSetupTableItem;

							UdfSetupTableItemInsert(odefImport.Key,ref odefItem);
						}
					}
					catch(Exception)
					{
						// If reading or copying the items fails, the new setup has already been
						// inserted and is kept, possibly with only some of its items; the loop
						// moves on to the next setup.
						continue;
					}
				}
				else if(odef.GetType().Equals(typeof(UdfSetupYesNoTable)))
				{
					UdfSetupYesNoTable odefImport = new UdfSetupYesNoTable(odef as UdfSetupYesNoTable);

					// Overwrite the copied folder name with the new one
					odefImport.ParentFolder.Value = strDestFolderName;
					UdfSetupInsert(odefImport);

					UdfSetupYesNoTable odefTemp = null;

					// Get the original copy items
					try
					{
						odefTemp = ReadUdfSetupList(iParentTypeID,MxSearchString.MakeKEY(odef.Key), true)[0] as UdfSetupYesNoTable;

						string strYes = "";
						string strNo = "";
						System.Collections.IEnumerator enTable = odefTemp.Items.GetEnumerator();
						while(enTable.MoveNext())
						{
							UdfSetupTableItem odefItem = enTable.Current as UdfSetupTableItem;

							// A Default of 1 marks the yes item; any other value is treated as the
							// no item.
							int iDefault = odefItem.Default.m_iValue;

							// No need to be fancy;  there's only two items
							if(1 == iDefault)
							{
								strYes = odefItem.Name.ToString();
							}
							else
							{
								strNo = odefItem.Name.ToString();
							}
						}
					
						System.Collections.IEnumerator enTable2 = odefImport.Items.GetEnumerator();
						while(enTable2.MoveNext())
						{
							UdfSetupTableItem odefItem = enTable2.Current as UdfSetupTableItem;

							int iDefault = odefItem.Default.m_iValue;

							// No need to be fancy;  there's only two items
							if(1 == iDefault)
							{
								odefItem.Name.Value = strYes;
							}
							else
							{
								odefItem.Name.Value = strNo;
							}
							// The copy already has its two items, so they are updated with the
							// source names rather than inserted.
							UdfSetupTableItemUpdate(odefImport.Key,ref odefItem);
						}
					}
					catch(Exception)
					{
						continue;
					}
				}
				else if(odef.GetType().Equals(typeof(UdfSetupAge)))
				{
					UdfSetupAge odefImport = new UdfSetupAge(odef as UdfSetupAge);

					// Overwrite the copied folder name with the new one
					odefImport.ParentFolder.Value = strDestFolderName;

					UdfSetupInsert(odefImport);

				}
				else if(odef.GetType().Equals(typeof(UdfSetupFolder)))
				{
					UdfSetupFolder odefImport = new UdfSetupFolder(odef as UdfSetupFolder);

					// Overwrite the copied folder name with the new one
					odefImport.ParentFolder.Value = strDestFolderName;

					UdfSetupInsert(odefImport);

					string strKeyOld = odef.m_key.ToString();
					// Folders are copied recursively: the contents of the old folder go into the
					// newly inserted folder, using its new key as the destination name. A folder
					// that contains itself would recurse without end.
					CopyAutoDef(iParentTypeID, odefImport.m_key.ToString(), strKeyOld);
				}
			}
		}

		/// <summary>
		/// Reads the current values of all udf's for a given record, as specified by the 
		/// resulting type Id.  You can optionally specify a list of types to consider,
		/// exclude the list from the results, and limit what UDF's this method considers
		/// by specifying an inProcessId, that must be greater than 0.
		/// </summary>
		/// <param name="typeId">Tht type id of the table involved.</param>
		/// <param name="inclusive">If inclusive, the list of MxFieldList items is returned AS type Id's in list.  IF not inclusive, items are excluded by list </param>
		/// <param name="udfDefinitions">udf cache of definitions to hurry up the read (will re-read if this is null)</param>
		/// <remarks>Read Casting note:
		/// When reading the field list contained within the returned Mx Field List object, you can 
		/// cast from the mx field object to the object specified in the Mx Field List note, below.  For example
		/// if the field object read was a DateTime, an MxDateTime type is stored with the proper identities set accordingly, 
		/// so you can simply cast the object to an MxDateTime and read from it.
		/// Mx Field List notes:
		/// An MxFieldList can contain MxDateTime (for all formats of date object), MxNumeric, MxYesNo, MxTable, MxOption,
		/// MxDuration and MxEntryPointer object.  MxDates must be cast to MxDatetime so you can access the TodayObserved
		/// bool, DateObserved string and DateStored string from the MxObject.  Fields must be processed in terms of reading
		/// their identity as each object has pertinent Type Ids, Option Ids and the readonly/priv values...</remarks>
		/// <returns></returns>
		internal MxFieldList ReadUdfValues( string clientId, int typeId, bool inclusive, UdfDefinitionList udfDefinitions )
		{
			MxFieldList results = new MxFieldList();
			MxKey key = new MxKey( clientId );

			// Only the key kinds listed here can carry udf values; any other key is rejected
			// before anything is read.
			if(!key.IsForObject(Constants.KEY_CONTACT) && 
				!key.IsForObject(Constants.KEY_LEADS) &&
				!key.IsForObject(Constants.KEY_INBOX) &&
				!key.IsForObject(Constants.KEY_CAMPAIGN_REC) &&
				!key.IsForObject(Constants.KEY_CAMP_CONTACTS) &&
				!key.IsForObject(Constants.KEY_CUSTOM_CAMPAIGN_REC) &&
				!key.IsForObject(Constants.KEY_CUST_CAMPAIGN_LEAD) &&
				!key.IsForObject(Constants.KEY_OPPORTUNITY) &&
				!key.IsForObject(Constants.KEY_OPP_CONTACTS) &&
				!key.IsForObject(Constants.KEY_CUST_OPPORTUNITY) &&
				!key.IsForObject(Constants.KEY_CUST_OPP_CONTACT) &&
				!key.IsForObject(Constants.KEY_CASE) &&
				!key.IsForObject(Constants.KEY_SOLUTION) &&
				!key.IsForObject(Constants.KEY_ACCOUNT))
			{
				throw new MxKeyTypeException( clientId );
			}

			string clientNumber;
			int contactNumber = 0;

			// A custom campaign record key has a single value and no contact number, so the
			// contact number stays 0. Every other accepted key is split into a client number and a
			// contact number.
			if(key.IsForObject(Constants.KEY_CUSTOM_CAMPAIGN_REC))
			{
				clientNumber = key.Value;
			}
			else
			{
				clientNumber = key.Value1;
				contactNumber = Convert.ToInt32( key.Value2 );
			}

			// With an empty client number nothing is read from the detail table, though duration
			// fields may still be added below.
			if ( clientNumber.Length > 0 )
			{
                IDetail detail = m_pMaHost.CreateObject(Constants.MXN_DETAIL_OBJECT, m_sLoginString) as IDetail;
				try
				{
					detail.Clear();
					// A type id of 0 or less leaves Type_Id unset, so every udf row for the record
					// is read.
					if ( typeId > 0 )
					{
						detail.Type_Id = typeId;
					}
					detail.Client_Id = clientNumber;
					detail.Contact_Number = contactNumber;
					// always present in priority order..
					if ( m_bListOldestFirst )
					{
						detail.SetMinValue( Constants.MXD_DETAIL_SEQUENCE_NO, Convert.ToString(59899), true );
					}
					else
					{
						detail.SetMaxValue( Constants.MXD_DETAIL_SEQUENCE_NO, Convert.ToString(59898), true );
					}
					detail.SetSortOrder( Constants.MXD_DETAIL_SEQUENCE_NO );

					detail.SetSortOrder( Constants.MXD_DETAIL_TYPE_ID );
					if( detail.Select( 0 ) )
					{
						MxTable tbl = null;
						do
						{
							// Preferably should check priv bit here too so that user does not
							// receive an exception if certain fields are set readonly...
							if(	(1 != detail.Priv) || 
								ComputerAliasAccess( detail.Owner_Id ) || 
								(1 != detail.ReadPriv) || 
								ComputerAliasAccess( detail.ReadOnly_Id ) ||
								AllowAccessPrivateUDF() )
							{
								// Type id 60036 is never returned by this read.
								if(detail.Type_Id != 60036)
								{
									try
									{
										// If adding one field fails with a read exception, only
										// that field is skipped and the rest of the record is
										// still read.
										SetMxFieldData( ref results, ref tbl, detail );
									}
									catch ( MxMaAccessReadException )
									{
										// then this second field has a type conflict,
										// we do not want to take this as important here.
									}
								}
							}
						}
						while ( detail.GetNext() );
						detail.EndSelect();
					}
					else 
					{
						// Having no rows is not an error. Any other failed select releases the
						// detail object before throwing, because the outer handler catches only
						// COMException.
						if ( CommonEventCodes.COMMON_READ_NO_RECORDS != detail.GetLastEventCode() )
						{
							string message = detail.GetLastEventDesc().ToString();
							MxAccess.ReleaseComObject( detail );
							throw new MxMaAccessReadException( message );
						}
					}
					// Each MxTable's options are copied out, sorted with Option.Comparer and put
					// back, so callers see table options in that order whatever order the rows
					// were read in. Tables with no options are left as they are.
					for(int i=0;i<results.Count; i++)
					{
						if(results[i] != null)
						{
							MxTable tableObject = results[i] as MxTable;
							if(tableObject != null)
							{
								OptionList listOfOptions = tableObject.m_pItems;
								List<Option> foo = new List<Option>();
								if(listOfOptions.Count > 0)
								{
									//add the options to the generic list so we can sort it.
									for(int j=0;j<listOfOptions.Count;j++)
									{
										Option item = listOfOptions[j];
										foo.Add(item);
									}
									//sort it
									foo.Sort(Option.Compare);
									//clear the table & insert the sorted list
									(results[i] as MxTable).m_pItems.Clear();
									for(int k=0;k<foo.Count;k++) (results[i] as MxTable).m_pItems.Add(foo[k]);
								}
							}
						}
					}
				}
				catch ( COMException x )
				{
					MxAccess.ReleaseComObject( detail );
					throw new MxMaAccessComException( x.ToString() );
				}
				MxAccess.ReleaseComObject( detail );
			}

			// Durations are worked out only when definitions are supplied and no single type id
			// was asked for. Only contact, opportunity and case keys reach this calculation; every
			// other accepted key returns here without durations.
			if(!(udfDefinitions == null) && (typeId <= 0))
			{
				TableID tableId;
				if( key.IsForObject(Constants.KEY_CONTACT) || key.IsForObject(Constants.KEY_LEADS) ||
					key.IsForObject(Constants.KEY_INBOX) || key.IsForObject(Constants.KEY_CAMPAIGN_REC) )
				{
					tableId = TableID.Contact;
				}
				else if( key.IsForObject(Constants.KEY_OPPORTUNITY) )
				{
					tableId = TableID.Opportunity;
				}
				else if(key.IsForObject(Constants.KEY_CASE))
				{
					tableId = TableID.Case;
				}
				else
				{
					return results;
				}
				
				List<int> durationTypeIds = new List<int>();
				Dictionary<int,UdfDefinition> durationTypes = new Dictionary<int, UdfDefinition>();
				foreach(UdfDefinition definition in udfDefinitions)
				{
					// The style id keeps its style kind in bits 8 to 12; shifting right by 8 and
					// masking with 0x1F isolates those five bits for the comparison with the
					// Duration flag. A style id of 0x0A05 yields 0x0A.
					if((byte)((definition.m_iStyleId >> 8) & 0x1F)== (byte)UdfStyleFlags.Duration)
					{
						if(!durationTypes.ContainsKey(definition.m_iTypeId))
						{
							durationTypeIds.Add(definition.m_iTypeId);
							durationTypes.Add(definition.m_iTypeId,definition);
						}
					}
				}
				if(durationTypeIds.Count > 0 )
				{
					try
					{
						MxAbObject contact2 = null;
						// The time of day is dropped so that every duration in this call is
						// counted from the same midnight.
						DateTime tempDate = GetUserLocalTime();
						DateTime dt = new DateTime(tempDate.Year,tempDate.Month,tempDate.Day);
						tempDate = dt;
						// Get the list of 'type_ids' for the duration objects in this contact.
						UdfCalculation calc = new UdfCalculation();
						List<string> dests = calc.GetDurationFields(tableId, m_sLoginString,m_pMaHost,durationTypeIds);

						// Entry i of dests is read as belonging to durationTypeIds[i], so
						// GetDurationFields is relied on to return one entry per requested id, in
						// the same order. An empty entry means that duration has no source and is
						// skipped.
						for (int i=0;i<dests.Count;i++)
						{
							string entry = dests[i];
							if(!(String.IsNullOrEmpty(entry)))
							{
								UdfDefinition def = durationTypes[durationTypeIds[i]];
								MxField field = null;
								// An entry that begins with the key-object flag and a slash names
								// a field of the record itself. Any other entry is read as the
								// option list id of a field already placed in results.
								if(entry.StartsWith((int)KeyFlags.FlagKeyObject + "/"))
								{
									// The record is loaded at most once, on the first entry that
									// needs it, and then reused for every later duration field.
									if(contact2 == null)
									{
										if(tableId == TableID.Contact)
										{
											if(m_pAbEntryAccess==null)	m_pAbEntryAccess = new AbEntryAccess(m_pMaHost,m_sLoginString);
											ArrayList fieldIds = new ArrayList();
											fieldIds.Add(60059);
											// Only field 60059 is requested when the contact is
											// read.
											AbEntryList cs = m_pAbEntryAccess.ReadListFull("KEY/"+clientId+Constants.KEY_SEARCH_SUFFIX,fieldIds,0);
											if(cs.Count > 0)
											{
												contact2 = cs[0];
											}
										}
										else if(tableId == TableID.Case)
										{
											CSCaseList cases = new CSCaseAccess(m_pMaHost,m_sLoginString).ReadList("KEY/"+clientId+Constants.KEY_SEARCH_SUFFIX);
											if(cases.Count > 0)
											{
												contact2 = cases[0];
											}
										}
										else if(tableId == TableID.Opportunity)
										{
											OpportunityList opps = new OpportunityAccess(m_pMaHost,m_sLoginString).ReadList("KEY/"+clientId+Constants.KEY_SEARCH_SUFFIX);
											if(opps.Count > 0)
											{
												contact2 = opps[0];
											}
										}
									}

									if(contact2 != null)
									{
										if(entry == Constants.MXD_UDF_TRANSIT_YEAR)
										{
											field = contact2.FieldList[Constants.MXD_UDF_TRANSIT_YEAR];
										}
										else if(entry == Constants.MXD_UDF_TRANSIT_MONTH)
										{
											field = contact2.FieldList[Constants.MXD_UDF_TRANSIT_MONTH];
										}
										else if(entry == Constants.MXD_UDF_TRANSIT_DAY)
										{
											field = contact2.FieldList[Constants.MXD_UDF_TRANSIT_DAY];
										}
										else if(entry == Constants.MXD_UDF_TRANSIT_ZONE)
										{
											field = contact2.FieldList[Constants.MXD_UDF_TRANSIT_ZONE];
										}
										else if(entry == Constants.MXD_DURATION_CREATE_YEAR)
										{
											field = contact2.FieldList[Constants.MXD_UDF_TRANSIT_YEAR];
										}
										else if(entry == Constants.MXD_DURATION_CREATE_MONTH)
										{
											field = contact2.FieldList[Constants.MXD_UDF_TRANSIT_MONTH];
										}
										else if(entry == Constants.MXD_DURATION_CREATE_ZONE)
										{
											field = contact2.FieldList[Constants.MXD_UDF_CREATION_ZONE];
										}
										else if(entry == Constants.MXD_DURATION_MODIFIED_YEAR)
										{
											field = contact2.FieldList[Constants.MXD_UDF_LCHANGE_YEAR];
										}
										else if(entry == Constants.MXD_DURATION_MODIFIED_MONTH)
										{
											field = contact2.FieldList[Constants.MXD_UDF_LCHANGE_MONTH];
										}
										else if(entry == Constants.MXD_DURATION_MODIFIED_DAY)
										{
											field = contact2.FieldList[Constants.MXD_UDF_LCHANGE_DAY];
										}
										else if(entry == Constants.MXD_DURATION_MODIFIED_ZONE)
										{
											field = contact2.FieldList[Constants.MXD_UDF_LCHANGE_ZONE];
										}
									}
								}
								else
								{
									try
									{
										// An entry that does not parse as an int throws here and
										// is caught below, leaving field null, so that duration is
										// not added. When several results share the option list
										// id, the last match is used.
										int optionLink = int.Parse(entry);;
										foreach (MxField item in results)
										{
											if (item.m_iOptionListId == optionLink)
											{
												field = item;
											}                                
										}
									}
									catch (Exception)
									{
									}
								}
								if(field != null)
								{
									MxDateTime dateTime = field as MxDateTime;
									if(dateTime != null)
									{
										MxDuration newDuration = def.NewEmptyField(false) as MxDuration;
										newDuration.m_Today = tempDate;

										try
										{
											// The day count is the whole days from the stored date
											// to today. With today set to 10 March and a stored
											// date of 1 March, the count is 9. A stored date later
											// than today gives a negative count.
											DateTime creationDate = DateTime.Parse(dateTime.DateValue, System.Globalization.CultureInfo.InvariantCulture);
											TimeSpan difference = tempDate - creationDate;
											int days = difference.Days;
											newDuration.m_iDays = days;
										}
										catch (Exception)
										{
										}
										results.Add(newDuration);
									}
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
            
			return results;
		}
        /// <summary>
        /// All udf entery values
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="typeId"></param>
        /// <param name="inclusive"></param>
        /// <param name="udfDefinitions"></param>
        /// <returns></returns>
		internal MxFieldList ReadUdfValues( string clientId, string typeId, bool inclusive, UdfDefinitionList udfDefinitions )
		{
			int iTypeId = -1;
			
			int start = 0;
			// An empty typeId leaves iTypeId at -1, so every type is read.
			int end = typeId.Length;
			
			if(start < end)
			{
				// Split the TypeIDs
				MxKey keyTypeId = new MxKey(typeId);

				if(keyTypeId.IsForObject(Constants.KEY_PROCESS) || keyTypeId.IsForObject(Constants.KEY_TAB))
				{
					try
					{
						// When Value1 is not numeric, iTypeId falls back to -1 and every type is
						// read instead of failing.
						iTypeId = Convert.ToInt32(keyTypeId.Value1);
					}
					catch ( Exception )
					{
						iTypeId = -1;
					}
				}
				else
				{
					// Only process or tab keys are accepted as a non-empty typeId.
					throw new MxKeyTypeException( typeId );
				}
			}

			return ReadUdfValues(clientId,iTypeId,inclusive,udfDefinitions);
		}

		private void FixStyleId(UdfSetup udfSetup)
		{
			long iFormulaSrcTblId;
			long iFormulaSrcKeyId;
			// Fix the UdfStyleId
			try 
			{
				char[] charArray = new char[1] ;
				charArray[0]  ='/';
				// AlternateId is expected to look like "table/key", for example "1002/25243". A
				// missing part or a non-numeric part resets both ids to 0, and then no formula is
				// loaded.
				String[] AlternateIds= udfSetup.AlternateId.ToString().Split(charArray);
		
				String FormulaSrcTblId= AlternateIds[0]; 
				String FormulaSrcKeyId=AlternateIds[1];
				iFormulaSrcTblId= long.Parse(FormulaSrcTblId);
				iFormulaSrcKeyId= long.Parse(FormulaSrcKeyId);
			} 
			catch(Exception)
			{
				iFormulaSrcTblId = 0;
				iFormulaSrcKeyId = 0;
			}

			if((iFormulaSrcTblId > 0) && (iFormulaSrcKeyId > 0))
			{
				// Type 1 loads the conditional formula, which is then written into the Formula of
				// alphanumeric, numeric and date formula setups. Setups of any other type are left
				// unchanged.
				string m_formula = ReadFormulaExpression( iFormulaSrcTblId, iFormulaSrcKeyId, 1);
				if(udfSetup.GetType().Equals(typeof(UdfSetupAlphanumericFormula)))
				{
					UdfSetupAlphanumericFormula odef = udfSetup as UdfSetupAlphanumericFormula;

					odef.Formula.m_sValue = m_formula;
				}
				else if(udfSetup.GetType().Equals(typeof(UdfSetupNumericFormula)))
				{	
					UdfSetupNumericFormula odef = udfSetup as UdfSetupNumericFormula;

					odef.Formula.m_sValue = m_formula;
				}
				else if(udfSetup.GetType().Equals(typeof(UdfSetupDateFormula)))
				{		
					UdfSetupDateFormula odef = udfSetup as UdfSetupDateFormula;

					odef.Formula.m_sValue = m_formula;				
				}
			}
		}

	}
}
