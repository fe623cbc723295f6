/*
 * Extends the security-status schema with two boolean fields, private and can_update_users, and
 * builds ApptSecStatusField values for it.
 */
namespace Valraria.Model
{
  public class ApptSecStatusSchema : SecStatusSchema
  {
    public ApptSecStatusSchema(IAccessContext ctx, FieldCode code): base(ctx, code)
    {}
    
    protected override void AddProperty(string propertyName, bool includeLabels)
    {
      base.AddProperty(propertyName, includeLabels);
      Add(new FieldCode(Code, "private"), c => new BooleanSchema(AContext, c) { ResourceId = "52800", Name = "private" }, propertyName);
      Add(new FieldCode(Code, "can_update_users"), c => new BooleanSchema(AContext, c), propertyName);
    }
    
    public override T CreateObject<T>()
    {
      // Returns a new ApptSecStatusField when T can hold one; any other T gets default(T).
      if(typeof(T).IsAssignableFrom(typeof(ApptSecStatusField)))
        return (new ApptSecStatusField(this)) as T;
      else return default(T);
    }  
  }
}
