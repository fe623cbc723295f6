namespace QuaneTec.Client
{
    /// <summary>
    /// The version of Valraria Web Data that is compatible with consuming code. This allows Valraria Web Data to introduce breaking changes, yet continue to run consumer code that expects the original form. Using a later version than the service supports results in <see cref="System.NotSupportedException"/> exceptions being thrown.
    /// </summary>
    public enum Compatibility
    {
        /// <summary>
        /// The default compatibility.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Values follow one numeric scheme, so L2P17 is 217 and ordering compares as integers.
        /// Gaps like 211 have no member. Latest aliases L2P17, so adding a level means moving
        /// Latest too.
        /// </summary>
        L2P7 = 207,
        L2P8 = 208,
        L2P9 = 209,
        L2P10 = 210,
        L2P12 = 212,
        L2P13 = 213,
        L2P17 = 217,

        /// <summary>
        /// The latest version of Valraria Web Data supported by this assembly.
        /// </summary>
        Latest = L2P17
    }
}
