using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;
using Valraria.Model.Security;
using System.Data.SqlClient;

/// <summary>
/// 商机查询类。
/// </summary>
internal class SqlOpportunityReader : OpportunityAccess3, IOpportunitySearcher
{
    /// <summary>
    /// Counts rows yielded since the last Read; GetNextPageKey passes it on, so it reflects only
    /// the rows actually enumerated.
    /// </summary>
    protected int rowsRead;
    protected SqlDataReader reader;

    /// <summary>
    /// 最后错误
    /// </summary>
    public ErrorCode LastErrorCode { get; protected set; }

    /// <summary>
    /// 构造新实例
    /// </summary>
    /// <param name="c"> 上下文 </param>
    /// <param name="d"> 方法调用成功时执行 </param>
    public SqlOpportunityReader(IAccessContext c, Action<IOpportunitySearcher> d = null) : base(c)
    {
        // Stays at this value until Read runs; the callback below sees an instance that has not
        // queried yet.
        LastErrorCode = ErrorCode.Unknown2;
        if (d != null)
        {
            d(this);
        }
    }

    /// <summary>
    /// 执行查询。
    /// 返回查询是否有记录。至于最后一次操作的错误代码可以在LastErrorCode属性中找到.
    /// </summary>
    /// <param name="schema"> 属性摘要 </param>
    /// <param name="scope"> 查询范围 </param>
    /// <param name="q"> 查询条件 </param>
    /// <param name="top"> </param>
    /// <returns></returns>
    public bool Read(OpportunitySchema schema, IScope scope, Valraria.Model.Query.Clause q, int top)
    {
        return Read(schema, scope, q, new ReadOption(top));
    }

    /// <summary>
    /// 执行查询.可通过第4个参数获取或者设置查询参数.
    /// 返回查询是否有记录。至于最后一次操作的错误代码可以在LastErrorCode属性中找到.
    /// </summary>
    /// <param name="schema"> 属性摘要 </param>
    /// <param name="scope"> 查询范围 </param>
    /// <param name="q"> 查询条件 </param>
    /// <param name="options"> 查询选项 </param>
    /// <returns> 如果成功返回true,否则返回false. </returns>
    /// <exception cref="Exception">
    /// 访问数据库发生错误时引发异常。
    /// </exception>
    public bool Read(OpportunitySchema schema, IScope scope, Valraria.Model.Query.Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;
        // Only one reader can be open on the connection at a time, so the previous result set is
        // released before a new command runs.
        if (reader != null)
        {
            reader.Dispose();
            reader = null;
        }
        // A permission failure returns false and leaves the reader field empty.
        if (!CanReadOpportunity())
        {
            LastErrorCode = ErrorCode.ReadAccessDenied;
            return false;
        }
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            int fromEntry = 0;
            string qw;
            string columns;
            string orderBy;
            StringBuilder sb = new StringBuilder(1024);
            OpportunitySqlBuilder h = new OpportunitySqlBuilder(Context, cmd, StringTableLoader.GetString(96775));
            h.ApplyReadOption(options, scope);
            ColumnBindings = h.BuildMultiValueProperties(schema, scope);

            // reads security fields.
            if (scope.Contains(StringTableLoader.GetString(32052)) || scope.Contains(StringTableLoader.GetString(32062)))
            {
                h.CreateDefaultColumns(out LeaderColumn, out AuditMemberColumn);
            }
            qw = h.ToSqlWithOption(q, options);
            columns = h.BuildGroupByList(schema, options);
            orderBy = h.BuildOrderByClause(schema, options);

            // Paging needs both an ORDER BY and a resolvable start offset; otherwise the request
            // falls back to a plain top-N of one page size, with PageSize set to 0 so no offset
            // clause is emitted.
            if (options.HasPaging)
            {
                if (string.IsNullOrEmpty(orderBy) ||
                    !TryGetPageOffset(options, out fromEntry))
                {
                    // This mutates the caller's options, so after the call the caller sees Top set
                    // and paging turned off.
                    options.Top = options.PageSize;
                    options.PageSize = 0;
                }
            }

            // The append order forms the statement text and must not be rearranged.
            h.AppendHeaderSql(sb);
            h.AppendSelectWithOptions(sb, options);
            h.AppendTableHeader(sb);
            h.AppendBlock2(sb, qw);
            h.AppendClause(sb, columns);
            h.AppendIndentedLine(sb, orderBy, options.PageSize, fromEntry);
            h.AppendFooterSql(sb);

            cmd.CommandText = sb.ToString();
            // The command is disposed when the using block ends, but the reader it returned stays
            // open and is kept in the field.
            reader = cmd.ExecuteReader();
        }
        // save param.
        Schema = schema;
        Scope = scope;
        // reset offset.
        rowsRead = 0;

        LastErrorCode = ErrorCode.Ok;
        // True means at least one row; rows are still unread until the result is enumerated.
        return reader.HasRows;
    }

    /// <summary>
    /// 是否支持分页查询。
    /// </summary>
    /// <returns></returns>
    public override bool IsPagingSupported()
    {
        return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
    }

    /// <summary>
    /// 通过当前分页选项获取指定页的第一项主键值。
    /// </summary>
    /// <param name="options"> 选项 </param>
    /// <returns> 下一页的值 </returns>
    public override string GetNextPageKey(ReadOption options)
    {
        return GetPageKey(options, rowsRead);
    }

    /// <summary>
    /// 返回用于列出此查询结果的所有商机对象的枚举。
    /// </summary>
    /// <returns></returns>
    public IEnumerator<IOpportunityObject> GetEnumerator()
    {
        //jump to first record.
        if (reader != null)
        {
            // Enumeration is forward-only and one-shot; a second pass yields nothing unless Read
            // is called again.
            while (reader.Read())
            {
                ++rowsRead;
                OpportunityObject op = ReadOpportunity(reader);

                //load security desc.
                if (Scope.Contains(StringTableLoader.GetString(32052)) || Scope.Contains(StringTableLoader.GetString(32062)))
                {
                    IOpportunitySecDescriptor sec = CreateSecDescriptor(reader);
                    // The security status is updated with a fixed three-name scope, independent of
                    // the caller's scope.
                    op.Property<OpportunitySecStatusField>(StringTableLoader.GetString(32052)).Update(OpportunitySecurity, sec, new Scope(new string[] { StringTableLoader.GetString(26089), StringTableLoader.GetString(26097), StringTableLoader.GetString(26107) }));
                }
                //get one record out.
                yield return op;
            }
        }
        yield break;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// 非托管内存清理
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        //释放非托管内存
        if (disposing)
        {
            if (reader != null)
            {
                reader.Dispose();
            }
        }

        //调用父类方法释放父类成员的内存
        base.Dispose(disposing);
    }
}
