/*
 * An integer recurring-pattern key whose Value is the id's plain decimal text, so 42 gives "42".
 */
using System;

namespace Valraria.Model
{
	public class RecurringPatternKey : MxInt32KeyBase
	{
		public RecurringPatternKey() : base(EntityType.RecurringPattern) { }
		public RecurringPatternKey(KeySchema schema) : base(schema, EntityType.RecurringPattern) { }
		public override void Assign(int id)
		{
			Id = id;
			Value = Convert.ToString(id);
		}
	}
}
