namespace QuaneTec.Client.Object
{
    /// <summary>
    /// An enum defining measurements used for selecting the maximum preccission in duration strings.
    /// </summary>
    public enum DurationPrecission
    {
        /// <summary>
        /// Seconds is the maximum measurement shown
        /// </summary>
        Seconds = 2,

        /// <summary>
        /// Days is the maximum measurement shown.
        /// </summary>
        Days = 5
    }
}
