/*
 * Keeps one campaign document as a single table row plus a linked MachineRecord of descriptor
 * records, and moves field values between document objects, that row and SQL Server. BindScope
 * builds FieldBindings from a scope, and CopyFromDocument and ProjectDocument then write values
 * into the row or read them out through those bindings. LoadRecord selects the row by key and then
 * loads descriptor records for the id range stored in it. SaveRecord either inserts the row, after
 * folding in any uploaded binary, or updates only the columns that differ from an earlier copy.
 * The table handler behind Crud is built lazily from Creator, so Creator must be set before any
 * member that touches Crud.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;

internal class CampaignDocument : AccessFilter, ISecDescriptor2Lvl
{
	private DocumentSchema schema;
	private DocumentKey key;

	protected DocumentTable.DocumentRow row;
	private Func<DocumentTable> creator;
	internal DocumentTable crudHandler;
	public MachineRecord DataDescriptor;
	/// <summary>
	/// Id range read from the row by LoadRecord or allocated by LoadKeys; both hand it to
	/// DataDescriptor.
	/// </summary>
	protected long RangeStart;
	protected long RangeEnd;
	/// <summary>
	/// Set only by CopyFromDocument, and only when all three source properties have values;
	/// HasBinaryData depends on BinaryFileName alone.
	/// </summary>
	protected string FilePath;
	protected string BinaryFileName;

	public DocumentSchema Schema
	{
		get
		{
			return schema;
		}
		protected set
		{
			schema = value;
		}
	}

	public DocumentKey Key
	{
		get
		{
			return key;
		}
		protected set
		{
			key = value;
		}
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException on a repeated key, so binding a field that is
	/// already in the map fails.
	/// </summary>
	protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> FieldBindings = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(64);

	public CampaignDocument(IAccessContext c, DocumentSchema d)
	: base(c)
	{
		Schema = d;
		// The key object comes from a named schema property; LoadKeys later replaces it with one
		// built from a different property.
		Key = d[StringTableLoader.GetString(16879)].CreateObject<DocumentKey>();
		DataDescriptor = new MachineRecord(c);
	}

	/// <summary>
	/// The row is cloned into the target only when this document has one; otherwise the target
	/// keeps its own row, while descriptor data is merged either way.
	/// </summary>
	public override void MergeInto(AccessFilter c)
	{
		var d = c as CampaignDocument;
		if (HasData)
		{
			d.row = row.Clone();
		}
		DataDescriptor.MergeInto(d.DataDescriptor);
	}

	/// <summary>
	/// Touching Crud here creates the table handler through Creator if it does not exist yet.
	/// </summary>
	public override void Clear()
	{
		var d = Crud;
		d.Clear();
		DataDescriptor.Clear();
		Key.Clear();
	}

	/// <summary>
	/// EnsureRecord runs first so the getters and setters bound below always have a row to index.
	/// </summary>
	public void BindScope(IScope c)
	{
		EnsureRecord();
		foreach (string g in c.GetScope())
		{
			// Skips the scope entry with the same name LoadKeys uses to build the Key, names the
			// schema does not know, and fields for which no accessor can be made.
			if (ModelHelpers.SysString.Equal(g, StringTableLoader.GetString(16533)) == false)
			{
				var i = Schema[g];
				if (i != null)
				{
					var j = CreateFieldAccessor(i, c.GetPropertyScope(g));
					if (j != null)
					{
						FieldBindings.Add(i, j);
					}
				}
			}
		}
	}

	public bool LoadRecord(SqlConnection c, SqlTransaction d, DocumentKey e, ReadOption f)
	{
		// With no row yet, no select runs, and RangeStart and RangeEnd keep whatever values they
		// already hold for the descriptor load below.
		if (HasData)
		{
			using (var h = new SqlCommand("", c, d))
			{
				var i = Crud;
				i.UseCommand(h);
				var k = Crud.FindOrAddField(StringTableLoader.GetString(87463));
				// The where clause compares the key column with a parameter that carries e.Id, so
				// no id text is put into the SQL itself.
				var l = string.Format(StringTableLoader.GetString(87471), k.Name, Crud.AddFieldParameter(k, e.Id, null));
				var m = new StringBuilder(1024);
				Crud.AppendSelectWithOptions(m, f);
				Crud.AppendTableHeader(m);
				Crud.AppendBlock2(m, l);
				h.CommandText = m.ToString();
				var n = false;
				using (var o = h.ExecuteReader())
				{
					if (o.HasRows && o.Read())
					{
						// GetValues fills the row array in the reader's column order, after which
						// the range bounds are read back out of it by field ordinal.
						o.GetValues((object[])row);
						RangeStart = SecureRecordBase.DataColumn.ToInt64Value(row[Crud.FindFieldByName(StringTableLoader.GetString(33732), true).Ordinal], null);
						RangeEnd = SecureRecordBase.DataColumn.ToInt64Value(row[Crud.FindFieldByName(StringTableLoader.GetString(33748), true).Ordinal], null);
						n = true;
					}
				}
				// A missing row returns false before Key is touched, so the key of a failed load
				// stays unchanged.
				if (n == false)
				{
					return false;
				}
			}
		}
		if (DataDescriptor.HasData && DataDescriptor.LoadRecords(c, d, RangeStart, RangeEnd) == false)
		{
			return false;
		}
		// Key is assigned only after both the row and the descriptor records loaded.
		Key.Assign(e);
		return true;
	}

	public void SaveRecord(SqlTransaction c, CampaignDocument dj, bool diy = false)
	{
		// Set to true when the descriptor reports saved changes; this decides whether the row
		// update below runs.
		var g = false;
		// A null dj means the row is new and gets inserted; otherwise dj is the earlier state that
		// changes are compared against.
		if (dj == null)
		{
			if (HasBinaryData)
			{
				// Runs before the insert so the binary content and size columns filled by
				// WriteBinary are part of the inserted row.
				SaveBinary(c, diy);
			}
			using (var h = new SqlCommand("", c.Connection, c))
			{
				var columns = new List<SecureRecordBase.DataColumn>();
				var j = new StringBuilder(1024);
				Crud.UseCommand(h);
				columns.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));
				Crud.AppendColumnsAndValues(j, (object[])row, columns);
				h.CommandText = j.ToString();
				// Only the side effect of the statement is used; the scalar is converted and
				// discarded.
				Convert.ToInt32(h.ExecuteScalar());
			}
		}
		if (DataDescriptor.HasData)
		{
			g |= DataDescriptor.SaveChanges(c, dj == null ? null : dj.DataDescriptor);
		}
		if (dj == null)
		{
			return;
		}
		if (g == false)
		{
			// The rows are compared only when the descriptor reported no change.
			g = !row.Equals(dj.row);
		}
		if (g)
		{
			using (var j = new SqlCommand("", c.Connection, c))
			{
				var sca = new StringBuilder(1024);
				Crud.UseCommand(j);
				var scc = Crud.FindOrAddField(StringTableLoader.GetString(87463));
				var scd = string.Format(StringTableLoader.GetString(87471), scc.Name, Crud.AddFieldParameter(scc, Key.Id, null));
				// When no column differs, no update statement is built or run.
				if (Crud.TryAppendChangedColumns(sca, (object[])row, (object[])dj.row, null))
				{
					Crud.AppendTableHeader(sca);
					Crud.AppendBlock2(sca, scd);
					j.CommandText = sca.ToString();
					j.ExecuteNonQuery();
				}
			}
		}
	}

	public void CompleteSave(SqlTransaction c)
	{
	}

	public void LoadKeys(SqlTransaction c)
	{
		// Reserves a block of five ids; the start and end are written into the row and passed on
		// to DataDescriptor.
		AccessBase.AllocateDefaultIdRange(c, 5, out RangeStart, out RangeEnd);
		// Convert.ToUInt32 throws OverflowException for a RangeEnd below zero or above
		// uint.MaxValue, and Convert.ToInt32 throws if the stamped result passes int.MaxValue.
		var i = Convert.ToInt32(AccessBase.MakeTimestampWithSuffix(Convert.ToUInt32(RangeEnd)));
		SecureRecordBase.DataColumn.SetLongColumn(RangeStart, Crud.FindOrAddField(StringTableLoader.GetString(33732)), (j, v) => row[j] = v);
		SecureRecordBase.DataColumn.SetLongColumn(RangeEnd, Crud.FindOrAddField(StringTableLoader.GetString(33748)), (j, v) => row[j] = v);
		SecureRecordBase.DataColumn.SetIntColumn(i, Crud.FindOrAddField(StringTableLoader.GetString(47860)), (j, v) => row[j] = v);
		// The new key is built from a schema property and given the same int that was stored in
		// the row.
		Key = Schema[StringTableLoader.GetString(16533)].CreateObject<DocumentKey>();
		Key.Assign(i);
		DataDescriptor.SetMachineAndSeqNumber(RangeStart, RangeEnd);
	}

	/// <summary>
	/// Writes the same four columns that WriteBinary later fills with size, type code and
	/// extension, so calling it after SaveBinary would reset them to zero and empty.
	/// </summary>
	public void StampAuditFields(SqlTransaction c)
	{
		LoadKeys(c);
		SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)Schema[StringTableLoader.GetString(53437)]).DateTimeContext.Now, Crud.FindOrAddField(StringTableLoader.GetString(34478)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetStringColumn(Crud.Context.CurrentUserId, Crud.FindOrAddField(StringTableLoader.GetString(33485)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(47854)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(47823)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(87083)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(47824)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(36259)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(18395)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(47833)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(36174)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetStringColumn(string.Empty, Crud.FindOrAddField(StringTableLoader.GetString(34398)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(43934)), (i, v) => row[i] = v);
		SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(34389)), (i, v) => row[i] = v);
	}

	/// <summary>
	/// One of the three skipped fields is also the second part of FilePath below; when any of the
	/// three path properties is empty, FilePath and BinaryFileName keep their earlier values.
	/// </summary>
	public void CopyFromDocument(IDocumentObject c)
	{
		foreach (var g in FieldBindings)
		{
			if (g.Key.Code.Any(new[] { StringTableLoader.GetString(53334), StringTableLoader.GetString(16571), StringTableLoader.GetString(53339) }))
			{
				continue;
			}
			g.Value.WriteValue(c.Property2(g.Key.Code.ID));
		}
		if (((IMultiValue)c).Property<StringValue>(StringTableLoader.GetString(53362)).HasValue && ((IMultiValue)c).Property<StringValue>(StringTableLoader.GetString(17891)).HasValue && ((IMultiValue)c).Property<StringValue>(StringTableLoader.GetString(53334)).HasValue)
		{
			FilePath = ((IMultiValue)c).Property<StringValue>(StringTableLoader.GetString(17891)).Value + ((IMultiValue)c).Property<StringValue>(StringTableLoader.GetString(53334)).Value;
			BinaryFileName = ((IMultiValue)c).Property<StringValue>(StringTableLoader.GetString(53362)).Value;
		}
	}

	public IDocumentObject ProjectDocument(IDocumentObject c, IScope d, ReadOption e)
	{
		var f = Schema.CreateObject<IDocumentObject>();
		foreach (var j in FieldBindings)
		{
			var l = j.Key;
			var n = j.Value;
			if (n == null)
			{
				continue;
			}
			var o = l.CreateObject<IValue>();
			// The key field is copied from the source object c rather than read from the row.
			if (l.Code.Any(new[] { StringTableLoader.GetString(16533) }))
			{
				c.Property2(l.Code.ID).CopyTo(o);
			}
			else
			{
				n.ReadValue(o);
			}
			// The value lands in the new object under the accessor's ID, not the schema field's.
			o.CopyTo(f.Property2(n.ID));
		}
		return f;
	}

	public bool HasData
	{
		get
		{
			return row != null;
		}
	}

	public bool HasBinaryData
	{
		get
		{
			return string.IsNullOrEmpty(BinaryFileName) == false;
		}
	}

	internal void EnsureRecord()
	{
		if (row == null)
		{
			row = new DocumentTable.DocumentRow();
		}
	}

	public Func<DocumentTable> Creator
	{
		get
		{
			return creator;
		}
		set
		{
			creator = value;
		}
	}

	/// <summary>
	/// The first access calls Creator and caches the result; calling a null Creator throws
	/// NullReferenceException.
	/// </summary>
	internal DocumentTable Crud
	{
		get
		{
			var c = crudHandler;
			if (c == null)
			{
				c = Creator.Invoke();
				crudHandler = c;
			}
			return crudHandler;
		}
	}

	internal SecureRecordBase.ColumnBinding CreateFieldAccessor(MxFieldSchema c, IScope d)
	{
		// Fields with this code are stored through DataDescriptor instead of the main row.
		if (c.Code.Any(new[] { StringTableLoader.GetString(18395) }))
		{
			return CreateStringAccessor((StringSchema)c, d);
		}
		return CreateBoundAccessor(c, d);
	}

	internal SecureRecordBase.ColumnBinding CreateBoundAccessor(MxFieldSchema c, IScope d)
	{
		// ResolveFieldType may return null, and BindScope then leaves that field unbound.
		var f = Crud.ResolveFieldType(c, d);
		if (f != null)
		{
			f.Getter = GetValue;
			f.Setter = SetValue;
		}
		return f;
	}

	/// <summary>
	/// Both accessors index the row directly and need EnsureRecord or a load to have created it.
	/// </summary>
	internal object GetValue(int c)
	{
		return row[c];
	}

	internal void SetValue(int c, object d)
	{
		row[c] = d;
	}

	protected MemoryStream LoadBinary(SqlTransaction c, string d)
	{
		MemoryStream e = null;
		using (var f = new SqlCommand("", c.Connection, c))
		{
			f.CommandText = StringTableLoader.GetString(87102);
			// A CommandTimeout of 0 lets the statement wait with no time limit.
			f.CommandTimeout = 0;
			f.Parameters.AddWithValue(StringTableLoader.GetString(84867), d);
			var i = f.ExecuteScalar();
			// A null scalar raises MxException, so a missing binary fails the whole save.
			if (i != null)
			{
				e = new MemoryStream((byte[])i);
			}
			else
			{
				throw new MxException(StringTableLoader.GetString(48953));
			}
		}
		return e;
	}

	protected void ClearBinary(SqlTransaction c, string d)
	{
		using (var e = new SqlCommand("", c.Connection, c))
		{
			var f = StringTableLoader.GetString(84879);
			e.CommandText = f;
			e.CommandTimeout = 0;
			// The parameter value is taken from BinaryFileName.
			e.Parameters.AddWithValue(StringTableLoader.GetString(84867), BinaryFileName);
			e.ExecuteNonQuery();
		}
	}

	protected void WriteBinary(string c, MemoryStream d)
	{
		var e = (int)d.Length;
		// An empty stream returns early and leaves TextCol as it was, which SaveBinary relies on
		// to skip ClearBinary.
		if (e <= 0)
		{
			return;
		}
		var f = FilePath.LastIndexOf(StringTableLoader.GetString(29405));
		// The path needs at least three characters, a separator after the first character and at
		// least one character after the separator; for a path of four characters with the
		// separator at index 2, g holds the last two characters, separator included.
		if (FilePath.Length < 3 || f < 1 || FilePath.Length - f <= 1)
		{
			return;
		}
		var g = FilePath.Substring(f, FilePath.Length - f);
		if (ModelHelpers.SysString.Equals(g, StringTableLoader.GetString(84821)))
		{
			return;
		}
		// Default type code, replaced by the row's table id or OLE type first and by the extension
		// only after that.
		var k = 7;
		if (4 == SecureRecordBase.DataColumn.ToInt32Value(row.TableId, null) || object.Equals(row.OleDocType, StringTableLoader.GetString(84818)))
		{
			k = 9;
		}
		else if (ModelHelpers.SysString.Equals(g, StringTableLoader.GetString(84848)))
		{
			k = 3;
		}
		// ToArray always returns a new array, so a completed write always replaces the TextCol
		// reference.
		row.TextCol = d.ToArray();
		SecureRecordBase.DataColumn.SetIntColumn(e, Crud.FindOrAddField(StringTableLoader.GetString(47824)), (j, v) => row[j] = v);
		SecureRecordBase.DataColumn.SetIntColumn(0, Crud.FindOrAddField(StringTableLoader.GetString(47854)), (j, v) => row[j] = v);
		SecureRecordBase.DataColumn.SetIntColumn(k, Crud.FindOrAddField(StringTableLoader.GetString(47823)), (j, v) => row[j] = v);
		SecureRecordBase.DataColumn.SetStringColumn(g, Crud.FindOrAddField(StringTableLoader.GetString(47833)), (j, v) => row[j] = v);
	}

	public bool SaveBinary(SqlTransaction c, bool clearBinary)
	{
		var data = LoadBinary(c, BinaryFileName);
		if (data != null)
		{
			var previousContent = row.TextCol;
			WriteBinary(FilePath, data);
			// The reference check tells whether WriteBinary returned early; the stored binary is
			// cleared only after its content was copied into the row.
			if (clearBinary && object.ReferenceEquals(previousContent, row.TextCol) == false)
			{
				ClearBinary(c, BinaryFileName);
			}
		}
		// Always returns true; failures surface as exceptions from LoadBinary or the commands.
		return true;
	}

	public Func<RecordLinkTable> DescriptionCreator
	{
		get
		{
			return DataDescriptor.Creator;
		}
		set
		{
			DataDescriptor.Creator = value;
		}
	}

	internal SecureRecordBase.ColumnBinding CreateStringAccessor(StringSchema c, IScope d)
	{
		DataDescriptor.AddField(c);
		// The accessor reads and writes through DataDescriptor at a column that Crud of
		// DataDescriptor finds or adds.
		return new SqlClauseBuilder.StringAccessor(c.Code.ID, DataDescriptor.Crud.GetOrAddField(StringTableLoader.GetString(52229), true)) { Getter = i => DataDescriptor.GetValue(i), Setter = (i, v) => DataDescriptor.SetValue(i, v) };
	}

	public string FullAccess
	{
		get
		{
			// A flag of 0 means public access; otherwise the owner id is used, or the public uid
			// when that id is not valid. ReadAccess follows the same steps with its own two
			// columns, and both need a row.
			var c = SecureRecordBase.DataColumn.ToInt32Value(row.Private, 0);
			if (c == 0)
			{
				return UidKey.Public.Uid;
			}
			var u = SecureRecordBase.DataColumn.ToStringOrDefault(row.OwnerId, null);
			if (UidKey.IsValid(u))
			{
				return u;
			}
			return UidKey.Public.Uid;
		}
	}

	public string ReadAccess
	{
		get
		{
			var c = SecureRecordBase.DataColumn.ToInt32Value(row.ReadPriv, 0);
			if (c == 0)
			{
				return UidKey.Public.Uid;
			}
			var u = SecureRecordBase.DataColumn.ToStringOrDefault(row.ReadOnlyId, null);
			if (UidKey.IsValid(u))
			{
				return u;
			}
			return UidKey.Public.Uid;
		}
	}
}
