/*
 * Collects the fields that a query's clauses refer to. ClauseVisitor.Visit passes each field
 * clause to VisitFieldClause. That method adds one code per clause to Scodes, duplicates included.
 * For owner, restricted-key and classification clauses it also resolves the clause's values to
 * field schemas, which go into Entities. Entities keeps only the first schema stored under each
 * key.
 */
using System;
using System.Collections.Generic;
using Valraria.Model;
using Valraria.Model.Query;

internal class ClauseFieldCollector : ClauseVisitor
{
	public List<string> Scodes { get; protected set; }
	public Dictionary<string, MxFieldSchema> Entities { get; protected set; }	// FID:MxFieldSchema
	protected IAccessContext accessContext;

	public ClauseFieldCollector(IAccessContext c) 
	{
		this.accessContext = c;
		Entities = new Dictionary<string, MxFieldSchema>();
		Scodes = new List<string>();
	}

	protected override void VisitFieldClause (FieldClause clause)
	{
		// For these FIDs the clause must be an MxKeyClause, and for the classification FIDs below
		// a StringClause. Any other type leaves the cast null, and the member access then throws.
		if (ModelHelpers.SysString.Equals(clause.Code.FID, FieldCode.Owner, FieldCode.RestrictedKey))
		{
			var kc = clause as MxKeyClause;
			CollectKeys(kc.OP, kc.Items);
		}
		else if (ModelHelpers.SysString.Equals(clause.Code.FID, FieldCode.Classification_History, FieldCode.Classification_Current))
		{
			var sc = clause as StringClause;
			CollectStrings(sc.Items);
		}

		if (ModelHelpers.SysString.Equals(clause.Code.FID, FieldCode.EntitySecurity))
			Scodes.Add(FieldCode.SecurityCurrent);
		else            
			Scodes.Add(clause.Code.ID);
	}

	/// <summary>
	/// Keys without a value are skipped. `|=` does not short-circuit, so every key is collected,
	/// and the result is true if any one of them resolved. Empty input gives false.
	/// </summary>
	protected bool CollectKeys(string op, IEnumerable<MxKey> keys)
	{
		bool add = false;
		foreach (MxKey key in keys)
		{
			if (key.HasValue)
				add |= CollectKey(op, key.Value);
		}
		return add;
	}
	
	protected bool CollectKey(string op, string key)
	{
		MxFieldSchema se = null;

		// An Any_Entity key is stored as it is, with a null schema. Otherwise the leading code
		// read by ParseScode selects the schema, and the rest of key is resolved under it. A path
		// that does not resolve is also stored under Any_Entity.
		if (!ModelHelpers.EqualSysCaseless(key, FieldCode.Any_Entity))
		{
			var scode = FieldCode.ParseScode(ref key);

			se = ModelHelpers.GetSchema<MxFieldSchema>(accessContext, mfs => ModelHelpers.EqualSysCaseless(scode, mfs.Code.ID));
			if (se == null)
				return false;

			se = ResolveSubField(op, null, se, key);

			if (se != null)
				key = se.Code.FID;
			else
				key = FieldCode.Any_Entity;
		}

		if (!Entities.ContainsKey(key))
			Entities.Add(key, se);

		return true;
	}

	/// <summary>
	/// Returns the schema to record for the path left in scode. msv holds the nearest multi-value
	/// schema met so far, and it is the result when no branch returns. E.g. with op SMARTLIST, a
	/// multi-value me and a null scode, me is returned. With any other op, msv is returned, which
	/// is null on the call from CollectKey.
	/// </summary>
	protected MxFieldSchema ResolveSubField(string op, MxMultiValueSchema msv, MxFieldSchema me, string scode)
	{
		if (me is MxMultiValueSchema)
		{
			var msv2 = (MxMultiValueSchema)me;
			if (scode == null)
			{
				if (ModelHelpers.EqualSysCaseless(op, ClassicOP.SMARTLIST))
					return me;
			}
			else
			{
				var childscode = FieldCode.ParseScode(ref scode);
				return ResolveSubField(op, msv2, msv2[childscode], scode);
			}
		}

		else if (me is ItemEnumSchema)
		{
			if (scode != null && ModelHelpers.SysString.Equal(FieldCode.ParseScode(ref scode), FieldCode.LinkSource, FieldCode.TargetLink))
				return ResolveSubField(op, msv, (me as ItemEnumSchema).GetItemSchema(), scode);

			else if (ModelHelpers.EqualSysCaseless(op, ClassicOP.SMARTLIST))
				return me;
		}

		else if (me is MxMultiValueBaseSchema && scode != null)
		{
			var childscode = FieldCode.ParseScode(ref scode);
			return ResolveSubField(op, null, (me as MxMultiValueBaseSchema).GetProperty(childscode), scode);
		}

		return msv;
	}

	protected bool CollectStrings(IEnumerable<IStringValue> strings)
	{
		bool add = false;
		foreach (IStringValue str in strings)
		{
			if (str.HasValue)
				add |= CollectString(str.Value);
		}
		return add;
	}
	protected bool CollectString(string str)
	{
		MxFieldSchema se = ModelHelpers.GetSchema<MxFieldSchema>(accessContext, mfs => ModelHelpers.EqualSysCaseless(str, mfs.Code.ID));
		if (se == null)
			return false;

		if (!Entities.ContainsKey(se.Code.FID))
			Entities.Add(se.Code.FID, se);

		return true;
	}

}
