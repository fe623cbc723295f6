using System;
using Valraria.Model;

/// <summary>
/// The shared predicates and value readers that SqlClauseBuilder hands to List.Exists, Where, Any and
/// its list helpers when it turns clause items into SQL.
/// </summary>
internal sealed class PredicateCache
{
	public static readonly PredicateCache Instance = new PredicateCache();

	public bool IsIntegerEmpty(IIntegerValue v) { return !ModelHelpers.HasValue(v); }
	public bool IsIntegerSet(IIntegerValue v) { return ModelHelpers.HasValue(v); }

	public bool IsNumericEmpty(INumeric v) { return !ModelHelpers.HasValue(v); }
	public double NumericValueOne(INumeric v) { return v.Value; }
	public double NumericValueTwo(INumeric v) { return v.Value; }

	public bool IsStringItemEmpty(StringItemKey k) { return !ModelHelpers.HasValue(k); }
	public bool IsStringItemSet(StringItemKey k) { return ModelHelpers.HasValue(k); }

	/// <summary>The item id a list entry stands for, as the parameters of the four list forms take it.</summary>
	public int ToIntOne(StringItemKey k) { return k.Id; }
	public int ToIntTwo(StringItemKey k) { return k.Id; }
	public int ToIntThree(StringItemKey k) { return k.Id; }
	public int ToIntFour(StringItemKey k) { return k.Id; }

	public bool IsIdentifiedKey(MxEntityKey k) { return ModelHelpers.HasValue(k); }
	public bool IsEntityKeyEmpty(MxEntityKey k) { return !ModelHelpers.HasValue(k); }
	public bool IsIdentifiedEntityKey(MxEntityKey k) { return ModelHelpers.HasValue(k); }

	/// <summary>A scope code naming a function ("@fn(...)") rather than a field.</summary>
	public bool IsParsableFunction(string code)
	{
		string func, body;
		return code != null && MxFunction.Parse(code, out func, out body);
	}
}
