/*
 * Represents one support case as a set of typed field objects and moves its values between that
 * form, a default entry, a source case and an ICSCase record. Reset creates each field the first
 * time it runs and adds it to the inherited FieldList; on later calls it only clears the values.
 * Every constructor reaches Reset, either directly or through BaseConstructorInit. InternalReset
 * loads a record and derives the age texts, while UpdateICSCase copies changed values back and
 * builds a readable change note with matching field ids. ReplaceTemplateArguments fills {argument}
 * placeholders from case, owner and address book data. A static mask dictionary and a lazily
 * filled table of time-period names are shared by all instances.
 */
using System;
using System.Collections;
using Valraria.SharedUtilities;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Resources;
using BridaTix;


[assembly: CLSCompliant(true)]
namespace Valraria.Data
{
    /// <summary>
    /// The field objects are public, so callers read and write values through m_sValue, m_iValue or
    /// m_dValue directly. If any construction step throws, the constructor disposes the instance
    /// before the exception leaves it.
    /// </summary>
    [Serializable]

    public class CSCase : MxAbObject
    {
        // The object names of case keys (see UpdateKeyEquivalent)
        internal static string KeyName { get { return StringRes.GetString("FIELD_VALUE_CSC"); } }
        internal const string SecondaryKeyName = "SecondaryKeyName";
        #region private member variables
        /// <summary>
        /// These are the transform codes GetMacroValue tests. None returns the value unchanged,
        /// friendly user name resolves the value with User.GetDisplayName, and date-only and
        /// time-only parse the value and reformat it with the culture's patterns. They are static
        /// but not readonly, so GetMacroValue's comparisons rely on them keeping these four
        /// distinct values.
        /// </summary>
        static int MergeTransformTypeNone = 0;
        static int MergeTransformTypeFriendlyUserName = 1;
        static int MergeTransformTypeDateOnly = 2;
        static int MergeTransformTypeTimeOnly = 3;

        /// <summary>
        /// One dictionary is shared by all instances and keyed by address book key.
        /// GetIdMandatoryMask adds an empty MandatoryFieldMask the first time a key is requested.
        /// It and CheckMandatoryFields both lock on the dictionary object itself before reading or
        /// adding. Nothing in this class removes entries, so the dictionary holds one mask for each
        /// distinct key it has seen.
        /// </summary>
        internal static Dictionary<string, MandatoryFieldMask> m_MandatoryFieldsMaskDict = new Dictionary<string, MandatoryFieldMask>();
        /// <summary>
        /// Holds the accumulated change note, one formatted line per change appended by
        /// AppendToChangedFieldsNote. Reset sets it empty, and UpdateICSCase also clears it at the
        /// start of every call, so it describes only the most recent update.
        /// </summary>
        internal string m_sChangedFieldsNote;
        internal string m_sDataMachineName;
        /// <summary>
        /// Holds the ids of changed fields, added next to the note lines when GetFieldId knows the
        /// field name. A change whose name is unknown adds a note line but no id, so the list and
        /// the note need not have the same count. Reset replaces the list, but UpdateICSCase does
        /// not clear it.
        /// </summary>
        internal List<int> m_ChangedFieldIdList;
        /// <summary>
        /// Reset gives both builders new, empty instances on every call, so text collected before a
        /// reset is dropped.
        /// </summary>
        internal StringBuilder m_NotesToBeLogged;
        internal StringBuilder m_NoteTextLogInsert;
        /// <summary>
        /// Built lazily by GetFieldId from the full set of field definitions on the first lookup
        /// and kept for the life of the instance. Reset does not clear it.
        /// </summary>
        internal Dictionary<string, int> m_FieldNameToIdMap;
        /// <summary>
        /// These are set by InternalReset only when the record has a non-empty contact id. When the
        /// record has no contact, they keep whatever values they held before.
        /// </summary>
        internal string m_ContactId;
        internal int m_ContactNumber;
        internal bool bSuppressEmail = false;                      // Local variable for built-in Control only

        #endregion member variables

        #region public fields

        /// <summary>
        /// Reset creates each public field below once, with its own name, label and constructor
        /// settings, and adds the same object to FieldList. The named field and its list entry are
        /// therefore one object, and a value written through either one is visible through the
        /// other.
        /// </summary>
        public MxString CaseNumber;
        public MxInteger RecordId;
        public MxString CaseId;
        public MxString ClientId;
        public MxInteger ClientNumber;
        public MxString ContactKey;
        /// <summary>
        /// Status starts at 57999 after Reset. A default entry replaces it, and BaseConstructorInit
        /// falls back to the configured default status when the default entry carries 0.
        /// </summary>
        public MxInteger Status;
        public MxString Description;
        public MxDouble Fee;
        public MxString CaseOwner;
        public MxString Creator;
        public MxString ModifiedBy;
        public MxString AssignedTo;
        public MxString ResolvedBy;
        public MxDateTime DeadlineDate;
        public MxDateTime CreationDate;
        public MxDateTime LastModifyDate;
        public MxDateTime ResolvedDate;
        public MxString SolutionId;
        public MxInteger SolutionNumber;
        public MxString Subject;
        public MxString ArticleNumber;
        public MxInteger NotifyFlag;
        public MxDouble BillingRate;
        public MxDouble BillableTime;
        public MxInteger Priority;
        public MxInteger Severity;
        /// <summary>
        /// Inside this class the name Type refers to this field, not System.Type. Code here that
        /// needs the runtime type uses GetType() or typeof instead.
        /// </summary>
        public MxInteger Type;
        public MxInteger Reason;
        public MxInteger Origin;
        public MxInteger Queue;
        public MxInteger Category;
        public MxInteger Product;
        public MxInteger FeeType;
        public MxString TypeName;
        public MxString ReasonName;
        public MxString OriginName;
        public MxString QueueName;
        public MxString ProductName;
        public MxString CategoryName;
        public MxString FeeTypeName;
        public MxString ParentName;
        public MxString ContactName;
        public MxString SolutionName;
        /// <summary>
        /// CaseAge and CaseAgeMinutes are derived by SetCaseAge from CreationDate and the time
        /// given to InternalReset. ElapsedTime and ElapsedMinutes are derived by SetElapsedTime,
        /// which uses ResolvedDate only when the status matches an entry in the option list it
        /// receives.
        /// </summary>
        public MxString CaseAge;
        public MxInteger CaseAgeMinutes;
        public MxString ElapsedTime;
        public MxInteger ElapsedMinutes;
        public MxString PriorityName;
        public MxString SeverityName;
        public MxString StatusName;
        /// <summary>
        /// Holds the string keys of the users chosen to monitor the case when NotifyFlag is 2.
        /// Reset replaces it with a new empty list, BaseConstructorInit fills it from a default
        /// entry, and UpdateICSCase both renders it into the change note and compares it with the
        /// list stored for the record.
        /// </summary>
        public ArrayList MonitoringUsers;
        public bool UnifiedNoteLogging;
        /// <summary>
        /// A static cache that maps resource keys to the display texts for age units. The first
        /// instance that calls InitializeTimePeriodNames fills it, using that instance's address
        /// book key and customization user, and every later instance reuses those texts. Reading it
        /// through GetTimePeriodName before it is filled dereferences a null table.
        /// </summary>
        private static Hashtable hashTimePeriodNames;

        #endregion public fields

        #region Internal Constructors

        /// <summary>
        /// Builds a fresh case under the given parent and then copies the source case's values. The
        /// base constructor receives useCOM, which the public forms do not pass.
        /// </summary>
        internal CSCase(string sParentKey, CSCase sourceCSCase, bool useCOM)
            : base(useCOM)
        {
            // The flag becomes true only after every step has returned. The finally block
            // therefore disposes the instance only when a step threw, and the exception then
            // propagates unchanged to the caller.
            bool bSucceeded = false;
            try
            {
                this.BaseConstructorInit(sParentKey, null, null);
                // The copy runs after BaseConstructorInit, so the source values overwrite the
                // defaults from Reset. ClientId and ClientNumber from the parent key survive
                // because the copy does not touch them, but ContactKey is copied, so a contact
                // taken from a contact parent key is replaced by the source's contact.
                this.ClonableConstructorInit(sourceCSCase);
                bSucceeded = true;
            }
            finally
            {
                if (false == bSucceeded) base.Dispose(true);
            }
        }


        /// <summary>
        /// pCSCaseAccess may be null. In that case Status stays modifiable, the fallback default
        /// status is 0, and no monitoring list is read even when the default entry's NotifyFlag is
        /// 2.
        /// </summary>
        internal CSCase(string sParentKey, DefaultCSCaseEntry pDefaultCSCaseEntry, CSCaseAccess pCSCaseAccess, bool useCOM)
            : base(useCOM)
        {
            bool bSucceeded = false;
            try
            {
                this.BaseConstructorInit(sParentKey, pDefaultCSCaseEntry, pCSCaseAccess);
                bSucceeded = true;
            }
            finally
            {
                if (false == bSucceeded) base.Dispose(true);
            }
        }


        /// <summary>
        /// Without an access object, a default entry whose status is 0 leaves Status at 0 rather
        /// than at Reset's 57999. A NotifyFlag of 2 then leaves MonitoringUsers empty, because no
        /// user list can be read.
        /// </summary>
        internal CSCase(string sParentKey, DefaultCSCaseEntry pDefaultCSCaseEntry, bool useCOM)
            : base(useCOM)
        {
            bool bSucceeded = false;
            try
            {
                this.BaseConstructorInit(sParentKey, pDefaultCSCaseEntry, null);
                bSucceeded = true;
            }
            finally
            {
                if (false == bSucceeded) base.Dispose(true);
            }
        }


        /// <summary>
        /// Only the parent key is applied here; every other field keeps the value Reset gave it.
        /// </summary>
        internal CSCase(string sParentKey, bool useCOM)
            : base(useCOM)
        {
            bool bSucceeded = false;
            try
            {
                this.BaseConstructorInit(sParentKey, null, null);
                bSucceeded = true;
            }
            finally
            {
                if (false == bSucceeded) base.Dispose(true);
            }
        }


        /// <summary>
        /// Skips SetParentKey entirely, so this constructor never sets the modifiable flags of
        /// ClientId and ClientNumber.
        /// </summary>
        internal CSCase(bool useCOM)
            : base(useCOM)
        {
            bool bSucceeded = false;
            try
            {
                Reset();
                bSucceeded = true;
            }
            finally
            {
                if (false == bSucceeded) base.Dispose(true);
            }
        }

        #endregion Internal Constructors

        #region Public Constructors

        /// <summary>
        /// Creates a new instance of the Valraria.Data.CSCase class with default values.
        /// </summary>
        public CSCase()
        {
            bool bSucceeded = false;
            try
            {
                // The parameterless base constructor runs first; after that the fields are built
                // exactly as in the internal form that takes useCOM alone.
                Reset();
                bSucceeded = true;
            }
            finally
            {
                if (false == bSucceeded) base.Dispose(true);
            }
        }

        /// <summary>
        ///     C'tor.
        /// </summary>
        /// <param name="sParentKey"></param>
        /// <param name="sourceCSCase"></param>
        public CSCase(string sParentKey, CSCase sourceCSCase)
        {
            bool bSucceeded = false;
            try
            {
                // This is the public counterpart of the internal clone constructor and follows the
                // same order: base initialisation first, then the field copy.
                this.BaseConstructorInit(sParentKey, null, null);
                this.ClonableConstructorInit(sourceCSCase);
                bSucceeded = true;
            }
            finally
            {
                if (false == bSucceeded) base.Dispose(true);
            }
        }


        /// <summary>
        ///     C'tor.
        /// </summary>
        /// <param name="sParentKey"></param>
        /// <param name="pDefaultCSCaseEntry"></param>
        /// <param name="pCSCaseAccess"></param>
        public CSCase(string sParentKey, DefaultCSCaseEntry pDefaultCSCaseEntry, CSCaseAccess pCSCaseAccess)
        {
            bool bSucceeded = false;
            try
            {
                // Passing a null access object here behaves like the two-argument form, apart from
                // which constructor overload is called.
                this.BaseConstructorInit(sParentKey, pDefaultCSCaseEntry, pCSCaseAccess);
                bSucceeded = true;
            }
            finally
            {
                if (false == bSucceeded) base.Dispose(true);
            }
        }

        /// <summary>
        ///     C'tor.
        /// </summary>
        /// <param name="sParentKey"></param>
        /// <param name="pDefaultCSCaseEntry"></param>
        public CSCase(string sParentKey, DefaultCSCaseEntry pDefaultCSCaseEntry)
        {
            bool bSucceeded = false;
            try
            {
                this.BaseConstructorInit(sParentKey, pDefaultCSCaseEntry, null);
                bSucceeded = true;
            }
            finally
            {
                if (false == bSucceeded) base.Dispose(true);
            }
        }


        /// <summary>
        ///     C'tor.
        /// </summary>
        /// <param name="sParentKey"></param>
        public CSCase(string sParentKey)
        {
            bool bSucceeded = false;
            try
            {
                this.BaseConstructorInit(sParentKey, null, null);
                bSucceeded = true;
            }
            finally
            {
                if (false == bSucceeded) base.Dispose(true);
            }
        }

        #endregion Public Constructors

        #region IDispose

        /// <summary>
        /// Resets the data of the CSCase instance
        /// Resourses that it contains other than itself are not reinitialized
        /// </summary>
        public void Reset()
        {
            // The per-instance logging state is cleared first. Every field below then follows a
            // create-or-clear pattern: the first call creates the field and adds it to FieldList,
            // and later calls only clear its value. FieldList therefore gets no duplicates, and
            // callers keep the same field objects across resets.
            m_sChangedFieldsNote = "";
            m_sDataMachineName = "";
            m_ChangedFieldIdList = new List<int>();
            m_NotesToBeLogged = new StringBuilder();
            m_NoteTextLogInsert = new StringBuilder();
            UnifiedNoteLogging = false;
            bSuppressEmail = false;

            if (null == RecordId)
            {
                // A label is looked up only when the inherited populateFieldLabels flag is set;
                // otherwise the field gets an empty label.
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_RECORD_ID") : "");
                MxInteger pRecordId = new MxInteger(StringRes.GetString("FIELD_NAME_RECORD_ID"), sTemp,
                                    1, 1000000, false);
                RecordId = pRecordId;
                FieldList.Add(pRecordId);
            }
            else
            {
                // On later calls only the value is cleared. The name, label, physical name and
                // FieldList entry from the first call stay in place.
                RecordId.m_iValue = 0;
            }

            if (null == Status)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("CSC_STATUS") : "");
                // The field name comes from the CS_STATUS resource, but the label and physical
                // name come from CSC_STATUS. GetTemplateArgumentValue also uses CS_STATUS as a
                // macro name.
                MxInteger p122 = new MxInteger(StringRes.GetString("CS_STATUS"), sTemp, 0, 1000000, true);
                Status = p122;
                // Only some fields get a physical name here. RecordId, ContactKey, Category,
                // Product and the view-name and age fields are created without one.
                p122.m_PhysicalName = StringRes.GetString("CSC_STATUS");
                FieldList.Add(Status);
            }
            else
            {
                Status.m_iValue = 0;
            }

            if (null == ClientNumber)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CLIENT_NUMBER") : "");
                MxInteger p123 = new MxInteger(StringRes.GetString("FIELD_NAME_CLIENT_NUMBER"), sTemp, 0, 1000000, true);
                ClientNumber = p123;
                p123.m_PhysicalName = StringRes.GetString("CLIENT_NUMBER");
                FieldList.Add(ClientNumber);
            }
            else
            {
                ClientNumber.m_iValue = 0;
            }

            if (null == CaseId)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_ID_FULL") : "");
                MxString p124 = new MxString(StringRes.GetString("FIELD_NAME_CASE_ID"), sTemp, 0, 24, false);
                CaseId = p124;
                p124.m_PhysicalName = StringRes.GetString("CSC_ID");
                FieldList.Add(CaseId);
            }
            else
            {
                CaseId.m_sValue = String.Empty;
            }

            if (null == CaseNumber)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_NUMBER") : "");
                MxString p125 = new MxString(StringRes.GetString("FIELD_NAME_CASE_NUMBER"),
                    sTemp, 0, 24, false);
                CaseNumber = p125;
                p125.m_PhysicalName = StringRes.GetString("CSC_USER_ID");
                FieldList.Add(CaseNumber);
            }
            else
            {
                CaseNumber.m_sValue = String.Empty;
            }

            if (null == ClientId)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_PARENT_KEY") : "");
                MxString p126 = new MxString(StringRes.GetString("FIELD_NAME_CLIENT_ID"), sTemp, 0, 60, true);
                ClientId = p126;
                p126.m_PhysicalName = StringRes.GetString("CLIENT_ID");
                FieldList.Add(ClientId);
            }
            else
            {
                ClientId.m_sValue = String.Empty;
            }

            if (null == ContactKey)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CONTACT_KEY") : "");
                // ContactKey stores a whole key string. InternalReset builds it from the record's
                // contact id and number, and UpdateICSCase parses it back into those two parts.
                MxString p127 = new MxString(StringRes.GetString("FIELD_NAME_CONTACT_KEY"), sTemp, 0, 500, true);
                ContactKey = p127;
                FieldList.Add(p127);
            }
            else
            {
                ContactKey.m_sValue = String.Empty;
            }

            if (null == Description)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_DESCRIPTION") : "");
                MxString p128 = new MxString(StringRes.GetString("FIELD_NAME_DESCRIPTION"), sTemp, 0, 9215, true);
                Description = p128;
                p128.m_PhysicalName = StringRes.GetString("VARCHAR_1");
                FieldList.Add(Description);
            }
            else
            {
                Description.m_sValue = String.Empty;
            }

            if (null == SolutionNumber)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_SOLUTION_NUMBER") : "");
                MxInteger p129 = new MxInteger(StringRes.GetString("FIELD_NAME_SOLUTION_NUMBER"), sTemp, 0, 1000000, true);
                SolutionNumber = p129;
                p129.m_PhysicalName = StringRes.GetString("CSC_SOLUTION_NO");
                FieldList.Add(SolutionNumber);
            }
            else
            {
                SolutionNumber.m_iValue = 0;
            }

            if (null == NotifyFlag)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_NOTIFY_FLAG") : "");
                // The rest of the class tests NotifyFlag for the values 0, 1 and 2. UpdateICSCase
                // describes these as none, all users, and the users in MonitoringUsers. Reset sets
                // the flag to 1 near its end.
                MxInteger p130 = new MxInteger(StringRes.GetString("FIELD_NAME_NOTIFY_FLAG"), sTemp, 0, 2, true);
                NotifyFlag = p130;
                p130.m_PhysicalName = StringRes.GetString("NOTIFY_FLAG");
                FieldList.Add(NotifyFlag);
            }
            else
            {
                NotifyFlag.m_iValue = 0;
            }

            if (null == Fee)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_FEE") : "");
                // Fee uses the PTCP_FEE resource for both its field name and its physical name,
                // and GetTemplateArgumentValue looks it up under that same key instead of a
                // FIELD_NAME key.
                MxDouble p131 = new MxDouble(StringRes.GetString("PTCP_FEE"), sTemp, 0, 9.99999999999E+009, 2, true);
                Fee = p131;
                p131.m_PhysicalName = StringRes.GetString("PTCP_FEE");
                FieldList.Add(Fee);
            }
            else
            {
                Fee.m_dValue = 0;
            }

            if (null == CaseOwner)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_OWNER") : "");
                MxString p132 = new MxString(StringRes.GetString("FIELD_NAME_CASE_OWNER"), sTemp, 0, 500, true);
                CaseOwner = p132;
                p132.m_PhysicalName = StringRes.GetString("CASE_OWNER_ID");
                FieldList.Add(CaseOwner);
            }
            else
            {
                CaseOwner.m_sValue = String.Empty;
            }

            if (null == Creator)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CREATOR") : "");
                MxString p133 = new MxString(StringRes.GetString("FIELD_NAME_CREATOR"), sTemp, 0, 500, true);
                Creator = p133;
                p133.m_PhysicalName = StringRes.GetString("CREATOR_ID");
                FieldList.Add(Creator);
            }
            else
            {
                Creator.m_sValue = String.Empty;
            }

            if (null == ModifiedBy)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_MODIFIED_BY") : "");
                MxString p134 = new MxString(StringRes.GetString("FIELD_NAME_MODIFIED_BY"), sTemp, 0, 500, true);
                ModifiedBy = p134;
                p134.m_PhysicalName = StringRes.GetString("MODIFIED_BY_ID");
                FieldList.Add(ModifiedBy);
            }
            else
            {
                ModifiedBy.m_sValue = String.Empty;
            }

            if (null == AssignedTo)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_ASSIGNED_TO") : "");
                MxString p135 = new MxString(StringRes.GetString("FIELD_NAME_ASSIGNED_TO"), sTemp, 0, 500, true);
                AssignedTo = p135;
                p135.m_PhysicalName = StringRes.GetString("CASE_ASSIGNED_ID");
                FieldList.Add(AssignedTo);
            }
            else
            {
                AssignedTo.m_sValue = String.Empty;
            }

            if (null == ResolvedBy)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_RESOLVED_BY") : "");
                MxString p136 = new MxString(StringRes.GetString("FIELD_NAME_RESOLVED_BY"), sTemp, 0, 500, true);
                ResolvedBy = p136;
                p136.m_PhysicalName = StringRes.GetString("CASE_RESOLVED_BY");
                FieldList.Add(ResolvedBy);
            }
            else
            {
                ResolvedBy.m_sValue = String.Empty;
            }

            if (null == SolutionId)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_SOLUTION_ID") : "");
                MxString p137 = new MxString(StringRes.GetString("FIELD_NAME_SOLUTION_ID"), sTemp, 0, 60, true);
                SolutionId = p137;
                p137.m_PhysicalName = StringRes.GetString("CASE_SOLUTION_ID");
                FieldList.Add(SolutionId);
            }
            else
            {
                SolutionId.m_sValue = String.Empty;
            }

            if (null == Subject)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_SUBJECT") : "");
                MxString p138 = new MxString(StringRes.GetString("FIELD_NAME_SUBJECT"), sTemp, 0, 127, true);
                Subject = p138;
                p138.m_PhysicalName = StringRes.GetString("CASE_SUBJECT");
                FieldList.Add(Subject);
            }
            else
            {
                Subject.m_sValue = String.Empty;
            }

            if (null == ArticleNumber)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_ARTICLE_NB") : "");
                MxString p139 = new MxString(StringRes.GetString("FIELD_NAME_ARTICLE_NB"), sTemp, 0, 60, true);
                ArticleNumber = p139;
                p139.m_PhysicalName = StringRes.GetString("CASE_ARTICLE_NB");
                FieldList.Add(ArticleNumber);
            }
            else
            {
                ArticleNumber.m_sValue = String.Empty;
            }

            if (null == DeadlineDate)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_DEADLINE_DATE") : "");
                MxDateTime p140 = new MxDateTime(StringRes.GetString("FIELD_NAME_DEADLINE_DATE"), sTemp, true, true);
                DeadlineDate = p140;
                p140.m_PhysicalName = StringRes.GetString("CSC_DEADLINE_DATE");
                FieldList.Add(DeadlineDate);
            }
            else
            {
                // Date fields are cleared by writing an empty string through ValueNoCheck.
                // Elsewhere in the class an empty Value means there is no date, for example in
                // SetCaseAge and SetElapsedTime.
                DeadlineDate.ValueNoCheck = String.Empty;
            }

            if (null == CreationDate)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CREATION_DATE") : "");
                MxDateTime p141 = new MxDateTime(StringRes.GetString("FIELD_NAME_CREATION_DATE"), sTemp, true, true);
                CreationDate = p141;
                p141.m_PhysicalName = StringRes.GetString("CSC_DATE");
                FieldList.Add(CreationDate);
            }
            else
            {
                CreationDate.ValueNoCheck = String.Empty;
            }

            if (null == LastModifyDate)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_LAST_MODIFY_DATE") : "");
                MxDateTime p142 = new MxDateTime(StringRes.GetString("FIELD_NAME_LAST_MODIFY_DATE"), sTemp, true, true);
                LastModifyDate = p142;
                p142.m_PhysicalName = StringRes.GetString("CSC_MODIFY_DATE");
                FieldList.Add(LastModifyDate);
            }
            else
            {
                LastModifyDate.ValueNoCheck = String.Empty;
            }

            if (null == ResolvedDate)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_RESOLVED_DATE") : "");
                MxDateTime p143 = new MxDateTime(StringRes.GetString("FIELD_NAME_RESOLVED_DATE"), sTemp, true, true);
                ResolvedDate = p143;
                p143.m_PhysicalName = StringRes.GetString("CASE_RESOLVED_DATE");
                FieldList.Add(ResolvedDate);
            }
            else
            {
                ResolvedDate.ValueNoCheck = String.Empty;
            }

            if (null == BillingRate)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_BILLING_RATE") : "");
                MxDouble p144 = new MxDouble(StringRes.GetString("FIELD_NAME_BILLING_RATE"),
                                                sTemp, 0, 9.99999999999E+009, 2, true);
                BillingRate = p144;
                p144.m_PhysicalName = StringRes.GetString("CASE_BILLABLE_RATE");
                FieldList.Add(BillingRate);
            }
            else
            {
                BillingRate.m_dValue = 0;
            }

            if (null == BillableTime)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_BILLABLE_TIME") : "");
                MxDouble p145 = new MxDouble(StringRes.GetString("FIELD_NAME_BILLABLE_TIME"),
                                sTemp, 0, 9.99999999999E+009, 2, true);
                BillableTime = p145;
                p145.m_PhysicalName = StringRes.GetString("CASE_TIME");
                FieldList.Add(BillableTime);
            }
            else
            {
                BillableTime.m_dValue = 0;
            }

            if (null == Priority)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_PRIORITY") : "");
                MxInteger p146 = new MxInteger(StringRes.GetString("FIELD_NAME_CS_PRIORITY"), sTemp, 1, 1000000, true);
                Priority = p146;
                p146.m_PhysicalName = StringRes.GetString("CASE_PRIORITY");
                FieldList.Add(Priority);
            }
            else
            {
                Priority.m_iValue = 0;
            }

            if (null == Severity)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_SEVERITY") : "");
                MxInteger p147 = new MxInteger(StringRes.GetString("FIELD_NAME_CS_SEVERITY"), sTemp, 1, 1000000, true);
                Severity = p147;
                p147.m_PhysicalName = StringRes.GetString("CASE_SEVERITY");
                FieldList.Add(Severity);
            }
            else
            {
                Severity.m_iValue = 0;
            }

            if (null == Type)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_TYPE") : "");
                MxInteger p148 = new MxInteger(StringRes.GetString("FIELD_NAME_CS_TYPE"), sTemp, 0, 1000000, true);
                Type = p148;
                p148.m_PhysicalName = StringRes.GetString("CASE_TYPE");
                FieldList.Add(Type);
            }
            else
            {
                Type.m_iValue = 0;
            }

            if (null == Reason)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_REASON") : "");
                MxInteger p149 = new MxInteger(StringRes.GetString("FIELD_NAME_CS_REASON"), sTemp, 0, 1000000, true);
                Reason = p149;
                p149.m_PhysicalName = StringRes.GetString("CASE_REASON");
                FieldList.Add(Reason);
            }
            else
            {
                Reason.m_iValue = 0;
            }

            if (null == Origin)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_ORIGIN") : "");
                MxInteger p150 = new MxInteger(StringRes.GetString("FIELD_NAME_CS_ORIGIN"), sTemp, 0, 1000000, true);
                Origin = p150;
                p150.m_PhysicalName = StringRes.GetString("CASE_ORIGIN");
                FieldList.Add(Origin);
            }
            else
            {
                Origin.m_iValue = 0;
            }

            if (null == Queue)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_QUEUE") : "");
                MxInteger p151 = new MxInteger(StringRes.GetString("FIELD_NAME_CS_QUEUE"), sTemp, 0, 1000000, true);
                Queue = p151;
                p151.m_PhysicalName = StringRes.GetString("CASE_QUEUE");
                FieldList.Add(Queue);
            }
            else
            {
                Queue.m_iValue = 0;
            }

            if (null == Category)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_CATEGORY") : "");
                MxInteger p152 = new MxInteger(StringRes.GetString("FIELD_NAME_CS_CATEGORY"), sTemp, 0, 1000000, true);
                Category = p152;
                FieldList.Add(p152);
            }
            else
            {
                Category.m_iValue = 0;
            }

            if (null == Product)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_PRODUCT") : "");
                MxInteger p153 = new MxInteger(StringRes.GetString("FIELD_NAME_CS_PRODUCT"), sTemp, 1, 1000000, true);
                Product = p153;
                FieldList.Add(p153);
            }
            else
            {
                Product.m_iValue = 0;
            }

            if (null == FeeType)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_FEE_TYPE") : "");
                MxInteger p154 = new MxInteger(StringRes.GetString("FIELD_NAME_CS_FEE_TYPE"), sTemp, 0, 1000000, true);
                FeeType = p154;
                p154.m_PhysicalName = StringRes.GetString("CASE_COST_TYPE");
                FieldList.Add(FeeType);
            }
            else
            {
                FeeType.m_iValue = 0;
            }

            if (null == TypeName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_TYPE") : "");
                // The view-name fields reuse the label of their numeric counterpart but take a
                // FIELD_NAME_VIEW_ field name. Several of these names are the ones
                // GetTemplateArgumentValue passes to FieldViewValue.
                MxString p155 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_CS_TYPE"), sTemp, 0, 500, true);
                TypeName = p155;
                FieldList.Add(p155);
            }
            else
            {
                TypeName.m_sValue = String.Empty;
            }

            if (null == ReasonName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_REASON") : "");
                MxString p156 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_CS_REASON"), sTemp, 0, 500, true);
                ReasonName = p156;
                FieldList.Add(p156);
            }
            else
            {
                ReasonName.m_sValue = String.Empty;
            }

            if (null == OriginName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_ORIGIN") : "");
                MxString p157 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_CS_ORIGIN"), sTemp, 0, 500, true);
                OriginName = p157;
                FieldList.Add(p157);
            }
            else
            {
                OriginName.m_sValue = String.Empty;
            }

            if (null == QueueName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_QUEUE") : "");
                MxString p158 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_CS_QUEUE"), sTemp, 0, 500, true);
                QueueName = p158;
                FieldList.Add(p158);
            }
            else
            {
                QueueName.m_sValue = String.Empty;
            }

            if (null == ProductName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_PRODUCT") : "");
                // ProductName and CategoryName use the AREA and CLASS view names. These match the
                // Area_Name and Class_Name record properties that InternalReset copies into them.
                MxString p159 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_CS_AREA"), sTemp, 0, 500, false);
                ProductName = p159;
                FieldList.Add(p159);
            }
            else
            {
                ProductName.m_sValue = String.Empty;
            }

            if (null == CategoryName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_CATEGORY") : "");
                MxString p160 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_CS_CLASS"), sTemp, 0, 500, false);
                CategoryName = p160;
                FieldList.Add(p160);
            }
            else
            {
                CategoryName.m_sValue = String.Empty;
            }

            if (null == FeeTypeName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CS_FEE_TYPE") : "");
                MxString p161 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_CS_FEE_TYPE"), sTemp, 0, 500, true);
                FeeTypeName = p161;
                FieldList.Add(p161);
            }
            else
            {
                FeeTypeName.m_sValue = String.Empty;
            }

            if (null == ParentName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_COMPANY") : "");
                MxString p162 = new MxString(StringRes.GetString("FIELD_NAME_CASE_COMPANY"), sTemp, 0, 500, false);
                ParentName = p162;
                p162.m_PhysicalName = StringRes.GetString("FIELD_PHYSICAL_NAME_CASE_COMPANY");
                FieldList.Add(ParentName);
            }
            else
            {
                ParentName.m_sValue = String.Empty;
            }

            if (null == ContactName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_CONTACT_NAME") : "");
                MxString p163 = new MxString(StringRes.GetString("FIELD_NAME_CASE_CONTACT_NAME"), sTemp, 0, 500, false);
                ContactName = p163;
                p163.m_PhysicalName = StringRes.GetString("FIELD_PHYSICAL_NAME_CASE_CONTACT_NAME");
                FieldList.Add(ContactName);
            }
            else
            {
                ContactName.m_sValue = String.Empty;
            }

            if (null == SolutionName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_SOLUTION_ID") : "");
                MxString p164 = new MxString(StringRes.GetString("FIELD_NAME_CASE_SOLUTION_ID"), sTemp, 0, 500, false);
                SolutionName = p164;
                FieldList.Add(p164);
            }
            else
            {
                SolutionName.m_sValue = String.Empty;
            }

            if (null == CaseAge)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_AGE") : "");
                MxString p165 = new MxString(StringRes.GetString("FIELD_NAME_CASE_AGE"), sTemp, 0, 500, false);
                CaseAge = p165;
                FieldList.Add(p165);
            }
            else
            {
                CaseAge.m_sValue = String.Empty;
            }

            if (null == CaseAgeMinutes)
            {
                string sTemp = populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_AGE") : string.Empty;
                // CaseAgeMinutes shares the CASE_AGE label with CaseAge but has its own field
                // name. SetCaseAge writes the whole-minute count into it.
                MxInteger p166 = new MxInteger(StringRes.GetString("FIELD_NAME_CASE_AGE_MINUTES"), sTemp, 0, 1000000, false);
                CaseAgeMinutes = p166;
                FieldList.Add(p166);
            }
            else
            {
                CaseAgeMinutes.m_iValue = 0;
            }

            if (null == ElapsedTime)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_ELAPSED_TIME") : "");
                MxString p167 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_ELAPSED_TIME"), sTemp, 0, 500, false);
                ElapsedTime = p167;
                FieldList.Add(p167);
            }
            else
            {
                ElapsedTime.m_sValue = String.Empty;
            }

            if (null == ElapsedMinutes)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_ELAPSED_TIME") : "");
                MxInteger p168 = new MxInteger(StringRes.GetString("FIELD_NAME_VIEW_CASE_ELAPSED_MINUTES"), sTemp, 0, 1000000, false);
                ElapsedMinutes = p168;
                FieldList.Add(p168);
            }
            else
            {
                ElapsedMinutes.m_iValue = 0;
            }

            if (null == PriorityName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_PRIORITY") : "");
                MxString p168 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_CASE_PRIORITY"), sTemp, 0, 500, true);
                PriorityName = p168;
                FieldList.Add(p168);
            }
            else
            {
                PriorityName.m_sValue = String.Empty;
            }

            if (null == SeverityName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_SEVERITY") : "");
                MxString p169 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_CASE_SEVERITY"), sTemp, 0, 500, true);
                SeverityName = p169;
                FieldList.Add(p169);
            }
            else
            {
                SeverityName.m_sValue = String.Empty;
            }

            if (null == StatusName)
            {
                String sTemp = (populateFieldLabels ? StringRes.GetString("FIELD_LABEL_CASE_STATUS") : "");
                MxString p170 = new MxString(StringRes.GetString("FIELD_NAME_VIEW_CASE_STATUS"), sTemp, 0, 500, false);
                StatusName = p170;
                FieldList.Add(p170);
            }
            else
            {
                StatusName.m_sValue = String.Empty;
            }

            // These four fields are made mandatory on every reset, whatever the address book mask
            // says. Reset never sets any mandatory flag to false, so flags added earlier by
            // CheckMandatoryFields stay set across later resets.
            Subject.m_bMandatory = true;
            Product.m_bMandatory = true;
            int opListId;
            Description.m_bMandatory = true;
            Status.m_bMandatory = true;

            // Each enumerated field is linked to its option list by a numeric id. CaseOwner,
            // AssignedTo, ResolvedBy and ModifiedBy all share the assigned-to list, while Creator
            // uses its own creator list.
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_PRIORITY);
            Priority.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_SEVERITY);
            Severity.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_TYPE);
            Type.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_REASON);
            Reason.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_ORIGIN);
            Origin.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_QUEUE);
            Queue.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_CATEGORY);
            Category.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_PRODUCT);
            Product.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_FEE_TYPE);
            FeeType.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_SUBJECT);
            Subject.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_STATUS);
            Status.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_ASSIGNEDTO);
            CaseOwner.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_ASSIGNEDTO);
            AssignedTo.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_ASSIGNEDTO);
            ResolvedBy.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_ASSIGNEDTO);
            ModifiedBy.m_iOptionListId = opListId;
            opListId = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
            Creator.m_iOptionListId = opListId;
            // Subject is the only option-list field marked non-exclusive; all the others set here
            // are exclusive.
            Priority.m_bOptionListExclusive = true;
            Severity.m_bOptionListExclusive = true;
            Type.m_bOptionListExclusive = true;
            Reason.m_bOptionListExclusive = true;
            Origin.m_bOptionListExclusive = true;
            Queue.m_bOptionListExclusive = true;
            Category.m_bOptionListExclusive = true;
            Product.m_bOptionListExclusive = true;
            FeeType.m_bOptionListExclusive = true;
            Subject.m_bOptionListExclusive = false;
            Status.m_bOptionListExclusive = true;
            CaseOwner.m_bOptionListExclusive = true;
            AssignedTo.m_bOptionListExclusive = true;
            ResolvedBy.m_bOptionListExclusive = true;
            ModifiedBy.m_bOptionListExclusive = true;
            Creator.m_bOptionListExclusive = true;
            // These defaults are applied after the fields exist, on every reset. Priority and
            // Severity become 57901, which GetLevelName maps to CS_LEVEL_NAME_1. Status becomes
            // 57999 and NotifyFlag becomes 1. So a later Reset does not leave Priority at the 0
            // written in its clear branch above.
            Priority.m_iValue = 57901;
            Severity.m_iValue = 57901;
            Status.m_iValue = 57999;
            NotifyFlag.m_iValue = 1;
            // The list is replaced rather than cleared, so a caller still holding the old list
            // keeps its contents.
            MonitoringUsers = new ArrayList();
            // The key is rebuilt from the now-empty CaseId, so after a reset the object key has an
            // empty id part.
            UpdateKeyEquivalent();
        }

        /// <summary>
        /// This is the common constructor path: Reset, then the parent key, then the optional
        /// defaults. Configuration is read only when an access object is given. Without one, Status
        /// stays modifiable and the fallback default status is 0.
        /// </summary>
        private void BaseConstructorInit(string sParentKey, DefaultCSCaseEntry pDefaultCSCaseEntry, CSCaseAccess cSCaseAccess)
        {
            Reset();
            SetParentKey(sParentKey);
            bool bStatusModifiable = true;
            int iDefaultStatus = 0;
            if (null != cSCaseAccess)
            {
                // The using block disposes the configuration reader as soon as the two values have
                // been read.
                using (ConfigSettingAccess cfg = new ConfigSettingAccess(cSCaseAccess.m_pMaHost, cSCaseAccess.m_sLoginString))
                {
                    bStatusModifiable = cfg.IsCaseStatusModifiable();
                    iDefaultStatus = cfg.GetDefaultCaseStatus();
                }
            }
            // AssignedTo is made modifiable on every construction through this path, while the
            // modifiability of Status depends on the configuration.
            AssignedTo.m_bModifiable = true;
            Status.m_bModifiable = bStatusModifiable;
            if (null != pDefaultCSCaseEntry)
            {
                // The default entry's contact is used only when SetParentKey has not already
                // stored one from a contact parent key, so a contact parent takes precedence over
                // the default contact.
                if (string.IsNullOrEmpty(ContactKey.m_sValue)) ContactKey.m_sValue = pDefaultCSCaseEntry.ContactKey.m_sValue;
                Status.m_iValue = pDefaultCSCaseEntry.Status.m_iValue;
                // Example: a default entry with status 0 takes the configured default status.
                // Without an access object that default is also 0, so Status ends at 0 instead of
                // Reset's 57999.
                if (0 == Status.m_iValue) Status.m_iValue = iDefaultStatus;
                Description.m_sValue = pDefaultCSCaseEntry.Description.m_sValue;
                Fee.m_dValue = pDefaultCSCaseEntry.Fee.m_dValue;
                CaseOwner.m_sValue = pDefaultCSCaseEntry.CaseOwner.m_sValue;
                AssignedTo.m_sValue = pDefaultCSCaseEntry.AssignedTo.m_sValue;
                ResolvedBy.m_sValue = pDefaultCSCaseEntry.ResolvedBy.m_sValue;
                // The default date is copied as its Value text through ValueNoCheck, the same way
                // the other date fields are set throughout the class.
                DeadlineDate.ValueNoCheck = pDefaultCSCaseEntry.DeadlineDate.Value;
                SolutionId.m_sValue = pDefaultCSCaseEntry.SolutionId.m_sValue;
                SolutionNumber.m_iValue = pDefaultCSCaseEntry.SolutionNumber.m_iValue;
                Subject.m_sValue = pDefaultCSCaseEntry.Subject.m_sValue;
                ArticleNumber.m_sValue = pDefaultCSCaseEntry.ArticleNumber.m_sValue;
                NotifyFlag.m_iValue = pDefaultCSCaseEntry.NotifyFlag.m_iValue;
                BillingRate.m_dValue = pDefaultCSCaseEntry.BillingRate.m_dValue;
                BillableTime.m_dValue = pDefaultCSCaseEntry.BillableTime.m_dValue;
                Priority.m_iValue = pDefaultCSCaseEntry.Priority.m_iValue;
                // Priority, Severity, Type, Reason, Origin and Queue are copied together with
                // their name fields. Category, Product and FeeType are copied without their names,
                // so CategoryName, ProductName and FeeTypeName stay empty after construction.
                PriorityName.m_sValue = pDefaultCSCaseEntry.PriorityName.m_sValue;
                Severity.m_iValue = pDefaultCSCaseEntry.Severity.m_iValue;
                SeverityName.m_sValue = pDefaultCSCaseEntry.SeverityName.m_sValue;
                Type.m_iValue = pDefaultCSCaseEntry.Type.m_iValue;
                TypeName.m_sValue = pDefaultCSCaseEntry.TypeName.m_sValue;
                Reason.m_iValue = pDefaultCSCaseEntry.Reason.m_iValue;
                ReasonName.m_sValue = pDefaultCSCaseEntry.ReasonName.m_sValue;
                Origin.m_iValue = pDefaultCSCaseEntry.Origin.m_iValue;
                OriginName.m_sValue = pDefaultCSCaseEntry.OriginName.m_sValue;
                Queue.m_iValue = pDefaultCSCaseEntry.Queue.m_iValue;
                QueueName.m_sValue = pDefaultCSCaseEntry.QueueName.m_sValue;
                Category.m_iValue = pDefaultCSCaseEntry.Category.m_iValue;
                Product.m_iValue = pDefaultCSCaseEntry.Product.m_iValue;
                FeeType.m_iValue = pDefaultCSCaseEntry.FeeType.m_iValue;
                // Selected-user monitoring (flag 2) loads the monitoring list stored for the
                // default entry and keeps each user's key. With flag 0 or 1, or with no access
                // object, MonitoringUsers stays as Reset left it: empty.
                if (2 == NotifyFlag.m_iValue)
                {
                    if (null != cSCaseAccess)
                    {
                        UserAccess pUserAccess = new UserAccess(cSCaseAccess.m_pMaHost, cSCaseAccess.m_sLoginString);
                        UserList alUsers = pUserAccess.ReadCaseMonitoringUserList(pDefaultCSCaseEntry);
                        MonitoringUsers.Clear();
                        foreach (User sUser in alUsers)
                        {
                            string key = sUser.Key;
                            MonitoringUsers.Add(key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one line to the change note. An empty old value selects the field-set template,
        /// formatted with the label and the new value. Otherwise the field-changed template is
        /// used, with its new-line tag replaced by the real new-line text, and formatted with the
        /// label, old and new values. A null old value would throw at the Length check.
        /// </summary>
        private void AppendToChangedFieldsNote(ResourceManager rm, String FieldName,
            String FieldLabel, String OldValue, String NewValue)
        {
            if (0 == OldValue.Length)
            {
                m_sChangedFieldsNote = m_sChangedFieldsNote +
                    String.Format(GetStringValue(rm, "CS_AUDIT_FIELD_SET_NOTE"), FieldLabel, NewValue) +
                    StringRes.GetString("FIELD_VALUE_NEW_LINE");
            }
            else
            {
                String sNewLine = StringRes.GetString("FIELD_VALUE_NEW_LINE");
                m_sChangedFieldsNote = m_sChangedFieldsNote +
                    String.Format(GetStringValue(rm, "CS_AUDIT_FIELD_CHANGED_NOTE").Replace(StringRes.GetString("FIELD_VALUE_NEW_LINE_TAG"), sNewLine),
                        FieldLabel, OldValue, NewValue) + sNewLine;
            }

            {
                // A result of -1 means the name is not among the field definitions. Such a change
                // still appears in the note but adds no id.
                int i = GetFieldId(FieldName);
                if (-1 != i)
                {
                    m_ChangedFieldIdList.Add(i);
                }
            }
        }

        /// <summary>
        /// Loads the record using the current local time for the age texts. InternalReset takes the
        /// time as a parameter, so the same load can also be run with a fixed time.
        /// </summary>
        internal bool Reset(ICSCase pICSCase, OptionList optionList)
        {
            return InternalReset(pICSCase, optionList, System.DateTime.Now);
        }

        /// <summary>
        /// Function to initialize fields from ICSCase object
        /// </summary>
        /// <param name="pICSCase">Source ICSCase Object</param>
        /// <returns>true if successful</returns>
        internal bool InternalReset(ICSCase pICSCase, OptionList optionList, DateTime nowTime)
        {
            // Mask-based mandatory flags are applied before loading. When m_AddrBookKey is null or
            // empty, the mask is treated as empty and no flags are added.
            CheckMandatoryFields();
            string sContactKey = "";
            // The contact key is built only when the record has a contact id. For example, id X
            // and number 3 give an ABENTRY key whose value is X, the delimiter, then 3. A record
            // without a contact makes ContactKey empty and leaves m_ContactId and m_ContactNumber
            // unchanged.
            if (0 < pICSCase.Contact_Id.Length)
            {
                m_ContactId = pICSCase.Contact_Id;
                m_ContactNumber = pICSCase.Contact_Number;
                // The temporary key object exists only to format the string and is disposed by the
                // using block.
                using (MxKey pMxKey = new MxKey())
                {
                    pMxKey.ObjectName = StringRes.GetString("FIELD_VALUE_ABENTRY");
                    pMxKey.Value = pICSCase.Contact_Id + MxKey.DELIM + Convert.ToString(pICSCase.Contact_Number);
                    sContactKey = pMxKey.ToString();
                }
            }
            RecordId.m_iValue = pICSCase.Record_Id;
            CaseId.m_sValue = pICSCase.Case_Id;
            CaseNumber.m_sValue = pICSCase.User_Case_Id;
            ClientId.m_sValue = pICSCase.Client_Id;
            ClientNumber.m_iValue = pICSCase.Client_Number;
            ContactKey.m_sValue = sContactKey;
            Status.m_iValue = pICSCase.Status;
            Description.m_sValue = pICSCase.Description;
            SolutionNumber.m_iValue = pICSCase.Solution_Number;
            NotifyFlag.m_iValue = pICSCase.Notify_Flag;
            Fee.m_dValue = pICSCase.Fee;
            // User fields are stored as user keys converted from the record's ids. UpdateICSCase
            // converts them back with User.KeyToId before comparing.
            Creator.m_sValue = User.GetUserKeyFromId(pICSCase.Creator_Id);
            ModifiedBy.m_sValue = User.GetUserKeyFromId(pICSCase.Modified_By_Id);
            SolutionId.m_sValue = pICSCase.Solution_Id;
            Subject.m_sValue = pICSCase.Subject;
            ArticleNumber.m_sValue = pICSCase.Article_Number;
            DeadlineDate.ValueNoCheck = pICSCase.Deadline_Date;
            CreationDate.ValueNoCheck = pICSCase.Create_Date;
            LastModifyDate.ValueNoCheck = pICSCase.Last_Modify_Date;
            ResolvedDate.ValueNoCheck = pICSCase.Case_Resolved_Date;
            BillingRate.m_dValue = pICSCase.BillRate;
            BillableTime.m_dValue = pICSCase.BillableTime;
            Priority.m_iValue = pICSCase.Priority;
            Severity.m_iValue = pICSCase.Severity;
            Type.m_iValue = pICSCase.Type;
            Reason.m_iValue = pICSCase.Reason;
            Origin.m_iValue = pICSCase.Origin;
            Queue.m_iValue = pICSCase.Queue;
            // Category and Product are loaded from the record's Class and Area properties.
            Category.m_iValue = pICSCase.Class;
            Product.m_iValue = pICSCase.Area;
            FeeType.m_iValue = pICSCase.Fee_Type;
            AssignedTo.m_sValue = User.GetUserKeyFromId(pICSCase.Assigned_To_Id);
            CaseOwner.m_sValue = User.GetUserKeyFromId(pICSCase.Case_Owner_Id);
            ResolvedBy.m_sValue = User.GetUserKeyFromId(pICSCase.Case_Resolved_By);
            TypeName.m_sValue = pICSCase.Type_Name;
            ReasonName.m_sValue = pICSCase.Reason_Name;
            OriginName.m_sValue = pICSCase.Origin_Name;
            QueueName.m_sValue = pICSCase.Queue_Name;
            FeeTypeName.m_sValue = pICSCase.Fee_Type_Name;
            ParentName.m_sValue = pICSCase.Client_Name;
            ContactName.m_sValue = pICSCase.Contact_Display_Name;
            SolutionName.m_sValue = pICSCase.Solution_Name;
            ProductName.m_sValue = pICSCase.Area_Name;
            CategoryName.m_sValue = pICSCase.Class_Name;
            // The priority and severity names come from GetLevelName, not from the record. Values
            // other than 57900, 57901 and 57902 give an empty name.
            PriorityName.m_sValue = GetLevelName(pICSCase.Priority);
            SeverityName.m_sValue = GetLevelName(pICSCase.Severity);
            {
                string sStatusName = pICSCase.Status_Name;
                StatusName.m_sValue = sStatusName;
            }
            // The age must be computed before the elapsed time, because SetElapsedTime copies
            // CaseAge for cases that are not resolved or have no resolved date.
            SetCaseAge(nowTime);
            SetElapsedTime(optionList);
            // Rebuilds the object key from the CaseId that was just loaded.
            UpdateKeyEquivalent();
            return true;
        }

        /// <summary>
        /// Copies the changed fields of this case into the ICSCase object and logs the changes.
        /// </summary>
        internal virtual bool UpdateICSCase(ICSCase pICSCase, bool bSkipLog, ref bool bModified, CSCaseAccess pCSCaseAccess)
        {
            // Status and assignee changes are collected in their own flags so the end of the
            // method can treat them separately. Either one forces bModified to true and ends the
            // method early.
            bool bStatusChanged = false;
            bool bAssignedToChanged = false;
            // bModified is reset here, so any value the caller passed in is ignored. Every path
            // that ends normally returns true.
            bModified = false;
            m_sChangedFieldsNote = "";
            string sContactId = "";
            int iContactNumber = 0;
            // If the contact key cannot be parsed, the contact id stays empty and the number stays
            // 0. If only the number part is not an integer, the id is kept and the number is 0.
            // Either way the result then differs from a record that has a contact.
            try
            {
                MxKey contactKey = new MxKey(ContactKey.m_sValue);
                sContactId = contactKey.Value1;
                iContactNumber = int.Parse(contactKey.Value2);
            }
            catch (Exception)
            {
            }
            // The audit and notify texts are read through this resource manager by GetStringValue,
            // while separators and key names come from StringRes.
            ResourceManager rm = new ResourceManager(StringRes.GetString("RESOURCE_BASE_NAME"), GetType().Assembly);
            // Sets the inherited address book key and customization user from the connection.
            // CheckMandatoryFields, SetBasicFieldMandatoryProperty and InitializeTimePeriodNames
            // read these later. pCSCaseAccess is dereferenced here, so it cannot be null.
            m_AddrBookKey = MxAbObject.GetAddressBookKeyFromConnectionId(pCSCaseAccess.m_pMaHost, pCSCaseAccess.m_sLoginString);
            m_CustomizationUserId = pCSCaseAccess.GetLoggedInUserId();

            // Each block below follows one pattern. When FieldPublicEqual returns true, the change
            // is logged unless bSkipLog is set, and then the current value is written into the
            // record. The helper receives the current value as newValue and the stored value as
            // oldValue.
            if (FieldPublicEqual(pICSCase.Record_Id, RecordId.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, RecordId, Convert.ToString(RecordId.m_iValue), Convert.ToString(pICSCase.Record_Id), pCSCaseAccess);
                pICSCase.Record_Id = RecordId.m_iValue;
            }
            if (FieldPublicEqual(pICSCase.Case_Id, CaseId.m_sValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, CaseId, CaseId.m_sValue, pICSCase.Case_Id, pCSCaseAccess);
                pICSCase.Case_Id = CaseId.m_sValue;
            }
            if (FieldPublicEqual(pICSCase.Client_Id, ClientId.m_sValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, ClientId, ClientId.m_sValue, pICSCase.Client_Id, pCSCaseAccess);
                pICSCase.Client_Id = ClientId.m_sValue;
            }
            if (FieldPublicEqual(pICSCase.Client_Number, ClientNumber.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, ClientNumber, Convert.ToString(ClientNumber.m_iValue), Convert.ToString(pICSCase.Client_Number), pCSCaseAccess);
                pICSCase.Client_Number = ClientNumber.m_iValue;
            }

            // A contact change gets its own note line with display names instead of ids, and this
            // line is written even when bSkipLog is set. The old name comes from the record. The
            // new name comes from reading the address book entry by ContactKey: a failure reading
            // FullName gives the unknown-contact text, and no matching entry leaves the new name
            // empty.
            if (0 != pICSCase.Contact_Id.CompareTo(sContactId) || pICSCase.Contact_Number != iContactNumber)
            {
                string sOldContactName = "";
                string sNewContactName = "";
                if (0 < pICSCase.Contact_Id.Length)
                {
                    sOldContactName = pICSCase.Contact_Name;
                }
                if (0 < sContactId.Length)
                {
                    AbEntryAccess abEntryAccess = new AbEntryAccess(pCSCaseAccess.m_pMaHost, pCSCaseAccess.m_sLoginString);
                    AbEntryList abEntries = abEntryAccess.ReadList(MxSearchString.MakeKEY(ContactKey.m_sValue), 0);
                    if (0 < abEntries.Count)
                    {
                        try
                        {
                            sNewContactName = abEntries[0].FullName.m_sValue;
                        }
                        catch (Exception)
                        {
                            sNewContactName = StringRes.GetString("CS_UNKNOWN_CONTACT_NAME");
                        }
                    }
                }
                AppendToChangedFieldsNote(rm, StringRes.GetString("FIELD_NAME_CASE_CONTACT_NAME"), StringRes.GetString("FIELD_VALUE_CONTACT"), sOldContactName, sNewContactName);
            }

            // Each monitor is rendered as user id, user separator, last name, comma, first name
            // and list separator. TrimEnd then strips any trailing characters that also occur in
            // the comma text.
            string sUserSeparator = StringRes.GetString("FIELD_VALUE_USER_NAME_SEPARATOR");
            string sComma = StringRes.GetString("FIELD_VALUE_COMMA");
            string sListSeparator = StringRes.GetString("FIELD_VALUE_LIST_SEPARATOR");
            string sOldMonitors = "";
            string sNewMonitors = "";
            UserAccess userAccess = new UserAccess(pCSCaseAccess.m_pMaHost, pCSCaseAccess.m_sLoginString);
            // For the stored side, flag 1 reads the general monitoring list and flag 2 reads the
            // list stored for this record. Flag 0 leaves the old text empty.
            if (pICSCase.Notify_Flag != 0)
            {
                UserList oldUsers = (pICSCase.Notify_Flag == 1) ? userAccess.ReadCaseMonitoringUserList() : userAccess.ReadCaseMonitoringUserList(pICSCase);
                foreach (User user in oldUsers)
                {
                    sOldMonitors += user.UserId.m_sValue + sUserSeparator + user.Details.LastName + sComma + user.Details.FirstName + sListSeparator;
                }
                sOldMonitors = sOldMonitors.TrimEnd(sComma.ToCharArray());
            }
            // For the current side, flag 1 reads the general list and flag 2 resolves each key in
            // MonitoringUsers. Keys for which GetUser returns null are skipped without a note.
            if (NotifyFlag.m_iValue != 0)
            {
                if (NotifyFlag.m_iValue == 1)
                {
                    foreach (User user in userAccess.ReadCaseMonitoringUserList())
                    {
                        sNewMonitors += user.UserId.m_sValue + sUserSeparator + user.Details.LastName + sComma + user.Details.FirstName + sListSeparator;
                    }
                }
                else
                {
                    foreach (string sUserKey in MonitoringUsers)
                    {
                        User user = userAccess.GetUser(sUserKey);
                        if (user != null)
                        {
                            sNewMonitors += user.UserId.m_sValue + sUserSeparator + user.Details.LastName + sComma + user.Details.FirstName + sListSeparator;
                        }
                    }
                }
                sNewMonitors = sNewMonitors.TrimEnd(sComma.ToCharArray());
            }
            // When the notify mode changes, each side is described by its mode: a quoted none text
            // for 0, or the mode text followed by the monitored-by prefix and the rendered user
            // list for 1 and 2. Both sides then go into one note line.
            if (pICSCase.Notify_Flag != NotifyFlag.m_iValue)
            {
                string sQuote = StringRes.GetString("FIELD_VALUE_QUOTE");
                string sMonitorsPrefix = StringRes.GetString("FIELD_VALUE_NOTIFY_SEPARATOR") + GetStringValue(rm, "CS_NOTIFY_MONITORED_BY") + StringRes.GetString("FIELD_VALUE_SPACE");
                if (pICSCase.Notify_Flag == 0)
                    sOldMonitors = sQuote + GetStringValue(rm, "CS_NOTIFY_NONE") + sQuote;
                else if (pICSCase.Notify_Flag == 1)
                    sOldMonitors = sQuote + GetStringValue(rm, "CS_NOTIFY_ALL_USERS") + sMonitorsPrefix + sOldMonitors;
                else if (pICSCase.Notify_Flag == 2)
                    sOldMonitors = sQuote + GetStringValue(rm, "CS_NOTIFY_SELECTED_USERS") + sMonitorsPrefix + sOldMonitors;

                if (NotifyFlag.m_iValue == 0)
                    sNewMonitors = sQuote + GetStringValue(rm, "CS_NOTIFY_NONE") + sQuote;
                else if (NotifyFlag.m_iValue == 1)
                    sNewMonitors = sQuote + GetStringValue(rm, "CS_NOTIFY_ALL_USERS") + sMonitorsPrefix + sNewMonitors;
                else if (NotifyFlag.m_iValue == 2)
                    sNewMonitors = sQuote + GetStringValue(rm, "CS_NOTIFY_SELECTED_USERS") + sMonitorsPrefix + sNewMonitors;

                AppendToChangedFieldsNote(rm, StringRes.GetString("FIELD_NAME_MONITORING_USERS"), GetStringValue(rm, "CS_NOTIFY_OPTION_LABEL"), sOldMonitors, sNewMonitors);
            }
            else if (pICSCase.Notify_Flag == 2 && NotifyFlag.m_iValue == 2 && sOldMonitors != sNewMonitors)
            {
                AppendToChangedFieldsNote(rm, StringRes.GetString("FIELD_NAME_MONITORING_USERS"), GetStringValue(rm, "CS_NOTIFY_USERS_LABEL"), sOldMonitors, sNewMonitors);
            }

            // Contact id and number are written back after the note line above. Both calls pass
            // ContactKey as the field, and EmailNotificationLogHelper returns early for that field
            // name, so neither adds a line of its own.
            if (FieldPublicEqual(pICSCase.Contact_Id, sContactId, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, ContactKey, sContactId, pICSCase.Contact_Id, pCSCaseAccess);
                pICSCase.Contact_Id = sContactId;
            }
            if (FieldPublicEqual(pICSCase.Contact_Number, iContactNumber, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, ContactKey, Convert.ToString(iContactNumber), Convert.ToString(pICSCase.Contact_Number), pCSCaseAccess);
                pICSCase.Contact_Number = iContactNumber;
            }
            // Status reports its change through bStatusChanged instead of bModified.
            if (FieldPublicEqual(pICSCase.Status, Status.m_iValue, ref bStatusChanged))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Status, Convert.ToString(Status.m_iValue), Convert.ToString(pICSCase.Status), pCSCaseAccess);
                pICSCase.Status = Status.m_iValue;
            }
            if (FieldPublicEqual(pICSCase.Description, Description.m_sValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Description, Description.m_sValue, pICSCase.Description, pCSCaseAccess);
                pICSCase.Description = Description.m_sValue;
            }
            // EmailNotificationLogHelper also returns early for NotifyFlag, because the mode
            // change was already described with the monitor lists.
            if (FieldPublicEqual(pICSCase.Notify_Flag, NotifyFlag.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, NotifyFlag, Convert.ToString(NotifyFlag.m_iValue), Convert.ToString(pICSCase.Notify_Flag), pCSCaseAccess);
                pICSCase.Notify_Flag = NotifyFlag.m_iValue;
            }
            if (FieldPublicEqual(pICSCase.Fee, Fee.m_dValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Fee, Convert.ToString(Fee.m_dValue), Convert.ToString(pICSCase.Fee), pCSCaseAccess);
                pICSCase.Fee = Fee.m_dValue;
            }
            if (FieldPublicEqual(pICSCase.Article_Number, ArticleNumber.m_sValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, ArticleNumber, ArticleNumber.m_sValue, pICSCase.Article_Number, pCSCaseAccess);
                pICSCase.Article_Number = ArticleNumber.m_sValue;
            }
            if (FieldPublicEqual(pICSCase.Solution_Id, SolutionId.m_sValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, SolutionId, SolutionId.m_sValue, pICSCase.Solution_Id, pCSCaseAccess);
                pICSCase.Solution_Id = SolutionId.m_sValue;
            }
            if (FieldPublicEqual(pICSCase.Solution_Number, SolutionNumber.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, SolutionNumber, Convert.ToString(SolutionNumber.m_iValue), Convert.ToString(pICSCase.Solution_Number), pCSCaseAccess);
                pICSCase.Solution_Number = SolutionNumber.m_iValue;
            }
            if (FieldPublicEqual(pICSCase.Subject, Subject.m_sValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Subject, Subject.m_sValue, pICSCase.Subject, pCSCaseAccess);
                pICSCase.Subject = Subject.m_sValue;
            }
            // Date fields are compared and written back as their Value text, not as parsed dates.
            if (FieldPublicEqual(pICSCase.Deadline_Date, DeadlineDate.Value, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, DeadlineDate, DeadlineDate.Value, pICSCase.Deadline_Date, pCSCaseAccess);
                pICSCase.Deadline_Date = DeadlineDate.Value;
            }
            if (FieldPublicEqual(pICSCase.Create_Date, CreationDate.Value, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, CreationDate, CreationDate.Value, pICSCase.Create_Date, pCSCaseAccess);
                pICSCase.Create_Date = CreationDate.Value;
            }
            if (FieldPublicEqual(pICSCase.Case_Resolved_Date, ResolvedDate.Value, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, ResolvedDate, ResolvedDate.Value, pICSCase.Case_Resolved_Date, pCSCaseAccess);
                pICSCase.Case_Resolved_Date = ResolvedDate.Value;
            }
            if (FieldPublicEqual(pICSCase.BillRate, BillingRate.m_dValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, BillingRate, Convert.ToString(BillingRate.m_dValue), Convert.ToString(pICSCase.BillRate), pCSCaseAccess);
                pICSCase.BillRate = BillingRate.m_dValue;
            }
            if (FieldPublicEqual(pICSCase.BillableTime, BillableTime.m_dValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, BillableTime, Convert.ToString(BillableTime.m_dValue), Convert.ToString(pICSCase.BillableTime), pCSCaseAccess);
                pICSCase.BillableTime = BillableTime.m_dValue;
            }
            if (FieldPublicEqual(pICSCase.Priority, Priority.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Priority, Convert.ToString(Priority.m_iValue), Convert.ToString(pICSCase.Priority), pCSCaseAccess);
                pICSCase.Priority = Priority.m_iValue;
            }
            if (FieldPublicEqual(pICSCase.Severity, Severity.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Severity, Convert.ToString(Severity.m_iValue), Convert.ToString(pICSCase.Severity), pCSCaseAccess);
                pICSCase.Severity = Severity.m_iValue;
            }
            if (FieldPublicEqual(pICSCase.Type, Type.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Type, Convert.ToString(Type.m_iValue), Convert.ToString(pICSCase.Type), pCSCaseAccess);
                pICSCase.Type = Type.m_iValue;
            }
            if (FieldPublicEqual(pICSCase.Reason, Reason.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Reason, Convert.ToString(Reason.m_iValue), Convert.ToString(pICSCase.Reason), pCSCaseAccess);
                pICSCase.Reason = Reason.m_iValue;
            }
            if (FieldPublicEqual(pICSCase.Origin, Origin.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Origin, Convert.ToString(Origin.m_iValue), Convert.ToString(pICSCase.Origin), pCSCaseAccess);
                pICSCase.Origin = Origin.m_iValue;
            }
            if (FieldPublicEqual(pICSCase.Queue, Queue.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Queue, Convert.ToString(Queue.m_iValue), Convert.ToString(pICSCase.Queue), pCSCaseAccess);
                pICSCase.Queue = Queue.m_iValue;
            }
            if (FieldPublicEqual(pICSCase.Class, 0, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Category, Convert.ToString(0), Convert.ToString(pICSCase.Class), pCSCaseAccess);
                pICSCase.Class = 0;
            }
            if (FieldPublicEqual(pICSCase.Area, 0, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, Product, Convert.ToString(0), Convert.ToString(pICSCase.Area), pCSCaseAccess);
                pICSCase.Area = 0;
            }
            if (FieldPublicEqual(pICSCase.Fee_Type, FeeType.m_iValue, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, FeeType, Convert.ToString(FeeType.m_iValue), Convert.ToString(pICSCase.Fee_Type), pCSCaseAccess);
                pICSCase.Fee_Type = FeeType.m_iValue;
            }

            // User fields are compared as ids. A non-empty key is converted with User.KeyToId, and
            // an empty key compares as an empty id. Assignee changes are reported through
            // bAssignedToChanged.
            string sAssignedToId = (0 < AssignedTo.m_sValue.Length) ? User.KeyToId(AssignedTo.m_sValue) : "";
            if (FieldPublicEqual(pICSCase.Assigned_To_Id, sAssignedToId, ref bAssignedToChanged))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, AssignedTo, sAssignedToId, pICSCase.Assigned_To_Id, pCSCaseAccess);
                pICSCase.Assigned_To_Id = sAssignedToId;
            }
            string sCaseOwnerId = (0 < CaseOwner.m_sValue.Length) ? User.KeyToId(CaseOwner.m_sValue) : "";
            if (FieldPublicEqual(pICSCase.Case_Owner_Id, sCaseOwnerId, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, CaseOwner, sCaseOwnerId, pICSCase.Case_Owner_Id, pCSCaseAccess);
                pICSCase.Case_Owner_Id = sCaseOwnerId;
            }
            string sResolvedById = (0 < ResolvedBy.m_sValue.Length) ? User.KeyToId(ResolvedBy.m_sValue) : "";
            if (FieldPublicEqual(pICSCase.Case_Resolved_By, sResolvedById, ref bModified))
            {
                if (!bSkipLog) EmailNotificationLogHelper(rm, ResolvedBy, sResolvedById, pICSCase.Case_Resolved_By, pCSCaseAccess);
                pICSCase.Case_Resolved_By = sResolvedById;
            }

            // A status or assignee change ends the method here with bModified set to true, and the
            // monitoring-list check below is skipped.
            if (bAssignedToChanged || bStatusChanged)
            {
                bModified = true;
                return true;
            }
            // The detailed list check runs only when nothing else changed, logging is enabled and
            // the mode is selected users.
            if (bModified || bSkipLog || NotifyFlag.m_iValue != 2)
            {
                return true;
            }
            UserList monitoringUsers = userAccess.ReadCaseMonitoringUserList(pICSCase);
            // A difference in count alone marks the case as modified. With equal counts, each
            // stored user's key must appear in MonitoringUsers. For example, stored A, B against
            // current A, C finds A, misses B, and marks the case modified.
            if (monitoringUsers.Count != MonitoringUsers.Count)
            {
                bModified = true;
                return true;
            }
            foreach (User user in monitoringUsers)
            {
                string sUserKey = user.Key;
                bool bFound = false;
                foreach (string sMonitoringUser in MonitoringUsers)
                {
                    if (sUserKey == sMonitoringUser)
                    {
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    bModified = true;
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a case key whose value is the id, the delimiter and the number as decimal text.
        /// Unlike UpdateKeyEquivalent, the second part is the given number rather than the blank
        /// resource text.
        /// </summary>
        internal static string ConstructKeyString(string caseId, int number)
        {
            MxKey caseKey = new MxKey();
            caseKey.ObjectName = StringRes.GetString("FIELD_VALUE_CSC");
            caseKey.Value = caseId.ToString() + MxKey.DELIM + Convert.ToString(number);
            return caseKey.ToString();
        }

        /// <summary>
        /// Keeps the inherited key in step with CaseId, with the blank resource text as the second
        /// part. Reset, InternalReset and ResetKey call it after changing CaseId, and any new code
        /// that changes CaseId needs to do the same.
        /// </summary>
        internal void UpdateKeyEquivalent()
        {
            m_key.ObjectName = StringRes.GetString("FIELD_VALUE_CSC");
            m_key.Value = CaseId.ToString() + MxKey.DELIM + StringRes.GetString("FIELD_VALUE_BLANK");
        }

        internal void SetKeyToICSCase(ref ICSCase pICSCase)
        {
            // Passes this instance's key as a string, so the static overload below decides which
            // record fields to set.
            SetKeyToICSCase(ref pICSCase, m_key.ToString());
        }

        /// <summary>
        /// A case key sets only Case_Id. Address book, company, individual and contact keys instead
        /// set Client_Id from the first key part and Client_Number to 0, between
        /// SubFilterStart(true, false) and SubFilterEnd. Any other key type throws
        /// MxKeyTypeException without changing the record.
        /// </summary>
        internal static void SetKeyToICSCase(ref ICSCase pICSCase, string sKey)
        {
            MxKey key = new MxKey(sKey);
            if (key.IsForObject(StringRes.GetString("FIELD_VALUE_CSC")))
            {
                pICSCase.Case_Id = key.Value1;
                return;
            }
            if (!key.IsForObject(StringRes.GetString("FIELD_VALUE_ABENTRY")) &&
                !key.IsForObject(StringRes.GetString("FIELD_VALUE_COMPANY")) &&
                !key.IsForObject(StringRes.GetString("FIELD_VALUE_INDIVIDUAL")) &&
                !key.IsForObject(StringRes.GetString("FIELD_VALUE_CONTACT")))
            {
                throw new MxKeyTypeException(sKey);
            }
            pICSCase.SubFilterStart(true, false);
            pICSCase.Client_Id = key.Value1;
            pICSCase.Client_Number = 0;
            pICSCase.SubFilterEnd();
        }

        /// <summary>
        /// Returns null for a null or empty key. Otherwise it returns the shared mask for that key,
        /// adding a new empty one on the first request. The lock makes the check and the add a
        /// single step for threads sharing the dictionary.
        /// </summary>
        internal static MandatoryFieldMask GetIdMandatoryMask(string sAddrBookKey)
        {
            if (string.IsNullOrEmpty(sAddrBookKey)) return null;
            lock (m_MandatoryFieldsMaskDict)
            {
                if (!m_MandatoryFieldsMaskDict.ContainsKey(sAddrBookKey))
                {
                    m_MandatoryFieldsMaskDict.Add(sAddrBookKey, new MandatoryFieldMask());
                }
                return m_MandatoryFieldsMaskDict[sAddrBookKey];
            }
        }

        /// <summary>
        /// Loads all field definitions once on the first lookup, then maps names to ids and returns
        /// -1 for unknown names. If two definitions had the same field name, Dictionary.Add would
        /// throw while the map is being built.
        /// </summary>
        internal int GetFieldId(string sFieldName)
        {
            if (m_FieldNameToIdMap == null)
            {
                m_FieldNameToIdMap = new Dictionary<string, int>();
                foreach (MxFieldDef fieldDef in MxFieldDef.ReadFieldDefinitions(null, null))
                {
                    m_FieldNameToIdMap.Add(fieldDef.FieldName, fieldDef.FieldId);
                }
            }
            if (m_FieldNameToIdMap.ContainsKey(sFieldName))
            {
                return m_FieldNameToIdMap[sFieldName];
            }
            return -1;
        }

        /// <summary>
        /// Resets the case key.
        /// </summary>
        public override void ResetKey(string sKey)
        {
            // Only case keys are accepted; any other type throws before CaseId changes. Only the
            // id part is used, and the key is rebuilt with the blank second part, so any number in
            // the given key is dropped.
            MxKey key = new MxKey(sKey);
            if (!key.IsForObject(StringRes.GetString("FIELD_VALUE_CSC")))
            {
                throw new MxKeyTypeException(sKey);
            }
            CaseId.m_sValue = key.Value1;
            UpdateKeyEquivalent();
        }

        /// <summary>
        /// Function to populate Mandatory Flag for Basic fields
        /// </summary>
        public void CheckMandatoryFields()
        {
            // The mask is split on both ',' and ':' and read as pairs of field id and flag. For
            // example, 327682:1,327690:0 splits into 327682, 1, 327690, 0: Priority becomes
            // mandatory and AssignedTo is skipped. An empty mask splits into a single element, so
            // the loop does not run, and the i + 1 bound drops an unpaired last element.
            char[] splitArray = { ',', ':' };
            string mandatoryMask;
            if (m_AddrBookKey != null && m_AddrBookKey.Length > 0)
            {
                // This reads under the same lock as GetIdMandatoryMask. A key with no entry yet
                // gives an empty mask here instead of creating an entry.
                lock (m_MandatoryFieldsMaskDict)
                {
                    mandatoryMask = m_MandatoryFieldsMaskDict.ContainsKey(m_AddrBookKey) ? m_MandatoryFieldsMaskDict[m_AddrBookKey].Mask : "";
                }
            }
            else
            {
                mandatoryMask = "";
            }
            string[] parts = mandatoryMask.Split(splitArray);
            for (int i = 0; i + 1 < parts.Length; i += 2)
            {
                // Only the first character of the flag part is read, and both 1 and 2 mark a field
                // mandatory. An empty flag part throws on the index, and a non-numeric id throws
                // from Convert.ToInt32; flags set by earlier pairs remain set either way.
                char flag = parts[i + 1][0];
                int fieldId = Convert.ToInt32(parts[i]);
                if ('1' != flag && '2' != flag) continue;
                // Ids not listed in the switch are ignored. Nothing here clears a flag, so a field
                // stays mandatory once either the mask or Reset has marked it.
                switch (fieldId)
                {
                    case 327682: Priority.m_bMandatory = true; break;
                    case 327683: Severity.m_bMandatory = true; break;
                    case 327684: Type.m_bMandatory = true; break;
                    case 327685: Reason.m_bMandatory = true; break;
                    case 327686: Origin.m_bMandatory = true; break;
                    case 327687: Category.m_bMandatory = true; break;
                    case 327688: Fee.m_bMandatory = true; break;
                    case 327689: FeeType.m_bMandatory = true; break;
                    case 327690: AssignedTo.m_bMandatory = true; break;
                    case 327691: DeadlineDate.m_bMandatory = true; break;
                    case 327693: ModifiedBy.m_bMandatory = true; break;
                    case 327694: LastModifyDate.m_bMandatory = true; break;
                    case 327696: Subject.m_bMandatory = true; break;
                    case 327697: Queue.m_bMandatory = true; break;
                    case 327698: Description.m_bMandatory = true; break;
                    case 327699: ResolvedBy.m_bMandatory = true; break;
                    case 327700: ResolvedDate.m_bMandatory = true; break;
                    case 327703: BillingRate.m_bMandatory = true; break;
                    case 327704: BillableTime.m_bMandatory = true; break;
                    case 327705: ArticleNumber.m_bMandatory = true; break;
                    case 327706: CaseOwner.m_bMandatory = true; break;
                    case 327707: Product.m_bMandatory = true; break;
                    case 327708: SolutionNumber.m_bMandatory = true; break;
                    case 327709: ContactName.m_bMandatory = true; break;
                }
            }
        }

        /// <summary>
        /// Applies the mask to one user-defined field by its type id. Unlike CheckMandatoryFields,
        /// this method can also clear the flag: an entry whose flag is 1 sets it, and any other
        /// number, including 2, clears it. The mask is read only when m_AddrBookKey is non-empty,
        /// through GetIdMandatoryMask, which creates an entry for a new key.
        /// </summary>
        public void SetBasicFieldMandatoryProperty(UdfDefinition udfField)
        {
            string mandatoryFieldMask = "";

            if (m_AddrBookKey != null && m_AddrBookKey.Length > 0) mandatoryFieldMask = GetIdMandatoryMask(m_AddrBookKey).Mask;

            if (mandatoryFieldMask != null)
            {
                foreach (string fieldMask in mandatoryFieldMask.Split(','))
                {
                    // Empty entries, such as the one after a trailing comma, are skipped before
                    // being split into id and flag.
                    if (String.IsNullOrEmpty(fieldMask))
                        continue;

                    string[] s = fieldMask.Split(':');
                    int id = Convert.ToInt32(s[0]);
                    int mandatory = Convert.ToInt32(s[1]);

                    // Entries with id 327707 apply only to type 60028. Entries with id 327687
                    // reach only the type 60025 check below.
                    if (id != 327687)
                    {
                        if (id != 327707)
                            continue;
                        if (60028 == udfField.m_iTypeId)
                        {
                            if (mandatory == 1)
                            {
                                udfField.m_bMandatory = true;
                            }
                            else
                            {
                                udfField.m_bMandatory = false;
                            }
                        }
                        continue;
                    }
                    if (60025 == udfField.m_iTypeId)
                    {
                        if (mandatory == 1)
                        {
                            udfField.m_bMandatory = true;
                        }
                        else
                        {
                            udfField.m_bMandatory = false;
                        }
                    }
                }
            }
        }

        #endregion IDispose

        #region static methods

        /// <summary>
        /// Construct MxKey equivalent.
        /// </summary>
        /// <param name="caseId"></param>
        /// <returns></returns>
        public String ConstructKeyEquivalent(String caseId)
        {
            // Builds the same form of key that UpdateKeyEquivalent stores, but for the given id
            // and without changing this instance. The local variable hides the inherited m_key.
            MxKey m_key = new MxKey();
            m_key.ObjectName = StringRes.GetString("FIELD_VALUE_CSC");
            m_key.Value = caseId.ToString() + MxKey.DELIM + StringRes.GetString("FIELD_VALUE_BLANK");
            return m_key.ToString();
        }

        /// <summary>
        /// As a static method, this method allow caller to get Id from Case Key. After calling this method, caller can
        /// perform action such as Read using Id instead of Key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="number">The number in case key, could be address book key or contact key.</param>
        /// <returns></returns>
        public static string GetCaseIdFromKey(string key, ref int number)
        {
            // Returns the first key part for any object type, but sets number only for case keys;
            // for other types number keeps the caller's value. Any parse failure returns null and
            // sets number to -1.
            try
            {
                MxKey mxKey = new MxKey(key);
                if (mxKey.IsForObject(StringRes.GetString("FIELD_VALUE_CSC")))
                    number = Convert.ToInt32(mxKey.Value2);
                return mxKey.Value1;
            }
            catch (Exception)
            {
                number = -1;
                return null;
            }
        }

        /// <summary>
        /// As a static method, this method allow caller to construct case key using case id and number.
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="Number"></param>
        /// <returns></returns>
        public static string ToCaseKey(String Id, int Number)
        {
            return ConstructKeyString(Id, Number);
        }

        /// <summary>
        /// Turns one field change into readable old and new texts and passes them to
        /// AppendToChangedFieldsNote. Date fields are reformatted in the access object's culture,
        /// and option-list fields are mapped to display texts where possible. The contact key and
        /// notify flag fields return without a note, because UpdateICSCase describes those changes
        /// itself.
        /// </summary>
        internal void EmailNotificationLogHelper(ResourceManager rm, MxField field, String newValue, String oldValue, CSCaseAccess pCSCaseAccess)
        {
            MxField mxField = field;
            // A change to AssignedTo sets bit 4 in the access object's m_ReadKind. The reference
            // comparison identifies this instance's own field object, and the bit is set before
            // any early return.
            if ((object)mxField == (object)AssignedTo) pCSCaseAccess.m_ReadKind |= 4;
            CultureInfo cultureInfo = pCSCaseAccess.m_oObjectCulture;
            String newValInLog = newValue;
            String oldValInLog = oldValue;
            // GetType().Equals tests the exact runtime type, so an object of a class derived from
            // MxDateTime would not take this branch.
            if (field.GetType().Equals(typeof(MxDateTime)))
            {
                String fieldName = field.m_sFieldName;
                // Deadline and resolved dates keep their time: they are written with the short
                // date pattern, a space text and the short time pattern. Every other date field is
                // written with the short date only. Empty values stay empty, and a non-empty value
                // that DateTime.Parse rejects throws out of this method, because this part is
                // outside the try.
                if (0 != fieldName.CompareTo(StringRes.GetString("FIELD_NAME_DEADLINE_DATE")) &&
                    0 != field.m_sFieldName.CompareTo(StringRes.GetString("FIELD_NAME_RESOLVED_DATE")))
                {
                    if (0 < newValue.Length)
                    {
                        DateTime news = System.DateTime.Parse(newValue);
                        newValInLog = news.ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo);
                    }
                    if (0 < oldValue.Length)
                    {
                        DateTime old = System.DateTime.Parse(oldValue);
                        oldValInLog = old.ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo);
                    }
                }
                else
                {
                    if (0 < newValue.Length)
                    {
                        DateTime news = System.DateTime.Parse(newValue);
                        newValInLog = news.ToString(
                            cultureInfo.DateTimeFormat.ShortDatePattern + StringRes.GetString("FIELD_VALUE_SPACE") + cultureInfo.DateTimeFormat.ShortTimePattern, cultureInfo);
                    }
                    if (0 < oldValue.Length)
                    {
                        DateTime old = System.DateTime.Parse(oldValue);
                        oldValInLog = old.ToString(
                               cultureInfo.DateTimeFormat.ShortDatePattern + StringRes.GetString("FIELD_VALUE_SPACE") + cultureInfo.DateTimeFormat.ShortTimePattern, cultureInfo);
                    }
                }
            }
            else if (0 == field.m_sFieldName.CompareTo(StringRes.GetString("FIELD_NAME_CONTACT_KEY")) ||
                0 == field.m_sFieldName.CompareTo(StringRes.GetString("FIELD_NAME_NOTIFY_FLAG")))
            {
                return;
            }

            // The lookup runs for any field with a positive option list id, but only integer
            // fields get through it. For a user field such as AssignedTo, Convert.ToInt32 on the
            // id text throws into the empty catch, so the raw ids are logged.
            try
            {
                int p52;
                p52 = field.m_iOptionListId;
                if (0 < p52)
                {
                    int p53;
                    p53 = p52;
                    OptionList optionList = new OptionAccess(pCSCaseAccess.m_pMaHost, pCSCaseAccess.m_sLoginString).ReadList(p53);
                    // newval comes from the field's current m_iValue rather than the newValue
                    // text; the callers in UpdateICSCase pass the same value both ways.
                    Int32 oldval = Convert.ToInt32(oldValue);
                    Int32 newval = (field as MxInteger).m_iValue;


                    // A single pass replaces both values with display texts. For example, old 3
                    // and new 5 with options 3 and 5 give both display texts, while a value with
                    // no matching option keeps its number. Because of the continue after the
                    // old-value match, an option matching both values replaces only the old text.
                    for (int i = 0; i < (optionList).Count; i++)
                    {
                        Option option = optionList[i];
                        Int32 sFieldVal = Convert.ToInt32(option.m_sFieldVal);

                        if (sFieldVal == oldval)
                        {
                            oldValInLog = option.m_sDisplayVal;
                            continue;
                        }
                        if (sFieldVal == newval)
                        {
                            newValInLog = option.m_sDisplayVal;
                            continue;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // The field's own name is passed so that AppendToChangedFieldsNote can record its id
            // next to the note line.
            AppendToChangedFieldsNote(rm, field.m_sFieldName,
                field.m_sFieldLabel, oldValInLog, newValInLog);
        }

        /// <summary>
        /// Replaces every {argument} of a template text with its value.
        /// </summary>
        internal static String ReplaceTemplateArguments(String templateText, AbEntryAccess pAbEntryAccess, CSCase pCSCase, User pOwner,
            Company pCompany, Individual pIndividual, Contact pContact, UserList pUsers,
            String sHtmlHost, String sResolutionType, String pupleEmailUrl,
            Dictionary<string, string> htCustomerFieldLabels, CultureInfo cultureInfo,
            string sLongDate)
        {
            // Works as a single-pass state machine. Text outside braces is copied, and the text
            // between a '{' and the next '}' is replaced by its value; for example, a{X}b becomes
            // a, then X's value, then b. Nesting is not tracked: a '{' inside an argument becomes
            // part of its name. An unclosed '{' drops the rest of the text, and '{}' produces
            // nothing.
            StringBuilder result = new StringBuilder();
            StringBuilder argument = new StringBuilder();
            bool bInArgument = false;
            foreach (char c in templateText.ToCharArray())
            {
                if (!bInArgument)
                {
                    if ('{' == c)
                        bInArgument = true;
                    else
                        result.Append(c);
                }
                else if ('}' == c)
                {
                    if (0 < argument.Length)
                    {
                        string sArgument = argument.ToString();
                        // A trailing macro suffix is removed by dropping one character, and
                        // new-line texts inside the name become spaces, so an argument broken
                        // across lines can still match a macro name.
                        if (sArgument.EndsWith(StringRes.GetString("CS_MACRO_SUFFIX")))
                        {
                            sArgument = sArgument.Substring(0, sArgument.Length - 1);
                        }
                        sArgument = sArgument.Replace(StringRes.GetString("FIELD_VALUE_NEW_LINE"), StringRes.GetString("FIELD_VALUE_SPACE"));
                        result.Append(GetTemplateArgumentValue(sArgument, pAbEntryAccess, pCSCase, pOwner, pCompany, pIndividual, pContact, pUsers,
                            sHtmlHost, sResolutionType, pupleEmailUrl, htCustomerFieldLabels, cultureInfo, sLongDate));
                    }
                    // The buffer is cleared after every closing brace, including after empty
                    // arguments, so the next argument starts empty.
                    argument.Remove(0, argument.Length);
                    bInArgument = false;
                }
                else
                {
                    argument.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// function to replace argument of a template with relevant value and return
        /// </summary>
        internal static String GetTemplateArgumentValue(String templateArgument, AbEntryAccess pAbEntryAccess, CSCase pCSCase, User pOwner,
            Company pCompany, Individual pIndividual, Contact pContact, UserList pUsers,
            String sHtmlHost, String sResolutionType, String pupleEmailUrl,
            Dictionary<string, string> htCustomerFieldLabels, CultureInfo cultureInfo,
            string sLongDate
            )
        {
            //the returned value for unknown field
            String returnStr = StringRes.GetString("CS_MACRO_UNKNOWN_PREFIX") + templateArgument + StringRes.GetString("CS_MACRO_UNKNOWN_SUFFIX");
            // An empty argument returns the unknown-macro text, which is the prefix and suffix
            // resources around the empty name.
            if (0 == templateArgument.Length) return returnStr;

            // pOwner must not be null. Its calendar setting decides whether the creation, modify
            // and resolved dates use the short format, and its details supply every current-user
            // macro.
            bool bUserDateFormat = pOwner.Calendar.UseShortDateFormat.Value;
            string sDateSeparator = StringRes.GetString("FIELD_VALUE_DATE_SEPARATOR");

            // Each line tries one macro name in order and returns at the first match.
            // GetMacroValue returns true for a matching name even when the value is empty, so a
            // matched macro never falls through to later lines or to the custom labels. Each line
            // evaluates its value before the names are compared, so every lookup on the lines
            // before the match also runs.
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CASE_ID"), pCSCase.CaseId.m_sValue, MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_ASSIGNEDTO"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_ASSIGNED_TO"), cultureInfo).ToString(), MergeTransformTypeFriendlyUserName, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_BILLABLETIME"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_BILLABLE_TIME"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_BILLINGRATE"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_BILLING_RATE"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CASE_FEETYPE"), pCSCase.FeeTypeName.m_sValue, MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CASE_AGE"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_CASE_AGE"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_EMAIL_URL"), pupleEmailUrl, MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_EMAIL_LINK"), pupleEmailUrl, MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CREATOR"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_CREATOR"), cultureInfo).ToString(), MergeTransformTypeFriendlyUserName, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CREATED_BY"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_CREATOR"), cultureInfo).ToString(), MergeTransformTypeFriendlyUserName, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_FEE"), pCSCase.FieldViewValue(StringRes.GetString("PTCP_FEE"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_MODIFIED_BY"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_MODIFIED_BY"), cultureInfo).ToString(), MergeTransformTypeFriendlyUserName, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_LAST_MODIFIED_BY"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_MODIFIED_BY"), cultureInfo).ToString(), MergeTransformTypeFriendlyUserName, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CASE_NUMBER"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_CASE_NUMBER"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_ORIGIN"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_VIEW_CS_ORIGIN"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CASE_OWNER"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_CASE_OWNER"), cultureInfo).ToString(), MergeTransformTypeFriendlyUserName, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_RESOLUTION_TYPE"), sResolutionType, MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_RESOLUTION_TYPE_NAME"), sResolutionType, MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CASE_QUEUE"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_VIEW_CS_QUEUE"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_REASON"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_VIEW_CS_REASON"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_SOLUTION"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_CASE_SOLUTION_ID"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CLIENT_LINK_URL"), sHtmlHost, MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_TYPE"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_VIEW_CS_TYPE"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_PARENT_COMPANY"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_CASE_COMPANY"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CLIENT_NAME"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_CASE_COMPANY"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CASE_CONTACT_NAME"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_CASE_CONTACT_NAME"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            // Date macros pass the view value, the date separator and the long date text.
            // GetMacroValue splits at the first separator, reformats only the date part and
            // appends the remainder after it.
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CREATION_DATE"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_CREATION_DATE"), cultureInfo, bUserDateFormat).ToString() + sDateSeparator + sLongDate, MergeTransformTypeDateOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_DESCRIPTION"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_DESCRIPTION"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_ELAPSEDTIME"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_VIEW_ELAPSED_TIME"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            // The deadline macros use DeadlineDate.ToString() directly instead of a view value.
            // Their date forms use the date-only transform and their time forms the time-only
            // transform.
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_DEADLINE_DATE"), pCSCase.DeadlineDate.ToString(), MergeTransformTypeDateOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_ACTION_DUE"), pCSCase.DeadlineDate.ToString(), MergeTransformTypeDateOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_DEADLINE_TIME"), pCSCase.DeadlineDate.ToString(), MergeTransformTypeTimeOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_ACTION_DUE_TIME"), pCSCase.DeadlineDate.ToString(), MergeTransformTypeTimeOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_MODIFIED_DATE"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_LAST_MODIFY_DATE"), cultureInfo, bUserDateFormat).ToString() + sDateSeparator + sLongDate, MergeTransformTypeDateOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_LAST_MODIFY_DATE"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_LAST_MODIFY_DATE"), cultureInfo, bUserDateFormat).ToString() + sDateSeparator + sLongDate, MergeTransformTypeDateOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_CS_PRIORITY"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_VIEW_CASE_PRIORITY"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_RESOLVED_BY"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_RESOLVED_BY"), cultureInfo).ToString(), MergeTransformTypeFriendlyUserName, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_RESOLVED_DATE"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_RESOLVED_DATE"), cultureInfo, bUserDateFormat).ToString() + sDateSeparator + sLongDate, MergeTransformTypeDateOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_DATE_RESOLVED"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_RESOLVED_DATE"), cultureInfo, bUserDateFormat).ToString() + sDateSeparator + sLongDate, MergeTransformTypeDateOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_CS_SEVERITY"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_VIEW_CASE_SEVERITY"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_STATUS"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_VIEW_CASE_STATUS"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_SUBJECT"), pCSCase.FieldViewValue(StringRes.GetString("FIELD_NAME_SUBJECT"), cultureInfo).ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            // The current-user macros read from pOwner's details. The state and province macros
            // share one value, and so do the postal and zip macros.
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_ADDRESS1"), pOwner.Details.AddressLine1.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_ADDRESS2"), pOwner.Details.AddressLine2.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_CITY"), pOwner.Details.City.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_COMPANY"), pOwner.Details.Company.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_COUNTRY"), pOwner.Details.Country.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_DEPARTMENT"), pOwner.Details.Department.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_FULL_NAME"), pOwner.DisplayName.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_DIVISION"), pOwner.Details.Division.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_EMAIL"), pOwner.Details.EmailAddress.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_FIRST_NAME"), pOwner.Details.FirstName.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_LAST_NAME"), pOwner.Details.LastName.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_INITIALS"), pOwner.Details.Initial.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_MRMS"), pOwner.Details.MrMs.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_PHONE1"), pOwner.Details.Phone1.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_EXT1"), pOwner.Details.Phone1Extension.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_PHONE2"), pOwner.Details.Phone2.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_EXT2"), pOwner.Details.Phone2Extension.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_PHONE3"), pOwner.Details.Phone3.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_EXT3"), pOwner.Details.Phone3Extension.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_PHONE4"), pOwner.Details.Phone4.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_EXT4"), pOwner.Details.Phone4Extension.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_POSITION"), pOwner.Details.Position.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_SALUTATION"), pOwner.Details.Salutation.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_PROVINCE"), pOwner.Details.StateProvince.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_STATE"), pOwner.Details.StateProvince.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_WEBSITE"), pOwner.Details.WebSite.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_POSTAL"), pOwner.Details.ZipCode.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_USER_ZIP"), pOwner.Details.ZipCode.ToString(), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            // Some macros are matched only to produce an empty result, because their value is an
            // empty string. If the argument contains the macro suffix, the unknown-macro text is
            // returned instead.
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_9293"), "", MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            // The current date and time come from DateTime.Now, formatted with MxDateTime's
            // pattern, and then pass through the date-only or time-only transform.
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_DATE"), DateTime.Now.ToString(MxDateTime.MxDateTimePattern), MergeTransformTypeDateOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CURRENT_TIME"), DateTime.Now.ToString(MxDateTime.MxDateTimePattern), MergeTransformTypeTimeOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_9338"), DateTime.Now.ToString(MxDateTime.MxDateTimePattern), MergeTransformTypeDateOnly, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_9223"), DateTime.Now.ToString(MxDateTime.MxDateTimePattern), MergeTransformTypeTimeOnly, ref returnStr, cultureInfo)) return returnStr;
            // Address book macros read from the contact if one is given, otherwise the individual,
            // otherwise the company. The few that call GetAbEntryFieldValue read through
            // pAbEntryAccess instead of FieldViewValue.
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_ACCOUNT_MANAGER"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_ACCOUNT_MANAGER"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeFriendlyUserName, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_ACCOUNT_MGR_NAME"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_ACCOUNT_MANAGER"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeFriendlyUserName, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_FIRST_NAME"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_FIRST_NAME"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CONTACT_FIRST_NAME"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_FIRST_NAME"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_LAST_NAME"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_LAST_NAME"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CONTACT_LAST_NAME"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_LAST_NAME"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_CS_CATEGORY"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_CS_CATEGORY"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_COMPANY"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_COMPANY"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_COMPANY_NAME"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_COMPANY"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_VALUE_COMPANY"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_31529"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_COMPANY_USER_ID"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_27872"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_CNTC_USER_ID"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_27872"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_24259"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24259"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_24388"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24388"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_24399"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24399"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_24088"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_26383"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_31311"), GetAbEntryFieldValue(StringRes.GetString("FIELD_NAME_15356"), pCompany, pIndividual, pContact, pAbEntryAccess), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_31397"), GetAbEntryFieldValue(StringRes.GetString("FIELD_NAME_15242"), pCompany, pIndividual, pContact, pAbEntryAccess), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15256"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_26329"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15274"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_26292"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15294"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_26127"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15186"), "", MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15190"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24478"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_24467"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24478"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15201"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_25757"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15213"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_CLIENT_ID"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15228"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_CLIENT_ID"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15115"), "", MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15143"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24575"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_24565"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24575"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15153"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_31107"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15165"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24462"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15043"), "", MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_24276"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24284"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_24197"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24205"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_24246"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24254"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15060"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24671"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15080"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24671"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15100"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24671"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_24291"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24309"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_24212"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24309"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_24133"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24309"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_14992"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_25616"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_24496"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24496"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_1808"), "", MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15003"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_25683"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15015"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_32485"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15026"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_31735"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("FIELD_NAME_24505"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24505"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_15037"), "", MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_14931"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24356"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_14946"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24356"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_24123"), GetAbEntryFieldValue(StringRes.GetString("FIELD_NAME_24115"), pCompany, pIndividual, pContact, pAbEntryAccess), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_14972"), GetAbEntryFieldValue(StringRes.GetString("FIELD_NAME_24115"), pCompany, pIndividual, pContact, pAbEntryAccess), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_14853"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24379"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_14857"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24379"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;
            if (GetMacroValue(templateArgument, pUsers, StringRes.GetString("CS_MACRO_14875"), GetAbEntryFieldViewValue(StringRes.GetString("FIELD_NAME_24379"), pCompany, pIndividual, pContact, cultureInfo), MergeTransformTypeNone, ref returnStr, cultureInfo)) return returnStr;

            #region possible values from the htCustomerFieldLabels in the contact's console

            // The custom labels are consulted only after every built-in macro has failed to match.
            // A known key returns its value and an unknown key returns an empty string, so the
            // unknown-macro text is returned only when no dictionary is passed.
            if (htCustomerFieldLabels != null)
            {
                if (htCustomerFieldLabels.ContainsKey(templateArgument))
                    return htCustomerFieldLabels[templateArgument];
                else
                    return string.Empty;
            }

            #endregion
            return returnStr;
        }

        /// <summary>
        /// Returns true and the value in sReturn when templateArgument names the given macro.
        /// </summary>
        internal static bool GetMacroValue(String templateArgument, UserList pUsers, String sMacro, String sValue,
            int iTransformType, ref String sReturn, CultureInfo cultureInfo)
        {
            // A match needs the argument to equal the macro name either alone or followed by the
            // suffix. String.CompareTo is a culture-sensitive comparison that returns 0 for equal
            // strings.
            if (0 != templateArgument.CompareTo(sMacro) &&
                0 != templateArgument.CompareTo(sMacro + StringRes.GetString("CS_MACRO_SUFFIX")))
            {
                return false;
            }
            // A non-empty value is transformed according to its type. An empty value gives the
            // unknown text when the argument contains the suffix anywhere, and an empty string
            // otherwise; the result is still a match in both cases.
            if (0 < sValue.Length)
            {
                if (iTransformType == MergeTransformTypeFriendlyUserName)
                {
                    // Friendly names are resolved through User.GetDisplayName with the given users
                    // and a new, empty group list.
                    sReturn = User.GetDisplayName(pUsers, new GroupList(), sValue);
                }
                else if (iTransformType == MergeTransformTypeDateOnly)
                {
                    try
                    {
                        // The value may carry extra text after a date separator, as the creation,
                        // modify and resolved macros build it. Only the part before the separator
                        // is parsed. The result is the culture's month-day pattern plus the year
                        // format resource, followed by the remainder. If parsing fails, the result
                        // is an empty string, not the raw value.
                        string sDate = sValue;
                        string sRest = "";
                        int iSeparator = sValue.IndexOf(StringRes.GetString("FIELD_VALUE_DATE_SEPARATOR"));
                        if (iSeparator >= 0)
                        {
                            sDate = sValue.Substring(0, iSeparator);
                            sRest = sValue.Substring(iSeparator + 1);
                        }
                        DateTime date = DateTime.Parse(sDate);
                        sReturn = date.ToString(cultureInfo.DateTimeFormat.MonthDayPattern + StringRes.GetString("CS_MACRO_YEAR_FORMAT")) + sRest;
                    }
                    catch (Exception)
                    {
                        sReturn = "";
                    }
                }
                else if (iTransformType == MergeTransformTypeTimeOnly)
                {
                    try
                    {
                        // The whole value is parsed and written with the culture's short time
                        // pattern. A parse failure gives an empty string.
                        DateTime time = DateTime.Parse(sValue);
                        sReturn = time.ToString(cultureInfo.DateTimeFormat.ShortTimePattern);
                    }
                    catch (Exception)
                    {
                        sReturn = "";
                    }
                }
                else
                {
                    sReturn = sValue;
                }
            }
            else if (-1 < templateArgument.IndexOf(StringRes.GetString("CS_MACRO_SUFFIX")))
            {
                sReturn = StringRes.GetString("CS_MACRO_UNKNOWN_PREFIX") + templateArgument + StringRes.GetString("CS_MACRO_UNKNOWN_SUFFIX");
            }
            else
            {
                sReturn = "";
            }
            return true;
        }

        /// <summary>
        /// Checks the contact first, then the individual, then the company, and returns an empty
        /// string when all three are null.
        /// </summary>
        internal static string GetAbEntryFieldViewValue(string sFieldName, Company pCompany, Individual pIndividual, Contact pContact, CultureInfo cultureInfo)
        {
            if (pContact != null) return pContact.FieldViewValue(sFieldName, cultureInfo).ToString();
            if (pIndividual != null) return pIndividual.FieldViewValue(sFieldName, cultureInfo).ToString();
            if (pCompany != null) return pCompany.FieldViewValue(sFieldName, cultureInfo).ToString();
            return "";
        }

        /// <summary>
        /// Uses the same precedence as GetAbEntryFieldViewValue, but reads through pAbEntryAccess,
        /// which must not be null when any entry is given.
        /// </summary>
        internal static string GetAbEntryFieldValue(string sFieldName, Company pCompany, Individual pIndividual, Contact pContact, AbEntryAccess pAbEntryAccess)
        {
            if (pContact != null) return pAbEntryAccess.GetAbEntryFieldValue(pContact, sFieldName, null);
            if (pIndividual != null) return pAbEntryAccess.GetAbEntryFieldValue(pIndividual, sFieldName, null);
            if (pCompany != null) return pAbEntryAccess.GetAbEntryFieldValue(pCompany, sFieldName, null);
            return "";
        }

        /// <summary>
        /// Maps the three level values to their name resources. Any other value, including 0, gives
        /// an empty string.
        /// </summary>
        internal static string GetLevelName(int iLevel)
        {
            switch (iLevel)
            {
                case 57900:
                    return StringRes.GetString("CS_LEVEL_NAME_0");
                case 57901:
                    return StringRes.GetString("CS_LEVEL_NAME_1");
                case 57902:
                    return StringRes.GetString("CS_LEVEL_NAME_2");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Uses the label resources through rm, unlike GetLevelName, which uses the name resources.
        /// A value outside the three cases leaves the current name unchanged rather than clearing
        /// it.
        /// </summary>
        internal void SetPriorityAndSeverityNames(ResourceManager rm)
        {
            switch (Priority.m_iValue)
            {
                case 57900:
                    PriorityName.m_sValue = GetStringValue(rm, "CS_LEVEL_LABEL_0");
                    break;
                case 57901:
                    PriorityName.m_sValue = GetStringValue(rm, "CS_LEVEL_LABEL_1");
                    break;
                case 57902:
                    PriorityName.m_sValue = GetStringValue(rm, "CS_LEVEL_LABEL_2");
                    break;
            }
            switch (Severity.m_iValue)
            {
                case 57900:
                    SeverityName.m_sValue = GetStringValue(rm, "CS_LEVEL_LABEL_0");
                    break;
                case 57901:
                    SeverityName.m_sValue = GetStringValue(rm, "CS_LEVEL_LABEL_1");
                    break;
                case 57902:
                    SeverityName.m_sValue = GetStringValue(rm, "CS_LEVEL_LABEL_2");
                    break;
            }
        }

        #endregion static methods

        /// <summary>
        /// Key of the parent address book entry.
        /// </summary>
        public string ParentKey
        {
            // The getter always returns an ABENTRY key built from the text of ClientId and
            // ClientNumber, whatever key type was used to set the parent. For example, a contact
            // parent gives an ABENTRY key with number 0.
            get
            {
                MxKey parentKey = new MxKey();
                parentKey.ObjectName = StringRes.GetString("FIELD_VALUE_ABENTRY");
                parentKey.Value = ClientId.ToString() + MxKey.DELIM + ClientNumber.ToString();
                return parentKey.ToString();
            }
            // The new key is applied only while ClientId is modifiable. SetParentKey locks the
            // client fields when a parent key is given, then unlocks them again when MxKey.IsEmpty
            // reports the object key as empty.
            set
            {
                MxKey parentKey = new MxKey(value);
                if (ClientId.m_bModifiable)
                {
                    ClientId.Value = parentKey.Value1;
                    ClientNumber.SetCheckedValue(Convert.ToInt32(parentKey.Value2));
                }
            }
        }

        public string DataMachineName
        {
            // Reset sets this value to an empty string.
            get { return m_sDataMachineName; }
        }

        /// <summary>
        /// Fills the shared table only once. For each age key, the custom label for this instance's
        /// address book and user is used when it exists; otherwise the assembly resource is used.
        /// Entries are stored under the resolved resource key, not under the literal names in the
        /// array.
        /// </summary>
        private void InitializeTimePeriodNames()
        {
            if (hashTimePeriodNames == null)
            {
                hashTimePeriodNames = new Hashtable();
                ResourceManager rm = new ResourceManager(StringRes.GetString("RESOURCE_BASE_NAME"), GetType().Assembly);
                string[] timePeriodKeys = { "CS_AGE_YEARS", "CS_AGE_YEAR", "CS_AGE_MONTHS", "CS_AGE_MONTH", "CS_AGE_DAYS", "CS_AGE_DAY",
                    "CS_AGE_HOURS", "CS_AGE_HOUR", "CS_AGE_MINUTES", "CS_AGE_MINUTE", "CS_AGE_NOW" };
                foreach (string sKey in timePeriodKeys)
                {
                    string sResourceKey = StringRes.GetString(sKey);
                    string sName = MxAbObject.GetCustomLabels(m_AddrBookKey, m_CustomizationUserId)[sResourceKey];
                    if (sName == null)
                    {
                        sName = rm.GetString(sResourceKey);
                    }
                    hashTimePeriodNames.Add(sResourceKey, sName);
                }
            }
        }

        private static string GetTimePeriodName(string sKey)
        {
            // Looks up the text under the resolved resource key, the same key
            // InitializeTimePeriodNames stored it under.
            return hashTimePeriodNames[StringRes.GetString(sKey)].ToString();
        }

        /// <summary>
        /// Picks the largest unit, with thresholds that round by about five percent. From 0.95 days
        /// on, years (counted as 365 days) are used above 1.05, a single year from 0.95, then
        /// months (counted as 30 days) the same way, then days. For example, 400 days is about
        /// 1.096 years and gets the plural text, 350 days is 0.959 years and gets the single-year
        /// text, and 40 days is 1.33 months.
        /// </summary>
        private static string GetTimePeriodText(TimeSpan span)
        {
            string sNumberFormat = StringRes.GetString("CS_AGE_NUMBER_FORMAT");
            double dDays = span.TotalDays;
            if (0.9499999 <= dDays)
            {
                double dYears = dDays / 365d;
                double dMonths = dDays / 30d;
                if (dYears > 1.0499999)
                    return String.Format(GetTimePeriodName("CS_AGE_YEARS"), dYears.ToString(sNumberFormat));
                if (dYears > 0.9499999)
                    return String.Format(GetTimePeriodName("CS_AGE_YEAR"), (1d).ToString(sNumberFormat));
                if (dMonths > 1.0499999)
                    return String.Format(GetTimePeriodName("CS_AGE_MONTHS"), dMonths.ToString(sNumberFormat));
                if (dMonths > 0.9499999)
                    return String.Format(GetTimePeriodName("CS_AGE_MONTH"), (1d).ToString(sNumberFormat));
                if (dDays > 1.0499999)
                    return String.Format(GetTimePeriodName("CS_AGE_DAYS"), dDays.ToString(sNumberFormat));
                return String.Format(GetTimePeriodName("CS_AGE_DAY"), (1d).ToString(sNumberFormat));
            }
            // Spans under 0.95 days fall through to hours with the same thresholds. For example,
            // 1.5 hours uses the plural text, and 57 minutes is exactly 0.95 hours, so it gets the
            // single-hour text.
            double dHours = span.TotalHours;
            if (0.9499999 <= dHours)
            {
                if (dHours > 1.0499999)
                    return String.Format(GetTimePeriodName("CS_AGE_HOURS"), dHours.ToString(sNumberFormat));
                return String.Format(GetTimePeriodName("CS_AGE_HOUR"), (1d).ToString(sNumberFormat));
            }
            // Uses the Minutes component rather than TotalMinutes; below 0.95 hours this is at
            // most 56. Negative spans, such as a creation date after nowTime, end with the now
            // text. The single-minute text is returned without being formatted.
            int iMinutes = span.Minutes;
            if (iMinutes > 0)
            {
                if (iMinutes > 1)
                    return String.Format(GetTimePeriodName("CS_AGE_MINUTES"), iMinutes);
                return GetTimePeriodName("CS_AGE_MINUTE");
            }
            return GetTimePeriodName("CS_AGE_NOW");
        }

        /// <summary>
        /// Clears CaseAge first, so an empty or unparsable creation date leaves it empty.
        /// ElapsedMinutes and CaseAgeMinutes both receive the same rounded total, and
        /// SetElapsedTime may later replace ElapsedMinutes for resolved cases. A total too large
        /// for an int throws before CaseAge is set, and the empty catch then leaves CaseAge empty.
        /// </summary>
        private void SetCaseAge(DateTime nowTime)
        {
            InitializeTimePeriodNames();
            CaseAge.m_sValue = "";
            if (0 == CreationDate.Value.Length) return;
            try
            {
                DateTime creationDate = DateTime.Parse(CreationDate.Value);
                TimeSpan span = nowTime.Subtract(creationDate);
                ElapsedMinutes.m_iValue = Convert.ToInt32(span.TotalMinutes);
                CaseAgeMinutes.m_iValue = Convert.ToInt32(span.TotalMinutes);
                CaseAge.m_sValue = GetTimePeriodText(span);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A case counts as resolved when any option in the list has a field value equal to Status;
        /// options whose value does not parse are skipped. Cases that are not resolved, or that
        /// have no resolved date, reuse the age text. Otherwise the span from creation to
        /// resolution is formatted. optionList must not be null, because the loop runs before any
        /// check.
        /// </summary>
        private void SetElapsedTime(OptionList optionList)
        {
            ElapsedTime.m_sValue = "";
            if (0 == CreationDate.Value.Length) return;
            bool bResolved = false;
            foreach (object item in optionList)
            {
                try
                {
                    Option option = item as Option;
                    if (int.Parse(option.m_sFieldVal) == Status.m_iValue)
                    {
                        bResolved = true;
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
            // ElapsedMinutes keeps the value SetCaseAge gave it on this path, so it then matches
            // CaseAgeMinutes.
            if (!bResolved || 0 == ResolvedDate.Value.Length)
            {
                ElapsedTime.m_sValue = CaseAge.m_sValue;
                return;
            }
            try
            {
                DateTime creationDate = DateTime.Parse(CreationDate.Value);
                TimeSpan span = DateTime.Parse(ResolvedDate.Value).Subtract(creationDate);
                InitializeTimePeriodNames();
                ElapsedMinutes.m_iValue = Convert.ToInt32(span.TotalMinutes);
                ElapsedTime.m_sValue = GetTimePeriodText(span);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An empty key leaves the client fields as they are. Address book, company, individual and
        /// parent keys set the client id and number from the two key parts. A contact key sets the
        /// client id from its first part and the number to 0, and stores the whole key as
        /// ContactKey. Any other type throws MxKeyTypeException.
        /// </summary>
        private void SetParentKey(string sParentKey)
        {
            if (!MxKey.IsEmpty(sParentKey))
            {
                MxKey parentKey = new MxKey(sParentKey);
                if (parentKey.IsForObject(StringRes.GetString("FIELD_VALUE_ABENTRY")) ||
                    parentKey.IsForObject(StringRes.GetString("FIELD_VALUE_COMPANY")) ||
                    parentKey.IsForObject(StringRes.GetString("FIELD_VALUE_INDIVIDUAL")) ||
                    parentKey.IsForObject(StringRes.GetString("FIELD_VALUE_ABENTRY_PARENT")))
                {
                    ClientId.m_sValue = parentKey.Value1;
                    ClientId.m_bModifiable = false;
                    // A number part that is not an integer throws FormatException here, and the
                    // calling constructor then disposes the instance.
                    ClientNumber.m_iValue = Convert.ToInt32(parentKey.Value2);
                    ClientNumber.m_bModifiable = false;
                }
                else if (parentKey.IsForObject(StringRes.GetString("FIELD_VALUE_CONTACT")))
                {
                    ClientId.m_sValue = parentKey.Value1;
                    ClientId.m_bModifiable = false;
                    ClientNumber.m_iValue = 0;
                    ClientNumber.m_bModifiable = false;
                    ContactKey.m_sValue = parentKey.ToString();
                }
                else
                {
                    throw new MxKeyTypeException(sParentKey);
                }
            }
            if (MxKey.IsEmpty(m_key.ToString()))
            {
                ClientId.m_bModifiable = true;
                ClientNumber.m_bModifiable = true;
            }
        }

        private void InternalCleanup() { }

        /// <summary>
        /// Copies the source case value by value, reading dates through Value and writing them
        /// through ValueNoCheck. RecordId, CaseId, CaseNumber, ClientId, ClientNumber and
        /// MonitoringUsers are not copied, so the copy keeps its own key, its parent and an empty
        /// monitoring list.
        /// </summary>
        private void ClonableConstructorInit(CSCase sourceCSOCase)
        {
            Status.m_iValue = sourceCSOCase.Status.m_iValue;
            Description.m_sValue = sourceCSOCase.Description.m_sValue;
            Fee.m_dValue = sourceCSOCase.Fee.m_dValue;
            CaseOwner.m_sValue = sourceCSOCase.CaseOwner.m_sValue;
            AssignedTo.m_sValue = sourceCSOCase.AssignedTo.m_sValue;
            ResolvedBy.m_sValue = sourceCSOCase.ResolvedBy.m_sValue;
            DeadlineDate.ValueNoCheck = sourceCSOCase.DeadlineDate.Value;
            SolutionId.m_sValue = sourceCSOCase.SolutionId.m_sValue;
            SolutionNumber.m_iValue = sourceCSOCase.SolutionNumber.m_iValue;
            Subject.m_sValue = sourceCSOCase.Subject.m_sValue;
            ArticleNumber.m_sValue = sourceCSOCase.ArticleNumber.m_sValue;
            NotifyFlag.m_iValue = sourceCSOCase.NotifyFlag.m_iValue;
            BillingRate.m_dValue = sourceCSOCase.BillingRate.m_dValue;
            BillableTime.m_dValue = sourceCSOCase.BillableTime.m_dValue;
            Priority.m_iValue = sourceCSOCase.Priority.m_iValue;
            Severity.m_iValue = sourceCSOCase.Severity.m_iValue;
            Type.m_iValue = sourceCSOCase.Type.m_iValue;
            Reason.m_iValue = sourceCSOCase.Reason.m_iValue;
            Origin.m_iValue = sourceCSOCase.Origin.m_iValue;
            Queue.m_iValue = sourceCSOCase.Queue.m_iValue;
            Category.m_iValue = sourceCSOCase.Category.m_iValue;
            Product.m_iValue = sourceCSOCase.Product.m_iValue;
            FeeType.m_iValue = sourceCSOCase.FeeType.m_iValue;
            Creator.m_sValue = sourceCSOCase.Creator.m_sValue;
            ModifiedBy.m_sValue = sourceCSOCase.ModifiedBy.m_sValue;
            CreationDate.ValueNoCheck = sourceCSOCase.CreationDate.Value;
            LastModifyDate.ValueNoCheck = sourceCSOCase.LastModifyDate.Value;
            ResolvedDate.ValueNoCheck = sourceCSOCase.ResolvedDate.Value;
            TypeName.m_sValue = sourceCSOCase.TypeName.m_sValue;
            ReasonName.m_sValue = sourceCSOCase.ReasonName.m_sValue;
            OriginName.m_sValue = sourceCSOCase.OriginName.m_sValue;
            QueueName.m_sValue = sourceCSOCase.QueueName.m_sValue;
            ProductName.m_sValue = sourceCSOCase.ProductName.m_sValue;
            CategoryName.m_sValue = sourceCSOCase.CategoryName.m_sValue;
            FeeTypeName.m_sValue = sourceCSOCase.FeeTypeName.m_sValue;
            ParentName.m_sValue = sourceCSOCase.ParentName.m_sValue;
            ContactKey.m_sValue = sourceCSOCase.ContactKey.m_sValue;
            ContactName.m_sValue = sourceCSOCase.ContactName.m_sValue;
            SolutionName.m_sValue = sourceCSOCase.SolutionName.m_sValue;
            CaseAge.m_sValue = sourceCSOCase.CaseAge.m_sValue;
            CaseAgeMinutes.m_iValue = sourceCSOCase.CaseAgeMinutes.m_iValue;
            ElapsedTime.m_sValue = sourceCSOCase.ElapsedTime.m_sValue;
            ElapsedMinutes.m_iValue = sourceCSOCase.ElapsedMinutes.m_iValue;
            PriorityName.m_sValue = sourceCSOCase.PriorityName.m_sValue;
            SeverityName.m_sValue = sourceCSOCase.SeverityName.m_sValue;
            StatusName.m_sValue = sourceCSOCase.StatusName.m_sValue;
        }


        /// <summary>
        /// Dispose the object.
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing, InternalCleanup runs first, and the base disposal follows in the
            // finally block even if it throws. A call with disposing false goes straight to the
            // base disposal.
            if (disposing)
            {
                try
                {
                    InternalCleanup();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }


        #region NotificationEmailTemplate class
        /// <summary>
        /// Describes one notification email template choice: an item id and number that form its
        /// key, a display name, a description, content, a type, and whether it is a user-level
        /// choice. For user templates, an empty id means the default template and the
        /// FIELD_APPEND_BLANK id means disabled. For other templates, an empty id means disabled.
        /// </summary>
        public class NotificationEmailTemplate
        {
            #region private member variables
            private string m_strOptionName;
            private string m_strOptionDescString;
            private string m_strOptionData;
            private string m_sExtendedID;
            private string m_sBuildInName;
            private int m_iExtendedPID;
            private bool m_bUserSpecify;
            #endregion private member variables

            #region public / internal properties
            public string Key
            {
                get
                {
                    MxKey pKeyEmailTemplate = new MxKey();
                    // The key's object name comes from the email template object name resource,
                    // and its value is the item id, the delimiter and the item number.
                    pKeyEmailTemplate.ObjectName = StringRes.GetString("MANDATORY_FIELD_OBJECT_NAME_EMAIL_TEMPLATE");
                    pKeyEmailTemplate.Value = m_sExtendedID + MxKey.DELIM + Convert.ToString(m_iExtendedPID);
                    return pKeyEmailTemplate.ToString();
                }
                set
                {
                    MxKey pKeyEmailTemplate;
                    pKeyEmailTemplate = new MxKey(value);

                    // Only keys with that object name are accepted; the == test is an ordinal
                    // string comparison. A number part that is not an integer throws
                    // FormatException before anything is stored.
                    if (pKeyEmailTemplate.ObjectName == StringRes.GetString("MANDATORY_FIELD_OBJECT_NAME_EMAIL_TEMPLATE"))
                    {
                        this.m_sExtendedID = pKeyEmailTemplate.Value1;
                        this.m_iExtendedPID = System.Convert.ToInt32(pKeyEmailTemplate.Value2);
                        return;
                    }
                    throw new MxKeyTypeException(value);
                }
            }
            /// <summary>
            /// define the property to set and get name of the CSC option list
            /// </summary>
            public string Name
            {
                get
                {
                    return this.m_strOptionName;
                }
                set
                {
                    this.m_strOptionName = value;
                }
            }
            /// <summary>
            /// define the property to set and get description of the CSC option list
            /// </summary>
            public string Description
            {
                get
                {
                    return this.m_strOptionDescString;
                }
                set
                {
                    this.m_strOptionDescString = value;
                }
            }
            /// <summary>
            /// define the property to set and get content of the CSC option list
            /// </summary>
            public string Content
            {
                get
                {
                    return this.m_strOptionData;
                }
                set
                {
                    this.m_strOptionData = value;
                }
            }
            /// <summary>
            /// define the property to set and get type of the CSC option list
            /// </summary>
            public string Type
            {
                get
                {
                    return this.m_sBuildInName;
                }
                set
                {
                    this.m_sBuildInName = value;
                }
            }
            /// <summary>
            /// define the property to check whether the template add by user
            /// </summary>
            public bool IsUserTemplate
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return this.m_bUserSpecify;
                }
            }
            /// <summary>
            /// define the property to check whether the template is not added by user
            /// </summary>
            public bool IsCustomerTemplate
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return !this.m_bUserSpecify;
                }
            }

            /// <summary>
            /// define the property to check whether the template is enabled
            /// </summary>
            public bool Enabled
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    // A user template is enabled unless its id equals the blank marker, compared
                    // without regard to case, so a user template with an empty id, the default,
                    // counts as enabled. Any other template is enabled only when it has an id.
                    if (this.m_bUserSpecify == true &&
                        string.Compare(this.m_sExtendedID, StringRes.GetString("FIELD_APPEND_BLANK"), true) == 0)
                        return false;
                    else if (this.m_bUserSpecify == true)
                        return true;
                    else
                        return !string.IsNullOrEmpty(this.m_sExtendedID);
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    // Disabling stores the blank marker id with number 0 and an empty name.
                    // Enabling acts only when the id is that marker and turns it into the default:
                    // an empty id and the no-template name. Enabling a template that is already
                    // enabled changes nothing.
                    if (value == false)
                    {
                        this.m_sExtendedID = StringRes.GetString("FIELD_APPEND_BLANK");
                        this.m_iExtendedPID = 0;
                        this.m_strOptionName = string.Empty;
                    }
                    else if (string.Compare(this.m_sExtendedID, StringRes.GetString("FIELD_APPEND_BLANK"), true) == 0)
                    {
                        this.m_sExtendedID = string.Empty;
                        this.m_iExtendedPID = 0;
                        this.m_strOptionName = StringRes.GetString("FIELD_VALUE_NO_TEMPLATE");
                    }
                }
            }
            #endregion public / internal properties

            /// <summary>
            /// Disables according to the kind of template: a user template takes the blank marker
            /// id and any other template an empty id, matching how Enabled reads each kind.
            /// </summary>
            public void Disable()
            {
                if (this.m_bUserSpecify)
                {
                    this.m_sExtendedID = StringRes.GetString("FIELD_APPEND_BLANK");
                }
                else
                {
                    this.m_sExtendedID = string.Empty;
                }
                this.m_iExtendedPID = 0;
                this.m_strOptionName = string.Empty;
            }
            #region public constructors
            /// <summary>
            /// define the constructor to create template option instance
            /// </summary>
            /// <param name="key">key of template</param>
            /// <param name="name">name of template</param>
            /// <param name="isUserTemplate">bool whether the template add by user</param>
            public NotificationEmailTemplate(string key, string name, [MarshalAs(UnmanagedType.U1)] bool isUserTemplate)
            {
                // The key setter runs first, so a key of the wrong type throws before the name or
                // the kind is stored.
                this.Key = key;//set the key of this template and parse the id and number
                this.m_strOptionName = name;
                this.m_bUserSpecify = isUserTemplate;
            }
            /// <summary>
            /// define the constructor to create new template option instance
            /// </summary>
            /// <param name="isUserTemplate">bool whether the template add by user</param>
            public NotificationEmailTemplate([MarshalAs(UnmanagedType.U1)] bool isUserTemplate)
            {
                // A new user template starts as the default with the no-template name. Any other
                // template starts with an empty id, which Enabled reports as disabled.
                this.m_sExtendedID = string.Empty;
                this.m_strOptionName = string.Empty;
                this.m_iExtendedPID = 0;
                this.m_bUserSpecify = isUserTemplate;
                if (isUserTemplate)
                {
                    this.m_strOptionName = StringRes.GetString("FIELD_VALUE_NO_TEMPLATE");

                }
            }
            public bool IsDefaultTemplate
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    // Only a user template can be the default, and only when its id is empty.
                    return this.m_bUserSpecify ? string.IsNullOrEmpty(this.m_sExtendedID) : false;
                }
            }

            public void MakeTemplateDefault()
            {
                // Only user templates can be made the default; for any other template this throws.
                if (m_bUserSpecify)
                {
                    this.m_sExtendedID = string.Empty;
                    this.m_iExtendedPID = 0;
                    this.m_strOptionName = StringRes.GetString("FIELD_VALUE_NO_TEMPLATE");
                }
                else
                {
                    throw new Exception(StringRes.GetString("SYMBOLImages_Exception"));
                }
            }
            #endregion public constructors

            #region internal methods
            internal static string GetTemplateOrImage(string templateName)
            {
                // Names equal to the image or attachment resource, compared without regard to
                // case, map to the upload text. Anything else, including null, maps to the
                // processing text.
                if (0 == string.Compare(templateName, StringRes.GetString("FIELD_IMAGE"), true) ||
                    0 == string.Compare(templateName, StringRes.GetString("FIELD_ATTACHMENT"), true))
                {
                    return StringRes.GetString("FIELD_UPLOAD");
                }
                else
                {
                    return StringRes.GetString("FIELD_PROCESSING");
                }
            }

            internal string ItemId
            {
                // Gives raw access to the id and number, without the name adjustments that
                // SetNameDescription and the other setters make.
                get { return m_sExtendedID; }
                set { m_sExtendedID = value; }
            }

            internal int ItemNumber
            {
                get { return m_iExtendedPID; }
                set { m_iExtendedPID = value; }
            }

            /// <summary>
            /// Splits the key at the first number separator text. For example, T, the separator,
            /// then 5 gives id T and number 5. A key with no separator, or with the separator at
            /// position 0, becomes the whole id with number 0, and a null or empty key clears both.
            /// The name is then adjusted: user templates get the no-template name for an empty id
            /// and an empty name for the blank marker, and other templates get an empty name for an
            /// empty id.
            /// </summary>
            internal void SetNameDescription(string key)
            {
                if (string.IsNullOrEmpty(key))
                {
                    m_iExtendedPID = 0;
                    m_sExtendedID = string.Empty;
                }
                else
                {
                    int i = key.IndexOf(StringRes.GetString("FIELD_VALUE_NUMBER_SEPARATER"));
                    if (i > 0)
                    {
                        m_sExtendedID = key.Substring(0, i);
                        m_iExtendedPID = System.Convert.ToInt32(key.Substring(i + 1));
                    }
                    else
                    {
                        m_sExtendedID = key;
                        m_iExtendedPID = 0;
                    }
                }
                if (this.m_bUserSpecify)
                {
                    if (string.IsNullOrEmpty(m_sExtendedID))
                    {
                        this.m_strOptionName = StringRes.GetString("FIELD_VALUE_NO_TEMPLATE");
                    }
                    else if (string.Compare(m_sExtendedID, StringRes.GetString("FIELD_APPEND_BLANK"), true) == 0)
                    {
                        this.m_strOptionName = string.Empty;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(m_sExtendedID))
                    {
                        this.m_strOptionName = string.Empty;
                    }
                }
            }
            /// <summary>
            /// Gets the template item id and number for updating.
            /// </summary>
            /// <returns></returns>
            internal string InternalUpdateId()
            {
                // Formats the id and number with the item format resource. An empty id, as for a
                // default user template or a disabled template of the other kind, gives an empty
                // string. The blank marker id of a disabled user template is formatted like any
                // other id.
                if (!string.IsNullOrEmpty(m_sExtendedID))
                {
                    return string.Format(StringRes.GetString("FIELD_TEMPLATE_ITEM_FORMAT"), m_sExtendedID, m_iExtendedPID);
                }
                else
                {
                    return string.Empty;
                }
            }
            #endregion internal methods
        }
        #endregion NotificationEmailTemplate class

        /// <summary>
        /// define enume of CSC option item
        /// </summary>
        public enum NotificationOption
        {
            /// <summary>
            /// indicate the email address book entry on case creation option
            /// </summary>
            EmailAbEntryOnCaseCreation = 0,
            /// <summary>
            /// indicate the email partner on notify customer option
            /// </summary>
            EmailPartnerOnNotifyCustomer = 1,
            // The names the preference pages use for the two options.
            NotifyAddressBook = EmailAbEntryOnCaseCreation,
            CopyPartner = EmailPartnerOnNotifyCustomer
        }

        public enum NotificationActionType
        {
            Create = 0,
            Assign = 1,
            Escalate = 2,
            Resolve = 3
        }
    }
}
