/*
 * Rebuilds a JSON query into a new object and serializes it. $AND and $OR arrays are copied
 * element by element, with each element cleaned recursively, while every other property keeps only
 * the first property inside its value. Property names starting with "key/" in any case become
 * "Key".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Valraria.Import.CSVImport
{
    internal class QueryClean
    {
        internal static string CleanQuery(dynamic query)
        {
            string cleanString = "";
            JObject cleanedQuery = new JObject();
            cleanLevel((JObject)query, cleanedQuery);

            cleanString = JsonConvert.SerializeObject(cleanedQuery);

            return cleanString;
        }

        private static void cleanLevel(JObject topLevelQuery, JObject cleanedQuery)
        {
            foreach (JToken level in topLevelQuery.Children())
            {
                var levelName = ((JProperty)level).Name;
                if (levelName == "$AND" || levelName == "$OR")
                {
                    // The operator's value is taken as an array whose elements are expected to be
                    // objects.
                    var levelToClean = level.Children().First();
                    // create copy first and return
                    JArray parts = new JArray();
                    foreach (JToken subLevel in levelToClean.Children())
                    {
                        // for each item in the array,
                        var copySubLevel = new JObject();

                        // for each item in the array >> clean and add
                        cleanLevel(subLevel as JObject, copySubLevel);
                        parts.Add(copySubLevel);
                    }

                    cleanedQuery.Add(levelName, parts);
                } else
                {
                    // assume unique target at this level - direct children of the provided query
                    var targetLevel = level.Children().First().Children().First();
                    // levelname => key/{code1,code2} : need to change to Key
                    if (levelName.ToLowerInvariant().StartsWith("key/"))
                    {
                        // Two such key properties at one level would both map to Key, and
                        // JObject.Add rejects the second name.
                        levelName = "Key";
                    }

                    var res = new JObject();
                    res.Add(((JProperty)targetLevel).Name, ((JProperty)targetLevel).Value);
                    cleanedQuery.Add(levelName, res);

                }
            }

        }
    }

    public class QueryParameterCharacterException : System.Exception
    {
    }
}
