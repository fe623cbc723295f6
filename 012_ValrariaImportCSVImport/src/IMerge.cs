/*
 * Declares one bool-returning merge over a target and source record, the mapped fields and a
 * skip-address flag.
 */
using Valraria.Import.CSVImport.JSON;
using QuaneTec.Client.Object;
using System.Collections.Generic;

namespace Valraria.Import.CSVImport
{
    public interface IMerge
    {
        bool MergeRecords(MxMultiValue target, MxMultiValue source, IEnumerable<MapField> mappedFields, bool skipAddressFields);
    }
}
