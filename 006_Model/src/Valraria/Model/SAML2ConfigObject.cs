using Valraria.Data;
using Valraria.Model.Data;
using Newtonsoft.Json;
using System;

namespace Valraria.Model
{
  /// <summary>
  /// Configuration object whose properties are created lazily from its schema, one property per
  /// schema code.
  /// </summary>
  public class SAML2ConfigObject : MxObject, ISAML2Config
  {
        private SAML2ConfigSchema _schema;

        /// <summary>
        /// Gets the schema for the object.
        /// </summary>
        /// <value>The schema for the object.</value>
        public SAML2ConfigSchema Schema
{
get{ return _schema;}
protected set{ _schema = value;}
}
    /// <summary>
    /// Gets the Key for the object.
    /// </summary>
    /// <value>The Key for the object.</value>
    public SAML2ConfigKey Key { get { return Property<SAML2ConfigKey>("Key"); } }

/// <summary>
/// Creates the object.
/// </summary>
/// <param name="sch">The schema for the object.</param>
public SAML2ConfigObject(SAML2ConfigSchema sch)
{
Schema = sch;
}


protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
{
// When no field schema is supplied, it is looked up by code and handed back through the ref
// parameter so the caller gets it too.
if (null == fsch)
fsch = Schema[scode];
return (IValue)fsch.CreateObject<IValue>();
}

public override bool Equals(MxObject o)
{
// Equality holds only against another SAML2ConfigObject or a subclass; any other MxObject compares
// unequal before the values are compared.
if (null == o)
return false;
else if (!typeof(SAML2ConfigObject).IsAssignableFrom(o.GetType()))
return false;
return base.Equals((MxMultiValue)o);
}

/// <summary>
/// Turns the field code into one relative to this schema's code, then takes the property code out
/// of it; fcode comes back holding what remains.
/// </summary>
protected override string ResolvePropertyCode(ref string fcode)
{
fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
return FieldCode.ParseScode(ref fcode);
}

/// <summary>
/// Gets the key value of the object.
/// </summary>
public override MxKey GetKey()
{
return Key;
}



          /// <summary>
          /// The type that defines the AttributeMapingObject
          /// </summary>
          public class AttributeMapingObject : MxMultiValue
          {
            /// <summary>
            /// The mapping schema is kept per instance and supplies the field schemas for lazily
            /// created properties.
            /// </summary>
            private SAML2ConfigSchema.AttributeMapingSchema _schema;

            public SAML2ConfigSchema.AttributeMapingSchema Schema
            {
            get{ return _schema;}
            protected set{ _schema = value;}
            }

            public override string DisplayValue
            {
                get
                {
                    // A mapping has no display text of its own, so callers always get null here.
                    return null;
                }
            }


              /// <summary>
              /// Initializes a new instance of the <see cref="Valraria.Model.SAML2ConfigObject.AttributeMapingObject" /> class
              /// </summary>
              /// <param name="sch">The schema of the object</param>
              public AttributeMapingObject(SAML2ConfigSchema.AttributeMapingSchema sch)
              {
              Schema = sch;
              }


                  protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
                  {
                  // Same lookup as the outer object, but against the mapping schema, so mapping
                  // codes resolve within the mapping.
                  if (null == fsch)
                  fsch = Schema[scode];
                  return (IValue)fsch.CreateObject<IValue>();
                  }


                  protected override string ResolvePropertyCode(ref string fcode)
                  {
                  fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
                  return FieldCode.ParseScode(ref fcode);
                  }

          }


          /// <summary>
          /// The type that defines the AttributeMapingEnumField
          /// </summary>
          public class AttributeMapingEnumField : MxListEnum<AttributeMapingObject>
          {
              private SAML2ConfigSchema.AttributeMapingEnumSchema _schema;

              /// <summary>
              /// Initializes a new instance of the <see cref="Valraria.Model.SAML2ConfigObject.AttributeMapingEnumField" /> class
              /// </summary>
              /// <param name="sch">The schema of the object</param>
                  public AttributeMapingEnumField(SAML2ConfigSchema.AttributeMapingEnumSchema sch)
                  {
                  // The list schema is set before any element is added, so list operations can use
                  // it from the start.
                  Schema = sch;
                  }


            public SAML2ConfigSchema.AttributeMapingEnumSchema Schema
            {
            get{return _schema;}
            protected set{_schema = value;}
            }

          }
    }
}
