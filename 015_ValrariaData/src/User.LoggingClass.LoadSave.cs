/*
 * Keeps a user's logging preferences as fifteen MxBitMaster integers and copies them to and from a
 * BridaTix.IUsers record. Each integer is read through one or two MxBoolean flags. Reset builds
 * the masters and flags on first use, registering only the flags in FieldList, then sets every
 * master to a default integer on each call. Load must follow Reset and overwrites all fifteen
 * masters with the stored integers. Save compares each master with its column and writes changes
 * back, reporting through a ref flag. Load and Save pair the masters with the same fifteen
 * columns, so an unedited load and save returns each integer to the column it came from.
 */
namespace Valraria.Data
{
    public partial class User : AppMember
    {
        public partial class LoggingClass : MxAbObject
        {
            /// <summary>
            /// Builds or clears every master and flag, then applies the default integers. Running
            /// it twice leaves the same objects in place with the same defaults and adds nothing
            /// new to FieldList.
            /// </summary>
            internal void Reset ()
            {
                // A master must exist before its flags, because each MxBoolean takes the master by
                // ref. Creating a flag first would hand it the still-null field.
                if (LoggingCSCase == null)
                {
                    // Masters are never added to FieldList; only the flags that take them are
                    // registered.
                    LoggingCSCase = new MxBitMaster (0);
                }
                else
                {
                    // This zero is temporary, since the defaults at the end of Reset overwrite
                    // every master.
                    LoggingCSCase.m_iValue = 0;
                }
                if (CSCaseToNote == null)
                {
                    // The same ar.coe number supplies the first argument and, when
                    // populateFieldLabels is true, the second; otherwise the second is empty. The
                    // two flags on one master differ in their fourth argument, 1 for the first
                    // flag and 2 for the second.
                    CSCaseToNote = new MxBoolean (ar.coe (26644), (populateFieldLabels ? ar.coe (26644) : ""), ref LoggingCSCase, 1, false, true);
                    FieldList.Add (CSCaseToNote);
                }
                else
                {
                    // On later calls the flag object is kept, and its master is zeroed through the
                    // flag's own master field rather than through LoggingCSCase.
                    CSCaseToNote.master.m_iValue = 0;
                }
                if (CSCaseToJournal == null)
                {
                    CSCaseToJournal = new MxBoolean (ar.coe (26657), (populateFieldLabels ? ar.coe (26657) : ""), ref LoggingCSCase, 2, false, true);
                    FieldList.Add (CSCaseToJournal);
                }
                else
                {
                    CSCaseToJournal.master.m_iValue = 0;
                }
                // LoggingEmail takes EmailToNote with 1 and EmailToJournal with 2, and ends Reset
                // at 1.
                if (LoggingEmail == null)
                {
                    LoggingEmail = new MxBitMaster (0);
                }
                else
                {
                    LoggingEmail.m_iValue = 0;
                }
                if (EmailToNote == null)
                {
                    EmailToNote = new MxBoolean (ar.coe (26673), (populateFieldLabels ? ar.coe (26673) : ""), ref LoggingEmail, 1, false, true);
                    FieldList.Add (EmailToNote);
                }
                else
                {
                    EmailToNote.master.m_iValue = 0;
                }
                if (EmailToJournal == null)
                {
                    EmailToJournal = new MxBoolean (ar.coe (26685), (populateFieldLabels ? ar.coe (26685) : ""), ref LoggingEmail, 2, false, true);
                    FieldList.Add (EmailToJournal);
                }
                else
                {
                    EmailToJournal.master.m_iValue = 0;
                }
                // SaveEmailToDocuments is a master like the Logging ones. It is shared by
                // DefaultSaveEmailToDocuments with 1 and DefaultSaveEmailBodyToNote with 2.
                if (SaveEmailToDocuments == null)
                {
                    SaveEmailToDocuments = new MxBitMaster (0);
                }
                else
                {
                    SaveEmailToDocuments.m_iValue = 0;
                }
                if (DefaultSaveEmailToDocuments == null)
                {
                    DefaultSaveEmailToDocuments = new MxBoolean (ar.coe (28620), (populateFieldLabels ? ar.coe (28620) : ""), ref SaveEmailToDocuments, 1, false, true);
                    FieldList.Add (DefaultSaveEmailToDocuments);
                }
                else
                {
                    DefaultSaveEmailToDocuments.master.m_iValue = 0;
                }
                if (DefaultSaveEmailBodyToNote == null)
                {
                    DefaultSaveEmailBodyToNote = new MxBoolean (ar.coe (28648), (populateFieldLabels ? ar.coe (28648) : ""), ref SaveEmailToDocuments, 2, false, true);
                    FieldList.Add (DefaultSaveEmailBodyToNote);
                }
                else
                {
                    DefaultSaveEmailBodyToNote.master.m_iValue = 0;
                }
                // LoggingDocuments is cleared here but receives 2 at the end of Reset, unlike the
                // 1 that most masters get.
                if (LoggingDocuments == null)
                {
                    LoggingDocuments = new MxBitMaster (0);
                }
                else
                {
                    LoggingDocuments.m_iValue = 0;
                }
                if (DocumentsToNote == null)
                {
                    DocumentsToNote = new MxBoolean (ar.coe (28547), (populateFieldLabels ? ar.coe (28547) : ""), ref LoggingDocuments, 1, false, true);
                    FieldList.Add (DocumentsToNote);
                }
                else
                {
                    DocumentsToNote.master.m_iValue = 0;
                }
                if (DocumentsToJournal == null)
                {
                    DocumentsToJournal = new MxBoolean (ar.coe (28563), (populateFieldLabels ? ar.coe (28563) : ""), ref LoggingDocuments, 2, false, true);
                    FieldList.Add (DocumentsToJournal);
                }
                else
                {
                    DocumentsToJournal.master.m_iValue = 0;
                }
                // LoggingLetters takes LettersToNote and LettersToJournal and ends Reset at 1.
                if (LoggingLetters == null)
                {
                    LoggingLetters = new MxBitMaster (0);
                }
                else
                {
                    LoggingLetters.m_iValue = 0;
                }
                if (LettersToNote == null)
                {
                    LettersToNote = new MxBoolean (ar.coe (28582), (populateFieldLabels ? ar.coe (28582) : ""), ref LoggingLetters, 1, false, true);
                    FieldList.Add (LettersToNote);
                }
                else
                {
                    LettersToNote.master.m_iValue = 0;
                }
                if (LettersToJournal == null)
                {
                    LettersToJournal = new MxBoolean (ar.coe (28596), (populateFieldLabels ? ar.coe (28596) : ""), ref LoggingLetters, 2, false, true);
                    FieldList.Add (LettersToJournal);
                }
                else
                {
                    LettersToJournal.master.m_iValue = 0;
                }
                // The three task masters (scheduled, modified and completed) each follow the same
                // pattern with a note flag at 1 and a journal flag at 2, and each ends Reset at 1.
                if (LoggingScheduleTask == null)
                {
                    LoggingScheduleTask = new MxBitMaster (0);
                }
                else
                {
                    LoggingScheduleTask.m_iValue = 0;
                }
                if (ScheduleTaskToNote == null)
                {
                    ScheduleTaskToNote = new MxBoolean (ar.coe (28485), (populateFieldLabels ? ar.coe (28485) : ""), ref LoggingScheduleTask, 1, false, true);
                    FieldList.Add (ScheduleTaskToNote);
                }
                else
                {
                    ScheduleTaskToNote.master.m_iValue = 0;
                }
                if (ScheduleTaskToJournal == null)
                {
                    ScheduleTaskToJournal = new MxBoolean (ar.coe (28504), (populateFieldLabels ? ar.coe (28504) : ""), ref LoggingScheduleTask, 2, false, true);
                    FieldList.Add (ScheduleTaskToJournal);
                }
                else
                {
                    ScheduleTaskToJournal.master.m_iValue = 0;
                }
                if (LoggingModifiedTask == null)
                {
                    LoggingModifiedTask = new MxBitMaster (0);
                }
                else
                {
                    LoggingModifiedTask.m_iValue = 0;
                }
                if (ModifiedTaskToNote == null)
                {
                    ModifiedTaskToNote = new MxBoolean (ar.coe (28526), (populateFieldLabels ? ar.coe (28526) : ""), ref LoggingModifiedTask, 1, false, true);
                    FieldList.Add (ModifiedTaskToNote);
                }
                else
                {
                    ModifiedTaskToNote.master.m_iValue = 0;
                }
                if (ModifiedTaskToJournal == null)
                {
                    ModifiedTaskToJournal = new MxBoolean (ar.coe (28417), (populateFieldLabels ? ar.coe (28417) : ""), ref LoggingModifiedTask, 2, false, true);
                    FieldList.Add (ModifiedTaskToJournal);
                }
                else
                {
                    ModifiedTaskToJournal.master.m_iValue = 0;
                }
                if (LoggingCompleteTask == null)
                {
                    LoggingCompleteTask = new MxBitMaster (0);
                }
                else
                {
                    LoggingCompleteTask.m_iValue = 0;
                }
                if (CompleteTaskToNote == null)
                {
                    CompleteTaskToNote = new MxBoolean (ar.coe (28439), (populateFieldLabels ? ar.coe (28439) : ""), ref LoggingCompleteTask, 1, false, true);
                    FieldList.Add (CompleteTaskToNote);
                }
                else
                {
                    CompleteTaskToNote.master.m_iValue = 0;
                }
                if (CompleteTaskToJournal == null)
                {
                    CompleteTaskToJournal = new MxBoolean (ar.coe (28458), (populateFieldLabels ? ar.coe (28458) : ""), ref LoggingCompleteTask, 2, false, true);
                    FieldList.Add (CompleteTaskToJournal);
                }
                else
                {
                    CompleteTaskToJournal.master.m_iValue = 0;
                }
                // LoggingOpportunities, LoggingLabels, LoggingEnvelopes and LoggingTimers below
                // follow the same create-or-zero pattern, and each ends Reset at 1.
                if (LoggingOpportunities == null)
                {
                    LoggingOpportunities = new MxBitMaster (0);
                }
                else
                {
                    LoggingOpportunities.m_iValue = 0;
                }
                if (OpportunitiesToNote == null)
                {
                    OpportunitiesToNote = new MxBoolean (ar.coe (28352), (populateFieldLabels ? ar.coe (28352) : ""), ref LoggingOpportunities, 1, false, true);
                    FieldList.Add (OpportunitiesToNote);
                }
                else
                {
                    OpportunitiesToNote.master.m_iValue = 0;
                }
                if (OpportunitiesToJournal == null)
                {
                    OpportunitiesToJournal = new MxBoolean (ar.coe (28372), (populateFieldLabels ? ar.coe (28372) : ""), ref LoggingOpportunities, 2, false, true);
                    FieldList.Add (OpportunitiesToJournal);
                }
                else
                {
                    OpportunitiesToJournal.master.m_iValue = 0;
                }
                if (LoggingLabels == null)
                {
                    LoggingLabels = new MxBitMaster (0);
                }
                else
                {
                    LoggingLabels.m_iValue = 0;
                }
                if (LabelsToNote == null)
                {
                    LabelsToNote = new MxBoolean (ar.coe (28395), (populateFieldLabels ? ar.coe (28395) : ""), ref LoggingLabels, 1, false, true);
                    FieldList.Add (LabelsToNote);
                }
                else
                {
                    LabelsToNote.master.m_iValue = 0;
                }
                if (LabelsToJournal == null)
                {
                    LabelsToJournal = new MxBoolean (ar.coe (28408), (populateFieldLabels ? ar.coe (28408) : ""), ref LoggingLabels, 2, false, true);
                    FieldList.Add (LabelsToJournal);
                }
                else
                {
                    LabelsToJournal.master.m_iValue = 0;
                }
                if (LoggingEnvelopes == null)
                {
                    LoggingEnvelopes = new MxBitMaster (0);
                }
                else
                {
                    LoggingEnvelopes.m_iValue = 0;
                }
                if (EnvelopesToNote == null)
                {
                    EnvelopesToNote = new MxBoolean (ar.coe (28296), (populateFieldLabels ? ar.coe (28296) : ""), ref LoggingEnvelopes, 1, false, true);
                    FieldList.Add (EnvelopesToNote);
                }
                else
                {
                    EnvelopesToNote.master.m_iValue = 0;
                }
                if (EnvelopesToJournal == null)
                {
                    EnvelopesToJournal = new MxBoolean (ar.coe (28312), (populateFieldLabels ? ar.coe (28312) : ""), ref LoggingEnvelopes, 2, false, true);
                    FieldList.Add (EnvelopesToJournal);
                }
                else
                {
                    EnvelopesToJournal.master.m_iValue = 0;
                }
                if (LoggingTimers == null)
                {
                    LoggingTimers = new MxBitMaster (0);
                }
                else
                {
                    LoggingTimers.m_iValue = 0;
                }
                if (TimersToNote == null)
                {
                    TimersToNote = new MxBoolean (ar.coe (28331), (populateFieldLabels ? ar.coe (28331) : ""), ref LoggingTimers, 1, false, true);
                    FieldList.Add (TimersToNote);
                }
                else
                {
                    TimersToNote.master.m_iValue = 0;
                }
                if (TimersToJournal == null)
                {
                    TimersToJournal = new MxBoolean (ar.coe (28344), (populateFieldLabels ? ar.coe (28344) : ""), ref LoggingTimers, 2, false, true);
                    FieldList.Add (TimersToJournal);
                }
                else
                {
                    TimersToJournal.master.m_iValue = 0;
                }
                // The campaign journal flag is named CampaignsJournal, without "To", and passes 2
                // on LoggingCampaigns.
                if (LoggingCampaigns == null)
                {
                    LoggingCampaigns = new MxBitMaster (0);
                }
                else
                {
                    LoggingCampaigns.m_iValue = 0;
                }
                if (CampaignsToNote == null)
                {
                    CampaignsToNote = new MxBoolean (ar.coe (28232), (populateFieldLabels ? ar.coe (28232) : ""), ref LoggingCampaigns, 1, false, true);
                    FieldList.Add (CampaignsToNote);
                }
                else
                {
                    CampaignsToNote.master.m_iValue = 0;
                }
                if (CampaignsJournal == null)
                {
                    CampaignsJournal = new MxBoolean (ar.coe (28248), (populateFieldLabels ? ar.coe (28248) : ""), ref LoggingCampaigns, 2, false, true);
                    FieldList.Add (CampaignsJournal);
                }
                else
                {
                    CampaignsJournal.master.m_iValue = 0;
                }
                // LoggingPhoneCalls takes PhoneCallsToNoteAndPhoneLog with 1 and
                // PhoneCallsToJournal with 2.
                if (LoggingPhoneCalls == null)
                {
                    LoggingPhoneCalls = new MxBitMaster (0);
                }
                else
                {
                    LoggingPhoneCalls.m_iValue = 0;
                }
                if (PhoneCallsToNoteAndPhoneLog == null)
                {
                    PhoneCallsToNoteAndPhoneLog = new MxBoolean (ar.coe (28265), (populateFieldLabels ? ar.coe (28265) : ""), ref LoggingPhoneCalls, 1, false, true);
                    FieldList.Add (PhoneCallsToNoteAndPhoneLog);
                }
                else
                {
                    PhoneCallsToNoteAndPhoneLog.master.m_iValue = 0;
                }
                if (PhoneCallsToJournal == null)
                {
                    PhoneCallsToJournal = new MxBoolean (ar.coe (28165), (populateFieldLabels ? ar.coe (28165) : ""), ref LoggingPhoneCalls, 2, false, true);
                    FieldList.Add (PhoneCallsToJournal);
                }
                else
                {
                    PhoneCallsToJournal.master.m_iValue = 0;
                }
                // PhoneCallsViewResult is the only master with a single flag, ViewResultOnHangUp,
                // which passes 1.
                if (PhoneCallsViewResult == null)
                {
                    PhoneCallsViewResult = new MxBitMaster (0);
                }
                else
                {
                    PhoneCallsViewResult.m_iValue = 0;
                }
                if (ViewResultOnHangUp == null)
                {
                    ViewResultOnHangUp = new MxBoolean (ar.coe (28185), (populateFieldLabels ? ar.coe (28185) : ""), ref PhoneCallsViewResult, 1, false, true);
                    FieldList.Add (ViewResultOnHangUp);
                }
                else
                {
                    ViewResultOnHangUp.master.m_iValue = 0;
                }
                // The defaults run after every object exists, so they replace the zeros set above
                // whichever branch ran. Most masters end at 1, LoggingDocuments ends at 2 and
                // PhoneCallsViewResult ends at 1.
                LoggingCSCase.m_iValue = 1;
                LoggingEmail.m_iValue = 1;
                // SaveEmailToDocuments is set to 0 here and to 3 at the end of this block. The
                // later assignment wins, so its default after Reset is 3.
                SaveEmailToDocuments.m_iValue = 0;
                LoggingDocuments.m_iValue = 2;
                LoggingLetters.m_iValue = 1;
                LoggingScheduleTask.m_iValue = 1;
                LoggingModifiedTask.m_iValue = 1;
                LoggingCompleteTask.m_iValue = 1;
                LoggingOpportunities.m_iValue = 1;
                LoggingLabels.m_iValue = 1;
                LoggingEnvelopes.m_iValue = 1;
                LoggingTimers.m_iValue = 1;
                LoggingCampaigns.m_iValue = 1;
                LoggingPhoneCalls.m_iValue = 1;
                PhoneCallsViewResult.m_iValue = 1;
                SaveEmailToDocuments.m_iValue = 3;
            }

            /// <summary>
            /// Copies the stored user settings into the masters, one integer per activity kind. It
            /// requires Reset to have run first; otherwise the masters are null and the first
            /// assignment throws. The raw integers are taken as they are, so flags reflect whatever
            /// bits the store holds.
            /// </summary>
            internal void Load (BridaTix.IUsers users)
            {
                // Each master takes one column as a whole integer, and no single flag is set on
                // its own here. The stored value replaces the default from Reset; for example, a
                // stored 0 turns LoggingCSCase from 1 to 0.
                LoggingCSCase.m_iValue = users.Log_CSCases;
                LoggingEmail.m_iValue = users.Log_Emails;
                // The stored integer replaces the 3 that Reset left in SaveEmailToDocuments; a
                // stored 1 leaves the master at 1.
                SaveEmailToDocuments.m_iValue = users.Save_Email_To_Documents;
                // Log_Documents likewise replaces the default of 2 from Reset.
                LoggingDocuments.m_iValue = users.Log_Documents;
                LoggingLetters.m_iValue = users.Log_Letters;
                LoggingScheduleTask.m_iValue = users.Log_Scheduled_Tasks;
                LoggingModifiedTask.m_iValue = users.Log_Modified_Tasks;
                // LoggingCompleteTask reads Log_Tasks, and Save writes the same column, so the
                // pair stays matched across a round trip.
                LoggingCompleteTask.m_iValue = users.Log_Tasks;
                LoggingOpportunities.m_iValue = users.LogOpportunityToClient;
                LoggingLabels.m_iValue = users.Log_Labels;
                LoggingEnvelopes.m_iValue = users.Log_Envelopes;
                // LoggingTimers reads Log_Time, LoggingPhoneCalls reads Call_Time and
                // PhoneCallsViewResult reads Auto_Result_Dial. These master and column names do
                // not match, so keep them in step with Save when editing.
                LoggingTimers.m_iValue = users.Log_Time;
                LoggingCampaigns.m_iValue = users.Log_Campaign_To_Client;
                LoggingPhoneCalls.m_iValue = users.Call_Time;
                PhoneCallsViewResult.m_iValue = users.Auto_Result_Dial;
            }

            /// <summary>
            /// Writes the settings back to the user store. Each column is assigned only when FieldPublicEqual
            /// reports a difference, so unchanged columns are not touched. The changed flag is
            /// passed through every comparison, so it ends up reflecting whether any column
            /// differed. The caller must initialise changed before the call. The column mapping
            /// must match ls exactly, or a round trip will move values between columns. Here
            /// letters are compared before documents, the reverse of ls; each pair is independent,
            /// so the order has no effect.
            /// </summary>
            internal void Save (BridaTix.IUsers users, ref bool changed)
            {
                // Every call uses the same argument order: the stored column first, then the
                // master's integer, then the shared changed variable.
                if (FieldPublicEqual (users.Log_CSCases, LoggingCSCase.m_iValue, ref changed))
                {
                    // The whole integer is written back in one assignment, not flag by flag.
                    users.Log_CSCases = LoggingCSCase.m_iValue;
                }
                if (FieldPublicEqual (users.Log_Emails, LoggingEmail.m_iValue, ref changed))
                {
                    users.Log_Emails = LoggingEmail.m_iValue;
                }
                // Save_Email_To_Documents is compared like the logging columns. After a Reset with
                // no Load, its master holds 3.
                if (FieldPublicEqual (users.Save_Email_To_Documents, SaveEmailToDocuments.m_iValue, ref changed))
                {
                    users.Save_Email_To_Documents = SaveEmailToDocuments.m_iValue;
                }
                if (FieldPublicEqual (users.Log_Letters, LoggingLetters.m_iValue, ref changed))
                {
                    users.Log_Letters = LoggingLetters.m_iValue;
                }
                if (FieldPublicEqual (users.Log_Documents, LoggingDocuments.m_iValue, ref changed))
                {
                    users.Log_Documents = LoggingDocuments.m_iValue;
                }
                if (FieldPublicEqual (users.Log_Scheduled_Tasks, LoggingScheduleTask.m_iValue, ref changed))
                {
                    users.Log_Scheduled_Tasks = LoggingScheduleTask.m_iValue;
                }
                if (FieldPublicEqual (users.Log_Modified_Tasks, LoggingModifiedTask.m_iValue, ref changed))
                {
                    users.Log_Modified_Tasks = LoggingModifiedTask.m_iValue;
                }
                // Log_Tasks is written from LoggingCompleteTask, the same pair Load reads, so a
                // round trip stays on one column.
                if (FieldPublicEqual (users.Log_Tasks, LoggingCompleteTask.m_iValue, ref changed))
                {
                    users.Log_Tasks = LoggingCompleteTask.m_iValue;
                }
                if (FieldPublicEqual (users.LogOpportunityToClient, LoggingOpportunities.m_iValue, ref changed))
                {
                    users.LogOpportunityToClient = LoggingOpportunities.m_iValue;
                }
                if (FieldPublicEqual (users.Log_Labels, LoggingLabels.m_iValue, ref changed))
                {
                    users.Log_Labels = LoggingLabels.m_iValue;
                }
                if (FieldPublicEqual (users.Log_Envelopes, LoggingEnvelopes.m_iValue, ref changed))
                {
                    users.Log_Envelopes = LoggingEnvelopes.m_iValue;
                }
                // Log_Time is written from LoggingTimers, matching Load.
                if (FieldPublicEqual (users.Log_Time, LoggingTimers.m_iValue, ref changed))
                {
                    users.Log_Time = LoggingTimers.m_iValue;
                }
                if (FieldPublicEqual (users.Log_Campaign_To_Client, LoggingCampaigns.m_iValue, ref changed))
                {
                    users.Log_Campaign_To_Client = LoggingCampaigns.m_iValue;
                }
                // Call_Time receives LoggingPhoneCalls and Auto_Result_Dial receives
                // PhoneCallsViewResult, matching the pairs in Load.
                if (FieldPublicEqual (users.Call_Time, LoggingPhoneCalls.m_iValue, ref changed))
                {
                    users.Call_Time = LoggingPhoneCalls.m_iValue;
                }
                if (FieldPublicEqual (users.Auto_Result_Dial, PhoneCallsViewResult.m_iValue, ref changed))
                {
                    users.Auto_Result_Dial = PhoneCallsViewResult.m_iValue;
                }
            }

            /// <summary>
            /// Ignores sKey and changes nothing; Reset is the method that clears this class.
            /// </summary>
            public override void ResetKey (string sKey)
            {
            }

            /// <summary>
            /// On the disposing path, base.Dispose(true) sits in a finally block, so it runs even
            /// if the try block throws.
            /// </summary>
            [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
            protected override void Dispose (bool disposing)
            {
                if (disposing)
                {
                    try
                    {
                    }
                    finally
                    {
                        base.Dispose (true);
                    }
                }
                else
                {
                    // With disposing false, the call goes straight to base.Dispose(false) with no
                    // try/finally around it.
                    base.Dispose (false);
                }
            }
        }
    }
}
