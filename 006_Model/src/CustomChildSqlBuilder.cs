/*
 * Maps the CustomChild table's schema fields to SQL columns, bindings, filters and sort terms for
 * the shared query base. ResolveFieldType and BuildColumnSpecs choose a binding for each schema
 * code. ResolveColumnName and FormatValue turn logical names into physical column names, and
 * CreateField gives each physical name its SQL type, nullability and size. OnBeforeBuild registers
 * the columns a query must select. ToSqlWithOption adds an owner filter for callers without full
 * rights. The four security columns UserCreated, AccessWith, CreatedWith and RecWith are fetched
 * through GetOrAddField in the same order by both security bindings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class CustomChildSqlBuilder : UdfFieldQueryBase
{
	/// <summary>
	/// Specific codes are tested before the MutableSchema type check, so a mutable schema carrying
	/// one of those codes gets the code's binding. Each branch casts the schema to the type its
	/// code implies, so a mismatched schema type raises InvalidCastException. Any code not matched
	/// here goes to the base resolver.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema c, IScope d)
	{
		bool flag = c.Code.Equals("CustomFK");
		SecureRecordBase.ColumnBinding binding = null;
		if (flag)
		{
			binding = base.BuildEntityKeyRange<CustomChildKey>((KeySchema)c, "CustomChildKeys", "CusChild");
		}
		else if (c.Code.Equals("AccName"))
		{
			binding = this.CreateStringField((StringSchema)c);
		}
		else if (c.Code.Equals("UserOwned"))
		{
			binding = this.CreateSecAccessField((SecAccess2LvlSchema)c);
		}
		else if (c.Code.Equals("StatusRef"))
		{
			binding = this.CreateSecStatusField((SecStatus2LvlApplSchema)c, d);
		}
		else if (c is MutableSchema)
		{
			binding = this.CreateMutableField((MutableSchema)c);
		}
		else
		{
			binding = base.ResolveFieldType(c, d);
		}
		checked
		{
			// The base resolver can return null for a code it does not know, and this turns that
			// into an error that names the code.
			if (binding == null)
			{
				throw new NotImplementedException(string.Format("Custom child schema has no entry for the field '{0}'", c.Code));
			}
			return binding;
		}
	}

	/// <summary>
	/// The AccName field reads the Account2 column through its lower-case name and has a default
	/// value set on the accessor.
	/// </summary>
	internal SqlClauseBuilder.StringAccessor CreateStringField(StringSchema c)
	{
		return new SqlClauseBuilder.StringAccessor("AccName", base.GetOrAddField("account2", true))
		{
			DefaultValue = ""
		};
	}

	/// <summary>
	/// Builds a composite key from three columns, CustomParent, ParentTable and parentrecid, keyed
	/// by the schema code's ID.
	/// </summary>
	private SecureRecordBase.ColumnBinding CreateMutableField(MutableSchema c)
	{
		return base.CreateAliasedKey(c.Code.ID, "CustomParent", "ParentTable", "parentrecid");
	}

	/// <summary>
	/// Argument order matters: the binding takes the full-access value, full-access flag, read
	/// value and read flag in this sequence, the same pairing CreateSecStatusField assigns by
	/// property.
	/// </summary>
	internal SecureRecordBase.ColumnAccessBinding CreateSecAccessField(SecAccess2LvlSchema c)
	{
		return new SecureRecordBase.ColumnAccessBinding(c.Code.ID, base.GetOrAddField("UserCreated", true), base.GetOrAddField("AccessWith", true), base.GetOrAddField("CreatedWith", true), base.GetOrAddField("RecWith", true));
	}

	/// <summary>
	/// Adds CreatedCH as the application column on top of the four security columns, and checks
	/// status through a handler built on the context's security object.
	/// </summary>
	internal SecureRecordBase.SecStatus2LvlApplBinding CreateSecStatusField(SecStatus2LvlApplSchema c, IScope d)
	{
		CustomChildSecHandler handler = new Valraria.Model.Security.CustomChildSecHandler(base.Context.Security);
		SecureRecordBase.SecStatus2LvlApplBinding result = new SecureRecordBase.SecStatus2LvlApplBinding(handler, c, d);
		result.FullAccessValue = base.GetOrAddField("UserCreated", true);
		result.FullAccessFlag = base.GetOrAddField("AccessWith", true);
		result.ReadAccessValue = base.GetOrAddField("CreatedWith", true);
		result.ReadAccessFlag = base.GetOrAddField("RecWith", true);
		result.ApplicationIdColumn = base.GetOrAddField("CreatedCH", true);
		return result;
	}

	/// <summary>
	/// The table name is fixed as CustomChild, and the alias defaults to "C", so generated
	/// conditions read like "C.UserOwned IN (...)".
	/// </summary>
	public CustomChildSqlBuilder(IAccessContext c, SqlCommand d, string e = "C") : base(c, d, "CustomChild", e)
	{
	}

	/// <summary>
	/// Lower-cases the name first, so matching ignores case; some short names are aliases, for
	/// example "cusfirst" gives CustomFirst, "slevel" gives AccessWith and "parentid" gives
	/// parentrecid. The result has the exact casing that CreateField compares against. An unknown
	/// name returns null rather than throwing.
	/// </summary>
	protected override string ResolveColumnName(string c)
	{
		string text = ModelHelpers.ToSysLower(c);
		switch (text)
		{
		case "customchildid":
			return "CustomChildID";
		case "priai_dxtable":
			return "PRIAI_DXTable";
		case "record_serial":
			return "Record_Serial";
		case "createdch":
			return "CreatedCH";
		case "customfirst":
		case "cusfirst":
			return "CustomFirst";
		case "customlast":
		case "cuslast":
			return "CustomLast";
		case "parenttable":
			return "ParentTable";
		case "parentid":
			return "parentrecid";
		case "customparent":
			return "CustomParent";
		case "account2":
			return "Account2";
		case "notes":
			return "Notes";
		case "userdefinedtext01":
			return "UserDefinedText01";
		case "userdefinedtext02":
			return "UserDefinedText02";
		case "userdefinedtext03":
			return "UserDefinedText03";
		case "userdefinedtext04":
			return "UserDefinedText04";
		case "userdefinednumber01":
			return "UserDefinedNumber01";
		case "userdefinednumber02":
			return "UserDefinedNumber02";
		case "userdefinednumber03":
			return "UserDefinedNumber03";
		case "userdefinednumber04":
			return "UserDefinedNumber04";
		case "userdefinednumber05":
			return "UserDefinedNumber05";
		case "userdefinednumber06":
			return "UserDefinedNumber06";
		case "userdefinednumber07":
			return "UserDefinedNumber07";
		case "userdefinednumber08":
			return "UserDefinedNumber08";
		case "userdefineddate01":
			return "UserDefinedDate01";
		case "userdefineddate02":
			return "UserDefinedDate02";
		case "userdefineddate03":
			return "UserDefinedDate03";
		case "userdefineddate04":
			return "UserDefinedDate04";
		case "userdefinedtime01":
			return "UserDefinedTime01";
		case "userdefinedtime02":
			return "UserDefinedTime02";
		case "userdefinedtime03":
			return "UserDefinedTime03";
		case "userdefinedtime04":
			return "UserDefinedTime04";
		case "accesswith":
		case "slevel":
			return "AccessWith";
		case "usercreated":
			return "UserCreated";
		case "recwith":
			return "RecWith";
		case "createdwith":
			return "CreatedWith";
		case "createddate":
			return "CreatedDate";
		case "createdby":
			return "CreatedBy";
		case "updateddate":
			return "UpdatedDate";
		case "updatedby":
			return "UpdatedBy";
		}
		return null;
	}

	/// <summary>
	/// Maps audit and user-defined field codes to physical columns; note the reordered suffix, for
	/// example "UserDefined01Date" becomes "UserDefinedDate01". Codes not listed fall through to
	/// the base mapping.
	/// </summary>
	protected override string FormatValue(MxFieldSchema c)
	{
		checked
		{
			if (c.Code.Equals("ApplicationId"))
			{
				return "CreatedCH";
			}
			if (c.Code.Equals("Creator"))
			{
				return "CreatedBy";
			}
			if (c.Code.Equals("CreationDate"))
			{
				return "CreatedDate";
			}
			if (c.Code.Equals("Modifier"))
			{
				return "UpdatedBy";
			}
			if (c.Code.Equals("ModificationDate"))
			{
				return "UpdatedDate";
			}
			if (c.Code.Equals("UserDefined01Time"))
			{
				return "UserDefinedTime01";
			}
			if (c.Code.Equals("UserDefined02Time"))
			{
				return "UserDefinedTime02";
			}
			if (c.Code.Equals("UserDefined03Time"))
			{
				return "UserDefinedTime03";
			}
			if (c.Code.Equals("UserDefined04Time"))
			{
				return "UserDefinedTime04";
			}
			if (c.Code.Equals("UserDefined01Date"))
			{
				return "UserDefinedDate01";
			}
			if (c.Code.Equals("UserDefined02Date"))
			{
				return "UserDefinedDate02";
			}
			if (c.Code.Equals("UserDefined03Date"))
			{
				return "UserDefinedDate03";
			}
			if (c.Code.Equals("UserDefined04Date"))
			{
				return "UserDefinedDate04";
			}
			return base.FormatValue(c);
		}
	}

	/// <summary>
	/// A CustomFK field expands to three columns, CustomFirst, CustomLast and a tableless SmallInt
	/// column named CustomParent with ordinal -1.
	/// </summary>
	public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema c)
	{
		if (c.Code.Any(new string[]
		{
			"CustomFK"
		}))
		{
			return new List<SecureRecordBase.DataColumn>(3)
			{
				base.FindOrAddField("CustomFirst"),
				base.FindOrAddField("CustomLast"),
				new SecureRecordBase.TablelessDataColumn(EntityType.CustomChildTable.ToString(StringTableLoader.GetString(24716)), "CustomParent", -1, new SqlDbType?(SqlDbType.SmallInt), false, -1)
			};
		}
		return base.BuildColumnSpecs(c);
	}

	/// <summary>
	/// CustomChildID is always required so every row can be identified; the full column list is
	/// added only when the caller passes true.
	/// </summary>
	public override void OnBeforeBuild(bool c = false)
	{
		base.RequireField("CustomChildID");
		if (!c)
		{
			return;
		}
		base.RequireField("PRIAI_DXTable");
		base.RequireField("Record_Serial");
		base.RequireField("CreatedCH");
		base.RequireField("CustomFirst");
		base.RequireField("CustomLast");
		base.RequireField("ParentTable");
		base.RequireField("parentrecid");
		base.RequireField("CustomParent");
		base.RequireField("Account2");
		base.RequireField("Notes");
		base.RequireField("UserDefinedText01");
		base.RequireField("UserDefinedText02");
		base.RequireField("UserDefinedText03");
		base.RequireField("UserDefinedText04");
		base.RequireField("UserDefinedNumber01");
		base.RequireField("UserDefinedNumber02");
		base.RequireField("UserDefinedNumber03");
		base.RequireField("UserDefinedNumber04");
		base.RequireField("UserDefinedNumber05");
		base.RequireField("UserDefinedNumber06");
		base.RequireField("UserDefinedNumber07");
		base.RequireField("UserDefinedNumber08");
		base.RequireField("UserDefinedDate01");
		base.RequireField("UserDefinedDate02");
		base.RequireField("UserDefinedDate03");
		base.RequireField("UserDefinedDate04");
		base.RequireField("UserDefinedTime01");
		base.RequireField("UserDefinedTime02");
		base.RequireField("UserDefinedTime03");
		base.RequireField("UserDefinedTime04");
		base.RequireField("rec_descriptor");
		base.RequireField("UserCreated");
		base.RequireField("RecWith");
		base.RequireField("CreatedWith");
		base.RequireField("CreatedDate");
		base.RequireField("CreatedBy");
		base.RequireField("UpdatedDate");
		base.RequireField("UpdatedBy");
	}

	/// <summary>
	/// Compares names with ==, which is case-sensitive, so names must arrive spelled as
	/// ResolveColumnName returns them. Size is a character length for VarChar columns and -1 for
	/// fixed-size types. Only CustomChildID is created non-nullable. A name with no branch throws
	/// NotImplementedException.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
	{
		if (name == "CustomChildID")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.Int), false, -1);
		}
		if (name == "PRIAI_DXTable" || name == "Record_Serial")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.Decimal), true, -1);
		}
		if (name == "CustomLast" || name == "parentrecid")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.Int), true, -1)
			{
				PropertyName = "CustomFirstId"
			};
		}
		if (name == "CustomParent")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.SmallInt), true, -1)
			{
				PropertyName = "CustomLastId"
			};
		}
		if (name == "AccessWith" || name == "RecWith")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.SmallInt), true, -1);
		}
		if (name == "UserCreated" || name == "CreatedWith" || name == "CreatedBy" || name == "UpdatedBy")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.VarChar), true, 12)
			{
				PropertyName = "Parent"
			};
		}
		if (name == "CreatedCH")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.VarChar), true, 24);
		}
		if (name == "ParentTable" || name == "CustomFirst")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.VarChar), true, 24)
			{
				PropertyName = "QuestionSetString"
			};
		}
		if (name == "Account2")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.VarChar), true, 80);
		}
		if (name == "UserDefinedText01" || name == "UserDefinedText02" || name == "UserDefinedText03" || name == "UserDefinedText04")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.VarChar), true, 255);
		}
		if (name == "Notes")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.VarChar), true, 1024);
		}
		if (name == "UserDefinedNumber01" || name == "UserDefinedNumber02" || name == "UserDefinedNumber03" || name == "UserDefinedNumber04" || name == "UserDefinedNumber05" || name == "UserDefinedNumber06" || name == "UserDefinedNumber07" || name == "UserDefinedNumber08")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.Int), true, -1);
		}
		if (name == "UserDefinedDate01" || name == "UserDefinedDate02" || name == "UserDefinedDate03" || name == "UserDefinedDate04" || name == "CreatedDate" || name == "UpdatedDate")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.DateTime), true, -1);
		}
		if (name == "UserDefinedTime01" || name == "UserDefinedTime02" || name == "UserDefinedTime03" || name == "UserDefinedTime04")
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.ClauseContext, name, ordinal, new SqlDbType?(SqlDbType.Float), true, -1);
		}
		throw new NotImplementedException(string.Format("No column mapped name available for '{0}'", name));
	}

	/// <summary>
	/// Joins the caller's condition and the owner filter with AND. For a context with ImGod set and
	/// a null clause, nothing is added and the method returns an empty string, so there is no WHERE
	/// term.
	/// </summary>
	public override string ToSqlWithOption(Clause c, ReadOption d)
	{
		List<string> list = new List<string>();
		Clause clause = c;
		if (clause != null)
		{
			list.Add(this.ToSql(c));
		}
		checked
		{
			// Any context without ImGod gets the owner filter, even when no caller clause was
			// given.
			if (!base.Context.ImGod)
			{
				list.Add(this.BuildUserCondition(base.Context.CurrentUserId));
			}
			if (list.Count == 0)
			{
				return "";
			}
			return SqlClauseBuilder.JoinNonEmpty("AND", list);
		}
	}

	/// <summary>
	/// Lists the user ID and a second value built from it, both unquoted. For alias "C" and user
	/// "7" the result is "C.UserOwned IN (7,72)".
	/// </summary>
	internal string BuildUserCondition(string c)
	{
		return string.Format("{0}.UserOwned IN ({1}{2})", this.ClauseContext.AliasOrName, c, this.FormatUserValue(c));
	}

	/// <summary>
	/// Appends the digit 2 to the given value after a leading comma, so "7" gives ",72".
	/// </summary>
	protected string FormatUserValue(string c)
	{
		return string.Format(",{0}2", c);
	}

	/// <summary>
	/// Mutable clauses are written by BuildOperatorSql; every other field clause goes to the base
	/// writer.
	/// </summary>
	protected override void AppendFieldClause(StringBuilder c, FieldClause d)
	{
		FieldClause fieldClause = d;
		MutableClause mutableClause = fieldClause as MutableClause;
		if (mutableClause != null)
		{
			c.Append(this.BuildOperatorSql(mutableClause));
			return;
		}
		base.AppendFieldClause(c, d);
	}

	/// <summary>
	/// Passes the lower-case logical names customparent, parenttable and parentid, the same
	/// spellings ResolveColumnName maps to CustomParent, ParentTable and parentrecid.
	/// </summary>
	internal override string WriteMutableItem(IMutable c, bool d)
	{
		return this.BuildEntityKeyCondition(this.ResolveEntityKey(c), "customparent", "parenttable", "parentid", d);
	}

	/// <summary>
	/// Composite fields sort on each of their columns in turn, all with the requested direction,
	/// joined by a comma and line break. For CustomFK descending this gives the CustomFirst term,
	/// then the CustomLast term.
	/// </summary>
	internal override string BuildSortExpression(MxFieldSchema c, ReadOption.FieldSortOrder d)
	{
		if (c.Code.Equals("CustomFK"))
		{
			return this.FormatOrderTerm(base.FindOrAddField("CustomFirst"), d.Direction) + ",\r\n" + this.FormatOrderTerm(base.FindOrAddField("CustomLast"), d.Direction);
		}
		if (c.Code.Equals("ParentKey"))
		{
			return this.FormatOrderTerm(base.FindOrAddField("CustomParent"), d.Direction) + ",\r\n" + this.FormatOrderTerm(base.FindOrAddField("ParentTable"), d.Direction) + ",\r\n" + this.FormatOrderTerm(base.FindOrAddField("parentrecid"), d.Direction);
		}
		return base.BuildSortExpression(c, d);
	}
}
