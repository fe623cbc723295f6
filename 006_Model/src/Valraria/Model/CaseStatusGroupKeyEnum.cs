/*
 * Holds the group keys picked for a case status; SetKeys replaces the whole list with the given
 * keys, in the order given.
 */
using System.Collections.Generic;
using Valraria.Model.Access;

namespace Valraria.Model
{
    public class CaseStatusGroupKeyEnum : MxEnum2List<CaseStatusGroupKeyEnumSchema, KeySchema, CaseStatusGroupKey>
    {
        public CaseStatusGroupKeyEnum(CaseStatusGroupKeyEnumSchema schema) : base(schema)
        {
        }

        public void SetKeys(IEnumerable<CaseStatusGroupKey> keys)
        {
            data.Clear();
            data.AddRange(keys);
        }
    }
}
