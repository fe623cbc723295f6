/*
 * Gathers the distinct field names that a list of notification rules refer to.
 * ExtractRelevantFields reads each rule's Criteria property and passes its clause tree to
 * GetClauseFields. GetClauseFields descends through logical clauses and maps each value clause's
 * FCode through MX.GetRelative with the entity name. The names are merged into a set seeded with
 * Key.
 */
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Notification.EventWorker
{ 
    class RuleTraverser
    {
        public static List<string> ExtractRelevantFields(List<NotificationSetup> rules, string EntityName)
        {
            HashSet<string> Fields = new HashSet<string>();
            Fields.Add("Key"); //Always include this, it really is crucial..

            foreach (NotificationSetup nS in rules)
            {
                // Any exception while reading or walking a rule's criteria is swallowed, so that
                // rule adds no fields and the remaining rules are still processed.
                try
                {
                    MxCriteria cr = nS.Property<MxCriteria>("Criteria");
                    if (cr.Value != null)
                    {
                        var fFields = GetClauseFields(cr.Value, EntityName);
                        foreach (var field in fFields)
                        {
                            if (!Fields.Contains(field))
                            {
                                Fields.Add(field);
                            }
                        }
                    }
                }
                catch
                {
                    //Oops..
                }
            }

            return Fields.ToList(); 
        }

        //Recursively iterate a criteria to find all relevant fields
       private static List<string> GetClauseFields(Clause c, string EntityName)
        {
            List<string> result = new List<string>();

            // Clauses of any other type add nothing. Duplicates from sibling clauses are kept here
            // and only removed by the caller's set.
            if (c is LogicalClause lC)
            {
                foreach (var cl in lC.Clauses)
                {
                    var fields = GetClauseFields(cl, EntityName);
                    foreach (var field in fields)
                    {
                        result.Add(field);
                    }
                }
            }
            else if (c is MxValueClause MxClause)
            {
                result.Add(MX.GetRelative(MxClause.FCode, EntityName));
            }

            return result;
        }
    }
}
