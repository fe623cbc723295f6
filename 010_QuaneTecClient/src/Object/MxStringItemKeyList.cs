/*
 * Key list that accepts a bare JSON string as one more item and, from an array, turns string
 * elements into item keys.
 */
using Newtonsoft.Json.Linq;

using System;

namespace QuaneTec.Client.Object
{
	public class MxStringItemKeyList : MxList<MxStringItemKey>
	{
		// Constructors
		public MxStringItemKeyList() { }
		public MxStringItemKeyList(MxStringItemKeyListSchema sch) : base(sch) { }

		// Methods
		internal override Scope ParseJson(JToken jt, bool createScope = false)
		{
			// A lone string is appended to the current items without resetting them.
			if (jt.Type == JTokenType.String) {
				this.Add(new MxStringItemKey(jt.ToObject<string>()));
				return null;
			}

			return base.ParseJson(jt, createScope);
		}

		protected override void ParseJsonItems(JArray jarr)
		{
			if (jarr != null) {
				SetNoItems();
				foreach (var jT in jarr) {
					// Non-string array elements are skipped without error.
					if (jT.Type == JTokenType.String) {
						this.Add(new MxStringItemKey(jT.ToObject<string>()));
					}
				}
			} else {
				this.Clear();
			}
		}
	}
}
