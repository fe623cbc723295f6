/*
 * Builds messages for sort-order errors on a field by combining the field schema with the
 * requested FieldSortOrder. Message chooses a template by ErrorCode and fills it through two
 * helpers. FormatedProperty renders the schema's code id and adds the sort field as a subproperty
 * when the two differ. FormatedFso renders the sort field together with its direction. The default
 * branch assembles its text piece by piece and skips the parts whose schema or sort order is null.
 */
using Valraria.Model.Access;
using static Valraria.Model.Access.ReadOption;

namespace Valraria.Model
{
  public class MxOrderByPropertyException : MxFieldException
  {
    FieldSortOrder fso;

    public MxOrderByPropertyException(ErrorCode ecode, MxFieldSchema schema, FieldSortOrder fso) : base(StatusCode.Unsuccessful, ecode, schema)
    {
      this.fso = fso;
    }

    public override string Message
    {
      get
      {
        switch (ErrorCode)
        {
          case ErrorCode.OrderByUnsupportedProperty:
            // The named cases read schema and fso without null checks, so both must be set for
            // them.
            return string.Format(StringTableLoader.GetString(12346), FormatedProperty);
          case ErrorCode.OrderByUnsupportedSubproperty:
            return string.Format(StringTableLoader.GetString(14321), FormatedProperty, FormatedFso);
          case ErrorCode.OrderByInvalid:
            return string.Format(StringTableLoader.GetString(14257), FormatedProperty, FormatedFso);
          case ErrorCode.OrderByUnknownProperty:
            // The unknown-property case shows the raw sort field instead of the schema-based form.
            return string.Format(StringTableLoader.GetString(14169), fso.Field, FormatedFso);
          default:
            string s = StringTableLoader.GetString(14094);
            if (schema != null)
              s += StringTableLoader.GetString(14103) + FormatedProperty + StringTableLoader.GetString(14098);
            s += StringTableLoader.GetString(14108);
            if (fso != null)
              s += StringTableLoader.GetString(14124) + FormatedFso + StringTableLoader.GetString(14122);
            return s;
        }
      }
    }

    /// <summary>
    /// With no sort order this returns just the schema's code id; with one it delegates to
    /// FormatProperty.
    /// </summary>
    protected string FormatedProperty
    {
      get
      {
        if (fso == null)
          return schema.Code.ID;

        return FormatProperty(schema, fso.Field);
      }
    }

    /// <summary>
    /// Reads fso directly, so it must be non-null. For example, field "name" with direction "desc"
    /// gives "name", then table entry 29854, then "desc"; an empty direction gives just "name".
    /// </summary>
    protected string FormatedFso
    {
      get
      {
        if (string.IsNullOrEmpty(fso.Direction))
          return fso.Field;

        return fso.Field + StringTableLoader.GetString(29854) + fso.Direction;
      }
    }

    /// <summary>
    /// For example, code "Address" with scode "City" gives "Address", entry 14133, "City", entry
    /// 17879. An empty scode, or one equal to the code under ModelHelpers.SysString, gives
    /// "Address" alone.
    /// </summary>
    protected static string FormatProperty(MxFieldSchema fsch, string scode)
    {
      var code = fsch.Code.ID;
      if (string.IsNullOrEmpty(scode))
        return code;

      if (ModelHelpers.SysString.Equals(code, scode))
        return code;

      return code + StringTableLoader.GetString(14133) + scode + StringTableLoader.GetString(17879);
    }
  }
}
