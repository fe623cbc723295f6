using System;
using System.Runtime.InteropServices;

namespace BridaTix
{
    /// <summary>
    /// Declares an existing COM dispatch interface; the GUID and every DispId must match the
    /// server's type library, because calls bind by these numbers, not by member names or order.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("500CDB61-EA2B-11D3-905C-0080C8E65DBE")]
    public interface IOpportunity
    {
        /// <summary>
        /// Starts a query over the filter fields set beforehand; a max row count of 0 is the
        /// default passed when the caller gives no limit.
        /// </summary>
        [DispId(3)]
        bool Select([In] int lMaxRowCount = 0);

        /// <summary>
        /// Closes the selection opened by Select; call it once iteration is finished.
        /// </summary>
        [DispId(4)]
        void EndSelect();

        /// <summary>
        /// Advances to the next record of the current selection and loads its values into the
        /// properties; false means no further row.
        /// </summary>
        [DispId(5)]
        bool GetNext();

        /// <summary>
        /// Resets the property values before a new filter is built, so that values from an earlier
        /// record do not leak into the next Select.
        /// </summary>
        [DispId(10)]
        void Clear();

        /// <summary>
        /// The sort order is passed as a single string to the server.
        /// </summary>
        [DispId(11)]
        bool SetSortOrder(
                        [In, MarshalAs(UnmanagedType.BStr)] string SortOrder);

        /// <summary>
        /// Sets a lower bound on a field for the next Select; the value goes over COM as a VARIANT,
        /// so any type the server accepts can be passed, and bInclusive decides whether the bound
        /// itself matches.
        /// </summary>
        [DispId(12)]
        bool SetMinValue(
                        [In, MarshalAs(UnmanagedType.BStr)] string FieldName,
                        [In, MarshalAs(UnmanagedType.Struct)] object MinValue,
                        [In] bool bInclusive);
        [DispId(104)]
        string Opp_Id
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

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
        /// Dates cross the interface as BSTR strings, not DateTime, so any parsing or formatting is
        /// left to the caller.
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

        /// <summary>
        /// Revenue amounts are plain doubles; this id names the currency they are expressed in.
        /// </summary>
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
    }

    /// <summary>
    /// The DispIds here differ from IOpportunity's (Select is 1, GetNext is 3), so numbers must not
    /// be copied between interfaces.
    /// </summary>
    [ComImport]
    [GuidAttribute("664D470D-9057-4FBC-AAED-E793F6CF9370")]
    public interface IResources
    {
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
    }


    [ComImport]
    [Guid("500CDB57-EA2B-11D3-905C-0080C8E65DBE")]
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
        /// Opens a bracketed group of filter conditions: bAndConcatenation picks AND or OR joining
        /// with the outer filter, and bNot negates the group. Each call needs a matching
        /// SubFilterEnd.
        /// </summary>
        [DispId(23)]
        void SubFilterStart([In] bool bAndConcatenation, [In] bool bNot);

        [DispId(24)]
        void SubFilterEnd();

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
    }


    /// <summary>
    /// Read-only access to system data; only Select and Clear are declared, with no GetNext.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("5FE54D4B-C94F-4A84-B8CD-1BB42DDCC7F3")]
    public interface ISystem
    {
        [DispId(3)]
        bool Select([In] int lMaxRowCount = 0);

        [DispId(10)]
        void Clear();

        /// <summary>
        /// Get-only, so this value cannot be written through this interface.
        /// </summary>
        [DispId(100)]
        int Data_Machine_Id { get; }
    }

    [ComImport]
    [Guid("500CDB55-EA2B-11D3-905C-0080C8E65DBE")]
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
    }

    /// <summary>
    /// Like IResources, this uses the low DispId numbering (Select is 1, EndSelect is 2).
    /// </summary>
    [ComImport]
    [GuidAttribute("F4963D86-2E49-402A-ACE9-4DC0A196F004")]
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
    }

    /// <summary>
    /// No GetNext is declared here, so Select gives access to a single current record only.
    /// </summary>
    [ComImport]
    [GuidAttribute("500CDB58-EA2B-11D3-905C-0080C8E65DBE")]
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
    }
}
