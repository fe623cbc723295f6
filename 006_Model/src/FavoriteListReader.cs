/*
 * Runs a permission-checked, non-paged query for favorite lists and streams the rows back as
 * objects. SetSecurity must be called first, for example through the constructor callback. Read
 * builds and executes the SQL, stores the field bindings, schema and scope, and keeps the open
 * data reader. Enumeration consumes that reader, building each object through the base class and
 * counting rows for the next page key, while LastErrorCode records the outcome of the last Read.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Clause = Valraria.Model.Query.Clause;

internal class FavoriteListReader
    : FavoriteListAccessBase
    , IFavoriteListSearcher
{
    protected Int32 RowsRead;
    protected SqlDataReader Reader;

    public ErrorCode LastErrorCode { get; protected set; }

	/// <summary>
	/// The optional callback runs after base setup and after LastErrorCode is set, so the caller
	/// can configure the reader, such as by calling SetSecurity, before it is returned.
	/// </summary>
	internal FavoriteListReader(IAccessContext c, Action<IFavoriteListSearcher> d = null)
		: base(c)
	{
		LastErrorCode = ErrorCode.Unknown2;
		d?.Invoke(this);
	}

    public Boolean ReadWithOptionValue(FavoriteListSchema c, IScope d, Clause e, Int32 f)
		=> this.Read(c, d, e, new ReadOption(f));

    public Boolean Read(FavoriteListSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;

        // CanRead is false while SecurityHandler is null, so a reader never given a security
        // context gets AccessDenied on every call.
        if (!this.CanRead())
        {
            LastErrorCode = ErrorCode.AccessDenied;
            return false;
        }

        // Paged reads are rejected with a Developer error rather than being silently run unpaged.
        if (options.HasPaging)
        {
            LastErrorCode = ErrorCode.Developer;
            return false;
        }

        using (var cmd = Connection.CreateCommand())
        {
            var sb = new StringBuilder(1024);
            var q1 = new FavoriteListTable(Context, cmd, StringTableLoader.GetString(150121));

            q1.ApplyReadOption(options, scope);
            // Bindings are stored on the instance so CreateFromRecord can apply them to each row
            // during enumeration.
            FieldBindings = q1.BuildMultiValueProperties(schema, scope);

            var sWhere = q1.ToSqlWithOption(q, options);
            var sGroup = q1.BuildGroupByList(schema, options);
            var sOrder = q1.BuildOrderByClause(schema, options);

            q1.AppendSelectWithOptions(sb, options);
            q1.AppendSelectList(sb, StringTableLoader.GetString(150134) + q1.ClauseContext.Alias, false);
            q1.AppendBlock2(sb, sWhere);
            q1.AppendClause(sb, sGroup);
            q1.AppendBlock(sb, sOrder);

            cmd.CommandText = sb.ToString();
            // Any earlier reader is disposed before being replaced, so repeated Read calls on one
            // instance don't leave readers open.
            if (this.Reader != null)
                this.Reader.Dispose();
            this.Reader = cmd.ExecuteReader();
        }

        // Schema and Scope are overwritten only after the command has executed; on an early return
        // the previous values stay.
        Schema = schema;
        Scope = scope;

        RowsRead = 0;

        LastErrorCode = ErrorCode.Ok;
        // Returns whether any row came back, while Ok is set even when the result is empty.
        return Reader.HasRows;
    }

    public override Boolean IsPagingSupported()
		=> SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));

	public override String GetNextPageKey(ReadOption options)
		=> GetPageKey(options, RowsRead);

	public IEnumerator<IFavoriteListObject> GetEnumerator()
    {
        // The data reader only moves forward, so a second enumeration after the rows are consumed
        // yields nothing; RowsRead counts across the whole pass and feeds GetNextPageKey.
        if (Reader != null) while (Reader.Read())
        {
            ++RowsRead;

            var item = this.CreateFromRecord(Reader);
            // Only when the scope includes this property is the row's SecStatusField updated from
            // the security handler and its property scope.
            if (Scope.Contains(StringTableLoader.GetString(32052)))
				item.Property<SecStatusField>(StringTableLoader.GetString(32052))
					.Update(SecurityHandler, Scope.GetPropertyScope(StringTableLoader.GetString(32052)));
			yield return item;
        }
        yield break;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		=> this.GetEnumerator();

    private Boolean CanRead()
	{
		return SecurityHandler == null
			? false
			: SecurityHandler.CanRead();
	}

	protected override void Dispose(Boolean disposing)
    {
        if (disposing)
        {
            if (Reader != null)
                Reader.Dispose();
        }

        base.Dispose(disposing);
    }
}
