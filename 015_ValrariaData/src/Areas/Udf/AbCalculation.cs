using System.Collections.Generic;

namespace Valraria.Data
{
    /// <summary>
    /// A folder (group heading) row of the UDF definitions, as UdfAccess.ReadUdfDefinitionList
    /// collects them to build each field's folder path and sort value.
    /// </summary>
    internal class AbCalculation
    {
        internal int m_iMyTypeId;
        internal int m_iMyCodeId;
        internal string m_sMyDescription;
        internal int m_iMySortOrder;
        internal AbCalculation m_pParentAbCalculation;
        internal bool m_bFoldersSet;
        internal string m_sSortDescription;
    }

    internal class AbCalculationList : List<AbCalculation>
    {
    }
}
