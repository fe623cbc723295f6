/*
 * Maps favorite lists between the data layer and the model. FavoriteListQueryHandler restricts
 * integer query operators and turns a "related to" clause into a string built from the key of a
 * new data object of the matching type. FavoriteListMapper copies fields by schema type, from data
 * to object when reading and from object to data when writing, and creates its FavoriteListAccess
 * lazily and releases it on dispose. securityHandler is assigned only in SetSecurity and is passed
 * on for security-status fields in ApplyDataToObject.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using Valraria.Data;

internal class FavoriteListQueryHandler : ValrariaDataQueryHandler<IFavoriteListObject>
{
	public FavoriteListQueryHandler(IAccessContext c, IDateTimeContext d) : base(c, d)
	{}
		
	protected override string Build(IntegerClause o)
	{
		string op = o.OP;
		// Two operators loaded from the string table, plus EQ and NE, are accepted; any other
		// operator throws.
		if(op != StringTableLoader.GetString(18245) && op != StringTableLoader.GetString(18241))
		{
			if(!(op == "EQ" || op == "NE") )
				throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
		}
		
		switch(o.Schema.Code.ID) 
		{
		case "/a":	//related to
			// Values 1, 2, 3 and 5 select entry, opportunity, campaign and case; e.g. 3 formats
			// with a new Campaign's key. Other values and other fields go to base.Build.
			switch(o.LowerItem.Value)
			{
			case /*Entry*/1: return string.Format(StringTableLoader.GetString(32914), new Valraria.Data.AbEntry().Key);
			case /*Opportunity*/2: return string.Format(StringTableLoader.GetString(32914), new Valraria.Data.Opportunity().Key);
			case /*Campaign*/3: return string.Format(StringTableLoader.GetString(32914), new Valraria.Data.Campaign().Key);
			case /*Case*/5: return string.Format(StringTableLoader.GetString(32914), new Valraria.Data.CSCase().Key);
			}
			break;
		}
		return base.Build(o);
	}

	
}

internal class FavoriteListMapper : FieldMapper
{
	
	/// <summary>
	/// Assigned only by SetSecurity.
	/// </summary>
	protected Valraria.Model.Security.FavoriteListSecHandler
		securityHandler;
	
	protected Valraria.Data.FavoriteListAccess
		favoriteListAccess;
	
	public FavoriteListMapper(AccessContext c) : base(c)
	{}
	
	
	/// <summary>
	/// The wrapper takes key and access levels from the data object, then its scoped fields are
	/// copied in.
	/// </summary>
	protected IFavoriteListObject CreateObject(Valraria.Data.FavoriteList c, FavoriteListSchema s, IScope scope)
	{
		var o = new DataBackedFavoriteList(s, c);
		return ApplyDataToObject(c, scope, o);
	}
	
	public void SetSecurity(ISecContext ctx)
	{
		securityHandler = new Valraria.Model.Security.FavoriteListSecHandler(ctx);
	}
	
	protected IFavoriteListObject ApplyDataToObject(Valraria.Data.FavoriteList d, IScope scope, IFavoriteListObject o)
	{
		foreach(var i in scope.GetScope()) {
			
				//The address book key field is skipped
				if(i == ModelHelpers.ADDRESSBOOK.FIELD.ID) {
					continue;
				}
				
				var f = o.Schema[i];
				switch(f) {
				case StringSchema s:
					// The native script field is read through CopyStringField from one fixed
					// entry; other strings come from the entry at Code.MaxID.
					if(s.Code.Any(ModelHelpers.FAVORITELIST.FIELD.NATIVE_SCRIPT_ID))
						{
							CopyStringField(d, o.Property<Valraria.Model.StringValue>(i));
							break;
						}
						CopyStringField((MxString)d.FieldList[s.Code.MaxID], o.Property<Valraria.Model.StringValue>(i));
					break;
				case IntegerSchema s when i == ModelHelpers.FAVORITELIST.FIELD.RELATED_TO:
					// Data values 0, 3, 1 and 2 become 1, 3, 5 and 2, and anything else becomes 0;
					// e.g. a stored 1 gives 5, the value Build treats as a case.
					int val = 0;
					if(d.RelatedToValue == 0) val = 1;
					if(d.RelatedToValue == 3) val = 3;
					if(d.RelatedToValue == 1) val = 5;
					if(d.RelatedToValue == 2) val = 2;
					o.Property<RefIntegerField>(i).Value = val;
					break;
				case MxKeyEnumSchema e:
					// Only the property is requested; no data value is copied into it.
					o.Property<MxKeyEnumField>(i);
					break;
				case DateTimeSchema s:
					CopyFieldToDateTime((MxDateTime)d.FieldList[s.Code.MaxID], o.Property<Valraria.Model.DateTimeField>(i));
					break;
				case UidKeySchema s:
					ParseUidFromString((MxString)d.FieldList[s.Code.MaxID], true, o.Property<Valraria.Model.UidKey>(i));
					break;
				case SecAccess2LvlSchema s:
					// Both security entries are read from fixed field names and written to the
					// READ2LOCK property, not to the property named by i.
					ApplySecAccess2Lvl((MxString)d.FieldList[ModelHelpers.SECURITY.FIELD.READ2LOCK_2LVL], 
			                 (MxString)d.FieldList[ModelHelpers.SECURITY.FIELD.LOCKED_2LVL], o.Property<SecAccess2LvlObject>(ModelHelpers.SECURITY.FIELD.READ2LOCK));
					break;
				case SecStatus2LvlSchema s:
					o.Property<SecStatus2LvlField>(i).Update(securityHandler, d.GetSecDescriptor(), scope.GetPropertyScope(i));
					break;
				}
			}
		
		return o;
	}
	
	/// <summary>
	/// An empty value is stored as string.Empty.
	/// </summary>
	protected void CopyStringField(Valraria.Data.FavoriteList d, Valraria.Model.IStringValue s)
	{
		string val = d.FieldList[StringTableLoader.GetString(17891)].ToString();
		if(string.IsNullOrEmpty (val))
		{
			s.Value = string.Empty;
			return;
		}
		s.Value = val;
	}
	
	/// <summary>
	/// The reverse copy writes nothing for RELATED_TO, and key-enum and security-status fields have
	/// no case here, so those data entries are left as they were.
	/// </summary>
	protected Valraria.Data.FavoriteList ApplyObjectToData(IFavoriteListObject o, IScope scope, Valraria.Data.FavoriteList d)
	{
		foreach(var i in scope.GetScope()) {
			
				//The address book key field is skipped
				if(i == ModelHelpers.ADDRESSBOOK.FIELD.ID) {
					continue;
				}
				
				var f = o.Schema[i];
				switch(f) {
				case StringSchema c:
					CopyStringValue(o.Property<Valraria.Model.StringValue>(i), (MxString)d.FieldList[c.Code.MaxID]);
					break;
				case IntegerSchema e when i == ModelHelpers.FAVORITELIST.FIELD.RELATED_TO:
					break;
				case DateTimeSchema c:
					CopyDateTimeToField(o.Property<Valraria.Model.DateTimeField>(i), (MxDateTime)d.FieldList[c.Code.MaxID]);
					break;
				case UidKeySchema s:
					CopyUidToString(o.Property<Valraria.Model.UidKey>(i), (MxString)d.FieldList[s.Code.MaxID], true);
					break;
				case SecAccess2LvlSchema s:
					CopySecAccessKeys(o.Property<SecAccess2LvlObject>(ModelHelpers.SECURITY.FIELD.READ2LOCK)
			                		 , (MxString)d.FieldList[ModelHelpers.SECURITY.FIELD.READ2LOCK_2LVL]
			                		 , (MxString)d.FieldList[ModelHelpers.SECURITY.FIELD.LOCKED_2LVL]);
					break;
				}
			}
		
		return d;
	}
	
	/// <summary>
	/// Resets the field after disposing, so DataAccess would create a new instance on later use.
	/// </summary>
	protected override void Dispose (bool disposing)
	{
		if(disposing && favoriteListAccess != null) {
			favoriteListAccess.Dispose();
			favoriteListAccess = null;
		}
		base.Dispose (disposing);
	}
	
	
	/// <summary>
	/// Created on first use from the context's login string and then reused.
	/// </summary>
	protected Valraria.Data.FavoriteListAccess DataAccess 
	{
		get 
		{
			return favoriteListAccess 
				?? (favoriteListAccess = accessContext.ValrariaData.CreateFavoriteListAccess(accessContext.LoginString));
		}
	}
	#region Class DataBackedFavoriteList
	//Wraps the supplied favorite list data object in a FavoriteListObject
	protected class DataBackedFavoriteList : FavoriteListObject
	{
		public DataBackedFavoriteList(FavoriteListSchema s, Valraria.Data.FavoriteList d) : base(s)
		{
			// A key that does not parse aborts construction with InvalidKeyException before the
			// access values are copied.
			if(!this.Key.TryParse(d.Key))
				throw new InvalidKeyException();
				
			fullAccess = d.Owner.Value;
			readAccess = d.ReadAccess.Value;
		}
	}
	#endregion
}
