/*
 * Stores a latitude/longitude pair as two numeric sub-properties, plus two string sub-properties
 * that mirror the pair as text. Values enter through Assign, which checks the ranges with the
 * schema's Validate, or through TryParse, which splits text into two numbers and hands them to
 * Assign. Clear resets both numbers to zero and both strings to empty. The schema supplies the
 * property objects through CreateProperty and formats DisplayValue.
 */
using Valraria.Data;
using Valraria.Model.Data;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Reflection;

namespace Valraria.Model
{
  /// <summary>
  /// Defines a single geographic location of latitude/longitude values.
  /// </summary>
  public class GeoLocation : MxMultiValue, IGeoLocation
  {
        private GeoLocationSchema _schema;

        /// <summary>
        /// Gets the schema for the object.
        /// </summary>
        /// <value>The schema for the object.</value>
        public GeoLocationSchema Schema
{
get{ return _schema;}
protected set{ _schema = value;}
}
    /// <summary>
    /// Only Clear and Assign change this flag, and a pair of exactly 0,0 counts as no value.
    /// </summary>
    protected bool _hasValue = false;

    public override bool HasValue { get { return _hasValue; } }

    public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }

    /// <summary>
    /// Initializes a new instance of the <see cref="Valraria.Model.GeoLocation" /> class
    /// </summary>
    /// <param name="schema">The schma for the object.</param>
    public GeoLocation(GeoLocationSchema schema)
    {
      Schema = schema;
      // Clear runs here so both coordinates start at 0.0 and both strings start empty; Schema is
      // set first because CreateProperty looks up field schemas on it.
      Clear();
    }

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
      if (null == fsch)
        fsch = Schema[scode];
      // Returns null for a code the schema does not define.
      if (null == fsch)
        return null;
      return (IValue)fsch.CreateObject<IValue>();
    }

    public override void Clear()
    {
      _hasValue = false;
      Property<INumeric>(GeoLocationSchema.FN_LATITUDE).Value = 0.0;
      Property<INumeric>(GeoLocationSchema.FN_LONGITUDE).Value = 0.0;
      Property<IStringValue>(GeoLocationSchema.FN_AUTOSUMMARY).Value = Property<IStringValue>(GeoLocationSchema.FN_DISPLAYVALUE).Value = "";
    }

    public bool Assign(double latitude, double longitude)
    {
      // An out-of-range pair returns false and leaves the stored values untouched; for example,
      // latitude 91 fails.
      if (!Schema.Validate(latitude, longitude))
        return false;
      Property<INumeric>(GeoLocationSchema.FN_LATITUDE).Value = latitude;
      Property<INumeric>(GeoLocationSchema.FN_LONGITUDE).Value = longitude;
      // For example, (0, 12.5) sets the flag; (0, 0) clears it and blanks both strings, so the
      // origin itself is treated as empty.
      _hasValue = latitude != 0.0 || longitude != 0.0;
      if (_hasValue)
      {
        // DisplayValue is read after both coordinates are written, so the text reflects the new
        // pair.
        Property<IStringValue>(GeoLocationSchema.FN_AUTOSUMMARY).Value = DisplayValue;
        Property<IStringValue>(GeoLocationSchema.FN_DISPLAYVALUE).Value = DisplayValue;
      }
      else
        Property<IStringValue>(GeoLocationSchema.FN_AUTOSUMMARY).Value = Property<IStringValue>(GeoLocationSchema.FN_DISPLAYVALUE).Value = "";
      return true;
    }

    public bool TryParse(string value)
    {
      // Null or empty text clears the location and counts as success.
      if (string.IsNullOrEmpty(value))
      {
        this.Clear();
        return true;
      }
      // Commas and spaces both separate and empty entries are dropped, so "51.5,-0.12", "51.5
      // -0.12" and "51.5, -0.12" all give two parts; one part or three fail.
      var parts = value.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
      if (parts.Length != 2)
        return false;
      double x;
      // The invariant culture is used for parsing. The first number is taken as latitude.
      if (!double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out x))
        return false;
      double y;
      if (!double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out y))
        return false;
      // The parsed numbers still pass through Assign, so "95,10" parses but returns false.
      return this.Assign(x, y);
    }

    public override void Compact(IValue o)
    {
    }

    public override bool Equals(MxMultiValue o)
    {
      if (o == null)
        return false;
      if (!typeof(GeoLocation).IsAssignableFrom(o.GetType()))
        return false;
      return base.Equals(o);
    }

    public override string ToString()
    {
      // Uses the same format as the schema's GetDisplayValue, so this output can be fed back to
      // TryParse.
      if (HasValue)
        return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Property<INumeric>(GeoLocationSchema.FN_LATITUDE).Value, Property<INumeric>(GeoLocationSchema.FN_LONGITUDE).Value);
      return "";
    }
    protected override string ResolvePropertyCode(ref string fcode)
    {
      fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
      return FieldCode.ParseScode(ref fcode);
    }
  }
}
