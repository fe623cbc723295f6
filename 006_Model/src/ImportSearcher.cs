/*
 * Runs an import search and streams its results. Read builds a select with a where clause from the
 * given Clause and an order from the ReadOption. It keeps the open reader, schema, scope and
 * column bindings on the instance. Enumeration then turns rows into objects lazily, so Read must
 * come before enumerating, and Dispose closes the reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class ImportSearcher : AccessBase, IImportSearcher
{
    private ErrorCode _lastErrorCode;

    /// <summary>
    /// Unknown2 after construction, Unknown while Read runs and Ok once it finishes, so a Read that
    /// throws leaves Unknown.
    /// </summary>
    public ErrorCode LastErrorCode
    {
        get { return this._lastErrorCode; }
        protected set { this._lastErrorCode = value; }
    }

    protected SqlDataReader Reader;

    protected List<SecureRecordBase.ColumnBinding> Columns;

    protected ImportSchema Schema;

    protected IScope Scope;

    public ImportSearcher(IAccessContext c, Action<IImportSearcher> d = null) : base(c)
    {
        this.LastErrorCode = ErrorCode.Unknown2;
        if (d != null)
        {
            // The optional callback receives the instance after the error code has been set.
            d(this);
        }
    }

    public bool Read(ImportSchema schema, IScope scope, Clause q, ReadOption option)
    {
        this.LastErrorCode = ErrorCode.Unknown;
        using (SqlCommand cmd = this.Connection.CreateCommand())
        {

            StringBuilder csb = new StringBuilder(1024);
            ImportTable param = new ImportTable(base.Context, cmd, StringTableLoader.GetString(194987));
            param.SearchMode = true;
            this.Columns = param.BuildMultiValueProperties(schema, scope);
            string whereClause = param.ToSql(q);
            string sortClause = param.BuildOrderByClause(schema, option);
            param.AppendSelect(csb);
            param.AppendTableHeader(csb);

            param.AppendBlock2(csb, whereClause);

            param.AppendBlock(csb, sortClause);
            cmd.CommandText = csb.ToString();

            // Any reader from an earlier Read is disposed first, since each Read replaces the
            // previous result set.
            if (null != this.Reader)
                this.Reader.Dispose();
            this.Reader = cmd.ExecuteReader();
        }
        this.Schema = schema;
        this.Scope = scope;
        this.LastErrorCode = ErrorCode.Ok;

        // HasRows reports whether the query matched; no row has been consumed yet, so enumeration
        // starts at the first row.
        return this.Reader.HasRows;
    }

    public void SetSecurity(ISecContext ctx)
    {

    }

    /// <summary>
    /// Rows are read on demand from the shared forward-only reader, so a second enumeration
    /// continues where the first stopped and yields nothing once the reader is exhausted.
    /// </summary>
    public IEnumerator<IImportObject> GetEnumerator()
    {
        while (this.Reader.Read())
        {
            ImportObject obj = this.Schema.CreateObject<ImportObject>();
            foreach (SecureRecordBase.ColumnBinding f in this.Columns)
            {
                // The lambda reads the reader's current row, so each binding must be applied
                // before the next Read call advances it.
                f.ReadInto((i) => { return this.Reader[i]; }, obj[f.ID]);
            }
            yield return obj;
        }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (null != this.Reader)
            {
                this.Reader.Dispose();
            }
        }

        base.Dispose(disposing);
    }
}
