using System;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Query;

/// <summary>
/// Walks a clause tree and sends each node to a type-specific hook. Clause types not listed here
/// are ignored.
/// </summary>
internal abstract class ClauseVisitor
{
	/// <summary>
	/// Passes the clause to the visit method that matches its type.
	/// </summary>
	public virtual void Visit(Clause clause)
	{
		var fc = clause as FieldClause;

		if (fc != null)
		{
			// Field clauses are checked against the operators their schema allows before any
			// subclass sees them.
			if (!fc.GetSchema().Queryable.Contains(clause.OP))
				throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, fc);
			else
				VisitFieldClause(clause as FieldClause);
		}

		else if (clause is LogicalClause)
			VisitLogicalClause(clause as LogicalClause);

		else if (clause is PhraseClause)
			VisitPhraseClause(clause as PhraseClause);

		else if (clause is SqlClause)
			VisitSqlClause(clause as SqlClause);

	}

	/// <summary>
	/// Called from Visit for a field clause.
	/// </summary>
	/// <param name="clause">query clause</param>
	protected virtual void VisitFieldClause(FieldClause clause)
	{
	}

	/// <summary>
	/// Called from Visit for a logical clause; visits each member of the clause.
	/// </summary>
	/// <param name="clause">query clause</param>
	protected virtual void VisitLogicalClause(LogicalClause clause)
	{
		// Nested logical clauses are walked depth first, and their members go through the same
		// operator check.
		clause.Clauses.ForEach(item => Visit(item));
	}

	/// <summary>
	/// Called from Visit for a phrase clause.
	/// </summary>
	/// <param name="clause">query clause</param>
	protected virtual void VisitPhraseClause(PhraseClause clause)
	{
	}

	/// <summary>
	/// Called from Visit for a sql clause.
	/// </summary>
	/// <param name="clause">query clause</param>
	protected virtual void VisitSqlClause(SqlClause clause)
	{
	}

	public static bool HasPrefix(string FID)
	{
		return ModelHelpers.SysString.StartWith(FID, "FLD_");
	}

	public static string NormalizePrefix(string FID)
	{
		if (FID == FieldCode.ClassicEntity) return FieldCode.ModernEntity;

		// Every "FLD_" in the string is replaced, not only the leading one.
		return FID.Replace("FLD_", "XFLD_");
	}

}
