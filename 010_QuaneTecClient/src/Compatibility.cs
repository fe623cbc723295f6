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
        /// No level: requests carry no Compatibility member and the service uses its default.
        /// </summary>
        None = Default,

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
        Latest = L2P17,

        /// <summary>
        /// The level of the live service.
        /// </summary>
        ValrariaCrmLive = Latest
    }

    /// <summary>
    /// Names that files of other client versions give to the levels above: the codename or
    /// patch level marks the first level with the behaviour that the file tests for.
    /// </summary>
    public static class CompatibilityLevel
    {
        public const Compatibility L2_Patch_9 = Compatibility.L2P9;
        public const Compatibility L2_Patch_12 = Compatibility.L2P12;
        public const Compatibility MAGNOLIA = Compatibility.L2P9;
        public const Compatibility Level3 = Compatibility.L2P9;
        public const Compatibility HODGES = Compatibility.L2P12;
    }

    public static class MxCompatLevel
    {
        public const Compatibility Level209 = Compatibility.L2P9;
    }

    /// <summary>
    /// Level1: schema keys are paths relative to the entity ("addr/city"), as from L2P8 on.
    /// </summary>
    public static class MxSchemaLevel
    {
        public const Compatibility Level1 = Compatibility.L2P8;
    }
}
