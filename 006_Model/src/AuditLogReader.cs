using sys = System;
using stc = System.Collections.Generic;
using sl = System.Linq;
using sdr = System.Data;
using strg = System.Text;
using smc = System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Reads the audit log in time order; when forward_ is set, it fetches pages of CHUNK_SIZE rows and
/// restarts each page from the last seen timestamp.
/// </summary>
internal class AuditLogReader
{
  private const int CHUNK_SIZE = 1000;
  
  int chunk_size_ = 0 ;

  sys::DateTime lastTime_ = default;
  /// <summary>
  /// Counts how many rows in a row share lastTime_, so a reopened page can skip rows already
  /// returned at that time.
  /// </summary>
  int rowTime = 0;
  
  smc::SqlConnection conn_ = default;
  smc::SqlDataReader reader_ = default;

  IAccessContext context_;
  ReadOption option_;
  AuditLogSchema table_;
  IScope scope_;
  Clause filter_;
  string forward_;
  int rowTime_;
  
  #region constructor

  public AuditLogReader( IAccessContext context, 
    ReadOption option, 
    AuditLogSchema table, 
    IScope scope, 
    Clause filter,
    string forward)
  {
    this.context_ = context;
    this.option_ = option;
    this.table_ = table;
    this.scope_ = scope;
    this.filter_ = filter;
    this.forward_ = forward;
    
    chunk_size_ = 0;
    rowTime = 0;
  }

  #endregion // constructor

  public bool IsAscending { get => option_.SortOrder[0].IsAscending ; }

  public bool ReadNext()
  {
    // already closed?
    if(reader_ == null || conn_ == null || conn_.State != sdr::ConnectionState.Open ) return false;
    
    // A closed or missing reader returns false before this, so calls after Close are harmless.
    bool next = reader_.Read() ;
    
    if( next )
    {
      ++chunk_size_ ;

      // remember time 
      var time = reader_[rowTime_] as sys::DateTime?;
      // Assumes the time column is never null; a null value throws here.
      var temp = time.Value;
      
      if(rowTime == 0)
      {
        rowTime = 1;
        lastTime_ = temp;
      }
      else if(lastTime_ == temp)
      {
        ++rowTime;
      }
      else
      {
        lastTime_ = temp;
        rowTime = 1 ;
      }
      
      return next ;
    }
    
    // break here while we need't read one more chunk ;
    if( chunk_size_ != CHUNK_SIZE || forward_ == null ) 
    { 
      return next ;
    }
    
    // release used memory ;
    reader_.Close();
    reader_ = null;
    chunk_size_ = 0;
    
    // reopen it on new time point ;
    Open(conn_, lastTime_);
    // The reopened query starts at lastTime_ inclusive (>= or <=), so it repeats the rows already
    // read at that time.
    next = reader_.Read();
    if(next)
    {
      ++chunk_size_ ;
    }
    
    // forward to new cursor to avoid duplication ;
    for(int rowNum = 0; rowNum < rowTime; ++rowNum)
    {
      if(next)
      {
        next = reader_.Read();
        if(next)
        {
          ++chunk_size_;
        }
      }
    }
    // Resetting makes the next row start a fresh count at 1.
    rowTime = 0;
    
    return next ;
  }

  public object this[int index] { get => reader_[index]; }
  
  /// <summary>
  /// Passing forward replaces the stored start time, so each reopen narrows the range; with
  /// forward_ null the query has no time bound and no TOP.
  /// </summary>
  public void Open(smc::SqlConnection conn, sys::DateTime? forward = default )
  {
    conn_ = conn ;
    var inner = conn.CreateCommand();
    
    try
    {
      var rule = new SqlFieldMapper( context_, inner, StringTableLoader.GetString(17144) );
      rule.OnBeforeBuild( true );
      
      var where_ = rule.ToSqlWithOption( filter_, option_ );
      var order_ = rule.BuildOrderByClause( table_, option_ );
      
      if(forward_ != null)
      {
        if(forward.HasValue)
        {
          forward_ = forward.Value.ToString( StringTableLoader.GetString(57671) );
        }
        
        var findTime = rule.FindOrAddField( StringTableLoader.GetString(33707) );
        // Remembers the ordinal of the time column so ReadNext can track the boundary time.
        rowTime_ = findTime.Ordinal;
        
        var createTime = string.Format( StringTableLoader.GetString(58827), findTime.Name,
                                        (IsAscending ? StringTableLoader.GetString(17941) : StringTableLoader.GetString(17938)), 
                                        rule.AddFieldParameter( findTime, forward_, null ));
        
        var composite_where = new stc::List<string>() { createTime, where_ };
        where_ = SqlClauseBuilder.JoinNonEmpty( StringTableLoader.GetString(34658), composite_where );
      }
      
      ReadOption option = default;
      if(forward_ != null)
      {
        // Only paged reads are capped at CHUNK_SIZE, matching the full-page test in ReadNext.
        option = new ReadOption(0){ Top = CHUNK_SIZE };
      }
      
      var embed = new strg::StringBuilder( 1024 );
      rule.AppendSelectWithOptions( embed, option );
      rule.AppendTableHeader( embed );
      rule.AppendBlock2( embed, where_ );
      rule.AppendBlock( embed, order_ );
      
      inner.CommandText = embed.ToString();
      
      reader_ = inner.ExecuteReader();
    }
    finally
    {
      if( inner != null )
      {
        // Disposing the command here leaves the reader it opened open on the connection.
        inner.Dispose();
      }
    }
  }

  public bool HasRows { get { return reader_.HasRows ; } }

  /// <summary>
  /// Clears the connection reference, which makes ReadNext return false afterwards; the connection
  /// itself is not closed here.
  /// </summary>
  public void Close()
  {
    conn_ = default;
    if( reader_ != null )
    {
      reader_.Dispose();
    }
  }
}
