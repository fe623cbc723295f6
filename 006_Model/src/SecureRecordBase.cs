/*
 * Converts raw database row values into model field values and back, and models the tables, joins
 * and columns used to build SQL text. SecureRecordBase holds an access context and a set of
 * conversion helpers that treat both a C# null and DBNull as a missing value. Its nested
 * ColumnBinding types each pair a binding ID with one or more DataColumn ordinals. They read a row
 * through a Func<int, object> getter and write through an Action<int, object> setter.
 * BindingCollection pushes one getter or setter down to its children and gives each child the
 * sub-value whose ID matches its own. The access bindings decode flag, id and comma-list columns
 * into access lists, and the name classes render sources and columns as SQL text that
 * SqlClauseBuilder can remap.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Text;

using RecordHolderType = System.Int32;
using MxKey = Valraria.Model.MxKey;

/// <summary>
/// Abstract base that stores the access context; the static helpers below are also called from the
/// nested binding and column classes.
/// </summary>
internal abstract class SecureRecordBase : MxDisposable
{
    public const string DeletedMarker = "<deleted \\ access denied>";

    #region Dependencies
    private IAccessContext __context;

    /// <summary>
    /// The setter is protected, so only this class and its subclasses can replace the context after
    /// construction.
    /// </summary>
    public IAccessContext Context
    {
        get { return __context; }
        protected set { __context = value; }
    }
    #endregion

    public SecureRecordBase(IAccessContext context)
    {
        Context = context;
    }

    #region Column getters
    /// <summary>
    /// Shared boxed DBNull that the setters receive whenever a database NULL must be written.
    /// </summary>
    public static readonly object DbNullValue = DBNull.Value;

    #region Common
    /// <summary>
    /// Returns true both for a C# null and for DBNull.Value. Every other value counts as present,
    /// including zero, false and an empty string.
    /// </summary>
    public static bool IsNullValue(object value)
    {
        if (value == null)
            return true;

        return DBNull.Value.Equals(value);
    }

    /// <summary>
    /// Writes DBNull at the column's ordinal through the callback. The column's declared type is
    /// not consulted.
    /// </summary>
    public static void SetNull(DataColumn column, Action<int, object> Setter)
    {
        Setter(column.Ordinal, DbNullValue);
    }
    #endregion


    #region Bool
    // Database stores bit's as bool's
    public static bool ToBool(object value)
    {
        // Convert.ToBoolean turns any nonzero number into true and accepts the texts True and
        // False. A DBNull argument raises InvalidCastException, so columns that may be NULL should
        // go through ToBoolOrDefault.
        return Convert.ToBoolean(value);
    }

    /// <summary>
    /// Returns the default only when the value is null or DBNull. For example, DBNull with a
    /// default of true gives true, while a stored 0 gives false whatever the default.
    /// </summary>
    public static bool ToBoolOrDefault(object value, bool defaultValue)
    {
        if (!IsNullValue(value))
            return ToBool(value);

        return defaultValue;
    }

    /// <summary>
    /// Boxes a bool as 1 or 0 in the CLR type that matches the parameter type: int for Int, short
    /// for SmallInt and sbyte for TinyInt. Every other type, such as Bit, receives the bool itself.
    /// For example, true with SmallInt gives (short)1.
    /// </summary>
    public static object ToDbTypedBool(bool value, SqlDbType type)
    {
        switch (type)
        {
            case SqlDbType.Int:
                return value ? 1 : 0;
            case SqlDbType.SmallInt:
                return (short)(value ? 1 : 0);
            case SqlDbType.TinyInt:
                return (sbyte)(value ? 1 : 0);
            default:
                return value;
        }
    }

    public static object ToColumnDbValue(bool value, DataColumn column)
    {
        // A column without a declared type is treated as SmallInt, so false is written as (short)0
        // rather than as a bool.
        return ToDbTypedBool(value, column.HasDbType ? column.DbType : SqlDbType.SmallInt);
    }

    /// <summary>
    /// Writes the converted bool at the column's ordinal through the caller's setter callback.
    /// </summary>
    public static void SetBoolColumn(bool value, DataColumn column, Action<int, object> Setter)
    {
        Setter(column.Ordinal, ToColumnDbValue(value, column));
    }
    #endregion


    #region NumericField
    /// <summary>
    /// Assign a numeric value from the DB to a numeric field
    /// </summary>
    /// <param name="value"></param>
    /// <param name="field"></param>
    public int ReadNumeric(object value, NumericField field)
    {
        // Delegates with a default of 0. That default is used only when the value is null and the
        // field's schema is not nullable.
        return ReadNumericWithDefault(value, 0, field);
    }

    /// <summary>
    /// Assign a numeric value from the DB to a numeric field
    /// </summary>
    /// <param name="value"></param>
    /// <param name="df"></param>
    /// <param name="field"></param>
    public int ReadNumericWithDefault(object value, double df, NumericField field)
    {
        // A null or DBNull value clears a nullable field and assigns df to a non-nullable one. A
        // present value is unboxed as float, so the boxed object must actually be a float.
        if (IsNullValue(value))
            if (field.Schema.Nullable)
                field.Clear();
            else
                field.Value = df;
        else
            field.Value = (float)value;

        // Returns 1 on every path that completes, so the return value carries no status.
        return 1;
    }
    #endregion


    #region StringEnumField
    /// <summary>
    /// Splits the text on commas and drops empty pieces, so "a,,b" adds the two keys a and b. The
    /// field is not cleared before AddRange runs. A null value clears a nullable field and calls
    /// the argument-less SetValue on a non-nullable one.
    /// </summary>
    public int ReadStringEnum(object value, StringEnumField field)
    {
        if (IsNullValue(value))
            if (field.Schema.Nullable)
                field.Clear();
            else
                field.SetValue();
        else
            field.AddRange(
                from val in ((string)value).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                select new StringItemKey(val));

        // Returns 1 on every path that completes, like the other Read methods.
        return 1;
    }
    #endregion


    #region DateTimeField
    /// <summary>
    /// Chooses a setter from the schema's AllowDate and AllowTime values, where a value of 0 or
    /// more counts as allowed. With both allowed, the raw ticks are stored with a DateTimeKind of
    /// Utc when the schema's DateTimeContext says the database is UTC, and Local otherwise. With
    /// one allowed, only SetDate or only SetTime is called.
    /// </summary>
    public static void ReadDateTimeField(object value, DateTimeField field, IDateTimeContext context)
    {
        if (IsNullValue(value))
        {
            // A missing value clears the field only when its schema is nullable.
            if (field.Schema.Nullable)
                field.Clear();
            else
                throw new NotImplementedException();
        }
        else if (field.Schema.AllowDate >= 0 && field.Schema.AllowTime >= 0)
            field.SetDateTime(
                DataColumn.ToDateTimeValue(value).Ticks,
                field.Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local);
        else if (field.Schema.AllowDate >= 0)
            field.SetDate(DataColumn.ToDateTimeValue(value));
        else if (field.Schema.AllowTime >= 0)
            field.SetTime(DataColumn.ToDateTimeValue(value));
        else
            throw new NotImplementedException();
    }

    /// <summary>
    /// Uses default(DateTime) as the fallback, which is midnight on 1 January of year 1 with 0
    /// ticks.
    /// </summary>
    public int ReadDateTime(object value, DateTimeField field)
    {
        return ReadDateTimeWithDefault(value, default(DateTime), field);
    }

    /// <summary>
    /// Follows the same date, time or date-time dispatch as ReadDateTimeField. The difference is
    /// that a null value on a non-nullable field is replaced by dt, and a present value is cast
    /// straight to DateTime instead of going through ToDateTimeValue.
    /// </summary>
    public int ReadDateTimeWithDefault(object value, DateTime dt, DateTimeField field)
    {
        if (IsNullValue(value))
        {
            // A nullable field is cleared and dt is ignored; dt only fills fields whose schema
            // forbids null.
            if (field.Schema.Nullable)
                field.Clear();
            else if (field.Schema.AllowDate >= 0 && field.Schema.AllowTime >= 0)
                field.SetDateTime(dt.Ticks, field.Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local);
            else if (field.Schema.AllowDate >= 0)
                field.SetDate(dt);
            else if (field.Schema.AllowTime >= 0)
                field.SetTime(dt);
            else
                throw new NotImplementedException();
        }
        else if (field.Schema.AllowDate >= 0 && field.Schema.AllowTime >= 0)
            field.SetDateTime(((DateTime)value).Ticks, field.Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local);
        else if (field.Schema.AllowDate >= 0)
            field.SetDate((DateTime)value);
        else if (field.Schema.AllowTime >= 0)
            field.SetTime((DateTime)value);
        else
            throw new NotImplementedException();

        // Returns 1 on every path that completes.
        return 1;
    }
    #endregion


    #region Utility
    /// <summary>
    /// Divides value by divisor with integer division and reports the quotient as odd when
    /// ModelHelpers.IsEvenNumber says it is not even. Values of 0 or less give false. For example,
    /// 7 and 2 give a quotient of 3, and 1 and 3 give a quotient of 0, which returns false. A
    /// divisor of 0 raises DivideByZeroException.
    /// </summary>
    public static bool IsGcdOdd(int value, int divisor)
    {
        if (value > 0)
        {
            // With a divisor of 1 the quotient equals value, so its parity is tested directly.
            if (divisor == 1)
                return !ModelHelpers.IsEvenNumber(value);

            int dividend = value / divisor;

            // A quotient of zero returns false before any parity test is made.
            if (dividend == 0)
                return false;

            return !ModelHelpers.IsEvenNumber(dividend);
        }

        return false;
    }
    #endregion
    #endregion


    #region Inner Classes
    /// <summary>
    /// Access column set that also acts as an ISecDescriptor2LvlEx. The id lists it exposes are
    /// read through whichever Getter is installed when its properties are queried.
    /// </summary>
    internal class AccessDescriptor : AccessColumnSet, ISecDescriptor2LvlEx
    {
        /// <summary>
        /// Handler and scope passed to the status field on every read.
        /// </summary>
        protected ISecHandler2LvlEx secHandler;
        protected IScope scope;


        /// <summary>
        /// The base receives the columns in the order flag, ids, legacy list for full access, and
        /// then the same three for read access.
        /// </summary>
        public AccessDescriptor(
            IAccessContext context,
            ISecHandler2LvlEx handler,
            string id,
            IScope scope,
            DataColumn columnFullAccessFlag,
            DataColumn columnFullAccessIds,
            DataColumn columnFullAccessLegacy,
            DataColumn columnReadAccessFlag,
            DataColumn columnReadAccessIds,
            DataColumn columnReadAccessLegacy)
            : base(id, columnFullAccessFlag, columnFullAccessIds, columnFullAccessLegacy, columnReadAccessFlag, columnReadAccessIds, columnReadAccessLegacy)
        {
            secHandler = handler;
            this.scope = scope;
        }

        /// <summary>
        /// Same as the constructor above, but without a context argument.
        /// </summary>
        public AccessDescriptor(
            ISecHandler2LvlEx handler,
            string id,
            IScope scope,
            DataColumn columnFullAccessFlag, 
            DataColumn columnFullAccessIds, 
            DataColumn columnFullAccessLegacy,
            DataColumn columnReadAccessFlag,
            DataColumn columnReadAccessIds,
            DataColumn columnReadAccessLegacy)
            : base(id, columnFullAccessFlag, columnFullAccessIds, columnFullAccessLegacy, columnReadAccessFlag, columnReadAccessIds, columnReadAccessLegacy)
        {
            secHandler = handler;
            this.scope = scope;
        }


        #region Column Input
        public override void ReadInto(Func<RecordHolderType, object> Getter, IValue value)
        {
            // Saves the instance getter and installs the row getter passed in. This lets the
            // FullAccess and ReadAccess properties, which read through base.Getter, see the
            // current row while Update queries this descriptor. The saved getter is put back
            // afterwards.
            var getter = base.Getter;

            base.Getter = Getter;
            (value as SecStatus2LvlExField).Update(secHandler, this, scope);
            base.Getter = getter;
        }
        #endregion


        #region Column Outputs
        /// <summary>
        /// Writes nothing, so access columns are never stored through this binding.
        /// </summary>
        public override void WriteFrom(Action<RecordHolderType, object> Setter, IValue value)
        {
        }
        #endregion


        #region ISecDescriptor2LvlEx Members

        /// <summary>
        /// A null id list (flag 0) yields the public uid. An empty list yields one fixed
        /// string-table entry. Otherwise the parsed ids are returned as read.
        /// </summary>
        public IEnumerable<string> FullAccess
        {
            get 
            {
                List<string> all = ReadFullAccessIds(Getter);
                if (all == null)
                    return Valraria.Model.Extensions.AsEnumerable<string>(UidKey.Public.Uid);
                return all.Count > 0 ? all : Valraria.Model.Extensions.AsEnumerable<string>(StringTableLoader.GetString(36020));
            }
        }

        /// <summary>
        /// A null list (read flag 0) yields the public uid. An empty list falls back to FullAccess,
        /// so read access then repeats full access, including its public or fixed-entry cases.
        /// </summary>
        public IEnumerable<string> ReadAccess
        {
            get 
            {
                List<string> read = ReadReadAccessIds(Getter);
                if (read == null)
                    return Valraria.Model.Extensions.AsEnumerable<string>(UidKey.Public.Uid);
                return read.Count > 0 ? read : FullAccess;
            }
        }
        #endregion
    }


    /// <summary>
    /// Binds one column whose non-null values are byte arrays to a binary field.
    /// </summary>
    public class BinaryColumnBinding : ColumnBinding
    {
        /// <summary>
        /// Protected rather than read-only, so that Remap can replace it with the resolved
        /// reference.
        /// </summary>
        protected DataColumn column;


        public DataColumn Column
        {
            get { return column; }
        }


        public BinaryColumnBinding(string id, DataColumn column)
            : base(id)
        {
            this.column = column;
        }


        #region Column Input
        public override void ReadInto(Func<RecordHolderType, object> Getter, IValue value)
        {
            BinaryField field = value as BinaryField;
            // Fetches the raw object at the column's ordinal and hands it to SetBinaryValue with
            // the field cast from the IValue.
            SetBinaryValue(Getter(column.Ordinal), field);
        }
        #endregion


        #region Column Outputs
        public override void WriteFrom(Action<RecordHolderType, object> Setter, IValue value)
        {
            // Writes the field's bytes, or DBNull, to the column's ordinal through the setter.
            GetBinaryValue(value as IBinaryField, column.Ordinal, Setter);
        }


        /// <summary>
        /// A null or DBNull value clears a nullable field. On a non-nullable field it raises
        /// SqlAccessException with FieldGetNullInvalidAccess and the schema code. A present value
        /// must be a byte[].
        /// </summary>
        public static void SetBinaryValue(object value, IBinaryField field)
        {
            if (IsNullValue(value))
                if (field.Schema.Nullable)
                    field.Clear();
                else
                    throw new SqlAccessException(ErrorCode.FieldGetNullInvalidAccess, field.Schema.Code);
            else
                field.Value = (byte[])value;
        }

        /// <summary>
        /// Writes the bytes when the field has a value, and DBNull when the field is empty but
        /// nullable. An empty non-nullable field raises SqlAccessException with
        /// FieldSetNullInvalidAccess.
        /// </summary>
        public static void GetBinaryValue(IBinaryField field, int ordinal, Action<RecordHolderType, object> Setter)
        {
            if (field.HasValue)
                Setter(ordinal, field.Value);
            else if (field.Schema.Nullable)
                Setter(ordinal, DbNullValue);
            else
                throw new SqlAccessException(ErrorCode.FieldSetNullInvalidAccess, field.Schema.Code);
        }
        #endregion


        /// <summary>
        /// Replaces the stored column with the one the builder resolves for the owning source.
        /// Later reads and writes then use the resolved ordinal and name.
        /// </summary>
        public override void Remap(SqlClauseBuilder Builder, NamedSource Owner, Func<string, string> ModifyColumnName = null)
        {
            column = Builder.ResolveFieldReference(Owner, column, ModifyColumnName);
        }
    }


    /// <summary>
    /// Six columns describe two access levels. Each level has a flag, a single id column and a
    /// comma-separated legacy list that is used when the id column holds a multi marker.
    /// </summary>
    internal class AccessColumnSet : ColumnBindingBase
    {
        private DataColumn __full_access_legacy;
        private DataColumn __full_access_ids;
        private DataColumn __full_access_flag;
        private DataColumn __read_access_legacy;
        private DataColumn __read_access_ids;
        private DataColumn __read_access_flag;


        /// <summary>
        /// Note that this property exposes the legacy comma-list column, not the id column.
        /// </summary>
        public DataColumn FullAccessColumn 
        {
            get { return __full_access_legacy; }
            protected set { __full_access_legacy = value; }
        }

        public DataColumn FullAccessIdColumn
        {
            get { return __full_access_ids; }
            protected set { __full_access_ids = value; }
        }

        public DataColumn FullAccessFlagColumn
        {
            get { return __full_access_flag; }
            protected set { __full_access_flag = value; }
        }

        public DataColumn ReadAccessColumn
        {
            get { return __read_access_legacy; }
            protected set { __read_access_legacy = value; }
        }

        public DataColumn ReadAccessIdColumn
        {
            get { return __read_access_ids; }
            protected set { __read_access_ids = value; }
        }

        public DataColumn ReadAccessFlagColumn
        {
            get { return __read_access_flag; }
            protected set { __read_access_flag = value; }
        }


        /// <summary>
        /// Stores the six columns through the protected setters; the id goes to ColumnBinding.
        /// </summary>
        public AccessColumnSet(
            string id, 
            DataColumn colFullAccessFlag, 
            DataColumn colFullAccessId, 
            DataColumn colFullAccess, 
            DataColumn colReadAccessFlag, 
            DataColumn colReadAccessId, 
            DataColumn colReadAccess)
            : base(id)
        {
            FullAccessFlagColumn = colFullAccessFlag;
            FullAccessIdColumn = colFullAccessId;
            FullAccessColumn = colFullAccess;
            ReadAccessFlagColumn = colReadAccessFlag;
            ReadAccessIdColumn = colReadAccessId;
            ReadAccessColumn = colReadAccess;
        }


        #region Column Input
        /// <summary>
        /// Fills a SecAccess2LvlObject from one row. A full flag of 0 makes the whole object
        /// public. Otherwise the full list is filled, then the read list, then the status text.
        /// </summary>
        public override void ReadInto(Func<RecordHolderType, object> Getter, IValue value)
        {
            SecAccess2LvlObject multi = value as SecAccess2LvlObject;

            List<string> full = ReadFullAccessIds(Getter);

            if (full != null)
            {
                // An empty but present full list gets one fixed string-table entry, so the full
                // access list is never left empty.
                if (full.Count == 0)
                    full.Add(StringTableLoader.GetString(36020));

                #region Full
                // The sub-list is looked up by a property name taken from the string table.
                SecAccessList full_uids = multi.Property<SecAccessList>(StringTableLoader.GetString(46616));
                full_uids.AddAllFromStrings(full);
                #endregion

                #region Read
                List<string> read = ReadReadAccessIds(Getter);
                SecAccessList read_uids = multi.Property<SecAccessList>(StringTableLoader.GetString(15311));
                if (read != null)
                {
                    if (read.Count == 0)
                    {
                        // An empty read list reuses the full list instance, so read access equals
                        // full access.
                        read = full;
                    }
                    read_uids.AddAllFromStrings(read);
                }
                else
                    read_uids.MakePublic();
                #endregion

                // The status text is built from a string-table format filled with the display
                // values of the full list and the read list.
                multi.Property<IStringValue>(StringTableLoader.GetString(16875)).Value = string.Format(StringTableLoader.GetString(48357), full_uids.DisplayValue, read_uids.DisplayValue);
            }
            else
                multi.MakePublic();
        }
        #endregion


        #region Column Outputs
        public override void WriteFrom(Action<RecordHolderType, object> Setter, IValue value)
        {
            throw new NotImplementedException(StringTableLoader.GetString(143577));
        }
        #endregion


        /// <summary>
        /// Resolves all six columns against the owner, so none keeps an ordinal from the statement
        /// before remapping.
        /// </summary>
        public override void Remap(SqlClauseBuilder Builder, NamedSource Owner, Func<string, string> ModifyColumnName = null)
        {
            FullAccessColumn = Builder.ResolveFieldReference(Owner, FullAccessColumn, ModifyColumnName);
            FullAccessIdColumn = Builder.ResolveFieldReference(Owner, FullAccessIdColumn, ModifyColumnName);
            FullAccessFlagColumn = Builder.ResolveFieldReference(Owner, FullAccessFlagColumn, ModifyColumnName);
            ReadAccessColumn = Builder.ResolveFieldReference(Owner, ReadAccessColumn, ModifyColumnName);
            ReadAccessIdColumn = Builder.ResolveFieldReference(Owner, ReadAccessIdColumn, ModifyColumnName);
            ReadAccessFlagColumn = Builder.ResolveFieldReference(Owner, ReadAccessFlagColumn, ModifyColumnName);
        }


        #region Column Getters
        /// <summary>
        /// Returns null when the flag is 0 or DBNull, which callers treat as public. When the id
        /// column holds a multi marker, the ids come from the comma-separated legacy column and
        /// invalid entries are dropped. Otherwise the single id becomes a one-item list if it is
        /// valid. Example: flag 1, a multi id and a legacy value "A,,B" where only A is valid give
        /// [A].
        /// </summary>
        internal List<string> ReadFullAccessIds(Func<RecordHolderType, object> Getter)
        {
            int mode = DataColumn.ToInt32Value(Getter(__full_access_flag.Ordinal), 0);
            if (mode == 0)
                return null;

            // ToStringOrDefault maps DBNull to null, and that null goes on to IsMulti and IsValid.
            string id = DataColumn.ToStringOrDefault(Getter(__full_access_ids.Ordinal));
            if (UidKey.IsMulti(id, false))
            {
                string s_ids = DataColumn.ToStringOrDefault(Getter(__full_access_legacy.Ordinal));
                if (!string.IsNullOrEmpty(s_ids))
                {
                    List<string> ids = new List<string>();
                    string[] i_ids = s_ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < i_ids.Length; i++)
                    {
                        string uid = i_ids[i];
                        if (UidKey.IsValid(uid))
                            ids.Add(uid);
                    }
                    return ids;
                }
                // A multi marker with an empty or NULL legacy column gives an empty list, not
                // null.
                return new List<string>();
            }
            else
                return UidKey.IsValid(id) ? new List<string>(Valraria.Model.Extensions.AsEnumerable<string>(id)) : new List<string>();
        }
        /// <summary>
        /// Same steps as ReadFullAccessIds, applied to the three read-access columns.
        /// </summary>
        internal List<string> ReadReadAccessIds(Func<RecordHolderType, object> Getter)
        {
            int mode = DataColumn.ToInt32Value(Getter(__read_access_flag.Ordinal), 0);
            if (mode == 0)
                return null;

            string id = DataColumn.ToStringOrDefault(Getter(__read_access_ids.Ordinal));
            if (UidKey.IsMulti(id, false))
            {
                string s_ids = DataColumn.ToStringOrDefault(Getter(__read_access_legacy.Ordinal));
                if (!string.IsNullOrEmpty(s_ids))
                {
                    List<string> ids = new List<string>();
                    string[] i_ids = s_ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < i_ids.Length; i++)
                    {
                        string uid = i_ids[i];
                        if (UidKey.IsValid(uid))
                            ids.Add(uid);
                    }
                    return ids;
                }
                return new List<string>();
            }
            else
                return UidKey.IsValid(id) ? new List<string>(Valraria.Model.Extensions.AsEnumerable<string>(id)) : new List<string>();
        }
        #endregion
    }


    /// <summary>
    /// Reads no columns. ReadInto only tells a SecStatusField to update itself from the handler and
    /// scope.
    /// </summary>
    internal class SecHandlerBinding : ColumnBindingBase
    {
        protected SecHandlerBase secHandler;
        protected IScope scope;

        public SecHandlerBinding(string id, SecHandlerBase handler, IScope scope)
            : base(id)
        {
            secHandler = handler;
            this.scope = scope;
        }


        #region Column Input
        public override void ReadInto(Func<RecordHolderType, object> Getter, IValue value)
        {
            SecStatusField status_field = value as SecStatusField;
            // The field is expected to be a SecStatusField, because the as cast result is used
            // directly.
            status_field.Update(secHandler, scope);
        }
        #endregion


        #region Column Outputs
        public override void WriteFrom(Action<RecordHolderType, object> Setter, IValue value)
        {
            throw new NotImplementedException();
        }


        public override void Remap(SqlClauseBuilder Builder, NamedSource Owner, Func<string, string> ModifyColumnName = null)
        {
            throw new NotImplementedException();
        }
        #endregion
    }


    /// <summary>
    /// Common base for the two-level status bindings. The four column fields are public and are not
    /// set by the constructor, so whoever creates a binding must assign them before ReadInto runs.
    /// </summary>
    internal abstract class SecStatusBindingBase : ColumnBinding
    {
        public DataColumn FullAccessFlag;
        public DataColumn FullAccessValue;
        public DataColumn ReadAccessFlag;
        public DataColumn ReadAccessValue;

        /// <summary>
        /// Optional scope handed to the handler's Update call; it may be null.
        /// </summary>
        protected IScope scope;


        public SecStatusBindingBase(string id)
            : base(id)
        {
        }


        #region Column Outputs
        /// <summary>
        /// Writes nothing, so status values are never stored through these bindings.
        /// </summary>
        public override void WriteFrom(Action<RecordHolderType, object> Setter, IValue value)
        {
        }
        #endregion


        public override void Remap(SqlClauseBuilder Builder, NamedSource Owner, Func<string, string> ModifyColumnName = null)
        {
            throw new NotImplementedException();
        }
    }


    internal class SecStatus2LvlBinding : SecStatusBindingBase
    {
        protected Valraria.Model.Security.SecHandler2LvlBase secHandler2Lvl;


        #region Constructor
        /// <summary>
        /// The binding ID comes from the schema's code, so the binding matches the schema's
        /// property inside a BindingCollection.
        /// </summary>
        public SecStatus2LvlBinding(SecHandler2LvlBase handler, SecStatus2LvlSchema schema, IScope scope = null)
            : base(schema.Code.ID)
        {
            secHandler2Lvl = handler;
            this.scope = scope;
        }
        #endregion


        #region Inner Class
        /// <summary>
        /// Plain holder passed to the status field, carrying the two access strings read from the
        /// row.
        /// </summary>
        protected class Descriptor2Lvl : ISecDescriptor2Lvl
        {
            private string m_strFullAccess;
            private string m_strReadAccess;


            #region ISecDescriptor2Lvl Members
            public string FullAccess
            {
                get { return m_strFullAccess; }
                set { m_strFullAccess = value; }
            }

            public string ReadAccess
            {
                get { return m_strReadAccess; }
                set { m_strReadAccess = value; }
            }
            #endregion
        }
        #endregion


        /// <summary>
        /// A DBNull flag counts as 0 and a DBNull value as an empty string. Full access is set only
        /// when its flag is nonzero and its text is non-empty. Read access is checked only after
        /// that. Example: full flag 1 with "X" and read flag 0 gives FullAccess "X" and ReadAccess
        /// empty. Full flag 1 with an empty text clears both.
        /// </summary>
        public override void ReadInto(Func<RecordHolderType, object> Getter, IValue value)
        {
            var status = value as SecStatus2LvlField;
            var descriptor = new Descriptor2Lvl();


            var intFA = DataColumn.ReadInt32(Getter, FullAccessFlag, 0);

            var strFA = DataColumn.ReadString(Getter, FullAccessValue, "");
            if (0 != intFA
                && !string.IsNullOrEmpty(strFA))
            {
                descriptor.FullAccess = strFA;

                var intRA = DataColumn.ReadInt32(Getter, ReadAccessFlag, 0);

                var strRA = DataColumn.ReadString(Getter, ReadAccessValue, "");
                if (0 != intRA
                    && !string.IsNullOrEmpty(strRA))
                {
                    descriptor.ReadAccess = strRA;
                }
                else
                {
                    descriptor.ReadAccess = string.Empty;
                }
            }
            else
            {
                descriptor.FullAccess = descriptor.ReadAccess = string.Empty;
            }


            // Passes the filled descriptor to the status field together with the handler and
            // scope.
            status.Update(secHandler2Lvl, descriptor, scope);
        }
    }


    /// <summary>
    /// Two-level status binding that also carries an application id; the id is taken from the
    /// handler, not from a row column.
    /// </summary>
    internal class SecStatus2LvlApplBinding : SecStatusBindingBase
    {
        public DataColumn ApplicationIdColumn;
        protected Valraria.Model.Security.SecHandler2LvlApplBase secHandler;


        /// <summary>
        /// The ID comes from the schema code, as in SecStatus2LvlBinding; the column fields must be
        /// set afterwards.
        /// </summary>
        public SecStatus2LvlApplBinding(SecHandler2LvlApplBase handler2lvlappl, SecStatus2LvlApplSchema schema, IScope scope = null)
            : base(schema.Code.ID)
        {
            secHandler = handler2lvlappl;
            this.scope = scope;
        }


        #region Inner Class
        /// <summary>
        /// Holder for the two access strings plus the application id passed to the status field.
        /// </summary>
        protected class Descriptor2LvlAppl : ISecDescriptor2LvlAppl
        {
            #region FullAccess
            private string m_strFullAccess;

            public string FullAccess
            {
                get { return m_strFullAccess; }
                set { m_strFullAccess = value; }
            }
            #endregion


            #region ReadAccess
            private string m_strReadAccess;

            public string ReadAccess
            {
                get { return m_strReadAccess; }
                set { m_strReadAccess = value; }
            }
            #endregion


            #region ApplicationId
            private string m_strApplicationId;

            public string ApplicationId
            {
                get { return m_strApplicationId; }
                set { m_strApplicationId = value; }
            }
            #endregion
        }
        #endregion


        /// <summary>
        /// Unlike SecStatus2LvlBinding, a DBNull flag counts as 1 here, so a NULL flag means the
        /// value column is read. Those values are read with a null default, which makes
        /// ToStringValue raise MxInvalidCastException when a value column is DBNull.
        /// </summary>
        public override void ReadInto(Func<RecordHolderType, object> Getter, IValue value)
        {
            SecStatus2LvlApplField status_field = value as SecStatus2LvlApplField;
            var descriptor = new Descriptor2LvlAppl();
            // The application id comes from the handler's SC object, so every row gets the same
            // id.
            descriptor.ApplicationId = secHandler.SC.ApplicationId;

            // A flag of 0 clears both access strings, and read access is not looked at.
            var ix_fa = DataColumn.ReadInt32(Getter, FullAccessFlag, 1);

            if (ix_fa != 0)
            {
                descriptor.FullAccess = DataColumn.ReadString(Getter, FullAccessValue, null);

                var ix_ra = DataColumn.ReadInt32(Getter, ReadAccessFlag, 1);
                if (ix_ra != 0)
                    descriptor.ReadAccess = DataColumn.ReadString(Getter, ReadAccessValue, null);
                else
                    descriptor.ReadAccess = string.Empty;
            }
            else
                descriptor.FullAccess = descriptor.ReadAccess = string.Empty;

            // Hands the descriptor, handler and scope to the status field.
            status_field.Update(secHandler, descriptor, scope);
        }
    }


    /// <summary>
    /// Stores each access level in two columns: a private flag and one id. This is the single-id
    /// counterpart of AccessColumnSet, and it can also write.
    /// </summary>
    internal class ColumnAccessBinding : ColumnBindingBase
    {
        private DataColumn __columnFAI;
        private DataColumn __columnFAP;
        private DataColumn __columnRAI;
        private DataColumn __columnRAP;


        public DataColumn colFullAccessId
        {
            get { return __columnFAI; }
            protected set { __columnFAI = value; }
        }

        public DataColumn colFullAccessPrivate
        {
            get { return __columnFAP; }
            protected set { __columnFAP = value; }
        }

        public DataColumn colReadAccessId
        {
            get { return __columnRAI; }
            protected set { __columnRAI = value; }
        }

        public DataColumn colReadAccessPrivate
        {
            get { return __columnRAP; }
            protected set { __columnRAP = value; }
        }

        public ColumnAccessBinding(string id, DataColumn colFullAccessId, DataColumn colFullAccessPvt, DataColumn colReadAccessId, DataColumn colReadAccessPvt)
            : base(id)
        {
            this.colFullAccessId = colFullAccessId;
            this.colFullAccessPrivate = colFullAccessPvt;
            this.colReadAccessId = colReadAccessId;
            this.colReadAccessPrivate = colReadAccessPvt;
        }


        #region Column Input
        /// <summary>
        /// A full private flag of 0 makes the object public and stops. A DBNull flag counts as 1.
        /// Otherwise the single full id, and the read id unless the read flag is 0, are added to
        /// the sub-lists. DBNull ids are replaced by a fixed string-table entry.
        /// </summary>
        public override void ReadInto(Func<RecordHolderType, object> Getter, IValue value)
        {
            SecAccess2LvlObject multi = value as SecAccess2LvlObject;

            if (DataColumn.ReadInt32(Getter, colFullAccessPrivate, 1) == 0)
            {
                multi.MakePublic();
                return;
            }

            SecAccessList uids = multi.Property<SecAccessList>(StringTableLoader.GetString(46616));
            SecAccessList read = multi.Property<SecAccessList>(StringTableLoader.GetString(15311));
            // The three sub-values are looked up by property names taken from the string table,
            // the same names AccessColumnSet uses.
            IStringValue status = multi.Property<IStringValue>(StringTableLoader.GetString(16875));

            #region Full
            var i_faid = DataColumn.ReadString(Getter, colFullAccessId, StringTableLoader.GetString(36020));
            uids.AddFromString(i_faid);
            #endregion

            #region Read
            if (DataColumn.ReadInt32(Getter, colReadAccessPrivate, 1) != 0)
            {
                var i_paid = DataColumn.ReadString(Getter, colReadAccessId, StringTableLoader.GetString(36020));
                read.AddFromString(i_paid);
            }
            else
                read.MakePublic();
            #endregion

            // The status text uses the same string-table format as AccessColumnSet, with the full
            // and read display values.
            status.Value = string.Format(StringTableLoader.GetString(48357), uids.DisplayValue, read.DisplayValue);
        }
        #endregion


        #region Column Outputs
        /// <summary>
        /// Writes the four columns from a SecAccess2LvlObject. A public object, or a missing value
        /// on a nullable schema, writes 0 flags and empty ids. Otherwise the flags are set to 1 and
        /// the first uid of each list is written.
        /// </summary>
        public override void WriteFrom(Action<RecordHolderType, object> Setter, IValue value)
        {
            SecAccess2LvlObject multi = value as SecAccess2LvlObject;

            if (!ModelHelpers.HasValue(multi))
            {
                // When the object has no value and its schema is not nullable, nothing is written
                // and the columns keep whatever the setter target already holds.
                if (!multi.Schema.Nullable)
                    return;

                DataColumn.SetIntColumn(0, colFullAccessPrivate, Setter);
                // An empty string is written as an empty string, not as NULL, because
                // BoxStringOrNull maps only a C# null to DBNull.
                DataColumn.SetStringColumn("", colFullAccessId, Setter);
                DataColumn.SetIntColumn(0, colReadAccessPrivate, Setter);
                DataColumn.SetStringColumn("", colReadAccessId, Setter);
                return;
            }

            // A public object clears both levels, in the same way as a missing nullable value.
            if (multi.IsPublic)
            {
                DataColumn.SetIntColumn(0, colFullAccessPrivate, Setter);
                DataColumn.SetStringColumn("", colFullAccessId, Setter);
                DataColumn.SetIntColumn(0, colReadAccessPrivate, Setter);
                DataColumn.SetStringColumn("", colReadAccessId, Setter);
                return;
            }

            #region Full
            // Only the first uid is written, since the column holds one id.
            SecAccessList full_uids = multi.Property<SecAccessList>(StringTableLoader.GetString(46616));

            if (full_uids.Count > 1)
                throw new NotImplementedException();

            DataColumn.SetIntColumn(1, colFullAccessPrivate, Setter);
            DataColumn.SetStringColumn(full_uids.First<UidKey>().Uid, colFullAccessId, Setter);
            #endregion

            #region Read
            SecAccessList read_uids = multi.Property<SecAccessList>(StringTableLoader.GetString(15311));

            // A public read list clears only the read columns; the full columns written above
            // stay.
            if (read_uids.IsPublic)
            {
                DataColumn.SetIntColumn(0, colReadAccessPrivate, Setter);
                DataColumn.SetStringColumn("", colReadAccessId, Setter);
            }
            else
            {
                if (read_uids.Count > 1)
                    throw new NotImplementedException();

                DataColumn.SetIntColumn(1, colReadAccessPrivate, Setter);
                DataColumn.SetStringColumn(read_uids.First<UidKey>().Uid, colReadAccessId, Setter);
            }
            #endregion
        }
        #endregion


        /// <summary>
        /// Resolves all four columns against the owner so that their ordinals match the rebuilt
        /// statement.
        /// </summary>
        public override void Remap(SqlClauseBuilder Builder, NamedSource Owner, Func<string, string> ModifyColumnName = null)
        {
            colFullAccessId = Builder.ResolveFieldReference(Owner, colFullAccessId, ModifyColumnName);
            colFullAccessPrivate = Builder.ResolveFieldReference(Owner, colFullAccessPrivate, ModifyColumnName);
            colReadAccessPrivate = Builder.ResolveFieldReference(Owner, colReadAccessPrivate, ModifyColumnName);
            colReadAccessId = Builder.ResolveFieldReference(Owner, colReadAccessId, ModifyColumnName);
        }
    }


    /// <summary>
    /// NOTE: This class should only be used internally or by other Db classes,
    /// it is purely a binding between the db column/row and the value field.
    /// </summary>
    public abstract class ColumnBinding
    {
        #region Output
        /// <summary>
        /// Backing fields for the ID and for the default getter and setter used by ReadValue and
        /// WriteValue.
        /// </summary>
        private string ____id;
        private Func<RecordHolderType, object> ____Getter;
        private Action<RecordHolderType, object> ____Setter;
        #endregion


        #region Interface
        public string ID
        {
            get { return ____id; }
            protected set { ____id = value; }
        }


        #region Column Input
        /// <summary>
        /// Reads through the stored Getter, so that getter must be assigned before this is called.
        /// </summary>
        public void ReadValue(IValue field)
        {
            ReadInto(Getter, field);
        }

        /// <summary>
        /// The base class reads nothing; subclasses that support reading override this.
        /// </summary>
        public virtual void ReadInto(Func<RecordHolderType, object> Getter, IValue value) { throw new NotImplementedException(StringTableLoader.GetString(9074)); }
        #endregion


        #region Column Output
        /// <summary>
        /// Writes through the stored Setter, which must be assigned first.
        /// </summary>
        public void WriteValue(IValue value)
        {
            WriteFrom(Setter, value);
        }

        public virtual void WriteFrom(Action<RecordHolderType, object> Setter, IValue value) { throw new NotImplementedException(StringTableLoader.GetString(9074)); }

        /// <summary>
        /// No class here overrides this, so every call goes to the base version.
        /// </summary>
        public virtual void WriteFromSource(Action<RecordHolderType, object> Setter, Func<RecordHolderType, object> Getter, IValue value)
        {
            throw new NotImplementedException(StringTableLoader.GetString(9074));
        }
        #endregion


        #region Getters & Setters
        /// <summary>
        /// Getter method for retrieving results from a column
        /// </summary>
        public virtual Func<RecordHolderType, object> Getter
        {
            get { return ____Getter; }
            set { ____Getter = value; }
        }

        /// <summary>
        /// Setter method for setting sql parameter/string value
        /// </summary>
        public virtual Action<RecordHolderType, object> Setter
        {
            get { return ____Setter; }
            set { ____Setter = value; }
        }
        #endregion
        #endregion


        /// <summary>
        /// By default there is nothing to remap, which suits bindings that hold no columns.
        /// </summary>
        public virtual void Remap(SqlClauseBuilder Builder, NamedSource Owner, Func<string, string> ModifyColumnName = null) { }


        public ColumnBinding(string id)
        {
            ID = id;
        }


        /// <summary>
        /// Goes through the virtual property, so on a BindingCollection the getter also reaches
        /// every current child.
        /// </summary>
        internal void SetGetter(Func<RecordHolderType, object> value)
        {
            Getter = value;
        }


        /// <summary>
        /// Likewise routes through the virtual Setter, so a collection's children receive it too.
        /// </summary>
        internal void SetSetter(Action<RecordHolderType, object> value)
        {
            Setter = value;
        }
    }


    /// <summary>
    /// Adds nothing to ColumnBinding; the column bindings above derive from it.
    /// </summary>
    public abstract class ColumnBindingBase : ColumnBinding
    {
        public ColumnBindingBase(string id)
            : base(id)
        {
        }
    }


    /// <summary>
    /// Composite binding. It hands each child the sub-value whose property name equals the child's
    /// ID, and it cascades getters, setters and Remap calls to its children.
    /// </summary>
    public class BindingCollection : ColumnBinding, IEnumerable<ColumnBinding>
    {
        List<ColumnBinding> __cols;


        public List<ColumnBinding> Items
        {
            get { return __cols; }
            protected set { __cols = value; }
        }


        /// <summary>
        /// Setting a getter copies it to every child present at that moment. Children added later
        /// keep their own getter, which may be null.
        /// </summary>
        public override Func<RecordHolderType, object> Getter
        {
            get
            {
                return base.Getter;
            }
            set
            {
                base.Getter = value;

                foreach (var item in Items)
                    item.Getter = value;
            }
        }

        public override Action<RecordHolderType, object> Setter
        {
            get
            {
                return base.Setter;
            }
            set
            {
                base.Setter = value;

                foreach (var item in Items)
                    item.Setter = value;
            }
        }


        public BindingCollection(string id)
            : base(id)
        {
            // Starts with an empty list; children are added through Items.
            Items = new List<ColumnBinding>();
        }


        #region Column Input
        public override void ReadInto(Func<RecordHolderType, object> Getter, IValue value)
        {
            // The value is expected to be an IMultiValue; each child reads its own property of it.
            ReadIntoItems(Getter, value as IMultiValue);
        }

        protected void ReadIntoItems(Func<RecordHolderType, object> Getter, IMultiValue multi)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                // A child's own getter wins. The getter passed in is used only for children whose
                // getter is null. For example, after setting Getter on the collection, a child
                // added later reads with the argument.
                var getter = item.Getter == null ? Getter : item.Getter;
                // Property2 selects the child's sub-value by the child's ID, so every child ID
                // must name a property of the multi-value.
                item.ReadInto(getter, multi.Property2(item.ID));
            }
        }
        #endregion


        #region Column Output
        public override void WriteFrom(Action<RecordHolderType, object> Setter, IValue value)
        {
            WriteFromItems(Setter, value as IMultiValue);
        }

        protected void WriteFromItems(Action<RecordHolderType, object> Setter, IMultiValue multi)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                ColumnBinding item = Items[i];
                // Same fallback rule as for reading, applied to setters.
                var setter = item.Setter == null ? Setter : item.Setter;
                item.WriteFrom(setter, multi.Property2(item.ID));
            }
        }
        #endregion


        /// <summary>
        /// Each child resolves its own columns against the same owner and name modifier.
        /// </summary>
        public override void Remap(SqlClauseBuilder Builder, NamedSource Owner, Func<string, string> ModifyColumnName = null)
        {
            foreach (var col in Items)
                col.Remap(Builder, Owner, ModifyColumnName);
        }


        public IEnumerator<ColumnBinding> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }


    #region Statement
    /// <summary>
    /// Root of the SQL name types; each subclass renders itself through ToSqlText.
    /// </summary>
    public abstract class QuotedNameBase
    {
        public abstract string ToSqlText();

        /// <summary>
        /// Null or empty input is returned unchanged. Otherwise the name is wrapped in string-table
        /// delimiters unless it already starts with the opening delimiter and ends with the closing
        /// one. A name with only the opening delimiter gets both added again.
        /// </summary>
        public static string QuoteIdentifier(string Alias)
        {
            if (string.IsNullOrEmpty(Alias))
                return Alias;

            if (!Alias.StartsWith(StringTableLoader.GetString(29525)))
                return string.Concat(StringTableLoader.GetString(29525), Alias, StringTableLoader.GetString(29527));

            if (!Alias.EndsWith(StringTableLoader.GetString(29527)))
                return string.Concat(StringTableLoader.GetString(29525), Alias, StringTableLoader.GetString(29527));

            return Alias;
        }


        /// <summary>
        /// Adds a string-table separator before source only when sql already holds text, so the
        /// first piece has no leading separator. The sql argument must not be null.
        /// </summary>
        public static void AppendText(ref string sql, string source)
        {
            if (sql.Length > 0)
                sql += StringTableLoader.GetString(30457);

            sql += source;
        }
    }


    /// <summary>
    /// A source usable in a statement. Name falls back to AliasOrName unless a subclass overrides
    /// it.
    /// </summary>
    public abstract class NamedSource : QuotedNameBase
    {
        public abstract string AliasOrName { get; }
        public virtual string Name { get { return AliasOrName; } }
    }


    public class AliasedName : NamedSource
    {
        protected string name;
        protected string alias;


        public override string Name
        {
            get { return name; }
        }

        public string Alias
        {
            get { return alias; }
        }

        /// <summary>
        /// The alias wins when it is set; otherwise the name is used.
        /// </summary>
        public override string AliasOrName
        {
            get { return Alias ?? Name; }
        }


        public AliasedName(string name, string alias = null)
        {
            this.name = name;
            this.alias = alias;
        }


        /// <summary>
        /// Without an alias the bare name is returned. Otherwise a string-table format is filled
        /// with the name and the alias.
        /// </summary>
        public override string ToSqlText()
        {
            if (string.IsNullOrEmpty(Alias))
                return Name;

            return string.Format(StringTableLoader.GetString(48341), Name, Alias);
        }


        /// <summary>
        /// A string matches case-insensitively against the alias first and then the name. So a
        /// source named Orders with alias o equals both "o" and "Orders". Any other argument uses
        /// object equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            string s = obj as string;
            if (s != null)
            {
                if (alias != null)
                    if (ModelHelpers.EqualSysCaseless(alias, (string)obj))
                        return true;

                return ModelHelpers.EqualSysCaseless(name, (string)obj);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the alias when one is set, otherwise the name, mirroring AliasOrName.
        /// </summary>
        public override int GetHashCode()
        {
            if (alias != null)
                return alias.GetHashCode();

            return name.GetHashCode();
        }
    }


    /// <summary>
    /// Aliased source that also carries a type, an optional hint and a condition, all rendered by
    /// ToSqlText.
    /// </summary>
    public class TypedAliasedName : AliasedName
    {
        private string __type;
        private string __hint;
        private string __condition;

        public string Type
        {
            get { return __type; }
            protected set { __type = value; }
        }

        public string Hint
        {
            get { return __hint; }
            protected set { __hint = value; }
        }

        public string Condition
        {
            get { return __condition; }
            protected set { __condition = value; }
        }


        public TypedAliasedName(string type, string name, string alias, string condition)
            : base(name, alias)
        {
            Type = type;
            // This overload leaves the hint null, so ToSqlText takes the format without a hint.
            Hint = null;
            Condition = condition;
        }

        public TypedAliasedName(string type, string name, string alias, string hint, string condition)
            : base(name, alias)
        {
            Type = type;
            Hint = hint;
            Condition = condition;
        }


        public void SetType(string type)
        {
            Type = type;
        }


        /// <summary>
        /// Picks one of two string-table formats: with a hint, the hint is the fifth argument;
        /// without one, only type, name, alias and condition are used.
        /// </summary>
        public override string ToSqlText()
        {
            if (Hint != null)
                return string.Format(StringTableLoader.GetString(143503), Type, Name, Alias, Condition, Hint);

            return string.Format(StringTableLoader.GetString(143526), Type, Name, Alias, Condition);
        }
    }


    /// <summary>
    /// Source whose text is a whole statement with a type, an alias and a condition; it is
    /// addressed only by its alias.
    /// </summary>
    public class StatementSource : NamedSource
    {
        private string __join_type;
        private string __statement;
        private string __condition;
        protected string alias;

        public string Type
        {
            get { return __join_type; }
            protected set { __join_type = value; }
        }

        public string Statement
        {
            get { return __statement; }
            protected set { __statement = value; }
        }

        public string Alias
        {
            get { return alias; }
        }

        public string Condition
        {
            get { return __condition; }
            protected set { __condition = value; }
        }

        /// <summary>
        /// Returns the alias alone with no name fallback; Name, through NamedSource, returns the
        /// same value.
        /// </summary>
        public override string AliasOrName
        {
            get { return Alias; }
        }


        public StatementSource(string type, string statement, string alias, string condition)
        {
            Type = type;
            Statement = statement;
            this.alias = alias;
            Condition = condition;
        }


        public void SetType(string type)
        {
            Type = type;
        }


        public override string ToSqlText()
        {
            // Uses the same format as TypedAliasedName without a hint, with the statement text in
            // place of a table name.
            return string.Format(StringTableLoader.GetString(143526), Type, Statement, Alias, Condition);
        }


        /// <summary>
        /// A string compares case-insensitively with the alias only. Any other argument uses object
        /// equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is string)
                return ModelHelpers.EqualSysCaseless(alias, (string)obj);

            return base.Equals(obj);
        }


        public override int GetHashCode()
        {
            // Hashes the alias, so a StatementSource built with a null alias raises
            // NullReferenceException here.
            return alias.GetHashCode();
        }
    }


    /// <summary>
    /// Describes one result or parameter column. Its ordinal is the index passed to the getter and
    /// setter callbacks, and its name, alias and SQL type drive the SQL text and value boxing.
    /// </summary>
    public class DataColumn : QuotedNameBase
    {
        private NamedSource __table;
        private string __alias;
        private string __name;
        private int __ordinal;
        private System.Data.SqlDbType __db_type;
        private bool __has_db_type;
        private bool __allow_null;
        private int __len;
        private string __db_name;


        public NamedSource Table
        {
            get { return __table; }
            protected set { __table = value; }
        }

        /// <summary>
        /// When the column has a table whose AliasOrName is not empty, the DB name is qualified
        /// through a string-table format with that table name. Otherwise the bare DB name is
        /// returned. The loop body runs at most once.
        /// </summary>
        public string Name
        {
            get 
            {
                var t = this.Table;
                while (t != null)
                {
                    var ta = Table.AliasOrName;
                    if (!string.IsNullOrEmpty(ta))
                        return string.Format(StringTableLoader.GetString(59062), ta, __db_name);

                    break;
                }
                return __db_name;
            }
        }

        public string Alias
        {
            get { return __alias; }
            protected set { __alias = value; }
        }

        /// <summary>
        /// The alias wins when set; otherwise the possibly qualified Name is used.
        /// </summary>
        public string AliasOrName
        {
            get { return Alias ?? Name; }
        }

        public string PropertyName
        {
            get { return __name; }
            set { __name = value; }
        }

        /// <summary>
        /// Index used with the row getter and setter callbacks; SetOrdinal and CloneForTable change
        /// it.
        /// </summary>
        public int Ordinal
        {
            get { return __ordinal; }
            protected set { __ordinal = value; }
        }

        public System.Data.SqlDbType DbType
        {
            get { return __db_type; }
            protected set { __db_type = value; }
        }

        /// <summary>
        /// False when no SqlDbType was given, in which case DbType holds its enum default and the
        /// boxing helpers ignore it.
        /// </summary>
        public bool HasDbType
        {
            get { return __has_db_type; }
            protected set { __has_db_type = value; }
        }

        public bool AllowNull
        {
            get { return __allow_null; }
            internal set { __allow_null = value; }
        }

        public int Length
        {
            get { return __len; }
            internal set { __len = value; }
        }

        public string DbName
        {
            get { return __db_name; }
            protected set { __db_name = value; }
        }


        #region Constructors
        protected DataColumn() { }

        /// <summary>
        /// Tableless column. The length defaults to -1 and nulls are allowed by default.
        /// </summary>
        public DataColumn(int ordinal, string dbName = null, string alias = null, SqlDbType? dbType = null, bool allowNull = true, Int32 length = -1)
        {
            Table = null;
            DbName = dbName;
            Alias = alias;
            PropertyName = null;
            Ordinal = ordinal;
            if (dbType != null)
            {
                DbType = dbType.Value;
                HasDbType = true;
            }
            else
                HasDbType = false;
            AllowNull = allowNull;
            Length = length;
        }

        /// <summary>
        /// Column tied to a table, without an alias; the last argument is stored as Length.
        /// </summary>
        public DataColumn(NamedSource table, string name, int ordinal, SqlDbType? dbType = null, bool allowNull = true, Int32 count = -1)
        {
            Table = table;
            DbName = name;
            Alias = null;
            PropertyName = null;
            Ordinal = ordinal;
            if (dbType != null)
            {
                DbType = dbType.Value;
                HasDbType = true;
            }
            else
                HasDbType = false;
            AllowNull = allowNull;
            Length = count;
        }

        /// <summary>
        /// Column tied to a table with an alias, so ToSqlText renders the name together with the
        /// alias.
        /// </summary>
        public DataColumn(NamedSource table, string dbName, string alias, Int32 ordinal, SqlDbType? dbType = null, bool allowNull = true, Int32 length = -1)
        {
            Table = table;
            DbName = dbName;
            Alias = alias;
            PropertyName = null;
            Ordinal = ordinal;
            if (dbType != null)
            {
                DbType = dbType.Value;
                HasDbType = true;
            }
            else
                HasDbType = false;
            AllowNull = allowNull;
            Length = length;
        }

        /// <summary>
        /// Copies every property of c, then lets the callback adjust the copy before it is used.
        /// </summary>
        public DataColumn(DataColumn c, Action<DataColumn> initPrefixNull)
        {
            Table = c.Table;
            DbName = c.DbName;
            Alias = c.Alias;
            PropertyName = c.PropertyName;
            Ordinal = c.Ordinal;
            DbType = c.DbType;
            HasDbType = c.HasDbType;
            AllowNull = c.AllowNull;
            Length = c.Length;

            initPrefixNull(this);
        }
        #endregion


        /// <summary>
        /// With an alias, a string-table format combines Name and Alias. Otherwise only Name is
        /// returned.
        /// </summary>
        public override string ToSqlText()
        {
            if (Alias != null)
                return string.Format(StringTableLoader.GetString(143537), Name, Alias);

            return Name;
        }


        public void SetOrdinal(int ordinal)
        {
            Ordinal = ordinal;
        }


        /// <summary>
        /// Builds a copy that belongs to another source, with ordinal i. Without fn, the old alias,
        /// if any, becomes the DB name and the alias is dropped. With fn, the DB name is kept and
        /// the alias becomes fn(DbName). Example: amount with alias a gives DbName a; with fn s
        /// =&gt; "x_" + s it gives DbName amount and alias x_amount.
        /// </summary>
        public DataColumn CloneForTable(NamedSource table, int i, Func<string, string> fn = null)
        {
            DataColumn column = new DataColumn();
            column.Table = table;
            if (fn == null)
                if (Alias != null)
                    column.DbName = Alias;
                else
                    column.DbName = DbName;
            else
            {
                column.DbName = DbName;
                column.Alias = fn(DbName);
            }
            column.PropertyName = PropertyName;
            column.Ordinal = i;
            column.DbType = DbType;
            column.HasDbType = HasDbType;
            column.AllowNull = AllowNull;
            column.Length = Length;

            return column;
        }


        /// <summary>
        /// Two columns compare by their possibly qualified Name, ignoring case, but a column whose
        /// AliasOrName is null equals nothing. A string is compared with the Name. Every other
        /// object gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            DataColumn c = obj as DataColumn;
            if (c != null)
            {
                if (AliasOrName == null)
                    return false;

                return ModelHelpers.EqualSysCaseless(Name, ((DataColumn)obj).Name);
            }

            if (obj is string)
                return ModelHelpers.CaselessSysEqual((string)obj, Name);

            return false;
        }

        /// <summary>
        /// Combines the table, name, property name, DB name, length and ordinal with the factors 19
        /// and 31; null parts add 0.
        /// </summary>
        public override int GetHashCode()
        {
            return (((((19 + (Table == null ? 0 : Table.GetHashCode())) * 31 + (Name == null ? 0 : Name.GetHashCode())) * 31 + (PropertyName == null ? 0 : PropertyName.GetHashCode())) * 31 + (__db_name == null ? 0 : __db_name.GetHashCode())) * 31 + __len.GetHashCode()) * 31 + __ordinal.GetHashCode();
        }

        /// <summary>
        /// Formats the SQL text and the ordinal through a string-table pattern, which ReadInt64
        /// uses in its error text.
        /// </summary>
        public override string ToString()
        {
            return string.Format(StringTableLoader.GetString(1216), ToSqlText(), Ordinal);
        }


        /// <summary>
        /// DBNull gives the default. When the default is null as well, MxInvalidCastException is
        /// raised instead. Any other value is cast to string, so a C# null passes through as null.
        /// </summary>
        public static string ToStringValue(object v, string defaultValue = null)
        {
            if (DBNull.Value.Equals(v))
                if (defaultValue == null)
                    throw new MxInvalidCastException(v, StringTableLoader.GetString(62572), null);
                else
                    return defaultValue;

            return (string)v;
        }

        /// <summary>
        /// DBNull gives the default, which may be null. Any other value is cast to string.
        /// </summary>
        public static string ToStringOrDefault(object v, string defaultValue = null)
        {
            if (DBNull.Value.Equals(v))
                return defaultValue;

            return (string)v;
        }

        /// <summary>
        /// Returns the string, or defaultValue when the value is DBNull or a C# null.
        /// </summary>
        public static string ToStringOrFallback(object v, DataColumn c, string defaultValue = null)
        {
            return ToStringOrDefault(v, null) ?? defaultValue;
        }

        /// <summary>
        /// Reads the column's ordinal through fn and applies ToStringValue's rules for DBNull.
        /// </summary>
        public static string ReadString(Func<RecordHolderType, object> fn, DataColumn c, string defaultValue = null)
        {
            return DataColumn.ToStringValue(fn(c.Ordinal), defaultValue);
        }

        public static object BoxString(string i)
        {
            return i;
        }

        /// <summary>
        /// Only a C# null becomes DBNull; an empty string is kept as an empty string.
        /// </summary>
        public static object BoxStringOrNull(string i, DataColumn c)
        {
            if (i == null)
                return DBNull.Value;

            return BoxString(i);
        }

        public static void SetStringColumn(string i, DataColumn c, Action<RecordHolderType, object> cb)
        {
            cb(c.Ordinal, BoxStringOrNull(i, c));
        }

        /// <summary>
        /// DBNull returns dv when it has a value and raises otherwise. Other values go through
        /// Convert.ToInt16, which also accepts numeric strings.
        /// </summary>
        public static short ToInt16Value(object v, short? dv = null)
        {
            if (DBNull.Value.Equals(v))
                if (dv.HasValue)
                    return dv.Value;
                else
                    throw new MxInvalidCastException(v, StringTableLoader.GetString(143428), null);

            return Convert.ToInt16(v);
        }

        /// <summary>
        /// Same rules as ToInt16Value, for int. The access readers pass 0 or 1 as dv, so a DBNull
        /// flag becomes that number instead of raising.
        /// </summary>
        public static int ToInt32Value(object v, int? dv = null)
        {
            if (DBNull.Value.Equals(v))
                if (dv.HasValue)
                    return dv.Value;
                else
                    throw new MxInvalidCastException(v, StringTableLoader.GetString(116713), null);

            return Convert.ToInt32(v);
        }

        /// <summary>
        /// Reads the column's ordinal through fn and applies ToInt32Value with dv.
        /// </summary>
        public static int ReadInt32(Func<RecordHolderType, object> fn, DataColumn c, int? dv = null)
        {
            return DataColumn.ToInt32Value(fn(c.Ordinal), dv);
        }

        /// <summary>
        /// A column without a declared type receives the int unchanged.
        /// </summary>
        public static object BoxIntForColumn(int i, DataColumn c)
        {
            if (c.HasDbType)
                return BoxIntForDbType(i, c.DbType);

            return i;
        }

        /// <summary>
        /// SmallInt narrows the int to short with an explicit cast. Int and every other type keep
        /// the int.
        /// </summary>
        public static object BoxIntForDbType(int i, System.Data.SqlDbType t)
        {
            switch (t)
            {
                case System.Data.SqlDbType.Int:
                    return i;
                case System.Data.SqlDbType.SmallInt:
                    return (short)i;
                default:
                    return i;
            }
        }

        /// <summary>
        /// Writes the int boxed for the column's declared SQL type at the column's ordinal.
        /// </summary>
        public static void SetIntColumn(int i, DataColumn c, Action<RecordHolderType, object> cb)
        {
            cb(c.Ordinal, BoxIntForColumn(i, c));
        }

        /// <summary>
        /// Same rules as ToInt16Value, for long.
        /// </summary>
        public static long ToInt64Value(object v, long? dv = null)
        {
            if (DBNull.Value.Equals(v))
                if (dv.HasValue)
                    return dv.Value;
                else
                    throw new MxInvalidCastException(v, StringTableLoader.GetString(143426), null);

            return Convert.ToInt64(v);
        }

        /// <summary>
        /// Like ToInt64Value, but the exception message also names the column through its ToString
        /// text.
        /// </summary>
        public static long ReadInt64(Func<RecordHolderType, object> fn, DataColumn c, long? dv = null)
        {
            object v = fn(c.Ordinal);

            if (!DBNull.Value.Equals(v))
                return Convert.ToInt64(v);
            else if (dv.HasValue)
                return dv.Value;
            else
                throw new MxInvalidCastException(v, StringTableLoader.GetString(143426), string.Format(StringTableLoader.GetString(143432), c.ToString()));
        }

        public static void SetLongColumn(long i, DataColumn c, Action<RecordHolderType, object> cb)
        {
            // Writes the long as is, without consulting the column's DbType.
            cb(c.Ordinal, i);
        }

        public static object BoxLongForColumn(long i, DataColumn c)
        {
            if (c.HasDbType)
                return BoxLongForDbType(i, c.DbType);

            return i;
        }

        /// <summary>
        /// Int narrows the long to int and SmallInt to short, by explicit casts. Other types keep
        /// the long.
        /// </summary>
        public static object BoxLongForDbType(long i, System.Data.SqlDbType t)
        {
            switch (t)
            {
                case System.Data.SqlDbType.Int:
                    return (int)i;
                case System.Data.SqlDbType.SmallInt:
                    return (short)i;
                default:
                    return i;
            }
        }

        /// <summary>
        /// Uses IsNullValue, so a C# null counts as missing here, unlike ToInt32Value, which checks
        /// only DBNull. A present value must be a boxed DateTime.
        /// </summary>
        public static DateTime ToDateTimeValue(object v, DateTime? dv = null)
        {
            if (SecureRecordBase.IsNullValue(v))
                if (dv.HasValue)
                    return dv.Value;
                else
                    throw new MxInvalidCastException(v, StringTableLoader.GetString(53437), null);

            return (DateTime)v;
        }

        /// <summary>
        /// Returns dv, which may be null, when the value is missing. Otherwise the value is unboxed
        /// as a DateTime.
        /// </summary>
        public static DateTime? ToNullableDateTime(object v, DateTime? dv = null)
        {
            if (!SecureRecordBase.IsNullValue(v))
                return (DateTime)v;

            return dv;
        }

        public static object BoxDateTime(DateTime? i, DataColumn c)
        {
            // A missing date becomes DBNull; c is not consulted.
            if (!i.HasValue)
                return DBNull.Value;

            return i.Value;
        }

        public static void SetDateTimeColumn(DateTime? i, DataColumn c, Action<RecordHolderType, object> cb)
        {
            cb(c.Ordinal, BoxDateTime(i, c));
        }

        /// <summary>
        /// A present value is unboxed to float?, so it must be a boxed float.
        /// </summary>
        public static float? ToNullableFloat(object v, float? dv = null)
        {
            if (!DBNull.Value.Equals(v))
                return (float?)v;

            return dv;
        }

        public static double ToDoubleValue(object v, double? dv = null)
        {
            if (DBNull.Value.Equals(v))
                if (dv.HasValue)
                    return dv.Value;
                else
                    throw new MxInvalidCastException(v, StringTableLoader.GetString(143440), null);

            return Convert.ToDouble(v);
        }

        public static object BoxDouble(double? i, DataColumn c)
        {
            // A missing double becomes DBNull; c is not consulted.
            if (!i.HasValue)
                return DBNull.Value;

            return i.Value;
        }

        public static void SetDoubleColumn(double? i, DataColumn c, Action<RecordHolderType, object> cb)
        {
            cb(c.Ordinal, BoxDouble(i, c));
        }

        /// <summary>
        /// A DBNull or empty text, or an empty set of split characters, gives an empty list. Each
        /// piece goes to the factory, and null keys and keys whose HasValue is false are skipped.
        /// Empty pieces are not removed before the factory sees them.
        /// </summary>
        public static IEnumerable<K> SplitKeys<K>(object value, Func<string, K> factory, params char[] split) where K : MxKey
        {
            string values = DataColumn.ToStringOrDefault(value, null);
            List<K> items = new List<K>();
            if (!string.IsNullOrEmpty(values))
            {
                if (split.Length > 0)
                    foreach (string val in values.Split(split).ToList())
                    {
                        // The factory decides how a piece becomes a key; a piece it cannot parse
                        // should come back null or without a value to be skipped.
                        K key = factory(val);
                        if (key == null)
                            continue;

                        if (!key.HasValue)
                            continue;

                        items.Add(key);
                    }
            }

            return items;
        }

        /// <summary>
        /// Cells are separated by a vertical bar and each cell holds text, a tab and an integer.
        /// For example, abc followed by a tab and 12 gives Assign("abc", 12). A non-numeric part
        /// after the tab makes int.Parse raise FormatException.
        /// </summary>
        public static IEnumerable<AbEntryKey> ParseAbEntryKeys(object value)
        {
            return DataColumn.SplitKeys(value, cell =>
            {
                AbEntryKey key = new AbEntryKey();
                // A cell without a tab yields a fresh key that is not assigned, and SplitKeys
                // keeps it only if its HasValue is true.
                if (cell.Contains('\t'))
                    key.Assign(cell.Split('\t')[0], int.Parse(cell.Split('\t')[1]));
                return key;
            }, '|');
        }

        /// <summary>
        /// Same cell format and rules as ParseAbEntryKeys, producing LeadKey instances.
        /// </summary>
        public static IEnumerable<LeadKey> ParseLeadKeys(object value)
        {
            return DataColumn.SplitKeys(value, cell =>
            {
                LeadKey key = new LeadKey();
                if (cell.Contains('\t'))
                    key.Assign(cell.Split('\t')[0], int.Parse(cell.Split('\t')[1]));
                return key;
            }, '|');
        }
    }


    /// <summary>
    /// A column with a null table, so Name is always the bare DB name; the shorter constructor
    /// allows nulls and sets no SQL type.
    /// </summary>
    public class TablelessDataColumn : DataColumn
    {
        #region Constructor
        public TablelessDataColumn(string dbName, string alias, int ordinal)
            : base(null, dbName, alias, ordinal, null, true, -1)
        {
        }

        public TablelessDataColumn(string dbName, string alias, int ordinal, SqlDbType? dbType, bool allowNull, Int32 length = -1) : 
            base(null, dbName, alias, ordinal, dbType, allowNull, length) { }
        #endregion
    }
    #endregion
    #endregion
}
