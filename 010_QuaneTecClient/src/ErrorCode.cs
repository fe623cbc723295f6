namespace QuaneTec.Client
{
    /// <summary>
    /// The error code of a <see cref="ValrariaException"/>.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Success: the Code of a result that carries no error.
        /// </summary>
        NoError = 0,

        /// <summary>
        /// The token is missing, unknown or expired, or the sign-in was refused.
        /// </summary>
        Authentication = -2,

        /* Query */

        NotSupportedFieldQuery = -40000,

        /// <summary>
        /// Query errors are negative and consecutive from -40000 to -40007. Zero stays Unknown, so
        /// new query codes should continue downward without reusing an existing value.
        /// </summary>
        NullInvalidFieldQuery = -40001,

        OperatorInvalidFieldQuery = -40002,

        NotQueryableFieldQuery = -40003,

        OperatorInvalidFieldlessQuery = -40004,

        IgnoreYearNotApplicableFieldQuery = -40005,

        ExpectedFormatQuery = -40006,

        InvalidValuesFieldQuery = -40007
    }
}
