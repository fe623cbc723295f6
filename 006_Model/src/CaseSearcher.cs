using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;

/// <summary>
/// Reads cases through `CaseAccess2` after a read-permission check. It turns the query clause into
/// a WHERE string and uses the full read when the scope includes UDFs. Default entries whose keys
/// the query builder collected are then added to the list. Enumeration wraps each case and copies
/// the scoped fields into it. `LastErrorCode` is `Unknown2` before any read, `Unknown` while a read
/// runs or if it throws, and `NoReadPermission` or `Ok` after it.
/// </summary>
internal class CaseSearcher : CaseReaderBase2, ISearcher<ICaseObject>, ICaseSearcher
{
	private ErrorCode lastErrorCode;

	public ErrorCode LastErrorCode {
		get { 
			return lastErrorCode;	
		}
		
		protected set { 
			lastErrorCode = value;	
		}
	}

	protected CSCaseList caseList;
	protected CaseSchema caseSchema;
	protected IScope searchScope;

	public CaseSearcher(AccessContext c, Action<ICaseSearcher> onInit) : base(c) {
		LastErrorCode = ErrorCode.Unknown2;
		onInit?.Invoke(this);
	}
	
	public bool Read(CaseSchema schema, IScope scope, Clause q, int top) {
		return this.Read(schema, scope, q, new ReadOption(top));
	}
	public bool Read(CaseSchema schema, IScope scope, Clause q, ReadOption options) {
		LastErrorCode = ErrorCode.Unknown;

		if (!accessContext.Security.CaseHandler.CanRead()) {
			LastErrorCode = ErrorCode.NoReadPermission;
			return false;
		}

		CaseQueryHandler builder = new(accessContext, dateTimeContext);
		CaseUdfEvaluator fields = new(schema);
		fields.Evaluate(scope);
		// `Do` must run before the loop below, since it fills `defaultEntryUserKeys`.
		string whereClause = builder.Do(q);
		try {
			if (fields.HasUdfs)
				caseList = CaseAccess2.ReadListFull(whereClause, fields.Udfs, options.Top);
			else
				caseList = CaseAccess2.ReadList(whereClause, options.Top);
		}
		catch (Exception e) {
			// Data-layer failures are rethrown wrapped with the schema, so `LastErrorCode` stays
			// `Unknown`.
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, schema, e);
		}

		foreach(string entryKey in builder.defaultEntryUserKeys) {
			DefaultCSCaseEntry des = null;
			try {
				des = CaseAccess2.ReadDefaultCSCaseEntry(entryKey);
			} catch (Exception e) {
				throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, schema, StringTableLoader.GetString(32908), e);
			}
			if (des != null ) {
				// The list is created here if the main read returned none, so default entries
				// alone can satisfy the search.
				if (caseList == null)
					caseList = new();
				caseList.Add(des);
			}
		}
		
		caseSchema = schema;
		searchScope = scope;

		LastErrorCode = ErrorCode.Ok;

		// Success requires at least one case, so an empty result returns false even though the
		// code is `Ok`.
		return caseList != null && caseList.Count > 0;
	}

	public bool IsPagingSupported() {
		return false;
	}

	public string GetNextPageKey(ReadOption options) {
		return null;
	}

	public IEnumerator<ICaseObject> GetEnumerator()
	{
		if (this.caseList != null)
		{
			foreach (CSCase csNetCase in this.caseList)
			{
				ICaseObject t = new ValidatedCaseObject(caseSchema, csNetCase);
				CopyScopedFields(csNetCase, searchScope, t);
				yield return t;
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return this.GetEnumerator();
	}
	
}
