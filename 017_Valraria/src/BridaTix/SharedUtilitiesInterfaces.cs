/*
 * Seven data-access interfaces. Each one exposes its record's fields as settable properties,
 * declared beside the calls that query or write them. Six of them, all but IEmail, declare the
 * same query calls (Select, GetNext, EndSelect and Clear) together with SubFilterStart and
 * SubFilterEnd. IEmail can only be filled in and inserted. Dates are typed as strings and amounts
 * as double throughout. A class that implements one of these must supply each of its members, so
 * adding a member here breaks every implementation until it supplies that member too.
 */
namespace BridaTix
{
    using System.Runtime.InteropServices;

    // BridaTix interfaces that this assembly's own code calls and that BridaTixInterface.cs/Om.cs lack.
    // Only the members the callers use are declared. They carry no ComImport/Guid: they bind to a managed
    // implementation of the server (a stand-in), not to its type library.

    public interface IClients
    {
        /// <summary>
        /// The default 0 is taken from this declaration at compile time. Select() called on an
        /// IClients reference passes 0 whatever default the implementing class declares, so
        /// changing it here changes what every such call sends once the callers are recompiled.
        /// [In] only sets a marshaling direction and has no effect on a by-value int passed between
        /// managed objects.
        /// </summary>
        bool Select([In] int lMaxRowCount = 0);
        void EndSelect();
        bool GetNext();
        void Clear();
        /// <summary>
        /// SetSortOrder takes the whole order as one string, and SetMinValue takes its bound as
        /// object. A misspelled field name or a value of the wrong type therefore still compiles,
        /// and only the implementation can reject it.
        /// </summary>
        bool SetSortOrder(string SortOrder);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        /// <summary>
        /// SubFilterStart carries two flags and SubFilterEnd none; nothing in the interface checks
        /// that a start is followed by its end.
        /// </summary>
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        void SubFilterEnd();

        /// <summary>
        /// Identifiers come in two forms here: Client_Id is a string, while Contact_Number,
        /// Address_Id, Reports_To_Contact_Number and Territory_Id are int.
        /// </summary>
        string Client_Id { get; set; }
        int Contact_Number { get; set; }
        string Record_Type { get; set; }
        int Address_Id { get; set; }
        string Name { get; set; }
        string First_Name { get; set; }
        string Initial { get; set; }
        string Mr_Ms { get; set; }
        string Salutation { get; set; }
        string Title { get; set; }
        string Firm { get; set; }
        string Department { get; set; }
        string Division { get; set; }
        string Address_Line_1 { get; set; }
        string Address_Line_2 { get; set; }
        string City { get; set; }
        string State_Province { get; set; }
        string Zip_Code { get; set; }
        string Country { get; set; }
        string Phone1 { get; set; }
        string Phone2 { get; set; }
        string Phone3 { get; set; }
        string Phone4 { get; set; }
        string Phone_1_Desc { get; set; }
        string Phone_2_Desc { get; set; }
        string Phone_3_Desc { get; set; }
        string Phone_4_Desc { get; set; }
        string Phone_1_Extension { get; set; }
        string Phone_2_Extension { get; set; }
        string Phone_3_Extension { get; set; }
        string Phone_4_Extension { get; set; }
        string Email_1_Desc { get; set; }
        string Email_2_Desc { get; set; }
        string Email_3_Desc { get; set; }
        string Name_Type { get; set; }
        /// <summary>
        /// Lead_Status and Receives_Letters are int rather than bool or an enum, so any int
        /// compiles when set.
        /// </summary>
        int Lead_Status { get; set; }
        int Receives_Letters { get; set; }
        int Reports_To_Contact_Number { get; set; }
        int Territory_Id { get; set; }
        int Territory_Status { get; set; }
        string Assigned_To { get; set; }
        string Creator_Id { get; set; }
        /// <summary>
        /// Create_Date and Last_Modify_Date are strings, so the type enforces no date format and
        /// any text can be set.
        /// </summary>
        string Create_Date { get; set; }
        string Updated_By_Id { get; set; }
        string Last_Modify_Date { get; set; }
    }

    public interface ICSCase
    {
        /// <summary>
        /// Same compile-time default rule as IClients.Select: an omitted argument is 0, taken from
        /// this declaration.
        /// </summary>
        bool Select([In] int lMaxRowCount = 0);
        void EndSelect();
        bool GetNext();
        void Clear();
        bool SetSortOrder(string SortOrder);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);

        string Case_Id { get; set; }
        string User_Case_Id { get; set; }
        string Subject { get; set; }
        string Description { get; set; }
        string Article_Number { get; set; }
        string Client_Name { get; set; }
        string Contact_Name { get; set; }
        string Type_Name { get; set; }
        string Status_Name { get; set; }
        string Reason_Name { get; set; }
        string Origin_Name { get; set; }
        string Queue_Name { get; set; }
        string Fee_Type_Name { get; set; }
        int Priority { get; set; }
        int Severity { get; set; }
        /// <summary>
        /// BillRate, BillableTime and Fee are double, which is binary floating point: 0.1 + 0.2
        /// gives 0.30000000000000004. Products such as BillRate * BillableTime are therefore not
        /// exact decimal amounts, and equality tests on them can fail.
        /// </summary>
        double BillRate { get; set; }
        double BillableTime { get; set; }
        double Fee { get; set; }
        string Assigned_To_Id { get; set; }
        string Case_Owner_Id { get; set; }
        string Case_Resolved_By { get; set; }
        string Case_Resolved_Date { get; set; }
        string Deadline_Date { get; set; }
        string Creator_Id { get; set; }
        string Create_Date { get; set; }
        string Modified_By_Id { get; set; }
        string Last_Modify_Date { get; set; }

        int Area { get; set; }
        string Area_Name { get; set; }
        int Class { get; set; }
        string Class_Name { get; set; }
        /// <summary>
        /// Both Client_Id (string) and Client_Number (int) are settable, as are Contact_Id and
        /// Contact_Number; nothing in the interface ties the two forms to each other.
        /// </summary>
        string Client_Id { get; set; }
        int Client_Number { get; set; }
        string Contact_Display_Name { get; set; }
        string Contact_Id { get; set; }
        int Contact_Number { get; set; }
        int Data_Machine_Id { get; set; }
        /// <summary>
        /// Delete, Insert and Update report their outcome only as a bool; GetLastEventDesc is the
        /// parameterless string-returning call declared beside them.
        /// </summary>
        bool Delete();
        int Fee_Type { get; set; }
        string GetLastEventDesc();
        /// <summary>
        /// The solution note is read through an out object, so the caller has to cast it, but it is
        /// written by SetSolutionNote as a string.
        /// </summary>
        void GetSolutionNote(out object solutionNote);
        bool Insert();
        int Notify_Flag { get; set; }
        int Origin { get; set; }
        int Queue { get; set; }
        int Reason { get; set; }
        int Record_Id { get; set; }
        bool SelectFromFavoriteList(int iFavoriteList);
        int Sequence_Number { get; set; }
        /// <summary>
        /// The detail filters identify their field by an int (iUdfId, or actualUdfID in
        /// SetDetailRange) instead of a field name; SetDetailRange takes its bounds as object.
        /// </summary>
        void SetDetailIn(int iUdfId, int iDataType, string sSearch, bool bNeg);
        void SetDetailLike(int iUdfId, string sSearch, bool bNeg);
        void SetDetailRange(int actualUdfID, int iDataType, object sMin2, object sMax2, bool bNeg);
        /// <summary>
        /// Eleven positional parameters, with five strings in a row at the front. Swapping two of
        /// those still compiles, so named arguments make calls checkable by eye.
        /// </summary>
        void SetDocFilter(string sStartDate, string sDsp, string sDocNameWild, string sDocText, string sCategory, int iMinSize, string sCId, string sOId, int iOwnerType, bool p9, bool bNeg);
        void SetExactDetailIn(int iUdfId, string sSearch, bool bNeg);
        void SetFilterLike(string sField, string sSearch, bool bNeg, bool p3);
        /// <summary>
        /// SetFilterRange takes both bounds as object plus two flags and returns nothing. SetRange
        /// below differs: it takes a field and two bounds and returns bool.
        /// </summary>
        void SetFilterRange(string fieldName, object sVirginNonNull, object sVirginNonNull2, bool bIsNot, bool p4);
        /// <summary>
        /// SetMaxValue returns void although SetMinValue returns bool, so only the minimum side
        /// reports an outcome through its result.
        /// </summary>
        void SetMaxValue(string fieldName, object p1, bool p2);
        /// <summary>
        /// Ten positional parameters, mostly strings; as with SetDocFilter, a swapped argument
        /// compiles unnoticed.
        /// </summary>
        void SetNoteFilter3(string sStartDate, string sDsp, string sTypes, string p3, string sCId, string sOId, int iOwnerType, string sCat, bool bPhrase, bool bNeg);
        void SetPhraseFilter(string sSearchText, int p1);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        void SetSolutionNote(string notes);
        string Solution_Id { get; set; }
        string Solution_Name { get; set; }
        int Solution_Number { get; set; }
        int Status { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Type { get; set; }
        bool Update();
    }

    public interface ICampaignData
    {
        bool Select([In] int lMaxRowCount = 0);
        void EndSelect();
        bool GetNext();
        void Clear();
        bool SetSortOrder(string SortOrder);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);

        string CampID { get; set; }
        string CampName { get; set; }
        string ProgName { get; set; }
        string Description { get; set; }
        string Completion_Comment { get; set; }
        int CampStatus { get; set; }
        int CampType { get; set; }
        int Reason_Id { get; set; }
        int Team_Id { get; set; }
        double Budget { get; set; }
        double Actual_Revenue { get; set; }
        double Calculated_InProgress_Revenue { get; set; }
        double Calculated_Won_Revenue { get; set; }
        string Start_Date { get; set; }
        string FinishTime { get; set; }
        string Last_Cal_Date { get; set; }
        string Owner_Id { get; set; }
        string Creator_Id { get; set; }
        string Create_Date { get; set; }
        string Updated_By_Id { get; set; }
        string Last_Modify_Date { get; set; }

        double Forecast_Revenue { get; set; }
        string Last_Update_Date { get; set; }
        int ProgID { get; set; }
        void SetEnumValue(object p0, string p1);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int TestStatus { get; set; }
    }

    public interface ICurrencyRate
    {
        bool Select([In] int lMaxRowCount = 0);
        void EndSelect();
        bool GetNext();
        void Clear();
        bool SetSortOrder(string SortOrder);
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        void SubFilterEnd();

        string Currency_Id { get; set; }
        double Rate { get; set; }
        string Effective_Date { get; set; }

        bool Delete();
        string GetLastEventDesc();
        bool Insert();
        /// <summary>
        /// This SetMaxValue takes its bound as a string, matching the string Effective_Date,
        /// whereas ICSCase.SetMaxValue takes an object.
        /// </summary>
        void SetMaxValue(string p0, string sTempDate, bool p2);
        bool Update();
    }

    public interface ICustomizationString
    {
        bool Select([In] int lMaxRowCount = 0);
        void EndSelect();
        bool GetNext();
        void Clear();
        /// <summary>
        /// Filtering here is by SetLikeValue, which takes the pattern as a string and returns bool;
        /// this interface declares no SetSortOrder.
        /// </summary>
        bool SetLikeValue(string FieldName, string LikeValue);
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        void SubFilterEnd();

        string Resource_Id { get; set; }
        string Value { get; set; }

        string Comment { get; set; }
        int Customization_Id { get; set; }
        string Customization_Type { get; set; }
        string Default_Value { get; set; }
        bool Delete();
        int GetLastEventCode();
        string GetLastEventDesc();
        /// <summary>
        /// GetTotalRowCount returns a bool and hands the count back through an out int, which the
        /// implementation must assign on every return.
        /// </summary>
        bool GetTotalRowCount(out int iRecordCount);
        bool Insert();
        string Last_Modify_Date { get; set; }
        string Modified_By_Id { get; set; }
        int Resource_Type { get; set; }
        bool Update();
    }

    public interface IConfig
    {
        bool Select([In] int lMaxRowCount = 0);
        void Clear();

        /// <summary>
        /// AppCode, TaskCode, KeyCode and SubKeyCode are four string key fields; CharValue here and
        /// IntValue below hold a value in two types.
        /// </summary>
        string AppCode { get; set; }
        string TaskCode { get; set; }
        string KeyCode { get; set; }
        string SubKeyCode { get; set; }
        string CharValue { get; set; }

        string Create_Date { get; set; }
        bool Delete();
        void EndSelect();
        int Flag { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        int IntValue { get; set; }
        string KeyDescription { get; set; }
        string KeyName { get; set; }
        string Last_Modify_Date { get; set; }
        int Record_Id { get; set; }
        /// <summary>
        /// SetEncryptedValue takes one string, named p0, and returns nothing; no getter for it is
        /// declared.
        /// </summary>
        void SetEncryptedValue(string p0);
        bool SetLikeValue(string FieldName, string LikeValue);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();
    }

    /// <summary>
    /// IEmail declares no Select or GetNext: through it an email can be filled in, cleared and
    /// inserted, but not read back.
    /// </summary>
    public interface IEmail
    {
        bool Insert();
        void Clear();

        int Status { get; set; }
        int Priority { get; set; }
        int Type { get; set; }
        string Mail_From { get; set; }
        string Mail_To { get; set; }
        string Mail_Cc { get; set; }
        string Mail_Bcc { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        /// <summary>
        /// Templates and references each come as a string id plus an int number
        /// (Template_Id/Template_Number, Reference_Id/Reference_Number), with Reference_Type as an
        /// int.
        /// </summary>
        string Template_Id { get; set; }
        int Template_Number { get; set; }
        int Reference_Type { get; set; }
        string Reference_Id { get; set; }
        int Reference_Number { get; set; }
        string Attachment_Id { get; set; }

        int Attachment_Ref_Type { get; set; }
    }
}
