/*
 * Holds one case as an in-memory row of column values (`values`) and a `UdfRecordSet` (`DcUdf`),
 * and moves it between SQL and case objects. `ApplyScope` creates `values` and binds schema fields
 * to columns. `TryRead` fills the row by key, and `BuildCaseObject` turns the bound columns into a
 * new case object that has passed the read checks. For writes, `PrepareInsert` stamps the keys,
 * the audit columns and the defaults into the row. `Save` then either inserts it or, given a
 * previous snapshot, updates only the columns that differ. `Crud` is built on first use from
 * `Creator`, so `Creator` must be set before any of these calls.
 */
using Valraria.Model;
using Valraria.Model.Access;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using FileNumber = Valraria.Model.Access.Sql.FileNumber;

class
	CaseRecord
	:
	AccessFilter
{
	public Valraria.Model.CaseSchema Schema { get; protected set; }
	public Valraria.Model.CaseKey Key { get; protected set; }

	/// <summary>
	/// Created on first access through the `Crud` property from `Creator`; do not read this field
	/// directly.
	/// </summary>
	protected EntryCreator crud;
	/// <summary>
	/// Stays null until `EnsureValues` runs. `HasData` and the insert/read paths key off that null
	/// check, and every column setter lambda writes into this row by index.
	/// </summary>
	protected EntryCreator.Row values;
	/// <summary>
	/// Filled by `ApplyScope`. `Clear` does not empty it, so the bindings stay valid while the same
	/// record is reused for row after row. Because it uses `Dictionary.Add`, binding the same field
	/// twice throws.
	/// </summary>
	protected Dictionary<Valraria.Model.MxFieldSchema, SecureRecordBase.ColumnBinding> fieldScopes = new Dictionary<Valraria.Model.MxFieldSchema, SecureRecordBase.ColumnBinding>(64);

	public
	CaseRecord(
		Valraria.Model.IAccessContext c,
		Valraria.Model.CaseSchema d
	)
		:
		base(c)
	{
		this.Schema = d;
		// The key object comes from the schema's `"Case"` field. `LoadKey` replaces it on insert
		// and `TryRead` assigns it on a successful read.
		this.Key = this.Schema["Case"].CreateObject<Valraria.Model.CaseKey>();
		this.DcUdf = new UdfRecordSet(c, d);
	}

	/// <summary>
	/// Resets row contents, UDF data and key but keeps the field bindings, so a caller can `Clear`
	/// and then `TryRead` the next case with the same scope.
	/// </summary>
	public override void Clear()
	{
		this.Crud.Clear();
		this.DcUdf.Clear();
		this.Key.Clear();
	}

	public
	override
	void
	MergeInto(
		AccessFilter c
	)
	{
		// The target must be a `CaseRecord`. The row is copied only when this record has one, so
		// the target keeps its own row otherwise.
		CaseRecord d = (c as CaseRecord);
		if (this.HasData)
		{
			d.values = this.values.Clone();
		}
		this.DcUdf.MergeInto(d.DcUdf);
	}

	#region Scope

	public
	void
	ApplyScope(
		Valraria.Model.IScope c
	)
	{
		// The row must exist before bindings are made, since each binding's getter and setter
		// index into it.
		this.EnsureValues();
		// In search mode every non-null schema field is bound. Otherwise only the names listed by
		// the scope are bound.
		if (this.Crud.SearchMode)
		{
			foreach (Valraria.Model.MxFieldSchema e in this.Schema)
			{
				if (e == null)
				{
					continue;
				}
				SecureRecordBase.ColumnBinding f = this.GetFieldScope(e, c.GetPropertyScope(e.Code.ID));
				if (f != null)
				{
					this.fieldScopes.Add(e, f);
				}
			}
		}
		else
		{
			// For a scope of `"Case"` plus two names, one of them unknown to the schema, the loop
			// skips `"Case"`, finds no schema field for the unknown name, and adds one binding. A
			// null binding is not recorded.
			foreach (string k in c.GetScope())
			{
				if (!ModelHelpers.SysString.Equal(k, "Case"))
				{
					Valraria.Model.MxFieldSchema l = this.Schema[k];
					if (l != null)
					{
						SecureRecordBase.ColumnBinding n = this.GetFieldScope(l, c.GetPropertyScope(l.Code.ID));
						if (n != null)
						{
							this.fieldScopes.Add(l, n);
						}
					}
				}
			}
		}
	}

	#endregion

	#region Read 
	/// <summary>
	/// Reads all the fields
	/// </summary>
	/// <param name="c"></param>
	/// <param name="d"></param>
	/// <param name="e"></param>
	/// <param name="f"></param>
	/// <returns></returns>
	public
	bool
	TryRead(
		SqlConnection c,
		SqlTransaction d,
		Valraria.Model.CaseKey e,
		Valraria.Model.Access.ReadOption f
	)
	{
		// Without a row there is nothing to select, so the method goes straight to the UDF load.
		if (this.HasData)
		{
			using (SqlCommand g = new SqlCommand("", c, d))
			{
				this.Crud.UseCommand(g);
				StringBuilder h = new StringBuilder(1024);
				SecureRecordBase.DataColumn i = this.Crud.FindOrAddField(StringTableLoader.GetString(65729));
				SecureRecordBase.DataColumn j = this.Crud.FindOrAddField(StringTableLoader.GetString(65737));
				// The WHERE clause matches both key columns through parameters added to this
				// command, not through literal values.
				string k = (
					i.Name + " = " + this.Crud.AddFieldParameter(i, e.Id, null)
					+ " and " +
					j.Name + " = " + this.Crud.AddFieldParameter(j, e.Number, null)
				);

				// The SELECT list, then the table header, then the WHERE block are appended in
				// that order to form one statement.
				this.Crud.AppendSelectWithOptions(h, f);
				this.Crud.AppendTableHeader(h);
				this.Crud.AppendBlock2(h, k);
				g.CommandText = h.ToString();
				bool l = false;
				SqlDataReader m = g.ExecuteReader();
				{
					try
					{
						if (m.HasRows && m.Read())
						{
							// In search mode the reader can return more columns than the row
							// holds, so the row is widened before `GetValues` fills it in reader
							// order.
							if (this.Crud.SearchMode && m.FieldCount > this.values.GetLength())
							{
								this.values.SetLength(m.FieldCount);
							}
							m.GetValues((object[])this.values);
							l = true;
						}
					}
					finally
					{
						if (m != null) m.Dispose();
					}
				}

				// No matching row means the read fails, and the key is left unassigned.
				if (!l)
				{
					return false;
				}
			}
		}
		if (this.DcUdf.HasData && !this.DcUdf.LoadWithOption(c, d, e, f))
		{
			return false;
		}
		// The key is set only after both the main row and the UDFs loaded.
		this.Key.Assign(e);

		return true;
	}

	#endregion

	#region Stamp

	protected
	void
	LoadKey(
		SqlTransaction c
	)
	{
		// The stored value has its trailing zeros trimmed before it becomes the key id, so
		// `"AB100"` becomes `"AB1"`. The key number is always 0.
		string d = AccessBase.SaveFileRecord(c, FileNumber.CASES_FILE, "Opportunity", "SI").TrimEnd('0');

		{
			string e = d;
			int f = 0;
			this.Key = this.Schema["Case"].CreateObject<Valraria.Model.CaseKey>();
			this.Key.Assign(e, f);
		}
	}

	public
	void
	PrepareInsert(
		SqlTransaction c
	)
	{
		long d;
		long e;
		// Two long values come back through the out parameters and go into the next two columns.
		bool f = AccessBase.AllocateDefaultIdRange(c, 59, out d, out e);

		{
			// Each `Set*Column` call finds or adds the named column and hands its index and
			// converted value to the lambda, which stores it in the row.
			SecureRecordBase.DataColumn.SetLongColumn(d, this.Crud.FindOrAddField(StringTableLoader.GetString(33732)), (int g, object h) =>
			{
				this.values[g] = h;
			});
			SecureRecordBase.DataColumn.SetLongColumn(e, this.Crud.FindOrAddField(StringTableLoader.GetString(33748)), (int g, object h) =>
			{
				this.values[g] = h;
			});
			{
				// `LoadKey` must run first, because the next two columns copy `Key.Id` and
				// `Key.Number`.
				this.LoadKey(c);
				SecureRecordBase.DataColumn.SetStringColumn(this.Key.Id, this.Crud.FindOrAddField(StringTableLoader.GetString(65729)), (int h, object i) =>
				{
					this.values[h] = i;
				});
				SecureRecordBase.DataColumn.SetIntColumn(this.Key.Number, this.Crud.FindOrAddField(StringTableLoader.GetString(65737)), (int h, object i) =>
				{
					this.values[h] = i;
				});
				SecureRecordBase.DataColumn.SetStringColumn(this.Crud.Context.CurrentUserId, this.Crud.FindOrAddField(StringTableLoader.GetString(46094)), (int h, object i) =>
				{
					this.values[h] = i;
				});
				SecureRecordBase.DataColumn.SetStringColumn(this.Crud.Context.CurrentUserId, this.Crud.FindOrAddField(StringTableLoader.GetString(72709)), (int h, object i) =>
				{
					this.values[h] = i;
				});
				SecureRecordBase.DataColumn.SetStringColumn(this.Crud.Context.CurrentUserId, this.Crud.FindOrAddField(StringTableLoader.GetString(46756)), (int h, object i) =>
				{
					this.values[h] = i;
				});
				// A single timestamp is taken and written to both date columns, so they hold the
				// same value.
				DateTime h_1 = ((Valraria.Model.DateTimeSchema)this.Schema["CreationDate"])
				.DateTimeContext.Now;

				SecureRecordBase.DataColumn.SetDateTimeColumn(h_1, this.Crud.FindOrAddField(StringTableLoader.GetString(46192)), (int i, object j) =>
				{
					this.values[i] = j;
				});
				SecureRecordBase.DataColumn.SetDateTimeColumn(h_1, this.Crud.FindOrAddField(StringTableLoader.GetString(46725)), (int i, object j) =>
				{
					this.values[i] = j;
				});
				// These four columns receive a default only when the caller left them null, so
				// values the caller set before `PrepareInsert` survive.
				if (SecureRecordBase.IsNullValue(this.values.Priority))
				{
					SecureRecordBase.DataColumn.SetIntColumn(57901, this.Crud.FindOrAddField(StringTableLoader.GetString(89354)), (int i, object j) =>
					{
						this.values[i] = j;
					});
				}
				if (SecureRecordBase.IsNullValue(this.values.Severity))
				{
					SecureRecordBase.DataColumn.SetIntColumn(57901, this.Crud.FindOrAddField(StringTableLoader.GetString(65694)), (int i, object j) =>
					{
						this.values[i] = j;
					});
				}
				if (SecureRecordBase.IsNullValue(this.values.Status))
				{
					SecureRecordBase.DataColumn.SetIntColumn(57999, this.Crud.FindOrAddField(StringTableLoader.GetString(29187)), (int i, object j) =>
					{
						this.values[i] = j;
					});
				}
				if (SecureRecordBase.IsNullValue(this.values.CaseResolvedBy))
				{
					SecureRecordBase.DataColumn.SetStringColumn("", this.Crud.FindOrAddField(StringTableLoader.GetString(65703)), (int i, object j) =>
					{
						this.values[i] = j;
					});
				}
				int i_1;
				// The schema's `DefaultEntry` flag is stored as 1 or 0.
				if (!this.Schema.DefaultEntry)
				{
					i_1 = 0;
				}
				else
				{
					i_1 = 1;
				}
				SecureRecordBase.DataColumn.SetIntColumn(i_1, this.Crud.FindOrAddField(StringTableLoader.GetString(65712)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetIntColumn(0, this.Crud.FindOrAddField(StringTableLoader.GetString(65604)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetIntColumn(0, this.Crud.FindOrAddField(StringTableLoader.GetString(65602)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetIntColumn(0, this.Crud.FindOrAddField(StringTableLoader.GetString(65615)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetIntColumn(0, this.Crud.FindOrAddField(StringTableLoader.GetString(65611)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetIntColumn(0, this.Crud.FindOrAddField(StringTableLoader.GetString(65628)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetIntColumn(0, this.Crud.FindOrAddField(StringTableLoader.GetString(65633)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetIntColumn(0, this.Crud.FindOrAddField(StringTableLoader.GetString(49812)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetStringColumn("", this.Crud.FindOrAddField(StringTableLoader.GetString(65642)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetIntColumn(0, this.Crud.FindOrAddField(StringTableLoader.GetString(65662)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetStringColumn("", this.Crud.FindOrAddField(StringTableLoader.GetString(65550)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				SecureRecordBase.DataColumn.SetIntColumn(1, this.Crud.FindOrAddField(StringTableLoader.GetString(82804)), (int j, object k) =>
				{
					this.values[j] = k;
				});
				// Passes the newly loaded key to the UDF set so its rows are saved under the same
				// case key.
				this.DcUdf.AssignEntityKey(this.Key);
			}
		}
	}

	#endregion

	#region Write

	public
	void
	Save(
		SqlTransaction c,
		CaseRecord d
	)
	{
		bool e = false;
		// A null previous snapshot selects the insert path: the whole row is written, with the
		// extra column list passed alongside it.
		if (d == null)
		{
			using (SqlCommand h = new SqlCommand("", c.Connection, c))
			{
				List<SecureRecordBase.DataColumn> i = new List<SecureRecordBase.DataColumn>();
				StringBuilder j = new StringBuilder(1024);
				this.Crud.UseCommand(h);
				i.Add(this.Crud.FindOrAddField(StringTableLoader.GetString(46830)));
				this.Crud.AppendColumnsAndValues(j, (object[])this.values, i);
				h.CommandText = j.ToString();
				Convert.ToInt32(h.ExecuteScalar());
			}
		}
		if (this.DcUdf.HasData)
		{
			// UDF access validation runs only for non-default entries, and any exception it
			// returns is thrown before anything is saved.
			if (!this.Schema.DefaultEntry)
			{
				Exception l = this.DcUdf.ValidateAccess(Schema.ValrariaType, (d) == null ? (null) : (d.DcUdf));
				if (l != null)
				{
					throw l;
				}
			}
			// `e` records whether anything changed, starting with the UDF save.
			e |= this.DcUdf.SaveChanges(c, (d) == null ? (null) : (d.DcUdf));
		}
		if (d != null)
		{
			// If the UDFs did not change, the row is compared with the snapshot. When both are
			// unchanged, no UPDATE is sent.
			if (!e)
			{
				e = !this.values.Equals(d.values);
			}
			if (e)
			{
				using (SqlCommand n = new SqlCommand("", c.Connection, c))
				{
					StringBuilder o = new StringBuilder(1024);
					this.Crud.UseCommand(n);
					SecureRecordBase.DataColumn p = this.Crud.FindOrAddField(StringTableLoader.GetString(65729));
					SecureRecordBase.DataColumn q = this.Crud.FindOrAddField(StringTableLoader.GetString(65737));
					string r = (
						p.Name + " = " + this.Crud.AddFieldParameter(p, this.Key.Id, null)
						+ StringTableLoader.GetString(65565) +
						q.Name + " = " + this.Crud.AddFieldParameter(q, this.Key.Number, null)
					);
					if (e)
					{
						// The audit columns are stamped before the diff, so they count as changed
						// columns and are written with the update.
						this.SetAuditFields();
					}
					// Only the columns that differ from the snapshot are written. If none differ,
					// no statement is executed.
					if (this.Crud.TryAppendChangedColumns(o, (object[])this.values, (object[])d.values, null))
					{
						this.Crud.AppendTableHeader(o);
						this.Crud.AppendBlock2(o, r);
						n.CommandText = o.ToString();
						n.ExecuteNonQuery();
					}
				}
			}
		}
	}

	#endregion

	#region Review

	public
	void
	CopyFieldsTo(
		Valraria.Model.ICaseObject c
	)
	{
		// Pushes each bound column value into the matching property of the target, keyed by the
		// field's code id.
		foreach (KeyValuePair<Valraria.Model.MxFieldSchema, SecureRecordBase.ColumnBinding> h in this.fieldScopes)
		{
			h.Value.WriteValue(c.Property2(h.Key.Code.ID));
		}
	}

	#endregion

	#region Write External

	public
	Valraria.Model.ICaseObject
	BuildCaseObject(
		Valraria.Model.ICaseObject c,
		Valraria.Model.IScope d,
		Valraria.Model.Access.ReadOption e
	)
	{
		// This string is passed both to each `CanRead` check and to `ApplySecurityScope`.
		string f = StringTableLoader.GetString(16679);

		// A new object is built, so the incoming `c` is only read from, never filled.
		Valraria.Model.ICaseObject l = this.Schema.CreateObject<Valraria.Model.ICaseObject>();
		foreach (KeyValuePair<Valraria.Model.MxFieldSchema, SecureRecordBase.ColumnBinding> u in this.fieldScopes)
		{
			Valraria.Model.MxFieldSchema v = u.Key;
			SecureRecordBase.ColumnBinding o = u.Value;
			if (o == null)
			{
				continue;
			}
			Valraria.Model.IValue p = v.CreateObject<Valraria.Model.IValue>();

			// Fields whose code matches `"Case"` or a second code are copied from the incoming
			// object, not read from the row.
			if (v.Code.Any(new string[] { "Case", StringTableLoader.GetString(29313) }))
			{
				c.Property2(v.Code.ID).CopyTo(p);
			}
			else
			{
				o.ReadValue(p);
			}
			// Fields that fail `CanRead` are left out of the result.
			if (!this.CanRead(v, p, f, e))
			{
				continue;
			}
			p.CopyTo(l.Property2(o.ID));
		}
		// When metadata is requested, the security status is taken from the incoming object and
		// the result's scope is adjusted with it.
		if (e.Metadata)
		{
			Valraria.Model.SecStatusField q = (c as Valraria.Model.IMultiValue).Property<Valraria.Model.SecStatusField>(StringTableLoader.GetString(32052));
			if (!e.DefaultMode)
			{
				q.Update(this.Context.Security.CaseHandler, (Valraria.Model.IScope)new Valraria.Model.Scope(new string[]{StringTableLoader.GetString(26089), StringTableLoader.GetString(26089), StringTableLoader.GetString(26097), StringTableLoader.GetString(26107)}));
			}
			else
			{
				// In default mode every flag is set to true without asking the case handler.
				q.Update(true, true, true, true);
			}
			this.Schema.ApplySecurityScope(l, l.GetScope(), d, q, f);
		}

		return l;
	}

	#endregion

	private UdfRecordSet mDcUdf;
	public
	UdfRecordSet DcUdf { get { return this.mDcUdf; } protected set { this.mDcUdf = value; } }
	public
	System.Func<ClientCodeTable> UdfCreator
	{
		get
		{
			return this.DcUdf.Creator;
		}
		set
		{
			this.DcUdf.Creator = value;
		}
	}

	internal
	SecureRecordBase.ColumnBinding
	GetFieldScope(
		MxFieldSchema c,
		Valraria.Model.IScope d
	)
	{
		// UDF fields bind through the UDF set, and all other fields bind to a row column.
		if (UdfRecordSet.IsUdfField(c))
		{
			return this.DcUdf.CreateValueAccessor(c, d);
		}
		else
		{
			return this.CreateFieldScope(c, d);
		}
	}

	internal
	SecureRecordBase.ColumnBinding
	CreateFieldScope(
		MxFieldSchema c,
		IScope d
	)
	{
		SecureRecordBase.ColumnBinding e = this.Crud.ResolveFieldType(c, d);
		if (e != null)
		{
			// The binding reads and writes through `GetValue` and `SetValue`, so it always works
			// on the current row instance.
			e.SetGetter(this.GetValue);
			e.SetSetter(this.SetValue);
		}
		return e;
	}

	internal void SetAuditFields()
	{
		SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)this.Schema["ModificationDate"]).DateTimeContext.Now, this.Crud.FindOrAddField(StringTableLoader.GetString(33634)), (int i_2, object j_1) =>
		{
			this.values[i_2] = j_1;

		});
		SecureRecordBase.DataColumn.SetStringColumn(this.Crud.Context.CurrentUserId, this.Crud.FindOrAddField(StringTableLoader.GetString(70255)), (int i_2, object j_1) =>
		{
			this.values[i_2] = j_1;

		});
	}

	/// <summary>
	/// Must be set before anything touches `Crud`, because `Crud` invokes it without a null check.
	/// </summary>
	public System.Func<EntryCreator> Creator { get; set; }

	public
	EntryCreator Crud
	{
		get
		{
			if (this.crud == null)
			{
				this.crud = this.Creator();
			}
			return this.crud;
		}
	}

	public bool HasData
	{
		get
		{
			// True once `EnsureValues` has run, even if no read has filled the row yet.
			return this.values != null;
		}
	}

	internal void EnsureValues()
	{
		if (this.values != null)
		{
			return;
		}
		this.values = new EntryCreator.Row();
	}

	internal object GetValue(int c)
	{
		return this.values[c];
	}

	internal void SetValue(int c, object d)
	{
		this.values[c] = d;
	}

}
