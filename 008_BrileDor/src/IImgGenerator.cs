namespace BrileDor
{
    using BrileDor.Properties;
    using Valraria.Data;
    using Valraria.Data.Dashboard;
    using System;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    #region Interface Declarations
    #pragma warning disable IDE1006
    /// <summary>
    /// The GUID ties this interface to the COM component; Close only stands in for the members that
    /// are not declared.
    /// </summary>
    [Guid("BE73BDA8-3DFE-464d-ACD4-4027439DD6E1")]
    interface IImgGenerator
    {
        // Normally there would be a declaration for each function and property using the [DispId(#)] style attribute
        // However, since we don't need them we can just declare a void Close() as a place holder
        void Close();
    }
    #pragma warning restore IDE1006
    #endregion
}
