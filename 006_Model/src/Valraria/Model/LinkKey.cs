/*
 * Entity key for links. Both constructors and Clear set EntityType to Link, and Clear does so
 * before calling base.Clear.
 */
namespace Valraria.Model
{
	public class LinkKey : MxEntityKeyBase
	{
		public const string ObjectName = "Link";

		public LinkKey()
			: base(StringTableLoader.GetString(63554))
		{
			base.EntityType = EntityType.Link;
		}

		public LinkKey(KeySchema schema)
			: base(schema, StringTableLoader.GetString(16684))
		{
			base.EntityType = EntityType.Link;
		}

		public override void Clear()
		{
			base.EntityType = EntityType.Link;
			base.Clear();
		}
	}
}
