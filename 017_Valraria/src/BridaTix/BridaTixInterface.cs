/*
 * Declares managed views of COM interfaces so .NET code can make early-bound calls into an
 * external COM server's objects. Each interface is matched to the server's interface by its Guid.
 * Because no InterfaceType is given, each one is treated as dual: early-bound calls go through
 * vtable slots in declaration order, and the DispId attributes fix the identifiers used for
 * late-bound IDispatch calls. Every interface except IMaHost declares Select, GetNext, EndSelect,
 * Clear and a SubFilterStart/SubFilterEnd pair alongside typed field properties. IMaHost instead
 * exposes connection-level operations that take a login string. Strings cross as BSTR, object
 * arguments as VARIANT and bool as VARIANT_BOOL.
 */
namespace BridaTix
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid must stay exactly as the COM server registers it. These interfaces carry no
    /// TypeIdentifier: the other assemblies compile against this declaration, and the compiler
    /// hides TypeIdentifier (embedded) types from them.
    /// </summary>
    [ComImport, Guid("500CDB5A-EA2B-11D3-905C-0080C8E65DBE")]
    public interface IDetail
    {
        /// <summary>
        /// The default of 0 lets callers omit lMaxRowCount, and C# inserts the 0 at the call site,
        /// so the server always receives a value. The bool is the server's own result. These
        /// declarations don't use PreserveSig, so a failing HRESULT throws a COMException instead
        /// of returning false.
        /// </summary>
        [DispId(3)]
        bool Select([In] int lMaxRowCount = 0);
        [DispId(4)]
        void EndSelect();
        [DispId(5)]
        bool GetNext();
        [DispId(7)]
        bool Insert();
        [DispId(8)]
        bool Update();
        [DispId(9)]
        bool Delete();
        [DispId(10)]
        void Clear();
        [DispId(11)]
        bool SetSortOrder([In, MarshalAs(UnmanagedType.BStr)] string SortOrder);
        [DispId(12)]
        bool SetMinValue([In, MarshalAs(UnmanagedType.BStr)] string FieldName, [In, MarshalAs(UnmanagedType.Struct)] object MinValue, [In] bool bInclusive);
        [DispId(14)]
        bool SetRange([In, MarshalAs(UnmanagedType.BStr)] string FieldName, [In, MarshalAs(UnmanagedType.Struct)] object MinValue, [In, MarshalAs(UnmanagedType.Struct)] object MaxValue);
        [DispId(0x19)]
        void SubFilterStart([In] bool bAndConcatenation, [In] bool bNot);
        [DispId(0x1a)]
        void SubFilterEnd();

        /// <summary>
        /// Property ids need not be contiguous: 0x68 is not declared here, and 110 is decimal for
        /// 0x6E, so the sequence runs 0x67, 0x69, 0x6a, 0x6b, 0x6e, 0x7e.
        /// </summary>
        [DispId(0x65)]
        string Client_Id { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x66)]
        int Contact_Number { get; [param: In] set; }
        [DispId(0x67)]
        int Type_Id { get; [param: In] set; }
        /// <summary>
        /// NumericCol crosses as a double while DateCol is a BSTR, so dates travel as text and any
        /// parsing is left to the caller.
        /// </summary>
        [DispId(0x69)]
        double NumericCol { get; [param: In] set; }
        [DispId(0x6a)]
        string AlphaNumericCol { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x6b)]
        string DateCol { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// This property is get-only, so it can't be assigned through this interface, while
        /// IDetailDefs declares a settable Style_Id.
        /// </summary>
        [DispId(110)]
        int Style_Id { get; }
        [DispId(0x7e)]
        string Table_Item { [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// From here down, members carry no DispId. Early-bound calls still reach them because each
        /// accessor and method takes the next vtable slot in declaration order. Inserting, removing
        /// or reordering any member shifts every later slot and makes calls land on the wrong
        /// server method.
        /// </summary>
        int Code_Id { get; set; }
        string CustomSort { get; set; }
        int DataType { get; set; }
        string Description { get; set; }
        string Detail_Name { get; set; }
        void EndSearch();
        int GetLastEventCode();
        string GetLastEventDesc();
        string Owner_Id { get; set; }
        int Priv { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        /// <summary>
        /// Three of these condition selectors take object, marshaled as a VARIANT.
        /// SelectWithCSCaseCondition is typed to ICSCase, so its argument must implement that
        /// interface.
        /// </summary>
        bool SelectWithAccountCondition(object condition);
        bool SelectWithCSCaseCondition(BridaTix.ICSCase condition);
        bool SelectWithCampaignCondition(object condition);
        bool SelectWithOppCondition(object condition);
        /// <summary>
        /// The two SetMaxValue overloads are separate COM methods with their own slots, in this
        /// order. C# chooses between them by argument type: SetMaxValue("F", "10", true) binds only
        /// to the bool-returning string form, because "10" isn't an int.
        /// </summary>
        void SetMaxValue(object p0, int p1, bool p2);
        bool SetMaxValue(string FieldName, string MaxValue, bool bInclusive);
    }

    /// <summary>
    /// Its Guid must match the server's interface.
    /// </summary>
    [ComImport, Guid("13314964-617B-11D4-ADF7-0050BAD2E914")]
    public interface IDetailDefs
    {
        [DispId(3)]
        bool Select([In] int lMaxRowCount = 0);
        [DispId(4)]
        void EndSelect();
        [DispId(5)]
        bool GetNext();
        [DispId(10)]
        void Clear();
        [DispId(14)]
        bool SetRange([In, MarshalAs(UnmanagedType.BStr)] string FieldName, [In, MarshalAs(UnmanagedType.Struct)] object MinValue, [In, MarshalAs(UnmanagedType.Struct)] object MaxValue);
        /// <summary>
        /// Here the filter pair sits at 0x1b and 0x1c, two ids above IDetail's 0x19 and 0x1a.
        /// </summary>
        [DispId(0x1b)]
        void SubFilterStart([In] bool bAndConcatenation, [In] bool bNot);
        [DispId(0x1c)]
        void SubFilterEnd();

        [DispId(0x65)]
        int Data_Machine_Id { get; [param: In] set; }
        [DispId(0x66)]
        int Sequence_Number { get; [param: In] set; }
        [DispId(0x67)]
        int Table_Id { get; [param: In] set; }
        [DispId(0x68)]
        int Type_Id { get; [param: In] set; }
        [DispId(0x69)]
        int Code_Id { get; [param: In] set; }
        [DispId(0x6b)]
        int Style_Id { get; [param: In] set; }
        /// <summary>
        /// 110 is 0x6E, so the ids here run 0x6b, 0x6e, 0x6f, and 0x6c and 0x6d are not declared.
        /// </summary>
        [DispId(110)]
        int Client_Type { get; [param: In] set; }
        [DispId(0x6f)]
        int Priv { get; [param: In] set; }
        [DispId(0x70)]
        string Owner_Id { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x76)]
        string Description { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// CustomSort is an int here, while IDetail declares it as a string. Each interface's types
        /// are bound separately, so values moved between the two need converting.
        /// </summary>
        int CustomSort { get; set; }
        void EndSearch();
        int GetLastEventCode();
        string GetLastEventDesc();
        int Hotlist { get; set; }
        int Inactive { get; set; }
        int Mandatory { get; set; }
        string ReadOnly_Id { get; set; }
        int ReadPriv { get; set; }
        void SetEnumValue(string p0, string s);
        void SetMaxValue(object p0, string p1, bool p2);
        bool SetMinValue(string FieldName, object MinValue, bool bInclusive);
        bool SetSortOrder(string SortOrder);
    }

    /// <summary>
    /// Unlike IDetail, this interface declares Delete, GetNext and EndSelect without DispIds, so
    /// those methods take slots after the decorated members in declaration order.
    /// </summary>
    [ComImport, Guid("52FAD507-B73E-44A0-AFD4-07F4257D5898")]
    public interface IFavorites
    {
        /// <summary>
        /// Select is DispId 1 and Insert is 3 here, against 3 and 7 in IDetail, so the ids follow
        /// each server interface rather than a shared table.
        /// </summary>
        [DispId(1)]
        bool Select([In] int lMaxRowCount = 0);
        [DispId(3)]
        bool Insert();
        [DispId(6)]
        void Clear();

        [DispId(0x66)]
        int Type_Id { get; [param: In] set; }
        [DispId(0x67)]
        string DateCol { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x68)]
        string Owner_Id { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x69)]
        int Private { get; [param: In] set; }
        [DispId(0x6a)]
        string Description { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x6c)]
        int Data_Type { get; [param: In] set; }
        [DispId(0x6f)]
        int Related_To { get; [param: In] set; }
        [DispId(0x71)]
        int ReadPriv { get; [param: In] set; }
        [DispId(0x72)]
        string ReadOnly_Id { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        string Creator_Id { get; set; }
        bool Delete();
        void EndSelect();
        /// <summary>
        /// The description comes back through an out VARIANT that arrives as object and must be
        /// cast. The bool result is separate from any COM failure, which throws.
        /// </summary>
        bool GetDescription(out object oDescription);
        bool GetKeyFieldsListDescription(out object vRet);
        int GetLastEventCode();
        string GetLastEventDesc();
        bool GetNext();
        int Process_Id { get; set; }
        int Ref_Setup_Id { get; set; }
        string Requestor_Id { get; set; }
        void SetDescription(string sDescription);
        void SetKeyFieldsListDescription(string sDescription);
        bool SetSortOrder(string SortOrder);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        string Tag { get; set; }
        bool Update();
    }

    [ComImport, Guid("F86F6AA8-D842-4414-8A80-A90732585666")]
    public interface IFormulaTbl
    {
        [DispId(1)]
        bool Select([In] int lMaxRowCount = 0);
        [DispId(2)]
        void EndSelect();
        [DispId(3)]
        bool GetNext();
        [DispId(4)]
        bool Insert();
        [DispId(5)]
        bool Update();
        [DispId(6)]
        bool Delete();
        [DispId(7)]
        void Clear();
        /// <summary>
        /// The filter pair uses 0x12 and 0x13 here, the same ids IOMSObject uses, not IDetail's.
        /// </summary>
        [DispId(0x12)]
        void SubFilterStart([In] bool bAndConcatenation, [In] bool bNot);
        [DispId(0x13)]
        void SubFilterEnd();

        [DispId(0x67)]
        int Record_Type { get; [param: In] set; }
        [DispId(0x68)]
        int Ref_Data_Machine_Id { get; [param: In] set; }
        [DispId(0x69)]
        int Ref_Sequence_Number { get; [param: In] set; }
        [DispId(0x6a)]
        string Formula_Text { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x6b)]
        string Formula_Postfix { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }

    [ComImport, Guid("1D30A994-1A3E-4B71-90F2-42D805B5FBD8")]
    public interface IGroupMembers
    {
        [DispId(1)]
        bool Select([In] int lMaxRowCount = 0);
        [DispId(2)]
        void EndSelect();
        [DispId(6)]
        void Clear();

        /// <summary>
        /// Ids start at 100 (0x64) here, one below the 0x65 that IDetail and IDetailDefs use for
        /// their first property.
        /// </summary>
        [DispId(100)]
        string Group_Id { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x65)]
        string User_Id { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        bool Delete();
        bool GetNext();
        bool Insert();
        string Original_Group_Id { get; set; }
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
    }

    [ComImport, Guid("2AC4D061-26ED-4E37-B34A-3F9F8E6B4033")]
    public interface IMECISyncScheduleTbl
    {
        [DispId(1)]
        bool Select([In] int lMaxRowCount = 0);
        [DispId(4)]
        bool Insert();
        [DispId(7)]
        void Clear();

        [DispId(0x65)]
        int Personal { get; [param: In] set; }
        [DispId(0x66)]
        int Enabled { get; [param: In] set; }
        [DispId(0x67)]
        int RecurType { get; [param: In] set; }
        [DispId(0x68)]
        int RecurDataInt { get; [param: In] set; }
        [DispId(0x69)]
        string RecurDataDate { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x6a)]
        string MaxUserId { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x6b)]
        string ExtType { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x6c)]
        string ExtDbName { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x6d)]
        string ExtDbUserId { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// 110 is 0x6E, the next id after ExtDbUserId at 0x6d. The ids then jump to 0x71 for
        /// SyncTable.
        /// </summary>
        [DispId(110)]
        string ExtDbPassword { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x71)]
        string SyncTable { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x72)]
        string SyncCriteria { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x73)]
        string SyncCriteriaExt { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x74)]
        string MaxExtraInfo { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x75)]
        string ExtExtraInfo { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        void EndSelect();
        bool GetNext();
        int Record_Id { get; set; }
        bool SetSortOrder(string SortOrder);
        void SubFilterEnd();
        void SubFilterStart(bool bAndConcatenation, bool bNot);
        bool Update();
    }

    [ComImport, Guid("500CDB65-EA2B-11D3-905C-0080C8E65DBE")]
    public interface IMaHost
    {
        /// <summary>
        /// The result is marshaled from an IDispatch pointer into a runtime callable wrapper typed
        /// as object. Casting it to an interface performs a QueryInterface, which throws
        /// InvalidCastException if the object doesn't support that interface.
        /// </summary>
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateObject([In, MarshalAs(UnmanagedType.BStr)] string sObjName, [In, MarshalAs(UnmanagedType.BStr)] string sLoginStr);
        /// <summary>
        /// The user id comes back through an out VARIANT, so callers unpack pUserId as object. The
        /// bool result and the out value are separate outputs.
        /// </summary>
        [DispId(0x1d)]
        bool GetConnectionUserId([In, MarshalAs(UnmanagedType.BStr)] string sLoginStr, [MarshalAs(UnmanagedType.Struct)] out object pUserId);
        [DispId(0x31)]
        bool GetConnectionDbServer([In, MarshalAs(UnmanagedType.BStr)] string sLoginStr, [MarshalAs(UnmanagedType.Struct)] out object pDbServer);
        [DispId(50)]
        bool GetConnectionDatabase([In, MarshalAs(UnmanagedType.BStr)] string sLoginStr, [MarshalAs(UnmanagedType.Struct)] out object pDatabase);

        /// <summary>
        /// The members from here on carry no DispId. Their vtable slots depend only on declaration
        /// order after GetConnectionDatabase.
        /// </summary>
        bool CheckFulltextIndexSupport(string p0, string szFieldList);
        bool DBLoginCheck(string p0, string p1, string sNewPassword, out object pvtReason);
        void GetDatabaseEntitySize(string p0, string p1, out int nSize);
        void RefreshConnection(string p0);

        /// <summary>
        /// The SQL text and the login string both cross as BSTR by default string marshaling. The
        /// int result is passed back from the server unchanged.
        /// </summary>
        int ExecuteSQL(string sSQL, string sLoginStr);

        void Init(string sAppName, string sAbKey, int nMode, string sProduct, string sAccessKey);
        string OperationStart(string sLoginStr);
        void OperationEnd(string sLoginStr, string sStamp);
        /// <summary>
        /// pTypeName is a ref VARIANT: the caller's value goes in and whatever the server writes
        /// comes back in the same variable. C# requires the variable to be definitely assigned
        /// before the call.
        /// </summary>
        bool UnsubscribeEmail(string sLoginStr, string sClientId, int nContactNo, string sEmail, int nEmailType, bool bAll, ref object pTypeName);
        bool UpdateCampaignStatistics(string sLoginStr, int nProgId, int nActId, string sClientId, int nContactNo, int nRequestType, int nUrlIndex, ref object pUrl);
        void ReadEmailProfile(string sLoginStr, string sClientId, int nContactNo, string sEmail, ref object pName, ref object pAddress, ref object pTypes);
        bool SaveEmailProfile(string sLoginStr, string sClientId, int nContactNo, string sEmail, int nEmailType, bool bSubscribed);
        void GetMaxUserUpgrade(int nEncryption, ref object pUser, ref object pPassword);
        void GetMaxUserDowngrade(int nEncryption, ref object pUser, ref object pPassword);

        /// <summary>
        /// Unlike the GetConnection methods, the name comes back as an out string. The interop
        /// layer converts and frees the BSTR, and a null BSTR arrives as a null string.
        /// </summary>
        bool RetrieveDataMachineName(string sLoginStr, int nDataMachineId, out string pName);
        void EnableTimeZoneConversion(bool bEnable);
    }

    [ComImport, Guid("E970A813-B6E3-4B99-BDD3-DC65605EBB0E")]
    public interface IOMSObject
    {
        [DispId(1)]
        bool Select([In] int lMaxRowCount = 0);
        [DispId(2)]
        void EndSelect();
        [DispId(3)]
        bool GetNext();
        [DispId(7)]
        void Clear();
        [DispId(0x12)]
        void SubFilterStart([In] bool bAndConcatenation, [In] bool bNot);
        [DispId(0x13)]
        void SubFilterEnd();

        [DispId(0x67)]
        int Step_Id { get; [param: In] set; }
        [DispId(0x68)]
        int Type { get; [param: In] set; }
        /// <summary>
        /// 110 is 0x6E, so after Type at 0x68 the ids jump straight to 0x6e.
        /// </summary>
        [DispId(110)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        int Activity_Cnt { get; set; }
        double Cost { get; set; }
        string Create_Date { get; set; }
        string Creator_Id { get; set; }
        bool Delete();
        string Description { get; set; }
        int Duration { get; set; }
        int Dynamic_Strat { get; set; }
        int GetLastEventCode();
        string GetLastEventDesc();
        bool Insert();
        int Interval { get; set; }
        int Orig_Step_Id { get; set; }
        int Rec_Type { get; set; }
        /// <summary>
        /// IDetailDefs.SetEnumValue takes two strings, but the first argument here is object and
        /// crosses as a VARIANT.
        /// </summary>
        void SetEnumValue(object p0, string roleIds);
        bool SetSortOrder(string SortOrder);
        int Sub_Type { get; set; }
        bool Update();
        int iDummy1 { get; set; }
        int lDummy1 { get; set; }
        int lDummy2 { get; set; }
        string szDummy1 { get; set; }
    }
}
