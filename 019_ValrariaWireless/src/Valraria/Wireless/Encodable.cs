using System;
using System.Web;
using System.Web.UI;

namespace Valraria.Wireless
{
	/// <summary>
	/// A query-string parameter of a mobile page: its name and value, read from the page's request or given. The URL
	/// builders (UrlManagement) write it as name=value. A plain string converts to a nameless one, which a builder
	/// writes under its own parameter name, as it is (callers encode such strings themselves).
	/// </summary>
	[Serializable]
	public class Encodable
	{
		private readonly string name;
		private readonly string value;
		private readonly bool encode;

		/// <summary>The parameter <paramref name="name"/> of the page's query string (null when absent).</summary>
		public Encodable(Page page, string name)
		{
			this.name = name;
			this.value = page.Request.QueryString[name];
			this.encode = true;
		}

		/// <summary>The parameter <paramref name="name"/> with the given value; <paramref name="encode"/>: whether
		/// the value is URL-encoded when written (false: the value is written as it is).</summary>
		public Encodable(Page page, string name, bool encode, string value)
		{
			this.name = name;
			this.value = value;
			this.encode = encode;
		}

		private Encodable(string value)
		{
			this.value = value;
		}

		public static implicit operator Encodable(string value)
		{
			return value == null ? null : new Encodable(value);
		}

		/// <summary>The parameter's name (null for a plain string).</summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>The parameter's value.</summary>
		public string Value
		{
			get { return value; }
		}

		/// <summary>The parameter as written in a query string: name=value.</summary>
		public string KeyValue
		{
			get { return KeyValueAs(name); }
		}

		/// <summary>The parameter written under its own name, or under <paramref name="defaultName"/> when it has none.</summary>
		internal string KeyValueAs(string defaultName)
		{
			string v = value ?? "";
			return (name ?? defaultName) + "=" + (encode ? HttpUtility.UrlEncode(v) : v);
		}

		public override string ToString()
		{
			return value ?? "";
		}
	}
}
