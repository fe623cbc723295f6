/*
 * Generates SQL for the product definition table by mapping logical field codes to physical column
 * names and SQL types, formatting phrase-search clauses, and routing one hybrid-key field code to
 * its own clause writer and accessor. BuildProductSetupSection creates a second, nested
 * ProductDefinitionAccess to produce a sub-select. It registers that sub-select on the outer
 * builder as a statement source and remaps the nested bindings onto it. The resulting
 * ProductSetupRecordSchema fills its items only when the outer key and the sub-select's key agree.
 * OnBeforeBuild registers the fields a build needs: passing true adds the full column set on top
 * of the three key fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Query;

internal class ProductDefinitionAccess : SqlClauseBuilder
{
	/// <summary>
	/// The hybrid-key field code, the same one ResolveFieldType special-cases, is written by
	/// AppendHybridEntityKeyClause; the cast assumes every clause carrying that code is an
	/// MxHybridEntityKeyClause, and any other type throws InvalidCastException.
	/// </summary>
	protected override void AppendFieldClause(StringBuilder c, FieldClause d)
	{
		if (FieldCode.Equals(StringTableLoader.GetString(16879), d.Code.ID))
		{
			AppendHybridEntityKeyClause(c, (MxHybridEntityKeyClause)d);
			return;
		}
		base.AppendFieldClause(c, d);
	}

	public override void AppendPhraseClause(StringBuilder c, PhraseClause d) { c.Append(FormatPhrase(d)); }
	/// <summary>
	/// PhraseTermFormatter collects the phrase's term filters into a handler key; a non-empty key
	/// is formatted together with the key field's name (FindOrAddField adds that field if absent),
	/// otherwise a fixed fallback string is returned so an empty phrase still yields clause text.
	/// </summary>
	public string FormatPhrase(PhraseClause c)
	{
		PhraseTermFormatter e = new PhraseTermFormatter(this);
		e.ProcessClause(c);
		string f = e.GetHandlerKey();
		string d = f;
		if (!String.IsNullOrEmpty(d))
		{
			return String.Format(StringTableLoader.GetString(196231), FindOrAddField(StringTableLoader.GetString(46830)).Name, d);
		}
		return StringTableLoader.GetString(85931);
	}

	/// <summary>
	/// Three paths resolve the binding: a hybrid accessor for the hybrid-key code, a plain accessor
	/// for one other code, and the base class for the rest; a null from any path becomes
	/// NotImplementedException naming the code, so callers never receive null.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema c, IScope d)
	{
		SecureRecordBase.ColumnBinding e;
		if (c.Code.Equals(StringTableLoader.GetString(16879)))
		{
			// The accessor spans the same three logical fields that OnBeforeBuild always requires.
			e = CreateHybridFieldAccessor<ProductSetupKey>(this, (KeySchema)c, StringTableLoader.GetString(46830), StringTableLoader.GetString(46884), StringTableLoader.GetString(46883));
		}
		else
		{
			if (c.Code.Equals(StringTableLoader.GetString(57591)))
				e = CreateFieldAccessor(c);
			else
				e = base.ResolveFieldType(c, d);
		}
		if (e == null)
			throw new System.NotImplementedException(String.Format(StringTableLoader.GetString(91100), c.Code));
		return e;
	}

	/// <summary>
	/// Returns a schema whose key column lives on the outer builder c and whose value and item
	/// columns come from a sub-select built by a nested ProductDefinitionAccess, joined to c
	/// through a statement source.
	/// </summary>
	internal static SecureRecordBase.ColumnBinding BuildProductSetupSection(SqlClauseBuilder c, ProductSetupSchema d, IScope e)
	{
		// The key column name is the one ResolveColumnName maps the key field to, and CreateField
		// types that name as Int.
		ProductSetupRecordSchema o = new ProductSetupRecordSchema(d.Code.ID) { KeyAttribute = c.GetOrAddField(StringTableLoader.GetString(194674), true) };
		List<SecureRecordBase.ColumnBinding> k = null;
		// The nested builder gets no SqlCommand and its own table argument, and
		// OnBeforeBuild(false) registers only the three key fields.
		ProductDefinitionAccess l = new ProductDefinitionAccess(c.Context, null, StringTableLoader.GetString(196168));
		l.OnBeforeBuild(false);
		// With no scope no multi-value properties are built, and the section then carries only its
		// key and value columns.
		if (e != null)
		{
			k = l.BuildMultiValueProperties(d, e);
		}
		else
		{
			k = new List<SecureRecordBase.ColumnBinding>();
		}

		// The sub-select text is assembled in this order: an opening fragment, the select list,
		// the table header, the nested builder's condition body and a closing fragment.
		StringBuilder n = new StringBuilder(1024);
		n.AppendLine(StringTableLoader.GetString(17877));
		l.AppendSelect(n);
		l.AppendTableHeader(n);
		l.AppendBlock2(n, l.ToSql(null));
		n.Append(StringTableLoader.GetString(17879));
		// The join condition is formatted from the outer builder's alias or name and the
		// statement's alias.
		SecureRecordBase.StatementSource j = new SecureRecordBase.StatementSource(StringTableLoader.GetString(196187), n.ToString(), StringTableLoader.GetString(196206), string.Format(StringTableLoader.GetString(196202), c.ClauseContext.AliasOrName, StringTableLoader.GetString(196206)));
		c.AddField(j);
		// ValueAttribute reads the same column name back from the sub-select, which lets
		// ReadAndApplyValue compare the outer key with the matched key.
		o.ValueAttribute = c.AddFieldFromFactory(StringTableLoader.GetString(194674),
			(String f, int g) => new SecureRecordBase.DataColumn(j, f, g, null, true));

		// Each nested binding is remapped from the nested builder onto the outer builder's
		// statement source, so it reads from sub-select columns.
		k.ForEach(i => i.Remap(c, j, null));
		o.Items.AddRange(k);
		return o;
	}

	public ProductDefinitionAccess(IAccessContext c, SqlCommand d, string e = "PC_Product_Def_Tbl") : base(c, d, e, StringTableLoader.GetString(17144)) { }

	/// <summary>
	/// Input is lowercased with ModelHelpers.ToSysLower before comparison, several columns accept
	/// two spellings, and an unknown name returns null.
	/// </summary>
	protected override string ResolveColumnName(string c)
	{
		string d = ModelHelpers.ToSysLower(c);
		if (d == StringTableLoader.GetString(46830) || d == StringTableLoader.GetString(194733))
			return StringTableLoader.GetString(194674);
		if (d == StringTableLoader.GetString(46884) || d == StringTableLoader.GetString(196132))
			return StringTableLoader.GetString(196055);
		if (d == StringTableLoader.GetString(46883) || d == StringTableLoader.GetString(196138))
			return StringTableLoader.GetString(196069);
		if (d == StringTableLoader.GetString(196036))
			return StringTableLoader.GetString(56642);
		if (d == StringTableLoader.GetString(17855) || d == StringTableLoader.GetString(46235))
			return StringTableLoader.GetString(46846);
		if (d == StringTableLoader.GetString(52229) || d == StringTableLoader.GetString(87405))
			return StringTableLoader.GetString(87391);
		if (d == StringTableLoader.GetString(196032))
			return StringTableLoader.GetString(56654);
		if (d == StringTableLoader.GetString(135060))
			return StringTableLoader.GetString(26380);
		if (d == StringTableLoader.GetString(196046))
			return StringTableLoader.GetString(56660);
		if (d == StringTableLoader.GetString(196042))
			return StringTableLoader.GetString(56656);
		if (d == StringTableLoader.GetString(49812) || d == StringTableLoader.GetString(46097))
			return StringTableLoader.GetString(43934);
		if (d == StringTableLoader.GetString(46756))
			return StringTableLoader.GetString(36174);
		if (d == StringTableLoader.GetString(46305))
			return StringTableLoader.GetString(34389);
		if (d == StringTableLoader.GetString(46314))
			return StringTableLoader.GetString(34398);
		if (d == StringTableLoader.GetString(46192))
			return StringTableLoader.GetString(33707);
		if (d == StringTableLoader.GetString(46094))
			return StringTableLoader.GetString(33485);
		if (d == StringTableLoader.GetString(72709))
			return StringTableLoader.GetString(70255);
		if (d == StringTableLoader.GetString(46725))
			return StringTableLoader.GetString(33634);
		if (d == StringTableLoader.GetString(66151))
			return StringTableLoader.GetString(26307);
		return null;
	}

	/// <summary>
	/// Four field codes map straight to the same columns that four ResolveColumnName names also
	/// reach; every other code falls back to a lookup by its ID.
	/// </summary>
	protected override string FormatValue(MxFieldSchema c)
	{
		if (c.Code.Equals(StringTableLoader.GetString(54522)))
			return StringTableLoader.GetString(33485);
		if (c.Code.Equals(StringTableLoader.GetString(54517)))
			return StringTableLoader.GetString(33707);
		if (c.Code.Equals(StringTableLoader.GetString(54402)))
			return StringTableLoader.GetString(70255);
		if (c.Code.Equals(StringTableLoader.GetString(54502)))
			return StringTableLoader.GetString(33634);
		return ResolveColumnName(c.Code.ID);
	}

	/// <summary>
	/// With c true, sixteen more fields are required, and ResolveColumnName maps each of them to a
	/// column.
	/// </summary>
	public override void OnBeforeBuild(Boolean c =false)
	{
		RequireField(StringTableLoader.GetString(46830));
		RequireField(StringTableLoader.GetString(46884));
		RequireField(StringTableLoader.GetString(46883));
		if (!c)
			return;
		RequireField(StringTableLoader.GetString(196036));
		RequireField(StringTableLoader.GetString(17855));
		RequireField(StringTableLoader.GetString(52229));
		RequireField(StringTableLoader.GetString(196032));
		RequireField(StringTableLoader.GetString(135060));
		RequireField(StringTableLoader.GetString(196046));
		RequireField(StringTableLoader.GetString(196042));
		RequireField(StringTableLoader.GetString(49812));
		RequireField(StringTableLoader.GetString(46756));
		RequireField(StringTableLoader.GetString(46305));
		RequireField(StringTableLoader.GetString(46314));
		RequireField(StringTableLoader.GetString(46094));
		RequireField(StringTableLoader.GetString(46192));
		RequireField(StringTableLoader.GetString(72709));
		RequireField(StringTableLoader.GetString(46725));
		RequireField(StringTableLoader.GetString(66151));
	}

	/// <summary>
	/// Column names come from ResolveColumnName's outputs; each maps to a SqlDbType, with a fixed
	/// length for VarChar columns, and an unknown name throws NotImplementedException.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(String c, int d)
	{
		if (c == StringTableLoader.GetString(194674))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.Int);
		if (c == StringTableLoader.GetString(56660) || c == StringTableLoader.GetString(196069))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.Int);
		if (c == StringTableLoader.GetString(26380) || c == StringTableLoader.GetString(43934) || c == StringTableLoader.GetString(34389))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.SmallInt);
		if (c == StringTableLoader.GetString(56656))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.Decimal);
		if (c == StringTableLoader.GetString(36174) || c == StringTableLoader.GetString(34398) || c == StringTableLoader.GetString(33485) || c == StringTableLoader.GetString(70255))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.VarChar, count: 12);
		if (c == StringTableLoader.GetString(196055))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.VarChar, count: 24);
		if (c == StringTableLoader.GetString(56642))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.VarChar, count: 64);
		if (c == StringTableLoader.GetString(46846))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.VarChar, count: 255);
		if (c == StringTableLoader.GetString(56654))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.VarChar, true, 255);
		if (c == StringTableLoader.GetString(87391))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.VarChar, true, count: 2047);
		if (c == StringTableLoader.GetString(26307))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.VarChar, true, count: 1023);
		if (c == StringTableLoader.GetString(33707) || c == StringTableLoader.GetString(33634))
			return new SecureRecordBase.DataColumn(ClauseContext, c, d, SqlDbType.DateTime);

		throw new NotImplementedException(String.Format(StringTableLoader.GetString(43183), c));
	}

	/// <summary>
	/// Built on the key column, it registers a separate handler for one field code so that code's
	/// term values use a different format string than AppendSqlWhere.
	/// </summary>
	internal class PhraseTermFormatter : PhraseQueryBuilder<ProductDefinitionAccess>
	{
		public PhraseTermFormatter(ProductDefinitionAccess c) : base(c, StringTableLoader.GetString(194674))
		{
			Handlers.Add(StringTableLoader.GetString(196036), FormatDetailTerm);
		}

		protected override void AppendSqlWhere(PhraseClause.Term c) { AddTermFilter(c, o => String.Format(StringTableLoader.GetString(196087), o)); }

		protected void FormatDetailTerm(PhraseClause.Term c) { AddTermFilter(c, o => String.Format(StringTableLoader.GetString(195904), o)); }
	}

	internal class ProductSetupRecordSchema : SecureRecordBase.BindingCollection
	{
		public SecureRecordBase.DataColumn KeyAttribute, ValueAttribute;

		public ProductSetupRecordSchema(String c) : base(c) { }

		/// <summary>
		/// The value is passed on as an IProductSetupObject; when it is some other type, d arrives
		/// as null.
		/// </summary>
		public override void ReadInto(Func<int, object> c, IValue d)
		{
			ReadAndApplyValue(c, d as IProductSetupObject);
		}

		public override void WriteFrom(Action<int, object> c, IValue d)
		{
			IProductSetupObject p_obj = d as IProductSetupObject;
			// Only the key column is written: the record id when a key is present, otherwise 0,
			// which ReadAndApplyValue later treats as an empty record.
			if (p_obj.Key.HasValue)
			{
				SecureRecordBase.DataColumn.SetIntColumn(p_obj.Key.RecordId, KeyAttribute, c);
				return;
			}
			SecureRecordBase.DataColumn.SetIntColumn(0, KeyAttribute, c);
		}

		protected void ReadAndApplyValue(Func<int, object> c, IProductSetupObject d)
		{
			var f0 = SecureRecordBase.DataColumn.ToInt32Value(c(KeyAttribute.Ordinal), null);
			// Without a ValueAttribute the value counts as 0, so any record with a non-zero key is
			// then marked access denied.
			var f1 = ValueAttribute != null ? SecureRecordBase.DataColumn.ToInt32Value(c(ValueAttribute.Ordinal), 0) : 0;

			// Key 5 with value 5 reads the items; key 5 with value 0 or 7 marks access denied; key
			// 0 clears the object.
			if (f0 != 0)
			{
				if (f1 == f0)
					ReadIntoItems(c, d);
				else
					d.MarkAccessDenied(StringTableLoader.GetString(116952));
			}
			else
				d.Clear();
		}
	}
}
