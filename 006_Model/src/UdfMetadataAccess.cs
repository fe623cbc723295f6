/*
 * Translates textual UDF metadata into numeric flags on a UdfDefinitionRecord: a client-type code
 * from a list of names, a style id from one string, and an extra style bit from a boolean
 * attribute. Create only resets LastErrorCode to Ok and reports success, and the constructor only
 * hands the instance to the optional callback.
 */
using System;
using System.Collections.Generic;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;
using Valraria.Model.Query;

internal class UdfMetadataAccess : MxDisposable, IMetadataAccess
{
	public ErrorCode LastErrorCode { get; protected set; }
	public UdfMetadataAccess(AccessContext c, Action<IMetadataAccess> d)
	{
		if (d != null)
			d(this);
	}

	public Boolean Create(MetadataObject o)
	{
		LastErrorCode = ErrorCode.Ok;
		return true;
	}

	/// <summary>
	/// Names are checked in priority order and the first match wins, so a list holding both of the
	/// first two names gives 7. Only when none of the single-code names match are the last three
	/// names combined as bits 1, 2 and 4, so the first and third give 5. When none match at all,
	/// false is returned and ClientType is left unchanged.
	/// </summary>
	internal Boolean SetClientType(UdfDefinitionRecord c, List<String> d)
	{
		if (d.Contains(StringTableLoader.GetString(16642)))
		{
			c.ClientType = 7;
			return true;
		}

		if (d.Contains(StringTableLoader.GetString(16650)))
			c.ClientType = 0x8000;

		else if (d.Contains(StringTableLoader.GetString(16679)))
			c.ClientType = 0x20;

		else if (d.Contains(StringTableLoader.GetString(16684)))
			c.ClientType = 0x1000;

		else if (d.Contains(StringTableLoader.GetString(26936)))
			c.ClientType = 0x200;

		else if (d.Contains(StringTableLoader.GetString(26823)))
			c.ClientType = 0x200;

		else
		{
			UInt16 e = 0;

			if (d.Contains(StringTableLoader.GetString(16751)))
				e |= 1;

			if (d.Contains(StringTableLoader.GetString(16759)))
				e |= 2;

			if (d.Contains(StringTableLoader.GetString(16762)))
				e |= 4;

			if (e == 0)
				return false;

			c.ClientType = e;
		}
		return true;
	}

	/// <summary>
	/// Two names share 0x200; an unknown value returns false and leaves StyleId unchanged.
	/// </summary>
	internal Boolean SetStyle(UdfDefinitionRecord c, StringValue d)
	{
		UInt16 e;
		if (ModelHelpers.SysString.Equal(d.Value, StringTableLoader.GetString(59290)))
			e = 0;
		else
		if (ModelHelpers.SysString.Equal(d.Value, StringTableLoader.GetString(60659)))
			e = 0x100;
		else
		if (ModelHelpers.SysString.Equal(d.Value, StringTableLoader.GetString(61132)))
			e = 0x200;
		else
		if (ModelHelpers.SysString.Equal(d.Value, StringTableLoader.GetString(29473)))
			e = 0x200;
		else
		if (ModelHelpers.SysString.Equal(d.Value, StringTableLoader.GetString(57379)))
			e = 0x300;
		else
		if (ModelHelpers.SysString.Equal(d.Value, StringTableLoader.GetString(61406)))
			e = 0x2300;
		else
		if (ModelHelpers.SysString.Equal(d.Value, StringTableLoader.GetString(49275)))
			e = 0x600;
		else
			return false;
		c.StyleId = e;
		return true;
	}

	/// <summary>
	/// The bit is ORed into StyleId, so this must run after SetStyle, which overwrites the whole
	/// value; the 0x2300 style already carries it.
	/// </summary>
	internal void ApplyStyleFlags(UdfDefinitionRecord c, Attributes d)
	{
		d.GetValue(StringTableLoader.GetString(195868), (Boolean a) => c.StyleId |= (UInt32)(a ? 0x2000 : 0));
	}
}
