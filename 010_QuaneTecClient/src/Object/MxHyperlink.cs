using System;
using System.Linq;

namespace QuaneTec.Client.Object {
	public class MxHyperlink : MxValue {

		protected string _url;
		protected string _text;

		public MxHyperlinkSchema Schema { get; protected set; }

		public override bool HasValue => Value != null;

		public string Value {
			// URL and text joined by one space; if either part is empty only the URL is returned,
			// which may be null.
			get => string.IsNullOrEmpty(_text) ? _url : string.IsNullOrEmpty(_url) ? _url : string.Join(" ", _url, _text);
			set => Assign(value);
		}

		public string URL {
			get => _url;
			set => Assign(value, _text);
		}

		public string Text {
			get => _text;
			set => Assign(_url, value);
		}

		public override string DisplayValue {
			get => Value;
			set => Assign(value);
		}

		public bool Assign(string url, string text) {
			if (string.IsNullOrEmpty(url)) {
				// An empty or null URL keeps the text as given; otherwise the URL is trimmed and a
				// null text becomes empty.
				_url = url;
				_text = text;
			}
			else {
				_url = url.Trim();
				_text = string.IsNullOrEmpty(text) ? string.Empty : text;
			}
			return true;
		}

		public bool Assign(string value) {
			if (value is null) {
				_url = null;
				_text = null;
			}
			else {
				// Splits at the first space only, so "u a b" gives URL "u" and text "a b".
				var split = value.TrimStart().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
				// Whitespace-only input gives an empty URL and text, which still counts as a
				// value.
				if (split.Count() == 0) {
					_url = string.Empty;
					_text = string.Empty;
				}
				else {
					_url = split[0];
					_text = split.Count() > 1 ? split[1] : string.Empty;
				}
			}
			return true;
		}

		public MxHyperlink() {
			Schema = null;
			Value = null;
		}

		public MxHyperlink(string value) {
			Schema = null;
			Value = value;
		}

		public MxHyperlink(MxHyperlinkSchema sch) {
			Schema = sch;
			Value = null;
		}

		public MxHyperlink(MxHyperlinkSchema sch, string value) {
			Schema = sch;
			Value = value;
		}

		/// <summary>
		/// This clones this value in to another
		/// </summary>
		/// <param name="v">The target to clone to</param>
		/// <exception cref="InvalidCastException">If the target type is invalid</exception>
		public override void CloneTo(MxObject v) {
			var dst = v as MxHyperlink;
			if (dst == null) {
				throw new InvalidCastException();
			}

			// An empty source clears the target rather than leaving it unchanged.
			if (!HasValue) {
				dst.Clear();
				return;
			}

			// Copies through the joined Value, so the text is split again at the first space.
			dst.Value = Value;
		}

		/// <summary>
		/// Clears the value
		/// </summary>
		public override void Clear() => Value = null;

		/// <summary>
		/// Returns the display value as a string
		/// </summary>
		public string ToDisplayValue() => Value;

		/// <summary>
		/// A human-readable string of the value the object is holding
		/// </summary>
		/// <returns>A string of the value</returns>
		public override string ToString() => HasValue ? $"\"{Value}\"" : "NoValue";
	}
	public class MxHyperlinkSchema : MxSchema {
		public MxHyperlinkSchema(MxEnvironment env, FieldCode code) : base(env, code) { }
		public MxHyperlinkSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) { }
		public override MxObject CreateObject() => new MxHyperlink(this);
	}
}
