using Valraria.Data;
using Valraria.Model.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
  /// <summary>
  /// Key for campaign entities. Every constructor and Clear set the entity type to Campaign.
  /// </summary>
  public class CampaignKey : MxEntityKeyBase
  {
    public const string ObjectName = "Campaign";

    /// <summary>Key type name: the one OpportunitySchema gives its campaign key field.</summary>
    private const string KN_CAMPAIGN = "CAMPAIGN";

    /// <summary>
    /// Creates the key for the object.
    /// </summary>
    public CampaignKey() : base(KN_CAMPAIGN)
    {
      this.EntityType = EntityType.Campaign;
    }

    /// <summary>
    ///  Creates the key for the object from the schema.
    /// </summary>
    /// <param name="schema">The schema to create the key from.</param>
    public CampaignKey(MxFieldSchema schema) : base(schema, KN_CAMPAIGN)
    {
      this.EntityType = EntityType.Campaign;
    }
    /// <summary>
    /// Creates the key from the specified id and number.
    /// </summary>
    /// <param name="id">The value of the id for the key.</param>
    /// <param name="number">The value of the number for the key.</param>
    /// <exception cref="System.InvalidProgramException">Thrown if the key is not assigned.</exception>
    public CampaignKey(string id, int number = 0) : base(KN_CAMPAIGN)
    {
      this.EntityType = EntityType.Campaign;
      // An id and number that cannot be assigned throw an exception, so no half-built key is
      // returned.
      if (!this.Assign(id, number))
        throw new InvalidProgramException();
    }


    /// <summary>
    /// Clears this instance.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      // The base Clear may reset the entity type, so it is set again afterwards.
      this.EntityType = EntityType.Campaign;
    }
  }
  public class CampaignObject : MxObject, ICampaignObject
  {
        /// <summary>Codes of the first and last name that ToString shows first.</summary>
        private const string FN_FIRSTNAME = "FirstName";
        private const string FN_LASTNAME = "LastName";
        /// <summary>Code of the key property: CampaignSchema's key field (FieldCodes.UId).</summary>
        private const string BCKey = FieldCodes.UId;

        private CampaignSchema _schema;

        /// <summary>
        /// Gets the schema for the object.
        /// </summary>
        /// <value>The schema for the object.</value>
        public CampaignSchema Schema
{
get{ return _schema;}
protected set{ _schema = value;}
}
    public CampaignKey Key { get { return Property<CampaignKey>(BCKey); } }

    public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }

    /// <summary>
    /// Creates an instance of a campaign object.
    /// </summary>
    /// <param name="sch">The schema that describes the object to be created.</param>
    public CampaignObject(CampaignSchema sch)
    {
      Schema = sch;
    }

    /// <summary>
    ///  Returns the key of an object.
    /// </summary>
    /// <returns>The key.</returns>
    public override MxKey GetKey()
    {
      return Key;
    }

    /// <summary>
    /// Sets the key to a specified value.
    /// </summary>
    /// <param name="key">Value to set.</param>
    public void ResetKey(CampaignKey key)
    {
      // A key without a value clears the stored key rather than copying empty fields over it.
      if (ModelHelpers.HasValue(key))
        key.CopyTo(Property<CampaignKey>(BCKey));
      else
        Property2(BCKey).Clear();
    }

    /// <summary>
    /// Copies the values of this object to another.
    /// </summary>
    /// <param name="_to">The other object to copy to.</param>
    /// <param name="scope">The scope to copy.</param>
    /// <exception cref="Valraria.MxInvalidCastException">If the other object refernced by _to is not of the required type.</exception>
    public override void CopyTo(IObject _to, IScope scope)
    {
      CampaignObject to = _to as CampaignObject;
      // The cast to object forces a reference null check, avoiding any overloaded == operator.
      if (null == (object)to)
        throw new MxInvalidCastException(_to, Schema.ValrariaType);
      // The target takes this object's schema before copying, so property lookups on it resolve
      // against the same schema.
      to.Schema = Schema;
      // A null scope copies every property in this object's own scope.
      if (null == scope)
        scope = this;
      // Empty properties are skipped unless their field can be null, so non-nullable empty fields
      // keep the target's existing values.
      foreach (var scode in scope.GetScope())
        if (HasPropertyValue(scode) || Schema[scode].Nullable)
          Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
    }

    /// <summary>
    /// Determines whether this instance is equal to a specified other object.
    /// </summary>
    /// <param name="o">The other object to test for equality.</param>
    /// <returns><c>true</c> if the objects are equal.</returns>
    public override bool Equals(MxObject o)
    {
      if (null == o)
        return false;
      if (!typeof(CampaignObject).IsAssignableFrom(o.GetType()))
        return false;
      return base.Equals((MxMultiValue)o);
    }

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
      if (null == fsch)
        fsch = Schema[scode];
      // An unknown code gives null instead of an exception.
      if (null == fsch)
        return null;
      return (IValue)fsch.CreateObject<IValue>();
    }

    /// <summary>
    /// Determines if this instance can return a text representation of the instance.
    /// </summary>
    /// <returns>The display value as a string.</returns>
    public override string ToString()
    {
      // First name is checked first, then last name, then the first property that has a value, in
      // dictionary order.
      if (HasPropertyValue(FN_FIRSTNAME))
        return "First Name " + this[FN_FIRSTNAME].ToString() + ".";
      else if (HasPropertyValue(FN_LASTNAME))
        return "Last Name " + this[FN_LASTNAME].ToString() + ".";
      else if (HasValue)
      {
        foreach (var pcode in Properties.Keys)
          if (Properties[pcode].HasValue)
            return "The value of " + pcode + " is " + this[pcode].ToString() + ".";
      }
      return "Empty.";
    }

    protected override string ResolvePropertyCode(ref string fcode)
    {
      fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
      return FieldCode.ParseScode(ref fcode);
    }
  }
}
