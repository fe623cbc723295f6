/*
 * Reads, creates, copies, updates and deletes documents of a schema through the context's
 * connection. Reads and deletes build SQL with ExtendedFieldSqlMapper, while writes go through a
 * CampaignDocument backed by DocumentTable and RecordLinkTable. Every write first checks the
 * security handler, then takes a ProcessLock named after this class's full name and opens one
 * transaction for the whole operation. Read and EnumerateDocuments store the column bindings they
 * build in ColumnMappings, and MapRowValues uses those bindings to fill each object, so
 * MapRowValues has to run after one of them on the same instance. After Create or Update, the
 * saved document can be read back into the caller's object.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model.Access;
using Valraria.Model;
using Valraria.Model.Query;

class DocumentAccess2 : AccessBase, IDisposable, IDocumentAccess, IAccess
{             
    /// <summary>
    /// Column bindings from the latest Read or EnumerateDocuments call, walked by MapRowValues;
    /// each query on this instance overwrites them, so they are shared state between those methods.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> ColumnMappings;

    /// <summary>
    /// 建構式
    /// </summary>
    /// <param name="c">授權內容</param>
    public DocumentAccess2(IAccessContext c, Action<IDocumentAccess> initAction = null) : base(c)
    {
        // The optional callback runs after the base constructor has set up the context, so the
        // caller can configure this instance before using it.
        if (null != initAction)
            initAction(this);
    }

    #region 複製所有文件
    

    /// <summary>
    /// 複製所有符合條件的文件
    /// </summary>
    /// <param name="o"></param>
    /// <param name="q"></param>
    public void Copy(IDocumentObject o, Clause q)
    {
        // 檢查是否有建立的權限           
        if (!Context.Security.DocumentSecHandler.CanCreate())
            throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);

        // 執行新增
        using (ProcessLock sf = new ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction trans = Connection.BeginTransaction())
        {
            // 取得所有符合條件的文件
            var items = EnumerateDocuments(trans.Connection, trans, o.Schema, new Scope(StringTableLoader.GetString(16533)), q).ToList();

            // 有執行更改操作
            if (items.Count() > 0)
            {
                // The matches were already copied into a list, so the reader from
                // EnumerateDocuments is closed before any save issues commands on the same
                // connection and transaction.
                foreach (var item in items)
                {
                    // Each match gets its own CampaignDocument with the same table factories as
                    // Create, and that document is disposed at the end of the iteration.
                    CampaignDocument dco = new CampaignDocument(Context, o.Schema)
                    {
                        Creator = () => new DocumentTable(Context),
                        DescriptionCreator = () => new RecordLinkTable(Context)
                    };
                    using (CampaignDocument doc = dco)
                    {
                        // The existing row is loaded by the matched item's key, then its keys are
                        // loaded, then o's scope is bound and o's values are copied over it, so
                        // each save writes o's content onto a matching document inside the one
                        // transaction.
                        doc.EnsureRecord();

                        doc.DataDescriptor.AddField(o.Schema[StringTableLoader.GetString(18395)]);

                        doc.LoadRecord(trans.Connection, trans, item.Key, new ReadOption(ReadMode.DefaultFetchMode));

                        doc.LoadKeys(trans);

                        doc.BindScope(o);

                        doc.CopyFromDocument(o);                                                        

                        // Binary file cleanup is off here. After each save, o.Key takes the saved
                        // document's key, so after the loop it holds the key of the last match.
                        doc.SaveRecord(trans, null, false);

                        // 回傳KEY
                        o.Key.Assign(doc.Key);


                    }                       
                }

                // Commit happens only when at least one document matched; with no matches the
                // transaction is disposed without a commit.
                trans.Commit();
            }                                
                                  
        }
                 
    }
    #endregion

    #region  IDocumentAccess 成員

    /// <summary>
    /// Checks o and the create permission, inserts o inside the lock and transaction, and copies
    /// the new key back into o.Key after the commit.
    /// </summary>
    public void Create(IDocumentObject o, IScope scope, DocumentAccessOptions option)
    {
        if (null == o)
            throw new ObjectNotFoundException(StringTableLoader.GetString(26843), ErrorCode.InvalidParameter);

        // 檢查是否有建立的權限
        if (!Context.Security.DocumentSecHandler.CanCreate())
            throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);

        // 執行新增
        using (ProcessLock sf = new ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction trans = Connection.BeginTransaction())
        using (CampaignDocument doc = new CampaignDocument(Context, o.Schema)
        {
            Creator = () => new DocumentTable(Context),
            DescriptionCreator = () => new RecordLinkTable(Context)
        })
        {
            // Scope binding and audit stamping come before CopyFromDocument, and SaveRecord gets
            // null as the original document; BinaryFileCleanup applies only when an option object
            // is given.
            doc.BindScope(o);
            doc.StampAuditFields(trans);
            doc.CopyFromDocument(o);
            doc.SaveRecord(trans, null, null != option && option.BinaryFileCleanup);

            trans.Commit();

            // 回傳KEY
            o.Key.Assign(doc.Key);
        }

        // The read-back runs after the lock and transaction are released, and only when option is
        // non-null, ReadAfterSave is set and scope.HasLessOrAll returns false for the key field.
        if (null != option && option.ReadAfterSave && !scope.HasLessOrAll(StringTableLoader.GetString(16879)))
        {                
            // A separate DocumentKey is built from o.Key before o is cleared, and Read uses it to
            // fill o again from the database.
            DocumentKey key = o.Schema[StringTableLoader.GetString(16879)].CreateObject<DocumentKey>(k => k.Assign(o.Key));
            o.Clear();
            Read(o, key, scope);
        }
    }

    
    /// <summary>
    /// Requires a non-null o with a key value, plus update permission both for the schema and for
    /// the loaded row.
    /// </summary>
    public void Update(IDocumentObject o, IScope scope, DocumentAccessOptions option)
    {
        if (null == o)
            throw new ObjectNotFoundException(StringTableLoader.GetString(26843), ErrorCode.InvalidParameter);

        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, null);

        if (!Context.Security.DocumentSecHandler.CanUpdate())
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

        using (ProcessLock sf = new ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction trans = Connection.BeginTransaction())
        {
            CampaignDocument crud = new CampaignDocument(Context, o.Schema)
            {
                Creator = () => new DocumentTable(Context),
                DescriptionCreator = () => new RecordLinkTable(Context)
            };

            using (CampaignDocument doc = crud)
            {
                doc.BindScope(o);
                
                // The row is loaded with ReadMode.ForUpdate inside the transaction; when
                // LoadRecord returns false, nothing is written or committed and no exception is
                // raised.
                if (doc.LoadRecord(trans.Connection, trans, o.Key, new ReadOption(ReadMode.ForUpdate)))
                {
                    // This row-level check runs on the loaded document, after the schema-level
                    // check above.
                    if (!Context.Security.DocumentSecHandler.CanUpdate(doc))
                        throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

                    CampaignDocument org = new CampaignDocument(Context, o.Schema);

                    // MergeInto runs before CopyFromDocument, so org receives the values as
                    // loaded, and org is then passed to SaveRecord as the original.
                    doc.MergeInto(org);
                    doc.CopyFromDocument(o);
                    doc.SaveRecord(trans, org, false);

                    trans.Commit();
                }
            }
        }

        // Same read-back as in Create: it is skipped when option is null, ReadAfterSave is off, or
        // scope.HasLessOrAll is true for the key field.
        if (null != option && option.ReadAfterSave && !scope.HasLessOrAll(StringTableLoader.GetString(16879)))
        {
            DocumentKey key = o.Schema[StringTableLoader.GetString(16879)].CreateObject<DocumentKey>(k => k.Assign(o.Key));
            
            o.Clear();
            Read(o, key, scope);
        }
    }
    
    /// <summary>
    /// 刪除資料
    /// </summary>
    /// <param name="o"></param>
    public void Delete(IDocumentObject o)
    {
        if (null == o)
            throw new ObjectNotFoundException(StringTableLoader.GetString(26843), ErrorCode.InvalidParameter);

        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, null);

        if (!Context.Security.DocumentSecHandler.CanDelete())
            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);

        // Permission is checked twice: once for the schema before locking, and once for the loaded
        // row inside the transaction.
        using (ProcessLock sf = new ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction trans = Connection.BeginTransaction())
            {
                CampaignDocument crud1 = new CampaignDocument(Context, o.Schema)
                {
                    Creator = () => new DocumentTable(Context)
                };

                // orgdoc serves only the existence and permission check, and it is disposed before
                // the delete command is built.
                using (CampaignDocument orgdoc = crud1)
                {                            
                    orgdoc.EnsureRecord();

                    // The row is loaded with ReadMode.ForUpdate; a missing row raises
                    // ObjectNotFoundException, and the transaction is disposed without a commit.
                    if (orgdoc.LoadRecord(trans.Connection, trans, o.Key, new ReadOption(ReadMode.ForUpdate)))
                    {
                        if (!Context.Security.DocumentSecHandler.CanDelete(orgdoc))
                            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);
                    }
                    else
                    {
                        throw new ObjectNotFoundException(o.Schema);
                    }
                }


                // The delete statement is assembled in order: document key, alias, table header,
                // then a where block that MxInt32KeyClause limits to o.Key. It runs in the same
                // transaction that loaded the row, and the commit follows only if it does not
                // throw.
                using (SqlCommand cmd = new SqlCommand("", trans.Connection, trans))
                {
                    StringBuilder sbCmd = new StringBuilder(1024);

                    ExtendedFieldSqlMapper cmdHandler = new ExtendedFieldSqlMapper(Context, cmd, 
                        StringTableLoader.GetString(87461));

                    cmdHandler.AppendDocumentKey(sbCmd, o);
                    cmdHandler.AppendAlias(sbCmd);
                    cmdHandler.AppendTableHeader(sbCmd);

                    string strwhere = cmdHandler.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key));

                    cmdHandler.AppendBlock2(sbCmd, strwhere);

                    cmd.CommandText = sbCmd.ToString();

                    cmd.ExecuteNonQuery();

                    trans.Commit();
                }
            }                
        }            
    }

    /// <summary>
    /// 讀取文件
    /// </summary>
    /// <param name="o"></param>
    /// <param name="key"></param>
    /// <param name="scope"></param>
    /// <returns></returns>
    /// <summary>Reads the document of this key into a new object; null when no row matches.</summary>
    public IDocumentObject ReadById(DocumentKey key, DocumentSchema schema, IScope scope)
    {
        // Read leaves o unchanged when no row matches, so o.HasValue tells whether a row was
        // found.
        IDocumentObject o = schema.CreateObject<IDocumentObject>();
        Read(o, key, scope);
        return o.HasValue ? o : null;
    }

    /// <summary>There is no default document, as in DocumentAccessor.</summary>
    public IDocumentObject ReadDefault(UidKey uid, DocumentSchema sch, IScope scope)
    {
        return null;
    }

    /// <summary>
    /// Builds a select for the one document whose key field equals key and runs it on Connection
    /// outside any transaction. Only the first row is mapped into o, and ErrorCode.Ok is returned
    /// whether or not a row was found.
    /// </summary>
    public ErrorCode Read(IDocumentObject o, DocumentKey key, IScope scope)
    {                                       
        using (SqlCommand cmd = Connection.CreateCommand())
        {                
            StringBuilder sb = new StringBuilder(1024);

            // SearchMode is set and OnBeforeBuild(true) runs before BuildMultiValueProperties;
            // EnumerateDocuments does neither.
            ExtendedFieldSqlMapper cmdHelper = new ExtendedFieldSqlMapper(Context, cmd,
                 StringTableLoader.GetString(87461))
            {
                SearchMode = true                    
            };

            cmdHelper.OnBeforeBuild(true);

            ColumnMappings = cmdHelper.BuildMultiValueProperties(o.Schema, scope);

            string strWhere = cmdHelper.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, key));

            cmdHelper.AppendSelect(sb);
            cmdHelper.AppendTableHeader(sb);
            cmdHelper.AppendBlock2(sb, strWhere);

            cmd.CommandText = sb.ToString();

            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    if (reader.Read())
                    {
                        MapRowValues(i => reader[i], scope, o);
                    }
                }
            }
        }

        return ErrorCode.Ok;
    }
    #endregion

    /// <summary>
    /// 取得所有符合條件的文件
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="transaction"></param>
    /// <param name="schema"></param>
    /// <param name="scope"></param>
    /// <param name="clause"></param>
    /// <returns></returns>
    protected IEnumerable<IDocumentObject> EnumerateDocuments(SqlConnection connection, SqlTransaction transaction, DocumentSchema schema, IScope scope, Clause clause)
    {            
        // As an iterator, this method does nothing until its result is enumerated, and the command
        // and reader stay open while the caller iterates; Copy finishes the enumeration with
        // ToList before it writes.
        using (SqlCommand cmd = new SqlCommand("", connection, transaction))
        {
            StringBuilder sb = new StringBuilder(1024);

            ExtendedFieldSqlMapper cmdHelper = new ExtendedFieldSqlMapper(Context, cmd,
                 StringTableLoader.GetString(87461));

            ColumnMappings = cmdHelper.BuildMultiValueProperties(schema, scope);

            cmdHelper.AppendSelect(sb);
            cmdHelper.AppendTableHeader(sb);

            cmdHelper.AppendBlock2(sb, cmdHelper.ToSql(clause));

            cmd.CommandText = sb.ToString();

            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // Each row gets a new object, so a yielded item is not overwritten by the
                        // values of the next row.
                        IDocumentObject item = schema.CreateObject<IDocumentObject>();                               
                        MapRowValues(n => reader[n], scope, item);

                        yield return item;

                    }
                }
            }
        }
    }
    
    /// <summary>
    /// 將資料庫欄位轉換為物件
    /// </summary>
    /// <param name="funcGetValue"></param>
    /// <param name="scope"></param>
    /// <param name="item"></param>
    public void MapRowValues(Func<int, object> funcGetValue, IScope scope, IDocumentObject item)
    {
        // Each binding reads from the row through the ordinal-based getter into the property whose
        // ID it carries.
        foreach (var c in ColumnMappings)
            c.ReadInto(funcGetValue, item[c.ID]);

        // When scope contains both named properties and the object has a value for the second, the
        // second's Anchor is set onto the first; otherwise the first keeps what the bindings gave
        // it.
        if (scope.Contains(StringTableLoader.GetString(54704)) && scope.Contains(StringTableLoader.GetString(54715)) && item.HasPropertyValue(StringTableLoader.GetString(54715)))
            item.Property<Mutable>(StringTableLoader.GetString(54704)).SetAnchor(item.Property<Mutable>(StringTableLoader.GetString(54715)).Anchor);                        
    }
}
