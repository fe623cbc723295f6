using System;
using System.Collections.Specialized;
using BridaTix;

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

        /// <summary>True for a user-defined field column, false for a plain field of the list.</summary>
        public bool IsUdfField
        {
            get { return m_IsUdfField; }
            set { m_IsUdfField = value; }
        }

        /// <summary>The column's position among the key fields, as a number in text.</summary>
        public string KeyFieldSortValue { get; set; }

        /// <summary>Key of the user-defined field the column stands for, while the layout is edited.</summary>
        public string KeyFieldFakeKey { get; set; }

        /// <summary>The label shown for the column.</summary>
        public string KeyFieldDescriptionValue { get; set; }

        // Takes a udf column's settings from its detail definition row; the saved layout, the
        // upper 16 bits of the display sequence, keeps the column on the right.
        internal void SetAttributesFromStudioApi(IDetailDefs pRs, string sDisplaySequence, NameValueCollection udfs)
        {
            SetValuesUdfDef(pRs, udfs);
            m_bRightCol = (Convert.ToUInt32(sDisplaySequence) & 0xFFFF0000) != 0;
        }
    }
}
