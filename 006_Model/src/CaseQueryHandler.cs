/*
 * Turns query clauses about case objects into filter strings for the data layer. Do sends
 * address-book entry, case status and UDF item clauses to their own builders and passes every
 * other clause to the base handler. The two ObjectClauseHandler overloads look through an object's
 * field names. For four field names from the string table they add an entry filter, then let the
 * base handler run. Build for entity-key clauses checks the operator and handles two field codes
 * itself. For a third it records matching user keys in EntryUserKeys before the base builder runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
internal class CaseQueryHandler : ValrariaDataQueryHandler<ICaseObject>
{
    /// <summary>
    /// Backing list for defaultEntryUserKeys. It grows across Build calls on the same instance and
    /// is never cleared in this class.
    /// </summary>
    protected List<string> EntryUserKeys;
    public List<string> defaultEntryUserKeys 
    {
    	get 
    	{
    		// Created on first read, so callers of the property never get null.
    		if (EntryUserKeys==null)
    		{
    			EntryUserKeys=new List<string>();
    		}
    		return EntryUserKeys;
    	}
    }
    public CaseQueryHandler(IAccessContext c,IDateTimeContext d):base(c,d)
    {
    }
    public override string Do(Clause o)
    {
    	string c=null;
    	if (o is AbEntryClause e)
    	{
    		c=BuildAbEntryFilter(e);
    	}else{
    		if (o is CaseStatusClause g)
    		{
    			// A status clause becomes a string clause. Each item is cast to IMultiValue, and
    			// the UdfItemKey property named by string-table entry 16533 is read for its value.
    			c=this.Build(new StringClause(g.OP,g.Schema,from t in g.Items select ((IMultiValue)t).Property<UdfItemKey>(StringTableLoader.GetString(16533)).Value));
    		}else{
    			if (o is UdfItemClause i)
    			{
    				// UDF item clauses become string clauses made from each item's key value.
    				c=this.Build(new StringClause(i.OP,i.Schema,from t in i.Items select t.Key.Value));
    			}else{
    				c=base.Do(o);
    			}
    		}
    	}
    	return c;
    }
    protected override void ObjectClauseHandler(string op, IObject o, ref List<string> ops)
    {
    	foreach (string f in o.GetScope())
    	{
    		// The value is cast to AbEntryObject only when the field name matches one of the four
    		// entries. Any other type under those names throws InvalidCastException.
    		IValue i=o[f];string m=f;
    		if (m==StringTableLoader.GetString(16642)
    			|| m==StringTableLoader.GetString(16529)
    			|| m==StringTableLoader.GetString(16762)
    			|| m==StringTableLoader.GetString(29347))
    		{
    			ops.Add(BuildAbEntryFilter(new AbEntryClause(op,((AbEntryObject)i).Schema,(IAbEntryObject)(AbEntryObject)i)));
    		}
    	}
    	base.ObjectClauseHandler(op,o,ref ops);
    }
    protected override void ObjectClauseHandler(string op, List<IObject> items, ref List<string> ops)
    {
    	// Only the first item's field names are scanned, so all items are assumed to share that
    	// scope. An empty list throws ArgumentOutOfRangeException here.
    	using (IEnumerator<string> f=items[0].GetScope().GetEnumerator())
    	{
    		while (f.MoveNext())
    		{
    			string m=f.Current;
    			IValue i=items[0][m];string n=m;
    			if (n==StringTableLoader.GetString(16642)
    				|| n==StringTableLoader.GetString(16529)
    				|| n==StringTableLoader.GetString(16762)
    				|| n==StringTableLoader.GetString(29347))
    			{
    				// One clause is built over all items by reading the same field m from each. m
    				// is declared inside the loop, so each lambda captures its own field name.
    				ops.Add(BuildAbEntryFilter(new AbEntryClause(op,((AbEntryObject)i).Schema,items.ConvertAll((IObject c) =>
    				{
    					return (AbEntryObject)c[m];
    				}))));
    			}
    		}
    	}
    	base.ObjectClauseHandler(op,items,ref ops);
    }
    protected string BuildAbEntryFilter(AbEntryClause c)
    {
    	string n1=c.OP;
    	// Only two operators are accepted. With entry 18245 the clause's LowerItem is used, and
    	// with the other one its Items list is used.
    	if (!(n1==StringTableLoader.GetString(18245)) && !(n1==StringTableLoader.GetString(18253)))
    	{
    		throw new DefaultQueryOperatorException(c);
    	}
    	if (c.Schema.Code.ID==StringTableLoader.GetString(16762))
    	{
    		if (c.OP==StringTableLoader.GetString(18245))
    		{
    			// For schema 16762 a missing value gives the fixed string 33131. The 16642 branch
    			// below throws instead.
    			if (!c.HasValue || !c.LowerItem.HasValue)
    			{
    				return StringTableLoader.GetString(33131);
    			}
    			IEnumerable<string> e=c.LowerItem.GetScope();
    			// The entry must expose exactly one field, the one named by entry 16533. If the
    			// scope is {16533, X}, the count is 2 and the error names X as the field that
    			// cannot be queried.
    			if (e.Count()!=1 || e.ElementAt(0)!=StringTableLoader.GetString(16533))
    			{
    				throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable,e.Except(new List<string>()
    				{
    					StringTableLoader.GetString(16533)
    				}).First(),c);
    			}
    			return string.Format(StringTableLoader.GetString(33050),c.LowerItem.Key.Value);
    		}else{
    			if (!c.HasValue)
    			{
    				throw new DefaultNullValueException(c);
    			}
    			return this.BuildEnum<IAbEntryObject>(this.GetValrariaDataOp(c),c.Items,(IAbEntryObject t) =>
    			{
    				IEnumerable<string> e=t.GetScope();
    				if (e.Count()!=1 || e.ElementAt(0)!=StringTableLoader.GetString(16533))
    				{
    					throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable,e.Except(new List<string>()
    					{
    						StringTableLoader.GetString(16533)
    					}).First(),c);
    				}
    				if (!t.Key.HasValue)
    				{
    					// An entry with no key gives the same fixed string as a missing single
    					// value.
    					return StringTableLoader.GetString(33131);
    				}
    				return string.Format(StringTableLoader.GetString(33050),t.Key.Value);
    			});
    		}
    	}else{
    		if (c.Schema.Code.ID==StringTableLoader.GetString(16642))
    		{
    			if (!c.HasValue || !c.LowerItem.HasValue)
    			{
    				throw new DefaultNullValueException(c);
    			}
    			if (c.OP==StringTableLoader.GetString(18245))
    			{
    				IEnumerable<string> e=c.LowerItem.GetScope();
    				if (e.Count()!=1 || e.ElementAt(0)!=StringTableLoader.GetString(16533))
    				{
    					throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable,e.Except(new List<string>()
    					{
    						StringTableLoader.GetString(16533)
    					}).First(),c);
    				}
    				return MxSearchString.MakeKEY(c.LowerItem.Key.Value);
    			}else{
    				return this.BuildEnum<IAbEntryObject>(this.GetValrariaDataOp(c),c.Items,(IAbEntryObject t) =>
    				{
    					IEnumerable<string> e=t.GetScope();
    					if (e.Count()!=1 || e.ElementAt(0)!=StringTableLoader.GetString(16533))
    					{
    						throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable,e.Except(new List<string>()
    						{
    							StringTableLoader.GetString(16533)
    						}).First(),c);
    					}
    					// Unlike the 16762 branch, this lambda does not check Key.HasValue before
    					// reading it.
    					return MxSearchString.MakeKEY(t.Key.Value);
    				});
    			}
    		}else{
    			// Schemas other than 16762 and 16642 are not supported.
    			throw new NotImplementedException();
    		}
    	}
    }
    protected override string Build(MxEntityKeyClause o)
    {
    	// The operator must appear in the schema's Queryable set before any field-specific
    	// handling.
    	bool d=o.Schema.Queryable.Contains(o.OP);
    	if (!d)
    	{
    		throw new DefaultQueryOperatorException(o);
    	}
    	// This field is matched by FieldCode.Equals on FID, while the other cases compare Code.ID
    	// strings.
    	bool e=FieldCode.Equals(o.Schema.Code.FID,StringTableLoader.GetString(33079));
    	if (e)
    	{
    		bool f=o.HasValue;
    		if (!f)
    		{
    			throw new DefaultNullValueException(o);
    		}
    		string m=o.OP;
    		if (!(m==StringTableLoader.GetString(18245)) && !(m==StringTableLoader.GetString(18253)))
    		{
    			throw new DefaultQueryOperatorException(o);
    		}
    		if (o.OP==StringTableLoader.GetString(18245))
    		{
    			if (!o.LowerItem.HasValue)
    			{
    				return StringTableLoader.GetString(33131);
    			}
    			return string.Format(StringTableLoader.GetString(33050),o.LowerItem.Value);
    		}else{
    			return this.BuildEnum<MxEntityKey>(this.GetValrariaDataOp(o),o.Items,(MxEntityKey t) =>
    			{
    				if (t.HasValue)
    				{
    					return string.Format(StringTableLoader.GetString(33050),t.Value);
    				}
    				return StringTableLoader.GetString(33131);
    			});
    		}
    	}else{
    		bool g=o.Schema.Code.ID==StringTableLoader.GetString(16485);
    		if (g)
    		{
    			if (!o.HasValue)
    			{
    				throw new DefaultNullValueException(o);
    			}
    			string m=o.OP;
    			if (!(m==StringTableLoader.GetString(18245)) && !(m==StringTableLoader.GetString(18253)))
    			{
    				throw new DefaultQueryOperatorException(o);
    			}
    			if (o.OP==StringTableLoader.GetString(18245))
    			{
    				// && binds tighter than ||, so this reads as OrRelated || (HasId &&
    				// !HasNumber). When OrRelated is true, Id is formatted even if HasId is false.
    				if (o.OrRelated || o.LowerItem.HasId && !o.LowerItem.HasNumber)
    				{
    					return string.Format(StringTableLoader.GetString(32961),o.LowerItem.Id);
    				}
    				// A LowerItem with both an id and a number, and OrRelated false, matches
    				// neither test and falls through to base.Build.
    				if (!o.LowerItem.HasId)
    				{
    					return StringTableLoader.GetString(32988);
    				}
    			}else{
    				// The multi-item form uses the fixed operator from entry 32897 rather than
    				// GetValrariaDataOp.
    				return this.BuildEnum<MxEntityKey>(StringTableLoader.GetString(32897),o.Items,(MxEntityKey t) =>
    				{
    					if (t.HasId && !t.HasNumber)
    					{
    						return string.Format(StringTableLoader.GetString(32961),t.Id);
    					}
    					return StringTableLoader.GetString(32988);
    				});
    			}
    		}else{
    			if (o.Schema.Code.ID==StringTableLoader.GetString(16533))
    			{
    				// This branch emits no filter itself. It only collects user keys as a side
    				// effect, then falls through to base.Build.
    				if (o.Count==1)
    				{
    					if (o.LowerItem.HasValue)
    					{
    						if (o.LowerItem.Id.StartsWith(StringTableLoader.GetString(30486)))
    						{
    							// Substring(1, Length - 4) drops the first character and the last
    							// three. For example, a 10-character id keeps characters 1 to 6.
    							// An id shorter than 4 characters throws
    							// ArgumentOutOfRangeException.
    							defaultEntryUserKeys.Add(new UidKey(o.LowerItem.Id.Substring(1,o.LowerItem.Id.Length - 4),false).Value);
    						}
    					}
    				}else{
    					if (o.Items.Exists((MxEntityKey t) =>
    					{
    						return t.HasId && t.Id.StartsWith(StringTableLoader.GetString(30486));
    					}))
    					{
    						// FindAll reuses the Exists predicate, so only items with an id that
    						// starts with the prefix are converted and added.
    						defaultEntryUserKeys.AddRange(from t in o.Items.FindAll((MxEntityKey t) =>
    						{
    							return t.HasId && t.Id.StartsWith(StringTableLoader.GetString(30486));
    						})
    												   select new UidKey(t.Id.Substring(1,t.Id.Length - 4),false).Value);
    					}
    				}
    			}
    		}
    	}
    	return base.Build(o);
    }
}
/// <summary>
/// Evaluates UDFs over a CaseSchema by passing the schema to the generic UdfEvaluator and adding no
/// behaviour of its own.
/// </summary>
internal class CaseUdfEvaluator : UdfEvaluator<CaseSchema>
{
    public CaseUdfEvaluator(CaseSchema c):base(c)
    {
    }
}
