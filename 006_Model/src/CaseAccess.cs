/*
 * Implements create, update, delete and mandatory-field validation for case objects against a case
 * store reached through CaseAccess2. Create and Update follow one path: validate against the
 * schema, check the security handler, evaluate a CaseUdfEvaluator over the object, place the
 * target case in mCase, copy the object's fields into it with WriteScopedFields, then call
 * SaveCase inside the guard from OpenOperation. Afterwards they either re-read the stored case
 * with RefreshCase or only parse its key back into the object. mCase is the shared state: Create
 * builds it or LoadCase fills it, and SaveCase and RefreshCase then read it. Validate walks the
 * object's scope recursively through CollectMandatoryChecks.
 */
using System;
using System.Collections.Generic;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using Valraria.Model.Mandatory;
using Valraria.Data;

internal class CaseAccess : CaseReaderBase2, ICaseAccess
{
	
	/// <summary>
	/// Set by Create or by a successful LoadCase and read by SaveCase and RefreshCase, so it keeps
	/// the last case worked on between calls.
	/// </summary>
	private CSCase mCase;
	
	/// <summary>
	/// The optional callback receives the finished instance, so a caller can configure it inline.
	/// </summary>
	public CaseAccess(AccessContext c, Action<ICaseAccess> d = null) : base (c)
	{
		if(d != null) 
			d(this);
	}
	
	#region IAccess implementation
	
	public bool Create(ICaseObject o, CaseAccessOptions opt)
	{
		do
		{
			string error = null;
			// Schema validation runs before the permission check and before any data access, and
			// its error text goes into the exception.
			if(o.Schema.Validate(o, ref error) == false)
				throw new ObjectValidationException(ErrorCode.CreateValidationFail, StringTableLoader.GetString(16679), error);
				
			if(!accessContext.Security.CaseHandler.CanCreate())
				throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);

			
			//###
			//Prepare the case object that will be written 
			DefaultCSCaseEntry entry = null;
			
			System.Collections.Generic.List<MxField> udfOptions = null;
			
			// With IgnoreDefault, entry and udfOptions stay null, so the case is built without
			// defaults and the UDF merge below is skipped.
			if(!opt.IgnoreDefault)
				entry = PrepareDefaultCSCaseEntry(o, ref udfOptions);
			
			AbEntryKey defaultAbKey = GetCaseEntryKey(o);
			
			// Three shapes: default key with entry, default key alone, or an empty case when no
			// default key has a value.
			if(ModelHelpers.HasValue(defaultAbKey)) {
				if(entry != null) {
					mCase = new CSCase(defaultAbKey.Value, entry, CaseAccess2); 
				}
				else {
					mCase = new CSCase(defaultAbKey.Value);
				}
			}
			else {
				mCase = new CSCase();
			}
			
			//set the field labels (store them on the data object)
			mCase.SetFieldLabels(accessContext.AddressBookKey, accessContext.CurrentUserId);
			
			// CreateWithKey requires a non-empty o.Key.Id and replaces the case key with the
			// caller's key.
			if(opt.CreateWithKey) {
			
				if(string.IsNullOrEmpty(o.Key.Id))
					throw new InvalidKeyException(o.Schema, (string)null);
				
				mCase.ResetKey(o.Key.Value);
			}
			
			
			//Evaluate the write context once, before the write
			var writeContext = new CaseUdfEvaluator(o.Schema);
			
			writeContext.Evaluate(o);
			
			//Add the multivalue UDFs of the default entry to the write context
			//unless the write context already holds them
			if(udfOptions != null) {
				InsertFields = udfOptions;
				if(InsertFields.Count > 0) {
					// The loop enumerates a ConvertAll copy of the option list ids, and
					// InsertFields is the same list as udfOptions, so RemoveAll does not disturb
					// it; e.g. with ids A and B and A already in the evaluator, fields with A are
					// dropped and B is added to Udfs.
					foreach(var mvudf in 
					        udfOptions.ConvertAll(c => c.OptionListId))
					{
						if(writeContext.Udfs.Contains(mvudf))
							InsertFields.RemoveAll(c => c.OptionListId == mvudf);
						else
							writeContext.Udfs.Add(mvudf);
					}
				}
			}
			
			WriteScopedFields(o, o, mCase, true);
		
			// The guard is disposed in finally even when SaveCase throws, and a null guard is
			// tolerated.
			IDisposable stateguard = OpenOperation();
			
			try{
				SaveCase(true, writeContext, o);
			}
			finally {
				if(stateguard != null)
					stateguard.Dispose();
			}
			
			
			// ReadAfterSave copies the stored values back into o; otherwise only the key assigned
			// by the store is parsed into o.Key.
			if(opt.ReadAfterSave)
				RefreshCase(o, o, writeContext);
			else 
				o.Key.TryParse(mCase.Key);						
		}
		while(false);
		
		// Always true; every failure surfaces as an exception.
		return true;
	}
	/// <summary>
	/// Reads the default entry for the logged-in user, wrapping read errors in DataLayerException,
	/// then loads that entry's UDF fields into the ref list.
	/// </summary>
	private Valraria.Data.DefaultCSCaseEntry PrepareDefaultCSCaseEntry(Valraria.Model.ICaseObject sender, ref System.Collections.Generic.List<Valraria.Data.MxField> udf)
	{
		Valraria.Data.DefaultCSCaseEntry d;
		try{
			d = CaseAccess2.ReadDefaultCSCaseEntry(CaseAccess2.GetLoggedInUserKey());
		}
		catch(Exception x) {
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, sender.Schema, StringTableLoader.GetString(32908), x);
		}
		udf = ReadUdfFields(d.Key);
		return d;
	}
	
	/// <summary>
	/// Unlike Create, this evaluates the UDFs before loading, so LoadCase can read the existing
	/// case together with those UDFs; a missing case throws ObjectNotFoundException.
	/// </summary>
	public bool Update(ICaseObject o, CaseAccessOptions opt)
	{
		do
		{
			string error = null;
			if(o.Schema.Validate(o, ref error) == false)
				throw new ObjectValidationException(ErrorCode.UpdateValidationFail, StringTableLoader.GetString(16679), error, o.Key);
			
			if(!accessContext.Security.CaseHandler.CanUpdate())
				throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);
			
			
			//Evaluate the write context once, before the write
			var writeContext = new CaseUdfEvaluator(o.Schema);
			
			writeContext.Evaluate(o);
			
			//Load the target data to update
			if(!LoadCase(o.Key.Value, writeContext, o))
				throw new ObjectNotFoundException(o.Schema, o.Key);
				
			WriteScopedFields(o, o, mCase, false);
		
			IDisposable stateguard = OpenOperation();
			
			try{
				SaveCase(false, writeContext, o);
			}
			finally {
				if(stateguard != null)
					stateguard.Dispose();
			}
			
			if(opt.ReadAfterSave)
				RefreshCase(o, o, writeContext);
			else 
				o.Key.TryParse(mCase.Key);
		}
		while(false);
		
		return true;
	}
	
	/// <summary>
	/// The case is loaded inside the operation guard before deleting; with a null evaluator
	/// LoadCase does a plain read, and a missing case throws ObjectNotFoundException.
	/// </summary>
	public void Delete(ICaseObject o)
	{
		if(!accessContext.Security.CaseHandler.CanDelete())
			throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);
		
		using(OpenOperation()) {		
			if(LoadCase(o.Key.Value, null, o)) {
				try {
					CaseAccess2.Delete(o.Key.Value);
				}
				catch(Exception x) {
					throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, o.Schema, x);
				}
			}
			else {
				throw new ObjectNotFoundException(o.Schema, o.Key);
			}
		}
	}
	
	public void Validate(ICaseObject o, ref List<ValidationFieldCheck> v)
	{
		// Any list passed in is replaced, so results never mix with earlier ones.
		v = new List<ValidationFieldCheck>();
		
		var dummy = new CSCase();
		var udfs = UdfHelper.GetNeededFieldsForMandatoryCheck(dummy);
		
		var udfNeeders = new CaseFormulaFieldMap();
		var val = udfNeeders.GetFieldValueList(udfs, o);
		var evaluated = new HashSet<string>();
		
		var cust = accessContext.Mandatory;
		
		var dic = UdfHelper.GetCalculatedMandatoryFields(dummy, val.ToArray());
		// Only keys whose calculated value is 1 count, stored as "/" + key + "/", so a key k
		// becomes "/k/" for comparison with field codes.
		foreach(var i in dic.Keys) {
			if(dic[i] != 1) continue;
			try {
				evaluated.Add(String.Format("/{0}/", i));
			}
			catch {
				continue;
			}
		}
		// Each top-level id starts with an empty trace, so every reported path begins with a dot.
		foreach(var i in o.GetScope()) {
			CollectMandatoryChecks(o, o.Schema, ref v, cust, "", i, evaluated);
		}
	}
	
	/// <summary>
	/// A multi-value scope recurses into its property scope with id added to the trace; otherwise
	/// id is a field, and it is reported when any of three tests passes; e.g. id "name" inside
	/// "contacts" yields ".contacts.name".
	/// </summary>
	public void CollectMandatoryChecks(ICaseObject o, MxMultiValueSchema m, ref List<ValidationFieldCheck> v, MandatoryManager mand, string trace, string id, HashSet<string> evaluated) {
		MxMultiValueSchema scope = m[id] as MxMultiValueSchema;
		if(scope != null)
		{
			
			MxMultiValueSchema parent = scope;
			foreach(var i in o.GetPropertyScope(id).GetScope())
				CollectMandatoryChecks(o, parent, ref v, mand, trace + '.' + id, i, evaluated);
		}
		else 
		{
			//Does id represent a field?
			var F = m[id];
			bool check = false;
			
			// A UDF field counts only if the calculated mandatory step marked it.
			if(F.Code.ID.IndexOf("/udf.") == 0 && evaluated.Contains(F.Code.ID))
				check = true;
			if(mand.GetRule(F, StringTableLoader.GetString(16679)) == "")
				check = true;
			//is it the id field on create, with no key
			if(IsCreateValid(o, F))
				check = true;
				
			if(check)
				v.Add(new ValidationFieldCheck(trace + '.' + id, true));
		}
	}
	
	/// <summary>
	/// True only for the "/id" field on an object whose key has no value; every other field returns
	/// false.
	/// </summary>
	bool IsCreateValid(ICaseObject o, MxFieldSchema schema)
	{
		bool latch = schema.Code.ID == "/id";
		do {
			if(!latch || o.Key.HasValue) break;
			else return true;
		} while(false);
		
		return false;
	}

	#endregion
	
	/// <summary>
	/// Inserts or updates mCase and saves UDF changes only when the evaluator holds UDFs, then
	/// finishes note logging with 0 for new and 1 for update; errors from that last step are
	/// swallowed, so a completed save still returns normally.
	/// </summary>
	protected void SaveCase(bool isNew, CaseUdfEvaluator wc, ICaseObject o)
	{
		var c = mCase;
		//Mark this case for unified note logging
		c.UnifiedNoteLogging = true;
		
		bool isnew = isNew;
		
		if(isnew) {
			try {
				CaseAccess2.Insert(mCase);
			}
			catch(Exception x) {
				throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, o.Schema, x);
			}
			
			if(wc.HasUdfs) {
				SaveChanges(mCase.Key, mCase);
			}
		}
		else {  //update
			try {
				CaseAccess2.Update(mCase);
			}
			catch(Exception x) {
				// A key that parses as a CaseKey yields DataLayerException, and one that does not
				// yields InvalidKeyException.
				if(o.Schema[ModelHelpers.UDF.FIELD.PROJECT].CreateObject<CaseKey>().TryParse(mCase.Key))
					throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, x);
				else 
					throw new InvalidKeyException(o.Schema, mCase.Key);
			}
			
			if(wc.HasUdfs) {	//only if needed for the write context
				SaveChanges(mCase.Key, mCase);
			}
		}
		
		try {
			CaseAccess2.FinishUnifiedNoteLogging(mCase, isNew ? 0 : 1, o.Schema.AContext.DateTimeContext.Now);
		}
		catch {
		}
	}
	
	
	/// <summary>
	/// Reads with the evaluator's UDFs only when wc is non-null and has UDFs; a null or empty
	/// result returns false and leaves mCase unchanged, otherwise the first case becomes mCase.
	/// </summary>
	protected bool LoadCase(string key, CaseUdfEvaluator wc, ICaseObject o)
	{
		string id = MxSearchString.MakeKEY(key);
		
		string actobjID = id;
		
		CSCaseList tgt;
		
		try {
			if(wc?.HasUdfs == true)
				tgt = CaseAccess2.ReadListFull(actobjID, wc.Udfs, 0);
			else 
				tgt = CaseAccess2.ReadList(actobjID);
		}
		catch(Exception x) {
			if(o.Schema[ModelHelpers.UDF.FIELD.PROJECT].CreateObject<CaseKey>().TryParse(key))
				throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, x);
			else 
				throw new InvalidKeyException(o.Schema, key);
		}
		
		if(tgt == null) return false;
		
		if(tgt.Count < 1)
			return false;
			
		mCase = tgt[0];
		
		return true;
	}

	/// <summary>
	/// Re-reads by mCase.Key without replacing mCase; wc is dereferenced without a null check. A
	/// null or empty result leaves o untouched, otherwise fields within filterScope are copied from
	/// the first case.
	/// </summary>
	protected void RefreshCase(ICaseObject o, IScope filterScope, CaseUdfEvaluator wc)
	{
		string id = MxSearchString.MakeKEY(mCase.Key);
				
		CSCaseList l;
		try {
			if(wc.HasUdfs)
				l = CaseAccess2.ReadListFull(id, wc.Udfs, 0);
			else 
				l = CaseAccess2.ReadList(id);
		}
		catch(Exception x) {
			throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, x);
		}
		
		if(l == null) return;
		if(l.Count < 1)
			return;
		
		o.Key.TryParse(mCase.Key);
		CopyScopedFields(l[0], filterScope, o);
	}
	
}
