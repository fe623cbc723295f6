/*
 * Builds SQL queries over phone log records and streams the resulting rows back as phone log
 * objects. PhoneLogSearcher.Read creates a PhoneLogQueryBuilder on a new command. It has the
 * builder work out the selected column bindings and the where, group-by and order-by text,
 * assembles the statement in a StringBuilder, and keeps the SqlDataReader it returns. Enumerating
 * the searcher then reads that reader row by row, counting rows for paging, and turns each row
 * into an object through PhoneLogSearcherBase.MapRecord. The schema, scope and bindings that Read
 * stores are what MapRecord later uses, so rows only come out after a Read.
 */
using ColumnBinding = SecureRecordBase.ColumnBinding;
using Valraria.Model.Query;
using Valraria.Model;
using System.Collections.Generic;
using Valraria.Model.Access;
using System.Data.SqlClient;
using System;
using System.Data;
using DataColumn = SecureRecordBase.DataColumn;
using System.Text;
using System.Collections;
using SecHandlerBinding = SecureRecordBase.SecHandlerBinding;
using TablelessDataColumn = SecureRecordBase.TablelessDataColumn;

/// <summary>
/// Query builder that overrides SqlClauseBuilder hooks for phone logs. Its name tables switch on a
/// hash of the name and then compare the exact string, so a name whose hash matches but whose text
/// differs falls out of the switch.
/// </summary>
internal class PhoneLogQueryBuilder : SqlClauseBuilder
{
    /// <summary>
    /// Codes are tested in a fixed order and the first match wins. Because the MutableSchema test
    /// comes before the checks for entries 32052 and 16875, a MutableSchema field always becomes an
    /// id column, whatever its code. Fields that match nothing are passed to the base class.
    /// </summary>
    internal override ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        if (field.Code.Equals(StringTableLoader.GetString(16879)))
        {
            // The cast to KeySchema throws InvalidCastException if the key field is of another
            // schema type. The two range names are the ones ResolveColumnName maps to columns
            // 133851 and 133871, the same pair BuildSortExpression orders by.
            return BuildEntityKeyRange<PhoneLogKey>((KeySchema)field, StringTableLoader.GetString(133799), StringTableLoader.GetString(133803));
        }
        else if (field is MutableSchema mutableSchema)
        {
            return CreateIdColumn(mutableSchema);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(32052)))
        {
            return CreateSecHandlerColumn(StringTableLoader.GetString(32052), scope);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(16875)))
        {
            return CreateStringColumn(field as StringSchema);
        }
        return base.ResolveFieldType(field, scope);
    }
    internal StringAccessor CreateStringColumn(StringSchema field)
    {
        // The accessor reads the column that FormatValue and ResolveColumnName both map code 31882
        // to (entry 32036), which CreateField defines as VarChar of size 255.
        return new StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(32036), true))
        {
            DefaultValue = ""
        };
    }
    private ColumnBinding CreateSecHandlerColumn(string name, IScope scope)
    {
        // Each call constructs a new PhoneLogSecHandler over Context.Security, so bindings do not
        // share one handler instance.
        return new SecHandlerBinding(name, new Valraria.Model.Security.PhoneLogSecHandler(Context.Security), scope);
    }
    public ColumnBinding CreateIdColumn(MutableSchema field)
    {
        // ResolveColumnName turns the three names into columns 133887 (Int), 133761 (VarChar 24)
        // and 133782 (Int). These are the same three columns that BuildColumnSpecs returns for
        // code 133634.
        return CreateAliasedKey(field.Code.ID, StringTableLoader.GetString(133819), StringTableLoader.GetString(133709), StringTableLoader.GetString(133714));
    }
    /// <summary>
    /// Read passes its own alias from the string table, so the default "X" applies only to other
    /// callers.
    /// </summary>
    public PhoneLogQueryBuilder(IAccessContext context, SqlCommand command, string alias = "X") : base(context, command, StringTableLoader.GetString(133731), alias)
    {
        ExpandScope = true;
    }
    /// <summary>
    /// Maps a physical column name to its SQL type, a boolean flag, a size and, for some columns, a
    /// property name. The boolean is true only for entry 133761. Size -1 is given to every Int and
    /// DateTime column and to VarChar column 31922. Any name not listed ends in
    /// NotImplementedException, so each column that ResolveColumnName or FormatValue can return
    /// must also appear here.
    /// </summary>
    protected override DataColumn CreateField(string name, int index)
    {
        switch (StringHasher.Fnv1aHash(name))
        {
            case 738583069:
                // First column of the key pair. ResolveColumnName maps both 133799 and 46884 here,
                // and BuildSortExpression sorts on it before 133871.
                if (name == StringTableLoader.GetString(133851))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 24)
                    {
                        PropertyName = StringTableLoader.GetString(30314)
                    };
                }

                break;
            case 1195952039:
                if (name == StringTableLoader.GetString(133761))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.VarChar, true, 24);
                }

                break;
            case 247611973:
                if (name == StringTableLoader.GetString(31922))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, -1);
                }

                break;
            case 1644100618:
                if (name == StringTableLoader.GetString(31930))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.Char, false, 1);
                }

                break;
            case 1539345862:
                if (name == StringTableLoader.GetString(17688))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 255);
                }

                break;
            case 1726233425u:
                if (name == StringTableLoader.GetString(133887))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.Int, false, -1);
                }

                break;
            case 1688099278:
                if (name == StringTableLoader.GetString(32044))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.DateTime, false, -1);
                }

                break;
            case 2592619643:
                if (name == StringTableLoader.GetString(16539))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.DateTime, false, -1);
                }

                break;
            case 1688860983:
                if (name == StringTableLoader.GetString(133782))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.Int, false, -1);
                }

                break;
            // This column and 33485 share property name 43816. FormatValue reaches them through
            // codes 17606 and 54522 respectively.
            case 2290231690u:
                if (name == StringTableLoader.GetString(70255))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 12)
                    {
                        PropertyName = StringTableLoader.GetString(43816)
                    };
                }

                break;
            case 1642243064:
                if (name == StringTableLoader.GetString(31915))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 255);
                }

                break;
            case 1972283884u:
                if (name == StringTableLoader.GetString(33363))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.Int, false, -1);
                }

                break;
            case 2939852421u:
                if (name == StringTableLoader.GetString(33485))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 12)
                    {
                        PropertyName = StringTableLoader.GetString(43816)
                    };
                }

                break;
            case 2257644521u:
                if (name == StringTableLoader.GetString(33634))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.DateTime, false, -1);
                }

                break;
            case 2899674354u:
                if (name == StringTableLoader.GetString(33707))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.DateTime, false, -1);
                }

                break;
            case 2692293871u:
                if (name == StringTableLoader.GetString(32036))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.VarChar, false, 255);
                }

                break;
            // Second column of the key pair, reached from 133803 or 46883 in ResolveColumnName.
            // Its property name is 28560.
            case 3385233073u:
                if (name == StringTableLoader.GetString(133871))
                {
                    return new DataColumn(ClauseContext, name, index, SqlDbType.Int, false, -1)
                    {
                        PropertyName = StringTableLoader.GetString(28560)
                    };
                }

                break;
        }

        // The message is built from a string-table format applied to the unknown name.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }
    /// <summary>
    /// Translates a logical name into a physical column name, or returns null when no entry
    /// matches. Several names share a target. For example, 133819 and 154317 both give 133887, and
    /// 133803 and 46883 both give 133871.
    /// </summary>
    protected override string ResolveColumnName(string name)
    {
        // The parameter is reassigned to its lowered form inside the switch expression, so the
        // hash and every comparison below use the lowered text. A table entry that is not already
        // in lowered form could never match.
        switch (StringHasher.Fnv1aHash(name = Valraria.Model.ModelHelpers.ToSysLower(name)))
        {
            case 3970866833u:
                if (name == StringTableLoader.GetString(133819))
                {
                    return StringTableLoader.GetString(133887);
                }

                break;
            case 737659250:
                if (name == StringTableLoader.GetString(46192))
                {
                    return StringTableLoader.GetString(33707);
                }

                break;
            case 3815266346u:
                if (name == StringTableLoader.GetString(72709))
                {
                    return StringTableLoader.GetString(70255);
                }

                break;
            case 2975466813u:
                if (name == StringTableLoader.GetString(133799))
                {
                    return StringTableLoader.GetString(133851);
                }

                break;
            case 2127111244u:
                if (name == StringTableLoader.GetString(46884))
                {
                    return StringTableLoader.GetString(133851);
                }

                break;
            case 2300378703u:
                if (name == StringTableLoader.GetString(31882))
                {
                    return StringTableLoader.GetString(32036);
                }

                break;
            case 903768785:
                if (name == StringTableLoader.GetString(133803))
                {
                    return StringTableLoader.GetString(133871);
                }

                break;
            case 811696372:
                if (name == StringTableLoader.GetString(46883))
                {
                    return StringTableLoader.GetString(133871);
                }

                break;
            case 3748513642u:
                if (name == StringTableLoader.GetString(133752))
                {
                    return StringTableLoader.GetString(31930);
                }

                break;
            case 466561496:
                if (name == StringTableLoader.GetString(49789))
                {
                    return StringTableLoader.GetString(31915);
                }

                break;
            case 1499984805:
                if (name == StringTableLoader.GetString(133744))
                {
                    return StringTableLoader.GetString(31922);
                }

                break;
            case 200649126:
                if (name == StringTableLoader.GetString(49854))
                {
                    return StringTableLoader.GetString(17688);
                }

                break;
            case 1998450190u:
                if (name == StringTableLoader.GetString(49830))
                {
                    return StringTableLoader.GetString(32044);
                }

                break;
            case 1115909961u:
                if (name == StringTableLoader.GetString(46725))
                {
                    return StringTableLoader.GetString(33634);
                }

                break;
            case 2598799303u:
                if (name == StringTableLoader.GetString(133709))
                {
                    return StringTableLoader.GetString(133761);
                }

                break;
            case 673521605u:
                if (name == StringTableLoader.GetString(46094))
                {
                    return StringTableLoader.GetString(33485);
                }

                break;
            case 4047868036u:
                if (name == StringTableLoader.GetString(154317))
                {
                    return StringTableLoader.GetString(133887);
                }

                break;
            case 1323266043:
                if (name == StringTableLoader.GetString(49820))
                {
                    return StringTableLoader.GetString(16539);
                }

                break;
            case 3381089111:
                if (name == StringTableLoader.GetString(133714))
                {
                    return StringTableLoader.GetString(133782);
                }

                break;
        }

        // Callers receive null for unmapped names. FormatValue returns this value unchanged.
        return null;
    }
    /// <summary>
    /// Six codes map straight to fixed columns. Any other field goes to ResolveColumnName with the
    /// string form of its ID, and can therefore come back as null. Code 31882 resolves to 32036
    /// through either path.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        if (field.Code.Equals(StringTableLoader.GetString(31882)))
        {
            return StringTableLoader.GetString(32036);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(52229)))
        {
            return StringTableLoader.GetString(18395);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(54522)))
        {
            return StringTableLoader.GetString(33485);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(17606)))
        {
            return StringTableLoader.GetString(70255);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(54517)))
        {
            return StringTableLoader.GetString(33707);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(54502)))
        {
            return StringTableLoader.GetString(33634);
        }

        return ResolveColumnName(field.Code.ID.ToString());
    }
    /// <summary>
    /// For a code matching 16879, the result has two columns looked up through FindOrAddField plus
    /// a tableless SmallInt column whose value is EntityType.PhoneLog formatted with a string-table
    /// format. For code 133634 it returns the same three columns CreateIdColumn resolves to. The
    /// list order is fixed in both cases.
    /// </summary>
    public override List<DataColumn> BuildColumnSpecs(MxFieldSchema field)
    {
        if (field.Code.Any(StringTableLoader.GetString(16879)))
        {
            return new List<DataColumn>(3)
        {
            FindOrAddField(StringTableLoader.GetString(43809)),
            FindOrAddField(StringTableLoader.GetString(43806)),
            new TablelessDataColumn(EntityType.PhoneLog.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
        };
        }
        else if (field.Code.Any(StringTableLoader.GetString(133634)))
        {
            return new List<DataColumn>(3)
        {
            FindOrAddField(StringTableLoader.GetString(133761)),
            FindOrAddField(StringTableLoader.GetString(133782)),
            FindOrAddField(StringTableLoader.GetString(133887))
        };
        }

        return base.BuildColumnSpecs(field);
    }
    /// <summary>
    /// Requires seventeen names on every build, whatever the value of force. Some are logical names
    /// that ResolveColumnName translates (133799, 133803, 46094, 46192, 72709, 46725). Others are
    /// physical columns that CreateField knows directly.
    /// </summary>
    public override void OnBeforeBuild(bool force = false)
    {
        RequireField(StringTableLoader.GetString(46830));
        RequireField(StringTableLoader.GetString(133799));
        RequireField(StringTableLoader.GetString(133803));
        RequireField(StringTableLoader.GetString(31915));
        RequireField(StringTableLoader.GetString(32036));
        RequireField(StringTableLoader.GetString(31922));
        RequireField(StringTableLoader.GetString(17688));
        RequireField(StringTableLoader.GetString(31930));
        RequireField(StringTableLoader.GetString(16539));
        RequireField(StringTableLoader.GetString(32044));
        RequireField(StringTableLoader.GetString(133887));
        RequireField(StringTableLoader.GetString(133761));
        RequireField(StringTableLoader.GetString(133782));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(72709));
        RequireField(StringTableLoader.GetString(46725));
    }
    /// <summary>
    /// Only the clause feeds the condition list, so the list holds at most one entry. A null clause
    /// yields an empty string, which Read passes as is to AppendBlock2.
    /// </summary>
    public override string ToSqlWithOption(Clause clause, ReadOption options)
    {
        List<string> conditions = new List<string>();
        if (clause != null)
        {
            conditions.Add(ToSql(clause));
        }
        if (conditions.Count == 0)
        {
            return "";
        }
        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), conditions);
    }
    protected override void AppendFieldClause(StringBuilder sql, Valraria.Model.Query.FieldClause clause)
    {
        // Clauses on field 133642 are cast to MutableClause, which throws if a clause of another
        // type carries that field ID. The early return keeps the base class from appending the
        // same clause a second time.
        if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(133642)))
        {
            sql.Append(BuildOperatorSql((MutableClause)clause));
            return;
        }

        base.AppendFieldClause(sql, clause);
    }
    internal override string BuildSortExpression(MxFieldSchema field, ReadOption.FieldSortOrder sortOrder)
    {
        if (field.Code.Equals(StringTableLoader.GetString(16879)))
        {
            // Orders the key field by its two columns, both in the direction of the requested sort
            // order. For example, a descending request gives each of the two terms a descending
            // direction, joined by separator 30457.
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(133851)), sortOrder.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(133871)), sortOrder.Direction);
        }

        return base.BuildSortExpression(field, sortOrder);
    }
}
/// <summary>
/// Holds at most one open reader at a time. rowsRead counts the rows enumerated since the last Read
/// and is the offset used for the next page key.
/// </summary>
internal class PhoneLogSearcher : PhoneLogSearcherBase, IPhoneLogSearcher, ISearcher<IPhoneLogObject>, IAccess, IDisposable, IEnumerable<IPhoneLogObject>, IEnumerable
{
    private ErrorCode lastErrorCode;
    protected int rowsRead;
    protected SqlDataReader dataReader;
    public ErrorCode LastErrorCode
    {
        get
        {
            return lastErrorCode;
        }

        protected set
        {
            lastErrorCode = value;
        }
    }
    /// <summary>
    /// The code starts at Unknown2, which tells it apart from the Unknown that Read sets while a
    /// query is in progress. The initializer may be null and runs after the base constructor.
    /// </summary>
    public PhoneLogSearcher(IAccessContext context, Action<IPhoneLogSearcher> initializer) : base(context)
    {
        LastErrorCode = ErrorCode.Unknown2;
        initializer?.Invoke(this);
    }
    /// <summary>
    /// Wraps the row limit in a ReadOption and delegates to the full overload.
    /// </summary>
    public bool Read(PhoneLogSchema schema, IScope scope, Clause q, int top)
    {
        return Read(schema, scope, q, new ReadOption(top));
    }
    /// <summary>
    /// If building or executing the query throws, LastErrorCode stays Unknown and schema, scope and
    /// rowsRead keep their values from the previous query. It becomes Ok only after the reader is
    /// open.
    /// </summary>
    public bool Read(PhoneLogSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;
        // Any previous reader is disposed before the new command is created, so a searcher never
        // holds two result sets.
        if (dataReader != null)
        {
            dataReader.Dispose();
        }

        using (SqlCommand sqlCommand = Connection.CreateCommand())
        {
            PhoneLogQueryBuilder builder = new PhoneLogQueryBuilder(Context, sqlCommand, StringTableLoader.GetString(17150));
            // The read options and scope are applied before anything is generated. The bindings
            // kept in fieldList are later walked by SetPropertyValues, which fills each row's
            // object only when a scope was given.
            builder.ApplyReadOption(options, scope);
            fieldList = builder.BuildMultiValueProperties(schema, scope);
            string whereClause = builder.ToSqlWithOption(q, options);
            string groupBy = builder.BuildGroupByList(schema, options);
            string orderBy = builder.BuildOrderByClause(schema, options);
            // The statement is appended in a fixed order: header, select list, table, where block,
            // group by, order by with the page size, then footer. The capacity of 1024 is only an
            // initial size.
            StringBuilder stringBuilder = new StringBuilder(1024);
            builder.AppendHeaderSql(stringBuilder);
            builder.AppendSelectWithOptions(stringBuilder, options);
            builder.AppendTableHeader(stringBuilder);
            builder.AppendBlock2(stringBuilder, whereClause);
            builder.AppendClause(stringBuilder, groupBy);
            builder.AppendIndentedLine(stringBuilder, orderBy, options.PageSize, 0);
            builder.AppendFooterSql(stringBuilder);
            sqlCommand.CommandText = stringBuilder.ToString();
            dataReader = sqlCommand.ExecuteReader();
        }

        // Schema and scope are stored only after the query has run, so MapRecord maps rows with
        // the settings of the query that produced them. rowsRead restarts at zero for the new
        // result set.
        this.schema = schema;
        this.scope = scope;
        rowsRead = 0;
        LastErrorCode = ErrorCode.Ok;

        // False means the query succeeded but returned no rows. LastErrorCode is still Ok in that
        // case.
        return dataReader.HasRows;
    }
    public override bool IsPagingSupported()
    {
        // The answer depends on the connection's server version, compared against a threshold read
        // from the string table.
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
    }
    public override string GetNextPageKey(ReadOption options)
    {
        // The key reflects how many rows have been enumerated so far, not how many the query
        // returned. Stopping enumeration early moves the key back accordingly.
        return GetPageKey(options, rowsRead);
    }
    /// <summary>
    /// The iterator is lazy and does not restart the reader. Enumerating a second time continues
    /// from the current reader position. Without a prior Read the sequence is empty. Each row is
    /// counted before it is mapped, and when no scope was set MapRecord can yield null for a row
    /// whose key does not read.
    /// </summary>
    public IEnumerator<IPhoneLogObject> GetEnumerator()
    {
        if (dataReader == null)
        {
            yield break;
        }

        while (dataReader.Read())
        {
            rowsRead++;
            yield return MapRecord(dataReader);
        }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    protected override void Dispose(bool disposing)
    {
        // The reader is disposed only on explicit disposal. The base class is told in both cases.
        if (disposing && dataReader != null)
        {
            dataReader.Dispose();
        }

        base.Dispose(disposing);
    }
}
/// <summary>
/// Holds the state shared between Read and row mapping: the schema that creates objects, the scope
/// that chooses full or key-only mapping, and the column bindings to read.
/// </summary>
internal class PhoneLogSearcherBase : AccessBase
{
    protected PhoneLogSchema schema;
    protected IScope scope;
    protected List<ColumnBinding> fieldList;
    public PhoneLogSearcherBase(IAccessContext context) : base(context)
    {
        // This schema is taken from the context. Read later replaces it with the schema of each
        // query.
        schema = Valraria.Model.ModelHelpers.GetSchema<PhoneLogSchema>(context);
    }
    /// <summary>
    /// With a scope, every binding in fieldList is copied into the new object. Without one, only
    /// the key is read from the first two columns, and a key that fails to read gives null instead
    /// of an object.
    /// </summary>
    public PhoneLogObject MapRecord(IDataRecord record)
    {
        PhoneLogObject logObject = schema.CreateObject<PhoneLogObject>();
        if (scope != null)
        {
            SetPropertyValues(delegate (int index)
            {
                return record[index];
            }, logObject);
        }
        else if (!TryReadKey(delegate (int index)
        {
            return record[index];
        }, logObject.Key))
        {
            return null;
        }

        return logObject;
    }
    /// <summary>
    /// Needs fieldList, which Read sets, to be non-null. The anchor step runs after the loop
    /// because it depends on the value just read for 31820. It copies that property's anchor onto
    /// 53030 only when the scope has both names and the object actually has a value for 31820.
    /// </summary>
    internal void SetPropertyValues(Func<int, object> getValue, IPhoneLogObject logObject)
    {
        foreach (ColumnBinding item in fieldList)
        {
            item.ReadInto(getValue, logObject[item.ID]);
        }

        if (scope.Contains(StringTableLoader.GetString(53030)) && scope.Contains(StringTableLoader.GetString(31820)) && (logObject as IHasPropertyValue).HasPropertyValue(StringTableLoader.GetString(31820)))
        {
            (logObject as IMultiValue).Property<Mutable>(StringTableLoader.GetString(53030)).SetAnchor((logObject as IMultiValue).Property<Mutable>(StringTableLoader.GetString(31820)).Anchor);
        }
    }
    /// <summary>
    /// Column 0 is converted to a string and column 1 to an int. For example, a row with an id and
    /// a number still returns false if Assign rejects them, or if the key reports no value after
    /// assignment.
    /// </summary>
    public bool TryReadKey(Func<int, object> getValue, PhoneLogKey key)
    {
        string id = DataColumn.ToStringValue(getValue(0), null);
        int number = DataColumn.ToInt32Value(getValue(1), null);
        if (!key.Assign(id, number))
        {
            return false;
        }

        return key.HasValue;
    }
}
