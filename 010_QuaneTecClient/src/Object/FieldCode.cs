using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// Holds a schema code. FullID is the path as given and ID is its last token. A code that does
	/// not start with '/' is relative.
	/// </summary>
	public class FieldCode
	{
		/// <summary> Exposed property primarily for LoadEntrySchema </summary>
		public string ID { get; protected set; }

		/// <summary> Used internally by SchemaCode, data contract client accessor and debugging output </summary>
		public string FullID { get; protected set; }

		/// <summary> Used internally by SchemaCode to differentiate special parsing cases. </summary>
		public bool IsRelative { get { return !FullID.StartsWith("/"); } }

		// quelle hack for root code!!!!
		private FieldCode() { ID = "/"; FullID = "/"; }

		/// <summary> Used internally by the SchemaCode property accessor code. The 'fcode' is used as is. </summary>
		public FieldCode(string fcode)
		{
			FullID = fcode;
			// Loops until ParseScode has consumed the whole code, so ID ends up as the last token.
			while (fcode != null)
			{
				// logic will set initial fcode to null!
				ID = MX.ParseScode(ref fcode, null);	
			}

			if (ID.StartsWith("/")) ID = ID.Substring(1);
		}

		/// <summary> Used internally by the SchemaCode parsing code. </summary>
		public FieldCode(FieldCode parent, string scode)
		{
			// Child tokens must be relative. The full id is the parent's full id and the child
			// token joined by '/'.
			if (scode.StartsWith("/"))
				throw new System.ArgumentException(string.Format("ERROR: FieldCode, invalid scode value, Can't start with /"));

			FullID = parent.FullID + "/" + scode;
			ID = scode;
		}

		public string GetFullCode()
		{
			return FullID;
		}

		/// <summary> Parse the SchemaCode to obtain the component ids in fully qualified form. </summary>
		public List<string> GetPath()
		{
			return ParsePath(FullID);
		}

		/// <summary>
		/// Returns the text after the first case-insensitive match of relativeTo, or the full id
		/// unchanged when there is no match.
		/// </summary>
		public string GetRelativeId(string relativeTo)
		{
			string ret = FullID;
			int idx = ret.IndexOf(relativeTo, 0, StringComparison.OrdinalIgnoreCase);
			if (idx < 0) return ret;

			return ret.Substring(idx + relativeTo.Length);
		}

		#region helpers
		protected List<string> ParsePath(string fcode)
		{
			List<string> ret = new List<string>();
			if (fcode.StartsWith("/"))
			{
				ret.Add("/");
				fcode = fcode.Substring(1);
			}

			string id = MX.ParseScode(ref fcode, null);
			// The token read on the pass that sets fcode to null is not added to the path.
			while (fcode != null)
			{
				ret.Add(id);
				id = MX.ParseScode(ref fcode, null);
			}

			return ret;
		}

		protected static string BuildScode(string id, List<string> path)
		{
			// A path that starts with "/" joins to "//...". For example, path ["/","A"] and id "B"
			// give "//A/B", which is trimmed to "/A/B".
			string ret = string.Join("/", string.Join("/", path), id);
			if (ret.StartsWith("//")) return ret.Remove(0,1);
			return ret;
		}
		#endregion
		/// <summary>
		/// Shared root code, whose ID and FullID are both "/".
		/// </summary>
		public static FieldCode Root = new FieldCode();

		public override string ToString()
		{
			return FullID;
		}
	}
}
