/*
 * Reads the corporate currency code with one scalar query on the inherited connection. The
 * optional constructor callback runs once on the new instance.
 */
using System;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;

internal class CurrencyAccess2 : AccessBase, ICurrencyAccess
{
	public CurrencyAccess2(IAccessContext accessContext, Action<ICurrencyAccess> initialize = null) : base(accessContext)
	{
		initialize?.Invoke(this);
	}

	public void SetSecurity(ISecContext sctx) { }

	public string ReadCorporateCurrencyCode()
	{
		string result = null;
		using (var sqlc = this.Connection.CreateCommand())
		{
			sqlc.CommandText = "select Curr_Code from MmDefCurTbl where MmDef_Code=1";
			// Convert.ToString turns a null or DBNull scalar into an empty string.
			result = Convert.ToString(sqlc.ExecuteScalar());
		}
		return result;
	}
}
