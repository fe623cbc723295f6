/*
 * MxTable is an MxField whose value is an OptionList of options rather than a single scalar.
 * ToString renders the items as one comma-separated line, sorted either by text or by
 * Option.Compare. Both ToFriendlyString overloads return that same text, ignoring culture and
 * currency prefix.
 */
using System;
using System.Text;
using System.Collections.Generic;
using MaConfigLib;
using System.Runtime.InteropServices;
using System.Security;
using System.Reflection;

namespace Valraria.Data {
	[System.Serializable()]
	public class MxTable : MxField {
		// Public Data Items
        internal OptionList m_pItems;

        // Constructors
        public MxTable(string FieldName, string ResourceId, int TypeId, [MarshalAs(UnmanagedType.U1)]bool Modifiable) {
            bool disposing = false;
            try {
                m_sFieldName = FieldName;
                m_sFieldLabel = "";
                m_bModifiable = true;
                m_bMandatory = false;
                // TypeId is kept as the option list id, which ToString checks to choose how to
                // render the items.
                m_iOptionListId = TypeId;
                m_sResourceId = ResourceId;
                m_pItems = new OptionList();
                // This later assignment overrides the default of true, so this overload ends with
                // the caller's Modifiable, while the three-argument one keeps true.
                m_bModifiable = Modifiable;
                disposing = true;
            } 
            finally {
                if (!disposing)
                    Dispose(true);
            }
        }
        public MxTable(string FieldName, string ResourceId, int TypeId) {
            bool disposing = false;
            try {
                m_sFieldName = FieldName;
                m_sFieldLabel = "";
                m_bModifiable = true;
                m_bMandatory = false;
                m_iOptionListId = TypeId;
                m_sResourceId = ResourceId;
                m_pItems = new OptionList();
                disposing = true;
            } 
            finally {
                if (!disposing)
                    Dispose(true);
            }
        }

        // Destructor
        private void Dispose() {
        }

        //
        // MxField override.
        public override string ToString() {
            List<Option> systemOptionList = new List<Option>();
            // systemItems is sized for every item but filled only for list 60031; other lists
            // collect whole options into systemOptionList instead.
            string[] systemItems = new string[m_pItems.Count];
            for (int ix = 0; ix < m_pItems.Count; ix++) {
                Option opt = m_pItems[ix];
                // Option list 60031 swaps four fixed time options for resource texts and sorts by
                // the resulting text; other lists sort whole options with Option.Compare.
                if (m_iOptionListId == 60031) {
                    // A new ResourceManager is made for each item, from the assembly of this
                    // object's runtime type.
                    System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("ValrariaData.HiddenOptionList", this.GetType().Assembly);
                    if (opt.m_sFieldVal != null && opt.m_sFieldVal == "START_TIME_VALUE__2109")
                        systemItems[ix] = opt.getRidOfAccelerator(resourceManager, "TIMEPM");
                    else if (opt.m_sFieldVal != null && opt.m_sFieldVal == "START_TIME_VALUE__2105")
                        systemItems[ix] = opt.getRidOfAccelerator(resourceManager, "TIMEAM");
                    else if (opt.m_sFieldVal != null && opt.m_sFieldVal == "END_TIME_VALUE__2113")
                        systemItems[ix] = opt.getRidOfAccelerator(resourceManager, "TIMECLOSE");
                    else if (opt.m_sFieldVal != null && opt.m_sFieldVal == "END_TIME_VALUE__2117")
                        systemItems[ix] = opt.getRidOfAccelerator(resourceManager, "TIMEOPEN");
                    else
                        systemItems[ix] = opt.m_sDisplayVal;
                } else
                    systemOptionList.Add(opt);
            }
            StringBuilder sb = new StringBuilder();
            if (m_iOptionListId == 60031) {
                // Array.Sort orders the texts with the default string comparer. Because the
                // separator depends on sb.Length, an empty first entry adds no leading ", ". For
                // example, texts "Open" and "Close" give "Close, Open".
                Array.Sort(systemItems);
                for (int ix = 0; ix < systemItems.Length; ++ix) {
                    if (sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(systemItems[ix]);
                }
            } else {
                // Option.Compare decides the order, and then each option's m_sDisplayVal is
                // joined.
                systemOptionList.Sort(new Comparison<Option>(Option.Compare));
                for (int ix = 0; ix < systemOptionList.Count; ++ix) {
                    if (sb.Length > 0)
                    sb.Append(", ");
                    sb.Append(systemOptionList[ix].m_sDisplayVal);
                }
            }
            return sb.ToString();
        }
        public override string ToFriendlyString(System.Globalization.CultureInfo pCulture, string sCurrencyPrefix) {
            return this.ToString();
        }
        public override string ToFriendlyString() {
            return this.ToString();
        }

        // Public Properties
        public OptionList Items {
            get { return m_pItems; }
        }

        public override bool IsNull
        {
            // A missing list and an empty list both count as null.
            [return: MarshalAs(UnmanagedType.U1)]get { return (null == m_pItems || 0 == m_pItems.Count); }
        }

        //! MxField override.
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing) {
            // As in the base pattern, base.Dispose(true) sits in a finally block so base cleanup
            // runs even if the local step throws.
            if (disposing) {
                try {
                    Dispose();
                }
                finally {
                    base.Dispose(true);
                }
            } else
                base.Dispose(false);
        }
	}
}
