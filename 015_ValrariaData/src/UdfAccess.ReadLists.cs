using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;

using Valraria.SharedUtilities.Calculation;

namespace Valraria.Data
{
	/// <summary>
	/// 	Giving the ability to add new UDF by using Valraria Access 
	/// </summary>
	public partial class UdfAccess : MxAbAccess
	{
		/// <summary>
		/// 	Getting Valraria defined UDF list from the Valraria database.
		/// </summary>
		/// <param name="iTableID">
		/// 	1: client UDF
		/// 	2: contact UDF
		/// 	3: activity UDF
		/// 	4: home organization UDF
		/// 	5: employee UDF
		/// 	6: location UDF
		/// 	7: branch UDF
		/// 	Any other value applies no client type filter.
		/// </param>
		/// <param name="sSearchString">
		/// 	Allows for filtering the list of UDF definitions returned by name.
		/// 	If the string contains the age or lookup search option in UPPER CASE, the code number restriction is not applied.
		/// </param>
		/// <param name="bAddYesNoItemsToResult">
		/// 	If this is true, the result list will contain lookup and yes/no definitions
		/// 	and their child items.
		/// </param>
		/// <returns>UdfSetupList [defined]</returns>
		private UdfSetupList ReadUdfSetupList(int iTableID, string sSearchString, [MarshalAs(UnmanagedType.U1)] bool bAddYesNoItemsToResult)
		{
			BridaTix.IUDFDefsTbl lpUDF = null;
			UdfSetupList returnedList = new UdfSetupList();
			BridaTix.IUDFDefsTbl lpUDFDefs =  m_pMaHost.CreateObject( Consts.UDFDefsTbl_Name, m_sLoginString) as BridaTix.IUDFDefsTbl;
			
			lpUDF = lpUDFDefs;
			lpUDF.Clear();
			
			try
			{
				if ( sSearchString != null && 0 < sSearchString.Trim().Length )
				{
					UdfSetupSearchString oSearchString = new UdfSetupSearchString( m_pMaHost, m_sLoginString, sSearchString );
					
					// search string filtering is handled separately from client type filtering
					oSearchString.SetFilters( ref lpUDF );
				
					if ( -1 == sSearchString.ToUpper().IndexOf( Consts.SearchOptions.All_Restriction_Ignored_Age ) &&
						-1 == sSearchString.ToUpper().IndexOf( Consts.SearchOptions.All_Restriction_Ignored_Lookup ) )
					{
						// Only one code number range is read, depending on m_bListOldestFirst: 59899 and above,
						// or 58849 and below. The age or lookup search options in upper case skip
						// this limit.
						if ( m_bListOldestFirst )
							lpUDF.SetMinValue( Consts.UDF.Code_Number, System.Convert.ToString( 59899 ), true );
						else
							lpUDF.SetMaxValue( Consts.UDF.Code_Number, System.Convert.ToString( 58849 ), true );
					}
						
				}

				else
				{
					// no search string specified
					if ( m_bListOldestFirst )
						lpUDF.SetMinValue( Consts.UDF.Code_Number, System.Convert.ToString( 59899 ), true );
					else lpUDF.SetMaxValue( Consts.UDF.Code_Number, System.Convert.ToString( 58849 ), true );
				}
				
				if ( bAddYesNoItemsToResult )
				{
					// no client type filter - retrieve yes/no definitions for all modules
					// the yes/no definition is returned first, followed by the item for the 1st value, 2nd value etc as appropriate
					// Table ids: 1 - the main definition, 2 - yes/no definition items
					lpUDF.SubFilterStart( false, false );
					// Inside a sub filter, assigning the same field twice adds alternatives. This
					// selects header rows and item rows together.
					lpUDF.Table_Id = 1;
					lpUDF.Table_Id = 2;
					lpUDF.SubFilterEnd();
				}
				else
				{
					// only ever want the definition header records
					lpUDF.Table_Id = 1;
				}
				
				if (!AllowAccessPrivateUDF())
				{
					ArrayList sUserIDs = new ArrayList();
					sUserIDs.Add( m_sUserCode );
					
					GroupList sGroupList = GetGroupListForLoggedInUser( m_sLoginString );
					
					foreach ( Group mxGroup in sGroupList )
					{
						sUserIDs.Add( mxGroup.InternalGroupId.ToString() );
					}

					// A private definition is kept only if it is not read- or write-private, or if
					// its owner or read-only id is the user or one of the user's groups.
					lpUDF.SubFilterStart( false, false );
					lpUDF.ReadPriv = 0;
					lpUDF.Private = 0;

					foreach ( object userId in sUserIDs )
					{
						lpUDF.ReadOnly_Id = userId.ToString();
						lpUDF.Owner_Id = userId.ToString();
					}

					lpUDF.SubFilterEnd();
				}
				
				// Each module also admits Table_Id 2 item rows, so that options of lookup
				// definitions survive the client type filter. Case 9 also admits 4096. Case 8 and
				// any other value apply no client type filter.
				switch (iTableID)
				{
					case 1://CLIENT
					{
						lpUDF.SubFilterStart( false, false );
						lpUDF.Client_Type = 1;
						lpUDF.Client_Type = 2;
						lpUDF.Client_Type = 3;
						lpUDF.Client_Type = 4;
						lpUDF.Client_Type = 5;
						lpUDF.Client_Type = 6;
						lpUDF.Client_Type = 7;
						lpUDF.Client_Type = 4097;
						lpUDF.Client_Type = 4098;
						lpUDF.Client_Type = 4099;
						lpUDF.Client_Type = 4100;
						lpUDF.Client_Type = 4101;
						lpUDF.Client_Type = 4102;
						lpUDF.Client_Type = 4103;
						lpUDF.Table_Id = 2;
						lpUDF.SubFilterEnd();
                        break;
                    }
					case 2://CONTACT
					{
						lpUDF.SubFilterStart( false, false );
						lpUDF.Client_Type = 32768;
						lpUDF.Client_Type = 33248;
						lpUDF.Table_Id = 2;
						lpUDF.SubFilterEnd();
                        break;
                    }
					case 3://ACTIVITY
					{
						lpUDF.SubFilterStart( false, false );
						lpUDF.Client_Type = 32;
						lpUDF.Client_Type = 96;
						lpUDF.Client_Type = 160;
						lpUDF.Client_Type = 33248;
						lpUDF.Table_Id = 2;
						lpUDF.SubFilterEnd();
                        break;
                    }
					case 4://HOME ORGANIZATION(HomeOrgInfo)
					{
						lpUDF.SubFilterStart( false, false );
						lpUDF.Client_Type = 256;
						lpUDF.Table_Id = 2;
						lpUDF.SubFilterEnd();
                        break;
                    }
					case 5://EMPLOYEE
					{
						lpUDF.SubFilterStart( false, false );
						lpUDF.Client_Type = 16;
						lpUDF.Table_Id = 2;
						lpUDF.SubFilterEnd();
                        break;
                    }
					case 6://LOCATION
					{
						lpUDF.SubFilterStart( false, false );
						lpUDF.Client_Type = 768;
						lpUDF.Table_Id = 2;
						lpUDF.SubFilterEnd();
                        break;
                    }
					case 7://BRANCH
					{
						lpUDF.SubFilterStart( false, false );
						lpUDF.Client_Type = 512;
						lpUDF.Table_Id = 2;
						lpUDF.SubFilterEnd();
                        break;
                    }
					case 8:
					{
                        break;
                    }
					case 9:
					{
						lpUDF.SubFilterStart( false, false );
						lpUDF.Client_Type = 1;
						lpUDF.Client_Type = 2;
						lpUDF.Client_Type = 3;
						lpUDF.Client_Type = 4;
						lpUDF.Client_Type = 5;
						lpUDF.Client_Type = 6;
						lpUDF.Client_Type = 7;
						lpUDF.Client_Type = 4096;
						lpUDF.Client_Type = 4097;
						lpUDF.Client_Type = 4098;
						lpUDF.Client_Type = 4099;
						lpUDF.Client_Type = 4100;
						lpUDF.Client_Type = 4101;
						lpUDF.Client_Type = 4102;
						lpUDF.Client_Type = 4103;
						lpUDF.Table_Id = 2;
						lpUDF.SubFilterEnd();
                        break;
                    }
				}
				
				//sort order is the first sort order to the last (i.e. secondary sort down to final sort)
				//first sort addressbook
				lpUDF.SetSortOrder( Consts.UDF.Code_Number );
				//Type
				lpUDF.SetSortOrder( Consts.UDF.Style_Number );
				//Client
				lpUDF.SetSortOrder( Consts.UDF.Client_ID_Number );
				
				if (lpUDF.Select(0))
				{
					// This is yes/no or lookup definition, to which we should add options as they come along 
					UdfSetup sYesNoTable = null;
					
					do
					{
						// Table_Id 2 rows are option items. They attach only to the yes/no or
						// lookup header read just before them and only when Type_Id matches. Every
						// other kind resets sYesNoTable so that stray items are dropped.
						if (lpUDF.Table_Id == 2)
						{
							if (sYesNoTable != null)
							{
								int nItemID = sYesNoTable.TypeId.m_iValue;
								
								//if not the same, skip
								if (lpUDF.Type_Id == nItemID)
								{
									UdfSetupTableItem item = new UdfSetupTableItem();
									item.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
							
									if (item.FillFromTable(lpUDF))
									{
										// Add item to the yesno or lookup table
										if (sYesNoTable.GetType().Equals(typeof(UdfSetupYesNoTable)))
											((UdfSetupYesNoTable) sYesNoTable).Items.Add(item);
										else
											((UdfSetupTable) sYesNoTable).Items.Add(item);
									}
								}
							}
						}
						else
						{
							
							// Style_Id 1024 marks a folder. It is tested before the kind bits,
							// because 1024 >> 8 gives kind 4, which would otherwise be dropped.
							if (1024 == lpUDF.Style_Id)
							{
								// This is a folder
								UdfSetupFolder sFolder = new UdfSetupFolder();
								sFolder.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

								if (sFolder.SetFromUdfDefTable(lpUDF))
								{
									returnedList.Add(sFolder);
								}
							}
							else
							{
								// Bits 8-12 of Style_Id hold the UDF kind: 0 yes/no or lookup, 1
								// date, 2 numeric, 3 alphanumeric, 6 age. Example: Style_Id 0x0305
								// gives kind 3 and low byte 5.
								int nUDFType = (((byte) (lpUDF.Style_Id >> 8)) & 0x1F);

								switch (nUDFType)
								{
									case 0:
									{
										// For kind 0 the low byte separates yes/no (2 or 3) from
										// lookup (any other value). Both kinds become the current
										// table so the item rows that follow can be attached to
										// them.
										if (((byte) lpUDF.Style_Id == 2) ||
											((byte) lpUDF.Style_Id == 3))
										{
											// This is a Yes/No defintion
											UdfSetupYesNoTable sYesNo = new UdfSetupYesNoTable();
											sYesNo.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

											if (sYesNo.SetFromUdfDefTable(lpUDF))
											{
												returnedList.Add(sYesNo);
												//Set yes/no table flag
												sYesNoTable = sYesNo;
											}
											else
											{
												sYesNoTable = null;
											}
										}
										else
										{
											// This is a Lookup definition
											UdfSetupTable sTable = new UdfSetupTable();
											sTable.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

											if (sTable.SetFromUdfDefTable(lpUDF))
											{
												returnedList.Add(sTable);
												//Set yes/no table flag
												sYesNoTable = sTable;
											}
											else
											{
												sYesNoTable = null;
											}
										}

										break;
									}
									case 1:
									{
										// This is a date
										//Reset yesno table
										sYesNoTable = null;

										// Check for formula
										int iInFormula = 0;
										// Bit 14 (16384) of Style_Id marks a formula field, which
										// gets a formula setup type and InitFormulaDefinition.
										if ((lpUDF.Style_Id & 16384) != 0)
											iInFormula = 1;

										if (1 == iInFormula)
										{
											UdfSetupDateFormula sDate = new UdfSetupDateFormula();
											sDate.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

											if (sDate.SetFromUdfDefTable(lpUDF))
											{
												InitFormulaDefinition(sDate);
												returnedList.Add(sDate);
											}
										}
										else
										{
											// This is a date
											UdfSetupDate sDate = new UdfSetupDate();
											sDate.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

											if (sDate.SetFromUdfDefTable(lpUDF))
												returnedList.Add(sDate);
										}

										break;
									}
									case 2:
									{
										// This is a numeric value
										//Reset yesno table
										sYesNoTable = null;

										// Check for formula
										int iInFormula = 0;
										if ((lpUDF.Style_Id & 16384) != 0)
											iInFormula = 1;

										if (1 == iInFormula)
										{
											UdfSetupNumericFormula sNumeric = new UdfSetupNumericFormula();
											sNumeric.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

											if (sNumeric.SetFromUdfDefTable(lpUDF))
											{
												InitFormulaDefinition(sNumeric);
												returnedList.Add(sNumeric);
											}
										}
										else
										{
											// This is a numeric value
											UdfSetupNumeric sNumeric = new UdfSetupNumeric();
											sNumeric.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

											if (sNumeric.SetFromUdfDefTable(lpUDF))
												returnedList.Add(sNumeric);
										}

										break;
									}
									case 3:
									{
										// This is an alphanumeric value
										//Reset yesno table
										sYesNoTable = null;

										// Check for formula
										int iInFormula = 0;
										if ((lpUDF.Style_Id & 16384) != 0)
											iInFormula = 1;

										if (1 == iInFormula)
										{
											UdfSetupAlphanumericFormula sAlpha = new UdfSetupAlphanumericFormula();
											sAlpha.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

											if (sAlpha.SetFromUdfDefTable(lpUDF))
											{
												InitFormulaDefinition(sAlpha);
												returnedList.Add(sAlpha);
											}
										}
										else
										{
											// This is an alphanumeric value
											UdfSetupAlphanumeric sAlpha = new UdfSetupAlphanumeric();
											sAlpha.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

											if (sAlpha.SetFromUdfDefTable(lpUDF))
												returnedList.Add(sAlpha);
										}

										break;
									}
									case 4:
									{
										break;
									}
									case 5:
									{
										break;
									}
									case 6:
									{
										// This is an Age
										UdfSetupAge sAge = new UdfSetupAge();
										sAge.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

										if (sAge.SetFromUdfDefTable(lpUDF))
										{
											InternalRefreshFormulaField(sAge);
											returnedList.Add(sAge);
										}
                                        break;
                                    }
								}
							}
						}
					} while (lpUDF.GetNext());
					lpUDF.EndSelect();
				}
				else
				{
					// Event code 2007 is treated as an empty result and yields an empty list. Any
					// other failed Select throws.
					if (2007 != lpUDF.GetLastEventCode())
					{
						throw new MxMaAccessReadException(lpUDF.GetLastEventDesc());
					}
				}
			}
			catch (COMException excep)
			{
				throw new MxMaAccessComException(excep.ToString());
			}
			
			// This cleanup is skipped when an exception is thrown, because it is not in a finally
			// block.
			lpUDF.Clear();
			MxAccess.ReleaseComObject(lpUDF);
			
			return returnedList;
		}
		

		/// <summary>
		/// 	Getting Value of UDF list from the Valraria database.
		/// </summary>
		/// <param name="nModuleTypeId">
		/// 	The key which represent the Valraria module
		/// </param>
		/// <param name="bJustSetupList">
		/// 	If false, definitions without a value are only returned when they are mandatory.
		/// </param>
		/// <param name="bInModule">
		/// 	Passed on when reading the field values.
		/// </param>
		/// <param name="bJustDefinedField">
		/// 	If true, definitions with a value are returned only once and yes/no definitions may get their default option.
		/// </param>
		/// <returns>The UdfDefinitionList .NET object, contains an UdfDefinition for each defined UDF</returns>
		private UdfDefinitionList ReadUdfDefinitionList(string nModuleTypeId, [MarshalAs(UnmanagedType.U1)] bool bJustSetupList, [MarshalAs(UnmanagedType.U1)] bool bInModule, [MarshalAs(UnmanagedType.U1)] bool bJustDefinedField)
		{
			System.Collections.ArrayList ucsBoolText = new System.Collections.ArrayList();
			bool bYesNoLookupFilter = false;
			try
			{
				MxKey Key = new MxKey(nModuleTypeId);
				// A non-empty Value1 in the module key enables adding default options for yes/no
				// definitions that have no stored value.
				bYesNoLookupFilter = (Key.Value1.Length > 0);

				if (Key.IsForObject(Consts.TableTypes.CLIENT))
				{
					ucsBoolText.Add(Consts.UDF.Table_Branch);
					ucsBoolText.Add(Consts.UDF.Table_Contact);
					ucsBoolText.Add(Consts.UDF.Table_Activity);
					ucsBoolText.Add(Consts.UDF.Table_Location);
					ucsBoolText.Add(Consts.UDF.Table_Employee);
					ucsBoolText.Add(Consts.UDF.Table_Home_Org);
					ucsBoolText.Add(Consts.UDF.Table_Client);
				}
				else if (Key.IsForObject(Consts.TableTypes.HOMEORGINFO))
				{
					ucsBoolText.Add(Consts.UDF.Table_Branch);
					ucsBoolText.Add(Consts.UDF.Table_Activity);
					ucsBoolText.Add(Consts.UDF.Table_Employee);
					ucsBoolText.Add(Consts.UDF.Table_Client);
				}
				else if (Key.IsForObject(Consts.TableTypes.EMPLOYEE))
				{
					ucsBoolText.Add(Consts.UDF.Table_Contact);
					ucsBoolText.Add(Consts.UDF.Table_Activity);
					ucsBoolText.Add(Consts.UDF.Table_Home_Org);
					ucsBoolText.Add(Consts.UDF.Table_Client);
				}
				else if (Key.IsForObject(Consts.TableTypes.BRANCH))
				{
					ucsBoolText.Add(Consts.UDF.Table_Location);
					ucsBoolText.Add(Consts.UDF.Table_Employee);
					ucsBoolText.Add(Consts.UDF.Table_Home_Org);
					ucsBoolText.Add(Consts.UDF.Table_Client);
				}
				else if (Key.IsForObject(Consts.TableTypes.CAMPAIGN))
				{
					// Quote
					ucsBoolText.Add(Consts.UdfModule.Quote);

					// Project
					ucsBoolText.Add(Consts.UdfModule.Project);

					// Service Ticket
					ucsBoolText.Add(Consts.UdfModule.ServiceTicket);

					// Opportunity
					ucsBoolText.Add(Consts.UdfModule.Opportunity);

					// Campaign
					ucsBoolText.Add(Consts.UdfModule.Campaign);

					ucsBoolText.Add(Consts.UdfModule.Order);
					ucsBoolText.Add(Consts.UdfModule.SalesProcess);
					ucsBoolText.Add(Consts.UdfModule.Document);
				}
			}
			catch (Exception)
			{
				bYesNoLookupFilter = false;
			}
			// The field values for the module are matched to definitions by type id. Only the
			// first matching field is linked, and it takes the definition's modifiable flag.
			UdfDefinitionList sUDFList = ReadUdfDefinitionList(nModuleTypeId);			

			Valraria.Data.UdfDefinitionList sUDFList2 = new Valraria.Data.UdfDefinitionList();
			MxFieldList oMxFields = ReadUdfValues(nModuleTypeId, "", bInModule, sUDFList);

			foreach ( UdfDefinition sUDFItem in sUDFList )
			{
				UdfDefinition sUDFItemNew = new UdfDefinition( sUDFItem );
				bool bFound = false;
			
				foreach ( MxField sField in oMxFields )
				{
					if (sField != null && sField.m_iOptionListId == sUDFItem.m_iTypeId)
					{
						// We found it										
						sField.m_bModifiable = sUDFItemNew.m_bModifiable;
						sUDFItemNew.m_Field = sField;
						sUDFList2.Add( sUDFItemNew );
						
						bFound = true;
						break;
					}
				}

				// If they wanted all the items for this field, we need to provide
				// an empty one if nothing was found
				if ( bJustDefinedField )
				{
					if ( bFound )
					{
						continue;
					}

					if ((true == bYesNoLookupFilter) && (true == sUDFItem.YesNoStyle))
					{
						//try to get the default option. if one found, this one needs to be added to the the array
						if ((0 == ucsBoolText.Count) || (true == ucsBoolText.Contains( System.Convert.ToString(sUDFItemNew.m_iClientType))))
							sUDFItemNew.NewEmptyField(true);

						// Only the first default option is added, and the definition is then
						// counted as found. This cast assumes NewEmptyField created an MxTable;
						// when the client type check fails, no default option is added.
						foreach ( Option o in sUDFItemNew.m_pItems )
						{
							if ((true == o.m_isDefault) && (sUDFItemNew.m_Field != null))
							{
								OptionList ol = ((MxTable)sUDFItemNew.m_Field).m_pItems;

								ol.Add(o);
								sUDFList2.Add( sUDFItemNew );
								bFound = true;
								break;
							}
						}
					}
				}

				// Or we want it anyway
				if ( !bFound )
				{
                    // When bJustSetupList is false, definitions without a value are kept only when
                    // they are mandatory.
                    if (!bJustSetupList)
					{
						if (false == sUDFItem.m_bMandatory )
						{
							continue;
						}
					}
				
					sUDFList2.Add( sUDFItemNew );
				}
			}
			return sUDFList2;
		}

		/// <summary>
		/// 	Checks whether the given owner id is accessible to the logged in user: no owner,
		/// 	the dedicated computer alias, the user itself or one of the user's groups.
		/// </summary>
		/// <returns>True if the owner id is accessible, else return false.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool ComputerAliasAccess(string pUserId)
		{
			GroupList pGroupList = GetGroupListForLoggedInUser( m_sLoginString );
			
			// Owner ids are compared ordinally. An empty owner id counts as accessible, and a null
			// id throws.
			if (0 == pUserId.Length)
				return true;

			if (pUserId.Equals(Consts.UDF._valraria_dedicated_comp_alias_id, StringComparison.Ordinal))
				return true;

			if ( m_sUserCode.Equals( pUserId, StringComparison.Ordinal) )
				return true;
			
			foreach ( Group mxGroup in pGroupList )
			{
				if ( mxGroup.InternalGroupId.ToString().Equals( pUserId, StringComparison.Ordinal) )
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// 	Reads the value of a UDF detail record and returns it as text according to the UDF type.
		/// </summary>
		/// <param name="sModuleData">
		/// 	The client id of the detail record.
		/// </param>
		/// <param name="nClientType">
		/// 	The contact number of the detail record.
		/// </param>
		/// <param name="nUDFType">
		/// 	The UDF type id.
		/// </param>
		/// <param name="pAlphaNumericValue">
		/// 	Receives the alphanumeric value.
		/// </param>
		/// <param name="pNumericValue">
		/// 	Receives the numeric value.
		/// </param>
		/// <param name="pDateValue">
		/// 	Receives the date value.
		/// </param>
		private void GetUdfDetailValue(string sModuleData, int nClientType, int nUDFType, ref string pAlphaNumericValue, ref string pNumericValue, ref string pDateValue, System.Globalization.CultureInfo oCultureInfo)
		{
			pAlphaNumericValue = "";
			pNumericValue = "";
			pDateValue = "";
			BridaTix.IDetail lpDetailTbl = m_pMaHost.CreateObject( Consts.DetailTbl_Name, m_sLoginString) as BridaTix.IDetail;
				
			try
			{    						
				lpDetailTbl.Clear();
				lpDetailTbl.Client_Id = sModuleData;
				lpDetailTbl.Contact_Number = nClientType;
				lpDetailTbl.Type_Id = nUDFType;
					
				if (lpDetailTbl.Select( 0 ) )
				{
					int iUIAttribute = (((byte) (lpDetailTbl.Style_Id >> 8)) & 0x1F);
					int iUDFTextMax = (byte) lpDetailTbl.Style_Id;
					
					//Retrieve colloumn value
					if (iUIAttribute == 1)
					{
						DateTime datetemp = System.DateTime.Parse( lpDetailTbl.DateCol );																        
						
						//Date check box 	
						if ((iUDFTextMax & 0x3) == 0x3)
							pDateValue = datetemp.ToString( m_oObjectCulture.DateTimeFormat.MonthDayPattern );
						else
							pDateValue = datetemp.ToString( m_oObjectCulture.DateTimeFormat.ShortDatePattern );
					}
					else if (iUIAttribute == 2)
					{
						// This changes the shared culture on the instance: the low byte of
						// Style_Id becomes the currency decimal digits for every later formatting.
						m_oObjectCulture.NumberFormat.CurrencyDecimalDigits = iUDFTextMax;
						double dNumericCol = lpDetailTbl.NumericCol;
						pNumericValue = dNumericCol.ToString( m_oObjectCulture.NumberFormat ); 
					}
					else if (iUIAttribute == 3)
					{
						pAlphaNumericValue = lpDetailTbl.AlphaNumericCol;
					}
					lpDetailTbl.EndSelect();
				}
			}
			catch (Exception)
			{
			}
			lpDetailTbl.Clear();
			MxAccess.ReleaseComObject(lpDetailTbl);
		}

		/// <summary>
		/// 	Return the descriptions of the yes/no and lookup detail records
		/// </summary>
		/// <param name="sModuleData">
		/// 	The client id of the detail records.
		/// </param>
		/// <param name="nClientType">
		/// 	The contact number of the detail records.
		/// </param>
		/// <param name="nUDFType">
		/// 	The UDF type id.
		/// </param>
		/// <returns>The list of descriptions</returns>
		private ArrayList GetAlphaFormulaData(string sModuleData, int nClientType, int nUDFType)
		{
			ArrayList sAlphaFormulaData = new ArrayList();
			BridaTix.IDetail lpDetailTbl = m_pMaHost.CreateObject( Consts.DetailTbl_Name, m_sLoginString) as BridaTix.IDetail;
				
			try
			{    						
				lpDetailTbl.Clear();
				lpDetailTbl.Client_Id = sModuleData;
				lpDetailTbl.Contact_Number = nClientType;
				lpDetailTbl.Type_Id = nUDFType;
					
				if (lpDetailTbl.Select( 0 ) )
				{
					do
					{
						int iUIAttribute = (((byte) (lpDetailTbl.Style_Id >> 8)) & 0x1F);

						if (iUIAttribute == 0)
						{																					

							string pAlphaCol = lpDetailTbl.Description.ToString();						
							sAlphaFormulaData.Add ( pAlphaCol );
						}
					} while (lpDetailTbl.GetNext());
					lpDetailTbl.EndSelect();
				}
			}
			catch (Exception)
			{
			}
			lpDetailTbl.Clear();
			MxAccess.ReleaseComObject(lpDetailTbl);
			return sAlphaFormulaData;
		}

		/// <summary>
		/// 	Set Data to MxField
		/// </summary>
		/// <param name="pMxList">
		/// 	The MxFieldList.NET Object for reference.
		/// </param>
		/// <param name="pMxVariedList">
		/// 	The MxTable.NET Object for reference.
		/// </param>
		/// <param name="pDetailTbl">
		/// 	The detail record to read from.
		/// </param>
		private void SetMxFieldData(ref MxFieldList pMxList, ref MxTable pMxVariedList, BridaTix.IDetail pDetailTbl)
		{			
			Option sOption;
		
			// The switch uses the same kind bits as the setup read. Age (6) and other kinds throw
			// here.
			switch ( (((byte) ((int) pDetailTbl.Style_Id >> 8)) & 0x1f) )
			{
				case 0:
					// Consecutive item rows of one lookup share a single MxTable. A new table
					// starts when the type id changes or when the caller has reset it to null.
					if ((pMxVariedList == null) || (pMxVariedList.m_iOptionListId != pDetailTbl.Type_Id))
					{
						pMxVariedList = new MxTable( pDetailTbl.Detail_Name, pDetailTbl.Detail_Name, pDetailTbl.Type_Id );
						int nType = pDetailTbl.Style_Id;

						pMxVariedList.m_iOptionListVariable = nType;
						// Check for read only rights
						pMxVariedList.m_bModifiable = (0 != pDetailTbl.Priv ? ComputerAliasAccess(pDetailTbl.Owner_Id) || AllowAccessPrivateUDF() : true);

						// Return all the fields that are part of the MxField array
						pMxList.Add( pMxVariedList );
					}

					//return all the table items.
					sOption = new Option(pDetailTbl.Type_Id);

					// Address book options 60001 to 60004 show localized names in place of the
					// stored item text. They get no alternate sort value.
					if (pDetailTbl.Type_Id == 60031)//address book.
					{
						//uses the same set of defined addressbook order
						sOption.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
						sOption.OwnerAddressBookUserId = GetLoggedInUserId();

						System.Resources.ResourceManager lpResManager = new System.Resources.ResourceManager( "Valraria.Strings", this.GetType().Assembly );
					
						if( pDetailTbl.Code_Id == 60001 )
						{
							sOption.m_sDisplayVal = sOption.getRidOfAccelerator( lpResManager , "udf_ab_dept_f_type" );
						}
						else if( pDetailTbl.Code_Id == 60002 )
						{
							sOption.m_sDisplayVal = sOption.getRidOfAccelerator( lpResManager , "udf_ab_store_f_type" );
						}
						else if( pDetailTbl.Code_Id == 60003 )
						{
							sOption.m_sDisplayVal = sOption.getRidOfAccelerator( lpResManager , "udf_ab_sales_f_type" );
						}
						else if( pDetailTbl.Code_Id == 60004 )
						{
							sOption.m_sDisplayVal = sOption.getRidOfAccelerator( lpResManager , "udf_ab_home_f_type" );
						}
						else
						{
							sOption.m_sDisplayVal = pDetailTbl.Table_Item;
						}
					}
					else
					{
						sOption.m_sDisplayVal = pDetailTbl.Table_Item;
						sOption.m_sAlternateSortValue = Convert.ToString(SortOption(pDetailTbl.CustomSort, pDetailTbl.Table_Item));
					}

					sOption.m_sFieldVal = Convert.ToString(pDetailTbl.Code_Id);
					sOption.m_isDefault = false;
					pMxVariedList.m_pItems.Add(sOption);

					break;
				case 1:
					MxDateTime sMxDate = new MxDateTime( pDetailTbl.Detail_Name, pDetailTbl.Detail_Name, true, true );

					// No year display/entry if for MM/DD (3)
					if (0x3 == ( (int) pDetailTbl.Style_Id & 0x3) )
					{
						sMxDate.m_bNoYear = true;
					}
					sMxDate.ValueNoCheck = pDetailTbl.DateCol;

					sMxDate.m_iOptionListId = pDetailTbl.Type_Id;
					sMxDate.m_iOptionListVariable = pDetailTbl.Style_Id;
					// Check for read only rights
					sMxDate.m_bModifiable = (0 != pDetailTbl.Priv ? ComputerAliasAccess(pDetailTbl.Owner_Id) || AllowAccessPrivateUDF() : true);
					pMxList.Add( sMxDate );

					break;
				case 2:
					MxDouble sMxDouble = new MxDouble( pDetailTbl.Detail_Name, pDetailTbl.Detail_Name, -2.0E+300, 2.0E+300, (byte) pDetailTbl.Style_Id, true );

					if (pDetailTbl.DataType == 34)
						sMxDouble.m_displayCurrency = true;
					else
						sMxDouble.m_displayCurrency = false;

					sMxDouble.m_dValue = pDetailTbl.NumericCol;
					sMxDouble.m_iOptionListId = pDetailTbl.Type_Id;
					sMxDouble.m_iOptionListVariable = pDetailTbl.Style_Id;
					// Check for read only rights
					sMxDouble.m_bModifiable = (0 != pDetailTbl.Priv ? ComputerAliasAccess(pDetailTbl.Owner_Id) || AllowAccessPrivateUDF() : true);

					// Fix min/max to be based on the specified fixed point decimals
					int decimals = (byte) pDetailTbl.Style_Id;
					double dPowerOfValue =  Math.Pow( 10.0, -decimals );
					double dMax = ( Math.Pow (10.0, 15.0) - 1) * dPowerOfValue;

					sMxDouble.m_dMaximumValue = dMax;
					sMxDouble.m_dMinimumValue = dMax * -1.0;

					pMxList.Add( sMxDouble );
				
					break;
				case 3:
					// A long text flag (8192) on data types 35 or 163 allows 749 characters.
					// Otherwise the low byte is the maximum length.
					int nMaxSize = (((int) pDetailTbl.Style_Id & 8192) != 0 && (pDetailTbl.DataType == 35 || pDetailTbl.DataType == 163)) 
						? 749 : (byte) pDetailTbl.Style_Id;
					MxString sMxString = new MxString( pDetailTbl.Detail_Name, pDetailTbl.Detail_Name, 0, nMaxSize, true );
				
					sMxString.m_sValue = pDetailTbl.AlphaNumericCol;
					sMxString.m_iOptionListId = pDetailTbl.Type_Id;
					sMxString.m_iOptionListVariable = pDetailTbl.Style_Id;
					sMxString.m_iMaximumLength = nMaxSize;
					// Check for read only rights
					sMxString.m_bModifiable = ( 0 != pDetailTbl.Priv ? ComputerAliasAccess(pDetailTbl.Owner_Id) || AllowAccessPrivateUDF() : true);

					pMxList.Add( sMxString );

					break;
				default:
					throw new MxMaAccessReadException( Consts.Errors.UnknownUdfType );
            }
			   
		}

		/// <summary>
		/// 	Set up the key value and data of UDF to corresponding dictionary arrays.
		/// </summary>
		/// <param name="pUdfList">
		/// 	The List of UDF
		/// </param>
		/// <param name="pDetailTbl">
		/// 	The detail record to read from.
		/// </param>
		/// <param name="pMxVariedList">
		/// 	The current yes/no or lookup field.
		/// </param>
		/// <param name="pDetailBuffer">
		/// 	The key of the previously handled detail record.
		/// </param>
		/// <returns>The key of the handled detail record.</returns>
		private string SetKeyValueDataToUDFDictionary(ref Dictionary<string, MxFieldList> pUdfList, ref BridaTix.IDetail pDetailTbl, ref MxTable pMxVariedList, string pDetailBuffer)
		{
			MxFieldList pMxList = null;
			string pBuffer = "";

			// The record is skipped only when both write and read are private and inaccessible to
			// the user, and the user lacks the override right. An empty return makes the next call
			// restart the lookup table.
			if ((1 == pDetailTbl.Priv) && 
				(!ComputerAliasAccess(pDetailTbl.Owner_Id)) && 
				(1 == pDetailTbl.ReadPriv) &&
				(!ComputerAliasAccess(pDetailTbl.ReadOnly_Id)) &&
                (!AllowAccessPrivateUDF()))
				return pBuffer;

			// Type 60036 is never placed in the result.
			if (pDetailTbl.Type_Id == 60036)
			{
				return pBuffer;
			}

			string pValues = pDetailTbl.Client_Id;

			string nCntNumber = Convert.ToString(pDetailTbl.Contact_Number);
			// Fields are grouped per client id and contact number. The buffer adds the type id so
			// the caller can see when a new definition begins.
			string sKey = pValues + Consts.AllowDot + nCntNumber;

			pBuffer = sKey + Consts.AllowDot + Convert.ToString(pDetailTbl.Type_Id);
					
			if (0 != pDetailBuffer.CompareTo( pBuffer ))
				pMxVariedList = null;
					
			if (pUdfList.ContainsKey(sKey))
			{
				pMxList = (MxFieldList)pUdfList[sKey];
				SetMxFieldData(ref pMxList, ref pMxVariedList, pDetailTbl);
			}
			else
			{
				MxFieldList tmpList = new MxFieldList();
						
				SetMxFieldData(ref tmpList, ref pMxVariedList, pDetailTbl);
				pUdfList.Add(sKey, tmpList);
			}

			return pBuffer;
		}

		/// <summary>
		/// 	Delete selected UDF fields and their items and nested items.
		/// </summary>
		/// <param name="lDefinition">
		/// 	The UDF type id to delete.
		/// </param>
		private void DeleteEntireUDF(int lDefinition, uint lData_Machine_ID, uint lSequence_Number, int nLoopCount)
		{						
			// nLoopCount limits the recursion depth so that a cycle in the definitions cannot
			// recurse forever. Zero stops at once.
			if (nLoopCount == 0)
				return;

			if (lDefinition == 0)
				return;

			// Delete children objects first
			BridaTix.IUDFDefsTbl lpUDFDefTbl = m_pMaHost.CreateObject( Consts.UDFDefsTbl_Name, m_sLoginString) as BridaTix.IUDFDefsTbl;			
			
			lpUDFDefTbl.Clear();
           
			lpUDFDefTbl.Code_Id = lDefinition;
			lpUDFDefTbl.Table_Id = 1;

			if (lpUDFDefTbl.Select(0))
			{
				// Child definitions (Code_Id equal to this type) are deleted first, each with one
				// fewer level remaining.
				int itemp = nLoopCount - 1;
				do
				{
					DeleteEntireUDF(lpUDFDefTbl.Type_Id, (uint)lpUDFDefTbl.Data_Machine_Id, (uint)lpUDFDefTbl.Sequence_Number, itemp);
				}
				while (lpUDFDefTbl.GetNext());
			}
			lpUDFDefTbl.Clear();
            
            // Delete values
			BridaTix.IUDFValuesTbl lpUDFValuesTbl =  m_pMaHost.CreateObject( Consts.UDFValsTbl_Name, m_sLoginString) as BridaTix.IUDFValuesTbl;

			lpUDFValuesTbl.Clear();
			lpUDFValuesTbl.Type_Id = lDefinition;
			
			if (lpUDFValuesTbl.Select(0))
			{
				do
				{
					lpUDFValuesTbl.Delete();
				}
				while (lpUDFValuesTbl.GetNext());
			}										
			
			lpUDFValuesTbl.Clear();
			MxAccess.ReleaseComObject(lpUDFValuesTbl);
			RemoveSortOrder(lDefinition, -1);
		
			// Formulas are removed only when both record ids are non-zero. Failures here are
			// ignored so that the definition is still deleted.
			if (0 < lData_Machine_ID && 0 < lSequence_Number)
			{
                // Delete formula
                BridaTix.IFormulaTbl lpFormulaDefTbl;

                try
                {
                    UdfCalculation mUdfCalculator = new UdfCalculation();
                    mUdfCalculator.DeleteFormula(lData_Machine_ID, lSequence_Number, m_sLoginString, (BridaTix.IMaHost)m_pMaHost);
                    mUdfCalculator.DeleteMandatoryFormula(lData_Machine_ID, lSequence_Number, m_sLoginString, (BridaTix.IMaHost)m_pMaHost);

                    // Delete Formula...
                    lpFormulaDefTbl = m_pMaHost.CreateObject(Consts.FormulaTbl_Name, m_sLoginString) as BridaTix.IFormulaTbl;
                    lpFormulaDefTbl.Clear();

                    lpFormulaDefTbl.Ref_Data_Machine_Id = (int)lData_Machine_ID;
                    lpFormulaDefTbl.Ref_Sequence_Number = (int)lSequence_Number;
                    lpFormulaDefTbl.Record_Type = 3;

                    if (lpFormulaDefTbl.Select(1))
                    {
                        lpFormulaDefTbl.Delete();
                    }
                    lpFormulaDefTbl.Clear();

                    MxAccess.ReleaseComObject(lpFormulaDefTbl);
                }
                catch (Exception)
                {
                }
			}

			// Delete definitions
			try
			{
				lpUDFDefTbl.Clear();
				// Remove them all
				lpUDFDefTbl.Type_Id = lDefinition;

				if (lpUDFDefTbl.Select( 0 ) )
				{
					do
					{
						object oDescription = null;
						lpUDFDefTbl.GetDescription( out oDescription );

						// Set the description to null (force the memo data to be deleted as well)
						if ( oDescription != null )
						{
							lpUDFDefTbl.SetDescription( "" );
						}

						if ( !lpUDFDefTbl.Delete() )
						{
							throw new MxMaAccessDeleteException( lpUDFDefTbl.GetLastEventDesc() );
						}
					}
					while (lpUDFDefTbl.GetNext());
				}
				else
				{
					// Finding no definition row for the type id is an error, even after the values
					// are gone.
					throw new MxFindObjectException();
				}
			}
			catch (COMException excep)
			{
				throw new MxMaAccessComException(excep.ToString());
			}
			lpUDFDefTbl.Clear();
			MxAccess.ReleaseComObject(lpUDFDefTbl);
		}

		/// <summary>
		/// 	Remove the custom sort order from a UDF definition and its nested definitions.
		/// </summary>
		/// <param name="lDefinition">
		/// 	The UDF type id whose sort order needs to be removed.
		/// </param>
		/// <param name="nLoopCount">
		/// 	The number of nesting levels still to handle.
		/// </param>
		private void RemoveSortOrder(int lDefinition, int nLoopCount)
		{			
			if (nLoopCount == 0)
				return;

			if (lDefinition == 0)
				return;

			BridaTix.IUDFDefsTbl lpUDFDefTbl = m_pMaHost.CreateObject( Consts.UDFDefsTbl_Name, m_sLoginString) as BridaTix.IUDFDefsTbl;							
			
			lpUDFDefTbl.Clear();

			try
			{
				// Children first
				lpUDFDefTbl.Code_Id = lDefinition;
				lpUDFDefTbl.Table_Id = 1;

				if (lpUDFDefTbl.Select( 0 ) )
				{
					int itemp = nLoopCount - 1;
					do
					{
						RemoveSortOrder(lpUDFDefTbl.Type_Id, itemp);
					}
					while (lpUDFDefTbl.GetNext());
				}

				lpUDFDefTbl.Clear();
				lpUDFDefTbl.Type_Id = lDefinition;
				lpUDFDefTbl.Table_Id = 1;
				
				// Exactly one header row is expected. A missing row throws, and a zero CustomSort
				// is left untouched.
				if (lpUDFDefTbl.Select( 1 ) )
				{
					if (lpUDFDefTbl.CustomSort!= 0)
					{
						lpUDFDefTbl.CustomSort = 0;
						if( !lpUDFDefTbl.Update() )
						{
							throw new MxMaAccessUpdateException( lpUDFDefTbl.GetLastEventDesc() );
						}
					}

					lpUDFDefTbl.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch (COMException excep)
			{
				throw new MxMaAccessComException(excep.ToString());
			}
			// The COM object is not released when an exception is thrown.
			MxAccess.ReleaseComObject(lpUDFDefTbl);
		}

		/// <summary>
		/// 	Check the rights to modify other users' private entries
		/// </summary>
		/// <returns>True if the Logged in User may modify other users' private entries, else False.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool AllowAccessPrivateUDF()
		{
			return GetLoggedInUser( m_sLoginString ).Rights.AllowModifyOtherUsersPrivateEntries.Value;
		}

		/// <summary>
		/// 	Initialize the module
		/// </summary>
		/// <param name="sModule">
		/// 	The module to work with.
		/// </param>
		private void InitModule(string sModule)
		{
			m_sModule = sModule;
			m_pChangeLogList.Clear();
		}

		/// <summary>
		/// 	Check the Valraria reserve UDF type. Return false if its not matching the current Valraria reserve UDF type.
		/// </summary>
		/// <param name="pMxUDFName">
		/// 	The UDF name.
		/// </param>
		/// <returns>True or false.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsValrariaReserveUDF(string pMxUDFName)
		{
			bool returnValue = false;

			try
			{								
				MxKey sKey =  new MxKey( pMxUDFName );

				if (sKey.IsForObject( Consts.LayoutManager.TableTypeClient ))
					returnValue = true;
				else if (sKey.IsForObject( Consts.LayoutManager.TableTypeHomeOrg ))
					returnValue = true;
				else if (sKey.IsForObject( Consts.TableTypes.CLIENT ))
					returnValue = true;
				else
				{
					// Any other key counts as reserved only when m_bLogToNote is set. An unparsable name
					// counts as not reserved.
					if (m_bLogToNote)
						returnValue = true;
				}
			}
			catch (Exception)
			{
				returnValue = false;
			}
			
			return returnValue;
		}
	}
}
