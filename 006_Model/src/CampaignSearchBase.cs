/*
 * Builds CampaignObjects from rows of a data record. When Scope is set, every binding in Accessors
 * reads its value into the object; when it is not, only a key is read from columns 0 and 1, and a
 * key that fails to assign or holds no value gives null. CampaignSearchReader sets Scope and
 * Accessors in Read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valraria.Model;
using Valraria.Model.Security;

internal class CampaignSearchBase : AccessBase
{
	protected CampaignSchema Schema;
	protected IScope Scope;
	protected List<SecureRecordBase.ColumnBinding> Accessors;

	public CampaignSearchBase(IAccessContext c)
	: base(c)
	{
		Schema = ModelHelpers.GetSchema<CampaignSchema>(c);
	}

	public CampaignObject ReadCampaign(IDataRecord d)
	{
		var g = Schema.CreateObject<CampaignObject>();
		if (Scope != null)
		{
			ApplyFieldValues(i => d[i], Scope, g);
		}
		else if (LoadKey(i => d[i], g.Key) == false)
		{
			return null;
		}
		return g;
	}

	/// <summary>
	/// The key string comes from column 0 and the int part from column 1.
	/// </summary>
	public bool LoadKey(Func<int, object> d, CampaignKey f)
	{
		var h = SecureRecordBase.DataColumn.ToStringValue(d.Invoke(0), null);
		var c = SecureRecordBase.DataColumn.ToInt32Value(d.Invoke(1), null);
		if (f.Assign(h, c) == false)
		{
			return false;
		}
		return f.HasValue;
	}

	public void SetSecurity(ISecContext sctx)
	{
	}

	public void ApplyFieldValues(Func<int, object> c, IScope d, CampaignObject e)
	{
		// Each binding reads from the record and writes into the object's property under the
		// binding's ID.
		foreach (var f in Accessors)
		{
			f.ReadInto(c, e[f.ID]);
		}
	}
}
