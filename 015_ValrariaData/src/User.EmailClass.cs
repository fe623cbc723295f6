/*
 * Keeps a user's email preferences in memory and moves them to and from a BridaTix IUsers record.
 * Reset must run first: on its first call it creates each field and adds it once to FieldList, and
 * on later calls it zeroes the existing objects. Each checkbox-style MxBoolean is built over an
 * MxBitMaster passed by ref. Load and Save work on those masters' integers and on the standalone
 * AutoSaveMinutes integer. Save writes back the same five properties that Load reads, each only
 * where FieldPublicEqual returns true.
 */
namespace Valraria.Data
{
    #region Using directives
    using BridaTix;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    #endregion

    public partial class User
    {
        /// <summary>
        /// Each internal MxBitMaster holds the integer kept on the record, and the public MxBoolean
        /// declared after it is the field that Reset registers in FieldList.
        /// </summary>
        [Serializable]
        public class EmailClass : MxAbObject
        {
            #region Declarations
            internal MxBitMaster EmailUnreadBlue;
            public MxBoolean ShowUnreadEmailInBlue;
            internal MxBitMaster EmailDefaultCompose;
            public MxBoolean ComposeMessagesInHtml;
            internal MxBitMaster EmailDelAfterSave;
            public MxBoolean DeleteMessageAfterSaveToDocument;
            internal MxBitMaster EmailAutoSave;
            public MxBoolean AutoSave;
            /// <summary>
            /// Unlike the four checkbox settings, the auto-save interval is a standalone integer
            /// field with no master.
            /// </summary>
            public MxInteger AutoSaveMinutes;
            #endregion

            #region Constructors
            /// <summary>
            /// The constructor assigns nothing, so every field stays null until Reset runs; Load
            /// and Save dereference them without checks.
            /// </summary>
            public EmailClass() { }
            #endregion

            #region Private methods

            private void Initialize() { }

            #endregion

            #region Internal methods

            /// <summary>
            /// Each field is created only while it is null, so a second Reset adds nothing more to
            /// FieldList and just sets the values back to 0.
            /// </summary>
            internal void Reset()
            {
                if (EmailUnreadBlue == null)
                {
                    EmailUnreadBlue = new MxBitMaster(0);
                }
                else
                    EmailUnreadBlue.m_iValue = 0;

                // On a repeat call the boolean's master value is zeroed, in addition to the
                // EmailUnreadBlue reset just above.
                if (ShowUnreadEmailInBlue == null)
                {
                    // The master is passed by ref. The display label is filled only when
                    // populateFieldLabels is set; otherwise the label is an empty string.
                    ShowUnreadEmailInBlue = new MxBoolean("Show unread email in blue", (populateFieldLabels ? "Show unread email in blue" : ""), ref EmailUnreadBlue, 1, false, true);
                    FieldList.Add(ShowUnreadEmailInBlue);
                }
                else
                    ShowUnreadEmailInBlue.master.m_iValue = 0;

                if (EmailDefaultCompose == null)
                {
                    EmailDefaultCompose = new MxBitMaster(0);
                }
                else
                    EmailDefaultCompose.m_iValue = 0;


                if (ComposeMessagesInHtml == null)
                {
                    ComposeMessagesInHtml = new MxBoolean("Compose messages in HTML", (populateFieldLabels ? "Compose messages in HTML" : ""), ref EmailDefaultCompose, 1, false, true);
                    FieldList.Add(ComposeMessagesInHtml);
                }
                else
                    ComposeMessagesInHtml.master.m_iValue = 0;

                if (EmailDelAfterSave == null)
                {
                    EmailDelAfterSave = new MxBitMaster(0);
                }
                else
                    EmailDelAfterSave.m_iValue = 0;

                if (DeleteMessageAfterSaveToDocument == null)
                {
                    DeleteMessageAfterSaveToDocument = new MxBoolean("Delete messages after saving to document", (populateFieldLabels ? "Delete messages after saving to document" : ""), ref EmailDelAfterSave, 1, false, true);
                    FieldList.Add(DeleteMessageAfterSaveToDocument);
                }
                else
                    DeleteMessageAfterSaveToDocument.master.m_iValue = 0;

                if (EmailAutoSave == null)
                {
                    EmailAutoSave = new MxBitMaster(0);
                }
                else
                    EmailAutoSave.m_iValue = 0;

                if (AutoSave == null)
                {
                    AutoSave = new MxBoolean("Auto save (recommended)", (populateFieldLabels ? "Auto save (recommended)" : ""), ref EmailAutoSave, 1, false, true);
                    FieldList.Add(AutoSave);
                }
                else
                    AutoSave.master.m_iValue = 0;

                if (AutoSaveMinutes == null)
                {
                    // The interval field follows the same label rule but is built from an id
                    // string and two integers, with no master.
                    AutoSaveMinutes = new MxInteger("FIELD_LABEL 5", (populateFieldLabels ? "Auto save interval (minutes)" : ""), 0, 500, true);
                    FieldList.Add(AutoSaveMinutes);
                }
                else
                    AutoSaveMinutes.m_iValue = 0;

                // After all fields are reset, unread mail in blue defaults to on, so a fresh group
                // shows it checked until Load loads the record.
                EmailUnreadBlue.m_iValue = 1;
            }

            /// <summary>
            /// The five record integers go straight into the masters and AutoSaveMinutes with no
            /// range check, so a master can end up holding any integer the record stores.
            /// </summary>
            internal void Load(BridaTix.IUsers db)
            {
                EmailUnreadBlue.m_iValue = db.Email_Unread_Blue;
                int iEmailDefaultCompose = db.Email_Default_Compose;
                EmailDefaultCompose.m_iValue = iEmailDefaultCompose;
                int tmpEmailDelAfterSave = db.Email_Del_After_Save;
                EmailDelAfterSave.m_iValue = tmpEmailDelAfterSave;
                int tmpEmailAutoSave = db.Email_Auto_Save;
                EmailAutoSave.m_iValue = tmpEmailAutoSave;
                int tmpAutoSaveMinutes = db.Email_Auto_Save_Minutes;
                AutoSaveMinutes.m_iValue = tmpAutoSaveMinutes;
            }

            /// <summary>
            /// Each comparison passes the record value first and the field value second, the same
            /// order the other groups' Save methods use.
            /// </summary>
            internal void Save(BridaTix.IUsers db, ref bool anyChanged)
            {
                if (FieldPublicEqual(db.Email_Unread_Blue, EmailUnreadBlue.m_iValue, ref anyChanged))
                    db.Email_Unread_Blue = EmailUnreadBlue.m_iValue;

                if (FieldPublicEqual(db.Email_Default_Compose, EmailDefaultCompose.m_iValue, ref anyChanged))
                    db.Email_Default_Compose = EmailDefaultCompose.m_iValue;

                if (FieldPublicEqual(db.Email_Del_After_Save, EmailDelAfterSave.m_iValue, ref anyChanged))
                    db.Email_Del_After_Save = EmailDelAfterSave.m_iValue;

                if (FieldPublicEqual(db.Email_Auto_Save, EmailAutoSave.m_iValue, ref anyChanged))
                    db.Email_Auto_Save = EmailAutoSave.m_iValue;

                if (FieldPublicEqual(db.Email_Auto_Save_Minutes, AutoSaveMinutes.m_iValue, ref anyChanged))
                    db.Email_Auto_Save_Minutes = AutoSaveMinutes.m_iValue;

            }
            #endregion
            #region protected methods
            /// <summary>
            /// ResetKey has an empty body here too, so it leaves every email field as it is.
            /// </summary>
            public override void ResetKey(string sKey) { }

            /// <summary>
            /// The disposing flag is passed straight to the base class on both paths, and nothing
            /// of this class's own is released first.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
            {
                if (disposing)
                    try
                    {
                    }
                    finally
                    {
                        base.Dispose(disposing: true);
                    }
                else
                    base.Dispose(disposing: false);
            }
            #endregion
        }
    }
}
