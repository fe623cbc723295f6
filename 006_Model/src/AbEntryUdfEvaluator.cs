using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Mda = Valraria.Data;
using Mdm = Valraria.Model;
using Valraria.Model;
using Valraria.Model.Security;
using Valraria.Model.Query;
using Valraria.Model.Access;

/// <summary>
/// Turns the requested field codes into the custom field ids to load, and records whether the scope
/// asks for security, account manager or partner fields.
/// </summary>
class AbEntryUdfEvaluator : UdfEvaluator<Valraria.Model.AbEntrySchema>
{
	public bool HasSecurity {get;set;}
	public bool HasAccountManager {get;set;}
	public bool HasPartner {get;set;}
	
	public AbEntryUdfEvaluator(Valraria.Model.AbEntrySchema o) : base(o)
	{
		HasSecurity=false;
		HasAccountManager=false;
		HasPartner=false;
		Evaluators += CheckSecurity;
		Evaluators += CheckAccountManager;
		Evaluators += CheckPartner;
	}
	
	/// <summary>
	/// Codes are checked in order and the first match returns. One code adds three ids, and several
	/// codes share an id, so Udfs may get duplicates. Codes with no match go to the base evaluator.
	/// </summary>
	public override void EvaluateUdf(Mdm.FieldCode code, string scode)
	{
		if (scode==StringTableLoader.GetString(11531))
		{
			Udfs.Add(58850);
			return;
		}
		if (scode==StringTableLoader.GetString(54658))
		{
			Udfs.Add(58850);
			Udfs.Add(58852);
			Udfs.Add(58853);
			return;
		}
		if (scode==StringTableLoader.GetString(11533))
		{
			Udfs.Add(58850);
			return;
		}
		if (scode==StringTableLoader.GetString(51317))
		{
			Udfs.Add(58851);
			return;
		}
		if (scode==StringTableLoader.GetString(32064))
		{
			Udfs.Add(60030);
			return;
		}
		if (scode==StringTableLoader.GetString(51213))
		{
			Udfs.Add(60031);
			return;
		}
		if (scode==StringTableLoader.GetString(11538))
		{
			Udfs.Add(58852);
			return;
		}
		if (scode==StringTableLoader.GetString(11545))
		{
			Udfs.Add(58853);
			return;
		}
		if (scode==StringTableLoader.GetString(51325))
		{
			Udfs.Add(59900);
			return;
		}
		
		base.EvaluateUdf(code,scode);
	}
	
	void CheckSecurity(Mdm.FieldCode code, string name)
	{
		if (Mdm.FieldCode.Equals(name,StringTableLoader.GetString(29978)))
			HasSecurity=true;
	}
	
	void CheckAccountManager(Mdm.FieldCode code, string name)
	{
		if (Mdm.FieldCode.Equals(name,StringTableLoader.GetString(11848)))
			HasAccountManager=true;
	}
	
	void CheckPartner(Mdm.FieldCode code, string name)
	{
		// Either of two codes marks the partner field as requested.
		if (Mdm.FieldCode.Equals(name,StringTableLoader.GetString(54704)) || Mdm.FieldCode.Equals(name,StringTableLoader.GetString(54715)))
			HasPartner=true;
	}
}

class AbEntrySearch : AbEntryLoader,IAbEntrySearcher
{
	protected Mda.AbEntryList Entries;
	protected AbEntrySchema Schema;
	protected IScope Scope;
	protected IAbEntryObjectCache<IAbEntryObject> ObjectCache;
	
	public ErrorCode LastErrorCode {get; protected set;}
	
	#region ctor
	
	public AbEntrySearch( Mdm.AccessContext context, Action<IAbEntrySearcher> config=null) : base(context) 
	{
		LastErrorCode=ErrorCode.Unknown2;
		if (config!=null)
		{
			config(this);
		}
	}
	
	/// <summary>
	/// Populate the object with results from the database.
	/// </summary>
	/// <param name="top">
	/// Must be positive value to limit returned records to specified count.
	/// </param>
	public bool Read(AbEntrySchema sch, IScope scope, Clause q, int top)
	{
		return this.Read( sch, scope, q, new ReadOption(top) );
	}
	
	
	/// <summary>
	/// Read the AB records into a list.
	/// </summary>
	/// <param name="sch"></param>
	/// <param name="scope"></param>
	/// <param name="q"></param>
	/// <param name="options">
	/// The Top value of the options limits the returned records; no options reads all records.
	/// </param>
	/// <returns></returns>
	public bool Read(AbEntrySchema sch, IScope scope, Clause q, ReadOption options)
	{
		LastErrorCode=ErrorCode.Unknown;
		// The permission check runs before any query is built. A denied caller gets AccessDenied
		// and Entries is left unchanged.
		if (!CanReadEntries(null))
		{
			LastErrorCode=ErrorCode.AccessDenied;
			return false;
		}

		var cs = new AbEntryQueryHandler(accessContext,dateTimeContext);
		var sql = cs.Do(q);
		var ev = new AbEntryUdfEvaluator(sch);
		ev.Evaluate(scope);
		try
		{
			// Only custom-field reads load the security data, and only when the scope asked for
			// it. A null options passes 0, which reads all records.
			if (ev.HasUdfs)
				Entries = EntryAccess.ReadListFull( sql, ev.Udfs, ev.HasSecurity, options==null ? 0 : options.Top );
			else
				Entries = EntryAccess.ReadList( sql, options==null ? 0 : options.Top );
		}
		catch(Exception ex)
		{
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, sch, ex );
		}
		// The default-entry user keys are filled by cs.Do(q) above, so the query must be handled
		// before this loop. Each default entry is added to the results. A null result is skipped,
		// but a read error fails the whole search.
		foreach (string uik in cs.defaultEntryUserKeys)
		{
			Mda.DefaultEntry de=null;
			try
			{
				de=EntryAccess.ReadDefaultEntry(uik);
			}
			catch(Exception ex)
			{
				throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, sch, StringTableLoader.GetString(50399), ex );
			}
			if (de!=null)
			{
				if (Entries==null)
					Entries=new Mda.AbEntryList();
				Entries.Add(de);
			}
		}
		// Schema and Scope are set only on success, and the enumerator builds its objects from
		// them.
		Schema=sch;
		Scope=scope;
		LastErrorCode=ErrorCode.Ok;
		// This is true only when at least one entry or default entry was found.
		return Entries!=null && Entries.Count > 0;
	}
	
	/// <summary>
	/// Cache provider to discover and cache data objects.
	/// </summary>
	/// <param name="cache"></param>
	public void SetCache(IAbEntryObjectCache<IAbEntryObject> cache)
	{
		this.ObjectCache=cache;
	}

	#endregion //ctor
	#region Enumerator
	
	public IEnumerator<IAbEntryObject> GetEnumerator()
	{
		if ( Entries!=null )
		{
			// Objects are built and their fields loaded lazily, once per entry, on every
			// enumeration, so iterating twice repeats the work.
			foreach ( Mda.AbEntry dalAbEntry in Entries )
			{
				var entryObj=new EntryObject(Schema,dalAbEntry);
				LoadEntryFields(dalAbEntry, Scope, entryObj);
				yield return entryObj;
			}
		}	
	}
	
	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
	
	#endregion //Enumerator
	#region IPager
	
	/// <summary>
	/// DataAccess does not support a data access pager.
	/// </summary>
	/// <returns></returns>
	public bool IsPagingSupported()
	{
		return false;
	}
	
	/// <summary>
	/// DataAccess does not support a data access pager.
	/// </summary>
	/// <param name="options"></param>
	/// <returns></returns>
	public string GetNextPageKey(ReadOption options)
	{
		return null;
	}
	
	#endregion //IPager

	#region Impl
	
	/// <summary>
	/// Is true if a security handler is set and it allows reading.
	/// </summary>
	/// <param name="sd"></param>
	/// <returns></returns>
	private bool CanReadEntries(Valraria.Model.Security.ISecDescriptor2LvlEx sd)
	{
		if (abEntrySecHandler==null)
			return false;
		return abEntrySecHandler.CanRead();
	}
	
	#endregion //Impl
	#region IDisposable
	
	override protected void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}
	
	#endregion //IDisposable
}
