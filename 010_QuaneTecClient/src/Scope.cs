/*
 * A tree of property codes in which each code maps to a child Scope, or to null for a leaf. Trees
 * are built by parsing field-code strings. Parse uses MX.ParseScode to take the leading code, and
 * the ref argument returns the remainder, with null meaning none. Parse then recurses into the
 * child for that remainder, and a {..} or [..] list adds several children under one code. The
 * dictionary stays null until the first Add, so Count reads 0 and Contains and TryGetScope report
 * not found. CreateScope mirrors the nesting of an MxMultiValue instead.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Newtonsoft.Json;

using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
	public class Scope : IEnumerable< KeyValuePair<string,Scope> >
	{
		/// <summary>
		/// Keys compare through MX.CaselessSysComparer; a null value marks a leaf code.
		/// </summary>
		private Dictionary<string,Scope> data;

		public int Count { get { if (data == null) { return 0; } else { return data.Count; } } }

		public Scope()
		{
			data = null;
		}

		public Scope(string scode, Scope scope)
		{
			data = Create();
			data.Add(scode, scope);
		}

		public Scope(params string[] fcodes)
		{
			SetScope(fcodes);
		}

		public Scope(IEnumerable<string> fcodes)
		{
			SetScope(fcodes);
		}

		/// <summary>
		/// Deep copy: child scopes are copied recursively, null leaves stay null, and an empty
		/// source leaves data null.
		/// </summary>
		public Scope(Scope scp)
		{
			if (scp.Count > 0) {
				data = Create();
				foreach (string c in scp.GetScope()) {
					Scope s;
					if (scp.TryGetScope(c, out s) && s != null) {
						data.Add(c, new Scope(s));
					} else {
						data.Add(c, null);
					}
				}
			}
		}

		public static bool IsValid(Scope scope)
		{
			if (scope == null) {
				return false;
			}

			return scope.Count > 0;
		}

		/// <summary>
		/// Input that is not an MxMultiValue yields an empty Scope. Nested MxMultiValue properties
		/// become child scopes, and every other property becomes a leaf.
		/// </summary>
		public static Scope CreateScope(MxObject o)
		{
			Scope scope = new Scope();
			if (o is MxMultiValue) {
				foreach (KeyValuePair<string,MxObject> kv in ((MxMultiValue)o).GetProperties()) {
					if (kv.Value is MxMultiValue) {
						scope.Add(kv.Key, CreateScope(kv.Value));
					} else {
						scope.Add(kv.Key, null);
					}
				}
			}

			return scope;
		}

		public bool Contains(string scode)
		{
			if (data == null) {
				return false;
			}

			return data.ContainsKey(scode);
		}

		public IEnumerable<string> GetScope()
		{
			if (data == null) {
				return null;
			}

			return data.Keys;
		}

		public IEnumerator< KeyValuePair<string,Scope> > GetEnumerator()
		{
			if (data == null) {
				return null;
			}

			return data.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public bool TryGetScope(string scode, out Scope scp)
		{
			if (data != null) {
				return data.TryGetValue(scode, out scp);
			} else {
				scp = null;
			}

			return false;
		}

		public Scope GetPropertyScope(string scode)
		{
			Scope scope;

			if (TryGetScope(scode, out scope)) {
				return scope;
			}

			return null;
		}

		public void SetScope(IEnumerable<string> fcodes)
		{
			foreach (string fcode in fcodes) {
				Parse(fcode);
			}
		}

		/// <summary>
		/// Descends one level per code taken from fcode and returns the scope reached, which is
		/// null when the last code is a leaf.
		/// </summary>
		public static Scope GetHierarchyScope(Scope scope, string fcode)
		{
			string scode = MX.ParseScode(ref fcode);
			Scope pscope = scope.GetPropertyScope(scode);
			if (fcode != null) {
				return GetHierarchyScope(pscope, fcode);
			}

			return pscope;
		}

		public Scope Add(string fcode)
		{
			Parse(fcode);
			return this;
		}

		public void Add(string scode, Scope scope)
		{
			if (data == null) {
				data = Create();
			}

			// Dictionary.Add throws ArgumentException if the code is already present.
			data.Add(scode, scope);
		}


		protected void Parse(string fcode)
		{
			string scode;
			// A "$/"-prefixed code drops only the "$" and is stored whole as a leaf, e.g. "$/x"
			// becomes "/x", with no further splitting.
			if (fcode.StartsWith("$/")) {
				scode = fcode.Substring(1);
				fcode = null;
			} else {
				scode = MX.ParseScode(ref fcode);
			}

			Scope s;
			// A code already present takes the remainder into its existing child instead of being
			// added twice.
			if (TryGetScope(scode, out s)) {
				if (fcode != null) {
					s.Parse(fcode);
				}
			} else if (fcode != null) {
				AddAndParse(scode, fcode);
			} else {
				Add(scode, null);
			}
		}

		protected void AddAndParse(string scode, string pscode)
		{
			// are we dealing with a grouped property list
			Scope scope = new Scope();
			// Braces and brackets are treated alike. The inner text is split on commas and spaces,
			// and each entry is parsed into the same new child, so "{x, y}" gives that child the
			// codes x and y.
			if (pscode.StartsWith("{") && pscode.EndsWith("}")) {
				string[] codes = pscode.Substring(1, pscode.Length - 2).Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string s in codes) {
					scope.Parse(s);
				}
			} else if (pscode.StartsWith("[") && pscode.EndsWith("]")) {
				string[] codes = pscode.Substring(1, pscode.Length - 2).Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string s in codes) {
					scope.Parse(s);
				}
			} else {
				scope.Parse(pscode);
			}

			Add(scode, scope);
		}

		protected static Dictionary<string,Scope> Create()
		{
			// Created only on first use, so scopes that are never filled allocate no dictionary.
			return new Dictionary<string,Scope>(16, new MX.CaselessSysComparer());
		}

	}
}
