using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
	/// <summary>
	/// The set of field codes a read or write covers. A dotted code ("Address.City") puts the part
	/// after the dot into the property scope of the part before it, so the scope contains "Address"
	/// and GetPropertyScope("Address") contains "City". A scope set from null covers every field.
	/// </summary>
	public class Scope : IScope
	{
		private readonly List<string> codes = new List<string>();
		private readonly Dictionary<string, Scope> properties = new Dictionary<string, Scope>(StringComparer.OrdinalIgnoreCase);
		private bool all;

		public Scope()
		{
		}

		public Scope(params string[] codes) : this((IEnumerable<string>)codes)
		{
		}

		public Scope(IEnumerable<string> codes)
		{
			if (codes != null)
				foreach (var code in codes)
					Add(code);
		}

		public Scope(IScope scope)
		{
			SetScope(scope);
		}

		public int Count { get { return codes.Count; } }

		/// <summary>Adds a code once; a null or empty code is ignored.</summary>
		public void Add(string scode)
		{
			if (string.IsNullOrEmpty(scode))
				return;
			var dot = scode.IndexOf('.');
			var head = dot > 0 ? scode.Substring(0, dot) : scode;
			if (!codes.Contains(head, StringComparer.OrdinalIgnoreCase))
				codes.Add(head);
			if (dot > 0)
			{
				Scope sub;
				if (!properties.TryGetValue(head, out sub))
					properties.Add(head, sub = new Scope());
				sub.Add(scode.Substring(dot + 1));
			}
		}

		/// <summary>Adds a code together with the scope of its properties.</summary>
		public void Add(string scode, IScope propertyScope)
		{
			Add(scode);
			if (!string.IsNullOrEmpty(scode) && propertyScope != null)
				properties[scode] = new Scope(propertyScope);
		}

		public void Remove(string scode)
		{
			codes.RemoveAll(c => string.Equals(c, scode, StringComparison.OrdinalIgnoreCase));
			properties.Remove(scode);
		}

		public void Clear()
		{
			codes.Clear();
			properties.Clear();
			all = false;
		}

		public bool Contains(string scode)
		{
			return all || codes.Contains(scode, StringComparer.OrdinalIgnoreCase);
		}

		public IEnumerable<string> GetScope()
		{
			return codes.ToList();
		}

		/// <summary>
		/// The scope of a property's own fields: the codes given after its dot, or, for a property
		/// named without sub-codes (or in a scope covering every field), a scope covering every field
		/// of it. A property outside the scope gets an empty scope.
		/// </summary>
		public IScope GetPropertyScope(string scode)
		{
			Scope sub;
			if (properties.TryGetValue(scode, out sub))
				return sub;
			var result = new Scope();
			if (Contains(scode))
				result.all = true;
			return result;
		}

		/// <summary>Copies another scope, with its property scopes; null makes this scope cover every field.</summary>
		public void SetScope(IScope scope)
		{
			Clear();
			if (scope == null)
			{
				all = true;
				return;
			}
			var other = scope as Scope;
			if (other != null && other.all)
				all = true;
			foreach (var code in scope.GetScope())
			{
				Add(code);
				Scope sub;
				if (other != null)
				{
					if (other.properties.TryGetValue(code, out sub))
						properties[code] = new Scope(sub);
				}
				else
				{
					var ps = scope.GetPropertyScope(code);
					if (ps != null && ps.GetScope().Any())
						properties[code] = new Scope(ps);
				}
			}
		}

		/// <summary>
		/// True when the scope asks for no field beyond the given ones (a null scope asks for all).
		/// </summary>
		public static bool HasLessOrAll(IScope scope, params string[] codes)
		{
			if (scope == null || (scope is Scope && ((Scope)scope).all))
				return false;
			return scope.GetScope().All(c => codes.Contains(c, StringComparer.OrdinalIgnoreCase));
		}

		/// <summary>True when the scope holds exactly the given fields.</summary>
		public static bool HasOnly(IScope scope, params string[] codes)
		{
			if (!HasLessOrAll(scope, codes))
				return false;
			return codes.All(c => scope.Contains(c));
		}

		/// <summary>
		/// Follows a dotted path of properties down the scope; null when the scope or any step is
		/// missing.
		/// </summary>
		public static IScope GetHierarchyScope(IScope scope, string path)
		{
			if (scope == null || string.IsNullOrEmpty(path))
				return scope;
			foreach (var step in path.Split('.'))
			{
				if (scope == null || !scope.Contains(step))
					return null;
				scope = scope.GetPropertyScope(step);
			}
			return scope;
		}

		public override string ToString()
		{
			return all ? "*" : string.Join(",", codes);
		}
	}
}

namespace Valraria.Model
{
	/// <summary>The Scope tests, called on any IScope.</summary>
	public static class ScopeExtensions
	{
		public static bool HasLessOrAll(this IScope scope, params string[] codes)
		{
			return Scope.HasLessOrAll(scope, codes);
		}

		public static bool HasOnly(this IScope scope, params string[] codes)
		{
			return Scope.HasOnly(scope, codes);
		}
	}
}

namespace Valraria.Model
{
	/// <summary>
	/// The scope of the fields an object holds that its schema knows, used to read an object back
	/// after it was saved.
	/// </summary>
	public class CloneScope : Scope
	{
		public CloneScope(IScope source, MxMultiValueSchema schema)
		{
			if (source == null)
				return;
			foreach (var code in source.GetScope())
				if (schema == null || schema.Contains(code))
					Add(code);
		}
	}
}
