/*
 * Parses, stores, loads, deletes and evaluates formulas attached to user-defined fields. The
 * formulas are either value formulas or mandatory-field conditions, kept in the host's formula
 * table keyed by data machine id, sequence number and formula kind. Editing methods parse readable
 * text with FormulaParser and check its result type. They then write a readable text column and a
 * serialized FormulaProgram column, and force LookupCache and FormulaCache to reload when a row
 * actually changed. Evaluation methods first make sure both static caches are loaded for the
 * connection key and select matching FormulaProgram entries by dependency key. They then recompute
 * stored values for one record, run bulk recalculation through ContactFieldSync.RunSync, or
 * evaluate values the caller sends as comma-separated four-letter encoded strings. Each
 * needed-fields method pairs with a calculated-fields method that reads the caller's values by
 * position in the same order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace Valraria.SharedUtilities.Calculation
{
	/// <summary>
	/// Contract the class below fulfils; its uint results are ErrorConstant codes cast to uint, and
	/// each Mandatory variant works on condition formulas (FormulaType.MANDATORY_CONDITION) where
	/// the plain variant works on value formulas.
	/// </summary>
	public interface IUdfCalculation
	{
		//	returns 0 for success ERROR code if fail
		uint ParseFormula(string readableFormula, TableID recordType,
				ReturnType udfType, string loginString, BridaTix.IMaHost MaHost, string sUserId);
		uint ParseMandatoryFormula(string readableFormula, TableID recordType,
			string loginString, BridaTix.IMaHost MaHost, string sUserId);

		/// <summary>
		/// The formula comes back through readableFormula, which the implementation resets to an
		/// empty string before any lookup, so a false result always leaves it empty.
		/// </summary>
		bool LoadFormula(ref string readableFormula, uint CalcUDFDataMachineID,
				uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost);
		bool LoadMandatoryFormula(ref string readableFormula,
			uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString,
			BridaTix.IMaHost MaHost);

		//	return various error codes
		uint UpdateFormula(string readableFormula, uint CalcUDFDataMachineID,
				uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost, string sUserId);
		uint UpdateMandatoryFormula(string readableFormula, uint CalcUDFDataMachineID,
			uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost, string sUserId);

		bool DeleteFormula(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber,
							string loginString, BridaTix.IMaHost MaHost);
		bool DeleteMandatoryFormula(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber,
			string loginString, BridaTix.IMaHost MaHost);
		void RefreshForDurationUDFUpdate(string loginString, BridaTix.IMaHost MaHost);

		//	return truth on succes
		bool RecalculateCurrencyFormulasCallbackCOM(string loginString, BridaTix.IMaHost MaHost, uint chunkSize, IntPtr callBackFunction_int);
		bool RecalculateCurrencyFormulasCallbackNET(string loginString, BridaTix.IMaHost MaHost, uint chunkSize, Delegate callBackDelegate_int);

		bool RecalculateFormulaCallbackCOM(uint CalcUDFDataMachineID,
			uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost, uint chunkSize, IntPtr callBackFunction_int);
		bool RecalculateFormulaCallbackNET(uint CalcUDFDataMachineID,
			uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost, uint chunkSize, Delegate callBackDelegate_int);
			
		bool RecalculateFormula(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost,
			uint chunkSize, uint sleepMilliseconds);

		bool GetCurrencyFormulas(ref uint currencyFormulas, string loginString, BridaTix.IMaHost MaHost);
		bool RecalculateCurrencyFormulas(string loginString, BridaTix.IMaHost MaHost, uint chunkSize, uint sleepMilliseconds);

		bool CalculateForUDFModification(int UDFTypeID, TableID recordType, string ClientID, int ContactNumber, string loginString, BridaTix.IMaHost MaHost);
		bool CalculateForRecordAndUDFModification(TableID recordType, string commaSeparatedUDFTypeIDs, string ClientID, int ContactNumber, string loginString, BridaTix.IMaHost MaHost);
		List<string> GetDurationFields(TableID recordType, string loginString, BridaTix.IMaHost MaHost, List<int> typeIds);
		string GetDependentFieldsStringDuration(String fieldKey, TableID recordType, string loginString, BridaTix.IMaHost MaHost);

		/// <summary>
		/// Pairs with GetCalculatedFieldsAndValuesForUDFChange: the entries returned here give the
		/// order in which that method reads values out of its neededValues argument, so both calls
		/// must use the same UDF type and record type.
		/// </summary>
		bool GetNeededFieldsForUDFChange(int UDFTypeID, TableID recordType, out string neededFields, string loginString, BridaTix.IMaHost MaHost);
		bool GetCalculatedFieldsAndValuesForUDFChange(UInt32 UDFTypeID, TableID recordType, string neededValues, out string AffectedFields,
														out string AffectedValues, string loginString, BridaTix.IMaHost MaHost);

		bool GetNeededFieldsForRecordChange(TableID recordType, out string neededFields, string loginString, BridaTix.IMaHost MaHost);
		bool GetCalculatedFieldsAndValuesForRecordChange(TableID recordType, string neededValues, out string AffectedFields,
														out string AffectedValues, string loginString, BridaTix.IMaHost MaHost);


		//	Calls needed for mandatory field conditions
		bool GetDependentUdfTypeIds(TableID recordType, out string typeIdList, string loginString, BridaTix.IMaHost MaHost);
		bool GetNeededFieldsForMandatoryCheck(TableID recordType, out string neededFields, string loginString, BridaTix.IMaHost MaHost);
		bool GetCalculatedMandatoryFields(TableID recordType, string neededValues, out string AffectedFields, out string AffectedValues, string loginString, BridaTix.IMaHost MaHost);

		bool MandatoryGetNeededFieldsForUDFChange(int UDFTypeID, TableID recordType, out string neededFields, string loginString, BridaTix.IMaHost MaHost);
		bool MandatoryGetCalculatedFieldsAndValuesForUDFChange(UInt32 UDFTypeID, TableID recordType, string neededValues, out string AffectedFields,
														out string AffectedValues, string loginString, BridaTix.IMaHost MaHost);
		bool MandatoryGetNeededFieldsForRecordChange(TableID recordType, out string neededFields, string loginString, BridaTix.IMaHost MaHost);
		bool MandatoryGetCalculatedFieldsAndValuesForRecordChange(TableID recordType, string neededValues, out string AffectedFields,
														out string AffectedValues, string loginString, BridaTix.IMaHost MaHost);

		/// <summary>
		/// Unlike the other UDF-change lookups, this one answers from FormulaCache.LookupTypeIds
		/// through GetDependentFieldsStringDuration instead of splitting formula references.
		/// </summary>
		bool DurationGetNeededFieldsForUDFChange(int UDFTypeID, TableID recordType, out string neededFields, string loginString, BridaTix.IMaHost MaHost);
	};

	/// <summary>
	/// The fixed Guid gives the class a stable COM identity. The class keeps no fields of its own:
	/// each call receives the login string and host and reaches shared state only through the
	/// static LookupCache and FormulaCache.
	/// </summary>
	[Guid("28CAC349-D1E5-4e9c-AB33-F0AB6ED85034")]
	public class UdfCalculation: IUdfCalculation
	{
		/// <summary>
		/// Progress callback signature; the NET entry points cast the caller's Delegate to this
		/// type before marshalling it, so a delegate of any other type fails at that cast.
		/// </summary>
		public delegate void ProgressCallback(int p);

		/// <summary>
		/// These numbers are written into the Record_Type column of the formula table, so a formula
		/// row is found by machine id, sequence number and this kind together; changing a value
		/// would orphan stored rows.
		/// </summary>
		public enum FormulaType
		{
			FORMULA_VALUED_UDF		= 1,
			MANDATORY_CONDITION		= 2,
			AGE_REFERENCE_FIELD		= 3,
		};

		/// <summary>
		/// Codes returned as uint by the parse and update methods, with 0 meaning success; the
		/// parser reports codes through its ref argument and this class adds the type-mismatch and
		/// field-not-found cases itself.
		/// </summary>
		public enum ErrorConstant
		{
			NO_ERROR										= 0,
			ERROR_EMPTY_EXPRESSION							= 1,
			ERROR_UNMATCHED_PARENTHESIS						= 2,
			ERROR_UNMATCHED_FIELDBRACE						= 3,
			ERROR_UNMATCHED_DOUBLE_QUOTES					= 4,
			ERROR_FIELD_NOT_RECOGNIZED						= 5,
			ERROR_SYMBOL_NOT_RECOGNIZED						= 6,
			ERROR_KEYWORD_NOT_RECOGNIZED					= 7,
			ERROR_LPAREN_EXPECTED							= 8,
			ERROR_COMMA_EXPECTED							= 9,
			ERROR_STRING_OR_NUMERIC_OR_DATE_EXPECTED		= 10,
			ERROR_DATE_OR_NUMERIC_EXPECTED					= 11,
			ERROR_STRING_OR_NUMERIC_EXPECTED				= 12,
			ERROR_CONDITION_EXPECTED						= 13,
			ERROR_DATE_EXPECTED								= 14,
			ERROR_STRING_EXPECTED							= 15,
			ERROR_NUMERIC_EXPECTED							= 16,
			ERROR_FUNCTION_OR_VALUE_OR_UNARY_OPERATOR_EXPECTED	= 17,
			ERROR_OPERATOR_EXPECTED							= 18,
			ERROR_LEFT_OPERAND_NOT_NUMERIC					= 19,
			ERROR_LEFT_OPERAND_NOT_STRING_NUMERIC			= 20,
			ERROR_LEFT_OPERAND_NOT_DATE_NUMERIC				= 21,
			ERROR_LEFT_OPERAND_NOT_STRING_NUMERIC_DATE		= 22,
			ERROR_LEFT_OPERAND_NOT_CONDITION				= 23,
			ERROR_EXPRESSION_DOES_NOT_MATCH_UDF_TYPE		= 24,
			ERROR_NEED_FULL_ACCESS_TO_FIELD					= 25,
			ERROR_EXPRESSION_NOT_CONDITION_TYPE				= 26,
		};

		/// <summary>
		/// The ErrorConstant codes under the names the data layer (015) reads them by: a ParseFormula
		/// result cast to this enum.
		/// </summary>
		public enum UDFFormulaError
		{
			UdfFormulaNoError = ErrorConstant.NO_ERROR,
			UdfFormulaEmptyExpression = ErrorConstant.ERROR_EMPTY_EXPRESSION,
			UdfFormulaMatchedParentheses = ErrorConstant.ERROR_UNMATCHED_PARENTHESIS,
			UdfFormulaMatchedFieldBraces = ErrorConstant.ERROR_UNMATCHED_FIELDBRACE,
			UdfFormulaMatchedDoubleQuotes = ErrorConstant.ERROR_UNMATCHED_DOUBLE_QUOTES,
			UdfFormulaRecognizedField = ErrorConstant.ERROR_FIELD_NOT_RECOGNIZED,
			UdfFormulaRecognizedSymbol = ErrorConstant.ERROR_SYMBOL_NOT_RECOGNIZED,
			UdfFormulaRecognizedKeyword = ErrorConstant.ERROR_KEYWORD_NOT_RECOGNIZED,
			UdfFormulaExpectedLeftParenthesis = ErrorConstant.ERROR_LPAREN_EXPECTED,
			UdfFormulaExpectedComma = ErrorConstant.ERROR_COMMA_EXPECTED,
			UdfFormulaCheckForStringOrNumericOrDate = ErrorConstant.ERROR_STRING_OR_NUMERIC_OR_DATE_EXPECTED,
			UdfFormulaCheckForDateOrNumeric = ErrorConstant.ERROR_DATE_OR_NUMERIC_EXPECTED,
			UdfFormulaCheckForStrOrNumeric = ErrorConstant.ERROR_STRING_OR_NUMERIC_EXPECTED,
			UdfFormulaCheckCondition = ErrorConstant.ERROR_CONDITION_EXPECTED,
			UdfFormulaCheckForDate = ErrorConstant.ERROR_DATE_EXPECTED,
			UdfFormulaCheckForStr = ErrorConstant.ERROR_STRING_EXPECTED,
			UdfFormulaCheckForNumeric = ErrorConstant.ERROR_NUMERIC_EXPECTED,
			UdfFormulaUnaryOperator = ErrorConstant.ERROR_FUNCTION_OR_VALUE_OR_UNARY_OPERATOR_EXPECTED,
			UdfFormulaCheckForOperator = ErrorConstant.ERROR_OPERATOR_EXPECTED,
			UdfFormulaNumericLeftOperand = ErrorConstant.ERROR_LEFT_OPERAND_NOT_NUMERIC,
			UdfFormulaStringLeftOperand = ErrorConstant.ERROR_LEFT_OPERAND_NOT_STRING_NUMERIC,
			UdfFormulaDateLeftOperand = ErrorConstant.ERROR_LEFT_OPERAND_NOT_DATE_NUMERIC,
			UdfFormulaStringNumericDateLeftOperand = ErrorConstant.ERROR_LEFT_OPERAND_NOT_STRING_NUMERIC_DATE,
			UdfFormulaConditionLeftOperand = ErrorConstant.ERROR_LEFT_OPERAND_NOT_CONDITION,
			UdfFormulaExpressionForProperUdfType = ErrorConstant.ERROR_EXPRESSION_DOES_NOT_MATCH_UDF_TYPE,
			UdfFormulaNoFullAccess = ErrorConstant.ERROR_NEED_FULL_ACCESS_TO_FIELD,
			UDFFormulaExpressionNotConditionType = ErrorConstant.ERROR_EXPRESSION_NOT_CONDITION_TYPE,
		};

		/// <summary>
		/// The ErrorConstant codes under the names the data layer (015) reads a ParseMandatoryFormula
		/// result by.
		/// </summary>
		public enum ParseError
		{
			No_Error = ErrorConstant.NO_ERROR,
			Error_EmptyExpression = ErrorConstant.ERROR_EMPTY_EXPRESSION,
			Error_MatchedParentheses = ErrorConstant.ERROR_UNMATCHED_PARENTHESIS,
			Error_MatchedFieldBrace = ErrorConstant.ERROR_UNMATCHED_FIELDBRACE,
			Error_MatchedDoubleQuotes = ErrorConstant.ERROR_UNMATCHED_DOUBLE_QUOTES,
			Error_RecognizedField = ErrorConstant.ERROR_FIELD_NOT_RECOGNIZED,
			Error_RecognizedSymbol = ErrorConstant.ERROR_SYMBOL_NOT_RECOGNIZED,
			Error_RecognizedKeyword = ErrorConstant.ERROR_KEYWORD_NOT_RECOGNIZED,
			Error_ExpectedLeftParenthesis = ErrorConstant.ERROR_LPAREN_EXPECTED,
			Error_ExpectedComma = ErrorConstant.ERROR_COMMA_EXPECTED,
			Error_CheckForStringOrNumericOrDate = ErrorConstant.ERROR_STRING_OR_NUMERIC_OR_DATE_EXPECTED,
			Error_CheckForDateOrNumeric = ErrorConstant.ERROR_DATE_OR_NUMERIC_EXPECTED,
			Error_CheckForStringOrNumeric = ErrorConstant.ERROR_STRING_OR_NUMERIC_EXPECTED,
			Error_CheckCondition = ErrorConstant.ERROR_CONDITION_EXPECTED,
			Error_CheckForDate = ErrorConstant.ERROR_DATE_EXPECTED,
			Error_CheckForString = ErrorConstant.ERROR_STRING_EXPECTED,
			Error_CheckForNumeric = ErrorConstant.ERROR_NUMERIC_EXPECTED,
			Error_UnaryOperator = ErrorConstant.ERROR_FUNCTION_OR_VALUE_OR_UNARY_OPERATOR_EXPECTED,
			Error_CheckForOperator = ErrorConstant.ERROR_OPERATOR_EXPECTED,
			Error_NumericLeftOperand = ErrorConstant.ERROR_LEFT_OPERAND_NOT_NUMERIC,
			Error_StringLeftOperand = ErrorConstant.ERROR_LEFT_OPERAND_NOT_STRING_NUMERIC,
			Error_DateLeftOperand = ErrorConstant.ERROR_LEFT_OPERAND_NOT_DATE_NUMERIC,
			Error_StringNumericDateLeftOperand = ErrorConstant.ERROR_LEFT_OPERAND_NOT_STRING_NUMERIC_DATE,
			Error_ConditionLeftOperand = ErrorConstant.ERROR_LEFT_OPERAND_NOT_CONDITION,
			Error_Expression_ForProperUdfType = ErrorConstant.ERROR_EXPRESSION_DOES_NOT_MATCH_UDF_TYPE,
			Error_NoFullAccess = ErrorConstant.ERROR_NEED_FULL_ACCESS_TO_FIELD,
			Error_Expression_NotConditionType = ErrorConstant.ERROR_EXPRESSION_NOT_CONDITION_TYPE,
		};

		public UdfCalculation()
		{				
		}

		//	return truth on actual change of cached calculations
		bool RecalculateAffectedFieldsAndValues(List<string> commaSeparatedUDFTypeIDs, TableID recordType, string ClientID,
										Int32 contactNumber, string loginString, BridaTix.IMaHost MaHost)
		{
			// Recomputes the value formulas that depend on the given UDF keys for one client
			// record and writes results through ContactFieldSync.SyncContactLink. It first merges
			// the referenced and field inputs of all selected formulas into two deduplicated
			// lists, fetches each list once from the record, then feeds each formula only its own
			// slice. Returns true when any SyncContactLink call reports a change.
			bool retVal = false;
			// Contact numbers of 60000 or more return false before any cache is touched.
			if (contactNumber >= 60000)
			{
				return false;
			}

			// The connection key selects the per-connection cache entries; both caches must be
			// loaded before SelectUdfs and FindFieldByName are used below.
			string lockKey = LookupCache.GetConnectionKey(loginString, MaHost);
			LookupCache.EnsureCacheLoaded(loginString, MaHost);
			FormulaCache.EnsureLoaded(loginString, MaHost);
			// formulaObjects is filled in step with changesList so that the evaluation loop can
			// reach a formula's token by the same index.
			List<FormulaProgram> changesList = FormulaCache.SelectUdfs(commaSeparatedUDFTypeIDs, recordType, lockKey, FormulaType.FORMULA_VALUED_UDF);
			List<MetadataToken> formulaObjects = new List<MetadataToken>();
			if (changesList.Count <= 0)
			{
				return retVal;
			}

			// Created with client and contact only; it is not loaded until the record's table id
			// is known from a formula token.
			AccessRecord maRecordCache = new AccessRecord(ClientID, contactNumber);
			// make sure field lists are unique
			Dictionary<string, Int32> changedFieldKeyIndexDictionary = new Dictionary<string, Int32>();
			Dictionary<string, Int32> neededFieldKeyIndexDictionary = new Dictionary<string, Int32>();
			List<FormulaProgram.ColumnInstruction> changedFieldList = new List<FormulaProgram.ColumnInstruction>();
			List<FormulaProgram.ColumnInstruction> neededFieldList = new List<FormulaProgram.ColumnInstruction>();
			List<List<Int32>> indexToNeededFieldsPerChange = new List<List<Int32>>();
			List<List<Int32>> indexToChangedFieldsPerChange = new List<List<Int32>>();
			// Takes the TableId of the last formula whose token was found; all selected formulas
			// are assumed to share the table of that record, since only one Load call is made.
			int recordTypeClass = -1;
			for (int i=0; i<changesList.Count; ++i)
			{
				FormulaProgram currentChange = changesList[i];

				// Tokens are looked up by the text "primary*secondary", e.g. keys 5 and 12 give
				// "5*12".
				string formulaKey = currentChange.PrimaryKey.ToString()+"*"+currentChange.SecondaryKey.ToString();
				MetadataToken formulaObject = LookupCache.FindFieldByName(formulaKey, lockKey);
				formulaObjects.Add(formulaObject);
				// Null placeholders keep both per-formula index lists the same length as
				// changesList; the evaluation loop skips these entries through the same null token
				// check.
				if (null == formulaObject)
				{
					indexToNeededFieldsPerChange.Add(null);
					indexToChangedFieldsPerChange.Add(null);
					continue;
				}
				recordTypeClass = (int)formulaObject.TableId;

				//	indices of the needed fields on this formula
				List<Int32> changedFieldsOnThisFormula = new List<Int32>();

				//	indices of the changed fields on this formula
				List<Int32> newChangedFieldsOnThisFormula = new List<Int32>();
				List<FormulaProgram.ColumnInstruction> ref_ele;
				List<FormulaProgram.ColumnInstruction> formula_ele;
				// ref_ele lists references whose stored values are read from the record (the old
				// data), formula_ele lists fields whose values come from the detail rows (the
				// changed data).
				currentChange.SplitReferences(out ref_ele, out formula_ele);
				foreach (FormulaProgram.ColumnInstruction ele in ref_ele)
				{
					string formulaEleKey = ele.GetKeyText();
					// Deduplicates across formulas by key text. Example: formula 0 references X,Y
					// and formula 1 references Y,Z, giving neededFieldList [X,Y,Z] and per-formula
					// index lists [0,1] and [1,2].
					if (neededFieldKeyIndexDictionary.ContainsKey(formulaEleKey))
					{
						changedFieldsOnThisFormula.Add(neededFieldKeyIndexDictionary[formulaEleKey]);
					}
					else
					{
						//	note: this index is the last index + 1
						changedFieldsOnThisFormula.Add(neededFieldList.Count);

						//	track its key => index mapping
						neededFieldKeyIndexDictionary.Add(formulaEleKey, neededFieldList.Count);
						neededFieldList.Add(ele);
					}
				}
				foreach (FormulaProgram.ColumnInstruction ele in formula_ele)
				{
					string formulaEleKey = ele.GetKeyText();
					if (changedFieldKeyIndexDictionary.ContainsKey(formulaEleKey))
					{
						newChangedFieldsOnThisFormula.Add(changedFieldKeyIndexDictionary[formulaEleKey]);
					}
					else
					{
						//	note: this index is the last index + 1
						newChangedFieldsOnThisFormula.Add(changedFieldList.Count);

						//	track its key => index mapping
						changedFieldKeyIndexDictionary.Add(formulaEleKey, changedFieldList.Count);
						changedFieldList.Add(ele);
					}
				}
				indexToNeededFieldsPerChange.Add(changedFieldsOnThisFormula);
				indexToChangedFieldsPerChange.Add(newChangedFieldsOnThisFormula);
			}
			// No selected formula had a token, so there is no table to load the record from.
			if (recordTypeClass == -1)
			{
				return retVal;
			}

			//	fetch the old data in 1 database call
			try
			{
				// Load failures are swallowed here; isLoaded below decides whether to go on.
				maRecordCache.Load(recordTypeClass, loginString, MaHost);
			}
			catch
			{}
			if (!maRecordCache.isLoaded)
			{
				return retVal;
			}
			List<Object> rawOldData = new List<Object>();
			// One Persist call fills oldDataRequest.ValueList; it is indexed later with positions
			// from neededFieldList, so its order must match that list.
			if (neededFieldList.Count > 0)
			{
				ContactFieldSync.ContactTarget oldDataRequest = new ContactFieldSync.ContactTarget(ClientID, (UInt32)contactNumber);
				maRecordCache.SelectRecords();
				maRecordCache.Persist(oldDataRequest, neededFieldList, loginString, MaHost, lockKey);
				rawOldData = oldDataRequest.ValueList;
				maRecordCache.EndSelection();
			}

			//	fetch raw change data
			List<Object> rawChangedData = new List<object>(changedFieldList.Count);
			for (int i=0; i<changedFieldList.Count; ++i)
			{
				rawChangedData.Add(null);
			}
			if (changedFieldList.Count > 0)
			{
				// Maps a UDF type ordinal to the first changedFieldList position with that
				// ordinal; stringListType tells an accumulated multi-value list apart from a
				// single value.
				Dictionary<int,int> typeIdToListPos = new Dictionary<int,int>();
				Type stringListType = (new List<string>()).GetType();

				// Builds one outer sub-filter holding a Type_Id term per recognized changed field,
				// so a single Select returns the detail rows of all of them.
				maRecordCache.Details.Clear();
				maRecordCache.Details.SubFilterStart(false,false);
				for (int i=0; i<changedFieldList.Count; ++i)
				{
					FormulaProgram.ColumnInstruction changedField = changedFieldList[i];
					maRecordCache.Details.SubFilterStart(true,false);
					string formulaEleKey = changedField.FirstOffset.ToString()+"*"+changedField.SecondOffset.ToString();
					MetadataToken formulaObject = LookupCache.FindFieldByName(formulaEleKey, lockKey);
					if (null != formulaObject)
					{
						maRecordCache.Details.Type_Id = formulaObject.Ordinal;
						maRecordCache.Details.SubFilterEnd();
						
						//	keep only the first list position of each type
						if (!typeIdToListPos.ContainsKey(formulaObject.Ordinal))
						{
							typeIdToListPos.Add(formulaObject.Ordinal,i);
						}
					}
				}
				maRecordCache.Details.SubFilterEnd();
				// Restricts the selection to this client and contact, using the values the loaded
				// record holds.
				maRecordCache.Details.Client_Id = maRecordCache.ClientId;
				maRecordCache.Details.Contact_Number = maRecordCache.ContactNumber;
				// Select(0) positions on the first matching row; GetNext walks the rest until it
				// returns false.
				if (maRecordCache.Details.Select(0) == true)
				{
					do
					{
						object convertedValue = ContactFieldSync.ReadDetailValue(maRecordCache.Details);
						//	some multi-select udfs cause null values to come in - skip these.
						if (null != convertedValue && typeIdToListPos.ContainsKey(maRecordCache.Details.Type_Id))
						{
							try
							{
								int fieldListId = typeIdToListPos[maRecordCache.Details.Type_Id];

								// Multi-value UDFs deliver several string rows for one type: the
								// first is stored as is, the second turns the slot into
								// List<string>[first, second], and later strings are appended. A
								// non-string value simply overwrites the slot.
								if (null != rawChangedData[fieldListId] && convertedValue is string)
								{
									//	multiple objects exist => add to list
									if (rawChangedData[fieldListId].GetType().Equals(stringListType))
									{
										List<string> oldValues = (List<string>)rawChangedData[fieldListId];
										oldValues.Add((string)convertedValue);
									}
									//	single object => make list [value]
									else
									{
										List<string> newValueList = new List<string>();
										newValueList.Add((string)rawChangedData[fieldListId]);
										newValueList.Add((string)convertedValue);
										rawChangedData[fieldListId] = newValueList;
									}
								}
								else
								{
									rawChangedData[fieldListId] = convertedValue;
								}
							}
							catch {}
						}
					} while (maRecordCache.Details.GetNext() == true);
				}
				maRecordCache.Details.EndSelect();

				//	now... concatenate all the multi-values
				for (int i=0; i<rawChangedData.Count; ++i)
				{
					// Accumulated lists are sorted and joined with commas so the result does not
					// depend on row order, e.g. rows "b","a" give "a,b".
					if (null != rawChangedData[i] && rawChangedData[i].GetType().Equals(stringListType))
					{
						List<string> currentValList = (List<string>)rawChangedData[i];
						StringBuilder concatedValues = new StringBuilder();

						currentValList.Sort();

						foreach (string s in currentValList)
						{
							if (concatedValues.Length > 0)
							{
								concatedValues.Append(",");
							}
							concatedValues.Append(s);
						}
						rawChangedData[i] = concatedValues.ToString();
					}
				}
			}

			// Evaluates each formula separately with its own slice of the shared old and changed
			// data.
			for (int formulaId=0; formulaId<changesList.Count; ++formulaId)
			{
				FormulaProgram currentChange = changesList[formulaId];
				MetadataToken formulaObject = formulaObjects[formulaId];
				// Formulas without a token or not applicable to this record (see
				// isFormulaApplicable) are skipped.
				if (null != formulaObject && isFormulaApplicable(formulaObject, ClientID, (UInt32)contactNumber))
				{
					ContactFieldSync maEvaluate = new ContactFieldSync(currentChange, loginString, MaHost, formulaObject);
					ContactFieldSync.ContactTarget currentValues = new ContactFieldSync.ContactTarget(ClientID, (UInt32)contactNumber);
					currentValues.ValueList = new List<object>();
					currentValues.Values = new List<object>();
					// These lists are never the null placeholders, because the token check above
					// excludes those formulas.
					List<Int32> indicesOfOldData = indexToNeededFieldsPerChange[formulaId];
					List<Int32> indicesOfChangedData = indexToChangedFieldsPerChange[formulaId];
					for (int i=0; i<indicesOfOldData.Count; ++i)
					{
						//	note: the old data is stored in the referenced fields
						currentValues.ValueList.Add(rawOldData[indicesOfOldData[i]]);
					}
					// A missing changed value becomes "" for FIELD_CHAR and 0.0 for FIELD_NUMERIC;
					// a missing value of any other kind adds nothing to Values.
					for (int i=0; i<indicesOfChangedData.Count; ++i)
					{
						Int32 valueIndex = indicesOfChangedData[i];
						Object rawChangedValue = rawChangedData[valueIndex];
						if (null != rawChangedValue)
						{
							currentValues.Values.Add(rawChangedValue);
						}
						else if (changedFieldList[valueIndex].ColumnKind == FormulaProgram.ColumnKind.FIELD_CHAR)
						{
							currentValues.Values.Add("");
						}
						else if (changedFieldList[valueIndex].ColumnKind == FormulaProgram.ColumnKind.FIELD_NUMERIC)
						{
							currentValues.Values.Add(0.0);
						}
					}
					// maRecordCache is passed by ref and shared by all formulas of this call; the
					// result ORs together, so one changing formula makes the method return true.
					retVal |= maEvaluate.SyncContactLink(currentValues, ref maRecordCache, loginString, MaHost, lockKey);
				}
			}
            return retVal;
		}
	
		
		//	return truth when the formula applies to the given record
		bool isFormulaApplicable(MetadataToken f, string ClientID, UInt32 contactNumber)
		{
			// Returns false when the token's Index is 1 and the contact number is nonzero, or when
			// Index is 4 and the contact number is zero; any other pair applies.
			if (f.Index == 1 && contactNumber != 0)
			{
				return false;
			}

			if (f.Index == 4 && contactNumber == 0)
			{
				return false;
			}

			return true;
		}


		//--------------------------------------------------------------

		//	returns 0 for success ERROR code if fail
		public uint ParseFormula(string readableFormula, TableID recordType,
				ReturnType udfType, string loginString, BridaTix.IMaHost MaHost, string sUserId)
		{
			UdfCalculation.ErrorConstant errorCode = UdfCalculation.ErrorConstant.NO_ERROR;
			// A blank or whitespace-only formula returns 0 without parsing; readableFormula must
			// not be null, since Trim is called on it.
			if (readableFormula.Trim().Length <= 0)
			{
				return (uint)errorCode;
			}

			FormulaParser parser = new FormulaParser(loginString, MaHost);
			// The parser reports errors through errorCode; the result type is checked only when
			// parsing succeeded, because parsedUdf is used only in that case.
			ExpressionNode parsedUdf = parser.ParseFormula(readableFormula, recordType, ref errorCode, loginString, MaHost, sUserId);
			if (errorCode == UdfCalculation.ErrorConstant.NO_ERROR)
			{
				if (udfType != parsedUdf.ResultType)
				{
					errorCode = UdfCalculation.ErrorConstant.ERROR_EXPRESSION_DOES_NOT_MATCH_UDF_TYPE;
				}
			}
			return (uint)errorCode;
		}


		public uint ParseMandatoryFormula(string readableFormula, TableID recordType,
			string loginString, BridaTix.IMaHost MaHost, string sUserId)
		{
			UdfCalculation.ErrorConstant errorCode = UdfCalculation.ErrorConstant.NO_ERROR;

			if (readableFormula.Trim().Length <= 0)
			{
				return (uint)errorCode;
			}

			FormulaParser parser = new FormulaParser(loginString, MaHost);
			ExpressionNode parsedUdf = parser.ParseFormula(readableFormula, recordType, ref errorCode, loginString, MaHost, sUserId);
			if (errorCode == UdfCalculation.ErrorConstant.NO_ERROR)
			{
				// Condition formulas must evaluate to a boolean; any other result type returns
				// ERROR_EXPRESSION_NOT_CONDITION_TYPE.
				if (ReturnType.TYPE_BOOLEAN != parsedUdf.ResultType)
				{
					errorCode = UdfCalculation.ErrorConstant.ERROR_EXPRESSION_NOT_CONDITION_TYPE;
				}
			}
			return (uint)errorCode;
		}


		//--------------------------------------------------------------

		//	return truth on success
		public bool LoadFormula(ref string readableFormula,
			uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString,
			BridaTix.IMaHost MaHost)
		{
			return loadFormulaInternal(ref readableFormula, CalcUDFDataMachineID, CalcUDFSequenceNumber,
		                       loginString, MaHost, FormulaType.FORMULA_VALUED_UDF);

		}

		//	return truth on success
		public bool LoadMandatoryFormula(ref string readableFormula,
			uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString,
			BridaTix.IMaHost MaHost)
		{
			return loadFormulaInternal(ref readableFormula, CalcUDFDataMachineID, CalcUDFSequenceNumber,
		                       loginString, MaHost, FormulaType.MANDATORY_CONDITION);
		}

		//	loads the formula of the given kind for the dataMachine and sequence number pair
		//	return truth on success, OUTPUT formula string
		private bool loadFormulaInternal(ref string readableFormula,	uint CalcUDFDataMachineID,
										uint CalcUDFSequenceNumber, string loginString,
										BridaTix.IMaHost MaHost, FormulaType recordType = FormulaType.FORMULA_VALUED_UDF)
		{
			// Cleared first so every false return leaves an empty string; the recordType parameter
			// is a FormulaType and is written into the Record_Type column.
			readableFormula = "";
			string postfixFormula = "";

			// The field definition must exist; its TableId is needed to expand the stored text
			// back into readable field names.
			MetadataToken formulaObject = LookupCache.LoadDetailDefinition(CalcUDFDataMachineID, CalcUDFSequenceNumber, MaHost, loginString);
			if (null == formulaObject)
			{
				return false;
			}

			// Reads Formula_Text, the column updateFormulaInternal fills from
			// TryAppendExpandedFields; the serialized program in Formula_Postfix is not used here.
			BridaTix.IFormulaTbl forTbl = (BridaTix.IFormulaTbl)MaHost.CreateObject("MxPvt.FormulaTbl", loginString);
			forTbl.Clear();
			forTbl.Ref_Data_Machine_Id = (int)CalcUDFDataMachineID;
			forTbl.Ref_Sequence_Number = (int)CalcUDFSequenceNumber;
			forTbl.Record_Type = (int)recordType;
			if (forTbl.Select(1))
			{
				postfixFormula = forTbl.Formula_Text;
			}
			forTbl.EndSelect();
			ComObjects.Release(forTbl);

			// No row, or an empty stored text, counts as no formula.
			if (postfixFormula.Length <= 0)
			{
				return false;
			}
			else
			{
				//	reconstruct the formula
				FormulaParser parseEvaluator = new FormulaParser(loginString, MaHost);
				// Expands the stored text into readableFormula; its result becomes the method's
				// result.
				return parseEvaluator.AppendExpandedFields(ref readableFormula, postfixFormula, formulaObject.TableId);
			}
		}

		//	returns 0 for success ERROR code if fail
		public uint UpdateFormula(string readableFormula, uint CalcUDFDataMachineID,
						uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost, string sUserId)
		{
			return updateFormulaInternal(readableFormula, CalcUDFDataMachineID, CalcUDFSequenceNumber,
								  loginString, MaHost, sUserId, FormulaType.FORMULA_VALUED_UDF);
		}


		//	returns 0 for success ERROR code if fail
		public uint UpdateMandatoryFormula(string readableFormula, uint CalcUDFDataMachineID,
			uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost, string sUserId)
		{
			return updateFormulaInternal(readableFormula, CalcUDFDataMachineID, CalcUDFSequenceNumber,
				loginString, MaHost, sUserId, FormulaType.MANDATORY_CONDITION);

		}

		/// <summary>
		/// Validates and stores a formula for one field definition, or removes it when the text
		/// parses as empty. An unknown field definition returns ERROR_FIELD_NOT_RECOGNIZED; parser
		/// errors other than the empty case return unchanged without touching the table. On success
		/// both the expanded text and the serialized FormulaProgram are stored, and both caches
		/// reload only when the row was inserted, changed or deleted.
		/// </summary>
		uint updateFormulaInternal(string readableFormula, uint CalcUDFDataMachineID,
									uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost, string sUserId, FormulaType recordType = FormulaType.FORMULA_VALUED_UDF)
		{
			FormulaParser parseEvaluator = new FormulaParser(loginString, MaHost);

			bool modified = false; // track on update of formula

			// The field definition supplies the table the formula is parsed against and, for value
			// formulas, the type the result must match.
			MetadataToken formulaObject = LookupCache.LoadDetailDefinition(CalcUDFDataMachineID, CalcUDFSequenceNumber, MaHost, loginString);
			UdfCalculation.ErrorConstant errorCode = UdfCalculation.ErrorConstant.NO_ERROR;
			if (null == formulaObject)
			{
				return (uint)UdfCalculation.ErrorConstant.ERROR_FIELD_NOT_RECOGNIZED;
			}

			// Parsed against the table of the field definition, not a caller-supplied record type.
			ExpressionNode parsedFormulaComponent = parseEvaluator.ParseFormula(readableFormula,
				formulaObject.TableId, ref errorCode, loginString, MaHost, sUserId);
			// An empty expression is not an error here: it deletes any existing row of this kind
			// and returns 0.
			if (errorCode == UdfCalculation.ErrorConstant.ERROR_EMPTY_EXPRESSION)
			{
				errorCode = UdfCalculation.ErrorConstant.NO_ERROR;

				//	remove the formula
				BridaTix.IFormulaTbl forTbl = (BridaTix.IFormulaTbl)MaHost.CreateObject("MxPvt.FormulaTbl", loginString);
				forTbl.Clear();
				forTbl.Ref_Data_Machine_Id = (int)CalcUDFDataMachineID;
				forTbl.Ref_Sequence_Number = (int)CalcUDFSequenceNumber;
				forTbl.Record_Type = (int)recordType;
				if (forTbl.Select(1))
				{
					forTbl.Delete();
					modified = true;
				}
				forTbl.EndSelect();
				ComObjects.Release(forTbl);
			}
			else if (errorCode == UdfCalculation.ErrorConstant.NO_ERROR)
			{
				//	if we are dealing with a formula:
				if (FormulaType.FORMULA_VALUED_UDF == recordType)
				{
					// A value formula's result type must match the field's own type as mapped by
					// LookupCache.MapReturnType; a kind other than value or condition passes both
					// checks.
					if (LookupCache.MapReturnType(formulaObject.TokenKind) != parsedFormulaComponent.ResultType)
					{
						return (uint)UdfCalculation.ErrorConstant.ERROR_EXPRESSION_DOES_NOT_MATCH_UDF_TYPE;
					}
				}
				else if (FormulaType.MANDATORY_CONDITION == recordType)
				{
					if (ReturnType.TYPE_BOOLEAN != parsedFormulaComponent.ResultType)
					{
						return (uint)UdfCalculation.ErrorConstant.ERROR_EXPRESSION_NOT_CONDITION_TYPE;
					}
				}

				string postfixExpression = "";
				// Produces the text stored in Formula_Text, which loadFormulaInternal later
				// expands back; failure is reported as an unrecognized field.
				bool finished = parseEvaluator.TryAppendExpandedFields(readableFormula, ref postfixExpression, formulaObject.TableId);
				if (!finished)
				{
					return (uint)UdfCalculation.ErrorConstant.ERROR_FIELD_NOT_RECOGNIZED;
				}

				//	convert the parsed expression components into a usable string
				string unEvaluatedFormula = new FormulaProgram(parsedFormulaComponent,formulaObject.TableId).Serialize();

				//	opens the table, searches for a previous item, clears the fields, sets the new ones and updates the database
				BridaTix.IFormulaTbl forTbl = (BridaTix.IFormulaTbl)MaHost.CreateObject("MxPvt.FormulaTbl", loginString);
				// Clear resets every column before the key columns are set, so no value left from
				// an earlier use of the object leaks into the filter.
				forTbl.Clear();
				forTbl.Ref_Data_Machine_Id = (int)CalcUDFDataMachineID;
				forTbl.Ref_Sequence_Number = (int)CalcUDFSequenceNumber;
				forTbl.Record_Type = (int)recordType;
				// An existing row is updated only when either stored column differs, so saving an
				// unchanged formula leaves modified false and skips the cache reloads.
				if (forTbl.Select(1))
				{
					//	only change if we actually parsed a different thing...
					if (!forTbl.Formula_Text.Equals(postfixExpression) || !forTbl.Formula_Postfix.Equals(unEvaluatedFormula))
					{
						forTbl.Formula_Text = postfixExpression;
						forTbl.Formula_Postfix = unEvaluatedFormula;
						forTbl.Update();
						modified = true;
					}
				}
				else
				{
					// Cleared again on the insert path so only the key columns and the two formula
					// columns are set on the new row.
					forTbl.Clear();
					forTbl.Ref_Data_Machine_Id = (int)CalcUDFDataMachineID;
					forTbl.Ref_Sequence_Number = (int)CalcUDFSequenceNumber;
					forTbl.Record_Type = (int)recordType;
					forTbl.Formula_Postfix = unEvaluatedFormula;
					forTbl.Formula_Text = postfixExpression;
					forTbl.Insert();
					modified = true;
				}
				forTbl.EndSelect();
				ComObjects.Release(forTbl);
			}

			//	only bump if we have actually modified
			if (modified)
			{
				// Both caches are reloaded only after a real table change, so the next calls see
				// the new formula.
				LookupCache.ForceReload(loginString, MaHost);
			}

			if (modified)
			{
				FormulaCache.ForceReload(loginString, MaHost);
			}
			return (uint)errorCode;
		}


		//--------------------------------------------------------------

		public bool DeleteFormula(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber,
				string loginString, BridaTix.IMaHost MaHost)
		{
			return deleteFormulaInternall(CalcUDFDataMachineID, CalcUDFSequenceNumber,
			                       loginString, MaHost, FormulaType.FORMULA_VALUED_UDF);
		}

		/// <summary>
		/// Reloads only FormulaCache; LookupCache keeps its loaded state.
		/// </summary>
		public void RefreshForDurationUDFUpdate(string loginString, BridaTix.IMaHost MaHost)
		{
			FormulaCache.ForceReload(loginString, MaHost);
		}

		public bool DeleteMandatoryFormula(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber,
			string loginString, BridaTix.IMaHost MaHost)
		{
			return deleteFormulaInternall(CalcUDFDataMachineID, CalcUDFSequenceNumber,
				loginString, MaHost, FormulaType.MANDATORY_CONDITION);
		}

		/// <summary>
		/// Deletes the row of the given kind for the field definition and returns Delete's result,
		/// or false when no row matched. FormulaCache reloads only when the deleted row had
		/// non-empty Formula_Text.
		/// </summary>
		bool deleteFormulaInternall(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber,
									string loginString, BridaTix.IMaHost MaHost, FormulaType recordType = FormulaType.FORMULA_VALUED_UDF)
		{
			bool deleted = false;
			bool modified = false;
			BridaTix.IFormulaTbl forTbl = (BridaTix.IFormulaTbl)MaHost.CreateObject("MxPvt.FormulaTbl", loginString);
			forTbl.Clear();
			forTbl.Ref_Data_Machine_Id = (int)CalcUDFDataMachineID;
			forTbl.Ref_Sequence_Number = (int)CalcUDFSequenceNumber;
			forTbl.Record_Type = (int)recordType;
			if (forTbl.Select(1))
			{
				// Read before Delete, since the row's columns are what decide whether the cache
				// needs reloading.
				modified = forTbl.Formula_Text.Length > 0;
				deleted = forTbl.Delete();
			}
			forTbl.EndSelect();
			ComObjects.Release(forTbl);

			if (modified)
			{
				FormulaCache.ForceReload( loginString, MaHost );
			}

			return deleted;
		}

			//--------------------------------------------------------------

		public bool RecalculateCurrencyFormulasCallbackCOM(string loginString, BridaTix.IMaHost MaHost,
							uint chunkSize, IntPtr callBackFunction_int)
		{
			// COM callers get no sleep between chunks: 0 is passed as sleepMilliseconds.
			return recalculateCurrencyFormulasCallback(loginString, MaHost, chunkSize, 0, callBackFunction_int);
		}

		public bool RecalculateCurrencyFormulasCallbackNET(string loginString, BridaTix.IMaHost MaHost,
							uint chunkSize, Delegate callBackDelegate_int)
		{
			// The GCHandle keeps the delegate reachable while the engine holds the function
			// pointer made from it; the pointer is only valid for as long as the delegate lives.
			ProgressCallback callBack = (ProgressCallback)callBackDelegate_int;
			GCHandle handle = GCHandle.Alloc(callBack);
			IntPtr stubFunctionPtr = Marshal.GetFunctionPointerForDelegate(callBack);
			bool retVal = recalculateCurrencyFormulasCallback(loginString, MaHost, chunkSize, 0, stubFunctionPtr);
			// Freed only after the recalculation returns, because the engine may call the pointer
			// until then.
			handle.Free();
			return retVal;
		}

		//-----------------

		public bool RecalculateFormulaCallbackCOM(uint CalcUDFDataMachineID,
			uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost, uint chunkSize, IntPtr callBackFunction_int)
		{
			return recalculateFormulaCallback(CalcUDFDataMachineID, CalcUDFSequenceNumber, loginString, MaHost,
			                           chunkSize, 0, callBackFunction_int);
		}

		public bool RecalculateFormulaCallbackNET(uint CalcUDFDataMachineID,
			uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost, uint chunkSize, Delegate callBackDelegate_int)
		{
			ProgressCallback callBack = (ProgressCallback)callBackDelegate_int;
			GCHandle handle = GCHandle.Alloc(callBack);
			IntPtr stubFunctionPtr = Marshal.GetFunctionPointerForDelegate(callBack);
			bool retVal = recalculateFormulaCallback(CalcUDFDataMachineID, CalcUDFSequenceNumber, loginString, MaHost,
		                           chunkSize, 0, stubFunctionPtr);
			handle.Free();
			return retVal;

		}

		/// <summary>
		/// Recalculates one value formula with the caller's pause between chunks and a zero pointer
		/// in place of a progress callback.
		/// </summary>
		public bool RecalculateFormula(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString,
						BridaTix.IMaHost MaHost, uint chunkSize, uint sleepMilliseconds)
		{
			IntPtr interruptFunction = new System.IntPtr(0);
			return recalculateFormulaCallback(CalcUDFDataMachineID, CalcUDFSequenceNumber, loginString, MaHost,
			                           chunkSize, sleepMilliseconds, interruptFunction);
		}

		/// <summary>
		/// Recalculates one value formula over all affected records. It reads the serialized
		/// program from Formula_Postfix, derives the record table from the field definition's
		/// Client_Type flags, and hands the work to ContactFieldSync.RunSync in chunks. Returns
		/// true whenever it reaches the end.
		/// </summary>
		bool recalculateFormulaCallback(uint CalcUDFDataMachineID,
						uint CalcUDFSequenceNumber, string loginString, BridaTix.IMaHost MaHost,
						uint chunkSize, uint sleepMilliseconds, IntPtr callbackFunc)
		{
			// Keeps chunkSize within 50 to 1000000: 0 becomes 1000, 10 becomes 50 and 2000000
			// becomes 1000000. The pause is capped at 60000 ms.
			if (chunkSize == 0)
			{
				chunkSize = 1000;
			}
			if (chunkSize > 1000000)
			{
				chunkSize = 1000000;
			}
			//	enforce a minimum for testing with extremely small chunk processing on each iteration
			if (chunkSize < 50)
			{
				chunkSize = 50;
			}
			//	enforce a max on the sleeptime to prevent it being so large we spend forever sleeping
			if (sleepMilliseconds > 60000)
			{
				sleepMilliseconds = 60000;
			}

			string postfixFormula = "";
			//	get the raw formula string
			BridaTix.IFormulaTbl forTbl = (BridaTix.IFormulaTbl)MaHost.CreateObject("MxPvt.FormulaTbl", loginString);
			forTbl.Clear();
			forTbl.Ref_Data_Machine_Id = (int)CalcUDFDataMachineID;
			forTbl.Ref_Sequence_Number = (int)CalcUDFSequenceNumber;
			forTbl.Record_Type = (int)FormulaType.FORMULA_VALUED_UDF;
			if (forTbl.Select(1))
			{
				postfixFormula = forTbl.Formula_Postfix;
			}
			forTbl.EndSelect();

			// Stays AB_TABLE when the definition row is missing or none of the tested flags is
			// set.
			TableID recordType = TableID.AB_TABLE;
			BridaTix.IDetailDefs udfTbl = (BridaTix.IDetailDefs)MaHost.CreateObject("MxPvt.DetailDefs", loginString);
			udfTbl.Clear();
			udfTbl.Data_Machine_Id  = (int)CalcUDFDataMachineID;
			udfTbl.Sequence_Number  = (int)CalcUDFSequenceNumber;
			// Flags are tested in a fixed order and the first match wins, so a definition with
			// both 0x0100 and 0x0020 set is treated as CAMPAIGN_TABLE.
			if (udfTbl.Select(1))
			{
				// IDetailDefs::Client_Type contains bit flags (not a simple value) indicating the context where UDF types can be used.
				// Test for the presence of the corresponding flag value:
				if ((udfTbl.Client_Type & 0x0100U) > 0) // 0x0100 = to-do/analyser-campaign
					recordType = TableID.CAMPAIGN_TABLE;
				else if ((udfTbl.Client_Type & 0x0020U) > 0) // 0x0020 = company/contact
					recordType = TableID.CS_TABLE;
				else if ((udfTbl.Client_Type & 0x8000U) > 0) // 0x8000 = opportunity
					recordType = TableID.OPP_TABLE;
			}
			udfTbl.EndSelect();
			// Both COM objects are released only after both selections have ended.
			ComObjects.Release(forTbl);
			ComObjects.Release(udfTbl);

			// Only LookupCache is ensured here; the program is built straight from the stored
			// text, so FormulaCache is not consulted.
			LookupCache.EnsureCacheLoaded(loginString, MaHost);

			//	perform our calculation function
			FormulaProgram changeChunk = new FormulaProgram(postfixFormula, CalcUDFDataMachineID, CalcUDFSequenceNumber, recordType);
			// Built without a metadata token, unlike the single-record path in
			// RecalculateAffectedFieldsAndValues.
			ContactFieldSync evaulationEngine = new ContactFieldSync(changeChunk, loginString, MaHost);
			evaulationEngine.RunSync(loginString, MaHost, chunkSize, sleepMilliseconds, callbackFunc);
			return true;
		}
		//	returns true on success
		public bool GetCurrencyFormulas(ref uint currencyFormulas, string loginString, BridaTix.IMaHost MaHost)
		{
			// Counts the value formulas on OPP_TABLE selected by one dependency key; it always
			// returns true and reports the count through currencyFormulas.
			string lockKey = LookupCache.GetConnectionKey(loginString, MaHost);
			LookupCache.EnsureCacheLoaded(loginString, MaHost);

			FormulaCache.EnsureLoaded(loginString, MaHost);
			List<string> commaSeparatedUDFTypeIDs = new List<string>();
			// This key must stay identical to the one in recalculateCurrencyFormulasCallback, or
			// the count and the recalculated set would differ.
			commaSeparatedUDFTypeIDs.Add("!"+32768.ToString()+ResourceStringDecoder.LookupString(20223));
			List<FormulaProgram> currencyChanges = FormulaCache.SelectUdfs(commaSeparatedUDFTypeIDs, TableID.OPP_TABLE, lockKey, FormulaType.FORMULA_VALUED_UDF);

			currencyFormulas = (uint)currencyChanges.Count;
			return true;
		}


		//	returns true on success
		public bool RecalculateCurrencyFormulas(string loginString, BridaTix.IMaHost MaHost, uint chunkSize, uint sleepMilliseconds)
		{
			// Bulk form with the caller's pause between chunks and a zero pointer in place of a
			// progress callback.
			IntPtr interruptFunction = new System.IntPtr(0);
			return recalculateCurrencyFormulasCallback(loginString, MaHost, chunkSize, sleepMilliseconds, interruptFunction);
		}

		//	return truth on success
		bool recalculateCurrencyFormulasCallback(string loginString, BridaTix.IMaHost MaHost, uint chunkSize, uint sleepMilliseconds, IntPtr callBackFunction_int)
		{
			// Same clamping as recalculateFormulaCallback: chunkSize ends within 50 to 1000000
			// with 0 mapped to 1000, and the pause is capped at 60000 ms.
			if (chunkSize == 0)
			{
				chunkSize = 1000;
			}
			if (chunkSize > 1000000)
			{
				chunkSize = 1000000;
			}
			//	enforce a minimum for testing with extremely small chunk processing on each iteration
			if (chunkSize < 50)
			{
				chunkSize = 50;
			}

			//	enforce a max on the sleeptime to prevent it being so large we spend forever sleeping
			if (sleepMilliseconds > 60000)
			{
				sleepMilliseconds = 60000;
			}


			string lockKey = LookupCache.GetConnectionKey(loginString, MaHost);
			LookupCache.EnsureCacheLoaded(loginString, MaHost);

			FormulaCache.EnsureLoaded(loginString, MaHost);
			List<string> commaSeparatedUDFTypeIDs = new List<string>();
			commaSeparatedUDFTypeIDs.Add("!"+32768.ToString()+ResourceStringDecoder.LookupString(20223));
			List<FormulaProgram> currencyChanges = FormulaCache.SelectUdfs(commaSeparatedUDFTypeIDs, TableID.OPP_TABLE, lockKey, FormulaType.FORMULA_VALUED_UDF);
			// Each selected formula is run to completion in turn with the same chunk size, pause
			// and callback; the result is true regardless of how many formulas there were.
			foreach (FormulaProgram currencyChange in currencyChanges)
			{
				ContactFieldSync evaulationEngine = new ContactFieldSync(currencyChange, loginString, MaHost);
				evaulationEngine.RunSync(loginString, MaHost, chunkSize, sleepMilliseconds, callBackFunction_int);
			}
			return true;
		}

		//- - - - - - - 

		//	return truth on actual change of cached calculations
		public bool CalculateForUDFModification(int UDFTypeID, TableID recordType,
												string ClientID, Int32 ContactNumber,
												string loginString, BridaTix.IMaHost MaHost)
		{
			// Wraps a single UDF type as a "!"-prefixed key, e.g. 42 gives "!42".
			List<string> udfIdTypeList = new List<string>(); udfIdTypeList.Add("!"+UDFTypeID);
			return RecalculateAffectedFieldsAndValues(udfIdTypeList, recordType, ClientID,
				ContactNumber, loginString, MaHost);
		}

		//	return truth on actual change of cached calculations
		public bool CalculateForRecordAndUDFModification(TableID recordType, string commaSeparatedUDFTypeIDs,
														string ClientID, Int32 ContactNumber,
														string loginString, BridaTix.IMaHost MaHost)
		{
			List<string> udfIdTypeList = new List<string>();
			// The record-type key comes first, so formulas keyed to the whole record type are
			// selected together with those keyed to the listed UDF types.
			udfIdTypeList.Add(FormulaCache.KeyPrefix + ResourceStringDecoder.LookupString(26328) + ((int)recordType).ToString()); //special udf dependency on all udfs for the record type.
			if (commaSeparatedUDFTypeIDs != null)
			{
				char[] splitter = new char[] { ',' };
				// Empty entries are dropped and the rest trimmed, e.g. "12, 15,,20" adds "!12",
				// "!15" and "!20"; a null list adds only the record-type key.
				string[] process_ids = commaSeparatedUDFTypeIDs.Split(splitter,
					StringSplitOptions.RemoveEmptyEntries);

				foreach (string sid in process_ids)
				{
					udfIdTypeList.Add("!"+sid.Trim());
				}
			}

			return RecalculateAffectedFieldsAndValues(udfIdTypeList, recordType, ClientID,
				ContactNumber, loginString, MaHost);
		}

		/// <summary>
		/// Passes the type ids and record type straight to FormulaCache.LookupFormulaTexts once
		/// both caches are loaded.
		/// </summary>
		public List<string> GetDurationFields(TableID recordType, string loginString, BridaTix.IMaHost MaHost, List<int> typeIds)
		{
			string lockKey = LookupCache.GetConnectionKey(loginString, MaHost);
			LookupCache.EnsureCacheLoaded(loginString, MaHost);
			FormulaCache.EnsureLoaded(loginString, MaHost);

			return FormulaCache.LookupFormulaTexts(typeIds, recordType, lockKey);
		}

		/// <summary>
		/// Joins the type ids FormulaCache.LookupTypeIds finds for fieldKey into one
		/// comma-separated string; an empty result gives "".
		/// </summary>
		public string GetDependentFieldsStringDuration(String fieldKey, TableID recordType, string loginString, BridaTix.IMaHost MaHost)
		{
			string lockKey = LookupCache.GetConnectionKey(loginString, MaHost);
			LookupCache.EnsureCacheLoaded(loginString, MaHost);
			FormulaCache.EnsureLoaded(loginString, MaHost);

			List<string> result = FormulaCache.LookupTypeIds(fieldKey, recordType, lockKey);

			StringBuilder commaSeparatedResult = new StringBuilder();
			foreach (string s in result)
			{
				if (commaSeparatedResult.Length > 0)
				commaSeparatedResult.Append(",");
				commaSeparatedResult.Append(s);
			}
			return commaSeparatedResult.ToString();
		}

		//--------------------------------------------------------------

		//	return comma separated list of the udf types of the formulas of the given kind
		string getUdfTypeIdsForMandatoryCheck(TableID recordType,
											  string loginString, BridaTix.IMaHost MaHost,
											  FormulaType type)
		{
			// Returns the ordinals of the fields owning formulas of the given kind for the record
			// type, comma-separated, e.g. "7,12"; formulas whose token is not found are left out.
			string lockKey = LookupCache.GetConnectionKey(loginString, MaHost);
			LookupCache.EnsureCacheLoaded(loginString, MaHost);
			FormulaCache.EnsureLoaded(loginString, MaHost);

			// Passes null instead of a key list, so the selection is made only by record type and
			// formula kind.
			List<FormulaProgram> mandatoryFormulas = FormulaCache.SelectUdfs(null, recordType, lockKey, type);
			StringBuilder udfTypesRequired = new StringBuilder();
			foreach (FormulaProgram pair in mandatoryFormulas)
			{
				string lockKeyGetFormulaKey = pair.PrimaryKey.ToString()+"*"+pair.SecondaryKey.ToString();
				MetadataToken formula = LookupCache.FindFieldByName(lockKeyGetFormulaKey, lockKey);
				if (null != formula)
				{
					if (udfTypesRequired.Length > 0)
					{
						udfTypesRequired.Append(",");
					}
					udfTypesRequired.Append(formula.Ordinal.ToString());
				}
			}
			return udfTypesRequired.ToString();
		}

		//	return comma separated list of the fields needed by the affected formulas
		string getNeededFieldsForChange(string udfTypeId, TableID recordType,
											string loginString, BridaTix.IMaHost MaHost,
											FormulaType type = FormulaType.FORMULA_VALUED_UDF)
		{
			// Lists the inputs of every selected formula in SplitReferences order: references
			// first, then fields, formula by formula. calculateAffectedFieldsAndValues walks the
			// same selection in the same order, so the caller must return exactly one value per
			// entry.
			string lockKey = LookupCache.GetConnectionKey(loginString, MaHost);
			LookupCache.EnsureCacheLoaded(loginString, MaHost);
			FormulaCache.EnsureLoaded(loginString, MaHost);

			List<string> udfIdTypeList = null;
			// A null udfTypeId passes null to SelectUdfs instead of a one-key list.
			if (udfTypeId != null)
			{
				udfIdTypeList = new List<string>();
				udfIdTypeList.Add(udfTypeId);
			}
			List<FormulaProgram> pairs = FormulaCache.SelectUdfs(udfIdTypeList, recordType, lockKey, type);
			StringBuilder fieldsRequired = new StringBuilder();
			foreach (FormulaProgram pair in pairs)
			{
				List<FormulaProgram.ColumnInstruction> ref_ele;
				List<FormulaProgram.ColumnInstruction> formula_ele;
				pair.SplitReferences(out ref_ele, out formula_ele);
				// References are listed as "!" followed by their SecondOffset, e.g. offset 7 gives
				// "!7".
				foreach (FormulaProgram.ColumnInstruction ele in ref_ele)
				{
					fieldsRequired.Append("!"+ele.SecondOffset.ToString());
					fieldsRequired.Append(",");
				}
				foreach (FormulaProgram.ColumnInstruction ele in formula_ele)
				{
					MetadataToken fieldFormula = LookupCache.FindFieldByName(ele.GetKeyText(), lockKey);
					// An unknown field still contributes an empty entry, so later positions keep
					// lining up with the values the caller sends back.
					fieldsRequired.Append(null != fieldFormula ? fieldFormula.Ordinal.ToString() : "");
					fieldsRequired.Append(",");
				}
			}
			// Every entry was followed by a comma; TrimEnd removes the trailing ones, e.g.
			// "!7,12," becomes "!7,12".
			return fieldsRequired.ToString().TrimEnd(new char[] { ',' });
		}

		//	return truth when formulas were found
		///	<param name="AffectedFields">Fields that are updated when new values are set on neededValues</param>
		///	<remark>	Modifies:	AffectedFields and AffectedValues
		///	</remark>
		bool calculateAffectedFieldsAndValues(string udfTypeId, TableID recordType,
											   string neededValues, out string AffectedFields, out string AffectedValues,
											   string loginString, BridaTix.IMaHost MaHost ,
											   FormulaType type = FormulaType.FORMULA_VALUED_UDF)
		{
			// Evaluates the formulas selected by udfTypeId, record type and kind against
			// caller-supplied values. It returns the owning field ordinals and the results as
			// parallel comma-separated strings, with results for value formulas re-encoded into
			// four-letter form. A failing formula is dropped from both outputs and the read
			// position is moved past its inputs, so later formulas still read their own values.
			string lockKey = LookupCache.GetConnectionKey(loginString, MaHost);
			LookupCache.EnsureCacheLoaded(loginString, MaHost);
			FormulaCache.EnsureLoaded(loginString, MaHost);

			//get the needed fields in a list order
			char[] delimiterChars = { ',' };
			// Split keeps empty entries, so an empty value still occupies its position; the values
			// must follow the order getNeededFieldsForChange produced.
			string[] fieldKeyArray = neededValues.Split(delimiterChars);

			List<string> udfIdTypeList = null;
			if (udfTypeId != null)
			{
				udfIdTypeList = new List<string>();
				udfIdTypeList.Add(udfTypeId);
			}
			List<FormulaProgram> pairs = FormulaCache.SelectUdfs(udfIdTypeList, recordType, lockKey, type);
			int tmpInd = 0;

			AffectedFields = "";
			AffectedValues = "";
			bool firstOne = true;

			// No matching formulas returns false with both outputs set to "".
			if (pairs == null || pairs.Count == 0)
			{
				return false;
			}

			foreach (FormulaProgram pair in pairs)
			{

				// startInd and fieldCount let the catch block skip exactly this formula's inputs
				// if anything fails part way.
				int startInd = tmpInd;
				int fieldCount = 0;
				try
				{
					List<FormulaProgram.ColumnInstruction> neededFieldsList;
					List<FormulaProgram.ColumnInstruction> addedFieldsList;
					pair.SplitReferences(out neededFieldsList, out addedFieldsList);
					fieldCount = neededFieldsList.Count + addedFieldsList.Count;

					ContactFieldSync.ContactTarget previousChange = new ContactFieldSync.ContactTarget("", 0);
					previousChange.Values = new List<object>();

					//	skip evaluation if a date field that the formula depends on has no value assigned to it
					bool neededFieldIsEmpty = false;

					foreach (FormulaProgram.ColumnInstruction d in neededFieldsList)
					{
						// Each input is decoded from the four-letter-per-character form that
						// udfEncodeStringToBase17 produces.
						string fieldValue = udfDecodeBase17ToString(fieldKeyArray[tmpInd++]);
						switch (d.ColumnKind)
						{
							case FormulaProgram.ColumnKind.REF_CHAR:	previousChange.ValueList.Add(fieldValue);	break;
							case FormulaProgram.ColumnKind.REF_DATE:	previousChange.ValueList.Add(udf_parseBase17Date(fieldValue));	break;
							case FormulaProgram.ColumnKind.REF_NUMERIC:	previousChange.ValueList.Add(Double.Parse(fieldValue));	break;
						}
					}

					foreach (FormulaProgram.ColumnInstruction d in addedFieldsList)
					{
						string fieldValue = udfDecodeBase17ToString(fieldKeyArray[tmpInd++]);
						switch (d.ColumnKind)
						{
							case FormulaProgram.ColumnKind.FIELD_CHAR:	previousChange.Values.Add(fieldValue);	break;
							// An empty date field input marks the formula as not evaluable, and
							// its result is output as an empty string.
							case FormulaProgram.ColumnKind.FIELD_DATE:
							{
								if (fieldValue.Length == 0)
								{
									neededFieldIsEmpty = true;
								}
								else
								{
									previousChange.Values.Add(udf_parseBase17Date(fieldValue));
								}
								break;
							}
							case FormulaProgram.ColumnKind.FIELD_NUMERIC:
							{
								// An empty numeric field input counts as 0.0.
								if (fieldValue.Length == 0)
								{
									previousChange.Values.Add(0.0);
								}
								else
								{
									previousChange.Values.Add(Double.Parse(fieldValue));
								}
								break;
							}
						}
					}

					// Stays "" when evaluation is skipped or returns null.
					string affectedStringValue = "";
					if (!neededFieldIsEmpty)
					{
						Object affectedValue = pair.Evaluate(previousChange);
						if (null != affectedValue)
						{
							if (affectedValue is DateTime)
							{
								DateTime value = (DateTime)affectedValue;
								// Year, month and day are joined by hyphens without zero padding,
								// the same form udf_parseBase17Date splits and parses.
								affectedStringValue = value.Year+"-"+value.Month+"-"+value.Day;
							}
							else
							{
								affectedStringValue = affectedValue.ToString();
							}
						}
					}

					// A missing token throws on the next line, which drops this formula through
					// the catch block.
					MetadataToken changedFormula = LookupCache.FindFieldByName(pair.PrimaryKey+"*"+pair.SecondaryKey, lockKey);
					string changedOrdinal = changedFormula.Ordinal.ToString();

					// firstOne only clears after a formula succeeds, so the commas stay correct
					// when earlier formulas were dropped.
					if (!firstOne)
					{
						AffectedValues += ",";
					}

					//	UDF = a single value, requires encoding.
					if (UdfCalculation.FormulaType.FORMULA_VALUED_UDF == type)
					{
						// Value results are encoded four letters per character; condition results
						// are appended as they are.
						AffectedValues += udfEncodeStringToBase17(affectedStringValue);
					}
					else if (UdfCalculation.FormulaType.MANDATORY_CONDITION == type)
					{
						AffectedValues += affectedStringValue;
					}

					if (!firstOne)
					{
						AffectedFields += ",";
					}
					AffectedFields += changedOrdinal;
					firstOne = false;
				}
				catch
				{
					// Resynchronizes the read position to the first input of the next formula,
					// e.g. startInd 3 with 2 inputs gives 5.
					tmpInd = startInd + fieldCount;
				}
			}
			// True once formulas were found, even if every one of them failed and both outputs are
			// empty.
			return true;
		}
		

		//--------------------------------------------------------------

		//	return truth when fields are needed
		public bool GetNeededFieldsForUDFChange(int UDFTypeID, TableID recordType, out string neededFields,
												string loginString, BridaTix.IMaHost MaHost)
		{
			// Uses the "!"-prefixed UDF key and value formulas; true when any entry was listed.
			string udfIdType = "!"+UDFTypeID;
			neededFields = getNeededFieldsForChange(udfIdType, recordType, loginString, MaHost);
			return 0 < neededFields.Length;
		}


		//	Modifies: AffectedFields and AffectedValues
		public bool GetCalculatedFieldsAndValuesForUDFChange( UInt32 UDFTypeID, TableID recordType,
			string neededValues, out string AffectedFields, out string AffectedValues,
			string loginString, BridaTix.IMaHost MaHost)
		{
			// Must use the same key and formula kind as GetNeededFieldsForUDFChange so the values
			// line up.
			string udfIdType = "!"+UDFTypeID.ToString();
			return calculateAffectedFieldsAndValues(udfIdType, recordType, neededValues,
				out AffectedFields, out AffectedValues, loginString, MaHost);
		}

		//	return truth when fields are needed
		public bool GetNeededFieldsForRecordChange(TableID recordType, out string neededFields, string loginString, BridaTix.IMaHost MaHost)
		{
			// Same record-type key as CalculateForRecordAndUDFModification, selecting formulas
			// that depend on the record type as a whole.
			string udfIdType = FormulaCache.KeyPrefix + ResourceStringDecoder.LookupString(26328) + ((int)recordType).ToString(); //special udf dependency on all udfs for the record type.
			neededFields = getNeededFieldsForChange(udfIdType, recordType, loginString, MaHost);
			return 0 < neededFields.Length;
		}

		//	Modifies: AffectedFields and AffectedValues
		public bool GetCalculatedFieldsAndValuesForRecordChange(TableID recordType, string neededValues,
					out string AffectedFields, out string AffectedValues, string loginString, BridaTix.IMaHost MaHost)
		{
			string udfIdType = FormulaCache.KeyPrefix + ResourceStringDecoder.LookupString(26328) + ((int)recordType).ToString(); //special udf dependency on all udfs for the record type.
			return calculateAffectedFieldsAndValues(udfIdType, recordType, neededValues,
				out AffectedFields, out AffectedValues, loginString, MaHost);
		}

		//	for mandatory fields
		public bool GetDependentUdfTypeIds(TableID recordType, out string typeIdList,
										   string loginString, BridaTix.IMaHost MaHost)
		{
			// True when at least one condition formula's owning field was found for the record
			// type.
			typeIdList = getUdfTypeIdsForMandatoryCheck(recordType, loginString, MaHost,
				UdfCalculation.FormulaType.MANDATORY_CONDITION);
			return 0 < typeIdList.Length;
		}

		//	for mandatory fields
		public bool GetNeededFieldsForMandatoryCheck(TableID recordType, out string neededFields,
												string loginString, BridaTix.IMaHost MaHost)
		{
			// No UDF key: lists the inputs of every condition formula for the record type.
			neededFields = getNeededFieldsForChange(null, recordType, loginString, MaHost,
				UdfCalculation.FormulaType.MANDATORY_CONDITION);
			return 0 < neededFields.Length;
		}

		//	for mandatory fields
		public bool GetCalculatedMandatoryFields(TableID recordType, string neededValues,
			out string AffectedFields, out string AffectedValues,
			string loginString, BridaTix.IMaHost MaHost)
		{
			// Pairs with GetNeededFieldsForMandatoryCheck; results are the raw condition values,
			// not encoded.
			return calculateAffectedFieldsAndValues(null, recordType, neededValues,
				out AffectedFields, out AffectedValues, loginString, MaHost,
				UdfCalculation.FormulaType.MANDATORY_CONDITION);
		}

		
		//	return truth when fields are needed
		public bool MandatoryGetNeededFieldsForUDFChange(int UDFTypeID, TableID recordType, out string neededFields,
												string loginString, BridaTix.IMaHost MaHost)
		{
			// Condition-formula counterpart of GetNeededFieldsForUDFChange, using the same
			// "!"-prefixed key.
			string udfIdType = "!"+UDFTypeID;
			neededFields = getNeededFieldsForChange(udfIdType, recordType, loginString, MaHost,
				UdfCalculation.FormulaType.MANDATORY_CONDITION);
			return 0 < neededFields.Length;
		}

		//	modifies: AffectedFields and AffectedValues
		public bool MandatoryGetCalculatedFieldsAndValuesForUDFChange(UInt32 UDFTypeID, TableID recordType,
			string neededValues, out string AffectedFields, out string AffectedValues,
			string loginString, BridaTix.IMaHost MaHost)
		{
			string udfIdType = "!"+UDFTypeID.ToString();
			return calculateAffectedFieldsAndValues(udfIdType, recordType, neededValues,
				out AffectedFields, out AffectedValues, loginString, MaHost,
				UdfCalculation.FormulaType.MANDATORY_CONDITION);
		}


		//	return truth when fields are needed
		public bool MandatoryGetNeededFieldsForRecordChange(TableID recordType, out string neededFields,
			string loginString, BridaTix.IMaHost MaHost)
		{
			// Same record-type key as the value-formula version, applied to condition formulas.
			string udfIdType = FormulaCache.KeyPrefix + ResourceStringDecoder.LookupString(26328) + ((int)recordType).ToString(); //special udf dependency on all udfs for the record type.
			neededFields = getNeededFieldsForChange(udfIdType, recordType, loginString, MaHost,
				UdfCalculation.FormulaType.MANDATORY_CONDITION);
			return 0 < neededFields.Length;
		}

		///	<summary>
		///	Modifies:	AffectedFields and AffectedValues
		///	</summary>
		public bool MandatoryGetCalculatedFieldsAndValuesForRecordChange(TableID recordType, string neededValues,
			out string AffectedFields, out string AffectedValues, string loginString, BridaTix.IMaHost MaHost)
		{
			// Pairs with MandatoryGetNeededFieldsForRecordChange and must use the same key and
			// kind.
			string udfIdType = FormulaCache.KeyPrefix + ResourceStringDecoder.LookupString(26328) + ((int)recordType).ToString(); //special udf dependency on all udfs for the record type.
			return calculateAffectedFieldsAndValues(udfIdType, recordType, neededValues,
				out AffectedFields, out AffectedValues, loginString, MaHost,
				UdfCalculation.FormulaType.MANDATORY_CONDITION);
		}

		public bool DurationGetNeededFieldsForUDFChange(int UDFTypeID, TableID recordType, out string neededFields,
			string loginString, BridaTix.IMaHost MaHost)
		{
			// Passes the plain id without the "!" prefix the other UDF-change lookups use.
			string inputString = UDFTypeID.ToString();
			neededFields = GetDependentFieldsStringDuration(inputString, recordType, loginString, MaHost);
			return 0 < neededFields.Length;
		}

		//--------------------------------------------------------------

		string udfDecodeBase17ToString(string s)
		{
			// Reads four letters per character and ignores any leftover letters when the length is
			// not a multiple of four.
			StringBuilder result = new StringBuilder(s.Length/4);
			for (int i=0; i<s.Length/4; i++)
			{
				// Letters hold hex digits from low to high as offsets from 'A', e.g. "BEAA" gives
				// 1 + 4*16 = 65, which is 'A'.
				UInt16 temp = (UInt16)(((int)s[i*4+3]-(int)'A')*4096 + ((int)s[i*4+2]-(int)'A')*256
				                       + ((int)s[i*4+1]-(int)'A')*16 + ((int)s[i*4]-(int)'A'));
				result.Append((char)temp);
			}
			return result.ToString();
		}

		string udfEncodeStringToBase17(string s)
		{
			// Writes four letters per character, lowest hex digit first, so the output is always
			// four times the input length.
			StringBuilder result = new StringBuilder(s.Length*4);
			int i;
			for (i=0; i<s.Length; i++)
			{
				char temp = s[i];
				int dummy = (int)temp;
				// Example: 'A' (65) gives 65 % 16 = 1 then 4, 0, 0, so "BEAA".
				result.Append((char)((int)'A' + (dummy % 16)));
				dummy = dummy / 16;
				result.Append((char)((int)'A' + (dummy % 16)));
				dummy = dummy / 16;
				result.Append((char)((int)'A' + (dummy % 16)));
				dummy = dummy / 16;
				// The last digit is not reduced modulo 16: after three divisions by 16 a char
				// value of at most 0xFFFF leaves at most 15, so every letter stays within 'A' to
				// 'P'.
				result.Append((char)((int)'A' + dummy));
			}
			return result.ToString();
		}

		/// <summary>
		/// Parses the hyphenated year-month-day form produced in calculateAffectedFieldsAndValues;
		/// int.Parse throws on a non-numeric part, which that method's catch block absorbs.
		/// </summary>
		DateTime udf_parseBase17Date(string yymmdd)
		{
			char[] splitter = new char[] { '-' };
			string[] current = yymmdd.Split(splitter);
			if (current.GetLength(0) == 3)
			{
				DateTime result = new DateTime(int.Parse(current[0]), int.Parse(current[1]), int.Parse(current[2]));
				return result;
			}
			// Any text without exactly three parts, including an empty string, gives
			// DateTime.MinValue.
			DateTime empty = new DateTime();
			return empty;
		}
	}
};
