/*
 * Loads formula text from the address.str table into a dictionary keyed by (dbmachid, seqno), then
 * looks formulas up for UDF definition records. PreRead or PreReadFormula must run before
 * GetFormula can find anything. ClearCache swaps in an empty dictionary so that a later read
 * starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Valraria.Model.Formula
{
    public class FormulaManager
    {

        /// <summary>
        /// The constructor stores the caller's dictionary itself, so the caller sees every entry
        /// added here. ClearCache replaces it with a new dictionary instead of emptying it.
        /// </summary>
        protected Dictionary<Tuple<int, int>, string> cache;

        public bool Cached => cache.Count > 0;

        public FormulaManager(Dictionary<Tuple<int,int>,string> cache)
        {
            this.cache = cache;
        }


        public virtual bool PreRead(IAccessContext actx)
        {
            return PreReadFormula(actx);
        }

        public bool PreReadFormula(IAccessContext actx)
        {
            using (var conn = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(actx.LoginString, actx.AddressBookKey, null)))
            {
                using (SqlCommand cmd = conn.Connection.CreateCommand())
                {
                    cmd.CommandText = @"SELECT [dbmachid], [seqno], [formula] FROM [address.str] WHERE [definetype]=1";
                    using (var rdr = cmd.ExecuteReader())
                    {
                        if (rdr.HasRows)
                        {
                            while (rdr.Read())
                            {
                                // Add throws on a duplicate key, so reading twice without
                                // ClearCache fails at the first repeated row.
                                cache.Add(new Tuple<int, int>((int)(uint)rdr.GetDecimal(0), (int)(uint)rdr.GetDecimal(1)), rdr.GetString(2));
                            }
                        }
                        return true;
                    }

                }
            }



        }

        public string GetFormula(Model.Access.UdfDefinitionRecord rec)
        {
            string formula = null;
            if (cache != null)
            {

                // An unknown key leaves formula null.
                cache.TryGetValue(new Tuple<int, int>((int)rec.DbMachId, (int)rec.SeqNo), out formula);
            }
            return formula;
        }

        public void ClearCache()
        {
            cache = new Dictionary<Tuple<int, int>, string>();
        }



    }
}
