namespace Valraria.Model
{
    /// <summary>
    /// Status of the process
    /// </summary>
    public enum ProcessStatus
    {
        /// <summary>
        /// Unknown is 0, so a default-initialized ProcessStatus reads as Unknown rather than as any
        /// real state.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Values are fixed explicitly; if they are stored or compared as integers, renumbering
        /// would change the meaning of existing data.
        /// </summary>
        Empty = 1,
        New = 2,
        Active = 3,
        Complete = 4,
        Error = 5
    }

    /// <summary>
    /// Success is 0 and every failure is negative, so a caller can test success with code == 0 and
    /// failure with code &lt; 0.
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// The event has occurred as expected.
        /// </summary>
        Successful = 0,
        /// <summary>
        /// The event has not occurred as expected.
        /// </summary>
        Unsuccessful = -1,
        /// <summary>
        /// Authentication failed.
        /// </summary>
        Authentication = -2,
        /// <summary>
        /// Access denied.
        /// </summary>
        AccessDenied = -3,
        /// <summary>
        /// Test string search parameters error.
        /// </summary>
        Query = -4,
        /// <summary>
        /// The database could not be accessed.
        /// </summary>
        Access = -5,
        /// <summary>
        /// An error occurred while trying to get/set data.
        /// </summary>
        Data = -6,
        /// <summary>
        /// An error occurred while applying a transformation.
        /// </summary>
        Transformation = -7,
        /// <summary>
        /// Throttle limit exceeded.
        /// </summary>
        Throttle = -8
    }

    /// <summary>
    /// Provides constants that represent table indexes in the MATABLES.DAT file.
    /// </summary>
    public enum SystemTable
    {
        /// <summary>
        /// START is 60000 and each following member counts up from it by one, so SALUTS is 60001,
        /// RESULT 60002 and EMAIL_TYPE 60033.
        /// </summary>
        START = 60000,
        SALUTS,
        RESULT,
        SUBJECT,
        APPTS,
        MRMS,
        TITLE,
        CITY,
        STATE,
        CNTRY,
        PHN_EXT,
        DEPT,
        DIV,
        COMMENTS,
        ORG,
        PRIORITY,
        CYPRESS,
        RELATIONSHIP_TYPE,
        CREATE_DATE,
        LAST_MODIFY_DATE,
        NOTE_CATEGORY,
        CS_NOTE_CATEGORY,
        CS_TYPE,
        CS_REASON,
        CS_ORIGIN,
        CS_CLASS,
        CS_SUBJECT,
        CS_FEE,
        CS_AREA,
        CS_QUEUE,
        AB_ENTRYTYPE,
        AB_IGNORECAMPAIGNS,
        EMAIL_TYPE,
        /// <summary>
        /// Explicit value: after EMAIL_TYPE at 60033 the sequence jumps, leaving 60034 unused.
        /// Inserting a member above this line shifts the implicit values but not this one.
        /// </summary>
        EXTERNAL_LOGINID = 60035,
        EXTERNAL_PASSWORD = 60036,
        /// <summary>
        /// 60037 to 60039 are skipped. Members after CS_STATUS count up from 60041, so
        /// COMPLIB_DOC_CATEGORY is 60050.
        /// </summary>
        QUICKBOOKS_LINK = 60040,
        CS_STATUS = 60041,
        OPP_NOTE_CATEGORY,
        CMP_NOTE_CATEGORY,
        OPP_NEXT_ACTION,
        OPP_CONFIDENCE,
        AB_DOC_CATEGORY,
        CS_DOC_CATEGORY,
        OPP_DOC_CATEGORY,
        CMP_DOC_CATEGORY,
        COMPLIB_DOC_CATEGORY
    }

    /// <summary>
    /// Frequency of a repeating appointment occurance.
    /// </summary>
    public enum RecurringFrequency
    {
        /// <summary>
        /// Unknown is -1, so the members after it count from 0: Daily 0, Weekly 1, DayMonth 2,
        /// Monthly 3, Yearly 4. A default-initialized value therefore reads as Daily, not Unknown.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Once Per Day.
        /// </summary>
        Daily,

        /// <summary>
        /// Once Per Week.
        /// </summary>
        Weekly,

        /// <summary>
        /// Once Per Month (Specifies day of month, ie. Every month on 15th).
        /// </summary> 
        DayMonth,

        /// <summary>
        /// Once Per Month (Specifies both the specific morning and day of the week per month. Ie. Every month on the 2nd Tuesday).
        /// </summary>
        Monthly,

        /// <summary>
        /// Once Per Year (Specifies both the month and day to repeat once a year).
        /// </summary>
        Yearly
    }

    /// <summary>
    /// Edit operation option of a repeating event.
    /// </summary>
    public enum RecurringOption
    {
        /// <summary>
        /// Edit current event only.
        /// </summary>
        Current,

        /// <summary>
        /// Edit and propagate the modification to the future events.
        /// </summary>
        FutureOnly,

        /// <summary>
        /// Edit all dates set for the event (both past and future).
        /// </summary>
        All
    }
}
