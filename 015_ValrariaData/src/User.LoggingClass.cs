/*
 * Declares a user's logging preferences as fields. For each logged activity there is an internal
 * MxBitMaster followed by the public MxBoolean fields for that activity, most often one for a note
 * and one for a journal. The code here only declares these fields and adds an empty constructor
 * and an empty label method. It reads and writes no record.
 */
namespace Valraria.Data
{
    #region Using directives
    using BridaTix;
    using System;
    using System.Runtime.ExceptionServices;
    #endregion

    public partial class User
    {
        [Serializable]
        public partial class LoggingClass : MxAbObject
        {
            #region Private methods

            /// <summary>
            /// The label initializer has an empty body and sets nothing.
            /// </summary>
            private void InitializeFieldLabels()
            {
            }
            #endregion

            #region Declarations
            internal MxBitMaster LoggingCSCase;
            public MxBoolean CSCaseToNote;
            public MxBoolean CSCaseToJournal;
            internal MxBitMaster LoggingEmail;
            public MxBoolean EmailToNote;
            public MxBoolean EmailToJournal;
            internal MxBitMaster LoggingDocuments;
            public MxBoolean DocumentsToNote;
            public MxBoolean DocumentsToJournal;
            internal MxBitMaster LoggingLetters;
            public MxBoolean LettersToNote;
            public MxBoolean LettersToJournal;
            /// <summary>
            /// This group breaks the note/journal naming: its two booleans cover saving email to
            /// documents and saving the email body to a note.
            /// </summary>
            internal MxBitMaster SaveEmailToDocuments;
            public MxBoolean DefaultSaveEmailToDocuments;
            public MxBoolean DefaultSaveEmailBodyToNote;
            internal MxBitMaster LoggingScheduleTask;
            public MxBoolean ScheduleTaskToNote;
            public MxBoolean ScheduleTaskToJournal;
            internal MxBitMaster LoggingModifiedTask;
            public MxBoolean ModifiedTaskToNote;
            public MxBoolean ModifiedTaskToJournal;
            internal MxBitMaster LoggingCompleteTask;
            public MxBoolean CompleteTaskToNote;
            public MxBoolean CompleteTaskToJournal;
            internal MxBitMaster LoggingOpportunities;
            public MxBoolean OpportunitiesToNote;
            public MxBoolean OpportunitiesToJournal;
            internal MxBitMaster LoggingLabels;
            public MxBoolean LabelsToNote;
            public MxBoolean LabelsToJournal;
            internal MxBitMaster LoggingEnvelopes;
            public MxBoolean EnvelopesToNote;
            public MxBoolean EnvelopesToJournal;
            internal MxBitMaster LoggingTimers;
            public MxBoolean TimersToNote;
            public MxBoolean TimersToJournal;
            internal MxBitMaster LoggingCampaigns;
            public MxBoolean CampaignsToNote;
            public MxBoolean CampaignsJournal;
            /// <summary>
            /// The first phone-call boolean covers both a note and the phone log in one field.
            /// </summary>
            internal MxBitMaster LoggingPhoneCalls;
            public MxBoolean PhoneCallsToNoteAndPhoneLog;
            public MxBoolean PhoneCallsToJournal;
            /// <summary>
            /// PhoneCallsViewResult is the one master with a single MxBoolean after it instead of
            /// two.
            /// </summary>
            internal MxBitMaster PhoneCallsViewResult;
            public MxBoolean ViewResultOnHangUp;
            #endregion

            #region Constructors
            /// <summary>
            /// The constructor body is empty and assigns none of the fields.
            /// </summary>
            public LoggingClass() { }
            #endregion
        }
    }
}
