/*
 * Builds a search query for one record by copying a query template from the import package and
 * putting the mapped entry's values in place of the template's values. Templates nest: $AND and
 * $OR hold arrays of sub-queries that are filled recursively, and any other property is a field
 * name whose object holds an operator. GetSearchValue converts each typed value to the JSON form
 * the query uses and rejects types it does not handle.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Valraria.Import.CSVImport
{
    internal class QueryParameter
    {
        /// <summary>
        /// Fills first object level of the query with provided entry.
        /// </summary>
        /// <param name="query">Query supplied by JSON interface.</param>
        /// <param name="entry">Mapped JSON object.</param>
        /// <returns>String with $AND and $OR searches.</returns>
        internal static string ParameterizeQuery(object query, MxMultiValue entry)
        {
            string parameterizedQuery = "";

            // The template itself is left unchanged; a new object is filled level by level and
            // then serialized.
            JObject topLevelQuery = (JObject) query;
            JObject filledQuery = new JObject();
            fillLevel(topLevelQuery, filledQuery, entry);

            parameterizedQuery = JsonConvert.SerializeObject(filledQuery);

            return parameterizedQuery;
        }
        /// <summary>
        /// Walks one object level of the template, adding each property to filledQuery in template
        /// order.
        /// </summary>
        private static void fillLevel(JObject topLevelQuery, JObject filledQuery, MxMultiValue entry)
        {
            foreach (JToken query in topLevelQuery.Children())
            {
                string queryName = ((JProperty)query).Name;
                switch (queryName)
                {
                    case "$AND":
                    case "$OR":
                        // The value of $AND or $OR is an array; each element is filled on its own,
                        // and the results keep their order.
                        JToken childToken = query.Children().First();
                        JArray childQueryTokens = new JArray();
                        foreach (JToken subQueryToken in childToken.Children())
                        {
                            JObject childQuery = new JObject();
                            fillLevel((JObject)subQueryToken, childQuery, entry);
                            childQueryTokens.Add(childQuery);
                        }
                        filledQuery.Add(queryName, childQueryTokens);
                        break;
                    default:
                        // Only the first property of the field's object, the operator, is kept,
                        // and its value is replaced. Example: {"City": {"op": "x"}} with entry
                        // City "Paris" becomes {"City": {"op": "Paris"}}; any further operators
                        // under City are dropped.
                        JToken queryParms = query.Children().First().First();
                        // Every field name starting with "key/", in any letter case, is read from
                        // the entry and written to the query as "Key": "KEY/abc" becomes "Key".
                        if (queryName.ToLowerInvariant().StartsWith("key/"))
                        {
                            queryName = "Key";
                        }
                        JToken searchValue = GetSearchValue(entry.Property(queryName));
                        JObject filledClause = new JObject();
                        filledClause.Add(((JProperty)queryParms).Name, searchValue);
                        filledQuery.Add(queryName, filledClause);
                        break;
                }
            }

        }
        /// <summary>
        /// Converts a typed value to JSON by testing its runtime type in the order below. Keys and
        /// enums without a value become an empty object {}. A null prop matches no test and ends in
        /// NotImplementedException.
        /// </summary>
        internal static JToken GetSearchValue(MxObject prop)
        {
            object result = null;
            if (prop is MxDateTime)
            {
                result = ((MxDateTime)prop).ToIso();
            }
            else if (prop is MxInteger)
            {
                result = ((MxInteger)prop).Value;
            }
            else if (prop is MxNumeric)
            {
                result = ((MxNumeric)prop).Value;
            }
            else if (prop is MxString)
            {
                result = ((MxString)prop).Value;
                if (result == null)
                {
                    result = "";
                }
                // A string containing a double quote is refused with
                // QueryParameterCharacterException instead of being put into the query.
                if (((string)result).Contains("\""))
                {
                    throw new QueryParameterCharacterException();
                }
            }
            else if (prop is MxStringEnum)
            {
                MxStringEnum val = (MxStringEnum)prop;
                if (val.HasValue)
                {
                    // Only the first item of the enum is used, as the text of its Key.
                    result = val.Items[0].Property("Key").ToString();
                }
                else
                {
                    result = new { };
                }
            }
            else if (prop is MxUidKeyEnum)
            {
                MxUidKeyEnum val = (MxUidKeyEnum)prop;
                if (val.HasValue)
                {
                    // The anonymous type serializes as {"Uid": ...}, holding the first item's Uid.
                    result = new { val.Items[0].Uid };
                }
                else
                {
                    result = new { };
                }
            }
            else if (prop is MxUidKey)
            {
                MxUidKey val = (MxUidKey)prop;
                if (val.HasValue)
                {
                    result = new { val.Uid };
                }
                else
                {
                    result = new { };
                }
            }
            else if (prop is AbEntryKey)
            {
                AbEntryKey val = (AbEntryKey)prop;
                if (val.HasValue)
                {
                    result = val.Value;
                }
                else
                {
                    result = new { };
                }
            }
            else if (prop is OpportunityKey)
            {
                OpportunityKey val = (OpportunityKey)prop;
                if (val.HasValue)
                {
                    result = val.Value;
                }
                else
                {
                    result = new { };
                }
            }
            else if (prop is CaseKey)
            {
                CaseKey val = (CaseKey)prop;
                if (val.HasValue)
                {
                    result = val.Value;
                }
                else
                {
                    result = new { };
                }
            }
            else
            {
                throw new NotImplementedException();
            }
            // JToken.FromObject turns the anonymous objects into JSON objects with the same
            // property names.
            return JToken.FromObject(result);
        }
    }
}
