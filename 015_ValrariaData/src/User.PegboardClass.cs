/*
 * Holds a user's pegboard status fields and moves two of them to and from a BridaTix IUsers
 * record. Reset creates the six fields on first use, registers each once in FieldList and clears
 * them on later calls. It then binds StatusOverride to the pegboard status option list. Load fills
 * StatusOverride and OutDescription from the record and blanks the four Found fields. Save writes
 * back only the first two, so the Found fields never reach the record.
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
        /// Serializable pegboard group: two fields mirror record properties, and four Found fields
        /// exist only in memory.
        /// </summary>
        [Serializable]
        public class PegboardClass : MxAbObject
        {
            #region Declarations
            public MxInteger StatusOverride;
            public MxString OutDescription;
            /// <summary>
            /// The Found fields are never read from the record, and each Load blanks them.
            /// </summary>
            public MxInteger FoundCurrentIcon;
            public MxString FoundCurrentRemarks;
            public MxString FoundCurrentName;
            public MxString FoundCurrentAddressBookEntry;
            #endregion

            #region Constructors
            public PegboardClass() { }
            #endregion

            #region Private methods

            private void Initialize() { }

            #endregion

            #region Internal methods

            /// <summary>
            /// Because of the null checks, the first call creates and adds each field, and later
            /// calls only set integers to 0 and strings to an empty string without adding to
            /// FieldList again.
            /// </summary>
            internal void Reset()
            {
                if (StatusOverride == null)
                {
                    // The readable label is kept only when populateFieldLabels is true, while the
                    // first argument is passed in every case.
                    StatusOverride = new MxInteger("FIELD_LABEL 1", (populateFieldLabels ? "User's PegBoard override status" : ""), 0, 2, true);
                    FieldList.Add(StatusOverride);
                }
                else
                    StatusOverride.m_iValue = 0;

                if (OutDescription == null)
                {
                    OutDescription = new MxString("FIELD_LABEL 2", (populateFieldLabels ? "Out description" : ""), 0, 79, true);
                    FieldList.Add(OutDescription);
                }
                else
                    OutDescription.m_sValue = "";

                if (FoundCurrentIcon == null)
                {
                    FoundCurrentIcon = new MxInteger("FIELD_LABEL 3", (populateFieldLabels ? "Current icon (index) for item user is in" : ""), 0, 15, false);
                    FieldList.Add(FoundCurrentIcon);
                }
                else
                    FoundCurrentIcon.m_iValue = 0;

                if (FoundCurrentRemarks == null)
                {
                    FoundCurrentRemarks = new MxString("FIELD_LABEL 4", (populateFieldLabels ? "Pegboard item full name" : ""), 0, 500, false);
                    FieldList.Add(FoundCurrentRemarks);
                }
                else
                    FoundCurrentRemarks.m_sValue = "";

                if (FoundCurrentName == null)
                {
                    FoundCurrentName = new MxString("FIELD_LABEL 5", (populateFieldLabels ? "Whatever item text user is in" : ""), 0, 500, false);
                    FieldList.Add(FoundCurrentName);
                }
                else
                    FoundCurrentName.m_sValue = "";

                if (FoundCurrentAddressBookEntry == null)
                {
                    FoundCurrentAddressBookEntry = new MxString("FIELD_LABEL 6", (populateFieldLabels ? "Whatever address book entry the user is with" : ""), 0, 500, false);
                    FieldList.Add(FoundCurrentAddressBookEntry);
                }
                else
                    FoundCurrentAddressBookEntry.m_sValue = "";

                // The option-list binding runs after all the if blocks on every call, so
                // StatusOverride is linked to the list whether it was just created or reused, and
                // it is marked exclusive.
                int infosetListID = Convert.ToInt32(OptionListID.OPTIONLIST_USER_PEGBOARD_STATUS_OVERRIDE);
                StatusOverride.m_iOptionListId = infosetListID;
                StatusOverride.m_bOptionListExclusive = true;
            }

            /// <summary>
            /// Requires Reset to have run first, since every field is dereferenced.
            /// </summary>
            internal void Load(BridaTix.IUsers db)
            {
                StatusOverride.m_iValue = db.PegBoard_Out_Override;
                OutDescription.m_sValue = db.PegBoard_Text;
                // The Found fields are cleared rather than loaded, which drops anything left in
                // them from earlier use.
                FoundCurrentIcon.m_iValue = 0;
                FoundCurrentRemarks.m_sValue = "";
                FoundCurrentName.m_sValue = "";
                FoundCurrentAddressBookEntry.m_sValue = "";
            }

            /// <summary>
            /// Only the override status and its text are compared and written, so changes to the
            /// four Found fields never reach the record.
            /// </summary>
            internal void Save(IUsers db, ref bool anyChanged)
            {
                if(FieldPublicEqual(db.PegBoard_Out_Override, StatusOverride.m_iValue, ref anyChanged))
                    db.PegBoard_Out_Override = StatusOverride.m_iValue;

                // OutDescription is compared and stored as the raw string, without the encoding
                // that the calendar user-name settings go through.
                if (FieldPublicEqual(db.PegBoard_Text, OutDescription.m_sValue, ref anyChanged))
                    db.PegBoard_Text = OutDescription.m_sValue;
            }

            #endregion
            #region protected methods
            /// <summary>
            /// An empty ResetKey override, so calling it leaves the pegboard fields untouched.
            /// </summary>
            public override void ResetKey(string sKey) { }

            /// <summary>
            /// As in the other groups, the disposing flag goes unchanged to the base class on both
            /// paths.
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
