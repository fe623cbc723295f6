/*
 * Defines the schema of metadata values: which fields such a value carries, how each field is
 * typed and flagged, and which schema versions it accepts. The constructor picks a version from
 * the access context and falls back to Version_Current. AddProperty registers each field through
 * Add, with a factory that builds that field's schema; the folder field's flags depend on the
 * chosen version. Validate and CreateObject tie the schema to MetadataObject, while
 * CheckCompatibility, ChangeCompatibility and GetSupportedVersions handle the two version lines,
 * 0.x and 1.x. Three nested string-enum schemas give the alias, applies-to and queryable fields
 * their value types.
 */
using System;
using System.Collections.Generic;
using Valraria.Data;

namespace Valraria.Model
{
    public class MetadataSchema : MxObjectSchema
    {
        /// <summary>Code of the metadata field that a value creates for itself, as Hyperlink names it.</summary>
        public const string MxId = "_METADATA";
        /// <summary>Code of the security-status property registered below (a hidden string).</summary>
        public static readonly string EntityPropertyName = StringTable.GetString(32052);
        #region Constructors
        /// <summary>
        /// Version comes from the context's compatibility entry for ValrariaType when
        /// ChangeCompatibility accepts it. If there is no context, no entry, or a rejected entry
        /// (for example 1.5, which is newer than 1.3), Version_Current (0.5) is used instead.
        /// </summary>
        public MetadataSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            SchemaMode = false;
            if (ctx != null)
            {
                VersionInfo vinfo;
                if (ctx.GetCompatibility(ValrariaType, out vinfo))
                {
                    if (!ChangeCompatibility(vinfo))
                        Version = Version_Current;
                }
                else
                    Version = Version_Current;
            }
            else
                Version = Version_Current;
            // The schema itself is made non-assignable and internal, under the display name
            // "Metadata".
            Assignable = false;
            Entry = true;
            Internal = true;
            Name = "Metadata";
        }
        #endregion
        #region Instance properties, Public
        /// <summary>
        /// Key under which the constructor asks the access context for a stored compatibility
        /// version.
        /// </summary>
        public override string ValrariaType => "SchemaMetaData";
        #endregion

        #region Instance Properties, Protected
        /// <summary>
        /// The constructor sets this to false, and nothing in this class reads it. The protected
        /// setter leaves any other value to subclasses.
        /// </summary>
        public bool SchemaMode { get; protected set; }
        #endregion

        #region Instance methods to add MxFieldSchema objects into the collection of supported fields, Protected
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Each Add pairs a field code under this schema's Code with a factory that builds the
            // field's schema from that code. Queryable names the operators listed for a field, and
            // an empty array lists none.
            Add(new FieldCode(Code, StringTable.GetString(16533)), c => new KeySchema("alias", AContext, c, x => new FieldCodeKey(x)) { Queryable = new[] { "isnotempty", "isempty", "eq" }, Sortable = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(31014)), c => new AliasEnumSchema(AContext, c) { Nullable = true, Assignable = false, Queryable = new string[0] }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16571)), c => new StringSchema(AContext, c) { Queryable = new string[0] }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17891)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
            // The applies-to field is explicitly nullable and assignable, and its values come from
            // AppliesToEnumSchema. Its listed operators are isnotempty, isempty and in.
            Add(new FieldCode(Code, "linkto"), c => new AppliesToEnumSchema(AContext, c) { Nullable = true, Assignable = true, Queryable = new[] { "isnotempty", "isempty", "in" } }, propertyName);
            Add(new FieldCode(Code, "base"), c => new BooleanSchema(AContext, c) { Name = "base", Assignable = false }, propertyName);
            Add(new FieldCode(Code, "basedesc"), c => new BooleanSchema(AContext, c) { Name = "basedesc", Assignable = false, Internal = true }, propertyName);
            Add(new FieldCode(Code, "formula"), c => new FormulaExpressionSchema(AContext, c) { Name = "formula", Assignable = false }, propertyName);
            Add(new FieldCode(Code, "valueexpression"), c => new FormulaExpressionSchema(AContext, c) { Name = "valueexpression", Assignable = false }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(29978)), c => new SecAccess2LvlSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(32052), new[] { StringTable.GetString(32062) }), c => new SecStatus2LvlSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
            Add(new FieldCode(Code, "sysprotected"), c => new BooleanSchema(AContext, c) { Name = "sysprotected", Assignable = false, Internal = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(9177)), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[0] }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(9196)), c => new BooleanSchema(AContext, c, c.ID) { Internal = true }, propertyName);
            Add(new FieldCode(Code, "queryableenum"), c => new QueryableEnumSchema(AContext, c) { Name = "queryableenum", HasOption = false, Internal = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(29677)), c => new StringSchema(AContext, c) { Queryable = new string[0], Internal = false }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(29691)), c => new BooleanSchema(AContext, c, c.ID), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(9215)), c => new AttributesSchema(AContext, c) { Nullable = true, Assignable = false, Queryable = new string[0] }, propertyName);
            Add(new FieldCode(Code, "createid"), c => new UidSchema(AContext, c) { Name = "createid", HasOption = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(17713)), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c, c.ID), propertyName);
            Add(new FieldCode(Code, "modifyid"), c => new UidSchema(AContext, c) { Name = "modifyid", HasOption = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(26307)), c => new StringSchema(AContext, c) { Queryable = new[] { "isnotempty" }, Internal = true }, propertyName);
            // The folder field's flags follow the version chosen in the constructor, read when
            // this factory runs. Under a 1.x version (major 1 or more), the field is internal and
            // not assignable; under 0.x, it is assignable and not internal.
            Add(new FieldCode(Code, StringTable.GetString(9090)), c => new FolderSchema(AContext, c)
            {
                Nullable = true,
                Assignable = Version.Major >= Version_1_Latest.Major ? false : true,
                Internal = Version.Major >= Version_1_Latest.Major
            }, propertyName);
            // The riid key wraps its Int32 values in FolderKey, much as the alias key wraps its
            // values in FieldCodeKey.
            Add(new FieldCode(Code, "riid"), c => new MxInt32KeySchema("riid", AContext, c, x => new FolderKey(x)) { Nullable = true }, propertyName);
            Add(new FieldCode(Code, "keystring"), c => new StringSchema(AContext, c) { Name = "keystring", Nullable = true, Assignable = false, Queryable = new string[0], Internal = true }, propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16462)), c => new StringSchema(AContext, c)
            {
                Queryable = new string[0],
                Assignable = false
            }, propertyName);
        }
        #endregion

        #region Instance methods, Public
        /// <summary>
        /// Determines whether a value matches this schema.
        /// </summary>
        /// <param name="v">Value to test.</param>
        /// <param name="msg">Out: detailed message if the value is determined to be invalid.</param>
        /// <returns>True when the value is valid.</returns>
        public override bool Validate(IValue v, ref string msg)
        {
            // A null value, or any value that is not a MetadataObject, fails at once and leaves
            // msg untouched. Only a MetadataObject reaches DoValidate.
            if (v == null)
                return false;
            if (!typeof(MetadataObject).IsAssignableFrom(v.GetType()))
                return false;
            return DoValidate(v as MxMultiValue, ref msg);
        }

        /// <summary>
        /// Creates a test MxMultiValue object.
        /// </summary>
        /// <returns>a MxMultiValue object. Null if invalid.</returns>
        public override T CreateObject<T>()
        {
            // T can be MetadataObject or any type it derives from or implements. For any other T,
            // the result is null.
            if (typeof(T).IsAssignableFrom(typeof(MetadataObject)))
                return new MetadataObject(this) as T;
            else
                return null;
        }

        /// <summary>
        /// Checks compatibility on the specified version.
        /// </summary>
        /// <param name="vinfo">the version to be checked.</param>
        /// <returns>CompatibilityResult</returns>
        public override int CheckCompatibility(VersionInfo vinfo)
        {
            // Only major 1 is handled here, measured against 1.3. A newer minor gives -2, an older
            // one gives 1, and an equal one gives 0: so 1.4 gives -2, 1.2 gives 1, and 1.3 gives
            // 0. Every other major, 0 included, is left to the base class.
            switch (vinfo.Major)
            {
                case 1:
                    // This comparison holds for as long as Version_1_Latest keeps major 1.
                    if (Version_1_Latest.Major == vinfo.Major)
                    {
                        if (Version_1_Latest.Minor < vinfo.Minor)
                            return -2;
                        else if (Version_1_Latest.Minor > vinfo.Minor)
                            return 1;
                        else
                            return 0;
                    }
                    break;
            }
            return base.CheckCompatibility(vinfo);
        }

        /// <summary>
        /// Changes current version state in supported. 
        /// </summary>
        /// <param name="vinfo">new version state</param>
        /// <returns>ok is True</returns>
        public override bool ChangeCompatibility(VersionInfo vinfo)
        {
            // A version of a known major is accepted up to that line's latest minor and stored as
            // given, not raised to the latest. For example, 1.1 sets Version to 1.1 and returns
            // true, while 1.4 or 0.6 returns false and leaves Version unchanged. Other majors go
            // to the base class.
            if (Version_1_Latest.Major == vinfo.Major)
            {
                if (Version_1_Latest.Minor < vinfo.Minor)
                    return false;
                else
                    Version = vinfo;
                return true;
            }
            if (Version_Current.Major == vinfo.Major)
            {
                if (Version_Current.Minor < vinfo.Minor)
                    return false;
                else
                    Version = vinfo;
                return true;
            }
            return base.ChangeCompatibility(vinfo);
        }

        /// <summary>
        /// Gets a list of supported version.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<VersionInfo> GetSupportedVersions()
        {
            // Yields lazily, 0.5 first and then 1.3; these are the two lines that
            // ChangeCompatibility accepts by itself.
            yield return Version_Current;
            yield return Version_1_Latest;
        }
        /// <summary>
        /// Default version, which the constructor uses whenever no stored version is accepted.
        /// </summary>
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 5, true);
        public static readonly VersionInfo Version_1_Latest = new VersionInfo(1, 3, true);

        /// <summary>
        /// Schema of the alias field; its CreateObject builds AliasEnum lists, and its constructor
        /// turns HasOption off.
        /// </summary>
        public class AliasEnumSchema : StringEnum2Schema
        {
            public class AliasEnum : Enum2List<AliasEnumSchema, string>
            {
                public AliasEnum(AliasEnumSchema schema)
                    : base(schema)
                { }
            }
            public AliasEnumSchema(IAccessContext ctx, FieldCode code)
                : base(ctx, code)
            {
                HasOption = false;
            }
            /// <summary>
            /// Follows the same rule as MetadataSchema.CreateObject: it returns an AliasEnum when T
            /// is AliasEnum or a type it derives from, and null otherwise.
            /// </summary>
            public override T CreateObject<T>()
            {
                if (typeof(T).IsAssignableFrom(typeof(AliasEnum)))
                    return new AliasEnum(this) as T;
                else
                    return null;
            }
        }

        /// <summary>
        /// Schema of the linkto field, whose values are AppliesToEnum lists; the constants below
        /// name its applies-to values.
        /// </summary>
        public class AppliesToEnumSchema : StringEnum2Schema
        {
            public class AppliesToEnum : Enum2List<AppliesToEnumSchema, string>
            {
                public AppliesToEnum(AppliesToEnumSchema schema)
                    : base(schema)
                { }
            }
            /// <summary>
            /// Applies-to values of the address-book kinds: the same string-table entries that
            /// ModelHelpers.GetSchemas gives the company, individual and contact schemas as AppliesTo;
            /// aeAll is the value that stands for every kind.
            /// </summary>
            public static readonly string aeCompany = StringTable.GetString(16751);
            public static readonly string aeIndividual = StringTable.GetString(16759);
            public static readonly string aeContact = StringTable.GetString(16762);
            public const string aeAll = "All";
            // The other kinds a UDF folder can apply to; no file names their values, so each holds its
            // own name.
            public const string aeAreaAndExchanges = "aeAreaAndExchanges";
            public const string aeAreaRoles = "aeAreaRoles";
            public const string aeEvent = "aeEvent";
            public const string aeIssueType = "aeIssueType";
            public const string aeUser = "aeUser";

            /// <summary>Code of the applies-to field of a folder (FolderSchema's "foldtype" field).</summary>
            public const string TYPE_NAME = FolderSchema.AppliesToProperty;

            public AppliesToEnumSchema(IAccessContext ctx, FieldCode code)
                : base(ctx, code)
            {
                // Matches the name of the field code that AddProperty registers this schema under.
                Name = "linkto";
            }
            public override T CreateObject<T>()
            {
                if (typeof(T).IsAssignableFrom(typeof(AppliesToEnum)))
                    return new AppliesToEnum(this) as T;
                else
                    return null;
            }
        }

        /// <summary>
        /// Schema of the internal queryableenum field, which AddProperty builds with HasOption off;
        /// unlike the alias schema, its constructor sets nothing itself.
        /// </summary>
        public class QueryableEnumSchema : StringEnum2Schema
        {
            public class QueryableEnum : Enum2List<QueryableEnumSchema, string>
            {
                public QueryableEnum(QueryableEnumSchema schema)
                    : base(schema)
                { }
            }
            public QueryableEnumSchema(IAccessContext ctx, FieldCode code)
                : base(ctx, code)
            {
            }
            /// <summary>
            /// Returns a QueryableEnum when T can hold one, and null otherwise.
            /// </summary>
            public override T CreateObject<T>()
            {
                if (typeof(T).IsAssignableFrom(typeof(QueryableEnum)))
                    return new QueryableEnum(this) as T;
                else
                    return null;
            }
        }
        #endregion
    }
}
