/*
 * Maps query-model fields onto the columns of one fixed table and turns field clauses into SQL,
 * through hooks overridden from SqlClauseBuilder. Field codes and path roots are matched against
 * string-table entries: ResolveColumnName and FormatValue turn them into column names, and
 * CreateField turns each name into a typed DataColumn descriptor. OnBeforeBuild registers required
 * columns before a build. AppendFieldClause sends integer, string and mutable clauses to dedicated
 * writers, and passes all others to the base. UidKeyColumn reads key values from a row, and
 * AuditLogEntry exposes twelve positional row values as typed properties.
 */
using sys = System;
using stc = System.Collections.Generic;
using sl = System.Linq;
using sdr = System.Data;
using strg = System.Text;
using smc = System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Query;

internal class SqlFieldMapper : SqlClauseBuilder
{
  /// <summary>
  /// Checked in order: a code matching the first entry gets a UidKeyColumn binding, a code equal to
  /// the second gets null (no binding), and anything else goes to the base. The cast in the first
  /// branch requires that such fields are UidSchema instances, or it throws InvalidCastException.
  /// </summary>
  internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
  {
    if(field.Code.Any(StringTableLoader.GetString(54522)))
      return CreateUidBinding((UidSchema)field);
    
    if(field.Code.Equals((object)StringTableLoader.GetString(16462)))
      return null;
    
    return base.ResolveFieldType(field, scope);
  }
  
  internal SecureRecordBase.ColumnBinding CreateUidBinding(UidSchema field)
  {
    // The column comes from GetOrAddFieldBySchema, so the binding reads whatever column index that
    // call finds or assigns for this schema.
    return new UidKeyColumn(Context, field, GetOrAddFieldBySchema(field, true));
  }

  #region constructors

  /// <summary>
  /// The alias defaults to "T". A fixed string-table entry is passed as the base's third argument
  /// together with the command.
  /// </summary>
  public SqlFieldMapper( IAccessContext context, smc::SqlCommand inQuery, string alias = "T" ) : 
    base(context, inQuery, StringTableLoader.GetString(66323), alias )
  {
  }

  #endregion

  #region value handling

  protected override string ResolveColumnName(string pathRoot)
  {
    // Comparisons below use ordinal ==, so each table entry must already be in the form ToSysLower
    // produces or it can never match.
    string result = ModelHelpers.ToSysLower( pathRoot );

    if( result == StringTableLoader.GetString(46192) ) return StringTableLoader.GetString(33707);
    // Several inputs share one target, for example two different entries both yield the column
    // name that CreateField builds as VarChar(128).
    if( result == StringTableLoader.GetString(54522) ) return StringTableLoader.GetString(17705);
    if( result == StringTableLoader.GetString(66425) ) return StringTableLoader.GetString(66197);
    if( result == StringTableLoader.GetString(66336) ) return StringTableLoader.GetString(66197);
    if( result == StringTableLoader.GetString(66358) ) return StringTableLoader.GetString(66203);
    if( result == StringTableLoader.GetString(66363) ) return StringTableLoader.GetString(66216);
    if( result == StringTableLoader.GetString(66249) ) return StringTableLoader.GetString(34356);
    if( result == StringTableLoader.GetString(66264) ) return StringTableLoader.GetString(66238);
    if( result == StringTableLoader.GetString(66284) ) return StringTableLoader.GetString(66238);
    if( result == StringTableLoader.GetString(90875) ) return StringTableLoader.GetString(34304);
    if( result == StringTableLoader.GetString(66290) ) return StringTableLoader.GetString(66124);
    if( result == StringTableLoader.GetString(46884) ) return StringTableLoader.GetString(66124);
    if( result == StringTableLoader.GetString(46883) ) return StringTableLoader.GetString(43806);
    if( result == StringTableLoader.GetString(66299) ) return StringTableLoader.GetString(66133);
    if( result == StringTableLoader.GetString(66188) ) return StringTableLoader.GetString(66142);
    
    // Unmatched names return null, so callers must handle a missing column.
    return null;
  }

  protected override string FormatValue(MxFieldSchema field)
  {
    // These five Any checks run before the ID lookup and the first match wins; a code matching
    // none falls through and may also yield null.
    if( field.Code.Any( StringTableLoader.GetString(17713) ) ) return StringTableLoader.GetString(33707);
    if( field.Code.Any( StringTableLoader.GetString(66317) ) ) return StringTableLoader.GetString(66203);
    if( field.Code.Any( StringTableLoader.GetString(66151) ) ) return StringTableLoader.GetString(66216);
    if( field.Code.Any( StringTableLoader.GetString(29200) ) ) return StringTableLoader.GetString(34356);
    if( field.Code.Any( StringTableLoader.GetString(31915) ) ) return StringTableLoader.GetString(66238);

    return ResolveColumnName( field.Code.ID );
  }

  protected override SecureRecordBase.DataColumn CreateField( string pathRoot, int columnIndex )
  {
    // Matching is exact and case-sensitive against the names ResolveColumnName and FormatValue
    // return. Each branch fixes the SqlDbType, a flag and a size, and -1 is passed for DateTime,
    // SmallInt and Int and for two VarChar columns.
    if( pathRoot == StringTableLoader.GetString(33707) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.DateTime, false, -1 ) ;
    if( pathRoot == StringTableLoader.GetString(17705) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.VarChar, false, 128 ) ;
    if( pathRoot == StringTableLoader.GetString(66197) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.VarChar, false, 128 ) ;
    if( pathRoot == StringTableLoader.GetString(66203) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.VarChar, true, 64 ) ;
    if( pathRoot == StringTableLoader.GetString(66216) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.VarChar, true, 64 ) ;
    if( pathRoot == StringTableLoader.GetString(34356) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.Char, false, 1 ) ;
    if( pathRoot == StringTableLoader.GetString(66238) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.VarChar, false, 128 ) ;
    if( pathRoot == StringTableLoader.GetString(34304) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.SmallInt, false, -1 ) ;
    if( pathRoot == StringTableLoader.GetString(66124) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.VarChar, true, 128 ) ;
    if( pathRoot == StringTableLoader.GetString(43806) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.Int, true, -1 ) ;
    if( pathRoot == StringTableLoader.GetString(66133) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.VarChar, true, -1 ) ;
    if( pathRoot == StringTableLoader.GetString(66142) ) return new SecureRecordBase.DataColumn( ClauseContext, pathRoot, columnIndex, sdr::SqlDbType.VarChar, true, -1 ) ;
    
    // Any name outside the twelve known columns throws instead of returning null.
    throw new sys::NotImplementedException( string.Format( StringTableLoader.GetString(43183), pathRoot ) );
  }

  protected override SecureRecordBase.DataColumn CreateField( MxFieldSchema field, string pathRoot, int columnIndex )
  {
    // The field is ignored, so two fields resolving to the same column get identical descriptors.
    return CreateField( pathRoot, columnIndex );
  }

  public override void OnBeforeBuild( bool all = false )
  {
    // This column is required on every build. The eleven below are added only when all is true, so
    // with all set every column CreateField knows is requested.
    RequireField( StringTableLoader.GetString(33707) );
    if( !all ) return;

    RequireField( StringTableLoader.GetString(17705) );
    RequireField( StringTableLoader.GetString(66197) );
    RequireField( StringTableLoader.GetString(66203) );
    RequireField( StringTableLoader.GetString(66216) );
    RequireField( StringTableLoader.GetString(34356) );
    RequireField( StringTableLoader.GetString(66238) );
    RequireField( StringTableLoader.GetString(34304) );
    RequireField( StringTableLoader.GetString(66124) );
    RequireField( StringTableLoader.GetString(43806) );
    RequireField( StringTableLoader.GetString(66133) );
    RequireField( StringTableLoader.GetString(66142) );
  }

  #endregion

  #region clauses

  protected override void AppendFieldClause( strg::StringBuilder sql, FieldClause clause )
  {
    // Order matters: the Any checks run before the type test. The casts assume clauses with these
    // codes are IntegerClause and StringClause instances respectively.
    if( clause.Code.Any( StringTableLoader.GetString(31988) ) )
    {
      AppendIntegerClause2( sql, (IntegerClause)clause );
      return;
    }

    if( clause.Code.Any( StringTableLoader.GetString(31915) ) )
    {
      AppendStringClause( sql, (StringClause)clause );
      return;
    }

    if( clause is MutableClause mutable )
    {
      sql.Append( BuildOperatorSql( mutable ) );
      return;
    }

    base.AppendFieldClause( sql, clause );
  }

  protected internal void AppendStringClause( strg::StringBuilder sql, StringClause clause )
  {
    // Only the two allowed operators pass; anything else throws QueryInvalidOperator with the
    // clause attached.
    if( clause.OP != StringTableLoader.GetString(18245) && clause.OP != StringTableLoader.GetString(18241) )
      throw new ValrariaDataFieldQueryException( ErrorCode.QueryInvalidOperator, clause );

    int entityType = 0;
    // ToLowerInvariant throws on a null Value, and the lowered text is compared ordinally with the
    // four entries below.
    string value = clause.Value.ToLowerInvariant();

    // A value matching none of the entries leaves entityType at 0, so an unknown string becomes a
    // condition on 0 rather than an error. For example, matching the second entry gives an
    // IntegerClause with value 5.
    if( value == StringTableLoader.GetString(66147) ) entityType = 1;
    else if( value == StringTableLoader.GetString(66155) ) entityType = 5;
    else if( value == StringTableLoader.GetString(66160) ) entityType = 2;
    else if( value == StringTableLoader.GetString(66052) ) entityType = 10;

    // The string test is rewritten as an integer test on the column that CreateField builds as
    // SmallInt, with the original operator kept.
    AppendIntegerClause( sql, new IntegerClause( clause.OP,
      new IntegerSchema( clause.Schema.AContext, new FieldCode( StringTableLoader.GetString(34304) ) ),
      entityType ) );
  }

  internal override string WriteMutableItem( IMutable item, bool flag )
  {
    // The three names passed here are inputs that ResolveColumnName translates to the SmallInt,
    // VarChar(128) and Int columns.
    return BuildEntityKeyCondition( ResolveEntityKey( item ),
      StringTableLoader.GetString(90875),
      StringTableLoader.GetString(46884),
      StringTableLoader.GetString(46883),
      flag );
  }

  protected internal void AppendIntegerClause2( strg::StringBuilder sql, IntegerClause clause )
  {
    // The converter maps each clause value through EntityType2EntryType before the condition is
    // written.
    AppendIntegerCondition( sql, clause, value => ColumnSetupSchema.EntityType2EntryType( value.Value ) );
  }

  #endregion

  /// <summary>
  /// Binds a UID schema to its data column and builds a key object from the column's text on each
  /// read.
  /// </summary>
  internal class UidKeyColumn : KeyAccessor<UidKey>
  {
    private UidSchema schema_;

    public UidKeyColumn( IAccessContext context, UidSchema schema, SecureRecordBase.DataColumn column ) : 
      base( context, schema.Code.ID, column )
    {
      schema_ = schema;
    }

    public override void ReadInto( sys::Func<int, object> getValue, IValue target )
    {
      // A fresh key is created per read, so no key state carries over between rows.
      UidKey key = schema_.CreateObject<UidKey>();
      string text = SecureRecordBase.DataColumn.ReadString( getValue, Column, null );

      // Text that fails validation, including null or empty text, is kept in a UidKeyEx instead of
      // being dropped or rejected.
      if( IsValidUid( text ) )
        key.Assign( text );
      else
        key = new UidKeyEx( text );

      key.CopyTo( target );
    }

    /// <summary>
    /// A value is valid when it is non-empty, at most 12 characters long, starts with a letter, and
    /// contains only letters, digits, '#', '$' or '_'. For example, "A1_B" passes, "1AB" fails on
    /// its first character and any 13-character string fails on length. char.IsLetter and
    /// IsLetterOrDigit are Unicode-aware, so non-ASCII letters also pass.
    /// </summary>
    internal static bool IsValidUid( string value )
    {
      if( string.IsNullOrEmpty( value ) ) return false;
      if( value.Length > 12 ) return false;
      if( !char.IsLetter( value, 0 ) ) return false;

      foreach( char ch in value )
      {
        if( !( char.IsLetterOrDigit( ch ) || ch == '#' || ch == '$' || ch == '_' ) )
          return false;
      }

      return true;
    }
  }

  /// <summary>
  /// Each property calls the getter when it is read, at a fixed position from 0 to 11, so values
  /// are neither cached nor validated up front.
  /// </summary>
  internal class AuditLogEntry
  {
    #region constructor

    public AuditLogEntry( sys::Func<int, object> getValue )
    {
      this.getValue_ = getValue;
    }

    #endregion

    private sys::Func<int, object> getValue_;

    /// <summary>
    /// Positions 3, 4, 8, 10 and 11 use ToStringOrDefault, and the other string positions use
    /// ToStringValue.
    /// </summary>
    public sys::DateTime Created { get { return SecureRecordBase.DataColumn.ToDateTimeValue( getValue_(0), null ); } }
    public string Creator { get { return SecureRecordBase.DataColumn.ToStringValue( getValue_(1), null ); } }
    public string Application { get { return SecureRecordBase.DataColumn.ToStringValue( getValue_(2), null ); } }
    public string OperationId { get { return SecureRecordBase.DataColumn.ToStringOrDefault( getValue_(3), null ); } }
    public string OperationTag { get { return SecureRecordBase.DataColumn.ToStringOrDefault( getValue_(4), null ); } }
    public string OperationType { get { return SecureRecordBase.DataColumn.ToStringValue( getValue_(5), null ); } }
    public string DataSource { get { return SecureRecordBase.DataColumn.ToStringValue( getValue_(6), null ); } }

    /// <summary>
    /// The integer positions, 7 and 9, pass 0 as the second argument to ToInt32Value.
    /// </summary>
    public int EntityType { get => SecureRecordBase.DataColumn.ToInt32Value( getValue_(7), 0 ); }

    public string KeyId { get => SecureRecordBase.DataColumn.ToStringOrDefault( getValue_(8), null ); }
    public int KeyNumber { get => SecureRecordBase.DataColumn.ToInt32Value( getValue_(9), 0 ); }
    
    public string DataOrg { get => SecureRecordBase.DataColumn.ToStringOrDefault( getValue_(10), null ); }
    public string DataNew { get => SecureRecordBase.DataColumn.ToStringOrDefault( getValue_(11), null ); }
  }
}
