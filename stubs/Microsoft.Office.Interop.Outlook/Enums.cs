// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): this is not the real library.
// The enumerations the add-in reads and writes.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Only eight folder types are declared here; Outlook's own enum has more members, such as
    /// olFolderJournal and olFolderNotes.
    /// </summary>
    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderTasks = 13,
        olFolderDrafts = 16
    }

    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
        olTaskItem = 3
    }

    public enum OlInspectorClose
    {
        olSave = 0,
        olDiscard = 1,
        olPromptForSave = 2
    }

    public enum OlImportance
    {
        olImportanceLow = 0,
        olImportanceNormal = 1,
        olImportanceHigh = 2
    }

    public enum OlSensitivity
    {
        olNormal = 0,
        olPersonal = 1,
        olPrivate = 2,
        olConfidential = 3
    }

    public enum OlTaskStatus
    {
        olTaskNotStarted = 0,
        olTaskInProgress = 1,
        olTaskComplete = 2,
        olTaskWaiting = 3,
        olTaskDeferred = 4
    }

    public enum OlMeetingStatus
    {
        olNonMeeting = 0,
        olMeeting = 1,
        olMeetingReceived = 3,
        olMeetingCanceled = 5
    }

    public enum OlResponseStatus
    {
        olResponseNone = 0,
        olResponseOrganized = 1,
        olResponseTentative = 2,
        olResponseAccepted = 3,
        olResponseDeclined = 4,
        olResponseNotResponded = 5
    }

    public enum OlRecurrenceType
    {
        olRecursDaily = 0,
        olRecursWeekly = 1,
        olRecursMonthly = 2,
        olRecursMonthNth = 3,
        olRecursYearly = 5,
        olRecursYearNth = 6
    }

    [System.Flags]
    public enum OlDaysOfWeek
    {
        olSunday = 1,
        olMonday = 2,
        olTuesday = 4,
        olWednesday = 8,
        olThursday = 16,
        olFriday = 32,
        olSaturday = 64
    }

    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0,
        olExchangeRemoteUserAddressEntry = 5,
        olSmtpAddressEntry = 30
    }

    public enum OlExchangeStoreType
    {
        olPrimaryExchangeMailbox = 0,
        olExchangeMailbox = 1,
        olExchangePublicFolder = 2,
        olNotExchange = 3
    }
}
