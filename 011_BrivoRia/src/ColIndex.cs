namespace BrivoRia
{
    /// <summary>Columns of the phone mapping grid (MaxSyncPhoneMapDlg).</summary>
    internal enum ColIndex
    {
        OutlookPhone = 0,
        MaxPhone = 1
    }
}
