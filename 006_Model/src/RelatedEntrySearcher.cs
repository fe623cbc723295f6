/*
 * Runs a search and exposes the matching rows as a lazily read sequence of related-entry objects.
 * Read builds the SQL with an ActivityFieldQuery in search mode and keeps the column bindings it
 * projects. It opens a SqlDataReader and stores schema and scope in fields. Enumeration then pulls
 * rows from that shared reader. So Read must come before enumeration, and each new Read replaces
 * the previous reader. Dispose closes the last reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

	internal class RelatedEntrySearcher : AccessBase , IRelatedEntrySearcher 
	{

		#region IRelatedEntrySearcher Members

		/// <summary>
		/// Advances the shared reader itself, so a second enumeration continues from where the
		/// first stopped instead of restarting.
		/// </summary>
		public IEnumerator<IRelatedEntryObject> GetEnumerator()
		{
			while (this.reader.Read())
			{
				yield return this.ReadObject(this.reader);
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// With a null scope, the object is returned without any column values read into it.
		/// Otherwise each binding pulls columns by ordinal through valueGetter into the entry field
		/// with its ID.
		/// </summary>
		protected IRelatedEntryObject ReadObject(IDataRecord record)
		{
			IRelatedEntryObject entry = this.schema.CreateObject<RelatedEntryObject>();
			if (this.scope != null)
			{
				Func<int, object> valueGetter = new Func<int, object>(delegate(int c)
					{
						return record[c];
					});
				foreach (SecureRecordBase.ColumnBinding binding in this.projectedFields)
				{
					binding.ReadInto(valueGetter, entry[binding.ID]);
				}
			}
			
			return entry;
		}

		#endregion

		#region Properties

		public ErrorCode LastErrorCode
		{
			get
			{
				return this.errorCode;
			}
			
			protected set
			{
				this.errorCode = value;
			}
			
		}
		
		#endregion

		#region Constructors

#pragma warning disable 109
		/// <summary>
		/// After base setup, d receives the new searcher so the caller can configure it.
		/// </summary>
		internal RelatedEntrySearcher(IAccessContext c, Action<IRelatedEntrySearcher> d = null) : 
				base(c)
		{
			this.LastErrorCode = ErrorCode.Unknown2;
			if (d != null)
			{
				d(this);
			}
			
		}
		#pragma warning restore 109

		#endregion

		#region Public Methods

		public bool Read(RelatedEntrySchema schema, IScope scope, Clause q, ReadOption options)
		{
			this.LastErrorCode = ErrorCode.Unknown;
			using (SqlCommand command = this.Connection.CreateCommand())
			{
				StringBuilder sql = new StringBuilder(1024);
				ActivityFieldQuery query = new ActivityFieldQuery(this.Context, command) { SearchMode = true };
				// Bindings are fixed here and later tell ReadObject which columns go to which
				// fields.
				this.projectedFields = query.BuildMultiValueProperties(schema, scope);
				string condition = query.ToSqlWithOption(q, options);
				string orderBy = query.BuildOrderByClause(schema, options);
				query.AppendSelect(sql);
				query.AppendTableHeader(sql);
				query.AppendBlock2(sql, condition);
				query.AppendBlock(sql, orderBy);
				command.CommandText = sql.ToString();
				// The earlier reader is disposed first, because a SqlConnection without MARS
				// allows only one open reader.
				if (this.reader != null)
					this.reader.Dispose();
				// The reader outlives the command's using block and is closed by the next Read or in Dispose.
				this.reader = command.ExecuteReader();
			}
			this.schema = schema;
			this.scope = scope;
			this.LastErrorCode = ErrorCode.Ok;
			// True when at least one row matched; it is not a count.
			return this.reader.HasRows;
		}

		public void SetSecurity(ISecContext ctx)
		{
		}

		#endregion

		#region Protected Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.reader != null)
				{
					this.reader.Dispose();
				}
				
			}
			
			base.Dispose(disposing);
		}
		
		#endregion

		#region Class Data

		private ErrorCode errorCode;
		protected RelatedEntrySchema schema;
		protected IScope scope;
		/// <summary>
		/// Column bindings from the last Read, consumed by ReadObject.
		/// </summary>
		protected List<SecureRecordBase.ColumnBinding> projectedFields;
		protected SqlDataReader reader;
		#endregion
	}
