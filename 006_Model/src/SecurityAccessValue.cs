/*
 * Reads a two-level security status, full and read access, from up to three columns into a
 * SecStatus2LvlField. The caller sets the public column and owner fields before ReadInto runs.
 */
using System;
using Valraria.Model;
using Valraria.Model.Security;

internal class SecurityAccessValue : SecureRecordBase.ColumnBinding
{
	#region represent an ISecDescriptor2Lvl instance for updating security
	protected class SecurityDescriptor : ISecDescriptor2Lvl
	{
		public string FullAccess { get; set; }

		public string ReadAccess { get; set; }
	}
	#endregion

	public SecureRecordBase.DataColumn fullAccessSource;
	public SecureRecordBase.DataColumn readAccessSource;
	public SecureRecordBase.DataColumn defaultAccessSource;
	public string ownerCode;

	protected SecHandler2LvlBase securityHandler;
	protected IScope scope;

	public SecurityAccessValue(string code) : base(code) { }

	public SecurityAccessValue(SecHandler2LvlBase secHandler, SecStatus2LvlSchema fieldSchema, IScope scope = null) : base(fieldSchema.Code.ID)
	{
		securityHandler = secHandler;
		this.scope = scope;
	}

	#region Implement ColumnBinding
	public override void WriteFrom(Action<int, object> retrieve, IValue field)
	{
		// not supported
	}

	public override void ReadInto(Func<int, object> fetch, IValue field)
	{
		// field must be a SecStatus2LvlField, or value is null at the Update call. Full and read
		// access each fall back to the default when empty. A non-empty default equal to ownerCode
		// then overrides both. E.g. default A, full empty, read B: with ownerCode A both become A;
		// otherwise full is A and read is B.
		var value = field as SecStatus2LvlField;
		var desc = new SecurityDescriptor();

		string defaultAccess = SecureRecordBase.DataColumn.ReadString(fetch, defaultAccessSource, "");
		if (defaultAccess == null)
			defaultAccess = string.Empty;

		string fullAccess = SecureRecordBase.DataColumn.ReadString(fetch, fullAccessSource, "");
		if (!string.IsNullOrEmpty(fullAccess))
			desc.FullAccess = fullAccess;
		else
			desc.FullAccess = defaultAccess;

		string readAccess = SecureRecordBase.DataColumn.ReadString(fetch, readAccessSource, "");
		if (!string.IsNullOrEmpty(readAccess))
			desc.ReadAccess = readAccess;
		else
			desc.ReadAccess = defaultAccess;

		if (!string.IsNullOrEmpty(defaultAccess)
			&& defaultAccess == ownerCode)
		{
			desc.FullAccess = ownerCode;
			desc.ReadAccess = ownerCode;
		}

		// The handler and scope come from the second constructor; the code-only constructor leaves
		// both null.
		value.Update(securityHandler, desc, scope);
	}

	public override void Remap(SqlClauseBuilder driver, SecureRecordBase.NamedSource code, Func<string, string> except = null)
	{
		throw new NotSupportedException();
	}
	#endregion
}
