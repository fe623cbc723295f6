/*
 * Declares the managed views of a set of COM automation objects for opportunities, resources,
 * strategies, system settings, teams, territories and users, so that .NET code can drive them
 * through late-bound IDispatch calls. Each interface is tied by its Guid to an interface the COM
 * object exposes, and casting a runtime-callable wrapper to it issues a QueryInterface for that
 * ID. Calls are routed by dispatch identifier rather than by vtable slot. The order of members
 * here therefore carries no meaning, but every DispId and Guid must stay equal to the server's.
 * All seven interfaces declare Select, Clear and EndSelect, and all but ISystem also declare
 * GetNext, alongside properties for the record's fields.
 */
using System;
using System.Runtime.InteropServices;

namespace BridaTix
{
    /// <summary>
    /// Dispatch view of the opportunity object. A cast from the COM object asks for this interface
    /// ID, so a wrong Guid makes that cast throw InvalidCastException.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("500CDB61-EA2B-11D3-905C-0080C8E65DBE")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IOpportunity
    {
        /// <summary>
        /// When a caller omits lMaxRowCount, the C# compiler writes 0 into the call site, so the
        /// server always receives an explicit value. What 0 means is decided by the COM object.
        /// </summary>
        [DispId(3)]
        bool Select([In] int lMaxRowCount = 0);

        [DispId(4)]
        void EndSelect();

        [DispId(5)]
        bool GetNext();

        [DispId(10)]
        void Clear();

        /// <summary>
        /// The sort order travels as a BSTR, and the COM object interprets its syntax, so this
        /// declaration constrains it only to being a string.
        /// </summary>
        [DispId(11)]
        bool SetSortOrder(
                        [In, MarshalAs(UnmanagedType.BStr)] string SortOrder);

        /// <summary>
        /// MinValue is marshaled as a VARIANT (UnmanagedType.Struct), so the managed type the
        /// caller passes picks the variant type: an int becomes VT_I4, a double VT_R8 and a string
        /// VT_BSTR. bInclusive travels as a separate boolean beside it.
        /// </summary>
        [DispId(12)]
        bool SetMinValue(
                        [In, MarshalAs(UnmanagedType.BStr)] string FieldName,
                        [In, MarshalAs(UnmanagedType.Struct)] object MinValue,
                        [In] bool bInclusive);
        /// <summary>
        /// A property's getter and setter share one DispId because IDispatch tells them apart by
        /// the property-get and property-put invoke flags, so a single id per property is enough.
        /// </summary>
        [DispId(104)]
        string Opp_Id
        {
            // These attributes pin the BSTR form explicitly, which is also the default string
            // marshaling on COM interfaces, so removing them would not change the wire format.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        /// <summary>
        /// An int property crosses as a 32-bit signed integer (VT_I4) in both directions.
        /// </summary>
        [DispId(105)]
        int Opp_Number
        {
            get;
            [param: In]
            set;
        }

        [DispId(106)]
        string Owner_Id
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(107)]
        int Strategy_Id
        {
            get;
            [param: In]
            set;
        }

        [DispId(108)]
        int Team_Id
        {
            get;
            [param: In]
            set;
        }

        [DispId(109)]
        int Status
        {
            get;
            [param: In]
            set;
        }

        [DispId(110)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(111)]
        string Objective
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(112)]
        int Reason_Id
        {
            get;
            [param: In]
            set;
        }

        [DispId(113)]
        int Probability_Closing
        {
            get;
            [param: In]
            set;
        }

        /// <summary>
        /// Revenue and cost fields are doubles (VT_R8), so amounts are binary floating point and a
        /// value such as 0.1 is not held exactly. Rounding for display or comparison is left to
        /// callers.
        /// </summary>
        [DispId(114)]
        double Actual_Revenue
        {
            get;
            [param: In]
            set;
        }

        [DispId(115)]
        double Cost
        {
            get;
            [param: In]
            set;
        }

        [DispId(116)]
        double Forecast_Revenue
        {
            get;
            [param: In]
            set;
        }

        /// <summary>
        /// Dates are exposed as BSTR strings rather than DateTime, so marshaling performs no date
        /// conversion. The text format is whatever the COM object produces and accepts, and parsing
        /// is the caller's job.
        /// </summary>
        [DispId(117)]
        string Start_Date
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        /// <summary>
        /// The ids in this interface are not contiguous (117, then 119, then 121). None may be
        /// renumbered to close a gap, because each number is sent as-is to the server.
        /// </summary>
        [DispId(119)]
        string Close_Date
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(121)]
        string Creator_Id
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(122)]
        string Create_Date
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(123)]
        string Comment
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(124)]
        string Completion_Comment
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(133)]
        string Last_Update_Date
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(134)]
        string Updated_By_Id
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(135)]
        string User_Close_Date
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(138)]
        string Cont_Client_Id
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        /// <summary>
        /// Cont_Cont_No is an int, while its companion Cont_Client_Id above is a BSTR, so the two
        /// halves of that pair marshal differently.
        /// </summary>
        [DispId(139)]
        int Cont_Cont_No
        {
            get;
            [param: In]
            set;
        }

        [DispId(140)]
        string NextAction
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(142)]
        string Revenue_Currency_Id
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(151)]
        string Process_Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        /// <summary>
        /// Members from here on carry no DispId or MarshalAs attributes. Their dispatch identifiers
        /// are not fixed in this declaration, and their marshaling follows the runtime defaults.
        /// </summary>
        string Client_Id { get; set; }
        string Comp_Client_Id { get; set; }
        int Comp_Cont_No { get; set; }
        int Contact_Number { get; set; }
        string GetLastEventDesc();
        string Last_Modify_Date { get; set; }
        int Notify_Flag { get; set; }
        string Opp_Campaign_Id { get; set; }
        string Opp_Campaign_Name { get; set; }
        int Opportunity_Age { get; set; }
        string Process_Id { get; set; }
        int Process_Number { get; set; }
        /// <summary>
        /// bAndConcatenation and bNot are two independent boolean arguments, passed as VARIANT_BOOL
        /// values in the dispatch call.
        /// </summary>
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();

        string Current_Stage_Change_Date { get; set; }
        string Current_Stage_Id { get; set; }
        int Current_Stage_Number { get; set; }
        int Data_Machine_Id { get; set; }
        bool Delete();
        int Dynamic_Strat { get; set; }
        bool Insert();
        /// <summary>
        /// The second result comes back through an out object, marshaled as a VARIANT by reference.
        /// The caller receives a boxed value whose managed type depends on the variant type the
        /// server fills in.
        /// </summary>
        bool LockRecord(out object lockingUserIdObject);
        int Sequence_Number { get; set; }
        void UnlockRecord();

        string NextAction_Projected { get; set; }
    }

    /// <summary>
    /// Resource records expose only Record_Type, Resource_Id and Name as fields. Unlike
    /// IOpportunity, this interface declares GetLastEventCode alongside GetLastEventDesc.
    /// </summary>
    [ComImport]
    [GuidAttribute("664D470D-9057-4FBC-AAED-E793F6CF9370")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IResources
    {
        /// <summary>
        /// IResources numbers its methods differently from IOpportunity: Select is DispId 1 here
        /// but 3 there, and GetNext is 3 here, the id IOpportunity gives to Select. DispIds must
        /// therefore never be copied from one interface to another.
        /// </summary>
        [DispId(1)]
        bool Select([In] int lMaxRowCount = 0);

        [DispId(3)]
        bool GetNext();

        [DispId(7)]
        void Clear();

        [DispId(103)]
        int Record_Type
        {
            get;
            [param: In]
            set;
        }

        [DispId(104)]
        string Resource_Id
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(107)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        bool Delete();
        void EndSelect();
        string GetLastEventDesc();
        bool Insert();
        bool Update();

        int GetLastEventCode();
    }


    /// <summary>
    /// Strategy view, with the same Select, EndSelect, GetNext and Clear ids (3, 4, 5, 10) as
    /// IOpportunity, plus a tagged SubFilterStart and SubFilterEnd pair.
    /// </summary>
    [ComImport]
    [Guid("500CDB57-EA2B-11D3-905C-0080C8E65DBE")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IStrategy
    {
        [DispId(3)]
        bool Select([In]int lMaxRowCount = 0);

        [DispId(4)]
        void EndSelect();

        [DispId(5)]
        bool GetNext();

        [DispId(10)]
        void Clear();

        /// <summary>
        /// SubFilterStart and SubFilterEnd are DispIds 23 and 24 here, the same pair ITeam uses,
        /// while ITerritory uses 18 and 19 for the same names.
        /// </summary>
        [DispId(23)]
        void SubFilterStart([In] bool bAndConcatenation, [In] bool bNot);

        [DispId(24)]
        void SubFilterEnd();

        /// <summary>
        /// Strategy_Id is DispId 100 here, whereas IOpportunity reads its own Strategy_Id through
        /// 107, so a field name shared across interfaces does not share an id.
        /// </summary>
        [DispId(100)]
        int Strategy_Id
        {
            get;
            [param: In]
            set;
        }

        [DispId(107)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)] [param: In]
            set;
        }

        /// <summary>
        /// Cost is a double, as on IOpportunity. Duration and Effort are plain ints whose units
        /// this declaration does not state.
        /// </summary>
        double Cost { get; set; }
        bool Delete();
        string Description { get; set; }
        int Duration { get; set; }
        int Dynamic_Strat { get; set; }
        int Effort { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool Insert();
        int Orig_Strat_Id { get; set; }
        int Step_Count { get; set; }
        int Strat_Type { get; set; }
        bool Update();
    }


    /// <summary>
    /// System settings view. It declares no GetNext, and its only DispId-tagged property,
    /// Data_Machine_Id, is read-only.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("5FE54D4B-C94F-4A84-B8CD-1BB42DDCC7F3")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISystem
    {
        [DispId(3)]
        bool Select([In] int lMaxRowCount = 0);

        [DispId(10)]
        void Clear();

        /// <summary>
        /// Data_Machine_Id has only a getter here, so code cannot assign it through ISystem.
        /// IOpportunity declares a Data_Machine_Id of its own with both accessors.
        /// </summary>
        [DispId(100)]
        int Data_Machine_Id { get; }

        string AllowedToOverride_Id { get; set; }
        string Corporate_Currency_Id { get; set; }
        /// <summary>
        /// The duplicate-checking settings are typed int, not bool, so their values pass through as
        /// 32-bit integers with no conversion.
        /// </summary>
        int DupKeyCheck1 { get; set; }
        int DupKeyCheck2 { get; set; }
        int DupKeyCheck3 { get; set; }
        int EnableDuplicateChecking { get; set; }
        void EndSelect();
        int Security { get; set; }
        bool Update();
    }

    [ComImport]
    [Guid("500CDB55-EA2B-11D3-905C-0080C8E65DBE")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITeam
    {
        [DispId(3)]
        bool Select([In] int lMaxRowCount = 0);

        [DispId(4)]
        void EndSelect();

        [DispId(5)]
        bool GetNext();

        [DispId(10)]
        void Clear();

        [DispId(23)]
        void SubFilterStart([In] bool bAndConcatenation, [In] bool bNot);

        [DispId(24)]
        void SubFilterEnd();

        /// <summary>
        /// Team_Id is DispId 100 on this interface but 108 on IOpportunity.
        /// </summary>
        [DispId(100)]
        int Team_Id
        {
            get;
            [param: In]
            set;
        }

        [DispId(103)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)] [param: In]
            set;
        }

        [DispId(105)]
        int Team_Type
        {
            get;
            [param: In]
            set;
        }

        [DispId(106)]
        int Rec_Id
        {
            get;
            [param: In]
            set;
        }

        bool Delete();
        int Dynamic_Team { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool Insert();
        /// <summary>
        /// p0 is typed object and so is marshaled as a VARIANT, while teamIds goes as a BSTR.
        /// </summary>
        void SetEnumValue(object p0, string teamIds);
        /// <summary>
        /// Unlike IOpportunity's SetSortOrder, this one has no DispId or explicit BStr attribute.
        /// The string still marshals as a BSTR by default.
        /// </summary>
        bool SetSortOrder(string SortOrder);
        int Team_Code { get; set; }
        bool Update();
    }

    /// <summary>
    /// Territory view, whose low ids for Select 1, GetNext 3 and Clear 7 match IResources. It also
    /// numbers EndSelect 2 and places its subfilter pair at 18 and 19.
    /// </summary>
    [ComImport]
    [GuidAttribute("F4963D86-2E49-402A-ACE9-4DC0A196F004")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITerritory
    {
        [DispId(1)]
        bool Select([In] int lMaxRowCount = 0);

        [DispId(2)]
        void EndSelect();

        [DispId(3)]
        bool GetNext();

        [DispId(7)]
        void Clear();

        [DispId(18)]
        void SubFilterStart([In] bool bAndConcatenation, [In] bool bNot);

        [DispId(19)]
        void SubFilterEnd();

        [DispId(103)]
        int Territory_Id
        {
            get;
            [param: In]
            set;
        }

        [DispId(104)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)] [param: In]
            set;
        }

        int Catalog_Id { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        bool Delete();
        /// <summary>
        /// The description is read through an out object (a VARIANT by reference) but written
        /// through a plain string by SetDescription. Reading therefore needs a cast or conversion
        /// that writing does not.
        /// </summary>
        bool GetDescription(out object p0);
        int GetLastEventCode();
        string GetLastEventDesc();
        bool Insert();
        string LastApplied_Date { get; set; }
        string Last_Modify_Date { get; set; }
        string Modified_By_Id { get; set; }
        void SetDescription(string description);
        bool SetSortOrder(string SortOrder);
        int SortOrder { get; set; }
        bool Update();
    }

    /// <summary>
    /// User records: a DispId-tagged core of identity, e-mail, several rights fields and display
    /// name, followed by a long list of untagged preference, printer and rights properties.
    /// </summary>
    [ComImport]
    [GuidAttribute("500CDB58-EA2B-11D3-905C-0080C8E65DBE")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUsers
    {
        [DispId(3)]
        bool Select([In] int lMaxRowCount = 0);

        [DispId(4)]
        void EndSelect();

        [DispId(10)]
        void Clear();

        [DispId(100)]
        string User_Id
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)] [param: In]
            set;
        }

        [DispId(101)]
        string User_Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)] [param: In]
            set;
        }

        [DispId(118)]
        string User_Email_Address
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)] [param: In]
            set;
        }

        [DispId(121)]
        int Rights_Client
        {
            get;
            [param: In]
            set;
        }

        [DispId(135)]
        int Rights_Opportunities
        {
            get;
            [param: In]
            set;
        }

        [DispId(342)]
        int Rights_CustomerService
        {
            get;
            [param: In]
            set;
        }

        [DispId(356)]
        int OutlookSynchronization
        {
            get;
            [param: In]
            set;
        }

        [DispId(364)]
        string User_DisplayName
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)] [param: In]
            set;
        }

        // Joined from 008's copy of this interface (same Guid).
        [DispId(366)]
        int Rights_Dashboard
        {
            get;
            [param: In]
            set;
        }

        /// <summary>
        /// Password keeps the explicit BSTR attributes of the tagged properties but has no DispId.
        /// </summary>
        string Password
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)] [param: In]
            set;
        }

        int Active_Prefix { get; set; }
        int Active_Suffix { get; set; }
        int Alarm_Lead_Time { get; set; }
        int Alarm_Lead_Units { get; set; }
        int Alarm_On { get; set; }
        int Alt_Addr_Merge_Rights { get; set; }
        int AppEmail_Flag { get; set; }
        int AppointmentEmailNotification { get; set; }
        int Appt_Rights { get; set; }
        int Auto_Minimize_Dial { get; set; }
        int Auto_Result_Dial { get; set; }
        int Baud { get; set; }
        string CS_Column_Code { get; set; }
        string CS_Following_Column_Code { get; set; }
        string CalendarUserBusy { get; set; }
        string CalendarUserModify { get; set; }
        int Calendar_FirstWeek { get; set; }
        int Call_Time { get; set; }
        string Campaign_Clients_Code { get; set; }
        string Campaign_Roles_Code { get; set; }
        /// <summary>
        /// pvtReason is an out VARIANT, so its content reaches the caller as a boxed object that
        /// has to be converted before use.
        /// </summary>
        bool ChangePassword(string sOldPassword, string sNewPassword, out object pvtReason);
        int Client_CMerge_Rights { get; set; }
        string Client_Col_Code { get; set; }
        int Client_IMerge_Rights { get; set; }
        int Client_List_Create_Id { get; set; }
        int Com_Port { get; set; }
        string Contact_Col_Code { get; set; }
        int Contact_Merge_Rights { get; set; }
        int CurrencyManagment { get; set; }
        string Current_Area_Code { get; set; }
        int Data_Bits { get; set; }
        int Date_Format { get; set; }
        int Def_Client_List_Id { get; set; }
        int Default_Cal_Interval { get; set; }
        int Default_Calendar { get; set; }
        bool Delete();
        string Department { get; set; }
        int Dialing { get; set; }
        int Disabled { get; set; }
        string Division { get; set; }
        int Email_Auto_Save { get; set; }
        int Email_Auto_Save_Minutes { get; set; }
        string Email_Auto_Signature { get; set; }
        int Email_Default_Compose { get; set; }
        int Email_Default_Edit { get; set; }
        int Email_Del_After_Save { get; set; }
        int Email_No_Auto_Signature { get; set; }
        int Email_Simple_Mapi { get; set; }
        int Email_Suppress_Notification { get; set; }
        int Email_Unread_Blue { get; set; }
        int Forward_Unfinished { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        int Group_Appt_Rights { get; set; }
        string Hang_Up_Str { get; set; }
        string HotlistUserBusy { get; set; }
        string HotlistUserModify { get; set; }
        int Ignore_Alarm_Conflict { get; set; }
        int Ignore_All_Alarms { get; set; }
        int Ignore_Holidays { get; set; }
        int Inch_Cm { get; set; }
        bool Insert();
        int Label_Gap { get; set; }
        int Label_Height { get; set; }
        int Label_Width { get; set; }
        string Local_Area_Code { get; set; }
        int LogOpportunityToClient { get; set; }
        int Log_CSCases { get; set; }
        int Log_Campaign_To_Client { get; set; }
        int Log_Documents { get; set; }
        int Log_Emails { get; set; }
        int Log_Envelopes { get; set; }
        int Log_Labels { get; set; }
        int Log_Letters { get; set; }
        int Log_Modified_Tasks { get; set; }
        int Log_Scheduled_Tasks { get; set; }
        int Log_Tasks { get; set; }
        int Log_Time { get; set; }
        int Logging_Max_Merge { get; set; }
        string Long_Distance_Prefix { get; set; }
        int Max_Merge_Check_Out { get; set; }
        int Max_Merge_Message { get; set; }
        /// <summary>
        /// Max_UD_Rights is typed System.Array, so it crosses as a SAFEARRAY. The COM object sets
        /// its element type and bounds, so indexing should use GetLowerBound rather than assume 0.
        /// </summary>
        System.Array Max_UD_Rights { get; set; }
        string Modem_Init_1 { get; set; }
        string Modem_Init_2 { get; set; }
        int New_Email_Action { get; set; }
        int New_Preferences { get; set; }
        string New_Prt_Ports0 { get; set; }
        string New_Prt_Ports1 { get; set; }
        string New_Prt_Ports2 { get; set; }
        int No_Follow_Up { get; set; }
        int No_Update_Other_Notes { get; set; }
        /// <summary>
        /// The seven non-work-day settings are separate int properties, one per numbered slot,
        /// rather than an array.
        /// </summary>
        int Non_Work_Days_1 { get; set; }
        int Non_Work_Days_2 { get; set; }
        int Non_Work_Days_3 { get; set; }
        int Non_Work_Days_4 { get; set; }
        int Non_Work_Days_5 { get; set; }
        int Non_Work_Days_6 { get; set; }
        int Non_Work_Days_7 { get; set; }
        int Num_Across { get; set; }
        int Num_Down { get; set; }
        string OMS_Column_Code { get; set; }
        string Opp_Following_Column_Code { get; set; }
        int Parity { get; set; }
        int PegBoard_Out_Override { get; set; }
        string PegBoard_Text { get; set; }
        string Prefix_1 { get; set; }
        string Prefix_2 { get; set; }
        /// <summary>
        /// Four printer slots, Prt1 to Prt4, each declare the same eighteen properties in the same
        /// order.
        /// </summary>
        int Prt1_1st_Bin { get; set; }
        int Prt1_2nd_Bin { get; set; }
        int Prt1_Bottom_Margin { get; set; }
        int Prt1_Duplex { get; set; }
        int Prt1_Inch_Cm { get; set; }
        int Prt1_Lab_Env_Type { get; set; }
        int Prt1_Left_Margin { get; set; }
        string Prt1_Name { get; set; }
        int Prt1_Orientation { get; set; }
        int Prt1_Paper_Height { get; set; }
        int Prt1_Paper_Width { get; set; }
        string Prt1_Port { get; set; }
        int Prt1_Right_Margin { get; set; }
        int Prt1_Size { get; set; }
        int Prt1_Top_Margin { get; set; }
        int Prt1_Type { get; set; }
        string Prt1_Type_Face { get; set; }
        int Prt1_Type_Size { get; set; }
        int Prt2_1st_Bin { get; set; }
        int Prt2_2nd_Bin { get; set; }
        int Prt2_Bottom_Margin { get; set; }
        int Prt2_Duplex { get; set; }
        int Prt2_Inch_Cm { get; set; }
        int Prt2_Lab_Env_Type { get; set; }
        int Prt2_Left_Margin { get; set; }
        string Prt2_Name { get; set; }
        int Prt2_Orientation { get; set; }
        int Prt2_Paper_Height { get; set; }
        int Prt2_Paper_Width { get; set; }
        string Prt2_Port { get; set; }
        int Prt2_Right_Margin { get; set; }
        int Prt2_Size { get; set; }
        int Prt2_Top_Margin { get; set; }
        int Prt2_Type { get; set; }
        string Prt2_Type_Face { get; set; }
        int Prt2_Type_Size { get; set; }
        int Prt3_1st_Bin { get; set; }
        int Prt3_2nd_Bin { get; set; }
        int Prt3_Bottom_Margin { get; set; }
        int Prt3_Duplex { get; set; }
        int Prt3_Inch_Cm { get; set; }
        int Prt3_Lab_Env_Type { get; set; }
        int Prt3_Left_Margin { get; set; }
        string Prt3_Name { get; set; }
        int Prt3_Orientation { get; set; }
        int Prt3_Paper_Height { get; set; }
        int Prt3_Paper_Width { get; set; }
        string Prt3_Port { get; set; }
        int Prt3_Right_Margin { get; set; }
        int Prt3_Size { get; set; }
        int Prt3_Top_Margin { get; set; }
        int Prt3_Type { get; set; }
        string Prt3_Type_Face { get; set; }
        int Prt3_Type_Size { get; set; }
        int Prt4_1st_Bin { get; set; }
        int Prt4_2nd_Bin { get; set; }
        int Prt4_Bottom_Margin { get; set; }
        int Prt4_Duplex { get; set; }
        int Prt4_Inch_Cm { get; set; }
        int Prt4_Lab_Env_Type { get; set; }
        int Prt4_Left_Margin { get; set; }
        string Prt4_Name { get; set; }
        int Prt4_Orientation { get; set; }
        int Prt4_Paper_Height { get; set; }
        int Prt4_Paper_Width { get; set; }
        string Prt4_Port { get; set; }
        int Prt4_Right_Margin { get; set; }
        int Prt4_Size { get; set; }
        int Prt4_Top_Margin { get; set; }
        int Prt4_Type { get; set; }
        string Prt4_Type_Face { get; set; }
        int Prt4_Type_Size { get; set; }
        string Related_Entries_Code { get; set; }
        int Reset_Modify_Flags { get; set; }
        int Restrict_Group_Edit { get; set; }
        int RightsMarketingLib { get; set; }
        int Rights_Accounting { get; set; }
        int Rights_Action_Plan { get; set; }
        int Rights_Alt_Addr { get; set; }
        int Rights_Campaigns { get; set; }
        int Rights_Contact { get; set; }
        int Rights_Dates { get; set; }
        int Rights_Desc { get; set; }
        int Rights_Desc_Set { get; set; }
        int Rights_KnowledgeBase { get; set; }
        int Rights_Lead { get; set; }
        int Rights_Letters { get; set; }
        int Rights_Notes { get; set; }
        int Rights_OrderDesk { get; set; }
        int Rights_Printing { get; set; }
        int Rights_ProductCatalog { get; set; }
        int Rights_Quota { get; set; }
        int Rights_Strategy_Lib { get; set; }
        int Rights_Transfer_Export { get; set; }
        int Rights_Users { get; set; }
        int Roadie_Over_Ride { get; set; }
        int Save_Email_To_Documents { get; set; }
        bool SelectCalendarUserModifyList();
        bool SelectCalendarUserReadList();
        bool SelectHotlistUserModifyList();
        bool SelectHotlistUserReadList();
        /// <summary>
        /// Both the field name and the pattern go as strings, and the pattern's syntax is
        /// interpreted by the COM object.
        /// </summary>
        bool SetLikeValue(string FieldName, string LikeValue);
        int Sheet_Left_Margin { get; set; }
        int Sheet_Top_Margin { get; set; }
        int Show_Non_Work_Days { get; set; }
        int Start_Of_Week_Day { get; set; }
        int Stop_Bits { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string Suffix_1 { get; set; }
        string Suffix_2 { get; set; }
        int Tapi_Device_Id { get; set; }
        int Tapi_Monitor { get; set; }
        bool Update();
        bool UpdatePwdInDbList(string sAbFileNameList, string p1, string sNewPassword);
        int Use_Modify_Flags { get; set; }
        int Use_Tap1 { get; set; }
        string User_Address_Line1 { get; set; }
        string User_Address_Line2 { get; set; }
        string User_City { get; set; }
        string User_Country { get; set; }
        string User_Firm { get; set; }
        string User_FirstName { get; set; }
        string User_Init { get; set; }
        string User_MrMs { get; set; }
        string User_Phone_1 { get; set; }
        string User_Phone_1_Extension { get; set; }
        string User_Phone_2 { get; set; }
        string User_Phone_2_Extension { get; set; }
        string User_Phone_3 { get; set; }
        string User_Phone_3_Extension { get; set; }
        string User_Phone_4 { get; set; }
        string User_Phone_4_Extension { get; set; }
        int User_ReadAccess { get; set; }
        string User_Salutation { get; set; }
        string User_State_Province { get; set; }
        string User_Title { get; set; }
        string User_WebSite { get; set; }
        string User_Zip_Code { get; set; }
    }
}
