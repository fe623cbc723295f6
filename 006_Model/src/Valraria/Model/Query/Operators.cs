namespace Valraria.Model.Query
{
	/// <summary>The operators of logical clauses (Clause.LogicalOperators).</summary>
	public static class Conjunction
	{
		public const string And = "and";
		public const string Or = "or";
		public const string AndNot = "and not";
		public const string OrNot = "or not";
	}

	/// <summary>The comparison operators of field clauses (Clause.FieldOperators).</summary>
	public static class Operator
	{
		public const string EqualTo = "=";
		public const string NotEqualTo = "<>";
	}
}

namespace Valraria.Model.Access
{
	/// <summary>
	/// The clause operators the in-memory query evaluator handles, spelled as in Clause.FieldOperators
	/// and Clause.LogicalOperators.
	/// </summary>
	internal static class OPs
	{
		public const string EQUAL = "=";
		public const string NOT_EQUAL = "<>";
		public const string GREATER = ">";
		public const string GREATEREQUAL = ">=";
		public const string LESS = "<";
		public const string LESSEQUAL = "<=";
		public const string LIKE = "like";
		public const string NOT_LIKE = "not like";
		public const string CONTAIN_START = "begin";
		public const string BETWEEN = "between";
		public const string NOT_BETWEEN = "not between";
		public const string IN = "in";
		public const string NOT_IN = "not in";
		public const string AND = "and";
		public const string OR = "or";
	}
}

namespace Valraria.Model.Query
{
	/// <summary>The aggregate functions a field may offer in its Aggregatable list.</summary>
	public static class Aggregate
	{
		public const string Count = "count";
		public const string Max = "max";
		public const string Min = "min";
		public const string Sum = "sum";
	}
}

namespace Valraria.Model
{
	/// <summary>The aggregate functions, as the field schemas name them.</summary>
	public static class Aggregation
	{
		public const string Count = Query.Aggregate.Count;
	}

	/// <summary>The aggregate functions, as the address schema names them.</summary>
	public static class LogicalOperator
	{
		public const string Max = Query.Aggregate.Max;
	}
}

namespace Valraria.Model.Query
{
	/// <summary>Display operators of a field's Queryable list, as the schemas name them.</summary>
	public static class MxOperator
	{
		public const string EqualTo = "eq";
		public const string NotEqualTo = "neq";
		public const string Contains = "ct";
		public const string DoesNotContain = "nct";
	}
}
