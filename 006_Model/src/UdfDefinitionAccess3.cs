/*
 * Builds SQL clauses and maps result rows for the other parts of the class. The two select lists
 * set the column order that MapRecord reads by position. The filter builders register each value
 * as a parameter on the SqlCommand they are given, so the same command must be used both to build
 * the filter and to run the query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;

internal partial class UdfDefinitionAccess3
{
   /// <summary>
   /// It is the same as the list below, plus a Creator column at the end that looks up the full
   /// name for ReadWrite_Id.
   /// </summary>
   private static string sqlEavdefDefinitionPlus = @"select Data_Machine_Id,Sequence_Number,UDF_Table_DefNo,ClientType,UDF_Def_Type,UDF_Def_Code,Tag,UDF_Style_Id,ISNULL(Private,0),Owner_Id,ReadWrite_Id,LEFT(CONVERT(VARCHAR,DBTime,120),10) as CreateDate,ISNULL(Read_Level,0),ReadOnly_Id,Mandatory,Requested_By,Item_Order,InActive,UDF_Def_Name,(select full_name from User_Access_View where md_mod_id=eavdef.ReadWrite_Id) as Creator";
   private static string sqlEavdefDefinition = @"select Data_Machine_Id,Sequence_Number,UDF_Table_DefNo,ClientType,UDF_Def_Type,UDF_Def_Code,Tag,UDF_Style_Id,ISNULL(Private,0),Owner_Id,ReadWrite_Id,LEFT(CONVERT(VARCHAR,DBTime,120),10) as CreateDate,ISNULL(Read_Level,0),ReadOnly_Id,Mandatory,Requested_By,Item_Order,InActive,UDF_Def_Name";

   /// <summary>
   /// Joins with " and " the exclusion of code '0', the client-type clause and, unless
   /// Context.ImGod is set, the owner clause.
   /// </summary>
   internal string BuildScopeFilter(SqlCommand cmd, int clientType)
   {
       List<string> strs = new List<string>();
       strs.Add("i.UDF_Def_Code!='0'");

       #region ClientType Filter
       strs.Add(BuildTypeIdFilter(cmd, clientType));
       #endregion

       #region Owner Filter
       if (!Context.ImGod)
       {
         strs.Add(BuildUserFilter(cmd, Context.CurrentUserId));
       }
       #endregion
       return SqlClauseBuilder.JoinNonEmpty(" and ", strs);
   }

   internal string BuildCodeFilter(SqlCommand cmd, int clientType, IEnumerable<string> codes)
   {
       List<string> strs = new List<string>();
       strs.Add("i.UDF_Def_Code!='0'");
       #region codes Filter
       strs.Add(BuildCodeWhereClause(cmd, clientType, codes));
       #endregion

       #region Owner Filter
       if (!Context.ImGod)
       {
         strs.Add(BuildUserFilter(cmd, Context.CurrentUserId));
       }
       #endregion
       return SqlClauseBuilder.JoinNonEmpty(" and ", strs);
   }

   /// <summary>
   /// A clientType of 0 means no restriction, so it returns null instead of a clause.
   /// </summary>
   internal string BuildTypeIdFilter(SqlCommand cmd, int clientType)
   {
     if (clientType==0)
       return null;
     return string.Format("i.ClientType={0}", SqlClauseBuilder.AddParameter(cmd, SqlDbType.Int, clientType, null));
   }

   /// <summary>
   /// Sorts one code into one of three lists by what ResolveCode gives back: an id, a tag with no
   /// name, or a name. The lists are created only when first needed, so a null list means no code
   /// of that kind, and codes that do not resolve are dropped.
   /// </summary>
   protected void SplitCodeFilter(ref List<string> fieldIds, ref List<string> names, ref List<string> tableIds, SqlCommand cmd, string scode)
   {
     int? id = null;
     string name = null;
     string tag = null;
     if (UdfDefinitionRecord.ResolveCode(scode, ref id, ref name, ref tag))
     {
       if (id.HasValue)
       {
         if (fieldIds == null) fieldIds = new List<string>();
         fieldIds.Add(SqlClauseBuilder.AddParameter(cmd, SqlDbType.Int, id.Value, "code"));
       }
       else if (name == null)
       {
         if (tableIds == null) tableIds = new List<string>();
         tableIds.Add(SqlClauseBuilder.AddParameter(cmd, SqlDbType.VarChar, tag, "table"));
       }
       else
       {
         if (names == null) names = new List<string>();
         names.Add(SqlClauseBuilder.AddParameter(cmd, SqlDbType.VarChar, name, "name"));
       }
     }
   }

   /// <summary>
   /// Only the name group is limited by client type. For example, one id code and two name codes
   /// with clientType 3 give "(i.UDF_Def_Code in (x) or (i.UDF_Def_Name in (y,z) and
   /// i.ClientType=w))". It returns null when no code resolves.
   /// </summary>
   internal string BuildCodeWhereClause(SqlCommand cmd, int clientType, IEnumerable<string> codes)
   {
       List<string> fieldCodes = null;
       List<string> nameCodes = null;
       List<string> tableCodes = null;
       foreach (string code in codes)
         SplitCodeFilter(ref fieldCodes, ref nameCodes, ref tableCodes, cmd, code);

       List<string> filter = new List<string>();
       if (fieldCodes != null)
         filter.Add(string.Format("i.UDF_Def_Code in ({0})", string.Join(",", fieldCodes)));
       if (nameCodes != null)
       {
         string ct = BuildTypeIdFilter(cmd, clientType);
         if (ct==null)
           filter.Add(string.Format("i.UDF_Def_Name in ({0})", string.Join(",", nameCodes)));
         else
           filter.Add(string.Format("(i.UDF_Def_Name in ({0}) and {1})", string.Join(",", nameCodes), ct));
       }
       if (tableCodes != null)
         filter.Add(string.Format("i.UDF_Table_DefNo in ({0})", string.Join(",", tableCodes)));

       if (filter.Count == 0)
         return null;

       return "(" + SqlClauseBuilder.JoinNonEmpty(" or ", filter) + ")";
   }
   
   /// <summary>
   /// Reads by position in the order of the select lists above. The Plus list has Creator at the
   /// end, so it is read last, only when that column is present.
   /// </summary>
   protected UdfDefinitionRecord MapRecord(IDataRecord dr)
   {
     int column = 0;
     UdfDefinitionRecord record = new UdfDefinitionRecord();
     // Each read moves the column counter forward, so the order of these lines must match the
     // select lists exactly.
     record.DbMachId = dr.GetValue<long>(column++, v => Convert.ToInt64(v));
     record.SeqNo = dr.GetValue<long>(column++, v => Convert.ToInt64(v));
     record.TableId = dr.GetValue<int>(column++, v => Convert.ToInt32(v));
     record.ClientType = dr.GetValue<int>(column++, v => Convert.ToInt32(v));
     record.TypeId = dr.GetValue<int>(column++, v => Convert.ToInt32(v));
     record.CodeId = dr.GetValue<int>(column++, v => Convert.ToInt32(v));
     record.Tag = dr.GetValueOrDefault<string>(column++, (string)null);
     record.StyleId = dr.GetValue<UInt32>(column++, v => Convert.ToUInt32(v));

     record.Private = dr.GetValueOrDefault<Int16>(column++, v => Convert.ToInt16(v), (short)0);
     record.Owner_Id = dr.GetValueOrDefault<string>(column++, (string)null);
     // Skips ReadWrite_Id.
     column++;
     // A NULL date becomes DateTime.MinValue and is formatted as "0001-01-01".
     record.CreateDate = dr.GetValueOrDefault<DateTime>(column++, v => Convert.ToDateTime(v), DateTime.MinValue).ToString("yyyy-MM-dd");
     record.ReadPriv = dr.GetValueOrDefault<Int16>(column++, v => Convert.ToInt16(v), (short)0);
     record.ReadOnly_Id = dr.GetValueOrDefault<string>(column++, (string)null);
     record.Mandatory = dr.GetValueOrDefault<Int16>(column++, v => Convert.ToInt16(v), (short)0);
     record.RequestedBy = dr.GetValueOrDefault<string>(column++, (string)null);
     record.SortOrder = dr.GetValueOrDefault<int>(column++, 0);
     // Any value above zero counts as inactive; NULL counts as active.
     record.Inactive = dr.GetValueOrDefault<bool>(column++, v => Convert.ToInt32(v) > 0, false);
     // For table ids other than 2, the name column is a full name split into Path and Name, with
     // Path made empty rather than null. For table id 2, the column is the Name itself and Path
     // stays null.
     if (record.TableId != 2)
     {
       UdfDefinitionRecord.GetPathAndNameFromFullName(dr.GetValueOrDefault<string>(column++, ""), out record.Path, out record.Name);
       if (record.Path == null)
         record.Path = ""; // not null
     }
     else
     {
       record.Path = null;
       record.Name = dr.GetValue<string>(column++);
     }
     if (dr.FieldCount > column)
       record.Creator = dr.GetValueOrDefault<string>(column++, (string)null);

     return record;
   }

   /// <summary>
   /// Matches rows with an empty Owner_Id, which every user can see, and rows owned by the given
   /// user.
   /// </summary>
   internal string BuildUserFilter(SqlCommand cmd, string userId)
   {
     return string.Format("(i.Owner_Id='' or i.Owner_Id={0})", SqlClauseBuilder.AddParameter(cmd, SqlDbType.VarChar, userId, null));
   }
}
