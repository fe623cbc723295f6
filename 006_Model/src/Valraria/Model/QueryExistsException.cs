/*
 * Builds messages for an EXISTS clause in a query that is malformed or cannot be resolved. The
 * constructors record the object type, the field code, an optional related field id and an
 * optional info text, taken either from a parsed ExistsClause or from a schema and strings.
 * Message picks a first line by ErrorCode and passes it to BuildMessage with table entry 15654 as
 * the second line in every case. BuildMessage joins the non-empty parts one per line and then adds
 * an info line and a driver line when those are set.
 */
using Valraria.Model.Query;
using System.Text;

namespace Valraria.Model
{
  public class QueryExistsException : QueryException
  {
    protected string ObjectType;
    protected FieldCode Field;
    protected string FieldR;
    protected string Info;

    /// <summary>
    /// Gives the expected form of an EXISTS clause; the bracketed parts are optional.
    /// </summary>
    internal const string SyntaxHint = "syntax: {field} $EXISTS({object type}) {field}, [{query}], [orRelated]";

    /// <summary>
    /// Reads clause.SchemaR.Code, so the clause's related schema must be set. When no driver name
    /// is given it defaults to the Sql access namespace string.
    /// </summary>
    public QueryExistsException(ErrorCode ecode, ExistsClause clause, string driverName = "Valraria.Model.Access.Sql") : base(ecode, driverName)
    {
      ObjectType = clause.ObjectType;
      Field = clause.Code;
      FieldR = clause.SchemaR.Code.FID;
      Info = null;
    }

    /// <summary>
    /// This form sets no related field, so an unknown-related-field error takes the template that
    /// names no field.
    /// </summary>
    public QueryExistsException(ErrorCode ecode, MxFieldSchema fsch, string objectType, string info = null, string driverName = null) : base(ecode, driverName)
    {
      ObjectType = objectType;
      Field = fsch.Code;
      FieldR = null;
      Info = info;
    }

    public QueryExistsException(ErrorCode ecode, MxFieldSchema fsch, string objectType, string efield, string info = null, string driverName = null) : base(ecode, driverName)
    {
      ObjectType = objectType;
      Field = fsch.Code;
      FieldR = efield;
      Info = info;
    }

    public override string Message
    {
      get
      {
        switch (ErrorCode)
        {
          case ErrorCode.QueryExistsUnknownObject:
            return BuildMessage(string.Format(StringTableLoader.GetString(15704), ObjectType), StringTableLoader.GetString(15654));
          case ErrorCode.QueryExistsUnknownField:
            // Uses the FID of the field code, not its ID.
            return BuildMessage(string.Format(StringTableLoader.GetString(15597), Field.FID), StringTableLoader.GetString(15654));
          case ErrorCode.QueryExistsUnknownFieldR:
            // FieldR is null only when it came from the schema-and-object-type constructor without
            // efield, or when a null efield was passed.
            if (FieldR != null)
            { return BuildMessage(string.Format(StringTableLoader.GetString(15541), FieldR), StringTableLoader.GetString(15654)); }
            else { return BuildMessage(StringTableLoader.GetString(15366), StringTableLoader.GetString(15654)); }
          case ErrorCode.QueryExistsInvalidQueryR:
            return BuildMessage(StringTableLoader.GetString(15412), StringTableLoader.GetString(15654));
          case ErrorCode.QueryExistsMismatchType:
            // If FieldR is null, the template receives null, which string.Format renders as empty.
            return BuildMessage(string.Format(StringTableLoader.GetString(13308), Field.FID, FieldR), StringTableLoader.GetString(15654));
          case ErrorCode.QueryInvalidSyntax:
            return BuildMessage(StringTableLoader.GetString(13243), StringTableLoader.GetString(15654));
          default:
            return BuildMessage(StringTableLoader.GetString(13147), StringTableLoader.GetString(15654));
        }
      }
    }

    /// <summary>
    /// For example, parts "A" and "B", Info "x" and DriverName "d" give four lines: A, B, the info
    /// line from template 13076 with x, and the driver line from template 13086 with d. Empty parts
    /// add no blank lines, because a line break is added only before a non-empty piece and only
    /// once the builder already holds text.
    /// </summary>
    protected string BuildMessage(params string[] args)
    {
      var builder = new StringBuilder();
      foreach (var s in args)
      {
        if (!string.IsNullOrEmpty(s))
        {
          if (builder.Length > 0) builder.AppendLine();
          builder.Append(s);
        }
      }

      if (!string.IsNullOrEmpty(Info))
      {
        if (builder.Length > 0) builder.AppendLine();
        builder.AppendFormat(StringTableLoader.GetString(13076), Info);
      }

      if (!string.IsNullOrEmpty(DriverName))
      {
        if (builder.Length > 0) builder.AppendLine();
        builder.AppendFormat(StringTableLoader.GetString(13086), DriverName);
      }

      return builder.ToString();
    }
  }
}
