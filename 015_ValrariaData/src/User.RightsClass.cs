/*
 * Brings a user's rights object to a known default state. Rights are held as integer bit patterns
 * in MxBitMaster objects, and each named MxBoolean flag is built with a reference to one of those
 * masters and its own bit value within it. On the first call every master and flag is created, and
 * each flag is added to FieldList exactly once. On later calls the existing objects are kept and
 * only their values are cleared. A closing block then writes a fixed default pattern into most
 * masters, and that pattern decides which flags start out set.
 */
using Valraria.SharedUtilities;

namespace Valraria.Data
{
    public partial class User : AppMember
    {
        public partial class RightsClass : MxAbObject
        {
            /// <summary>
            /// Can be called repeatedly. The first call builds every master and flag. A later call
            /// builds nothing new: it zeroes values and then reapplies the same defaults, so any
            /// rights loaded in between are replaced. Until this has run once, the flag and master
            /// fields it tests against null may still be null.
            /// </summary>
            internal void Reset()
            {
                //===== Appointment rights =====
                if (ApptRights == null)
                {
                    // A new master starts at 0, the same value the else branch writes into an
                    // existing one, so both paths leave ApptRights at 0.
                    ApptRights = new MxBitMaster(0);
                }
                else
                    ApptRights.m_iValue = 0;

                // RightsClient is the master that the appointment-entry flags below bind to. It
                // has to exist before the first of them is built, because each constructor
                // receives it by ref. Its final default is 15.
                if (RightsClient == null)
                {
                    // Creating the master here, ahead of the flag blocks, ensures that the ref
                    // argument passed to every constructor below refers to a real object.
                    RightsClient = new MxBitMaster(0);
                }
                else
                    RightsClient.m_iValue = 0;

                // Read once and reused for every flag built on this call. A flag that already
                // exists keeps whatever label it was built with, so changing populateFieldLabels
                // has no effect on flags created by an earlier Reset. When the value is false, the
                // second label argument is an empty string.
                bool showLabels = populateFieldLabels;

                // Scratch variable reused for each appointment flag. The lasting reference is the
                // field each new flag is assigned to, not this local.
                MxBoolean ApptRightsBool;
                // Every flag block follows the same rule: if the field is null, build the flag,
                // store it and add it to FieldList; otherwise only clear its master. Add runs only
                // on the creation path, so calling Reset again never puts the same flag into
                // FieldList twice.
                if (AbEntryRead == null)
                {
                    // The constructor takes the resource text twice (once as the label and, when
                    // showLabels is on, once more as the second argument), the master by ref, and
                    // this flag's bit value, here 1. The two trailing booleans vary between flags
                    // in this method and are passed through unchanged.
                    ApptRightsBool = new MxBoolean(
                        ar.coe(24003),
                        (showLabels) ? ar.coe(24003) : "",
                        ref RightsClient,
                        1, false, true
                    );
                    // The field is assigned before FieldList.Add, so both hold the same new
                    // instance.
                    AbEntryRead = ApptRightsBool;
                    FieldList.Add(ApptRightsBool);
                }
                else AbEntryRead.master.m_iValue = 0;

                // Bound to bit 2 of RightsClient. The closing default of 15 (1+2+4+8) sets this
                // bit.
                if (AbEntryInsert == null)
                {
                    // Same argument pattern as the bit 1 flag above, with only the resource key
                    // and the bit value changed.
                    ApptRightsBool = new MxBoolean(
                        ar.coe(24015),
                        (showLabels) ? ar.coe(24015) : "",
                        ref RightsClient,
                        2, false, true
                    );
                    AbEntryInsert = ApptRightsBool;
                    FieldList.Add(ApptRightsBool);
                }
                else AbEntryInsert.master.m_iValue = 0;

                // Bound to bit 4 of RightsClient, which is also covered by the default of 15.
                if (AbEntryModify == null)
                {
                    ApptRightsBool = new MxBoolean(
                        ar.coe(24029),
                        (showLabels) ? ar.coe(24029) : "",
                        ref RightsClient,
                        4, false, true
                    );
                    AbEntryModify = ApptRightsBool;
                    FieldList.Add(ApptRightsBool);
                }
                else AbEntryModify.master.m_iValue = 0;

                // Bound to bit 8. The four entry flags occupy bits 1, 2, 4 and 8, so the default
                // of 15 sets all of them and nothing above bit 8.
                if (AbEntryDelete == null)
                {
                    ApptRightsBool = new MxBoolean(
                        ar.coe(24043),
                        (showLabels) ? ar.coe(24043) : "",
                        ref RightsClient,
                        8, false, true
                    );
                    AbEntryDelete = ApptRightsBool;
                    FieldList.Add(ApptRightsBool);
                }
                else AbEntryDelete.master.m_iValue = 0;

                // Bound to bit 256, and passes true as the fifth argument, unlike the four flags
                // before it. No flag on RightsClient uses bits 16 through 128. The default of 15
                // leaves bit 256 clear.
                if (AllowPrivateEntries == null)
                {
                    ApptRightsBool = new MxBoolean(
                        ar.coe(24057),
                        (showLabels) ? ar.coe(24057) : "",
                        ref RightsClient,
                        256, true, true
                    );
                    AllowPrivateEntries = ApptRightsBool;
                    FieldList.Add(ApptRightsBool);
                }
                else AllowPrivateEntries.master.m_iValue = 0;

                // Bound to bit 512 and back to false for the fifth argument. This bit is not part
                // of 15, so it starts clear.
                if (AllowModifyOtherUsersPrivateEntries == null)
                {
                    ApptRightsBool = new MxBoolean(
                        ar.coe(23949),
                        (showLabels) ? ar.coe(23949) : "",
                        ref RightsClient,
                        512, false, true
                    );
                    AllowModifyOtherUsersPrivateEntries = ApptRightsBool;
                    FieldList.Add(ApptRightsBool);
                }
                else AllowModifyOtherUsersPrivateEntries.master.m_iValue = 0;

                // Bound to bit 2048. It is built before the 1024 flag below, so FieldList order
                // follows the order of this code, not bit order.
                if (SalesManager == null)
                {
                    ApptRightsBool = new MxBoolean(
                        ar.coe(23985),
                        (showLabels) ? ar.coe(23985) : "",
                        ref RightsClient,
                        2048, false, true
                    );
                    SalesManager = ApptRightsBool;
                    FieldList.Add(ApptRightsBool);
                }
                else SalesManager.master.m_iValue = 0;

                // Bound to bit 1024, just below the sales-manager bit. Under the default of 15
                // both stay clear.
                if (SalesRepresentative == null)
                {
                    ApptRightsBool = new MxBoolean(
                        ar.coe(23998),
                        (showLabels) ? ar.coe(23998) : "",
                        ref RightsClient,
                        1024, false, true
                    );
                    SalesRepresentative = ApptRightsBool;
                    FieldList.Add(ApptRightsBool);
                }
                else SalesRepresentative.master.m_iValue = 0;

                // Bound to bit 4096, and like AllowPrivateEntries it passes true as the fifth
                // argument. It also stays clear under the default of 15.
                if (AllowPublicEntries == null)
                {
                    ApptRightsBool = new MxBoolean(
                        ar.coe(23890),
                        (showLabels) ? ar.coe(23890) : "",
                        ref RightsClient,
                        4096, true, true
                    );
                    AllowPublicEntries = ApptRightsBool;
                    FieldList.Add(ApptRightsBool);
                }
                else AllowPublicEntries.master.m_iValue = 0;

                // Bound to bit 8192, the highest bit used on RightsClient in this method. Every
                // flag at 256 or above starts clear after Reset.
                if (ModifyNoteProperties == null)
                {
                    ApptRightsBool = new MxBoolean(
                        ar.coe(23909),
                        (showLabels) ? ar.coe(23909) : "",
                        ref RightsClient,
                        8192, false, true
                    );
                    ModifyNoteProperties = ApptRightsBool;
                    FieldList.Add(ApptRightsBool);
                }
                else ModifyNoteProperties.master.m_iValue = 0;

                //== CONTACT RELATED SETTINGS ==
                if (RightsContact == null)
                {
                    // RightsContact gets no flag in this method, yet the closing block still gives
                    // it 15. Its bits are therefore set only as a raw pattern.
                    RightsContact = new MxBitMaster(0);
                }
                else
                    RightsContact.m_iValue = 0;

                // RightsDesc is the master for the four Udf flags below. It must exist before them
                // because it is passed by ref. Its default is 15.
                if (RightsDesc == null)
                {
                    RightsDesc = new MxBitMaster(0);
                }
                else
                    RightsDesc.m_iValue = 0;

                // Second scratch variable, used the same way as the appointment one. It only
                // shortens each block and carries nothing between blocks.
                MxBoolean RightsBool;
                // Bound to bit 1 of RightsDesc. With the default of 15, the Udf read, insert,
                // modify and delete bits 1, 2, 4 and 8 all start set.
                if (UdfRead == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23930),
                        (showLabels) ? ar.coe(23930) : "",
                        ref RightsDesc,
                        1, false, true
                    );
                    UdfRead = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { UdfRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsDesc.
                if (UdfInsert == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23810),
                        (showLabels) ? ar.coe(23810) : "",
                        ref RightsDesc,
                        2, false, true
                    );
                    UdfInsert = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { UdfInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsDesc.
                if (UdfModify == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23820),
                        (showLabels) ? ar.coe(23820) : "",
                        ref RightsDesc,
                        4, false, true
                    );
                    UdfModify = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { UdfModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsDesc, the last of its four flags.
                if (UdfDelete == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23830),
                        (showLabels) ? ar.coe(23830) : "",
                        ref RightsDesc,
                        8, false, true
                    );
                    UdfDelete = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { UdfDelete.master.m_iValue = 0; }

                // RightsDescSet is the master for the Setup Udf flags and the two table/key flags.
                // Its default is 527 = 512+8+4+2+1, so bit 256 is the only bound bit left clear.
                if (RightsDescSet == null)
                {
                    RightsDescSet = new MxBitMaster(0);
                }
                else
                    RightsDescSet.m_iValue = 0;

                // Bound to bit 1 of RightsDescSet, which 527 sets.
                if (SetupUdfRead == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23840),
                        (showLabels) ? ar.coe(23840) : "",
                        ref RightsDescSet,
                        1, false, true
                    );
                    SetupUdfRead = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { SetupUdfRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsDescSet. It is part of the low four bits that 527
                // includes.
                if (SetupUdfInsert == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23853),
                        (showLabels) ? ar.coe(23853) : "",
                        ref RightsDescSet,
                        2, false, true
                    );
                    SetupUdfInsert = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { SetupUdfInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsDescSet, also set by 527.
                if (SetupUdfModify == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23868),
                        (showLabels) ? ar.coe(23868) : "",
                        ref RightsDescSet,
                        4, false, true
                    );
                    SetupUdfModify = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { SetupUdfModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsDescSet, completing the four low bits set by 527.
                if (SetupUdfDelete == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23755),
                        (showLabels) ? ar.coe(23755) : "",
                        ref RightsDescSet,
                        8, false, true
                    );
                    SetupUdfDelete = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { SetupUdfDelete.master.m_iValue = 0; }

                // Bound to bit 256. 527 minus 512 leaves 15, which does not include 256, so this
                // flag starts clear.
                if (AllowModifySystemTables == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23770),
                        (showLabels) ? ar.coe(23770) : "",
                        ref RightsDescSet,
                        256, false, true
                    );
                    AllowModifySystemTables = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { AllowModifySystemTables.master.m_iValue = 0; }

                // Bound to bit 512, which is the high part of 527 and therefore starts set.
                if (AllowModifyKeyFields == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23794),
                        (showLabels) ? ar.coe(23794) : "",
                        ref RightsDescSet,
                        512, false, true
                    );
                    AllowModifyKeyFields = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { AllowModifyKeyFields.master.m_iValue = 0; }

                //== NOTE RELATED SETTINGS ==
                if (RightsNotes == null)
                {
                    // RightsNotes is the master for the four note flags below. Its default is 15,
                    // so all four start set.
                    RightsNotes = new MxBitMaster(0);
                }
                else
                    RightsNotes.m_iValue = 0;

                // Bound to bit 1 of RightsNotes.
                if (NoteRead == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23687),
                        (showLabels) ? ar.coe(23687) : "",
                        ref RightsNotes,
                        1, false, true
                    );
                    NoteRead = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { NoteRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsNotes.
                if (NoteInsert == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23696),
                        (showLabels) ? ar.coe(23696) : "",
                        ref RightsNotes,
                        2, false, true
                    );
                    NoteInsert = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { NoteInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsNotes.
                if (NoteModify == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23707),
                        (showLabels) ? ar.coe(23707) : "",
                        ref RightsNotes,
                        4, false, true
                    );
                    NoteModify = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { NoteModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsNotes. The default of 15 covers exactly bits 1 through
                // 8.
                if (NoteDelete == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23718),
                        (showLabels) ? ar.coe(23718) : "",
                        ref RightsNotes,
                        8, false, true
                    );
                    NoteDelete = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { NoteDelete.master.m_iValue = 0; }

                //== ADDRESS RELATED SETTINGS ==
                if (RightsDates == null)
                {
                    // RightsDates has no flag in this method. The closing block sets it to 255,
                    // which is bits 1 through 128 all on (2^8 - 1).
                    RightsDates = new MxBitMaster(0);
                }
                else
                    RightsDates.m_iValue = 0;

                // RightsAltAddr is the master for the mailing-address flags and must exist before
                // they are built. Its default is 15.
                if (RightsAltAddr == null)
                {
                    RightsAltAddr = new MxBitMaster(0);
                }
                else
                    RightsAltAddr.m_iValue = 0;

                // Bound to bit 1 of RightsAltAddr, so read starts set.
                if (MailingAddressRead == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23729),
                        (showLabels) ? ar.coe(23729) : "",
                        ref RightsAltAddr,
                        1, false, true
                    );
                    MailingAddressRead = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { MailingAddressRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsAltAddr.
                if (MailingAddressInsert == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23620),
                        (showLabels) ? ar.coe(23620) : "",
                        ref RightsAltAddr,
                        2, false, true
                    );
                    MailingAddressInsert = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { MailingAddressInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsAltAddr.
                if (MailingAddressModify == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23641),
                        (showLabels) ? ar.coe(23641) : "",
                        ref RightsAltAddr,
                        4, false, true
                    );
                    MailingAddressModify = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { MailingAddressModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsAltAddr. The default of 15 sets all four address flags.
                if (MailingAddressDelete == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23662),
                        (showLabels) ? ar.coe(23662) : "",
                        ref RightsAltAddr,
                        8, false, true
                    );
                    MailingAddressDelete = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { MailingAddressDelete.master.m_iValue = 0; }

                //== DOCUMENT RELATED SETTINGS ==
                if (RightsLetters == null)
                {
                    // RightsLetters is the master for the document flags and the email-template
                    // flag. Its default is 271 = 256+15, which sets all five bound bits.
                    RightsLetters = new MxBitMaster(0);
                }
                else
                    RightsLetters.m_iValue = 0;

                // Bound to bit 1 of RightsLetters.
                if (DocumentRead == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23555),
                        (showLabels) ? ar.coe(23555) : "",
                        ref RightsLetters,
                        1, false, true
                    );
                    DocumentRead = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { DocumentRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsLetters.
                if (DocumentInsert == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23568),
                        (showLabels) ? ar.coe(23568) : "",
                        ref RightsLetters,
                        2, false, true
                    );
                    DocumentInsert = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { DocumentInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsLetters.
                if (DocumentModify == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23583),
                        (showLabels) ? ar.coe(23583) : "",
                        ref RightsLetters,
                        4, false, true
                    );
                    DocumentModify = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { DocumentModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsLetters.
                if (DocumentDelete == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23598),
                        (showLabels) ? ar.coe(23598) : "",
                        ref RightsLetters,
                        8, false, true
                    );
                    DocumentDelete = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { DocumentDelete.master.m_iValue = 0; }

                // Bound to bit 256. That is the extra 256 in the default of 271, so this flag
                // starts set.
                if (AllowModifyEmailTemplates == null)
                {
                    RightsBool = new MxBoolean(
                        ar.coe(23613),
                        (showLabels) ? ar.coe(23613) : "",
                        ref RightsLetters,
                        256, false, true
                    );
                    AllowModifyEmailTemplates = RightsBool;
                    FieldList.Add(RightsBool);
                }
                else { AllowModifyEmailTemplates.master.m_iValue = 0; }

                // The four merge-rights masters have no flags in this method. Each is zeroed here
                // and then set to -1 by the closing block, which in two's complement has every bit
                // on.
                if (ClientCMergeRights == null)
                {
                    ClientCMergeRights = new MxBitMaster(0);
                }
                else
                    ClientCMergeRights.m_iValue = 0;

                // Built the same way as ClientCMergeRights. The zero written here is overwritten
                // by -1 later in the method.
                if (ClientIMergeRights == null)
                {
                    ClientIMergeRights = new MxBitMaster(0);
                }
                else
                    ClientIMergeRights.m_iValue = 0;

                // Another merge-rights master that ends at -1, not 0.
                if (ContactMergeRights == null)
                {
                    ContactMergeRights = new MxBitMaster(0);
                }
                else
                    ContactMergeRights.m_iValue = 0;

                // The last merge-rights master. Like the other three, it ends at -1.
                if (AltAddrMergeRights == null)
                {
                    AltAddrMergeRights = new MxBitMaster(0);
                }
                else
                    AltAddrMergeRights.m_iValue = 0;

                // RightsTransferExport gets no assignment in the closing block. After Reset it
                // therefore stays 0, and none of its four flags' bits are set.
                if (RightsTransferExport == null)
                {
                    RightsTransferExport = new MxBitMaster(0);
                }
                else
                    RightsTransferExport.m_iValue = 0;

                // Third scratch variable. Despite its name it is reused for every remaining group,
                // not just transfer and export.
                MxBoolean BoolTransferExport;
                // Bound to bit 1 of RightsTransferExport. All four flags of this group pass true
                // as the fifth argument.
                if (AllowTransferImportExport == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21463),
                        (showLabels) ? ar.coe(21463) : "",
                        ref RightsTransferExport,
                        1, true, true
                    );
                    AllowTransferImportExport = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowTransferImportExport.master.m_iValue = 0; }

                // Bound to bit 2 of RightsTransferExport, which stays 0 after Reset.
                if (AllowTransfer == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21489),
                        (showLabels) ? ar.coe(21489) : "",
                        ref RightsTransferExport,
                        2, true, true
                    );
                    AllowTransfer = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowTransfer.master.m_iValue = 0; }

                // Bound to bit 4 of RightsTransferExport.
                if (AllowImport == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21503),
                        (showLabels) ? ar.coe(21503) : "",
                        ref RightsTransferExport,
                        4, true, true
                    );
                    AllowImport = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowImport.master.m_iValue = 0; }

                // Bound to bit 8 of RightsTransferExport, the last flag of this group.
                if (AllowExport == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21387),
                        (showLabels) ? ar.coe(21387) : "",
                        ref RightsTransferExport,
                        8, true, true
                    );
                    AllowExport = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowExport.master.m_iValue = 0; }

                // RightsStrategyLib is the master for the strategy-library flags. Its default is
                // 15, so all four start set.
                if (RightsStrategyLib == null)
                {
                    RightsStrategyLib = new MxBitMaster(0);
                }
                else
                    RightsStrategyLib.m_iValue = 0;

                // Bound to bit 1 of RightsStrategyLib.
                if (StrategyLibraryRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21399),
                        (showLabels) ? ar.coe(21399) : "",
                        ref RightsStrategyLib,
                        1, false, true
                    );
                    StrategyLibraryRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { StrategyLibraryRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsStrategyLib.
                if (StrategyLibraryInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21419),
                        (showLabels) ? ar.coe(21419) : "",
                        ref RightsStrategyLib,
                        2, false, true
                    );
                    StrategyLibraryInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { StrategyLibraryInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsStrategyLib.
                if (StrategyLibraryModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21313),
                        (showLabels) ? ar.coe(21313) : "",
                        ref RightsStrategyLib,
                        4, false, true
                    );
                    StrategyLibraryModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { StrategyLibraryModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsStrategyLib.
                if (StrategyLibraryDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21335),
                        (showLabels) ? ar.coe(21335) : "",
                        ref RightsStrategyLib,
                        8, false, true
                    );
                    StrategyLibraryDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { StrategyLibraryDelete.master.m_iValue = 0; }

                // RightsOpportunities is the master for the opportunity flags. Its default is 15.
                if (RightsOpportunities == null)
                {
                    RightsOpportunities = new MxBitMaster(0);
                }
                else
                    RightsOpportunities.m_iValue = 0;

                // Bound to bit 1 of RightsOpportunities.
                if (OpportunityRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21357),
                        (showLabels) ? ar.coe(21357) : "",
                        ref RightsOpportunities,
                        1, false, true
                    );
                    OpportunityRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { OpportunityRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsOpportunities.
                if (OpportunityInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21373),
                        (showLabels) ? ar.coe(21373) : "",
                        ref RightsOpportunities,
                        2, false, true
                    );
                    OpportunityInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { OpportunityInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsOpportunities.
                if (OpportunityModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21263),
                        (showLabels) ? ar.coe(21263) : "",
                        ref RightsOpportunities,
                        4, false, true
                    );
                    OpportunityModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { OpportunityModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsOpportunities.
                if (OpportunityDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21281),
                        (showLabels) ? ar.coe(21281) : "",
                        ref RightsOpportunities,
                        8, false, true
                    );
                    OpportunityDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { OpportunityDelete.master.m_iValue = 0; }

                // RightsMarketingLib is the master that the four CompanyLibrary flags below bind
                // to. Its default is 15.
                if (RightsMarketingLib == null)
                {
                    RightsMarketingLib = new MxBitMaster(0);
                }
                else
                    RightsMarketingLib.m_iValue = 0;

                // The CompanyLibrary flags are passed RightsMarketingLib as their master, so
                // clearing or setting that master is what changes their bits.
                if (CompanyLibraryRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21299),
                        (showLabels) ? ar.coe(21299) : "",
                        ref RightsMarketingLib,
                        1, false, true
                    );
                    CompanyLibraryRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CompanyLibraryRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsMarketingLib.
                if (CompanyLibraryInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21190),
                        (showLabels) ? ar.coe(21190) : "",
                        ref RightsMarketingLib,
                        2, false, true
                    );
                    CompanyLibraryInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CompanyLibraryInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsMarketingLib.
                if (CompanyLibraryModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21211),
                        (showLabels) ? ar.coe(21211) : "",
                        ref RightsMarketingLib,
                        4, false, true
                    );
                    CompanyLibraryModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CompanyLibraryModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsMarketingLib.
                if (CompanyLibraryDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21232),
                        (showLabels) ? ar.coe(21232) : "",
                        ref RightsMarketingLib,
                        8, false, true
                    );
                    CompanyLibraryDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CompanyLibraryDelete.master.m_iValue = 0; }

                // RightsQuota is the master for the quota flags. Its default is 15.
                if (RightsQuota == null)
                {
                    RightsQuota = new MxBitMaster(0);
                }
                else
                    RightsQuota.m_iValue = 0;

                // Bound to bit 1 of RightsQuota.
                if (QuotaRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21125),
                        (showLabels) ? ar.coe(21125) : "",
                        ref RightsQuota,
                        1, false, true
                    );
                    QuotaRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { QuotaRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsQuota.
                if (QuotaInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21135),
                        (showLabels) ? ar.coe(21135) : "",
                        ref RightsQuota,
                        2, false, true
                    );
                    QuotaInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { QuotaInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsQuota.
                if (QuotaModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21147),
                        (showLabels) ? ar.coe(21147) : "",
                        ref RightsQuota,
                        4, false, true
                    );
                    QuotaModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { QuotaModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsQuota.
                if (QuotaDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21159),
                        (showLabels) ? ar.coe(21159) : "",
                        ref RightsQuota,
                        8, false, true
                    );
                    QuotaDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { QuotaDelete.master.m_iValue = 0; }

                // RightsDashboard is the master for the dashboard flags. Its default is 15.
                if (RightsDashboard == null)
                {
                    RightsDashboard = new MxBitMaster(0);
                }
                else
                    RightsDashboard.m_iValue = 0;

                // Bound to bit 1 of RightsDashboard.
                if (DashboardRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21171),
                        (showLabels) ? ar.coe(21171) : "",
                        ref RightsDashboard,
                        1, false, true
                    );
                    DashboardRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { DashboardRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsDashboard.
                if (DashboardInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21057),
                        (showLabels) ? ar.coe(21057) : "",
                        ref RightsDashboard,
                        2, false, true
                    );
                    DashboardInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { DashboardInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsDashboard.
                if (DashboardModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21073),
                        (showLabels) ? ar.coe(21073) : "",
                        ref RightsDashboard,
                        4, false, true
                    );
                    DashboardModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { DashboardModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsDashboard.
                if (DashboardDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21089),
                        (showLabels) ? ar.coe(21089) : "",
                        ref RightsDashboard,
                        8, false, true
                    );
                    DashboardDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { DashboardDelete.master.m_iValue = 0; }

                // RightsProductCatalog is the master for the catalog flags. Its default is only 1,
                // so of its four flags only the bit 1 flag starts set.
                if (RightsProductCatalog == null)
                {
                    RightsProductCatalog = new MxBitMaster(0);
                }
                else
                    RightsProductCatalog.m_iValue = 0;

                // Bound to bit 1, the one bit the default of 1 sets.
                if (ProductCatalogRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21105),
                        (showLabels) ? ar.coe(21105) : "",
                        ref RightsProductCatalog,
                        1, false, true
                    );
                    ProductCatalogRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { ProductCatalogRead.master.m_iValue = 0; }

                // Bound to bit 2. The default of 1 leaves it clear.
                if (ProductCatalogInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20996),
                        (showLabels) ? ar.coe(20996) : "",
                        ref RightsProductCatalog,
                        2, false, true
                    );
                    ProductCatalogInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { ProductCatalogInsert.master.m_iValue = 0; }

                // Bound to bit 4, which also starts clear.
                if (ProductCatalogModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21017),
                        (showLabels) ? ar.coe(21017) : "",
                        ref RightsProductCatalog,
                        4, false, true
                    );
                    ProductCatalogModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { ProductCatalogModify.master.m_iValue = 0; }

                // Bound to bit 8, which also starts clear.
                if (ProductCatalogDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21038),
                        (showLabels) ? ar.coe(21038) : "",
                        ref RightsProductCatalog,
                        8, false, true
                    );
                    ProductCatalogDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { ProductCatalogDelete.master.m_iValue = 0; }

                // RightsLead is the master for the lead flags. Its default is 15.
                if (RightsLead == null)
                {
                    RightsLead = new MxBitMaster(0);
                }
                else
                    RightsLead.m_iValue = 0;

                // Bound to bit 1 of RightsLead.
                if (LeadRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20931),
                        (showLabels) ? ar.coe(20931) : "",
                        ref RightsLead,
                        1, false, true
                    );
                    LeadRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { LeadRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsLead.
                if (LeadInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20940),
                        (showLabels) ? ar.coe(20940) : "",
                        ref RightsLead,
                        2, false, true
                    );
                    LeadInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { LeadInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsLead.
                if (LeadModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20951),
                        (showLabels) ? ar.coe(20951) : "",
                        ref RightsLead,
                        4, false, true
                    );
                    LeadModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { LeadModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsLead.
                if (LeadDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20962),
                        (showLabels) ? ar.coe(20962) : "",
                        ref RightsLead,
                        8, false, true
                    );
                    LeadDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { LeadDelete.master.m_iValue = 0; }

                // RightsCampaigns is the master for the campaign flags. Its default is 15.
                if (RightsCampaigns == null)
                {
                    RightsCampaigns = new MxBitMaster(0);
                }
                else
                    RightsCampaigns.m_iValue = 0;

                // Bound to bit 1 of RightsCampaigns.
                if (CampaignRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20973),
                        (showLabels) ? ar.coe(20973) : "",
                        ref RightsCampaigns,
                        1, false, true
                    );
                    CampaignRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CampaignRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsCampaigns.
                if (CampaignInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20986),
                        (showLabels) ? ar.coe(20986) : "",
                        ref RightsCampaigns,
                        2, false, true
                    );
                    CampaignInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CampaignInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsCampaigns.
                if (CampaignModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20873),
                        (showLabels) ? ar.coe(20873) : "",
                        ref RightsCampaigns,
                        4, false, true
                    );
                    CampaignModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CampaignModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsCampaigns.
                if (CampaignDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20888),
                        (showLabels) ? ar.coe(20888) : "",
                        ref RightsCampaigns,
                        8, false, true
                    );
                    CampaignDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CampaignDelete.master.m_iValue = 0; }

                // RightsOrderDesk is the master for the order-desk flags. Its default is 15.
                if (RightsOrderDesk == null)
                {
                    RightsOrderDesk = new MxBitMaster(0);
                }
                else
                    RightsOrderDesk.m_iValue = 0;

                // Bound to bit 1 of RightsOrderDesk.
                if (OrderDeskRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20903),
                        (showLabels) ? ar.coe(20903) : "",
                        ref RightsOrderDesk,
                        1, false, true
                    );
                    OrderDeskRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { OrderDeskRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsOrderDesk.
                if (OrderDeskInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20917),
                        (showLabels) ? ar.coe(20917) : "",
                        ref RightsOrderDesk,
                        2, false, true
                    );
                    OrderDeskInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { OrderDeskInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsOrderDesk.
                if (OrderDeskModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20805),
                        (showLabels) ? ar.coe(20805) : "",
                        ref RightsOrderDesk,
                        4, false, true
                    );
                    OrderDeskModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { OrderDeskModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsOrderDesk.
                if (OrderDeskDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20821),
                        (showLabels) ? ar.coe(20821) : "",
                        ref RightsOrderDesk,
                        8, false, true
                    );
                    OrderDeskDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { OrderDeskDelete.master.m_iValue = 0; }

                // RightsCustomerService carries the four access bits plus two role bits, 256 and
                // 512. The default of 15 sets the access bits and leaves both role bits clear.
                if (RightsCustomerService == null)
                {
                    RightsCustomerService = new MxBitMaster(0);
                }
                else
                    RightsCustomerService.m_iValue = 0;

                // Bound to bit 1 of RightsCustomerService.
                if (CustomerServiceRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20837),
                        (showLabels) ? ar.coe(20837) : "",
                        ref RightsCustomerService,
                        1, false, true
                    );
                    CustomerServiceRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CustomerServiceRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsCustomerService.
                if (CustomerServiceInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20857),
                        (showLabels) ? ar.coe(20857) : "",
                        ref RightsCustomerService,
                        2, false, true
                    );
                    CustomerServiceInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CustomerServiceInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsCustomerService.
                if (CustomerServiceModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20751),
                        (showLabels) ? ar.coe(20751) : "",
                        ref RightsCustomerService,
                        4, false, true
                    );
                    CustomerServiceModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CustomerServiceModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsCustomerService.
                if (CustomerServiceDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20773),
                        (showLabels) ? ar.coe(20773) : "",
                        ref RightsCustomerService,
                        8, false, true
                    );
                    CustomerServiceDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CustomerServiceDelete.master.m_iValue = 0; }

                // Bound to bit 512 and built before the 256 flag below, so FieldList again follows
                // code order rather than bit order.
                if (CustomerServiceManager == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20795),
                        (showLabels) ? ar.coe(20795) : "",
                        ref RightsCustomerService,
                        512, false, true
                    );
                    CustomerServiceManager = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CustomerServiceManager.master.m_iValue = 0; }

                // Bound to bit 256. Like the 512 flag, it is outside 15 and starts clear.
                if (CustomerServiceRepresentative == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20690),
                        (showLabels) ? ar.coe(20690) : "",
                        ref RightsCustomerService,
                        256, false, true
                    );
                    CustomerServiceRepresentative = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { CustomerServiceRepresentative.master.m_iValue = 0; }

                // RightsKnowledgeBase carries the four access bits and an approver bit at 512. The
                // default of 15 leaves the approver bit clear.
                if (RightsKnowledgeBase == null)
                {
                    RightsKnowledgeBase = new MxBitMaster(0);
                }
                else
                    RightsKnowledgeBase.m_iValue = 0;

                // Bound to bit 1 of RightsKnowledgeBase.
                if (KnowledgeBaseRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20720),
                        (showLabels) ? ar.coe(20720) : "",
                        ref RightsKnowledgeBase,
                        1, false, true
                    );
                    KnowledgeBaseRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { KnowledgeBaseRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsKnowledgeBase.
                if (KnowledgeBaseInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20610),
                        (showLabels) ? ar.coe(20610) : "",
                        ref RightsKnowledgeBase,
                        2, false, true
                    );
                    KnowledgeBaseInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { KnowledgeBaseInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsKnowledgeBase.
                if (KnowledgeBaseModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20630),
                        (showLabels) ? ar.coe(20630) : "",
                        ref RightsKnowledgeBase,
                        4, false, true
                    );
                    KnowledgeBaseModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { KnowledgeBaseModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsKnowledgeBase.
                if (KnowledgeBaseDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20650),
                        (showLabels) ? ar.coe(20650) : "",
                        ref RightsKnowledgeBase,
                        8, false, true
                    );
                    KnowledgeBaseDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { KnowledgeBaseDelete.master.m_iValue = 0; }

                // Bound to bit 512, one of the bits that 15 does not include.
                if (KnowledgeBaseApprover == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20670),
                        (showLabels) ? ar.coe(20670) : "",
                        ref RightsKnowledgeBase,
                        512, false, true
                    );
                    KnowledgeBaseApprover = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { KnowledgeBaseApprover.master.m_iValue = 0; }

                // RestrictGroupEdit has no entry in the closing block, so it stays 0 after Reset.
                if (RestrictGroupEdit == null)
                {
                    RestrictGroupEdit = new MxBitMaster(0);
                }
                else
                    RestrictGroupEdit.m_iValue = 0;

                // Bound to bit 1 of RestrictGroupEdit, with true as the fifth argument. Because
                // the master stays 0, this bit is clear after Reset.
                if (AllowGlobalEdit == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20564),
                        (showLabels) ? ar.coe(20564) : "",
                        ref RestrictGroupEdit,
                        1, true, true
                    );
                    AllowGlobalEdit = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowGlobalEdit.master.m_iValue = 0; }

                // NoUpdateOtherNotes is given 1 by the closing block, which sets the single bit
                // its flag uses.
                if (NoUpdateOtherNotes == null)
                {
                    NoUpdateOtherNotes = new MxBitMaster(0);
                }
                else
                    NoUpdateOtherNotes.m_iValue = 0;

                // Bound to bit 1 of NoUpdateOtherNotes, with true as the fifth argument. That bit
                // is set after Reset.
                if (AllowModifyDeleteOtherUsersNotes == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20580),
                        (showLabels) ? ar.coe(20580) : "",
                        ref NoUpdateOtherNotes,
                        1, true, true
                    );
                    AllowModifyDeleteOtherUsersNotes = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowModifyDeleteOtherUsersNotes.master.m_iValue = 0; }

                //== USER RELATED SETTINGS ===
                if (RightsUsers == null)
                {
                    // RightsUsers carries user-record bits 1 to 8 and role bits 256, 512 and 1024.
                    // Its default is 1, so only the read bit starts set.
                    RightsUsers = new MxBitMaster(0);
                }
                else
                    RightsUsers.m_iValue = 0;

                // Bound to bit 1, the only RightsUsers bit set by default.
                if (UserRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20485),
                        (showLabels) ? ar.coe(20485) : "",
                        ref RightsUsers,
                        1, false, true
                    );
                    UserRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { UserRead.master.m_iValue = 0; }

                // Bound to bit 2. The default of 1 leaves it clear.
                if (UserInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20494),
                        (showLabels) ? ar.coe(20494) : "",
                        ref RightsUsers,
                        2, false, true
                    );
                    UserInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { UserInsert.master.m_iValue = 0; }

                // Bound to bit 4, clear under the default.
                if (UserModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20505),
                        (showLabels) ? ar.coe(20505) : "",
                        ref RightsUsers,
                        4, false, true
                    );
                    UserModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { UserModify.master.m_iValue = 0; }

                // Bound to bit 8, clear under the default.
                if (UserDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20516),
                        (showLabels) ? ar.coe(20516) : "",
                        ref RightsUsers,
                        8, false, true
                    );
                    UserDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { UserDelete.master.m_iValue = 0; }

                // Bound to bit 256 of RightsUsers, clear under the default of 1.
                if (AllowModifyOtherUsersGeneralInfo == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(20527),
                        (showLabels) ? ar.coe(20527) : "",
                        ref RightsUsers,
                        256, false, true
                    );
                    AllowModifyOtherUsersGeneralInfo = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowModifyOtherUsersGeneralInfo.master.m_iValue = 0; }

                // Bound to bit 512, so a freshly reset user does not have this bit.
                if (Administrator == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22480),
                        (showLabels) ? ar.coe(22480) : "",
                        ref RightsUsers,
                        512, false, true
                    );
                    Administrator = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { Administrator.master.m_iValue = 0; }

                // Bound to bit 1024, the highest RightsUsers bit used here. It is also clear by
                // default.
                if (AllowReadAuditLog == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22494),
                        (showLabels) ? ar.coe(22494) : "",
                        ref RightsUsers,
                        1024, false, true
                    );
                    AllowReadAuditLog = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowReadAuditLog.master.m_iValue = 0; }

                // Disabled is the master for the five login flags, which use bits 1, 2, 4, 8 and
                // 16.
                if (Disabled == null)
                {
                    Disabled = new MxBitMaster(0);
                }
                else
                    Disabled.m_iValue = 0;

                // 224 = 128+64+32. This sets the three bits just above the login flags and leaves
                // bits 1 through 16 clear at this point. On a repeat call the else branches below
                // zero this same master again through the login flags, so 224 is written a second
                // time in the closing block.
                Disabled.m_iValue = 224;

                // Bound to bit 1 of Disabled. All five login flags pass true as the fifth
                // argument.
                if (AllowValrariaLogin == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22512),
                        (showLabels) ? ar.coe(22512) : "",
                        ref Disabled,
                        1, true, true
                    );
                    AllowValrariaLogin = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowValrariaLogin.master.m_iValue = 0; }

                // Bound to bit 2 of Disabled.
                if (AllowPortalLogin == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22404),
                        (showLabels) ? ar.coe(22404) : "",
                        ref Disabled,
                        2, true, true
                    );
                    AllowPortalLogin = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowPortalLogin.master.m_iValue = 0; }

                // Bound to bit 4 of Disabled. The closing block later sets this flag's Value to
                // false explicitly.
                if (AllowWirelessLogin == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22421),
                        (showLabels) ? ar.coe(22421) : "",
                        ref Disabled,
                        4, true, true
                    );
                    AllowWirelessLogin = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowWirelessLogin.master.m_iValue = 0; }

                // Bound to bit 8 of Disabled. It is also given Value false at the end.
                if (AllowWirelessLoginLite == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22440),
                        (showLabels) ? ar.coe(22440) : "",
                        ref Disabled,
                        8, true, true
                    );
                    AllowWirelessLoginLite = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowWirelessLoginLite.master.m_iValue = 0; }

                // Bound to bit 16, the last login bit. 224 does not include it.
                if (AllowServiceLogin == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22463),
                        (showLabels) ? ar.coe(22463) : "",
                        ref Disabled,
                        16, true, true
                    );
                    AllowServiceLogin = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowServiceLogin.master.m_iValue = 0; }

                // ReadAccess is the master for the single public-access flag. Its default is 1.
                if (ReadAccess == null)
                {
                    ReadAccess = new MxBitMaster(0);
                }
                else
                    ReadAccess.m_iValue = 0;

                // Bound to bit 1 of ReadAccess, which the default of 1 sets.
                if (AllowPublicAccess == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22353),
                        (showLabels) ? ar.coe(22353) : "",
                        ref ReadAccess,
                        1, true, true
                    );
                    AllowPublicAccess = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowPublicAccess.master.m_iValue = 0; }

                // MaxUDRights gets 1 in the closing block. Its one flag here uses bit 4, which
                // that value leaves clear.
                if (MaxUDRights == null)
                {
                    MaxUDRights = new MxBitMaster(0);
                }
                else
                    MaxUDRights.m_iValue = 0;

                // Bound to bit 4. This is the only flag in this method that passes false as the
                // sixth argument; every other flag passes true there.
                if (AllowModifyDistributionField == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22371),
                        (showLabels) ? ar.coe(22371) : "",
                        ref MaxUDRights,
                        4, false, false
                    );
                    AllowModifyDistributionField = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowModifyDistributionField.master.m_iValue = 0; }

                // OutlookSynchronization is given 1 by the closing block, which sets the bit its
                // flag uses.
                if (OutlookSynchronization == null)
                {
                    OutlookSynchronization = new MxBitMaster(0);
                }
                else
                    OutlookSynchronization.m_iValue = 0;

                // Bound to bit 1 of OutlookSynchronization, so this bit is set after Reset.
                if (AllowSyncContactsWithOutlook == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22272),
                        (showLabels) ? ar.coe(22272) : "",
                        ref OutlookSynchronization,
                        1, false, true
                    );
                    AllowSyncContactsWithOutlook = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowSyncContactsWithOutlook.master.m_iValue = 0; }

                // MgrCurrencies has no entry in the closing block, so it and its flag's bit stay
                // 0.
                if (MgrCurrencies == null)
                {
                    MgrCurrencies = new MxBitMaster(0);
                }
                else
                    MgrCurrencies.m_iValue = 0;

                // Bound to bit 1 of MgrCurrencies, which is clear after Reset.
                if (AllowManageCurrencies == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22301),
                        (showLabels) ? ar.coe(22301) : "",
                        ref MgrCurrencies,
                        1, false, true
                    );
                    AllowManageCurrencies = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowManageCurrencies.master.m_iValue = 0; }

                // RightsAccounting defaults to 7 = 1+2+4, which sets read, insert and modify but
                // not the bit 8 delete flag.
                if (RightsAccounting == null)
                {
                    RightsAccounting = new MxBitMaster(0);
                }
                else
                    RightsAccounting.m_iValue = 0;

                // Bound to bit 1 of RightsAccounting, which 7 sets.
                if (AccountingRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22323),
                        (showLabels) ? ar.coe(22323) : "",
                        ref RightsAccounting,
                        1, false, true
                    );
                    AccountingRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AccountingRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsAccounting, also set by 7.
                if (AccountingInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22210),
                        (showLabels) ? ar.coe(22210) : "",
                        ref RightsAccounting,
                        2, false, true
                    );
                    AccountingInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AccountingInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsAccounting, the highest bit in 7.
                if (AccountingModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22227),
                        (showLabels) ? ar.coe(22227) : "",
                        ref RightsAccounting,
                        4, false, true
                    );
                    AccountingModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AccountingModify.master.m_iValue = 0; }

                // Bound to bit 8, which 7 does not include, so this flag starts clear.
                if (AccountingDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22244),
                        (showLabels) ? ar.coe(22244) : "",
                        ref RightsAccounting,
                        8, false, true
                    );
                    AccountingDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AccountingDelete.master.m_iValue = 0; }

                // RightsActionPlanLibrary is the master for the action-plan flags. Its default is
                // 15.
                if (RightsActionPlanLibrary == null)
                {
                    RightsActionPlanLibrary = new MxBitMaster(0);
                }
                else
                    RightsActionPlanLibrary.m_iValue = 0;

                // Bound to bit 1 of RightsActionPlanLibrary.
                if (ActionPlanLibRead == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22261),
                        (showLabels) ? ar.coe(22261) : "",
                        ref RightsActionPlanLibrary,
                        1, false, true
                    );
                    ActionPlanLibRead = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { ActionPlanLibRead.master.m_iValue = 0; }

                // Bound to bit 2 of RightsActionPlanLibrary.
                if (ActionPlanLibInsert == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22151),
                        (showLabels) ? ar.coe(22151) : "",
                        ref RightsActionPlanLibrary,
                        2, false, true
                    );
                    ActionPlanLibInsert = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { ActionPlanLibInsert.master.m_iValue = 0; }

                // Bound to bit 4 of RightsActionPlanLibrary.
                if (ActionPlanLibModify == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22171),
                        (showLabels) ? ar.coe(22171) : "",
                        ref RightsActionPlanLibrary,
                        4, false, true
                    );
                    ActionPlanLibModify = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { ActionPlanLibModify.master.m_iValue = 0; }

                // Bound to bit 8 of RightsActionPlanLibrary.
                if (ActionPlanLibDelete == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22191),
                        (showLabels) ? ar.coe(22191) : "",
                        ref RightsActionPlanLibrary,
                        8, false, true
                    );
                    ActionPlanLibDelete = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { ActionPlanLibDelete.master.m_iValue = 0; }

                // RightsPrintDest has seven flags on bits 1, 2, 4, 8, 16, 32 and 64. Its default
                // of 127 is those bits summed, so every print flag starts set.
                if (RightsPrintDest == null)
                {
                    RightsPrintDest = new MxBitMaster(0);
                }
                else
                    RightsPrintDest.m_iValue = 0;

                // Bound to bit 1 of RightsPrintDest.
                if (AllowPrintingToPrinter == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22083),
                        (showLabels) ? ar.coe(22083) : "",
                        ref RightsPrintDest,
                        1, false, true
                    );
                    AllowPrintingToPrinter = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowPrintingToPrinter.master.m_iValue = 0; }

                // Bound to bit 2 of RightsPrintDest.
                if (AllowPrintingToFileRTF == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22106),
                        (showLabels) ? ar.coe(22106) : "",
                        ref RightsPrintDest,
                        2, false, true
                    );
                    AllowPrintingToFileRTF = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowPrintingToFileRTF.master.m_iValue = 0; }

                // Bound to bit 64 but built third, so in FieldList it sits before the bit 4, 8, 16
                // and 32 flags.
                if (AllowPrintingToFilePDF == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22129),
                        (showLabels) ? ar.coe(22129) : "",
                        ref RightsPrintDest,
                        64, false, true
                    );
                    AllowPrintingToFilePDF = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowPrintingToFilePDF.master.m_iValue = 0; }

                // Bound to bit 4 of RightsPrintDest.
                if (AllowPrintingToEmail == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22024),
                        (showLabels) ? ar.coe(22024) : "",
                        ref RightsPrintDest,
                        4, false, true
                    );
                    AllowPrintingToEmail = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowPrintingToEmail.master.m_iValue = 0; }

                // Bound to bit 8 of RightsPrintDest.
                if (AllowPrintingToHTML == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22045),
                        (showLabels) ? ar.coe(22045) : "",
                        ref RightsPrintDest,
                        8, false, true
                    );
                    AllowPrintingToHTML = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowPrintingToHTML.master.m_iValue = 0; }

                // Bound to bit 16 of RightsPrintDest.
                if (AllowPrintingToPreview == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(22065),
                        (showLabels) ? ar.coe(22065) : "",
                        ref RightsPrintDest,
                        16, false, true
                    );
                    AllowPrintingToPreview = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowPrintingToPreview.master.m_iValue = 0; }

                // Bound to bit 32 of RightsPrintDest, the last flag built in this method.
                if (AllowPrintingToCustomReport == null)
                {
                    BoolTransferExport = new MxBoolean(
                        ar.coe(21960),
                        (showLabels) ? ar.coe(21960) : "",
                        ref RightsPrintDest,
                        32, false, true
                    );
                    AllowPrintingToCustomReport = BoolTransferExport;
                    FieldList.Add(BoolTransferExport);
                }
                else { AllowPrintingToCustomReport.master.m_iValue = 0; }

                // The defaults come last because on a repeat call the else branches above zero
                // each master through its flags. Writing them any earlier would let those branches
                // wipe them out. ApptRights, RightsTransferExport, RestrictGroupEdit and
                // MgrCurrencies get no line here and stay 0. RightsClient gets 15, the four entry
                // bits.
                this.RightsClient.m_iValue = 15;
                // RightsContact gets 15 even though no flag in this method is bound to it.
                this.RightsContact.m_iValue = 15;
                // 15 sets the four Udf flags on bits 1 through 8.
                this.RightsDesc.m_iValue = 15;
                // 527 = 512+15. This sets the four Setup Udf bits and the key-field bit, and
                // leaves the system-table bit 256 clear.
                this.RightsDescSet.m_iValue = 527;
                // 15 sets all four note flags.
                this.RightsNotes.m_iValue = 15;
                // 255 sets bits 1 through 128 of RightsDates, a master with no flag in this
                // method.
                this.RightsDates.m_iValue = 255;
                // 15 sets all four mailing-address flags.
                this.RightsAltAddr.m_iValue = 15;
                // 271 = 256+15. This sets the four document bits plus the email-template bit.
                this.RightsLetters.m_iValue = 271;
                // Each of the library and module masters assigned 15 from here on gets its read,
                // insert, modify and delete bits set.
                this.RightsStrategyLib.m_iValue = 15;
                this.RightsOpportunities.m_iValue = 15;
                this.RightsMarketingLib.m_iValue = 15;
                this.RightsQuota.m_iValue = 15;
                this.RightsDashboard.m_iValue = 15;
                this.RightsCampaigns.m_iValue = 15;
                this.RightsOrderDesk.m_iValue = 15;
                this.RightsActionPlanLibrary.m_iValue = 15;
                // 7 leaves the accounting delete bit 8 clear.
                this.RightsAccounting.m_iValue = 7;
                // 1 sets only the catalog read bit.
                this.RightsProductCatalog.m_iValue = 1;
                this.RightsLead.m_iValue = 15;
                // Written again because, on a repeat call, the login flags' else branches cleared
                // Disabled after the first 224 was assigned. This line restores bits 32, 64 and
                // 128.
                this.Disabled.m_iValue = 224;
                // These two go through the flags' Value property rather than a raw pattern. They
                // can run only because the creation blocks above ensured both flags exist.
                this.AllowWirelessLogin.Value = false;
                this.AllowWirelessLoginLite.Value = false;
                // 127 sets all seven print-destination bits, 1 through 64.
                this.RightsPrintDest.m_iValue = 127;
                // 1 gives RightsUsers only the read bit. Insert, modify, delete and the three role
                // bits stay clear.
                this.RightsUsers.m_iValue = 1;
                // 15 sets the customer-service access bits and leaves the 256 and 512 role bits
                // clear.
                this.RightsCustomerService.m_iValue = 15;
                // 15 leaves the knowledge-base approver bit 512 clear.
                this.RightsKnowledgeBase.m_iValue = 15;
                // Sets bit 1, the one OutlookSynchronization flag.
                this.OutlookSynchronization.m_iValue = 1;
                // 1 sets a bit that no flag here uses, so the bit 4 distribution flag stays clear.
                this.MaxUDRights.m_iValue = 1;
                // Sets bit 1, which AllowModifyDeleteOtherUsersNotes is bound to.
                this.NoUpdateOtherNotes.m_iValue = 1;
                // -1 sets every bit of each merge-rights master in two's complement. None of them
                // has a flag in this method.
                this.ClientCMergeRights.m_iValue = -1;
                this.ClientIMergeRights.m_iValue = -1;
                this.ContactMergeRights.m_iValue = -1;
                this.AltAddrMergeRights.m_iValue = -1;
                // Sets bit 1, which is where AllowPublicAccess is bound.
                this.ReadAccess.m_iValue = 1;
            }
        }
    }
}
