/*
 * List of entity keys built on MxListEnum, optionally filled from a sequence; its Compact does
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;

namespace Valraria.Model
{
	public class MxKeyEnum : MxListEnum<MxEntityKey>
	{
		#region Constructors

		public MxKeyEnum() : base()
		{
		}

		public MxKeyEnum(IEnumerable<MxEntityKey> keys) : base(keys)
		{
		}
		#endregion

		#region Overridden Methods

		public override void Compact(IValue o)
		{
		}
		#endregion
	}
}
