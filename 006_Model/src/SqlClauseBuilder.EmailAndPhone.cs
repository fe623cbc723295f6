using System;
using System.Collections.Generic;
using System.Text;
using Valraria.Model;
using Valraria.Model.Query;

/// <summary>
/// A base type for database Factories that contain one or more columns
/// of a certain data type.  This type provides utility methods that
/// are aware of the database location of the columns, allowing the creation
/// of update statements.
/// </summary>
internal abstract partial class SqlClauseBuilder : SecureRecordBase
{

    internal partial class DateTimeFieldMapping : ColumnBinding
    {
        /// <summary>
        /// Writes a date/time value as two columns. The flag column records whether the time part
        /// counts: 0 for a full date and time, 1 for a date alone. An unset value throws rather
        /// than writing nulls.
        /// </summary>
        public void StoreDateTime(Action<int, object> setter, IDateTimeValue value)
        {
            if (!(value.HasValue))
                throw new SqlAccessException(ErrorCode.FieldGetNullInvalidAccess, value.Schema.Code);
            else if (value.HasDate && value.HasTime)
            {
                // The flag is written before the date. Both columns are set through the same
                // ordinal-indexed setter.
                ColumnValueWriter.WriteConstant(0, FlagColumn, setter);
                setter.Invoke(DateColumn.Ordinal, value.Value);
            }
            else if (value.HasTime == false)
            {
                // The full DateTime is still stored when there is no time part. Readers rely on
                // the flag of 1, not on a midnight time, to know the time is absent.
                ColumnValueWriter.WriteConstant(1, FlagColumn, setter);
                setter.Invoke(DateColumn.Ordinal, value.Value);
            }
        }

        /// <summary>
        /// Both columns must be remapped together, so the flag always refers to the same source as
        /// the date it qualifies.
        /// </summary>
        public override void Remap(SqlClauseBuilder target, NamedSource map, Func<string, string> translate = null)
        {
            DateColumn = target.ResolveFieldReference(map, DateColumn, translate);
            FlagColumn = target.ResolveFieldReference(map, FlagColumn, translate);
        }
    }


    /// <summary>
    /// Builds WHERE fragments that match email fields against the description and address columns.
    /// Values go through parameters added on the parent builder.
    /// </summary>
    public class EmailClauseBuilder
    {
        private DataColumn clientIdColumn;
        private DataColumn contactNumberColumn;
        private DataColumn descriptionColumn;
        private DataColumn addressColumn;

        protected SqlClauseBuilder parentBuilder;

        #region Behaviors
        internal DataColumn colClientId
        {
            get { return clientIdColumn; }
            set { clientIdColumn = value; }
        }
        internal DataColumn colContactNumber
        {
            get { return contactNumberColumn; }
            set { contactNumberColumn = value; }
        }
        internal DataColumn colDescription
        {
            get { return descriptionColumn; }
            set { descriptionColumn = value; }
        }
        internal DataColumn colAddress
        {
            get { return addressColumn; }
            set { addressColumn = value; }
        }
        #endregion Behaviors

        /// <summary>
        /// The columns are taken as already-resolved DataColumns. Nothing is looked up or added on
        /// the target here.
        /// </summary>
        public EmailClauseBuilder(
            SqlClauseBuilder target,
            DataColumn clientIdColumn,
            DataColumn contactNumberColumn,
            DataColumn descriptionColumn,
            DataColumn addressColumn)
        {
            this.parentBuilder = target;
            this.colClientId = clientIdColumn;
            this.colContactNumber = contactNumberColumn;
            this.colDescription = descriptionColumn;
            this.colAddress = addressColumn;
        }


        /// <summary>
        /// Creates an WHERE clause portion for the email cluase.
        /// </summary>
        /// <param name="clause">The email clause being written.</param>
        /// <returns>A SQL fragment for the givan clause.</returns>
        public string BuildClause(EmailClause clause)
        {
            StringBuilder sb = new StringBuilder(1024);

            AppendClause(sb, clause);

            return sb.ToString();
        }

        /// <summary>
        /// Creates an WHERE clause portion for the email cluase.
        /// </summary>
        /// <param name="sb">The StringBuilder to write to.</param>
        /// <param name="clause">The email clause being written.</param>
        public virtual void AppendClause(StringBuilder sb, EmailClause clause)
        {
            // An operator starting with "(" asks the joined parts to be wrapped in parentheses as
            // a group.
            bool localparens = (clause.OP.StartsWith("("));

            // A clause with no value adds nothing to the builder, leaving the WHERE text
            // unchanged.
            if (clause.HasValue)
            {
                // Does the clause have anything we can use?
                if (!parentBuilder.AppendJoinedClauses(sb, " WHERE ", localparens, EnumerateValueParts(clause)))
                    throw new SqlFieldQueryException(
                            ErrorCode.QueryNullValue,
                            clause);
            }
        }

        /// <summary>
        /// Breaks the email cluase into individual SQL clauses for that clause.
        /// </summary>
        /// <param name="clause">The email clause to take apart.</param>
        /// <returns>The SQL clauses created.</returns>
        protected IEnumerable<string> EnumerateValueParts(EmailClause clause)
        {
            // Fields that yield null are skipped. An empty string is still yielded, because only
            // null is filtered.
            foreach (EmailField field in clause.Items)
            {
                string clauseSQL = BuildFieldCondition(clause, field);
                if (clauseSQL != null)
                    yield return (clauseSQL);
            }
        }

        /// <summary>
        /// Creates the sql clause that represents the matching the email value of the
        /// given field to the value in given clause.
        /// </summary>
        /// <param name="clause">The clause to match values to.</param>
        /// <param name="field">The field to match values from.</param>
        /// <returns>The sql generated based on teh input values.</returns>
        #region EmailClauseSQLPart
        public string BuildFieldCondition(EmailClause clause, EmailField field)
        {
            // Starts empty, so the first property adds no leading " OR ". Each later one is
            // prefixed with it.
            string result = "";
            // Any operator containing "<>" turns every comparison into a not-equal test. All other
            // operators use "=".
            string op = (clause.OP.Contains("<>")) ? "<>" : "=";
            bool multiple = false;

            if (field.HasProperty("Description"))
            {
                if (result != "")
                {
                    result += " OR ";
                    multiple = true;
                }
                string cv = field.Property<IStringValue>("Description").Value;
                // An empty or null value means "has any value". The column is then tested with IS
                // NOT NULL, and no parameter is added.
                if (!string.IsNullOrEmpty(cv))
                {

                    result += String.Format("({1} {0} {2})",
                                           op,
                                           colDescription.Name,
                                           parentBuilder.AddFieldParameter(colDescription, cv, null));
                }
                else
                {
                    result += string.Format("({0} IS NOT NULL)", colDescription.Name);
                }
            }

            if (field.HasProperty("Address"))
            {
                if (result != "")
                {
                    result += " OR ";
                    multiple = true;
                }
                string cv = field.Property<IStringValue>("Address").Value;
                if (!string.IsNullOrEmpty(cv))
                {
                    result += String.Format("({1} {0} {2})",
                                                    op,
                                                    colAddress.Name,
                                                    parentBuilder.AddFieldParameter(colAddress, cv, null));
                }
                else
                {
                    result += string.Format("({0} IS NOT NULL)", colAddress.Name);
                }
            }

            // The result is bracketed only when both description and address contributed. A single
            // condition is returned as is, so OR binds correctly when the parent joins fields.
            if (multiple)
            {

                result = " (" + result + ") ";
            }

            // Returns "" when the field has neither property.
            return (result);
        }
        #endregion
    }
    /// <summary>
    /// Creates an WHERE clause portion for a phone cluase
    /// </summary>
    public class PhoneClauseBuilder
    {
        /// <summary>
        /// The extension and description columns may be null, depending on which constructor was
        /// used. The reverse-number column may be null too.
        /// </summary>
        private DataColumn phoneNumberColumn;
        private DataColumn reversePhoneNumberColumn;
        private DataColumn phoneExtensionColumn;
        private DataColumn phoneDescriptionColumn;
        protected SqlClauseBuilder parentBuilder;

        #region Behaviors
        public DataColumn PhoneNumberColumn
        {
            get { return phoneNumberColumn; }
            protected set { phoneNumberColumn = value; }
        }

        public DataColumn ReversePhoneNumberColumn
        {
            get { return reversePhoneNumberColumn; }
            protected set { reversePhoneNumberColumn = value; }
        }

        public DataColumn PhoneExtionsColumn
        {
            get { return phoneExtensionColumn; }
            protected set { phoneExtensionColumn = value; }
        }

        public DataColumn PhoneDescriptionColumn
        {
            get { return phoneDescriptionColumn; }
            protected set { phoneDescriptionColumn = value; }
        }
        #endregion Behaviors

        #region Construction
        /// <summary>
        /// Creates a new instance of the PhoneClauseBuilder class.
        /// </summary>
        /// <param name="target">Value to be copied into the parentBuilder field.</param>
        public PhoneClauseBuilder(
            SqlClauseBuilder target,
            string phoneDescriptionColumn,
            string phoneNumberColumn,
            string phoneExtensionsColumn,
            string reversePhoneNumberColumn)
        {
            this.parentBuilder = target;
            this.PhoneNumberColumn = target.FindOrAddField(phoneNumberColumn);
            this.PhoneExtionsColumn = target.FindOrAddField(phoneExtensionsColumn);
            this.PhoneDescriptionColumn = target.FindOrAddField(phoneDescriptionColumn);
            this.ReversePhoneNumberColumn = target.FindOrAddField(reversePhoneNumberColumn);
        }

        /// <summary>
        /// Creates a new instance of the PhoneClauseBuilder class.
        /// </summary>
        /// <param name="target">Value to be copied into the parentBuilder field.</param>
        public PhoneClauseBuilder(
            SqlClauseBuilder target,
            string phoneNumberColumn,
            string phoneExtensionsColumn)
        {
            this.parentBuilder = target;
            this.PhoneNumberColumn = target.FindOrAddField(phoneNumberColumn);
            this.PhoneExtionsColumn = target.FindOrAddField(phoneExtensionsColumn);
            this.PhoneDescriptionColumn = null;
            this.ReversePhoneNumberColumn = null;
        }

        /// <summary>
        /// Creates a new instance of the PhoneClauseBuilder class.
        /// </summary>
        /// <param name="target">Value to be copied into the parentBuilder field.</param>
        public PhoneClauseBuilder(
            SqlClauseBuilder target,
            string phoneNumberColumn,
            string phoneExtensionsColumn,
            string phoneDescriptionColumn)
        {
            this.parentBuilder = target;
            this.PhoneNumberColumn = target.FindOrAddField(phoneNumberColumn);
            this.PhoneExtionsColumn = target.FindOrAddField(phoneExtensionsColumn);
            this.PhoneDescriptionColumn = target.FindOrAddField(phoneDescriptionColumn);
            this.ReversePhoneNumberColumn = null;
        }
        #endregion Construction

        #region Methods
        /// <summary>
        /// Creates an WHERE clause portion for a phone cluase
        /// </summary>
        /// <param name="clause">The Phone clause being written.</param>
        /// <returns>A SQL fragment for the given clause.</returns>
        public string BuildClause(PhoneClause clause)
        {
            StringBuilder sb = new StringBuilder(1024);

            PhoneClauseWrite(sb, clause);

            return sb.ToString();
        }

        /// <summary>
        /// Creates an WHERE clause portion for a phone cluase
        /// </summary>
        /// <param name="sb">The StringBuilder to write to.</param>
        /// <param name="clause">The Phone clause being written.</param>
        public virtual void PhoneClauseWrite(StringBuilder sb, PhoneClause clause)
        {
            // As with email clauses, a leading "(" groups the joined parts in parentheses.
            bool sameType = clause.OP.StartsWith("(");

            if (clause.HasValue)
            {
                // Does the clause have anything we can use?

                if (parentBuilder.AppendJoinedClauses(sb, " WHERE ",
                    sameType,
                    EnumerateValueParts(clause)) == false)
                    throw new SqlFieldQueryException(
                            ErrorCode.QueryNullValue,
                            clause);
            }
        }

        /// <summary>
        /// Breaks the Phone cluase into individual SQL clauses for that clause.
        /// </summary>
        /// <param name="clause">The phone clause to take apart.</param>
        /// <returns>The SQL clauses created.</returns>
        protected IEnumerable<string> EnumerateValueParts(
            PhoneClause clause)
        {
            // Null conditions are dropped, and every other string is passed to the join.
            foreach (PhoneField value in clause.Items)
            {
                string clauseSQL = BuildPhoneCondition(clause, value);
                if (clauseSQL != null)
                    yield return (clauseSQL);
            }
        }

        /// <summary>
        /// Creates the sql clause that represents the matching the phone value of the
        /// given field to the value in given clause.
        /// </summary>
        /// <param name="clause">The clause to match values to.</param>
        /// <param name="value">The field to match values from.</param>
        /// <returns>The sql generated based on teh input values.</returns>
        public virtual string BuildPhoneCondition(PhoneClause clause, IPhoneField value)
        {
            // Any operator containing "<>" makes every part of this field a not-equal test.
            // Otherwise the test is equality.
            bool relative = clause.OP.Contains("<>");
            string phoneOP = (relative) ?
                "<>"
                : "=";

            // The parts are joined with OR. A field with no usable properties leaves this list
            // empty.
            List<string> parts = new List<string>();

            if (value.HasProperty("PhoneNumber"))
            {
                string stringValue = value.Property<IStringValue>("PhoneNumber").Value;
                string clauseSQLPart;
                // An empty number matches any non-null number, without parameters.
                if (!string.IsNullOrEmpty(stringValue))
                {
                    // The reversed form is matched against the reverse-number column. This column
                    // is dereferenced here, so a phone number search needs the constructor that
                    // supplies it.
                    string reverseValue = PhraseClauseHandler.ToSuffixPattern(stringValue);
                    // For equality, trailing '%' wildcards are trimmed, so the reversed value is
                    // compared exactly. For "<>" they are kept.
                    if (phoneOP != "<>")
                        reverseValue = reverseValue.TrimEnd(new char[] { '%' });

                    // Each number test binds two parameters, one for the number and one for its
                    // reversed form. The two are joined with AND inside a single parenthesised
                    // group.
                    clauseSQLPart = string.Format("({1} {0} {2} AND {3} {0} {4})",
                        phoneOP,
                        this.PhoneNumberColumn.Name,
                        parentBuilder.AddFieldParameter(this.PhoneNumberColumn, stringValue, null),
                        this.ReversePhoneNumberColumn.Name,
                        parentBuilder.AddFieldParameter(this.ReversePhoneNumberColumn, reverseValue, null));

                }
                else
                    clauseSQLPart = string.Format("({0} IS NOT NULL)",
                        this.PhoneNumberColumn.Name);

                parts.Add(clauseSQLPart);
            }

            // The extension is tested only when the builder has an extension column and the field
            // carries the property.
            if (this.PhoneExtionsColumn != null)
            {
                if (value.HasProperty("PhoneExtension"))
                {
                    string stringValue = value.Property<IStringValue>("PhoneExtension").Value;
                    string clauseSQLPart;
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        clauseSQLPart = string.Format("({0} {2} {1})",
                            this.PhoneExtionsColumn.Name,
                            parentBuilder.AddFieldParameter(this.PhoneExtionsColumn, stringValue, null),
                            phoneOP);
                    }
                    else
                        clauseSQLPart = string.Format("({0} IS NOT NULL)",
                            this.PhoneExtionsColumn.Name);

                    parts.Add(clauseSQLPart);
                }
            }

            // The description is tested only when a description column was supplied at
            // construction.
            if (this.PhoneDescriptionColumn != null)
                if (value.HasProperty("Description"))
                {
                    string stringValue = value.Property<IStringValue>("Description").Value;
                    string clauseSQLPart;
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        clauseSQLPart = string.Format("({0} {2} {1})",
                            this.PhoneDescriptionColumn.Name,
                            parentBuilder.AddFieldParameter(this.PhoneDescriptionColumn, stringValue, null),
                            phoneOP);
                    }
                    else
                        clauseSQLPart = string.Format("({0} IS NOT NULL)",
                            this.PhoneDescriptionColumn.Name);

                    parts.Add(clauseSQLPart);
                }

            // Combines the parts with OR, leaving out empty ones.
            return SqlClauseBuilder.JoinNonEmpty("OR", parts);
        }
        #endregion Methods
    }

    /// <summary>
    /// Contains methods related to accessing a Boolean column in the database that 
    /// maps to Valraria multi type 
    /// </summary>
    public class BooleanClause2 : ColumnBindingBase
    {
        /// <summary>
        /// Null means there is no default: a missing database value clears the field, and a missing
        /// field value may be written as null.
        /// </summary>
        Nullable<bool> defaultValue;

        #region Behaviors
        public BooleanSchema Schema { get; protected set; }
        public DataColumn Column { get; protected set; }
        /// <summary>
        /// Provides the value of how this field should be interpreted when it is not set
        /// </summary>
        public Nullable<bool> DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }
        #endregion Behaviors

        #region Construction
        /// <summary>
        /// The binding id is the schema code's ID.
        /// </summary>
        public BooleanClause2(BooleanSchema schema, DataColumn colOrdinal)
            : base(schema.Code.ID)
        {
            this.Schema = schema;
            this.Column = colOrdinal;
        }
        #endregion Construction

        #region Methods
        /// <summary>
        /// Reads the ordinal column from the database.
        /// </summary>
        /// <param name="getter">A handand method that retreives result set 
        /// values from the database, indexed from by ordinal.</param>
        /// <param name="value">The value bean to copy the values into.</param>
        public override void ReadInto(Func<int, object> getter, IValue value)
        {
            // Casts with "as", so a value that is not an IBooleanValue becomes null and fails
            // inside LoadBoolean.
            IBooleanValue bvalue
                = (value as IBooleanValue);

            LoadBoolean(getter, Column, DefaultValue, bvalue);
        }

        /// <summary>
        /// Writes the value into the ordinal column.
        /// </summary>
        /// <param name="setter">A hand method that writes result set 
        /// values from the database, indexed from by ordinal.</param>
        /// <param name="value">The value bean to copy the values from.</param>
        public override void WriteFrom(Action<int, object> setter, IValue value)
        {
            IBooleanValue bvalue
                = (value as IBooleanValue);

            StoreBoolean(
                    bvalue,
                    this.DefaultValue,
                    this.Column, setter);
        }

        public override void Remap(SqlClauseBuilder target, NamedSource map, Func<string, string> translate = null)
        {
            Column = target.ResolveFieldReference(map, Column, translate);
        }

        /// <summary>
        /// Rules for a database null: the default is used if there is one, otherwise the value is
        /// cleared. A non-null value is converted with ToBool.
        /// </summary>
        internal static void LoadBoolean(Func<int, object> getter, DataColumn column, Nullable<bool> defaultValue, IBooleanValue value)
        {
            object raw = getter.Invoke(column.Ordinal);
            if (!SecureRecordBase.IsNullValue(raw))
                value.Value = SecureRecordBase.ToBool(raw);
            else if (defaultValue.HasValue)
                value.Value = defaultValue.Value;
            else
                value.Clear();
        }

        /// <summary>
        /// Fallback order: the field's own value, then the default, then SQL NULL if the column
        /// allows it. If none applies, it throws FieldSetNullInvalidAccess.
        /// </summary>
        public static void StoreBoolean(IBooleanValue value, Nullable<bool> defaultValue, DataColumn column, Action<int, object> setter)
        {
            if (ModelHelpers.HasValue(value))
                SecureRecordBase.SetBoolColumn(value.Value, column, setter);
            else if (defaultValue.HasValue)
                SecureRecordBase.SetBoolColumn(defaultValue.Value, column, setter);
            else if (column.AllowNull)
                SecureRecordBase.SetNull(column, setter);
            else
                throw new SqlAccessException(ErrorCode.FieldSetNullInvalidAccess, value.Schema.Code);
        }
        #endregion Methods
    }

    /// <summary>
    /// Contains methods related to accessing a Boolean column in the database that 
    /// maps to Valraria multi type 
    /// </summary>
    public class BooleanDefaultFieldMapping : BooleanClause2
    {
        /// <summary>
        /// Stores the boolean as a code id rather than a bit. Only reading differs from the base
        /// class, so writes go through StoreBoolean.
        /// </summary>
        public BooleanDefaultFieldMapping(Valraria.Model.BooleanSchema schema, DataColumn colOrdinal)
            : base(schema, colOrdinal)
        {
        }

        public override void ReadInto(Func<int, object> getter, Valraria.Model.IValue value)
        {
            Valraria.Model.IBooleanValue boolean
                = (value as Valraria.Model.IBooleanValue);
            var flags = getter(this.Column.Ordinal);
            if (DbValueConverter.IsDbNull(flags))
            {
                if (this.DefaultValue != null)
                    boolean.Value = this.DefaultValue.Value;
                else
                    boolean.Clear();
            }
            else
            {
                // The raw value is cast straight to int, so the column must return an int boxed as
                // a plain int.
                int flagValues = (int)flags;
                // Matches the stored id against the schema's True and False codes. Any other id is
                // handled like a database null.
                if (Schema.True.CodeId == flagValues)
                {
                    boolean.Value = true;
                }
                else if (Schema.False.CodeId == flagValues)
                {
                    boolean.Value = false;
                }
                else
                {
                    if (DefaultValue != null)
                        boolean.Value = this.DefaultValue.Value;
                    else
                        boolean.Clear();
                }
            }
        }
    }

    /// <summary>
    /// A sql fragment for handling enum email addresses
    /// </summary>
    public class EmailAddressEnumClause : EmailAddressBinding
    {
        /// <summary>
        /// Stores a list of email addresses in one column, separated by semicolons.
        /// </summary>
        public EmailAddressEnumClause(string id, DataColumn ordinal) : base(id, ordinal)
        {
        }

        public override void ReadInto(Func<int, object> getter, IValue value)
        {
            EmailAddressEnumField emv
                = (value as EmailAddressEnumField);

            object valueSource = getter(Column.Ordinal);
            if (!DbValueConverter.IsDbNull(valueSource))
            {
                // Each piece of the split is parsed as its own address. A stored "a; b" gives " b"
                // with a leading space for the second entry, and this is passed to ParseValue
                // unchanged.
                foreach (string sEmail in DbValueConverter.ToStringValue(valueSource).Split(';'))
                {
                    EmailAddressField eaAdd = emv.Schema.Item.CreateObject<EmailAddressField>();
                    eaAdd.ParseValue(DbValueConverter.ToStringValue(sEmail));
                    emv.Add(eaAdd);
                }
            }
            else
            {
                // A nullable schema clears the list on a database null, even when a default is
                // set. The default is used only for non-nullable schemas, as a single entry.
                if (emv.Schema.Nullable)
                    emv.Clear();
                else
                {
                    if (DefaultValue != null)
                    {
                        EmailAddressField ea = emv.Schema.Item.CreateObject<EmailAddressField>();
                        ea.ParseValue(DefaultValue);
                        emv.Add(ea);
                    }
                    else
                        throw new MxInvalidCastException(ErrorCode.FieldNotNullable, valueSource, emv.Schema.ValrariaType);
                }
            }
        }


        public override void WriteFrom(Action<int, object> setter, IValue value)
        {
            EmailAddressEnumField emv
                = (value as EmailAddressEnumField);

            // Entries are joined with "; ". The separator is decided by position in the whole
            // list, counting entries without a value. For example, with 3 entries where the last
            // has no value, the result ends in "; ".
            if (emv.HasValue)
            {
                string sValue = "";
                int iEntry = 0;
                foreach (EmailAddressField emEntry in emv)
                {
                    iEntry++;
                    if (emEntry.HasValue)
                    {
                        sValue += emEntry.Value + (iEntry < emv.Count ? "; " : "");
                    }
                }
                setter(column.Ordinal, DbValueConverter.ToDbValue(sValue));
            }
            else if (DefaultValue != null)
            {
                setter(column.Ordinal, DbValueConverter.ToDbValue(DefaultValue));
            }
            else if (!emv.Schema.Nullable)
            {
                // A non-nullable schema with no value and no default is rejected before the
                // column's AllowNull is checked.
                throw new MxInvalidCastException(ErrorCode.Developer, (IValue)emv);
            }
            else if (column.AllowNull)
            {
                setter(column.Ordinal, DBNull.Value);
            }
            else
                throw new MxInvalidCastException(ErrorCode.ColumnNotNullable, (IValue)emv);
        }
    }

    /// <summary>
    /// Implementation of a ColumnBinding for a Valraria Email Address column.
    /// </summary>
    public partial class EmailAddressBinding : ColumnBinding
    {
        /// <summary>
        /// Used only when the database holds null and the schema does not allow null.
        /// </summary>
        private string defaultValue;

        protected DataColumn column;

        public DataColumn Column
        {
            get { return column; }
        }

        /// <summary>
        /// A string value to return for null database value.
        /// </summary>
        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public EmailAddressBinding(string id, DataColumn ordinal)
            : base(id)
        {
            this.column = ordinal;
        }

        /// <summary>
        /// Reads one address. On a database null, a nullable schema clears the field. Otherwise the
        /// default is parsed, and without a default it throws FieldNotNullable.
        /// </summary>
        public override void ReadInto(Func<int, object> getter, IValue value)
        {
            EmailAddressField em
                = (value as EmailAddressField);

            object valueSource = getter(Column.Ordinal);
            if (!DbValueConverter.IsDbNull(valueSource))
                em.ParseValue(DbValueConverter.ToStringValue(valueSource));
            else
            {
                if (em.Schema.Nullable)
                    em.Clear();
                else
                {
                    if (DefaultValue != null)
                        em.ParseValue(DefaultValue);
                    else
                        throw new MxInvalidCastException(ErrorCode.FieldNotNullable, valueSource, em.Schema.ValrariaType);
                }
            }
        }
    }
}
