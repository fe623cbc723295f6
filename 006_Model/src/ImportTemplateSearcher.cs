/*
 * Runs a search for import-template records and streams the results as objects. Read builds a
 * SELECT with where and order-by clauses, opens a SqlDataReader held in Reader, and records the
 * schema, scope and column bindings. Enumeration then pulls rows lazily from that reader, so Read
 * must come before enumerating, and each Read's results can be walked only once. LastErrorCode is
 * Unknown during a read and Ok after it succeeds. Dispose closes the reader.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

internal class ImportTemplateSearcher : AccessBase, IImportTemplateSearcher, IEnumerable<IImportTemplateObject>
{
	public ErrorCode LastErrorCode { get; protected set; }

	protected SqlDataReader Reader;
	protected List<SecureRecordBase.ColumnBinding> Columns;
	protected ImportTemplateSchema Schema;
	protected IScope Scope;

	public ImportTemplateSearcher(IAccessContext context, Action<IImportTemplateSearcher> init = null) : base(context)
	{
		// Set before init runs, so the callback sees this value and may configure the searcher
		// further.
		LastErrorCode = ErrorCode.Unknown2;

		if (init != null)
		{
			init(this);
		}
	}

	public bool Read(ImportTemplateSchema schema, IScope scope, Valraria.Model.Query.Clause q, Valraria.Model.Access.ReadOption option)
	{
		LastErrorCode = ErrorCode.Unknown;

		using (var command = Connection.CreateCommand())
		{
			var sqlStat = new StringBuilder(1024);

			var query = new SqlImportTemplateQuery(Context, command, StringTableLoader.GetString(181458));
			query.SearchMode = true;

			Columns = query.BuildMultiValueProperties(schema, scope);
			var whereClause = query.ToSql(q);
			var searchOption = query.BuildOrderByClause(schema, option);

			query.AppendSelect(sqlStat);
			query.AppendTableHeader(sqlStat);
			query.AppendBlock2(sqlStat, whereClause);
			query.AppendBlock(sqlStat, searchOption);

			command.CommandText = sqlStat.ToString();

			// Closes the reader from an earlier Read so that repeated searches on one instance do
			// not leave readers open.
			if (Reader != null)
				Reader.Dispose();
			Reader = command.ExecuteReader();
		}

		Schema = schema;
		Scope = scope;
		LastErrorCode = ErrorCode.Ok;

		// True when at least one row matched.
		return Reader.HasRows;
	}

		#region SecurityCriteria
		public void SetSecurity(ISecContext ctx)
	{
	}
	#endregion

	private object ReadValue(int id)
	{
		return Reader[id];
	}

	#region IEnumerable
	/// <summary>
	/// Each step advances the shared reader and builds a new object for that row. A second
	/// enumeration continues from the reader's position and yields nothing once it is exhausted.
	/// </summary>
	public IEnumerator<IImportTemplateObject> GetEnumerator()
	{
		while (Reader.Read())
		{
			IImportTemplateObject obj = Schema.CreateObject<ImportTemplateObject>();
			foreach (var op in Columns)
				op.ReadInto(ReadValue, obj[op.ID]);

			yield return obj;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}

	/// <summary>
	/// The reader is disposed only on an explicit Dispose, not during finalization, following the
	/// standard dispose pattern.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (Reader != null)
				Reader.Dispose();
		}

		base.Dispose(disposing);
	}
	#endregion

}
