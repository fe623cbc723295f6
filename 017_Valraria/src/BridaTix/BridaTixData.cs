// BridaTix interfaces that Valraria.Data calls and that BridaTixInterface.cs, Om.cs and
// SharedUtilitiesInterfaces.cs lack, with the enums and constants of the type library it names.
// Only the members called are declared. They carry no ComImport/Guid: the stand-in of the server (stubs/BridaTix)
// implements them.
namespace BridaTix
{
    using System;

    /// <summary>
    /// Account cursor contract. Besides row properties and write calls, it has several kinds of
    /// filter call: SetFilterLike, SetFilterEQ, SetFilterRange, the SetDetail family,
    /// SubFilterStart/SubFilterEnd and BeginSelectFilter/EndSelectFilter. Members return only bool
    /// or void. For more detail on a result, the interface offers just GetLastEventCode and
    /// GetLastEventDesc, called afterward on the same object.
    /// </summary>
    public interface IAccount
    {
        void AddExtraCondition(string sExtraCondition);
        int Address_Id { get; set; }
        string Alt_Address_Line_1 { get; set; }
        string Alt_Address_Line_2 { get; set; }
        string Alt_City { get; set; }
        string Alt_Country { get; set; }
        string Alt_Description { get; set; }
        /// <summary>
        /// The alternate coordinates, like Latitude and Longitude further down, are doubles, while
        /// every address part is a string. An int literal converts implicitly, but a coordinate
        /// held as text has to be parsed before assignment.
        /// </summary>
        double Alt_Latitude { get; set; }
        double Alt_Longitude { get; set; }
        string Alt_State_Province { get; set; }
        string Alt_Zip_Code { get; set; }
        string Assigned_To { get; set; }
        /// <summary>
        /// BeginSelectFilter and EndSelectFilter form a pair separate from SubFilterStart and
        /// SubFilterEnd. The interface fixes no order or nesting between the two pairs, so how they
        /// combine is set by the implementing class.
        /// </summary>
        void BeginSelectFilter(bool bNeg);
        void Clear();
        string Client_Id { get; set; }
        string Company_Name { get; set; }
        int Contact_Number { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        int Data_Machine_Id { get; set; }
        string Department { get; set; }
        string Division { get; set; }
        string Email1 { get; set; }
        string Email_1_Desc { get; set; }
        string Email_2_Desc { get; set; }
        string Email_3_Desc { get; set; }
        void EndSelect();
        void EndSelectFilter();
        string Firm { get; set; }
        string First_Name { get; set; }
        /// <summary>
        /// Returns a plain int. CommonEventCodes.COMMON_READ_NO_RECORDS (1) is the only code this
        /// namespace names, so a comparison with any other value is against a bare number.
        /// </summary>
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        string Individual_Firm { get; set; }
        string Initial { get; set; }
        string Last_Modify_Date { get; set; }
        int Lead_Status { get; set; }
        string Mr_Ms { get; set; }
        string Name { get; set; }
        string Name_Type { get; set; }
        string Owner_Id { get; set; }
        string Phone_1 { get; set; }
        string Phone_1_Desc { get; set; }
        string Phone_1_Extension { get; set; }
        string Phone_2 { get; set; }
        string Phone_2_Desc { get; set; }
        string Phone_2_Extension { get; set; }
        string Phone_3 { get; set; }
        string Phone_3_Desc { get; set; }
        string Phone_3_Extension { get; set; }
        string Phone_4 { get; set; }
        string Phone_4_Desc { get; set; }
        string Phone_4_Extension { get; set; }
        int Private { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        int Receives_Letters { get; set; }
        string Record_Type { get; set; }
        int Reports_To_Contact_Number { get; set; }
        void RetrievePrivateEntries(bool p0);
        string Reverse_Phone_1 { get; set; }
        string Reverse_Phone_2 { get; set; }
        string Reverse_Phone_3 { get; set; }
        string Reverse_Phone_4 { get; set; }
        string Salutation { get; set; }
        /// <summary>
        /// lMaxRowCount defaults to 0, the value of SELECT.DEFAULT, so Select() and
        /// Select((int)SELECT.DEFAULT) pass the same count. C# copies an optional default into each
        /// call site at compile time, so changing this 0 does not reach callers already built
        /// against it.
        /// </summary>
        bool Select(int lMaxRowCount = 0);
        /// <summary>
        /// Both arguments are object, so any value, boxed or not, compiles here. No type is checked
        /// when the call is compiled.
        /// </summary>
        bool SelectByPartner(object p0, object p1);
        bool SelectFromFavoriteList(int iFavoriteList);
        /// <summary>
        /// The list arrives as raw bytes, and the interface sets no layout for it.
        /// SelectContactsWithList and SelectParentsWithList further down take the same byte[]
        /// shape.
        /// </summary>
        bool SelectWithList(byte[] cliIdList);
        int Sequence_Number { get; set; }
        void SetDetailIn(int iTopicListId, int udfDataType, string sTopicListIds, bool bNeg);
        void SetDetailLike(int p0, string sSearch, bool bNeg);
        /// <summary>
        /// This overload and the object one below differ only in the bound types. Two string bounds
        /// bind here, and so does a pair of null literals, since string is more specific than
        /// object. Numbers, dates or a string mixed with another type bind to the object overload,
        /// and value types are boxed.
        /// </summary>
        void SetDetailRange(int udfTypeId, int udfDataType, string udfMindouble, string udfMaxdouble, bool bNeg);
        void SetDetailRange(int udfTypeId, int udfDataType, object udfMin, object udfMax, bool bNeg);
        /// <summary>
        /// The bounds choose between this overload and the int one further down. ("X", "1", "9")
        /// binds here, ("X", 1, 9) binds to the int overload, and a string paired with an int
        /// matches neither and does not compile.
        /// </summary>
        void SetFilterRange(string sField, string sMin, string sMax, bool bNeg, bool p4);
        /// <summary>
        /// A string value, including a null literal, binds to the string overload further down; any
        /// other value is boxed and comes here. Both return void, while SetMinValue returns bool,
        /// so of the two bounds only the lower one reports a result.
        /// </summary>
        void SetMaxValue(string fieldName, object p1, bool p2);
        /// <summary>
        /// Takes twelve arguments. The SetDocFilter2 of IOppSearcher takes eleven, one bool fewer
        /// before bNeg, so a call written for one interface does not compile against the other.
        /// </summary>
        void SetDocFilter2(string sStartDate, string endDate, string docName, string sDocText, string sCategory, int minSizeKB, string sqlCreator, string sqlOwner, int searchType, bool p9, bool p10, bool bNeg);
        void SetEmailProfileFilter(string sSearch, string p1, bool bNeg, bool p3);
        void SetExactDetailIn(int udfTypeId, string sSearch, bool bNeg);
        /// <summary>
        /// The field argument is object here, while SetFilterLike takes the field as string. A
        /// field name passed as a string compiles for both, but only this call accepts a non-string
        /// field value.
        /// </summary>
        void SetFilterEQ(object p0, string sSearch, bool bNeg, bool p3);
        void SetFilterLike(string field, string sSearch, bool bNeg, bool p3);
        void SetFilterRange(string sField, int iMin, int iMax, bool bNeg, bool p4);
        void SetMaxValue(string fieldName, string p1, bool p2);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        /// <summary>
        /// The parameter types line up in order with the SetNoteFilter3 of IOppSearcher and
        /// ICampaignSearcher: six strings, an int, a string, then bools. The one difference is an
        /// extra bool, boolWithAttachment, before bNeg.
        /// </summary>
        void SetNoteFilter4(string sStartDate, string endDate, string sTypes, string p3, string sqlCreator, string sqlOwner, int searchType, string category, bool p8, bool boolWithAttachment, bool bNeg);
        void SetPhraseFilter(string sSearchText, int p1);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SetSortOrder(string SortOrder);
        void SubFilterEnd();
        /// <summary>
        /// Neither flag has a default here. Only IOppSearcher's SubFilterStart gives bNot a default
        /// of false, so the one-argument form SubFilterStart(true) compiles only through that
        /// interface.
        /// </summary>
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Territory_Id { get; set; }
        int Territory_Status { get; set; }
        string Title { get; set; }
        bool Update();
        string Updated_By_Id { get; set; }
        void UpdateLastModifyFieldsBasedOnEmail(string sEmail);
        int Use_Client_Name { get; set; }
        string Address_Line_1 { get; set; }
        string Address_Line_2 { get; set; }
        string City { get; set; }
        string Country { get; set; }
        bool Delete();
        bool Insert();
        double Latitude { get; set; }
        /// <summary>
        /// The locking result comes back as object and has to be cast or converted before use.
        /// LockRecord returns bool while UnlockRecord returns nothing, so only the locking step
        /// reports an outcome.
        /// </summary>
        bool LockRecord(out object lockingUserIdObj);
        double Longitude { get; set; }
        bool SelectContactsWithList(byte[] byteArray);
        bool SelectParentsWithList(byte[] byteArray);
        string State_Province { get; set; }
        void UnlockRecord();
        string Zip_Code { get; set; }
    }

    /// <summary>
    /// Declares Insert and Update but no Delete, unlike IActionPlanTemplateTbl below. Code that
    /// removes plan rows cannot be written against this type.
    /// </summary>
    public interface IActionPlanTbl
    {
        void Clear();
        string Client_Id { get; set; }
        int Contact_Number { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        string Description { get; set; }
        void EndSelect();
        int Entity_Type { get; set; }
        int Flags { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Last_Modify_Date { get; set; }
        string Master_Id { get; set; }
        int Master_Number { get; set; }
        string Modified_By_Id { get; set; }
        string Name { get; set; }
        string Plan_Id { get; set; }
        int Plan_Number { get; set; }
        int Record_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SetSortOrder(string SortOrder);
        string Start_Date { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();
    }

    /// <summary>
    /// Declares no SetRange, SubFilterStart/End or SetSortOrder. A selection through this interface
    /// has none of the filter or sort calls the sibling cursors offer.
    /// </summary>
    public interface IActionPlanTemplateTbl
    {
        void Clear();
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        bool Delete();
        string Description { get; set; }
        void EndSelect();
        int Entity_Type { get; set; }
        int Flags { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Last_Modify_Date { get; set; }
        string Modified_By_Id { get; set; }
        string Name { get; set; }
        string Owner_Id { get; set; }
        string Plan_Id { get; set; }
        int Plan_Number { get; set; }
        int Private { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        int Record_Id { get; set; }
        string Requestor_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        string Tag { get; set; }
        bool Update();
    }

    /// <summary>
    /// Date_Offset and Date_Offset_Unit are ints, while Alarm_Time, Email_Time, Start_Time and
    /// End_Time are strings. The interface sorts through SetSortOrder but declares no range or
    /// sub-filter call.
    /// </summary>
    public interface IActionTemplateTbl
    {
        int Action_Type { get; set; }
        string Activity { get; set; }
        string Alarm_Time { get; set; }
        void Clear();
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        int Date_Offset { get; set; }
        int Date_Offset_Unit { get; set; }
        bool Delete();
        string Email_Time { get; set; }
        void EndSelect();
        string End_Time { get; set; }
        int Flags { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        int Icon_Type { get; set; }
        bool Insert();
        string Owner_Id { get; set; }
        int Owner_Type { get; set; }
        string Plan_Id { get; set; }
        int Plan_Number { get; set; }
        string Priority { get; set; }
        int Record_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SetSortOrder(string SortOrder);
        string Start_Time { get; set; }
        bool Update();
    }

    /// <summary>
    /// SetMinValue is the only filter call here; there is no SetRange, SetSortOrder or sub-filter.
    /// </summary>
    public interface IAddress
    {
        string Address_Line_1 { get; set; }
        string Address_Line_2 { get; set; }
        string City { get; set; }
        void Clear();
        string Client_Id { get; set; }
        int Contact_Number { get; set; }
        string Country { get; set; }
        int Data_Machine_Id { get; set; }
        bool Delete();
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        double Latitude { get; set; }
        double Longitude { get; set; }
        string Name { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Sequence_Number { get; set; }
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        string State_Province { get; set; }
        bool Update();
        string Zip_Code { get; set; }
    }

    // The view over the appointment rows: the table's members and more, so it goes where the table is taken.
    public interface IAppointments : IAppointmentsTbl
    {
        /// <summary>
        /// The description is read through an out object and written as a string, so a caller has
        /// to cast the read value back before comparing it with what SetDescription took. The bool
        /// result is the only sign of whether anything was read.
        /// </summary>
        bool GetDescription(out object p0);
        void SetDescription(string description);
        int Alert_Flag { get; set; }
        string App_Date { get; set; }
        string Appointment_Id { get; set; }
        int Appointment_Number { get; set; }
        int Appt_Day_Of_Week { get; set; }
        int Appt_Flags { get; set; }
        int Appt_Num_Occur { get; set; }
        int Appt_Rec_Freq { get; set; }
        /// <summary>
        /// Clear and the other members repeated from IAppointmentsTbl hide the base members. A call
        /// through an IAppointments reference binds to these, and a call through IAppointmentsTbl
        /// binds to the base ones. A class with one public member per signature serves both alike;
        /// implementing either explicitly would make the two paths reach different code.
        /// </summary>
        void Clear();
        string Client_Id { get; set; }
        int Completed { get; set; }
        int Contact_Number { get; set; }
        /// <summary>
        /// Found only on this view, not on IAppointmentsTbl; it returns the id as a string.
        /// </summary>
        string CreateAppId();
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        string Email_Date { get; set; }
        int Email_Flag { get; set; }
        void EndSelect();
        string End_Date { get; set; }
        int Entity_Type { get; set; }
        string First_Name { get; set; }
        bool GetNext();
        int Icon_Type { get; set; }
        string Lead_Date { get; set; }
        string Lead_Id { get; set; }
        int Lead_Number { get; set; }
        string Master_Id { get; set; }
        int Master_Number { get; set; }
        int Move_To_Weekday { get; set; }
        string Name { get; set; }
        string Organizer_Id { get; set; }
        string Owner_Id { get; set; }
        int Owner_Type { get; set; }
        int PegBoardState { get; set; }
        string Plan_Id { get; set; }
        int Plan_Number { get; set; }
        string Priority { get; set; }
        int Private { get; set; }
        string Rec_End_Date { get; set; }
        string Rec_Start_Date { get; set; }
        int Record_Id { get; set; }
        string Record_Type { get; set; }
        int Recurring_Id { get; set; }
        int Rsvp { get; set; }
        bool Select(int lMaxRowCount = 0);
        /// <summary>
        /// There is a single SetMaxValue here, taking object, so even a string bound is boxed. This
        /// differs from IAccount, where a string binds to its own overload.
        /// </summary>
        void SetMaxValue(string p0, object p1, bool p2);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SetSortOrder(string SortOrder);
        int Skip_Weekend { get; set; }
        string Snooze_End_Date { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string Text { get; set; }
        int Type { get; set; }
        bool Update();
        int Data_Machine_Id { get; set; }
        /// <summary>
        /// Delete, Data_Machine_Id, Sequence_Number, SetMinValue and SetMaxValue are declared here
        /// but not on IAppointmentsTbl. Code holding only the table type cannot call them.
        /// </summary>
        bool Delete();
        string GetLastEventDesc();
        bool Insert();
        bool SelectAllRelated(bool p0);
        int Sequence_Number { get; set; }
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
    }

    /// <summary>
    /// GetLastEventCode is declared here and not repeated on IAppointments, which still reaches it
    /// through inheritance.
    /// </summary>
    public interface IAppointmentsTbl
    {
        int Alert_Flag { get; set; }
        string App_Date { get; set; }
        string Appointment_Id { get; set; }
        int Appointment_Number { get; set; }
        int Appt_Day_Of_Week { get; set; }
        int Appt_Flags { get; set; }
        int Appt_Num_Occur { get; set; }
        int Appt_Rec_Freq { get; set; }
        void Clear();
        string Client_Id { get; set; }
        int Completed { get; set; }
        int Contact_Number { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        string Email_Date { get; set; }
        int Email_Flag { get; set; }
        void EndSelect();
        string End_Date { get; set; }
        int Entity_Type { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        int Icon_Type { get; set; }
        bool Insert();
        string Lead_Date { get; set; }
        string Lead_Id { get; set; }
        int Lead_Number { get; set; }
        string Master_Id { get; set; }
        int Master_Number { get; set; }
        int Move_To_Weekday { get; set; }
        string Organizer_Id { get; set; }
        string Owner_Id { get; set; }
        int Owner_Type { get; set; }
        int PegBoardState { get; set; }
        string Plan_Id { get; set; }
        int Plan_Number { get; set; }
        string Priority { get; set; }
        int Private { get; set; }
        string Rec_End_Date { get; set; }
        string Rec_Start_Date { get; set; }
        int Record_Id { get; set; }
        int Recurring_Id { get; set; }
        int Rsvp { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SelectAllRelated(bool p0);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SetSortOrder(string SortOrder);
        int Skip_Weekend { get; set; }
        string Snooze_End_Date { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string Text { get; set; }
        int Type { get; set; }
        bool Update();
    }

    /// <summary>
    /// Declares neither GetLastEventCode nor GetLastEventDesc, so a false result from Select,
    /// Delete or GetNext carries no further detail through this interface.
    /// </summary>
    public interface IAuditLogTbl
    {
        string Application { get; set; }
        void Clear();
        string Create_Date { get; set; }
        string Creator { get; set; }
        string Data_New { get; set; }
        string Data_Org { get; set; }
        string Data_Source { get; set; }
        bool Delete();
        /// <summary>
        /// The second argument is int here but object in IsEnabled. An eMaModule value needs an
        /// (int) cast for Enable. Passed to IsEnabled, it is boxed as the enum type rather than as
        /// an int.
        /// </summary>
        void Enable(string sqlTableName, int p1, bool p2);
        void EndSelect();
        int Entity_Type { get; set; }
        bool GetNext();
        bool IsEnabled(string sqlTableName, object p1);
        string Key_Id { get; set; }
        int Key_Number { get; set; }
        string Operation_Id { get; set; }
        string Operation_Tag { get; set; }
        string Operation_Type { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SetSortOrder(string SortOrder);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
    }

    /// <summary>
    /// Declares only properties and no Select, GetNext or write call, so it holds values only.
    /// ClientID and ContactNo are spelled differently from the Client_Id and Contact_Number of the
    /// table cursors.
    /// </summary>
    public interface ICampaignAccStatus
    {
        int ActID { get; set; }
        int ActType { get; set; }
        string CampID { get; set; }
        int ClickedLink { get; set; }
        int ClickedLink1 { get; set; }
        int ClickedLink2 { get; set; }
        int ClickedLink3 { get; set; }
        int ClickedLink4 { get; set; }
        string ClientID { get; set; }
        int ContactNo { get; set; }
        int Note_Machine_ID { get; set; }
        int Note_Seq_Num { get; set; }
        int OpenedEmail { get; set; }
        int ProgID { get; set; }
        int ReplyStatus { get; set; }
        int Status { get; set; }
        int UnsubsribeClicked { get; set; }
    }

    /// <summary>
    /// Uses the same ClientID and ContactNo spelling as ICampaignAccStatus. Code copied from a
    /// cursor with Client_Id or Contact_Number has to be renamed before it compiles against this
    /// interface.
    /// </summary>
    public interface ICampaignAccounts
    {
        string AccEMail { get; set; }
        string AccFullName { get; set; }
        int AccStatus { get; set; }
        int ActCount { get; set; }
        int ActFlag { get; set; }
        string CampID { get; set; }
        void Clear();
        string ClientID { get; set; }
        int ContactNo { get; set; }
        bool Delete();
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string NextDate { get; set; }
        bool Select(int lMaxRowCount = 0);
        string StartDate { get; set; }
        bool Update();
    }

    /// <summary>
    /// Declares properties only. Each template appears as a string id with an int number
    /// (TemplateId/TemplateNumber and TextTemplateId/TextTemplateNumber), matching the
    /// id-plus-number pairs the other cursors use.
    /// </summary>
    public interface ICampaignActEmail
    {
        int ActID { get; set; }
        string BCCAddress { get; set; }
        int BitFlags { get; set; }
        string CCAddress { get; set; }
        string CCName { get; set; }
        int Email_Type { get; set; }
        int ProgID { get; set; }
        string ReplyToAddress { get; set; }
        string ReplyToName { get; set; }
        string SenderAddress { get; set; }
        string SenderName { get; set; }
        string SmtpServer { get; set; }
        string Subject { get; set; }
        string TemplateId { get; set; }
        string TemplateName { get; set; }
        int TemplateNumber { get; set; }
        string TextTemplateId { get; set; }
        int TextTemplateNumber { get; set; }
    }

    /// <summary>
    /// Declares properties only; all counts are ints. StartTime and FinishTime are strings, so any
    /// time arithmetic needs parsing first.
    /// </summary>
    public interface ICampaignActLib
    {
        int ActID { get; set; }
        string ActName { get; set; }
        int CountBounced { get; set; }
        int CountEmailOpened { get; set; }
        int CountEmailURLClicked { get; set; }
        int CountEmailURLClicked1 { get; set; }
        int CountEmailURLClicked2 { get; set; }
        int CountEmailURLClicked3 { get; set; }
        int CountEmailURLClicked4 { get; set; }
        int CountReplied { get; set; }
        int CountSendPending { get; set; }
        int CountSentFail { get; set; }
        int CountSentSuccess { get; set; }
        int CountUnsubsribedClicked { get; set; }
        int DelayStartDay { get; set; }
        string Description { get; set; }
        string FinishTime { get; set; }
        int ProgID { get; set; }
        string RedirectionURL { get; set; }
        string RedirectionURL1 { get; set; }
        string RedirectionURL2 { get; set; }
        string RedirectionURL3 { get; set; }
        string RedirectionURL4 { get; set; }
        string StartTime { get; set; }
        int Status { get; set; }
        int TypeID { get; set; }
    }

    /// <summary>
    /// Declares properties only. Unlike the other id-plus-number pairs, Status is a string here.
    /// </summary>
    public interface ICampaignEmailAttachment
    {
        int ActID { get; set; }
        string FileId { get; set; }
        string FileName { get; set; }
        int FileNumber { get; set; }
        string PathName { get; set; }
        int ProgID { get; set; }
        string Status { get; set; }
    }

    /// <summary>
    /// Declares the reading calls (Clear, Select, GetNext, EndSelect) but no Insert, Update or
    /// Delete, so a program can only be read through this interface.
    /// </summary>
    public interface ICampaignProgLib
    {
        void Clear();
        string Description { get; set; }
        int ProgID { get; set; }
        string ProgName { get; set; }
        int ProgType { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool GetNext();
        void EndSelect();
    }

    /// <summary>
    /// Campaign cursor with the same filter vocabulary as IAccount: a SetDetailRange and
    /// SetMaxValue overload pair each and SetNoteFilter3. Its SetEnumValue takes two objects, so
    /// any value, including an enum, compiles as either argument.
    /// </summary>
    public interface ICampaignSearcher
    {
        double Actual_Revenue { get; set; }
        void BeginSelectFilter(bool p0);
        void Clear();
        bool Select(int lMaxRowCount = 0);
        bool GetNext();
        void EndSelect();
        double Calculated_InProgress_Revenue { get; set; }
        double Calculated_Won_Revenue { get; set; }
        string Close_Date { get; set; }
        string Comment { get; set; }
        string Completion_Comment { get; set; }
        string Completion_Reason { get; set; }
        double Cost { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        void EndSelectFilter();
        double Forecast_Revenue { get; set; }
        string Last_Cal_Date { get; set; }
        string Last_Modify_Date { get; set; }
        string Last_Update_Date { get; set; }
        string Name { get; set; }
        string Objective { get; set; }
        string Opp_Id { get; set; }
        int Opp_Type { get; set; }
        string Owner_Id { get; set; }
        int Reason_Id { get; set; }
        /// <summary>
        /// Takes the client as a string and the second argument as int, the same split as a
        /// Client_Id/Contact_Number pair elsewhere.
        /// </summary>
        void SetClientFilter(string p0, int p1);
        void SetDetailIn(int udfId, int dataType, string sSearch, bool bNeg);
        void SetDetailLike(int p0, string sSearch, bool bNeg);
        void SetDetailRange(int udfId, int dataType, string minNumber, string maxNumber, bool bNeg);
        void SetDetailRange(int udfId, int dataType, object minValue, object maxValue, bool bNeg);
        /// <summary>
        /// As in IAccount, a string or a null literal binds to the string overload further down,
        /// and every other value is boxed and comes here.
        /// </summary>
        void SetMaxValue(string fieldName, object value, bool p2);
        void SetEnumValue(object p0, object p1);
        void SetExactDetailIn(int p0, string sSearch, bool bNeg);
        void SetFilterLike(string sField, string searchValue, bool bNeg, bool p3);
        void SetFilterRange(string fieldName, string p1, string p2, bool negate, bool p4);
        void SetMaxValue(string fieldName, string p1, bool p2);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        void SetNoteFilter3(string sStartDate, string endDate, string sTypes, string p3, string creator, string owner, int ownerMode, string category, bool matchText, bool bNeg);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        string Start_Date { get; set; }
        int Status { get; set; }
        int Strategy_Id { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Team_Id { get; set; }
        int TestStatus { get; set; }
        int TotalBounced { get; set; }
        int TotalOpened { get; set; }
        int TotalReplied { get; set; }
        int TotalSent { get; set; }
        int TotalSubscribers { get; set; }
        int TotalUnsubscribed { get; set; }
        int TotalVisited { get; set; }
        string Updated_By_Id { get; set; }
    }

    /// <summary>
    /// The description goes through GetDescription(out object) and SetDescription(string) rather
    /// than a property, as in IAppointments.
    /// </summary>
    public interface IColoringRules
    {
        void Clear();
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        int Data_Machine_Id { get; set; }
        bool Delete();
        void EndSelect();
        bool GetDescription(out object p0);
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Last_Modify_Date { get; set; }
        string Modified_By_Id { get; set; }
        string Name { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        int Record_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Sequence_Number { get; set; }
        void SetDescription(string description);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();
        int WindowNumber { get; set; }
    }

    /// <summary>
    /// Rule_Data_Machine_Id and Rule_Sequence_Number have the same types as the Data_Machine_Id and
    /// Sequence_Number of IColoringRules above. The colors and Priority are plain ints.
    /// </summary>
    public interface IColoringRulesData
    {
        int BackgroundColor { get; set; }
        int Catalog_Id { get; set; }
        void Clear();
        bool Delete();
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        int Priority { get; set; }
        int Record_Id { get; set; }
        int Rule_Data_Machine_Id { get; set; }
        int Rule_Sequence_Number { get; set; }
        bool Select(int lMaxRowCount = 0);
        int TextColor { get; set; }
        bool Update();
    }

    /// <summary>
    /// Declares Insert and Delete but no Update, so a changed column row has to be written by some
    /// other sequence of calls.
    /// </summary>
    public interface IColumnData
    {
        void Clear();
        int Column_Id { get; set; }
        int Column_Width { get; set; }
        bool Delete();
        void EndSelect();
        string Field_Id { get; set; }
        string Field_Prefix { get; set; }
        int Field_Type { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        int Row_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Setup_Id { get; set; }
        int Style_Id { get; set; }
        int Type_Id { get; set; }
    }

    public interface IColumns
    {
        void Clear();
        string Creator_Id { get; set; }
        string Description { get; set; }
        void EndSelect();
        int Entry_Type { get; set; }
        string Last_Modify_Date { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        int Setup_Id { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string Tag { get; set; }
        bool Update();
        bool Delete();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
    }

    /// <summary>
    /// Format_String and Currency_Id are strings, while Status is an int.
    /// </summary>
    public interface ICurrency
    {
        void Clear();
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        string Currency_Id { get; set; }
        bool Delete();
        void EndSelect();
        string Format_String { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Last_Modify_Date { get; set; }
        string Modified_By_Id { get; set; }
        string Name { get; set; }
        int Record_Id { get; set; }
        string Requestor_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SetSortOrder(string SortOrder);
        int Status { get; set; }
        bool Update();
    }

    /// <summary>
    /// SetFilterRange takes object bounds here, while IAccount has separate string and int
    /// overloads. Any bound type compiles, and value types are boxed.
    /// </summary>
    public interface ICustomChild
    {
        string App_Id { get; set; }
        void Clear();
        string Client_Id { get; set; }
        int Client_Number { get; set; }
        double Currency1 { get; set; }
        double Currency2 { get; set; }
        double Currency3 { get; set; }
        double Currency4 { get; set; }
        string Custom_Id { get; set; }
        int Custom_Number { get; set; }
        string Date1 { get; set; }
        string Date2 { get; set; }
        string Date3 { get; set; }
        string Date4 { get; set; }
        bool Delete();
        string Description { get; set; }
        void EndSelect();
        int Entity_Type { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Name { get; set; }
        int Number1 { get; set; }
        int Number2 { get; set; }
        int Number3 { get; set; }
        int Number4 { get; set; }
        int Number5 { get; set; }
        int Number6 { get; set; }
        int Number7 { get; set; }
        int Number8 { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        int Record_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SetDetailIn(int iTypeID, int iDataType, string sSearch, bool bNeg);
        void SetDetailLike(int p0, string sSearch, bool bNeg);
        /// <summary>
        /// Two string bounds, or a pair of nulls, bind to this overload; everything else binds to
        /// the object overload below.
        /// </summary>
        void SetDetailRange(int iTypeID, int index, string sMin, string nlsMax, bool bNeg);
        void SetDetailRange(int iTypeID, int index, object min, object max, bool bNeg);
        void SetExactDetailIn(int iTypeID, string sSearch, bool bNeg);
        void SetFilterRange(string fieldName, object p1, object p2, bool p3, bool p4);
        bool SetLikeValue(string FieldName, string LikeValue);
        void SetMaxValue(string fieldName, object p1, bool p2);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SetSortOrder(string SortOrder);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string Text1 { get; set; }
        string Text2 { get; set; }
        string Text3 { get; set; }
        string Text4 { get; set; }
        bool Update();
    }

    public interface ICustomIndependent
    {
        string App_Id { get; set; }
        void Clear();
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        double Currency1 { get; set; }
        double Currency2 { get; set; }
        double Currency3 { get; set; }
        double Currency4 { get; set; }
        string Custom_Id { get; set; }
        int Custom_Number { get; set; }
        string Date1 { get; set; }
        string Date2 { get; set; }
        string Date3 { get; set; }
        string Date4 { get; set; }
        bool Delete();
        string Description { get; set; }
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Last_Modify_Date { get; set; }
        string Modified_By_Id { get; set; }
        string Name { get; set; }
        int Number1 { get; set; }
        int Number2 { get; set; }
        int Number3 { get; set; }
        int Number4 { get; set; }
        int Number5 { get; set; }
        int Number6 { get; set; }
        int Number7 { get; set; }
        int Number8 { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        int Record_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Sequence_Number { get; set; }
        void SetDetailIn(int iOffset, int iType, string sSearch, bool bNeg);
        void SetDetailLike(int p0, string sSearch, bool bNeg);
        /// <summary>
        /// Here the typed overload takes double, not string. Two int bounds bind to it, because int
        /// converts implicitly to double and double is a better target than object: (1, 9) arrives
        /// as 1.0 and 9.0. Decimal or string bounds have no implicit double conversion and go to
        /// the object overload.
        /// </summary>
        void SetDetailRange(int iOffset, int iType, double dMin, double dMax, bool bNeg);
        void SetDetailRange(int iOffset, int iType, object min, object max, bool bNeg);
        /// <summary>
        /// A string value, or a null literal, binds to the string overload two lines down, and any
        /// other value is boxed and comes here.
        /// </summary>
        void SetMaxValue(string fieldName, object p1, bool p2);
        void SetExactDetailIn(int p0, string sLocalSearch, bool bNeg);
        void SetFilterRange(string fieldName, string p1, string p2, bool bNot, bool p4);
        bool SetLikeValue(string FieldName, string LikeValue);
        void SetMaxValue(string fieldName, string p1, bool p2);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string Text1 { get; set; }
        string Text2 { get; set; }
        string Text3 { get; set; }
        string Text4 { get; set; }
        bool Update();
    }

    public interface ICustomization
    {
        void Clear();
        int Customization_Id { get; set; }
        bool Delete();
        string Description { get; set; }
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Last_Modify_Date { get; set; }
        string Modified_By_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool Update();
    }

    /// <summary>
    /// Links a Customization_Id to a User_Id. It declares Insert but no Update or Delete.
    /// </summary>
    public interface ICustomizationLink
    {
        void Clear();
        int Customization_Id { get; set; }
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        bool Select(int lMaxRowCount = 0);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string User_Id { get; set; }
    }

    /// <summary>
    /// Data is a byte[] here but a string in ILibrary, so content cannot move between the two
    /// without a conversion.
    /// </summary>
    public interface IDocuments
    {
        string Article_Number { get; set; }
        void Clear();
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        byte[] Data { get; set; }
        bool Delete();
        string Description { get; set; }
        string Document_Id { get; set; }
        int Document_Number { get; set; }
        /// <summary>
        /// The result of the download comes back as object through the out argument, and the bool
        /// says whether the call succeeded.
        /// </summary>
        bool Download(string sPath, out object sMaResult);
        void EndSelect();
        string Extension { get; set; }
        int Flag { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string KeyWords { get; set; }
        string Last_Modify_Date { get; set; }
        string Modified_By_Id { get; set; }
        string Name { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        int Record_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SelectExtensionList();
        int Sequence_Number { get; set; }
        void SetDetailIn(int p0, int p1, string sSearch, bool p3);
        bool SetLikeValue(string FieldName, string LikeValue);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        int Size { get; set; }
        /// <summary>
        /// The same bool is declared on ILetters and INotes. Note, which reads and writes INotes,
        /// never sets it.
        /// </summary>
        bool SkipBlobs { get; set; }
        int Status { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();
    }

    /// <summary>
    /// HashValue is a byte[]. The interface has only GetLastEventDesc, not GetLastEventCode, so
    /// failures are described by text alone.
    /// </summary>
    public interface IEmailDocumentHash
    {
        void Clear();
        string Client_Id { get; set; }
        int Contact_Number { get; set; }
        string Creator_Id { get; set; }
        bool Delete();
        string Email_Address { get; set; }
        void EndSelect();
        int Entity_Type { get; set; }
        string GetLastEventDesc();
        bool GetNext();
        byte[] HashValue { get; set; }
        bool Insert();
        int Record_Id { get; set; }
        int Record_Type { get; set; }
        int Ref_Data_Machine_Id { get; set; }
        int Ref_Sequence_Number { get; set; }
        bool Select(int lMaxRowCount = 0);
        /// <summary>
        /// All three hashes are passed as strings here, even though HashValue is a byte[], so a
        /// byte hash has to be turned into text before a lookup.
        /// </summary>
        bool SelectTrackerList(string sqlBodyHash, string sqlSubjectHash, string combinedAddrHash);
        bool StopEmailTracking(string sqlSubjectHash, string combinedAddrHash);
    }

    public interface IEmailProfileTbl
    {
        void Clear();
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        bool Delete();
        string Email_Address { get; set; }
        int Email_Type { get; set; }
        void EndSelect();
        string Enroll_Date { get; set; }
        string Expiry_Date { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Last_Modify_Date { get; set; }
        int Method { get; set; }
        string Modified_By_Id { get; set; }
        int Record_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        /// <summary>
        /// Returns void, unlike SetMinValue elsewhere, so this call reports no result.
        /// </summary>
        void SetNullOrMinValue(string p0, string p1);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();
    }

    public interface IFavoritesData
    {
        void Clear();
        int Data_Machine_Id_Ref { get; set; }
        bool Delete();
        void DeleteList();
        /// <summary>
        /// Display_Sequence is a uint, the only unsigned property here. An int needs an explicit
        /// cast, and an unchecked cast of a negative value wraps: (uint)(-1) is 4294967295.
        /// </summary>
        uint Display_Sequence { get; set; }
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        /// <summary>
        /// Returns void, unlike Insert, and takes the rows as raw bytes plus an int; only Insert
        /// reports success. DeleteList is void too.
        /// </summary>
        void InsertWithList(byte[] pCharList, int iObjectType);
        int Key_Field_Data_Id { get; set; }
        int Key_Field_Data_Type { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Sequence_Number_Ref { get; set; }
        void SetEnumValue(object p0, string sFieldList);
        bool SetSortOrder(string SortOrder);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Type_Id { get; set; }
    }

    /// <summary>
    /// IHotList does not inherit from IHotlistTbl. An IHotList reference cannot be passed where
    /// IHotlistTbl is taken unless the object implements both. IHotList also declares Delete,
    /// Insert, End_Date, First_Name, Name, Original_Date, SetMinValue and Type_Id, which
    /// IHotlistTbl lacks.
    /// </summary>
    public interface IHotList
    {
        int Activity_Id { get; set; }
        int Alarm { get; set; }
        void Clear();
        string Client_Id { get; set; }
        int Completed { get; set; }
        int Contact_Number { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        bool Delete();
        void EndSelect();
        string End_Date { get; set; }
        int Entry_Type { get; set; }
        string First_Name { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        int Icon_Type { get; set; }
        bool Insert();
        string Lead_Date { get; set; }
        string Lead_Id { get; set; }
        int Lead_Number { get; set; }
        string Name { get; set; }
        string Opp_Id { get; set; }
        int Opp_Number { get; set; }
        string Original_Date { get; set; }
        string Owner_Id { get; set; }
        string Plan_Id { get; set; }
        int Plan_Number { get; set; }
        string Priority { get; set; }
        int Record_Id { get; set; }
        int Related_To { get; set; }
        string Schedule_Date { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SetLikeValue(string FieldName, string LikeValue);
        /// <summary>
        /// Even the field name is object here, so a misspelled or non-string field compiles without
        /// warning.
        /// </summary>
        void SetMaxValue(object p0, object p1, bool p2);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SetSortOrder(string SortOrder);
        string Snooze_End_Date { get; set; }
        int Step_Id { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int TaskFlags { get; set; }
        string Text { get; set; }
        int Type_Id { get; set; }
        bool Update();
    }

    public interface IHotlistTbl
    {
        int Activity_Id { get; set; }
        int Alarm { get; set; }
        void Clear();
        string Client_Id { get; set; }
        int Completed { get; set; }
        int Contact_Number { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        void EndSelect();
        int Entry_Type { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        int Icon_Type { get; set; }
        string Lead_Date { get; set; }
        string Lead_Id { get; set; }
        int Lead_Number { get; set; }
        string Opp_Id { get; set; }
        int Opp_Number { get; set; }
        string Owner_Id { get; set; }
        string Plan_Id { get; set; }
        int Plan_Number { get; set; }
        string Priority { get; set; }
        int Record_Id { get; set; }
        int Related_To { get; set; }
        string Schedule_Date { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SetLikeValue(string FieldName, string LikeValue);
        void SetMaxValue(object p0, object p1, bool p2);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SetSortOrder(string SortOrder);
        string Snooze_End_Date { get; set; }
        int Step_Id { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int TaskFlags { get; set; }
        string Text { get; set; }
    }

    /// <summary>
    /// Declares reading calls and filters but no write call and no GetLastEventCode or
    /// GetLastEventDesc.
    /// </summary>
    public interface ILead
    {
        string Address_Line_1 { get; set; }
        string Address_Line_2 { get; set; }
        string Assigned_To { get; set; }
        string City { get; set; }
        void Clear();
        string Company { get; set; }
        string Country { get; set; }
        string Email_Address { get; set; }
        void EndSelect();
        string First_Name { get; set; }
        bool GetNext();
        string Last_Name { get; set; }
        string Lead_Id { get; set; }
        int Lead_Number { get; set; }
        string Middle_Name { get; set; }
        string Phone_1 { get; set; }
        string Phone_1_Desc { get; set; }
        string Phone_2 { get; set; }
        string Phone_2_Desc { get; set; }
        bool Select(int lMaxRowCount = 0);
        string State_Province { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string Website { get; set; }
        string Zip_Code { get; set; }
    }

    public interface ILetters
    {
        /// <summary>
        /// The two AddCompanyLibraryDoc calls match argument for argument, except that Ex takes a
        /// file path and Ex2 takes the bytes. A caller holding content in memory uses Ex2 and needs
        /// no file.
        /// </summary>
        void AddCompanyLibraryDocEx(string documentFilePath, object p1, int p2, string displayName, string fileExt, string owner, string category, int p7);
        void AddCompanyLibraryDocEx2(byte[] data, object p1, int p2, string fileName, string fileExt, string owner, string category, int p7);
        string Category { get; set; }
        void Clear();
        string Client_Id { get; set; }
        int Contact_Number { get; set; }
        string Creator_Id { get; set; }
        int DType { get; set; }
        int Data_Machine_Id { get; set; }
        string DateCol { get; set; }
        bool Delete();
        string Description { get; set; }
        int Doc_Size { get; set; }
        bool Download(string sPath, out object objWork);
        void EndSelect();
        int Entity_Type { get; set; }
        bool GetDescription(out object objWork);
        bool GetHeader(out object objWork);
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        /// <summary>
        /// Two out values come back: the text as object and a bool flag. The return value is a
        /// third, separate bool.
        /// </summary>
        bool GetText(out object objWork, out bool bAreNotes);
        bool Insert();
        string Ole_Doc_Type { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        /// <summary>
        /// ReadNote returns the note as a string, and UpdateNote further down takes it back as a
        /// string with no result.
        /// </summary>
        string ReadNote();
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        int Rec_Id { get; set; }
        int Record_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Sequence_Number { get; set; }
        void SetDescription(string sDocName);
        /// <summary>
        /// Takes fourteen arguments. The ints are at positions 1, 3, 9 and 12, and the last two are
        /// bools, so arguments given in the wrong order among the strings still compile.
        /// </summary>
        void SetDocFilter(int parentType, string sParentValue, int iCratedDate, string sSubject, string sCreatedDate, string sToCreatedDate, string sDesc, string sRecipient, int iRawMinSize, string sSenderFolder, string sSenderKey, int iSender, bool p12, bool p13);
        void SetEnumValue(object p0, string sEnumKeyList);
        void SetHeader(string sHeader);
        bool SetLikeValue(string FieldName, string LikeValue);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SetSortOrder(string SortOrder);
        bool SkipBlobs { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string SynchFlags { get; set; }
        int Table_Id { get; set; }
        /// <summary>
        /// TextCol is a byte[] here but a string in IMisc. Text moved between the two needs an
        /// encoding step.
        /// </summary>
        byte[] TextCol { get; set; }
        bool Update();
        void UpdateNote(string note);
    }

    /// <summary>
    /// Declares Select and EndSelect but no GetNext, and no write calls. Data is a string, unlike
    /// the byte[] Data of IDocuments.
    /// </summary>
    public interface ILibrary
    {
        void Clear();
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        string Data { get; set; }
        string Description { get; set; }
        void EndSelect();
        string Extension { get; set; }
        string Item_Id { get; set; }
        int Item_Number { get; set; }
        int Item_Type { get; set; }
        string Last_Modify_Date { get; set; }
        string Modified_By_Id { get; set; }
        string Name { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Size { get; set; }
        int Status { get; set; }
    }

    public interface IMisc
    {
        void Clear();
        bool Delete();
        void EndSelect();
        bool GetNext();
        bool Insert();
        string Owner_Id { get; set; }
        int Private { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Table_Id { get; set; }
        string TextCol { get; set; }
        int Type_Id { get; set; }
        bool Update();
    }

    public interface INewsItem
    {
        string Abstract { get; set; }
        void Clear();
        bool Delete();
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        string Headline { get; set; }
        int Importance { get; set; }
        bool Insert();
        string KeyWords { get; set; }
        int Link_Type { get; set; }
        int News_Item_ID { get; set; }
        string Release_Date { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SetLikeValue(string FieldName, string LikeValue);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        string Story_Text { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();
        string User_Context { get; set; }
    }

    /// <summary>
    /// Note.ReadPropertiesFromMAAccess reads a row from this cursor, FillPropertiesIntoMAAccess
    /// writes one, and KeyStrToMAAccessAttrs and SetFilters set its key fields before a lookup.
    /// Note stores the properties under other names: Note_Type in Category, ReadOnly_Id in
    /// ReadAccess and NoteFlags in Attr.
    /// </summary>
    public interface INotes
    {
        void Clear();
        /// <summary>
        /// Note writes this on an insert and from a key's first part. KeyStrToMAAccessAttrs and
        /// SetFilters copy key.Value1 without checking it, and FillPropertiesIntoMAAccess sets it
        /// only when bInsert is true.
        /// </summary>
        string Client_Id { get; set; }
        /// <summary>
        /// KeyStrToMAAccessAttrs converts the key's second part with Convert.ToInt32, so a
        /// non-numeric part throws FormatException. SetFilters uses TryParse instead and leaves
        /// this property unchanged when the part is not a number.
        /// </summary>
        int Contact_Number { get; set; }
        /// <summary>
        /// Note writes Creator_Id only on insert, so an update through FillPropertiesIntoMAAccess
        /// keeps the creator that the row already has.
        /// </summary>
        string Creator_Id { get; set; }
        int Data_Machine_Id { get; set; }
        /// <summary>
        /// Date and Time are separate strings on the cursor. Note joins them with a space and trims
        /// the result, so an empty Time leaves just the Date and both empty give "". On writing,
        /// Note splits its value back through DateValue and TimeValue.
        /// </summary>
        string Date { get; set; }
        string Decorated_Owner_Id { get; set; }
        bool Delete();
        void EndSelect();
        /// <summary>
        /// Note reads and writes Entity_Type on every fill. Its own field allows 0 to 9999.
        /// </summary>
        int Entity_Type { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        bool InsertWithList(byte[] buffer);
        /// <summary>
        /// NoteFlags is copied both ways into Note's Attr field as a plain int.
        /// </summary>
        int NoteFlags { get; set; }
        /// <summary>
        /// Note_Type is the string category; Note keeps it in its Category field. The numeric kind
        /// is the Type property further down.
        /// </summary>
        string Note_Type { get; set; }
        string Owner_Id { get; set; }
        /// <summary>
        /// An int here; Note declares its Private field with the range 0 to 1 and copies the value
        /// both ways unchanged.
        /// </summary>
        int Private { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        string RichText { get; set; }
        bool Select(int lMaxRowCount = 0);
        /// <summary>
        /// Note reads Sequence_Number into its key but FillPropertiesIntoMAAccess never writes it.
        /// Only KeyStrToMAAccessAttrs sets it, from the key's third part through Convert.ToInt32,
        /// where a null part gives 0 and a non-numeric part throws.
        /// </summary>
        int Sequence_Number { get; set; }
        void SetEnumValue(string p0, string sEnumKeyList);
        bool SetLikeValue(string FieldName, string LikeValue);
        /// <summary>
        /// Takes thirteen arguments of mixed string, int and bool types. Their order is set only by
        /// this signature and is unlike the SetNoteFilter3 and SetNoteFilter4 of the searchers.
        /// </summary>
        void SetNoteFilter(int num6, string str16, int num2, string str, string str7, string str9, string p6, string str11, string itemStr, int itemInt, string str4, bool flag2, bool p12);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SkipBlobs { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        /// <summary>
        /// Note copies Text both ways. Its own field allows lengths up to int.MaxValue, so Note
        /// imposes no length limit on the way in.
        /// </summary>
        string Text { get; set; }
        string Time { get; set; }
        /// <summary>
        /// The int kind of a note; Note copies it both ways, and its field allows 0 to 9999.
        /// </summary>
        int Type { get; set; }
        bool Update();
    }

    public interface IOppLink
    {
        int Activity_Id { get; set; }
        void Clear();
        string Client_Id { get; set; }
        int Contact_Number { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        int Data_Machine_Id { get; set; }
        bool Delete();
        string Description { get; set; }
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        int Icon_Type { get; set; }
        bool Insert();
        string MesName { get; set; }
        string Opp_Id { get; set; }
        int Opp_Number { get; set; }
        int Opp_Type { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Sequence_Number { get; set; }
        void SetEnumValue(string p0, string strFolderEnum);
        bool SetLikeValue(string FieldName, string LikeValue);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        int Standing_Id { get; set; }
        string Start_Date { get; set; }
        int Step_Id { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Type { get; set; }
        bool Update();
        int Alarm { get; set; }
        int Alarm_Lead_Min { get; set; }
        double Cost { get; set; }
        int Duration { get; set; }
        string End_Date { get; set; }
        int Follow_Up_Task { get; set; }
        string Priority { get; set; }
        int Resp_Mem_id { get; set; }
        int Score { get; set; }
        int Status { get; set; }
        int With_Role_Id { get; set; }
    }

    /// <summary>
    /// Its only SetMaxValue takes string bounds. A numeric rate has to be turned into text for the
    /// upper bound, while SetMinValue accepts an object.
    /// </summary>
    public interface IOppRating
    {
        void Clear();
        bool Delete();
        int Dynamic_Strat { get; set; }
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        int High_Rate { get; set; }
        bool Insert();
        int Low_Rate { get; set; }
        string Name { get; set; }
        int OppRating_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SetMaxValue(string p0, string p1, bool p2);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        bool SetSortOrder(string SortOrder);
        int Strat_Type { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Sub_Type_Id { get; set; }
        int Type { get; set; }
        bool Update();
    }

    /// <summary>
    /// Opportunity searcher. It can take an IAccount's conditions through AddAccountCondition. Its
    /// BeginSelectFilter parameter is named bIsAND where IAccount's is bNeg, so a call with a named
    /// argument compiles against only one of them.
    /// </summary>
    public interface IOppSearcher
    {
        string AccName { get; set; }
        double Actual_Revenue { get; set; }
        void BeginSelectFilter(bool bIsAND);
        void Clear();
        string Client_Id { get; set; }
        string Close_Date { get; set; }
        string Comment { get; set; }
        string Comp_Client_Id { get; set; }
        /// <summary>
        /// Comp_Cont_No is a string while Cont_Cont_No and Contact_Number are ints. Numeric code
        /// must convert before assigning it.
        /// </summary>
        string Comp_Cont_No { get; set; }
        string Completion_Comment { get; set; }
        string Completion_Reason { get; set; }
        string Cont_Client_Id { get; set; }
        int Cont_Cont_No { get; set; }
        string Contact_Name { get; set; }
        int Contact_Number { get; set; }
        double Cost { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        string Current_Stage_Change_Date { get; set; }
        string Current_Stage_Id { get; set; }
        int Current_Stage_Number { get; set; }
        int Data_Machine_Id { get; set; }
        int Dynamic_Strat { get; set; }
        void EndSelect();
        void EndSelectFilter();
        double Forecast_Revenue { get; set; }
        bool GetNext();
        string Last_Modify_Date { get; set; }
        string Last_Update_Date { get; set; }
        string Leader_Name { get; set; }
        string NextAction { get; set; }
        string NextAction_Projected { get; set; }
        int Notify_Flag { get; set; }
        string Objective { get; set; }
        string Opp_Campaign_Id { get; set; }
        string Opp_Campaign_Name { get; set; }
        string Opp_Id { get; set; }
        int Opp_Number { get; set; }
        int Opportunity_Age { get; set; }
        string Original_Process_Id { get; set; }
        int Original_Process_Number { get; set; }
        string Owner_Id { get; set; }
        int Probability_Closing { get; set; }
        string Process_Id { get; set; }
        string Process_Name { get; set; }
        int Process_Number { get; set; }
        string Rating { get; set; }
        int Reason_Id { get; set; }
        string Revenue_Currency_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SelectFromFavoriteList(int iFavoriteList);
        int Sequence_Number { get; set; }
        void SetDetailIn(int iDetailID, int iDetailDataTypeID, string sSearch, bool bNeg);
        void SetDetailLike(int iDetailID, string sSearch, bool bNeg);
        /// <summary>
        /// There is only the object overload here, so string bounds are boxed as well and are not
        /// routed to a string overload as in IAccount.
        /// </summary>
        void SetDetailRange(int iDetailID, int iDetailDataTypeID, object dMinI, object dMaxI, bool bNeg);
        void SetDocFilter2(string sStartDate, string strEndDateTime, string strTemp, string sDocText, string sCategory, int iMinSize, string strCreator, string strOwner, int p8, bool p9, bool bNeg);
        void SetEnumValue(object p0, string strNewIn);
        void SetExactDetailIn(int iDetailID, string sSearch, bool bNeg);
        void SetFilterLike(string sField, string sSearch, bool bNeg, bool p3);
        void SetFilterRange(string strBasicDurationField, string sMin, string p2, bool bNeg, bool p4);
        void SetMaxValue(string fieldName, object p1, bool p2);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        void SetNoteFilter3(string sStartDate, string strTemp3, string sTypes, string p3, string strCreator, string strOwner, int p6, string sCategory, bool bIsAll, bool bNeg);
        void SetPhraseFilter(string sSearchText, int p1);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        string Start_Date { get; set; }
        int Status { get; set; }
        int Strategy_Id { get; set; }
        string Strategy_Name { get; set; }
        void SubFilterEnd();
        /// <summary>
        /// bNot defaults to false only on this interface, so SubFilterStart(x) passes false for it.
        /// As with any optional argument, the default is fixed into each call site at compile time.
        /// </summary>
        void SubFilterStart(bool bAndConcatenation, bool bNot = false);
        int Team_Id { get; set; }
        string Team_Name { get; set; }
        string Updated_By_Id { get; set; }
        /// <summary>
        /// Takes an IAccount typed, so only an object implementing that interface compiles here.
        /// IRowLevelRights.SelectWithAccountCondition takes the account as a plain object.
        /// </summary>
        void AddAccountCondition(BridaTix.IAccount pAccount);
        int GetLastEventCode();
        string GetLastEventDesc();
        int Opp_Type { get; set; }
        bool SelectByCompetitor(object p0, object p1);
        bool SelectByPartner(object p0, object p1);
        bool SelectWithList(byte[] cliIdList);
    }

    public interface IOpportunityTbl
    {
        void Clear();
        string Client_Id { get; set; }
        string Comment { get; set; }
        string Completion_Comment { get; set; }
        string Cont_Client_Id { get; set; }
        int Cont_Cont_No { get; set; }
        int Data_Machine_Id { get; set; }
        bool Delete();
        void EndSelect();
        bool GetNext();
        bool Insert();
        string Opp_Id { get; set; }
        int Opp_Number { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Sequence_Number { get; set; }
        int Strategy_Id { get; set; }
        bool Update();
        string GetLastEventDesc();
        string Owner_Id { get; set; }
        int Team_Id { get; set; }
    }

    /// <summary>
    /// ClientID is spelled as in the campaign interfaces, while Contact_Number keeps the table
    /// spelling. Both spellings have to be used as they stand.
    /// </summary>
    public interface IOrderInfo
    {
        void Clear();
        string ClientID { get; set; }
        int Contact_Number { get; set; }
        void EndSelect();
        string GetLastEventDesc();
        bool GetNext();
        bool Select(int lMaxRowCount = 0);
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();
    }

    /// <summary>
    /// Description is an object, not a string, and Partner_Number is a string while Entry_Number is
    /// an int. Each needs a conversion before it is used as text or a number.
    /// </summary>
    public interface IPartnerSearcher
    {
        void Clear();
        object Description { get; set; }
        void EndSelect();
        string Entry_Id { get; set; }
        int Entry_Number { get; set; }
        bool GetNext();
        string PartnerName { get; set; }
        string Partner_Id { get; set; }
        string Partner_Number { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Type { get; set; }
    }

    public interface IQuota
    {
        void Clear();
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        int Data_Machine_Id { get; set; }
        bool Delete();
        void EndSelect();
        int FiscalYear { get; set; }
        bool GetDescription(out object oDescription);
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Last_Modify_Date { get; set; }
        string Modified_By_Id { get; set; }
        string Name { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        string Quota_Currency_Id { get; set; }
        string Quota_Id { get; set; }
        int Quota_Number { get; set; }
        /// <summary>
        /// Quota_Value is a double; the currency is carried separately in Quota_Currency_Id.
        /// </summary>
        double Quota_Value { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        int Record_Id { get; set; }
        int Record_Type { get; set; }
        string SalesLeader_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Sequence_Number { get; set; }
        void SetDescription(string description);
        bool SetLikeValue(string FieldName, string LikeValue);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Team_Id { get; set; }
        int Territory_Id { get; set; }
        bool Update();
    }

    /// <summary>
    /// Amount and Milestone are doubles and MonthNumber is an int. The Quota_ pair has the same
    /// types as IQuota's Data_Machine_Id and Sequence_Number.
    /// </summary>
    public interface IQuotaMilestones
    {
        double Amount { get; set; }
        void Clear();
        void EndSelect();
        bool GetNext();
        bool Insert();
        double Milestone { get; set; }
        int MonthNumber { get; set; }
        int Quota_Data_Machine_Id { get; set; }
        int Quota_Sequence_Number { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SetSortOrder(string SortOrder);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();
    }

    /// <summary>
    /// FiscalYear and Record_Id are strings here, while IQuota declares FiscalYear and Record_Id as
    /// ints. Values copied between the two need converting.
    /// </summary>
    public interface IQuotaView
    {
        void Clear();
        double ClosedSales { get; set; }
        void EndSelect();
        string FiscalYear { get; set; }
        double ForecastUnweighted { get; set; }
        double ForecastWeighted { get; set; }
        bool GetNext();
        double LostSales { get; set; }
        int MonthNumber { get; set; }
        string Name { get; set; }
        double Quota { get; set; }
        string Quota_Currency_Id { get; set; }
        string Record_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SetEnumValue(string p0, string p1);
        bool SetSortOrder(string SortOrder);
    }

    public interface IReportTemplates
    {
        void Clear();
        bool Delete();
        void EndSelect();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        int Ref_Data_Machine_Id { get; set; }
        int Ref_Sequence_Number { get; set; }
        int Ref_Setup_Id { get; set; }
        string Report_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();
    }

    public interface IRightsTbl
    {
        int Access_Rights { get; set; }
        void Clear();
        void CreateUserRights(object p0, object p1);
        bool Delete();
        int Deny_Rights { get; set; }
        void EndSelect();
        /// <summary>
        /// The estimate comes back only through the out object, since the method returns void. A
        /// caller has to cast it and has no bool to tell success from failure.
        /// </summary>
        void EstimateEffectiveRightsEx(object preferences, string groupIdList, out object v);
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Owner_Id { get; set; }
        bool RebuildEffectiveRights(object p0, object p1);
        string Right_Code { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool Update();
    }

    public interface IRowLevelRights
    {
        void Clear();
        int Data_Machine_Id { get; set; }
        bool Delete();
        void EndSelect();
        bool GetNext();
        bool Insert();
        int Master_Data_Machine_Id { get; set; }
        int Master_Sequence_Number { get; set; }
        int Master_Table_Id { get; set; }
        string Owner_Id { get; set; }
        int Rights { get; set; }
        bool Select(int lMaxRowCount = 0);
        /// <summary>
        /// The account is taken as a plain object, so any value compiles. An IAccount reference
        /// converts implicitly.
        /// </summary>
        bool SelectWithAccountCondition(object objAccount);
        int Sequence_Number { get; set; }
        bool Update();
    }

    public interface ISalesProcessStageTbl
    {
        void Clear();
        string Current_Stage_Change_Date { get; set; }
        string Current_Stage_Id { get; set; }
        int Current_Stage_Number { get; set; }
        bool Delete();
        string Description { get; set; }
        /// <summary>
        /// Elapsed_Days is a double, so part days survive. Probability_Close and Target_Age are
        /// ints.
        /// </summary>
        double Elapsed_Days { get; set; }
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        int Opportunity_Status { get; set; }
        string Original_Process_Id { get; set; }
        int Original_Process_Number { get; set; }
        int Probability_Close { get; set; }
        string Process_Id { get; set; }
        int Process_Number { get; set; }
        int Record_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SelectWithList(byte[] p0);
        bool SetSortOrder(string SortOrder);
        string Stage_Id { get; set; }
        int Stage_Number { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Target_Age { get; set; }
        bool Update();
    }

    public interface ISalesProcessTbl
    {
        void Clear();
        bool Delete();
        string Description { get; set; }
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Original_Process_Id { get; set; }
        int Original_Process_Number { get; set; }
        string Process_Id { get; set; }
        int Process_Number { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool SetSortOrder(string SortOrder);
        int Type { get; set; }
        bool Update();
    }

    public interface ISearchCatalog
    {
        int Catalog_Id { get; set; }
        void Clear();
        string Creator_Id { get; set; }
        bool Delete();
        string Description { get; set; }
        void EndSelect();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        int ListOption { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        int Property { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        int Ref_Setup_Id { get; set; }
        /// <summary>
        /// RowLimit is an int property, separate from the lMaxRowCount argument of Select.
        /// </summary>
        int RowLimit { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string Tag { get; set; }
        int Type { get; set; }
        bool Update();
    }

    /// <summary>
    /// Declares Insert and Delete but no Update or GetLastEventCode. StartValue, EndValue and their
    /// Age variants are all strings.
    /// </summary>
    public interface ISearchCatalogItems
    {
        int Catalog_Id { get; set; }
        void Clear();
        int Code_Id { get; set; }
        bool Delete();
        void EndSelect();
        string EndValue { get; set; }
        string EndValueAge { get; set; }
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        int ItemNo { get; set; }
        int NotFlag { get; set; }
        bool Select(int lMaxRowCount = 0);
        string StartValue { get; set; }
        string StartValueAge { get; set; }
        int Style_Id { get; set; }
        int Type { get; set; }
        int Type_Id { get; set; }
    }

    /// <summary>
    /// Declares reading calls only, with no Insert, Update or Delete.
    /// </summary>
    public interface ISecurityGroup
    {
        void Clear();
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        string SecurityGroup_Id { get; set; }
        string SecurityGroup_Name { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string User_Id { get; set; }
    }

    public interface IStrategyLink
    {
        int Chron_Order { get; set; }
        void Clear();
        bool Delete();
        int Dynamic_Strat { get; set; }
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        bool Select(int lMaxRowCount = 0);
        void SetEnumValue(object p0, string inClause);
        int Step_Role_Id { get; set; }
        int Strategy_Id { get; set; }
        int Type_Id { get; set; }
        bool Update();
    }

    public interface ISuccessFactor
    {
        void Clear();
        bool Delete();
        string Description { get; set; }
        int Dynamic_Strat { get; set; }
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        string Name { get; set; }
        int Orig_SF_Id { get; set; }
        int Rec_Type { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SetEnumValue(string p0, string successFactorIds);
        int Sub_Type { get; set; }
        int Success_Factor_Id { get; set; }
        int Type { get; set; }
        bool Update();
    }

    public interface ISysGroups
    {
        void Clear();
        bool Delete();
        void EndSelect();
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        string Group_Id { get; set; }
        bool Insert();
        string Name { get; set; }
        string Original_Group_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        bool Update();
    }

    public interface ITeamMember
    {
        int Audit_Only { get; set; }
        int Can_Modify_Opp { get; set; }
        void Clear();
        bool Delete();
        int Dynamic_Team { get; set; }
        void EndSelect();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        int Member_Role { get; set; }
        string Name { get; set; }
        string Owner_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SetEnumValue(object p0, string teamIds);
        bool SetSortOrder(string SortOrder);
        int Team_Code { get; set; }
        int Team_Id { get; set; }
        int Team_Type { get; set; }
        bool Update();
    }

    /// <summary>
    /// Declares Insert and Delete but no Update, so a manager change is a delete followed by an
    /// insert.
    /// </summary>
    public interface ITerritoryManager
    {
        void Clear();
        bool Delete();
        void EndSelect();
        bool GetNext();
        bool Insert();
        string Manager_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Territory_Id { get; set; }
    }

    public interface IUserDetails
    {
        void Clear();
        string Department { get; set; }
        string Display_Name { get; set; }
        string Division { get; set; }
        void EndSelect();
        string GetLastEventDesc();
        bool GetNext();
        string Reports_To { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SetEnumValue(string p0, string sEnumKeyList);
        bool Update();
        string User_Address_Line1 { get; set; }
        string User_Address_Line2 { get; set; }
        string User_City { get; set; }
        string User_Country { get; set; }
        string User_Email_Address { get; set; }
        string User_Firm { get; set; }
        string User_FirstName { get; set; }
        string User_Id { get; set; }
        string User_Init { get; set; }
        string User_MrMs { get; set; }
        string User_Name { get; set; }
        string User_Phone_1 { get; set; }
        string User_Phone_1_Extension { get; set; }
        string User_Phone_2 { get; set; }
        string User_Phone_2_Extension { get; set; }
        string User_Phone_3 { get; set; }
        string User_Phone_3_Extension { get; set; }
        string User_Phone_4 { get; set; }
        string User_Phone_4_Extension { get; set; }
        /// <summary>
        /// User_ReadAccess is an int, while the other user fields are strings.
        /// </summary>
        int User_ReadAccess { get; set; }
        string User_Salutation { get; set; }
        string User_State_Province { get; set; }
        string User_Title { get; set; }
        string User_WebSite { get; set; }
        string User_Zip_Code { get; set; }
    }
    /// <summary>
    /// Declares Update and Delete but no Insert. MaxRecId is a string and SessionId an int.
    /// </summary>
    public interface IMECISyncRecTbl
    {
        void Clear();
        void EndSelect();
        bool GetNext();
        string MaxRecId { get; set; }
        bool Select(int lMaxRowCount = 0);
        int SessionId { get; set; }
        void SetEnumValue(object p0, object p1);
        string SyncTable { get; set; }
        bool Update();
        bool Delete();
    }

    /// <summary>
    /// Declares Select and EndSelect but no GetNext.
    /// </summary>
    public interface IMECISyncSessionTbl
    {
        void Clear();
        void EndSelect();
        string ExtDbName { get; set; }
        string ExtType { get; set; }
        string MaxUserId { get; set; }
        bool Select(int lMaxRowCount = 0);
        int SessionId { get; set; }
    }

    public interface IUDFDefsTbl
    {
        void Clear();
        int Client_Type { get; set; }
        int Code_Id { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        int CustomSort { get; set; }
        int Data_Machine_Id { get; set; }
        int Def_Type { get; set; }
        bool Delete();
        string Description { get; set; }
        void EndSelect();
        bool GetDescription(out object p0);
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        int Hotlist { get; set; }
        int Inactive { get; set; }
        bool Insert();
        int Mandatory { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        string Requestor_Id { get; set; }
        bool Select(int lMaxRowCount = 0);
        int Sequence_Number { get; set; }
        void SetDescription(string description);
        void SetEnumValue(string p0, string p1);
        /// <summary>
        /// The two SetMaxValue overloads also differ in return type. A string bound, or a null
        /// literal, binds to this void one, so its result cannot be used. Any other value is boxed
        /// into the overload below, which returns bool.
        /// </summary>
        void SetMaxValue(string fieldName, string p1, bool p2);
        bool SetMaxValue(string FieldName, object MaxValue, bool bInclusive);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        bool SetSortOrder(string SortOrder);
        int Style_Id { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Table_Id { get; set; }
        string Tag { get; set; }
        int Type_Id { get; set; }
        bool Update();
    }

    public interface IUDFDependency
    {
        void Clear();
        int Code_Id { get; set; }
        int Code_Id_Dep { get; set; }
        bool Delete();
        void EndSelect();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        bool Select(int lMaxRowCount = 0);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Type_Id { get; set; }
        int Type_Id_Dep { get; set; }
    }

    public interface IUDFValuesTbl
    {
        /// <summary>
        /// Each value has a typed column: AlphaNumericCol and DateCol are strings, NumericCol a
        /// double.
        /// </summary>
        string AlphaNumericCol { get; set; }
        void Clear();
        string Client_Id { get; set; }
        int Code_Id { get; set; }
        int Contact_Number { get; set; }
        string DateCol { get; set; }
        bool Delete();
        void EndSelect();
        string GetLastEventDesc();
        bool GetNext();
        bool Insert();
        double NumericCol { get; set; }
        bool Select(int lMaxRowCount = 0);
        void SetEnumValue(string p0, string p1);
        bool SetRange(string FieldName, object MinValue, object MaxValue);
        bool SetSortOrder(string SortOrder);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        int Type_Id { get; set; }
    }

    // Names of the server's modules, handed to IMaHost.CreateObject.
    public static class MaModuleNames
    {
        /// <summary>
        /// These are const strings, so C# copies their values into each calling assembly when it
        /// compiles. A changed value reaches other assemblies only once they are rebuilt.
        /// </summary>
        public const string NOTES = "NOTES";
        public const string LETTERS = "LETTERS";
        public const string DETAIL = "DETAIL";
    }

    // The server's modules as its audit tables number them (in the order ConfigSettingAccess.SetAuditEnabled lists them).
    public enum eMaModule
    {
        /// <summary>
        /// Values 1 and 2 have no name. A cast such as (eMaModule)1 is still legal, and its
        /// ToString() gives "1" rather than a name.
        /// </summary>
        MM_ModuleAB = 0,
        MM_ModuleSales = 3,
        MM_ModuleCustomer = 4,
    }

    public static class MaObjectType
    {
        /// <summary>
        /// A const, so its value is copied into each caller when it compiles, like the module names
        /// above.
        /// </summary>
        public const string maObjTridentEntityManager = "maObjTridentEntityManager";
    }

    // Fields that SetEnumValue fills with a list.
    public enum MaMaxField
    {
        /// <summary>
        /// Implicit values: MAX_FIELD_MODE is 0 and MAX_FIELD_OUT_IN_LIST is 1. A SetEnumValue
        /// taking object boxes the enum, while one taking string needs an explicit conversion.
        /// </summary>
        MAX_FIELD_MODE,
        MAX_FIELD_OUT_IN_LIST
    }

    // Codes of GetLastEventCode.
    public static class CommonEventCodes
    {
        /// <summary>
        /// A const int compiled into each comparison site, so changing it needs every user rebuilt.
        /// </summary>
        public const int COMMON_READ_NO_RECORDS = 1;
    }

    // Row counts for Select: DEFAULT leaves the count to the server.
    public enum SELECT
    {
        /// <summary>
        /// DEFAULT equals the 0 that every Select here takes as its default lMaxRowCount.
        /// </summary>
        DEFAULT = 0
    }

    // Object names in the keys of the server's own objects.
    public static class Constants
    {
        /// <summary>
        /// Three two-letter const object names. Being const, they are compiled into each user.
        /// Their values are checked only by string comparison, so a mistyped literal elsewhere
        /// compiles without complaint.
        /// </summary>
        public const string maCustomizationObject = "CZ";
        public const string maCustomizationStringObject = "CS";
        public const string maUserObject = "US";
    }
}
