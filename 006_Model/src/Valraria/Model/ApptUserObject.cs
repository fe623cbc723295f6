/*
 * Models one user attached to an appointment, with a UserKey seeded under "id" at construction and
 * other fields created from the schema by CreateProperty. CopyTo copies scoped fields to another
 * ApptUserObject, and MakeAccessDenied strips everything except id and grpid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model.Security;

namespace Valraria.Model
{
  public class ApptUserObject : UserDetailsBase<ApptUserSchema>
  {
    public ApptUserObject(ApptUserSchema sch) : base(sch)
    {
      AddProperty("id", Schema["id"].Code, new UserKey());
    }

    public override string DisplayValue
    {
      get {return Schema.GetDisplayValue(this);}
    }
    
    #region copying
    /// <summary>
    /// Copy this appointment user to target object.
    /// </summary>
    /// <param name="_to">Target object.</param>
    /// <param name="scope">Fields to be copied.</param>
    public override void CopyTo(IObject _to, IScope scope)
    {
      ApptUserObject to = _to as ApptUserObject;
      if(to==null)
        throw new MxInvalidCastException(_to, Schema.ValrariaType);
      
      // The target takes this schema, then fields in scope (this object's own when scope is null)
      // are copied; valueless fields are skipped unless nullable.
      to.Schema = Schema;        
      
      IScope sc = scope ?? this;
      foreach(string fi in sc.GetScope())
      {
        if(!HasPropertyValue(fi) && !Schema[fi].Nullable) 
          continue;                 
        Property<IValue>(fi).CopyTo(to.Property<IValue>(fi));
      }
    }
    #endregion

    #region comparison
    public override bool Equals(MxObject o)
    {
      if(o == null)
        return false;
      // Subclasses of ApptUserObject also pass this check before the MxMultiValue comparison.
      if(!typeof(ApptUserObject).IsAssignableFrom(o.GetType()))
        return false;
      return base.Equals((MxMultiValue)o);
    }
    #endregion

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
      // With no schema passed, it is looked up by code and returned via ref; an unknown code
      // yields null.
      if(fsch==null) {
        if((fsch = Schema[scode])==null)
          return null;
      }
      return fsch.CreateObject<IValue>();
    }

    #region AccessDenied
    public void MakeAccessDenied()
    {
      // A snapshot of Properties is iterated because DelProperty removes entries while looping;
      // names are compared case-insensitively.
      foreach(KeyValuePair<string, IValue> ip in Properties.ToList()) {
        switch(ip.Key.ToLower()) {
          case "id":
          case "grpid":
            continue;
          default:
            DelProperty(Schema[ip.Key].Code);
            break;
        }
      }
    }
    #endregion

    #region MultiValue
    public override string ToString()
    {
      // Label order: id, then notif_lst, then the first field with a value, else NO_NAME.
      if(this.HasPropertyValue("id"))
        return "ID:" + this["id"].ToString() + "\n";
      if(this.HasPropertyValue("notif_lst"))
        return "Notif:" + this["notif_lst"].ToString() + "\n";
      if(HasValue) {
        foreach(string code in this.Properties.Keys) {
          if(Properties[code].HasValue)
            return " #" + code + ":" + this[code].ToString() + "\n";
        }
      }
      return "NO_NAME";
    }
    #endregion

    #region IScope
    protected override string ResolvePropertyCode(ref string fcode)
    {
      fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
      return FieldCode.ParseScode(ref fcode);
    }
    #endregion
  }
}
