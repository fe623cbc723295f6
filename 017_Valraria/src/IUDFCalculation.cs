using BridaTix;
using Valraria.SharedUtilities.Calculation;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Guid fixes this interface's COM identity. Changing it, or reordering or altering members,
/// breaks COM clients already built against the registered interface.
/// </summary>
[Guid("3DFBFE9C-47F6-4189-9809-B3CEBA82C489")]
public interface IUdfCalculation
{
    #region All COM compliant methods and properties
    /// <summary>
    /// Parse the Valraria Formula to a XML Formula and save it to the data access class.
    /// </summary>
    /// <param name="readableFormula"></param>
    /// <param name="recordType"></param>
    /// <param name="udfType"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <param name="sUserId"></param>
    /// <returns></returns>
    uint ParseFormula(string readableFormula, TableID recordType, ReturnType udfType, string loginString, IMaHost MaHost, string sUserId);
    /// <summary>
    /// Load the XML Formula from the database, parse it and return the corresponding Valraria Formula
    /// </summary>
    /// <param name="readableFormula"></param>
    /// <param name="CalcUDFDataMachineID"></param>
    /// <param name="CalcUDFSequenceNumber"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <returns></returns>
    bool LoadFormula(ref string readableFormula, uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString, IMaHost MaHost);

    /// <summary>
    /// Parse and update the Valraria Formula to a XML Formula and save it to the data access class.
    /// </summary>
    /// <param name="readableFormula"></param>
    /// <param name="CalcUDFDataMachineID"></param>
    /// <param name="CalcUDFSequenceNumber"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <param name="sUserId"></param>
    /// <returns></returns>
    uint UpdateFormula(string readableFormula, uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString, IMaHost MaHost, string sUserId);

    /// <summary>
    /// Deletes the UDF from the Database
    /// </summary>
    /// <param name="CalcUDFDataMachineID"></param>
    /// <param name="CalcUDFSequenceNumber"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <returns></returns>
    bool DeleteFormula(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString, IMaHost MaHost);

    /// <summary>
    /// Parse the Valraria Mandatory Formula to a XML Formula and save it to the data access class.
    /// </summary>
    /// <param name="readableFormula"></param>
    /// <param name="recordType"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <param name="sUserId"></param>
    /// <returns></returns>
    uint ParseMandatoryFormula(string readableFormula, TableID recordType, string loginString, IMaHost MaHost, string sUserId);
    /// <summary>
    /// Load the XML Mandatory Formula from the database, parse it and return the corresponding Valraria Formula
    /// </summary>
    /// <param name="readableFormula"></param>
    /// <param name="CalcUDFDataMachineID"></param>
    /// <param name="CalcUDFSequenceNumber"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <returns></returns>
    bool LoadMandatoryFormula(ref string readableFormula, uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString, IMaHost MaHost);

    /// <summary>
    /// Parse and update the Valraria Mandatory Formula Mediator.
    /// </summary>
    /// <param name="readableFormula"></param>
    /// <param name="CalcUDFDataMachineID"></param>
    /// <param name="CalcUDFSequenceNumber"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <param name="sUserId"></param>
    /// <returns></returns>
    uint UpdateMandatoryFormula(string readableFormula, uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString, IMaHost MaHost, string sUserId);

    /// <summary>
    /// Deletes the Mandatory from the Database
    /// </summary>
    /// <param name="CalcUDFDataMachineID"></param>
    /// <param name="CalcUDFSequenceNumber"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <returns></returns>
    bool DeleteMandatoryFormula(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString, IMaHost MaHost);

    /// <summary>
    /// Method to sync the list of formula for CalculateForRecordAndUDFModification
    /// </summary>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    void RefreshForDurationUDFUpdate(string loginString, IMaHost MaHost);
    #endregion

    #region Methods which are not compatible with COM+ and need to be wrapped COM+ compliant
    /// <summary>
    /// This method sequentially processes a single formula from the database.
    /// The actual processing is done in the backend, this method just splits the work into chunks and calls the backend as many times as needed.
    /// <param name="CalcUDFDataMachineID"></param>
    /// <param name="CalcUDFSequenceNumber"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <param name="chunkSize">
    /// Controls how many cases are fetch in one chunk. A value of 0 means the complete list is fetch at once.
    /// </param>
    /// <param name="sleepMilliseconds">
    /// Number of milliseconds to suspend data processing between two chunks. Generally 0 for best performance
    /// as no operator intervention is needed.
    /// </param>
    /// </summary>
    bool RecalculateFormula(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString, IMaHost MaHost, uint chunkSize, uint sleepMilliseconds);

    /// <summary> 
    /// This method sequentially processes a single formula from the database updating the progress after each chunk.
    /// The actual processing is done in the backend, this method just splits the work into chunks and calls the callback function as many times as needed.
    /// <param name="CalcUDFDataMachineID"></param>
    /// <param name="CalcUDFSequenceNumber"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <param name="chunkSize">
    /// Controls how many cases are fetch in one chunk. A value of 0 means the complete list is fetch at once.
    /// </param>
    /// <param name="callBackFunction_int">
    /// The pointer to the Calculation progress function
    /// </param>
    /// </summary>
    bool RecalculateFormulaCallbackCOM(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString, IMaHost MaHost, uint chunkSize, IntPtr callBackFunction_int);

    /// <summary> 
    /// This method sequentially processes a single formula from the database updating the progress after each chunk.
    /// The actual processing is done in the backend, this method just splits the work into chunks and calls the callback function as many times as needed.
    /// <param name="CalcUDFDataMachineID"></param>
    /// <param name="CalcUDFSequenceNumber"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <param name="chunkSize">
    /// Controls how many cases are fetch in one chunk. A value of 0 means the complete list is fetch at once.
    /// </param>
    /// <param name="callBackDelegate_int">
    /// A delegate to the Calculation progress function
    /// </param>
    /// </summary>
    bool RecalculateFormulaCallbackNET(uint CalcUDFDataMachineID, uint CalcUDFSequenceNumber, string loginString, IMaHost MaHost, uint chunkSize, Delegate callBackDelegate_int);

    /// <summary>
    /// This methods gets the currency formulas for the return parameter from the data layer through the backend
    /// </summary>
    /// <param name="currencyFormulas"></param>
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <returns></returns>
    bool GetCurrencyFormulas(ref uint currencyFormulas, string loginString, IMaHost MaHost);

    /// <summary>
    /// This method sequentially processes all currency formulas in the data base.
    /// The actual processing is done in the backend, this method just splits the work into chunks and calls the backend as many times as needed.
    /// <param name="loginString"></param>
    /// <param name="MaHost"></param>
    /// <param name="chunkSize">
    /// Controls how many cases are fetch in one chunk. A value of 0 means the complete list is fetch at once.
    /// </param>
    /// <param name="sleepMilliseconds">
    /// Number of milliseconds to suspend data processing between two chunks. Generally 0 for best performance
    /// as no operator intervention is needed.
    /// </param>
    /// </summary>
    bool RecalculateCurrencyFormulas(string loginString, IMaHost MaHost, uint chunkSize, uint sleepMilliseconds);
    /// <summary>
    /// Same chunked run over all currency formulas as RecalculateCurrencyFormulas, but progress
    /// goes to a native function pointer after each chunk instead of pausing between chunks. The
    /// pointer is passed as IntPtr, so its signature is not checked at compile time.
    /// </summary>
    bool RecalculateCurrencyFormulasCallbackCOM(string loginString, IMaHost MaHost, uint chunkSize, IntPtr callBackFunction_int);

    /// <summary>
    /// Managed counterpart of the COM callback variant. The untyped Delegate parameter means a
    /// delegate with the wrong signature is only caught when it is invoked.
    /// </summary>
    bool RecalculateCurrencyFormulasCallbackNET(string loginString, IMaHost MaHost, uint chunkSize, Delegate callBackDelegate_int);

    /// <summary>
    /// Recalculates the formulas affected by one changed UDF type on a single record, identified by
    /// client ID and contact number.
    /// </summary>
    bool CalculateForUDFModification(int UDFTypeID, TableID recordType, string ClientID, int ContactNumber, string loginString, IMaHost MaHost);

    /// <summary>
    /// Same as CalculateForUDFModification but for several UDF types at once. They are passed as
    /// one comma-separated string because this member sits with the methods that need a
    /// COM-compliant wrapper.
    /// </summary>
    bool CalculateForRecordAndUDFModification(TableID recordType, string commaSeparatedUDFTypeIDs, string ClientID, int ContactNumber, string loginString, IMaHost MaHost);

    /// <summary>
    /// Returns in neededFields the fields whose values must be supplied before calculated values
    /// for this UDF change can be asked for. The out parameter is always assigned, even when the
    /// call returns false.
    /// </summary>
    bool GetNeededFieldsForUDFChange(int UDFTypeID, TableID recordType, out string neededFields, string loginString, IMaHost MaHost);

    /// <summary>
    /// Record-level counterpart of GetNeededFieldsForUDFChange: the fields needed when the record
    /// itself changes rather than a single UDF.
    /// </summary>
    bool GetNeededFieldsForRecordChange(TableID recordType, out string neededFields, string loginString, IMaHost MaHost);

    /// <summary>
    /// neededValues carries the values of the fields reported by GetNeededFieldsForUDFChange. Here
    /// UDFTypeID is uint, while the needed-fields methods take int, so callers must convert.
    /// </summary>
    bool GetCalculatedFieldsAndValuesForUDFChange(uint UDFTypeID, TableID recordType, string neededValues, out string AffectedFields, out string AffectedValues, string loginString, IMaHost MaHost);

    /// <summary>
    /// Record-level counterpart: feed it the values for the fields from
    /// GetNeededFieldsForRecordChange. AffectedFields and AffectedValues come back as separate
    /// strings that the caller pairs up.
    /// </summary>
    bool GetCalculatedFieldsAndValuesForRecordChange(TableID recordType, string neededValues, out string AffectedFields, out string AffectedValues, string loginString, IMaHost MaHost);

    /// <summary>
    /// Lists the UDF type IDs on this record type that depend on other fields, as a single string
    /// in typeIdList.
    /// </summary>
    bool GetDependentUdfTypeIds(TableID recordType, out string typeIdList, string loginString, IMaHost MaHost);

    /// <summary>
    /// Mandatory-check pair. Get the needed fields here, then pass their values to
    /// GetCalculatedMandatoryFields.
    /// </summary>
    bool GetNeededFieldsForMandatoryCheck(TableID recordType, out string neededFields, string loginString, IMaHost MaHost);

    bool GetCalculatedMandatoryFields(TableID recordType, string neededValues, out string AffectedFields, out string AffectedValues, string loginString, IMaHost MaHost);

    /// <summary>
    /// Mandatory-formula twins of the calculated-field lookups above, with the same call order:
    /// needed fields first, then calculated fields and values.
    /// </summary>
    bool MandatoryGetNeededFieldsForUDFChange(int UDFTypeID, TableID recordType, out string neededFields, string loginString, IMaHost MaHost);

    bool MandatoryGetNeededFieldsForRecordChange(TableID recordType, out string neededFields, string loginString, IMaHost MaHost);

    bool MandatoryGetCalculatedFieldsAndValuesForUDFChange(uint UDFTypeID, TableID recordType, string neededValues, out string AffectedFields, out string AffectedValues, string loginString, IMaHost MaHost);

    bool MandatoryGetCalculatedFieldsAndValuesForRecordChange(TableID recordType, string neededValues, out string AffectedFields, out string AffectedValues, string loginString, IMaHost MaHost);

    /// <summary>
    /// Needed fields for duration UDFs only. It has no matching calculate method in this interface.
    /// </summary>
    bool DurationGetNeededFieldsForUDFChange(int UDFTypeID, TableID recordType, out string neededFields, string loginString, IMaHost MaHost);
    #endregion
}
