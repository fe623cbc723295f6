/*
 * Runs two single-value lookups straight against the database on the shared Connection, without
 * using the cache argument either one receives. One reads the duration formula stored for a type
 * id. The other turns a machine id and sequence number pair into the type id of the matching
 * EavDef row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Valraria;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;

internal partial class UdfDefinitionAccess3 : AccessBase,IUdfDefinitionAccess
{
   protected string ReadDurationFormulaFromDb(int clientType, int typeId, IUdfDefinitionCache<UdfDefinitionRecord> cache)
   {
     string formula = null;

     using (SqlCommand cmd = Connection.CreateCommand())
     {
       cmd.CommandText = @"select Duration_Formula from UDF_Table_Def where UDF_Table_DefNo=@p0";
       SqlParameter p0 = cmd.Parameters.AddWithValue("@p0", typeId);

       object result = cmd.ExecuteScalar();
       // ExecuteScalar gives null only when no row matches, so a null result means an unknown type
       // id.
       if (result != null)
         formula = result.ToString();
     }
     return formula;
   }

   protected int ReadTypeIdFromMachineId(UInt64 Data_Machine_Id, UInt32 Sequence_Number, IUdfDefinitionCache<UdfDefinitionRecord> cache)
   {
     int typeId = 0;
     using (SqlCommand cmd = Connection.CreateCommand())
     {
       cmd.CommandText = @"select UDF_Table_DefNo from EavDef with (nolock) where Data_Machine_Id=@p0 and Sequence_Number=@p1";
       // The unsigned 64-bit id is sent as decimal(10,0), and the sequence number is converted to
       // a signed int.
       var p0 = cmd.Parameters.Add(new SqlParameter("@p0", SqlDbType.Decimal) { Value = Data_Machine_Id, Precision = 10, Scale = 0 });
       cmd.Parameters.Add(new SqlParameter("@p1", SqlDbType.Int) { Value = Convert.ToInt32(Sequence_Number) });

       object result = cmd.ExecuteScalar();
       // If no row matches, the method returns 0.
       if (result != null)
         typeId = (int)result;
     }
     return typeId;
   }

}
