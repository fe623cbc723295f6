/*
 * Describes the geo-location field type: its five sub-properties and how each is built, its query
 * operators, and how values are validated and shown. AddProperty registers each sub-field code
 * with a factory method that builds that sub-field's schema. CreateObject makes GeoLocation
 * instances bound to this schema, and those instances call back into Validate and GetDisplayValue.
 */
using Valraria.Data;
using Valraria.Model.Data;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Valraria.Model
{
  public partial class GeoLocationSchema : MxMultiValueSchema
  {
    public const string MxType = "GeoLocationField";

    public override string ValrariaType { get { return MxType; } }

    public static readonly VersionInfo Version_Current = new VersionInfo(0x00, (short)2);

    /// <summary>
    /// Only equality and inequality are offered, and a new array is built on each call, so callers
    /// cannot alter a shared copy.
    /// </summary>
    public static string[] QueryOperators { get { return new string[] { MxOp.Eq, MxOp.Ne }; } }

    public override string[] GetDefaultOperators() { return GeoLocationSchema.QueryOperators; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Valraria.Model.GeoLocationSchema" /> class
    /// </summary>
    /// <param name="ctx">The Valraria context for the schema.</param>
    /// <param name="code">The schema code for this object.</param>
    public GeoLocationSchema(IAccessContext ctx, FieldCode code)
      : base(ctx, code)
    {
      // The default property is the auto summary, which Assign fills with the formatted pair.
      DefaultProperty = FN_AUTOSUMMARY;
      Version = Version_Current;
    }

    protected override void AddProperty(string propertyName, bool includeLabels = false)
    {
      // Each Add pairs a sub-field code with its factory, so the factory must name the same field;
      // for example, longitude uses _new_NumericField_2, which sets the name to FN_LONGITUDE.
      Add(new FieldCode(Code, FN_LONGITUDE), _new_NumericField_2, propertyName);
      Add(new FieldCode(Code, FN_LATITUDE), _new_NumericField, propertyName);
      Add(new FieldCode(Code, FN_AUTOSUMMARY), _new_StringField_2, propertyName);
      Add(new FieldCode(Code, FN_DISPLAYVALUE), _new_StringField, propertyName);
      Add(new FieldCode(Code, FN_METADATA), _new_MetadataField, propertyName);
    }

    public override T CreateObject<T>()
    {
      // Returns a GeoLocation only when T is GeoLocation or one of its base types or interfaces,
      // such as IValue; otherwise it returns default(T).
      if (typeof(T).IsAssignableFrom(typeof(GeoLocation)))
        return (new GeoLocation(this)) as T;
      else
        return default(T);
    }

    public bool Validate(double latitude, double longitude)
    {
      // Both ranges are inclusive, so (90, -180) passes and (90.1, 0) fails.
      if (latitude > 90.0 || latitude < -90.0 || longitude > 180.0 || longitude < -180.0)
        return false;
      return true;
    }

    public override bool Validate(IValue v, ref string msg)
    {
      // Null and non-GeoLocation values fail without setting msg.
      if (v == null || !typeof(GeoLocation).IsAssignableFrom(v.GetType()))
        return false;
      else
        return Validate(((GeoLocation)v).Property<INumeric>(FN_LATITUDE).Value, ((GeoLocation)v).Property<INumeric>(FN_LONGITUDE).Value);
    }

    public string GetDisplayValue(IGeoLocation o)
    {
      // The text is latitude first, then longitude, with no space, such as "51.5,-0.12", in the
      // invariant culture, so TryParse can read it back.
      if (ModelHelpers.HasValue(o))
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", ((IMultiValue)o).Property<INumeric>(FN_LATITUDE).Value, ((IMultiValue)o).Property<INumeric>(FN_LONGITUDE).Value);
      // An empty string is returned when o has no value.
      return "";
    }

    private NumericSchema _new_NumericField(FieldCode c)
    {
      var o = new NumericSchema(this.AContext, c);
      o.Name = FN_LATITUDE;
      // This sub-field is given an empty Queryable list.
      o.Queryable = new string[] { };
      return o;
    }
    private NumericSchema _new_NumericField_2(FieldCode c)
    {
      var o = new NumericSchema(this.AContext, c);
      o.Name = FN_LONGITUDE;
      o.Queryable = new string[] { };
      return o;
    }
    private StringSchema _new_StringField_2(FieldCode c)
    {
      var o = new StringSchema(this.AContext, c);
      o.Name = FN_AUTOSUMMARY;
      o.Queryable = new string[] { };
      return o;

    }
    private StringSchema _new_StringField(FieldCode c)
    {
      var o = new StringSchema(this.AContext, c);
      o.Name = FN_DISPLAYVALUE;
      // Unlike the auto summary, the display value is marked not assignable, though
      // GeoLocation.Assign still writes it through its property.
      o.Assignable = false;
      o.Queryable = new string[] { };
      return o;
    }
    private MetadataSchema _new_MetadataField(FieldCode c)
    {
      // The metadata sub-field is internal, not nullable and not assignable, and it has no
      // resource id.
      var fs = new MetadataSchema(this.AContext, c);
      fs.Name = FN_METADATA;
      fs.ResourceId = null;
      fs.Nullable = false;
      fs.Assignable = false;
      fs.Internal = true;
      return fs;
    }

  }
}
