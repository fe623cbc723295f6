/*
 * Models an address entity whose fields are stored as schema-described values, with typed
 * accessors reading them by field code and the key kept in the "id" property. Values are built by
 * CreateProperty from the AddressSchema given at construction, so that schema is needed before
 * fields are created.
 */
using System;

namespace Valraria.Model
{
  public class AddressObject : MxObject, IAddressObject
  {
    public AddressSchema  Schema       {get; protected set;}
    public AddressKey     Key          {get {return Property<AddressKey>("id");}}
    public override string DisplayValue{get {return Schema.GetDisplayValue(this);}}

    // The owning entry ("Rf"), city, country ("C"), first line ("L") and area ("Ar") as the schema
    // registers them; the address, post code and province have no field there and keep their names.
    public MxEntityKey    AbEntry      {get {return Property<MxEntityKey>("Rf");}}
    public StringValue    Address      {get {return Property<StringValue>(nameof(Address));}}
    public StringValue    City         {get {return Property<StringValue>("City");}}
    public StringValue    Country      {get {return Property<StringValue>("C");}}
    public StringValue    PostCode     {get {return Property<StringValue>(nameof(PostCode));}}
    public StringValue    Province     {get {return Property<StringValue>(nameof(Province));}}
    public StringValue    State        {get {return Property<StringValue>("Ar");}}
    public StringValue    Street       {get {return Property<StringValue>("L");}}

    #region construction
    public AddressObject(AddressSchema schema)
    {
      Schema = schema;
    }
    
    public override MxKey GetKey()
    {
      return Key;
    }
    
    public void ResetKey(AddressKey key)
    {
      // Copies the given key into the existing id value; a null key clears that value instead.
      if(key != null)
        key.CopyTo(this.Property<AddressKey>("id"));
      else
        this.Property<AddressKey>("id").Clear();
    }

    /// <summary>Points this address at a stored one: the same as ResetKey.</summary>
    public void Assign(AddressKey key)
    {
      ResetKey(key);
    }
    #endregion

    #region compacting
    public override void Compact(IValue o)
    {
    }
    #endregion

    #region comparison
    public override bool Equals(MxObject o)
    {
      if(o == null)
        return false;
      // Accepts AddressObject or any subclass, then defers to the MxMultiValue comparison of the
      // base.
      if(!typeof(AddressObject).IsAssignableFrom(o.GetType()))
        return false;
      return base.Equals((MxMultiValue)o);
    }
    #endregion

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
      // When the caller passes no schema, it is looked up by code and handed back through the ref
      // parameter; an unknown code yields null and no value is created.
      if(fsch==null) {
        if((fsch = Schema[scode])==null)
          return null;
      }
      return fsch.CreateObject<IValue>();
    }

    public override string ToString()
    {
      // Picks a label in order: id, then country_code, then the first property holding a value,
      // else NO_NAME.
      if(this.HasPropertyValue("id"))
        return "ID:" + this["id"].ToString() + "\n";
      if(this.HasPropertyValue("country_code"))
        return "Country:" + this["country_code"].ToString() + "\n";
      if(HasValue) {
        foreach(string code in this.Properties.Keys) {
          if(Properties[code].HasValue)
            return " #" + code + ":" + this[code].ToString() + "\n";
        }
      }
      return "NO_NAME";
    }

    #region IScope
    protected override string ResolvePropertyCode(ref string fcode)
    {
      // Rewrites fcode relative to this schema's code ID before extracting the short code that is
      // returned.
      fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
      return FieldCode.ParseScode(ref fcode);
    }
    #endregion
  }
}
