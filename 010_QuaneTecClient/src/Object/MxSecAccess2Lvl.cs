/*
 * Holds two access lists, write and read, each an MxSecAccess of uid keys. It has a value if
 * either list has one, and counts as public when the write list is public. Set, Clear, MakePublic
 * and CloneTo act on both lists.
 */
using System;
using System.Linq;
using System.Text;

namespace QuaneTec.Client.Object
{
	public class MxSecAccess2Lvl : MxValue
	{
		public MxSecAccess2LvlSchema Schema { get; protected set; }

		public override bool HasValue
		{
			get 
			{ 
				if (Write.HasValue) return true;
				if (Read.HasValue) return true;
				return false;
			}
		}

		public MxSecAccess Read { get; protected set; }
		public MxSecAccess Write { get; protected set; }

		public override string DisplayValue { get; set; }
		public bool IsPublic { get { return Write.IsPublic; } }

		public MxSecAccess2Lvl(MxSecAccess2LvlSchema sch)
		{
			// Read and Write are always created here, so HasValue and IsPublic can dereference
			// them.
			Schema = sch;
			Read = new MxSecAccess();
			Write = new MxSecAccess();
		}

		public bool Set(string fullAccessKey, string readAccessKey)
		{
			Clear();

			MxUidKey wkey = new MxUidKey();
			if (!wkey.TryParse(fullAccessKey)) return false;
			Write.Add(wkey);

			// If the read key fails to parse, false is returned while Write already holds the
			// write key.
			MxUidKey rkey = new MxUidKey();
			if (!rkey.TryParse(readAccessKey)) return false;
			Read.Add(rkey);

			return true;
		}

		public void MakePublic()
		{
			Write.MakePublic();
			Read.MakePublic();
		}

		public override void Clear()
		{
			Read.Clear();
			Write.Clear();
		}

		public override void CloneTo(MxObject v)
		{
			MxSecAccess2Lvl v2 = v as MxSecAccess2Lvl;
			if (v2 == null) throw new InvalidCastException();
			Read.CloneTo(v2.Read);
			Write.CloneTo(v2.Write);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (Write.HasValue) sb.AppendFormat("W:{0}", Write.ToString());
			if (Read.HasValue)
			{
				if (sb.Length == 0) sb.AppendFormat("R:{0}", Read.ToString());
				else sb.AppendFormat(", R:{0}", Read.ToString());
			}

			if (sb.Length == 0) sb.Append("NoValue");

			return sb.ToString();
		}
	}
}
