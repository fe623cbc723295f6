/*
 * Declares a managed view of a COM interface so .NET code can select and clear user records and
 * read or write a user identifier and a dashboard rights value. Calls go through the runtime's COM
 * wrapper, which matches the interface by its GUID and members by their dispatch IDs. XML-doc
 * warnings are suppressed for the whole declaration.
 */
#pragma warning disable 1591

namespace BridaTix
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// TypeIdentifier marks this as an embedded interop type, so the runtime treats it as
    /// equivalent to any other copy with the same GUID instead of needing a shared interop
    /// assembly.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("500CDB58-EA2B-11D3-905C-0080C8E65DBE")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IUsers
    {
        
        #region "Functions"
        /// <summary>
        /// Callers that omit the argument pass 0.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool Select([System.Runtime.InteropServices.In] int lMaxRowCount=0);

        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Clear();
        #endregion

        #region "Properties"
        [System.Runtime.InteropServices.DispIdAttribute(100)]
        string User_Id
        {
            // The string crosses the COM boundary as a BSTR in both directions.
            [System.Runtime.InteropServices.DispIdAttribute(100)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(100)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(366)]
        int Rights_Dashboard
        {
            [System.Runtime.InteropServices.DispIdAttribute(366)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(366)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
        #endregion
    }
}
#pragma warning restore 1591
