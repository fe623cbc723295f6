using System;

namespace Valraria.Data
{
    /// <summary>
    /// A column of a favourite list's key-field layout: either a plain field of the list (m_IsUdfField
    /// false) or a user-defined field found by its data machine id and sequence number.
    /// </summary>
    public class KeyFieldDefinition : UdfDefinition
    {
        internal bool m_IsUdfField;
        internal bool bUdfLoaded;
        internal uint iDataMachineId;
        internal uint iSequenceNumber;

        public KeyFieldDefinition()
        {
        }
    }
}
