/*
 * Enum of MxUidKey items, instantiated by MxUidKeyEnumSchema.CreateObject.
 */
using System;

namespace QuaneTec.Client.Object
{
	public class MxUidKeyEnum : MxEnum<MxSchema, MxUidKey>
	{
		public MxUidKeyEnum(MxUidKeyEnumSchema sch) : base(sch) { }
	}
}
