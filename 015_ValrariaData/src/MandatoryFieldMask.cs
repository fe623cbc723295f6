/*
 * Parses a mandatory-field mask of comma-separated "id:type" pairs and keeps the ids whose type is
 * 1 or 2. Setting Mask stores the raw string and rebuilds the id list at the same time.
 * Individual.CheckMandatoryFields reads the raw Mask string, not this list.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Data
{
    [Serializable]
    internal class MandatoryFieldMask
    {
        public MandatoryFieldMask()
        {
            // Both members start non-null, so Mask returns an empty string and MandatoryFieldIDs
            // an empty list until Mask is set.
            m_Mask = string.Empty;
            m_MandatoryFieldIDs = new List<int>();
        }

        public string Mask
        {
            get
            {
                return m_Mask;
            }

            set
            {
                m_Mask = value;
                // The list is cleared before parsing, so each assignment replaces the earlier ids
                // instead of adding to them.
                m_MandatoryFieldIDs.Clear();

                if (!string.IsNullOrEmpty(m_Mask))
                {
                    // For example, "12:1,,7:0,30:2" yields the ids 12 and 30: the empty segment is
                    // skipped and type 0 is not kept.
                    String[] vFields = m_Mask.Split(new char[] { ',' });

                    for (int i = 0; i < vFields.Length; i++)
                    {
                        String sField = vFields[i];

                        if (!string.IsNullOrEmpty(sField))
                        {
                            string[] vIdType = sField.Split(new char[] { ':' });
                            // The whole type token is converted to an int, so "10" counts as type
                            // 10 and is dropped.
                            switch (Convert.ToInt32(vIdType[1]))
                            {
                                case 1: // Mandatory field
                                case 2: // Mandatory constrained field
                                    m_MandatoryFieldIDs.Add(Convert.ToInt32(vIdType[0]));
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, and its contents change whenever Mask is set.
        /// </summary>
        public List<int> MandatoryFieldIDs
        {
            get
            {
                return m_MandatoryFieldIDs;
            }
        }

        private string m_Mask;

        private List<int> m_MandatoryFieldIDs;
    }
}
