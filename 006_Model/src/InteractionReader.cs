using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// Represents a collection of records returned from an interaction database query.
/// </summary>
class InteractionReader : InteractionBuilderBase, IInteractionSearcher
{

	/// <summary>
	///   The error code returned from the operation.</summary>
	ErrorCode _lastErrorCode;

	/// <summary>
	///   The number of items visited since the query was executed.</summary>
	protected int pageIndex;

	/// <summary>
	///   The reader holding the results of the executed query.</summary>
	protected SqlDataReader Reader;

	/// <summary>
	///   The error code returned from the operation.</summary>
	public ErrorCode LastErrorCode
	{
		get { return _lastErrorCode; }
		protected set { _lastErrorCode = value; }
	}

	/// <summary>
	///   Initialize a new instance of the interaction reader.</summary>
	///<param name="c">
	///   The information required to establish a connection to any data source.</param>
	///<param name="d">
	///   Initialization routine for the reader.</param>
	public InteractionReader(IAccessContext c, Action<IInteractionSearcher> d) : base(c)

	{
		LastErrorCode = ErrorCode.Unknown2;
		d?.Invoke(this);
	}


	/// <summary>
	/// Open the connection to the database server and run the given query to retrieve all records matching the given criteria from the database.
	/// </summary>
	/// <param name="schema">The definition of the object this data describes.</param>
	/// <param name="scope">The parameters used to identify the managing scope.</param>
	/// <param name="q">The filter expression used for the record lookup query.</param>
	/// <param name="options">Options for reading the data.</param>
	/// <returns>True if records are found and are ready to be iterated.</returns>
	public bool Read(InteractionSchema schema, IScope scope, Valraria.Model.Query.Clause q, ReadOption options)
	{
		// Reset here so that an exception thrown while building or running the query leaves the
		// code at something other than Ok.
		LastErrorCode = ErrorCode.Unknown;
		// A second call replaces any reader still open from an earlier read.
		if (Reader != null)
		{
			Reader.Dispose();
		}

		using (var command = Connection.CreateCommand())
		{
			int offset = 0;
			string queryFilter;
			string queryGroupBy;
			string queryOrder;
			var builder = new System.Text.StringBuilder(1024);
			var commandBuilder = new SqlSchemaMapper(Context, command, StringTableLoader.GetString(17150));

			commandBuilder.ApplyReadOption(options, scope);
			commandBuilder.OnBeforeBuild(false);
			Columns = commandBuilder.BuildMultiValueProperties(schema, scope);
			queryFilter = commandBuilder.ToSqlWithOption(q, options);
			queryGroupBy = commandBuilder.BuildGroupByList(schema, options);
			commandBuilder.AppendSelectWithOptions(builder, options);


			// The filter, group-by and order clauses refer to the table through this alias, so the
			// FROM part must use the same alias the mapper generated.
			builder.AppendFormat(StringTableLoader.GetString(42553), commandBuilder.ClauseContext.Alias);
			builder.AppendLine();

			commandBuilder.AppendBlock2(builder, queryFilter);
			commandBuilder.AppendClause(builder, queryGroupBy);

			ReadOption readOptions = new ReadOption(options);
			// When the caller has not sorted on this field, a fixed sort entry is appended to a
			// copy of the options; the caller's options are left unchanged.
			if (!options.HasSortOrderField(StringTableLoader.GetString(16879)))
			{
				readOptions.SortOrder.Add(new ReadOption.FieldSortOrder(StringTableLoader.GetString(16533), StringTableLoader.GetString(89514)));
			}

			queryOrder = commandBuilder.BuildOrderByClause(schema, readOptions);

			// The offset is always 0 here, so each call reads from the start, limited by the page
			// size.
			commandBuilder.AppendIndentedLine(builder, queryOrder, options.PageSize, offset);
			command.CommandText = builder.ToString();
			// Prepare the data reader
			Reader = command.ExecuteReader();
		}
		Schema = schema;
		Scope = scope;
		// Counting restarts for the new result set, and GetNextPageKey uses this count.
		pageIndex = 0;

		LastErrorCode = ErrorCode.Ok;
		return Reader.HasRows;
	}


	#region Searcher members

	/// <summary>
	/// Tests whether the server supports the paging used for reading.
	/// </summary>
	public override bool IsPagingSupported()
	{
		return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
	}

	public override string GetNextPageKey(ReadOption options)
	{
		return GetPageKey(options, pageIndex);
	}

	/// <summary>
	/// Get the enumerator used to visit the result retrieved from the previously executed query.
	/// </summary>
	/// <returns>Enumerator instance.</returns>
	public IEnumerator<IInteractionObject> GetEnumerator()
	{
		var collector = new RecordList();
		if (Reader != null)
		{
			// Rows of one appointment arrive one after another and are merged into the buffer
			// until a row with a different key ends the group.
			while (Reader.Read())
			{
				// A false result means this row starts a new item and was not stored. The buffered
				// group is built first, then this row is read into the cleared buffer, because the
				// reader has already moved past it.
				if (!collector.ReadRow(Reader))
				{
					InteractionObject o = null;
					try
					{
						// A failure to build one item skips only that item, and enumeration
						// carries on.
						o = BuildObject(collector);
					}
					catch (Exception)
					{
						o = null;
					}
					if (o != null)
					{
						yield return o;
					}

					// Every group counts towards the page position, including groups withheld for
					// access or failure.
					++pageIndex;

					collector.Clear();
					// Begin a new reading session and let the first record of this session populate the buffer.
					collector.ReadRow(Reader);
				}
			}
		}

		// The last group has no following row to end it, so it is flushed here.
		if (collector.HasValue)
		{
			InteractionObject o = null;
			try
			{
				o = BuildObject(collector);
			}
			catch (Exception)
			{
				o = null;
			}
			if (o != null)
			{
				yield return o;
			}
			++pageIndex;
		}
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	#endregion Searcher members

	#region IDisposable override

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			
			if (Reader != null)
			{
				// Close reader when we're done
				Reader.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	#endregion IDisposable override
}
