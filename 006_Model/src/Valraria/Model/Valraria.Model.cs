namespace Valraria.Model {
    public enum ErrorCode : int
    {
        /// <summary>
        /// Ok and Unknown share the value 0, so a zero result cannot tell success from an unknown
        /// error, and converting 0 back to a name yields only one of the two.
        /// </summary>
        Ok                                        = 0,
        Unknown                                   = 0,
        /// <summary>
        /// Unknown2 is the only code at -1. Every other failure code is -1023 or lower, so a caller
        /// testing "less than zero" catches them all.
        /// </summary>
        Unknown2                                  = -1,
        /// <summary>
        /// Codes from -10000 upward are object, validation and data-layer failures. Each block of
        /// ten thousand below it holds one family: -20000 authentication, -30000 access denied,
        /// -40000 query, -50000 field access and search, -60000 process and schema setup, -80000
        /// throttling, -90000 ordering, -100000 access identifiers.
        /// </summary>
        InvalidKey                                = -10000,
        ObjectNotFound                            = -10001,
        CreateValidationFail                      = -10002,
        UpdateValidationFail                      = -10003,
        /// <summary>
        /// The four codes from here down to MalformedKeyAuditLog are marked fatal. They describe
        /// audit log input that cannot be processed at all, not a value that can be corrected and
        /// retried.
        /// </summary>
        OperationIdProcessAuditLog                = -10004, // fatal: OperationId can't be null or empty
        DataKeyProcessAuditLog                    = -10005, // fatal: Data key can't be null
        MalformedAbEntryAuditLog                  = -10006, // fatal: serialized object format is not correct
        MalformedUdfAuditLog                      = -10007, // fatal: serialized object format is not correct
        MalformedRecordAccessRightsAuditLog       = -10008, // fatal: serialized object format is not correct
        MalformedKeyAuditLog                      = -10009, // fatal: serialized object format is not correct
        CreateFailValrariaDataLayer              = -10010,
        UpdateFailValrariaDataLayer              = -10011,
        DeleteFailValrariaDataLayer              = -10012,
        ReadFailValrariaDataLayer                = -10013,
        CreateFailMaAccessDataLayer               = -10014,
        UpdateFailMaAccessDataLayer               = -10015,
        DeleteFailMaAccessDataLayer               = -10016,
        FieldNotSupportedGetFieldOptions          = -10017,
        InvalidOrEmptyScope                       = -10018,
        InvalidCast                               = -10019,
        Developer                                 = -10020,
        ColumnNotNullable                         = -10021,
        FieldNotNullable                          = -10022,
        /// <summary>
        /// NotSupported and UnknownField are both -1023, outside the -10000 block around them. A
        /// numeric code alone cannot tell the two apart.
        /// </summary>
        NotSupported                              = -1023,
        UnknownField                              = -1023,
        /// <summary>
        /// NotSupportedValue, InvalidValue, QueryInvalidValue and InvalidValuesFieldQuery all equal
        /// -1024. A switch on this enum can have only one case for that value, and converting it to
        /// a string returns just one of those names.
        /// </summary>
        NotSupportedValue                         = -1024,
        /// <summary>
        /// -10025 is skipped, and -1023 and -1024 sit where -10023 and -10024 would be. Any range
        /// check written as "between -10000 and -10099" leaves these codes out.
        /// </summary>
        InvalidFormat                             = -10026, // InvalidFormat error code (for checking)
        InvalidOffsetValue                        = -10027, // The offset field of a status entry is out of range
        InvalidCloseDate                          = -10028, // The close date field of a status entry is out of range
        InvalidCurrencyCode                       = -10029, // The currency code does not exist
        InvalidParameter                          = -10030, // Given parameter is invalid
        NullValue                                 = -10031, // Given parameter is null
        InvalidValue                              = -1024,
        /// <summary>
        /// DeleteValidationFail is -10032, which follows -10031 even though it is declared after
        /// InvalidValue. Declaration order here does not follow numeric order.
        /// </summary>
        DeleteValidationFail                      = -10032,
        DbLoginFailAuth                           = -20000,
        LockedOutAuth                             = -20001,
        UserIdPwdFailAuth                         = -20002,
        InvalidTokenAuth                          = -20003,
        IncompatibleDbAuth                        = -20004,
        CreateAccessDenied                        = -30000,
        UpdateAccessDenied                        = -30001,
        DeleteAccessDenied                        = -30002,
        ReadAccessDenied                          = -30003,
        /// <summary>
        /// Most query codes carry two or three aliases with the same number, for example -40000,
        /// -40001, -40002 and -40003. Adding a name never needs a new number, but parsing a code
        /// back to text returns only one alias.
        /// </summary>
        NotSupportedFieldQuery                    = -40000,
        QueryInvalidField                         = -40000,
        QueryNullValue                            = -40001,
        NullInvalidFieldQuery                     = -40001,
        QueryInvalidOperator                      = -40002,
        OperatorInvalidFieldQuery                 = -40002,
        QueryFieldNotQueryable                    = -40003,
        QueryPropertyNotQueryable                 = -40003,
        NotQueryableFieldQuery                    = -40003,
        InvalidSyntax                             = -40004,
        /// <summary>
        /// OperatorInvalidFieldlessQuery reuses -40002. It therefore cannot be told apart from an
        /// invalid operator on a field query.
        /// </summary>
        OperatorInvalidFieldlessQuery             = -40002,
        IgnoreYearNotApplicableFieldQuery         = -40005,
        /// <summary>
        /// QueryInvalid and ExpectedFormatQuery share -40006. -40007 is not used in this enum.
        /// </summary>
        QueryInvalid                              = -40006,
        ExpectedFormatQuery                       = -40006, // The value does not match the expected format for the field/property query.
        QueryInvalidValue                         = -1024,
        InvalidValuesFieldQuery                   = -1024,
        QueryPhraseInvalidSyntax                  = -40008,
        OrRelatedNotSupportFieldQuery             = -40009,
        InvalidLinkValueQuery                     = -40010,
        InvalidLinkTypeValueQuery                 = -40011,
        InvalidLinkConditionValueQuery            = -40012,
        /// <summary>
        /// The -40013 to -40019 codes are declared out of numeric order. Each value is unique
        /// within this range, so look for a free number by value, not by position.
        /// </summary>
        QueryInvalidSyntax                        = -40013, // QueryInvalidSyntax, for filters only
        QueryPhraseExceptSyntax                   = -40017, // QueryPhraseExceptSyntax
        QueryExistsUnknownObject                  = -40015, // QueryExistsUnknownObject
        QueryExistsUnknownField                   = -40016, // QueryExistsUnknownField
        QueryExistsUnknownFieldR                  = -40019, // QueryExistsUnknownFieldR
        QueryExistsInvalidQueryR                  = -40018, // QueryExistsInvalidQueryR
        QueryExistsMismatchType                   = -40014, // QueryExistsMismatchType
        /// <summary>
        /// The -50000 block covers field reads and writes on a record fetched with a null
        /// sub-object, plus full text search and duplicate-record failures.
        /// </summary>
        FieldSetNullInvalidAccess                 = -50000,  // Trying to set a field value that has been retrieved with null sub-object.
        FieldGetNullInvalidAccess                 = -50001,   // Trying to get a field value that has been retrieved with null sub-object.
        FullTextSearchDisabled                    = -50002, // The given full text search query is not valid since FTS option is no longer active..
        UniqueIndexViolation                      = -50003,   // There are some duplicated records in the given list.
        MissingProcessSetupKey                    = -60000,
        MissingProcessStageSetupKey               = -60001,
        ProcessStageSetupKeyIdProcessSetupKeyIdNotEqual = -60002,
        InvalidProcessSetupKey                    = -60003,
        InvalidProcessStageSetupKey               = -60004,
        MissingSchemaType                         = -60005,
        MissingSchemaAppliesTo                    = -60006,
        MissingSchemaName                         = -60007,
        InvalidSchemaAppliesTo                    = -60008,
        InvalidSchemaType                         = -60009,
        MissingFolderAppliesTo                    = -60010,
        MissingFolderName                         = -60011,
        InvalidFolderAppliesTo                    = -60012,
        MissingUDFItemValue                       = -60013,
        /// <summary>
        /// -70000 is not used. Throttling starts its own block at -80000.
        /// </summary>
        ThrottleExceededIO                        = -80000,
        OrderByUnsupportedProperty                = -90000,
        OrderByUnsupportedSubproperty             = -90001,
        OrderByInvalid                            = -90002, // OrderBy field does not refer known properties.
        OrderByUnknownProperty                    = -90003,
        /// <summary>
        /// The two access identifier codes sit at -100000, beyond the -99999 range of the
        /// five-digit blocks.
        /// </summary>
        AccessInvalidNewMaxId                     = -100000,
        AccessInvalidNewMachSeqId                 = -100001,
        // Names the callers use for the codes above, and the codes they add.
        None = Ok,
        NOERROR = Ok,
        AOK = Ok,
        Unknown1 = Unknown2,
        Failed = -10033,
        ArgumentNull = NullValue,
        InvalidArgument = InvalidParameter,
        InvalidNumber = InvalidFormat,
        CreateValidationFailed = CreateValidationFail,
        SchemaValidationFail = -10034,
        IsNotInt32Key = InvalidKey,
        ConvertKeyFailed = InvalidKey,
        SetInt32KeyFunction = -10035,
        ParseEntityTypeFailed = -10036,
        InvalidMetadataObject = -10037,
        PopulatingResult = -10038,
        ReadFailValrariaApplication = -10039,
        UnsupportedItemType = NotSupported,
        UnregisteredFieldType = UnknownField,
        AccessDenied = -30004,
        AccessForbidden = AccessDenied,
        UserHasNoAccess = AccessDenied,
        CanReadAccessDenied = ReadAccessDenied,
        NoReadPermission = ReadAccessDenied,
        QueryFailure = -40007,
        InvalidQuery = QueryInvalid,
        QueryPhraseHasMoreThanOneField = -40020,
        InvalidFieldLegacyAccess = -50004,
    }
    /// <summary>
    /// Evaluator is a callback that receives a field code and a string. What is done with them
    /// depends on the code that invokes it.
    /// </summary>
    public delegate void Evaluator(FieldCode p0, string p1);
    /// <summary>
    /// An address book entry object. It combines the property container interfaces with the
    /// two-level and data security descriptors that the access layer checks.
    /// </summary>
    public interface IAbEntryObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope, Valraria.Model.Security.ISecDescriptor2LvlEx, Valraria.Model.Security.ISecDataDescriptorEx, Valraria.Model.Security.ISecDescriptor {
        AbEntrySchema Schema {
            get;
        }
        AbEntryKey Key {
            get;
        }
        // Because AbEntryKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(AbEntryKey key);
        IAddressObject Address {
            get;
        }
        /// <summary>
        /// MarkAccessDenied takes a message here, as on leads and product setup. The appointment
        /// version takes no arguments.
        /// </summary>
        void MarkAccessDenied(string msg);
    }
    /// <summary>
    /// IAccessContext is disposable, so whoever creates it owns it and must dispose it. The access
    /// objects, managers and the UDF definition access it returns are reached through it.
    /// </summary>
    public interface IAccessContext : System.IDisposable {
        string LoginString {
            get;
        }
        string AddressBookKey {
            get;
        }
        string CurrentUserId {
            get;
        }
        /// <summary>
        /// ImGod is a flag on the access context. This contract does not say what it bypasses or
        /// grants.
        /// </summary>
        bool ImGod {
            get;
        }
        /// <summary>
        /// FiscalStart is an int. Its range and meaning are not set by this interface.
        /// </summary>
        int FiscalStart {
            get;
        }
        Valraria.Model.Security.ISecContext Security {
            get;
        }
        VersionInfo Version {
            get;
        }
        /// <summary>
        /// CreateAccess builds an access object of type T. Both arguments are optional. When Config
        /// is given it is an action that receives the new T, and fname defaults to null.
        /// </summary>
        T CreateAccess<T>(System.Action<T> Config = default(System.Action<T>), string fname = default(string)) where T : class, Valraria.Model.Access.IAccess
;
        IDateTimeContext DateTimeContext {
            get;
        }
        Valraria.Model.Customization.LabelManager CustomizationLabel {
            get;
        }
        Valraria.Model.Mandatory.MandatoryManager Mandatory {
            get;
        }
        Valraria.Model.Formula.FormulaManager Formula {
            get;
        }
        string Uid2DisplayValue(string uid);
        // Change version features (true if changed)
        bool ChangeCompatibility(VersionInfo vinfo);
        // Get version info (true if 'mxtype' found in version info)
        bool GetCompatibility(string mxtype, out VersionInfo vinfo);
        Valraria.Model.Access.IUdfDefinitionAccess UdfDefinitionAccess {
            get;
        }
        string CorporateCurrencyCode {
            get;
        }
        /// <summary>The schemas of ModelHelpers.GetSchemas by type name (ValrariaType); the first of a name wins.</summary>
        System.Collections.Generic.IReadOnlyDictionary<string, MxFieldSchema> Schema {
            get;
        }
    }
    /// <summary>
    /// Action plan, activity visibility, address, attachment and the other keyed objects below
    /// follow one pattern: a typed Schema, a typed Key, and ResetKey as the only way through the
    /// contract to replace the key.
    /// </summary>
    public interface IActionPlanObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ActionPlanSchema Schema {
            get;
        }
        ActionPlanKey Key {
            get;
        }
        // Because ActionPlanKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ActionPlanKey key);
    }
    public interface IActivityVisibilityObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ActivityVisibilitySchema Schema {
            get;
        }
        ActivityVisibilityKey Key {
            get;
        }
        // Because ActivityVisibilityKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ActivityVisibilityKey key);
    }
    /// <summary>
    /// This object exposes a schema but no typed key or ResetKey. It reaches its identity only
    /// through IObject.GetKey.
    /// </summary>
    public interface IAddOnDetailObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        AddOnDetailSchema Schema {
            get;
        }
    }
    public interface IAddressObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        AddressSchema Schema {
            get;
        }
        AddressKey Key {
            get;
        }
        // Because AddressKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(AddressKey key);
        void Assign(AddressKey key);
        MxEntityKey AbEntry {
            get;
        }
        StringValue Address {
            get;
        }
        StringValue City {
            get;
        }
        StringValue Country {
            get;
        }
        StringValue PostCode {
            get;
        }
        StringValue Province {
            get;
        }
        StringValue State {
            get;
        }
        StringValue Street {
            get;
        }
    }
    /// <summary>
    /// Appointments also carry an appointment-specific security descriptor and a SecStatus field,
    /// on top of the shared security descriptors.
    /// </summary>
    public interface IAppointmentObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope, Valraria.Model.Security.IApptSecDescriptor, Valraria.Model.Security.ISecDescriptor2LvlEx, Valraria.Model.Security.ISecDataDescriptorEx, Valraria.Model.Security.ISecDescriptor {
        AppointmentSchema Schema {
            get;
        }
        AppointmentKey Key {
            get;
        }
        // Because AppointmentKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(AppointmentKey key);
        ApptSecStatusField SecStatus {
            get;
        }
        // We can't encode the Date1/Date2 limiting because the access query isn't known at init time anymore
        void MarkAccessDenied();
        /// <summary>
        /// Takes both a start and an end date.
        /// </summary>
        void RecalculateDates(System.DateTime startDate, System.DateTime endDate);
    }
    public interface IAttachmentObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        AttachmentSchema Schema {
            get;
        }
        AttachmentKey Key {
            get;
        }
        // Because AttachmentKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(AttachmentKey key);
    }
    public interface IAuditLogObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        AuditLogSchema Schema {
            get;
        }
        AuditLogKey Key {
            get;
        }
        // Because AuditLogKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(AuditLogKey key);
        /// <summary>
        /// Builds an object from a schema and a scope, separately from this audit log's own key.
        /// </summary>
        IObject CreateFromScraps(MxObjectSchema sch, IScope scope);
    }
    public interface IBinaryField : IBinaryValue, IValue {
        BinarySchema Schema {
            get;
        }
    }
    public interface IBinaryValue : IValue {
        /// <summary>
        /// The array is returned and assigned as a reference. Whether the implementation copies it
        /// is not part of this contract.
        /// </summary>
        byte[] Value {
            get;
            set;
        }
    }
    public interface IBooleanValue : IValue {
        BooleanSchema Schema {
            get;
        }
        bool Value {
            get;
            set;
        }
        /// <summary>
        /// SortValue is a string form for ordering. It must sort the same way as Value when
        /// compared as text.
        /// </summary>
        string SortValue {
            get;
        }
    }
    /// <summary>
    /// The calendar legend location and user types are property containers without IObject, so they
    /// have no key of their own.
    /// </summary>
    public interface ICalendarLegendLocation : IMultiValue, IValue, IHasPropertyValue, IScope {
        CalendarLegendLocationSchema Schema {
            get;
        }
    }
    public interface ICalendarLegendObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        CalendarLegendSchema Schema {
            get;
        }
        CalendarLegendKey Key {
            get;
        }
        // Because CalendarLegendKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(CalendarLegendKey key);
    }
    public interface ICalendarLegendUser : IMultiValue, IValue, IHasPropertyValue, IScope {
        CalendarLegendUserSchema Schema {
            get;
        }
    }
    public interface ICampaignObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        CampaignSchema Schema {
            get;
        }
        CampaignKey Key {
            get;
        }
        // Because CampaignKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(CampaignKey key);
    }
    /// <summary>
    /// A campaign subscriber is keyed by the address book entry it refers to, with the campaign as
    /// ParentKey. The pair, not Key alone, identifies one subscription.
    /// </summary>
    public interface ICampaignSubscriberObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        CampaignSubscriberSchema Schema {
            get;
        }
        AbEntryKey Key {
            get;
        }
        CampaignKey ParentKey {
            get;
        }
    }
    public interface ICaseObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        CaseSchema Schema {
            get;
        }
        CaseKey Key {
            get;
        }
        // Because CaseKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(CaseKey key);
    }
    public interface IClauseValue : IValue {
        Valraria.Model.Query.Clause Value {
            get;
            set;
        }
    }
    public interface IColumnDefObject : IMultiValue, IValue, IHasPropertyValue, IScope {
        ColumnDefSchema Schema {
            get;
        }
    }
    public interface IColumnSetupObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ColumnSetupSchema Schema {
            get;
        }
        ColumnSetupKey Key {
            get;
        }
        // Because ColumnSetupKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ColumnSetupKey key);
    }
    public interface IConfigurationSettingObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ConfigurationSettingSchema Schema {
            get;
        }
        ConfigurationSettingKey Key {
            get;
        }
        // Because ConfigurationSettingKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ConfigurationSettingKey key);
    }
    /// <summary>
    /// IContext pairs the access context with a date and time context. Its date context is a
    /// separate member from IAccessContext.DateTimeContext.
    /// </summary>
    public interface IContext {
        IAccessContext Access {
            get;
        }
        IDateTimeContext DateTime {
            get;
        }
    }
    /// <summary>
    /// ICurrency adds a settable currency code to the double value of INumeric. The number means
    /// nothing without its code.
    /// </summary>
    public interface ICurrency : INumeric, IValue {
        string CurrencyCode {
            get;
            set;
        }
    }
    public interface ICurrencyExchangeObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        CurrencyExchangeSchema Schema {
            get;
        }
        CurrencyExchangeKey Key {
            get;
        }
        // Because CurrencyExchangeKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(CurrencyExchangeKey key);
    }
    /// <summary>
    /// Custom and custom child objects carry the "Appl" variant of the two-level security
    /// descriptor. Documents and notes carry the plain two-level one.
    /// </summary>
    public interface ICustomChildObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope, Valraria.Model.Security.ISecDescriptor2LvlAppl, Valraria.Model.Security.ISecDescriptor2Lvl, Valraria.Model.Security.ISecDataDescriptor, Valraria.Model.Security.ISecDescriptor {
        CustomChildSchema Schema {
            get;
        }
        CustomChildKey Key {
            get;
        }
        // Because CustomChildKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(CustomChildKey key);
    }
    public interface ICustomObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope, Valraria.Model.Security.ISecDescriptor2LvlAppl, Valraria.Model.Security.ISecDescriptor2Lvl, Valraria.Model.Security.ISecDataDescriptor, Valraria.Model.Security.ISecDescriptor {
        CustomSchema Schema {
            get;
        }
        CustomKey Key {
            get;
        }
        // Because CustomKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(CustomKey key);
    }
    public interface ICustomizationLinkObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        CustomizationLinkSchema Schema {
            get;
        }
        CustomizationLinkKey Key {
            get;
        }
        // Because CustomizationLinkKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(CustomizationLinkKey key);
    }
    public interface ICustomizationObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        CustomizationSchema Schema {
            get;
        }
        CustomizationKey Key {
            get;
        }
        // Because CustomizationKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(CustomizationKey key);
    }
    public interface ICustomizationStringObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        CustomizationStringSchema Schema {
            get;
        }
        CustomizationStringKey Key {
            get;
        }
        // Because CustomizationStringKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(CustomizationStringKey key);
    }
    /// <summary>
    /// This context supplies the clock, time zone, culture and format flags for parsing and
    /// printing dates. Now and UtcNow both come from it, so a date field can be computed from a
    /// clock other than the machine's.
    /// </summary>
    public interface IDateTimeContext {
        System.DateTime Now {
            get;
        }
        System.DateTime UtcNow {
            get;
        }
        /// <summary>
        /// Tells whether stored database times are in UTC, so a conversion through TimeZoneInfo can
        /// be chosen on read and write.
        /// </summary>
        bool IsDatabaseUtc {
            get;
        }
        System.TimeZoneInfo TimeZoneInfo {
            get;
        }
        bool TimeZoneDesignator {
            get;
        }
        System.Globalization.CultureInfo CultureInfo {
            get;
        }
        bool ShortDateTimeFormat {
            get;
        }
    }
    /// <summary>
    /// A date value can hold a date, a time or both, as HasDate and HasTime report. It can also
    /// hold an Expression in place of a fixed value.
    /// </summary>
    public interface IDateTimeValue : IValue {
        DateTimeSchema Schema {
            get;
        }
        System.DateTime Value {
            get;
            set;
        }
        string Expression {
            get;
            set;
        }
        string SortValue {
            get;
        }
        bool HasDate {
            get;
        }
        bool HasTime {
            get;
        }
        void SetDateTime(System.DateTime dt);
        /// <summary>
        /// Builds the value from raw ticks and a DateTimeKind, so the kind is set explicitly and
        /// not inferred.
        /// </summary>
        void SetDateTime(long ticks, System.DateTimeKind kind);
        void SetDate(System.DateTime dt);
        void SetTime(System.DateTime v);
        // Accepts all the available ISO date formats
        bool ParseIso(string iso, IDateTimeContext opt);
        /// <summary>
        /// The output form depends on the passed context, for example its time zone designator
        /// flag.
        /// </summary>
        string ToIso(IDateTimeContext opt);
        void SetExpression(string expression);
    }
    public interface IDocumentObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope, Valraria.Model.Security.ISecDescriptor2Lvl, Valraria.Model.Security.ISecDataDescriptor, Valraria.Model.Security.ISecDescriptor {
        DocumentSchema Schema {
            get;
        }
        DocumentKey Key {
            get;
        }
        // Because DocumentKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(DocumentKey key);
    }
    public interface IEmailField : IMultiValue, IValue, IHasPropertyValue, IScope {
        EmailSchema Schema {
            get;
        }
    }
    public interface IEmailMessageObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        EmailMessageSchema Schema {
            get;
        }
        EmailMessageKey Key {
            get;
        }
        // Because EmailMessageKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(EmailMessageKey key);
    }
    public interface IEmailProfileObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        EmailProfileSchema Schema {
            get;
        }
        EmailProfileKey Key {
            get;
        }
        // Because EmailProfileKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(EmailProfileKey key);
    }
    /// <summary>
    /// A fixed array of items indexed by position. HasItem tells whether slot idx exists,
    /// HasItemValue whether it holds a value. Check them before using the indexer.
    /// </summary>
    public interface IEnum2Array<S, SItem, T> : IValue, System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable where S:Valraria.Model.MxEnum2Schema<SItem> where SItem:Valraria.Model.MxFieldSchema where T:IValue {
        S Schema {
            get;
        }
        bool HasItem(int idx);
        bool HasItemValue(int idx);
        T this[int idx] {
            get;
        }
    }
    /// <summary>
    /// A list that can grow. Add and AddRange return bool, so an item can be refused. SetValue must
    /// be called after the list has been changed.
    /// </summary>
    public interface IEnum2List<out S, T> : IValue, System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable where S:Valraria.Model.Enum2Schema {
        S Schema {
            get;
        }
        int Count {
            get;
        }
        bool Add(T item);
        bool AddRange(System.Collections.Generic.IEnumerable<T> items);
        T this[int idx] {
            get;
        }
        /// <summary>
        /// Takes no arguments. It applies the list's current contents as the field's value.
        /// </summary>
        void SetValue();
    }
    public interface IEnvironment {
        bool Hosted {
            get;
        }
    }
    public interface IEventObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        EventSchema Schema {
            get;
        }
        EventKey Key {
            get;
        }
        // Because EventKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(EventKey key);
    }
    public interface IFavoriteListObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        FavoriteListSchema Schema {
            get;
        }
        FavoriteListKey Key {
            get;
        }
        // Because FavoriteListKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(FavoriteListKey key);
    }
    public interface IFieldMappingMapObject : IMultiValue, IValue, IHasPropertyValue, IScope {
        FieldMappingSchema.MapSchema Schema {
            get;
        }
        ISchemaObject from {
            get;
        }
        ISchemaObject to {
            get;
        }
    }
    public interface IFieldMappingObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        FieldMappingSchema Schema {
            get;
        }
        FieldMappingKey Key {
            get;
        }
        // Because FieldMappingKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(FieldMappingKey key);
    }
    /// <summary>
    /// A flow setting names the process stage setup to move to.
    /// </summary>
    public interface IFlowSetting {
        Valraria.Model.ProcessStageSetupKey To {
            get;
        }
    }
    public interface IFolderObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        FolderSchema Schema {
            get;
        }
        FolderKey Key {
            get;
        }
        // Because FolderKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(FolderKey key);
    }
    public interface IFormulaExpression : IValue {
        string Rule {
            get;
            set;
        }
    }
    public interface IFormulaExpressionField : IFormulaExpression, IValue {
        FormulaExpressionSchema Schema {
            get;
        }
    }
    public interface IFreeTimeObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        FreeTimeSchema Schema {
            get;
        }
        FreeTimeKey Key {
            get;
        }
        // Because FreeTimeKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(FreeTimeKey key);
        ApptSecStatusField SecStatus {
            get;
        }
    }
    public interface IGeoLocation : IMultiValue, IValue, IHasPropertyValue, IScope {
        GeoLocationSchema Schema {
            get;
        }
        // Sets the position, returns false if out-of-range, truncates to 6 digits of precision
        bool Assign(double latitude, double Longitude);
        /// <summary>
        /// Returns false when the text cannot be parsed, in place of throwing.
        /// </summary>
        bool TryParse(string value);
    }
    public interface IHasPropertyValue {
        bool HasPropertyValue(string scode);
        /// <summary>
        /// The check delegate runs on the property typed as T. T must be a reference type
        /// implementing IValue.
        /// </summary>
        bool HasPropertyValue<T>(string scode, System.Func<T, bool> check) where T : class, Valraria.Model.IValue;
    }
    public interface IHyperlink : IValue {
        string Value {
            get;
            set;
        }
        string URL {
            get;
            set;
        }
        string Text {
            get;
            set;
        }
        /// <summary>
        /// Sets the URL and the display text separately. The overload below takes one combined
        /// string.
        /// </summary>
        bool Assign(string url, string text);
        bool Assign(string value);
        HyperlinkSchema Schema {
            get;
        }
    }
    public interface IImportObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ImportSchema Schema {
            get;
        }
        ImportKey Key {
            get;
        }
        // Because ImportKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ImportKey key);
    }
    public interface IImportTemplateObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ImportTemplateSchema Schema {
            get;
        }
        ImportTemplateKey Key {
            get;
        }
        // Because ImportTemplateKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ImportTemplateKey key);
    }
    public interface IIntegerValue : IValue {
        IntegerSchema Schema {
            get;
        }
        int Value {
            get;
            set;
        }
        string SortValue {
            get;
        }
    }
    public interface IInteractionObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        InteractionSchema Schema {
            get;
        }
        InteractionKey Key {
            get;
        }
        // Because InteractionKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(InteractionKey key);
    }
    public interface IKeyFieldDefinitionElementObject : IMultiValue, IValue, IHasPropertyValue, IScope {
        KeyFieldDefinitionSchema.ElementSchema Schema {
            get;
        }
    }
    public interface IKeyFieldDefinitionGroupObject : IMultiValue, IValue, IHasPropertyValue, IScope {
        KeyFieldDefinitionSchema.GroupSchema Schema {
            get;
        }
    }
    public interface IKeyFieldDefinitionObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        KeyFieldDefinitionSchema Schema {
            get;
        }
        KeyFieldDefinitionKey Key {
            get;
        }
        // Because KeyFieldDefinitionKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(KeyFieldDefinitionKey key);
    }
    public interface IKeyFieldListObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        KeyFieldListSchema Schema {
            get;
        }
        KeyFieldListKey Key {
            get;
        }
        // Because KeyFieldListKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(KeyFieldListKey key);
    }
    public interface ILeadObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        LeadSchema Schema {
            get;
        }
        LeadKey Key {
            get;
        }
        // Because LeadKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(LeadKey key);
        void MarkAccessDenied(string msg);
    }
    public interface ILeadProcessWFDataProvider {
        /// <summary>
        /// Every provider call takes the caller's SqlTransaction, so all stage reads and writes
        /// share that transaction and commit or roll back with it.
        /// </summary>
        System.Collections.Generic.IEnumerable<Valraria.Model.IProcessStageObject> LoadProcess(System.Data.SqlClient.SqlTransaction t, Valraria.Model.MxEntityKey parentKey);
        System.Collections.Generic.IEnumerable<Valraria.Model.ProcessStageSetupKey> LoadProcessTemplate(System.Data.SqlClient.SqlTransaction t, Valraria.Model.ProcessSetupKey parentKey);
        /// <summary>
        /// The stage is created open unless open is false. The returned key may differ from the key
        /// passed in.
        /// </summary>
        Valraria.Model.ProcessStageKey CreateStage(System.Data.SqlClient.SqlTransaction t, Valraria.Model.ProcessStageKey key, Valraria.Model.ProcessStageSetupKey setupKey, Valraria.Model.MxEntityKey parentKey, bool open = true);
        /// <summary>
        /// Returns whether the stage was closed.
        /// </summary>
        bool CloseStage(System.Data.SqlClient.SqlTransaction t, Valraria.Model.ProcessStageKey key);
        Valraria.Model.ProcessSetupKey GetProcessSetupKey(System.Data.SqlClient.SqlTransaction t);
    }
    /// <summary>
    /// A lead workflow engine is loaded with the current stage, its setup, the lead and the lead
    /// status before the generic engine operations run.
    /// </summary>
    public interface ILeadProcessWorkFlowEngine : Valraria.Model.IWorkFlowEngine<Valraria.Model.ProcessSetupKey, Valraria.Model.ProcessStageKey, Valraria.Model.ProcessStageSetupKey, Valraria.Model.LeadStatusSchema.Status> {
        void Load(Valraria.Model.ProcessStageKey currentkey, Valraria.Model.ProcessStageSetupKey currentSetupKey, Valraria.Model.LeadKey parentKey, Valraria.Model.LeadStatusSchema.Status currentStatus);
    }
    public interface ILinkObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        LinkSchema Schema {
            get;
        }
        LinkKey Key {
            get;
        }
        // Because LinkKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(LinkKey key);
    }
    /// <summary>
    /// TSchema is free here with no constraint, unlike IEnum2List, so any type can serve as the
    /// schema.
    /// </summary>
    public interface IListEnumField<TSchema, TItem> : IListEnum<TItem>, IValue, System.Collections.Generic.IEnumerable<TItem>, System.Collections.IEnumerable {
        TSchema Schema {
            get;
        }
    }
    public interface IListEnum<TItem> : IValue, System.Collections.Generic.IEnumerable<TItem>, System.Collections.IEnumerable {
        bool Add(TItem item);
        bool AddRange(System.Collections.Generic.IEnumerable<TItem> items);
        void SetValue();
    }
    public interface ILogger {
        /// <summary>
        /// Takes a format string with arguments.
        /// </summary>
        void Log(string fmt, params object[] args);
    }
    public interface ILongValue : IValue {
        LongSchema Schema {
            get;
        }
        long Value {
            get;
            set;
        }
        string SortValue {
            get;
        }
    }
    public interface IMetadataObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        MetadataSchema Schema {
            get;
        }
        FieldCodeKey Key {
            get;
        }
        // Because FieldCodeKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(FieldCodeKey key);
    }
    /// <summary>
    /// Properties are looked up by string code. Property&lt;T&gt; and TryGetProperty&lt;T&gt;
    /// return the property typed as T.
    /// </summary>
    public interface IMultiValue : IValue, IHasPropertyValue, IScope {
        bool HasProperty(string scode);
        IValue this[string scode] {
            get;
        }
        IValue Property2(string scode);
        T Property<T>(string scode) where T : class, Valraria.Model.IValue
;
        /// <summary>
        /// Use TryGetProperty when a code may be missing or of another type.
        /// </summary>
        bool TryGetProperty(string fcode, out Valraria.Model.IValue p);
        bool TryGetProperty<T>(string fcode, out T p) where T : class, Valraria.Model.IValue
;
        System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, IValue>> GetProperties();
    }
    /// <summary>
    /// A mutable value holds an Anchor and an Object, each set through its own method.
    /// </summary>
    public interface IMutable : IValue {
        MutableSchema Schema {
            get;
        }
        IValue Anchor {
            get;
        }
        IValue Object {
            get;
        }
        void SetAnchor(IValue o);
        void SetObject(IValue o);
    }
    // A generic handler for mutable values
    public interface IMutableHandler {
        Valraria.Model.MutableTarget Target {
            get;
        }
    }
    /// <summary>
    /// A named handler. CanHandle decides whether it takes a given mutable value, and Equal
    /// compares against its Name.
    /// </summary>
    public interface IMutableHandler2 {
        string Name {
            get;
        }
        bool Equal(string name);
        bool CanHandle(IMutable o);
    }
    /// <summary>
    /// Gives a uint and a string to compare by, for types that need ordering other than the
    /// default.
    /// </summary>
    public interface IMxCustomCompare {
        uint GetComparableNumber();
        string GetComparableString();
    }
    public interface INoteObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope, Valraria.Model.Security.ISecDescriptor2Lvl, Valraria.Model.Security.ISecDataDescriptor, Valraria.Model.Security.ISecDescriptor {
        NoteSchema Schema {
            get;
        }
        NoteKey Key {
            get;
        }
        // Because NoteKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(NoteKey key);
    }
    public interface INotificationMessageObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        NotificationMessageSchema Schema {
            get;
        }
        NotificationMessageKey Key {
            get;
        }
        // Because NotificationMessageKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(NotificationMessageKey key);
    }
    public interface INotificationSetupObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        NotificationSetupSchema Schema {
            get;
        }
        NotificationSetupKey Key {
            get;
        }
        // Because NotificationSetupKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(NotificationSetupKey key);
    }
    public interface INotificationTargetObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        NotificationTargetSchema Schema {
            get;
        }
        NotificationTargetKey Key {
            get;
        }
        // Because NotificationTargetKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(NotificationTargetKey key);
    }
    public interface INumeric : IValue {
        double Value {
            get;
            set;
        }
        NumericSchema Schema {
            get;
        }
        string SortValue {
            get;
        }
    }
    /// <summary>
    /// Every keyed object exposes a general MxKey through GetKey, beside its typed Key. CopyTo
    /// copies into another object within the given scope.
    /// </summary>
    public interface IObject : IMultiValue, IValue, IHasPropertyValue, IScope {
        MxKey GetKey();
        void CopyTo(IObject to, IScope scope);
    }
    public interface IOpportunityObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        OpportunitySchema Schema {
            get;
        }
        OpportunityKey Key {
            get;
        }
        // Because OpportunityKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(OpportunityKey key);
    }
    public interface IPayloadObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        PayloadSchema Schema {
            get;
        }
    }
    public interface IPayloadRuleObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        PayloadRuleSchema Schema {
            get;
        }
    }
    public interface IPayloadSourceObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        PayloadSourceSchema Schema {
            get;
        }
    }
    public interface IPayloadTargetObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        PayloadTargetSchema Schema {
            get;
        }
    }
    public interface IPermissionField : IValue {
        PermissionSchema Schema {
            get;
        }
    }
    public interface IPhone : IMultiValue, IValue, IHasPropertyValue, IScope {
        PhoneSchema Schema {
            get;
        }
    }
    /// <summary>
    /// Adds an emptiness test to a phone value.
    /// </summary>
    public interface IPhoneField : IPhone, IMultiValue, IValue, IHasPropertyValue, IScope {
        bool IsEmpty();
    }
    public interface IPhoneLogObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        PhoneLogSchema Schema {
            get;
        }
        PhoneLogKey Key {
            get;
        }
        // Because PhoneLogKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(PhoneLogKey key);
    }
    public interface IProcessObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ProcessSchema Schema {
            get;
        }
        ProcessKey Key {
            get;
        }
        // Because ProcessKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ProcessKey key);
    }
    public interface IProcessSetupObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ProcessSetupSchema Schema {
            get;
        }
        ProcessSetupKey Key {
            get;
        }
        // Because ProcessSetupKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ProcessSetupKey key);
    }
    public interface IProcessStageObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ProcessStageSchema Schema {
            get;
        }
        ProcessStageKey Key {
            get;
        }
        // Because ProcessStageKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ProcessStageKey key);
    }
    public interface IProcessStageSetupObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ProcessStageSetupSchema Schema {
            get;
        }
        ProcessStageSetupKey Key {
            get;
        }
        ProcessSetupKey ParentKey {
            get;
        }
        // Because ProcessStageSetupKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ProcessStageSetupKey key);
    }
    public interface IProductObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ProductSchema Schema {
            get;
        }
        ProductKey Key {
            get;
        }
        // Because ProductKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ProductKey key);
    }
    public interface IProductSetupObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        ProductSetupSchema Schema {
            get;
        }
        ProductSetupKey Key {
            get;
        }
        // Because ProductSetupKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(ProductSetupKey key);
        void MarkAccessDenied(string msg);
    }
    public interface IRecentEntryObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        RecentEntrySchema Schema {
            get;
        }
        RecentEntryKey Key {
            get;
        }
        // Because RecentEntryKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(RecentEntryKey key);
    }
    public interface IRelatedEntryObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        RelatedEntrySchema Schema {
            get;
        }
        RelatedEntryKey Key {
            get;
        }
        // Because RelatedEntryKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(RelatedEntryKey key);
    }
    /// <summary>
    /// Each role flag can be set on its own, and nothing in this contract makes them exclusive.
    /// </summary>
    public interface IRole : IValue, IHasPropertyValue {
        bool Administrator {
            get;
            set;
        }
        bool SalesManager {
            get;
            set;
        }
        bool SalesRepresentative {
            get;
            set;
        }
        bool CustomerServiceManager {
            get;
            set;
        }
        bool CustomerServiceRepresentative {
            get;
            set;
        }
        bool KnowledgeBaseApprover {
            get;
            set;
        }
        RoleSchema Schema {
            get;
        }
    }
    /// <summary>
    /// The SAML2 configuration has a key but no ResetKey.
    /// </summary>
    public interface ISAML2Config : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        SAML2ConfigSchema Schema {
            get;
        }
        SAML2ConfigKey Key {
            get;
        }
    }
    public interface ISalesProcessObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        SalesProcessSchema Schema {
            get;
        }
        SalesProcessKey Key {
            get;
        }
        // Because SalesProcessKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(SalesProcessKey key);
    }
    public interface ISalesProcessSetupObject : IObject, IMultiValue, IValue, IHasPropertyValue, IScope {
        SalesProcessSetupSchema Schema {
            get;
        }
        SalesProcessSetupKey Key {
            get;
        }
        // Because SalesProcessSetupKey values get copied all over the place in supporting dynamic creation, properly updating a key has to go through this
        void ResetKey(SalesProcessSetupKey key);
    }
    public interface ISalesProcessWFDataProvider {
        Valraria.Model.SalesProcessKey CreateSalesProcess(System.Data.SqlClient.SqlTransaction t, Valraria.Model.SalesProcessSetupKey setupkey);
        /// <summary>
        /// The parameter is spelled porcesskey. Callers that pass it by name must use that
        /// spelling.
        /// </summary>
        Valraria.Model.SalesProcessSetupKey SalesProcessKey2SalesProcessSetupKey(System.Data.SqlClient.SqlTransaction t, Valraria.Model.SalesProcessKey porcesskey);
        bool ClearSalesProcess(System.Data.SqlClient.SqlTransaction t, Valraria.Model.SalesProcessKey processkey);
        /// <summary>
        /// Stores an age for a stage in the given process. The unit of age is not fixed here.
        /// </summary>
        bool UpdateSalesStage(System.Data.SqlClient.SqlTransaction t, Valraria.Model.SalesProcessKey porcesskey, Valraria.Model.SalesStageSetupKey stagekey, double age);
        /// <summary>
        /// age and posclose are out parameters. Check the bool result before using them.
        /// </summary>
        bool ReadSalesStage(System.Data.SqlClient.SqlTransaction t, Valraria.Model.SalesProcessKey porcesskey, Valraria.Model.SalesStageSetupKey stagekey, out double age, out int posclose);
    }
    /// <summary>
    /// A sales workflow engine is loaded with the process, the current stage setup, the opportunity
    /// status and the last update time.
    /// </summary>
    public interface ISalesProcessWorkFlowEngine : Valraria.Model.IWorkFlowEngine<Valraria.Model.SalesProcessSetupKey, Valraria.Model.SalesProcessKey, Valraria.Model.SalesStageSetupKey, Valraria.Model.OpportunitySchema.Status> {
        void Load(Valraria.Model.SalesProcessKey currentProcessKey, Valraria.Model.SalesStageSetupKey currentStageSetupKey, Valraria.Model.OpportunitySchema.Status currentStatus, System.DateTime lastUpdate);
        /// <summary>
        /// LastUpdateDate is nullable. Null means no update date is known.
        /// </summary>
        System.Nullable<System.DateTime> LastUpdateDate {
            get;
        }
        /// <summary>
        /// The property name is spelled PobabilityClose. Callers must use that spelling.
        /// </summary>
        int PobabilityClose {
            get;
        }
    }
}
