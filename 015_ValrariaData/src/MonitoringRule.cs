/*
 * Holds one monitoring rule as a set of typed fields and moves it to and from an ISearchCatalog
 * record. Reset builds the fields on first use and clears them on later calls, and the constructor
 * relies on it. CopyFromObject fills the fields from a catalog row, and CopyToObject writes them
 * back, setting only the columns that FieldPublicEqual reports as different. The rule's identity
 * lives in m_key, set through SetKeyValue, ResetKey or a catalog read. HasMonitoredChanges then
 * uses the notification flags and the monitored field list to decide whether an Opportunity or
 * CSCase change matters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using BridaTix;
namespace Valraria.Data
{
    public class MonitoringRule : MxAbObject
    {
        /// <summary>
        /// Shared integer behind the three notification booleans, which are bound to it by ref with
        /// masks 1, 2 and 4. CopyFromObject and CopyToObject move it whole as the catalog
        /// ListOption.
        /// </summary>
        private MxBitMaster m_notificationOptions;

        /// <summary>
        /// Field definitions that HasMonitoredChanges checks against an object's changed field ids.
        /// It starts empty, and nothing in this class fills it.
        /// </summary>
        private List<MxFieldDef> m_monitoredFields;

        /// <summary>
        /// Raw rule type. GetCatalogDescription and HasMonitoredChanges switch on it as 15 or 16,
        /// and CopyFromObject loads it straight from the catalog Type.
        /// </summary>
        internal int m_type;

        public MxString Owner;
        public MxString ReadAccess;
        public MxString Description;
        public MxInteger MaximumNumberOfRecords;
        public MxBoolean RecvNotificationOnNoteChanges;
        public MxBoolean RecvNotificationOnFieldChanges;
        public MxBoolean RecvNotificationOnAllFields;

        /// <summary>
        /// Casts between the enum and m_type without range checks, so any stored integer, including
        /// an unknown catalog value, passes through unchanged.
        /// </summary>
        public MonitoringRuleType Type
        {
            get
            {
                return (MonitoringRuleType)m_type;
            }
            set
            {
                m_type = (int)value;
            }
        }

        /// <summary>
        /// Returns the live list itself, so callers add or remove monitored fields in place.
        /// </summary>
        public List<MxFieldDef> MonitoredFields
        {
            get
            {
                return m_monitoredFields;
            }
        }
        public MonitoringRule()
        {
            // Stays false unless Reset completes. If construction throws, the finally block
            // disposes the base object before the exception propagates.
            bool a = false;
            try
            {
                m_monitoredFields = new List<MxFieldDef>();
                Reset();
                a = true;
            }
            finally
            {
                if (!a)
                {
                    base.Dispose(true);
                }
            }
        }
        private void ReleaseResources()
        {
        }
        /// <summary>
        /// On the first call this creates each field and registers it once in FieldList. On later
        /// calls it only clears the existing values, so calling Reset again does not register a
        /// field twice.
        /// </summary>
        public virtual void Reset()
        {
            MxString act = Owner;
            if (act == null)
            {
                // The label argument uses a text only when populateFieldLabels is set. The two
                // numbers after it are passed as 0 and 500 here, and Description below uses 39.
                MxString typ = new MxString(ar.coe(25757), populateFieldLabels ? ar.coe(85872) : "", 0, 500, true);
                Owner = typ;
                FieldList.Add(typ);
            }
            else
            {
                act.m_sValue = "";
            }
            MxString typ2 = ReadAccess;
            if (typ2 == null)
            {
                MxString typ3 = new MxString(ar.coe(25683), populateFieldLabels ? ar.coe(85771) : ar.coe(10253), 0, 500, true);
                ReadAccess = typ3;
                FieldList.Add(typ3);
            }
            else
            {
                typ2.m_sValue = ar.coe(10253);
            }
            MxString typ4 = Description;
            if (typ4 == null)
            {
                MxString typ5 = new MxString(ar.coe(27932), populateFieldLabels ? ar.coe(85803) : ar.coe(10253), 0, 39, true);
                Description = typ5;
                FieldList.Add(typ5);
            }
            else
            {
                typ4.m_sValue = ar.coe(10253);
            }
            MxInteger typ6 = MaximumNumberOfRecords;
            if (typ6 == null)
            {
                MxInteger typ7 = new MxInteger(ar.coe(85733), populateFieldLabels ? ar.coe(85701) : ar.coe(10253), 0, 5000, true);
                MaximumNumberOfRecords = typ7;
                FieldList.Add(typ7);
            }
            else
            {
                typ6.m_iValue = 0;
            }
            // The shared option integer has to exist before the booleans below are built, because
            // each one is handed m_notificationOptions by ref.
            MxBitMaster typ8 = m_notificationOptions;
            if (typ8 == null)
            {
                m_notificationOptions = new MxBitMaster(0);
            }
            else
            {
                typ8.m_iValue = 0;
            }
            MxBoolean typ9 = RecvNotificationOnAllFields;
            if (typ9 == null)
            {
                MxBoolean typ10 = new MxBoolean(ar.coe(85756), populateFieldLabels ? ar.coe(85756) : ar.coe(10253), ref m_notificationOptions, 1, false, true);
                RecvNotificationOnAllFields = typ10;
                FieldList.Add(typ10);
            }
            else
            {
                // Clearing through master zeroes the shared integer that all three flags use.
                // Clearing any one of them therefore clears the other two as well.
                typ9.master.m_iValue = 0;
            }
            MxBoolean typ11 = RecvNotificationOnFieldChanges;
            if (typ11 == null)
            {
                MxBoolean typ12 = new MxBoolean(ar.coe(85656), populateFieldLabels ? ar.coe(85656) : ar.coe(10253), ref m_notificationOptions, 2, false, true);
                RecvNotificationOnFieldChanges = typ12;
                FieldList.Add(typ12);
            }
            else
            {
                typ11.master.m_iValue = 0;
            }
            MxBoolean typ13 = RecvNotificationOnNoteChanges;
            if (typ13 == null)
            {
                MxBoolean typ14 = new MxBoolean(ar.coe(85687), populateFieldLabels ? ar.coe(85687) : ar.coe(10253), ref m_notificationOptions, 4, false, true);
                RecvNotificationOnNoteChanges = typ14;
                FieldList.Add(typ14);
            }
            else
            {
                typ13.master.m_iValue = 0;
            }
            // Final defaults override the cleared values. The row limit becomes 1000 rather than
            // the 0 set above, and the rule key becomes 0, which CopyToObject treats as not yet
            // saved.
            MaximumNumberOfRecords.m_iValue = 1000;
            RecvNotificationOnNoteChanges.ValueNoCheck = true;
            RecvNotificationOnFieldChanges.ValueNoCheck = true;
            RecvNotificationOnAllFields.ValueNoCheck = true;
            SetKeyValue(0);
        }
        public override void ResetKey(string key)
        {
            // The key string must name this object type. Otherwise MxKeyTypeException is thrown
            // and the current key stays untouched. A non-numeric value makes Convert.ToInt32 throw
            // a FormatException.
            MxKey typ = new MxKey(key);
            if (!typ.IsForObject(ar.coe(85589)))
            {
                throw new MxKeyTypeException(key);
            }
            SetKeyValue(Convert.ToInt32(typ.Value));
        }
        public static List<MxFieldDef> ReadDefaultMonitoredFields(MonitoringRuleType type)
        {
            // Passes null for both the address book key and the user id to the composed field
            // lists.
            return ReadDefaultMonitoredFields(type, null, null);
        }
        public static List<MxFieldDef> ReadDefaultMonitoredFields(MonitoringRuleType type, string addrBookKey, string userId)
        {
            // The result keeps the order of the composed list, and only ids present in it are
            // returned. If a listed id is absent, the list is just shorter, and a type other than
            // the two cases yields an empty list.
            List<MxFieldDef> list = new List<MxFieldDef>();
            switch (type)
            {
                case MonitoringRuleType.Opportunity:
                    // Opportunity rules draw from the company field list and CSCase rules from the
                    // contact field list. Each keeps three fixed ids as its default selection.
                    foreach (MxFieldDef current in MxFieldDef.ComposeCompanyFieldList(addrBookKey, userId))
                    {
                        if (current.FieldId == 6666 || current.FieldId == 6665 || current.FieldId == 6661)
                        {
                            list.Add(current);
                        }
                    }
                    break;
                case MonitoringRuleType.CSCase:
                    foreach (MxFieldDef current2 in MxFieldDef.ComposeContactFieldList(addrBookKey, userId))
                    {
                        if (current2.FieldId == 6745 || current2.FieldId == 6761 || current2.FieldId == 6746)
                        {
                            list.Add(current2);
                        }
                    }
                    break;
            }
            return list;
        }
        public static List<MxFieldDef> ReadAvailableMonitoredFields(MonitoringRuleType type)
        {
            // Same null defaults as ReadDefaultMonitoredFields(type).
            return ReadAvailableMonitoredFields(type, null, null);
        }
        /// <summary>
        /// Unlike the defaults, this result is sorted with MxCompareFieldDef, so the order is
        /// stable for display.
        /// </summary>
        public static List<MxFieldDef> ReadAvailableMonitoredFields(MonitoringRuleType type, string addrBookKey, string userId)
        {
            List<MxFieldDef> list = new List<MxFieldDef>();
            switch (type)
            {
                case MonitoringRuleType.Opportunity:
                    // This is a wider whitelist than the defaults, and it includes each default
                    // id. Ids 60025 and 60028 appear in both the Opportunity and the CSCase sets.
                    foreach (MxFieldDef current in MxFieldDef.ComposeCompanyFieldList(addrBookKey, userId))
                    {
                        if (current.FieldId == 6661 || current.FieldId == 6666 || current.FieldId == 6673 || current.FieldId == 6683 || current.FieldId == 60045 || current.FieldId == 6685 || current.FieldId == 6670 || current.FieldId == 6686 || current.FieldId == 6663 || current.FieldId == 6664 || current.FieldId == 6668 || current.FieldId == 6669 || current.FieldId == 60028 || current.FieldId == 60025 || current.FieldId == 6665 || current.FieldId == 6671 || current.FieldId == 6672 || current.FieldId == 6667 || current.FieldId == 6694 || current.FieldId == 6690)
                        {
                            list.Add(current);
                        }
                    }
                    break;
                case MonitoringRuleType.CSCase:
                    foreach (MxFieldDef current2 in MxFieldDef.ComposeContactFieldList(addrBookKey, userId))
                    {
                        if (current2.FieldId == 6762 || current2.FieldId == 6744 || current2.FieldId == 6769 || current2.FieldId == 6768 || current2.FieldId == 6759 || current2.FieldId == 6758 || current2.FieldId == 6753 || current2.FieldId == 6767 || current2.FieldId == 6752 || current2.FieldId == 6760 || current2.FieldId == 60025 || current2.FieldId == 6743 || current2.FieldId == 6756 || current2.FieldId == 6745 || current2.FieldId == 6747 || current2.FieldId == 60028 || current2.FieldId == 6761 || current2.FieldId == 6765 || current2.FieldId == 6766 || current2.FieldId == 6748 || current2.FieldId == 6746 || current2.FieldId == 6755)
                        {
                            list.Add(current2);
                        }
                    }
                    break;
            }
            IComparer<MxFieldDef> comparer = new MxCompareFieldDef();
            list.Sort(comparer);
            return list;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool CopyFromObject(ISearchCatalog iSearchCatalog)
        {
            // Private and ReadPriv equal to 0 map to an empty Owner and an empty ReadAccess. This
            // mirrors the empty-string checks in CopyToObject, so a read followed by a
            // write keeps the catalog flags the same.
            this.m_type = iSearchCatalog.Type;
            // Assumes Reset has already created every field, since each one is dereferenced
            // without a null check, and the constructor guarantees this.
            Description.m_sValue = iSearchCatalog.Description;
            MaximumNumberOfRecords.m_iValue = iSearchCatalog.RowLimit;
            m_notificationOptions.m_iValue = iSearchCatalog.ListOption;
            if (0 == iSearchCatalog.Private)
            {
                Owner.m_sValue = "";
            }
            else
            {
                // A nonzero Private flag turns the stored owner id back into a user key. The
                // ReadPriv branch below does the same with ReadOnly_Id.
                Owner.m_sValue = User.GetUserKeyFromId(iSearchCatalog.Owner_Id);
            }
            if (0 == iSearchCatalog.ReadPriv)
            {
                ReadAccess.m_sValue = "";
            }
            else
            {
                ReadAccess.m_sValue = User.GetUserKeyFromId(iSearchCatalog.ReadOnly_Id);
            }
            // The catalog id becomes the rule key, so a rule read from a row with Catalog_Id 42
            // gets key value "42".
            SetKeyValue(iSearchCatalog.Catalog_Id);
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool CopyToObject(ISearchCatalog iSearchCatalog, [MarshalAs(UnmanagedType.U1)] bool checkDuplicates, ref bool rehash)
        {
            // With key 0 and checkDuplicates false, nothing is written and the call returns false.
            // A rule left at its Reset key cannot update a row by id.
            if (!checkDuplicates && Convert.ToInt32(m_key.Value) == 0)
            {
                return false;
            }
            // Each FieldPublicEqual call below receives rehash by ref. A field is assigned only when that
            // call returns true, so unchanged catalog values are not rewritten.
            rehash = false;
            // The two modes write different identity columns. The checkDuplicates path compares
            // and sets Type, and the other path stamps Catalog_Id from the key without comparison.
            if (checkDuplicates)
            {
                if (FieldPublicEqual(iSearchCatalog.Type, m_type, ref rehash))
                {
                    iSearchCatalog.Type = m_type;
                }
            }
            else
            {
                iSearchCatalog.Catalog_Id = Convert.ToInt32(m_key.Value);
            }
            // The description is always overwritten with the text chosen by type and is not passed
            // through FieldPublicEqual. The user's Description field is therefore not what gets stored.
            iSearchCatalog.Description = GetCatalogDescription();
            int rowLimit = MaximumNumberOfRecords.m_iValue;
            if (FieldPublicEqual(iSearchCatalog.RowLimit, rowLimit, ref rehash))
            {
                iSearchCatalog.RowLimit = MaximumNumberOfRecords.m_iValue;
            }
            int listOption = m_notificationOptions.m_iValue;
            if (FieldPublicEqual(iSearchCatalog.ListOption, listOption, ref rehash))
            {
                iSearchCatalog.ListOption = m_notificationOptions.m_iValue;
            }
            // A non-empty Owner marks the row private and stores the id resolved from the user
            // key. An empty Owner sets Private to 0 and writes a fixed owner id string.
            string value = Owner.m_sValue;
            if (0 != value.Length)
            {
                string owner_Id = User.GetUserIdFromKey(Owner.m_sValue);
                if (FieldPublicEqual(iSearchCatalog.Private, 1, ref rehash))
                {
                    iSearchCatalog.Private = 1;
                }
                if (FieldPublicEqual(iSearchCatalog.Owner_Id, owner_Id, ref rehash))
                {
                    iSearchCatalog.Owner_Id = owner_Id;
                }
            }
            else
            {
                if (FieldPublicEqual(iSearchCatalog.Private, 0, ref rehash))
                {
                    iSearchCatalog.Private = 0;
                }
                if (FieldPublicEqual(iSearchCatalog.Owner_Id, ar.coe(25247), ref rehash))
                {
                    iSearchCatalog.Owner_Id = ar.coe(25247);
                }
            }
            // Read access follows the same pattern as the owner, using ReadPriv and ReadOnly_Id.
            string value2 = ReadAccess.m_sValue;
            if (0 != value2.Length)
            {
                string readOnly_Id = User.GetUserIdFromKey(ReadAccess.m_sValue);
                if (FieldPublicEqual(iSearchCatalog.ReadPriv, 1, ref rehash))
                {
                    iSearchCatalog.ReadPriv = 1;
                }
                if (FieldPublicEqual(iSearchCatalog.ReadOnly_Id, readOnly_Id, ref rehash))
                {
                    iSearchCatalog.ReadOnly_Id = readOnly_Id;
                }
            }
            else
            {
                if (FieldPublicEqual(iSearchCatalog.ReadPriv, 0, ref rehash))
                {
                    iSearchCatalog.ReadPriv = 0;
                }
                if (FieldPublicEqual(iSearchCatalog.ReadOnly_Id, ar.coe(25247), ref rehash))
                {
                    iSearchCatalog.ReadOnly_Id = ar.coe(25247);
                }
            }
            return true;
        }
        internal void SetKeyValue(int catalogId)
        {
            // Sets both the object name that ResetKey and SetColumnsForId check for and the
            // numeric value. For example, SetKeyValue(0) gives the value "0".
            m_key.ObjectName = ar.coe(85589);
            m_key.Value = Convert.ToString(catalogId);
        }
        internal void ApplyKeyTo(ref ISearchCatalog catalog)
        {
            // Goes through the key's string form, so the Catalog_Id written is whatever
            // SetColumnsForId parses back out of m_key.
            SetColumnsForId(ref catalog, m_key.ToString());
        }
        /// <summary>
        /// Same check and parse as the ISearchCatalog overload, applied to the items interface. A
        /// key for another object type throws before any column is set.
        /// </summary>
        internal static void SetColumnsForId(ref ISearchCatalogItems catalogItems, string key)
        {
            MxKey typ = new MxKey(key);
            if (typ.IsForObject(ar.coe(85589)))
            {
                catalogItems.Catalog_Id = Convert.ToInt32(typ.Value);
                return;
            }
            throw new MxKeyTypeException(key);
        }
        internal static void SetColumnsForId(ref ISearchCatalog catalog, string key)
        {
            MxKey typ = new MxKey(key);
            if (typ.IsForObject(ar.coe(85589)))
            {
                catalog.Catalog_Id = Convert.ToInt32(typ.Value);
                return;
            }
            throw new MxKeyTypeException(key);
        }
        internal string GetCatalogDescription()
        {
            // Only types 15 and 16 have a stored description text. Any other type writes an empty
            // string into the catalog through CopyToObject.
            int num = m_type;
            switch (num)
            {
                case 15:
                    return ar.coe(85620);
                default:
                    if (num == 16)
                    {
                        return ar.coe(85604);
                    }
                    return string.Empty;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool HasMonitoredChanges(MonitoringRule mr, MxAbObject mxAbObject)
        {
            bool result = false;
            // A missing rule counts every change as monitored.
            if (mr == null)
            {
                return true;
            }
            // With field-change notification off, the result stays false whatever changed. With it
            // on and the all-fields flag set, any change counts without looking at field ids.
            if (mr.RecvNotificationOnFieldChanges.Value)
            {
                if (mr.RecvNotificationOnAllFields.Value)
                {
                    result = true;
                }
                else
                {
                    List<int> list = null;
                    // The changed id list is taken from the concrete object that matches the rule
                    // type: an Opportunity for 15, a CSCase for 16.
                    switch (mr.m_type)
                    {
                        case 15:
                            list = ((Opportunity)mxAbObject).m_ChangedFieldIdList;
                            break;
                        case 16:
                            list = ((CSCase)mxAbObject).m_ChangedFieldIdList;
                            break;
                    }
                    // The first match ends the loop. With monitored fields 6745 and 6761 and a
                    // changed list of 6761, the second field matches and the result is true. An
                    // empty monitored list leaves the result false.
                    foreach (MxFieldDef current in mr.m_monitoredFields)
                    {
                        if (list.Contains(current.FieldId))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On the disposing path, the finally block makes base.Dispose(true) run even if
            // ReleaseResources throws. The return stops the call from also reaching
            // base.Dispose(false).
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
}
