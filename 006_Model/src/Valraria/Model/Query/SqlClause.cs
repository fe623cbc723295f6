/*
 * Wraps a raw SQL statement string as a clause with no field, since the base gets null. The
 * statement is set once at construction, either as given or through string.Format.
 */
using Newtonsoft.Json.Linq;


namespace Valraria.Model.Query {
  public class SqlClause : Clause {

    public string Statement { get; protected set; }


    /// constructor stuff
    public SqlClause(string s) : base(null) {
      Statement = s;
    }

    public SqlClause(string fmt, params object[] args) : base(null) {
      Statement = string.Format(fmt, args);
    }

    /// <summary>
    /// Statements are compared without regard to case. Null and empty statements equal each other,
    /// and GetHashCode lowercases so it agrees with this.
    /// </summary>
    public override bool Equals(object obj) {
      var sql = obj as SqlClause;
      if (sql == null) {
        return false;
      } else if (!string.IsNullOrEmpty(Statement) && !string.IsNullOrEmpty(sql.Statement)) {
        return ModelHelpers.CaselessSysEqual(Statement, sql.Statement);
      } else if (string.IsNullOrEmpty(Statement) && string.IsNullOrEmpty(sql.Statement)) {
        return true;
      }
      return false;
    }

    public override int GetHashCode() {
      if (string.IsNullOrEmpty(Statement)) return 0;
      return ModelHelpers.ToSysLower(Statement).GetHashCode();
    }

  }

}
