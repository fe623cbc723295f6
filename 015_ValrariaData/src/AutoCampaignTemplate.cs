/*
 * Maps an automated campaign template to and from an ICampaignProgLib record, and keeps a typed
 * collection of such templates. The template's integer id is the only source of its key: each path
 * that changes m_Id (the Id setter, Reset, ResetKey, FillObject) calls GenerateKey right after, so
 * m_key always carries the current id. Reset must run before Name and Description are used, since
 * it creates them, and the constructor runs it. FillObject reads a record into the object, and
 * UpdateMaAccObj writes changed fields back. The static key helpers translate between ids and key
 * strings.
 */
using System;
using Valraria.SharedUtilities;
using BridaTix;
using MaConfigLib;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Valraria.Data
{
    /// <summary>
    /// AutoCampaignTemplate
    /// </summary>
    public class AutoCampaignTemplate : MxAbObject
    {
        /// <summary>
        /// Numeric id of the template. Change it through Id or ResetKey so the key is rebuilt with
        /// it.
        /// </summary>
        internal int m_Id;
        /// <summary>
        /// Type code copied from ProgType in FillObject and set to 0 by Reset. From outside it can
        /// only be read, through TemplateType.
        /// </summary>
        internal int m_TemplateType = 0;

        internal int Id
        {
            get
            {
                return this.m_Id;
            }
            set
            {
                this.m_Id = value;
                // Keeps m_key in step with the new id. Without this the key would still carry the
                // old value, and list lookups by key would miss the template.
                this.GenerateKey();
            }
        }


        public int TemplateType
        {
            get { return m_TemplateType; }
        }

        public MxString Name;
        public MxString Description;

        #region Constructor and Destructor

        public AutoCampaignTemplate()
        {
            // complete stays false if Reset throws, so the finally block releases the base object
            // before the exception leaves the constructor.
            bool complete = false;

            try
            {
                this.Reset();
                complete = true;
            }
            finally
            {
                if (!complete)
                {
                    base.Dispose(true);
                }
            }
        }

        private void Cleanup()
        {
        }

        #endregion


        #region	Resetters

        /// <summary>
        /// On the first call each field is created, labelled only when populateFieldLabels is set,
        /// and added to FieldList once. Later calls keep the same field objects and only clear
        /// their values, so FieldList never gets duplicates.
        /// </summary>
        public virtual void Reset()
        {
            MxString miName = this.Name;
            if (miName == null)
            {
                string sLabel;
                if (this.populateFieldLabels)
                {
                    sLabel = G0GMYA08XPFxfHIBBEMZ0oMg.ID64382;
                }
                else
                {
                    sLabel = "";
                }

                MxString itmp = new MxString(G0GMYA08XPFxfHIBBEMZ0oMg.ID47801, sLabel, 0, 80, true);
                this.Name = itmp;
                this.FieldList.Add(itmp);
            }
            else
            {
                miName.m_sValue = "";
            }

            MxString miDescription = this.Description;
            if (miDescription == null)
            {
                string sLabel;
                if (this.populateFieldLabels)
                {
                    sLabel = G0GMYA08XPFxfHIBBEMZ0oMg.ID58044;
                }
                else
                {
                    sLabel = "";
                }

                MxString itmp = new MxString(G0GMYA08XPFxfHIBBEMZ0oMg.ID50746, sLabel, 0, 255, true);
                this.Description = itmp;
                this.FieldList.Add(itmp);
            }
            else
            {
                miDescription.m_sValue = "";
            }

            // The id goes back to 0 and the key is rebuilt to match, so a reset object carries the
            // key for id 0.
            m_Id = 0;
            GenerateKey();

            m_TemplateType = 0;
        }

        #endregion

        #region key methods

        /// <summary>
        /// Takes only the value part of keyStr and does not check the key's object name.
        /// Convert.ToInt32 throws FormatException when the value is not numeric.
        /// </summary>
        public override void ResetKey(string keyStr)
        {
            MxKey key = new MxKey(keyStr);
            this.m_Id = Convert.ToInt32(key.Value);
            this.GenerateKey();
        }

        public static int ConvertKeyToId(string campaignKey)
        {
            MxKey mxKey = new MxKey(campaignKey);
            // Two object names are accepted: the one GenerateKey writes and a second one. The loop
            // body throws, so it runs at most once and acts as a guard. For example, a key for
            // either name with value "12" returns 12, and any other name raises
            // MxKeyTypeException.
            bool isForObject = mxKey.IsForObject(G0GMYA08XPFxfHIBBEMZ0oMg.ID23238);
            while (!isForObject && !mxKey.IsForObject(G0GMYA08XPFxfHIBBEMZ0oMg.ID13721))
            {
                throw new MxKeyTypeException(campaignKey);
            }
            return Convert.ToInt32(mxKey.Value);
        }

        /// <summary>
        /// Builds the key string with the same object name and value format as GenerateKey, so
        /// ConvertKeyToId on the result returns templateId.
        /// </summary>
        public static string ConvertIdToKey(int templateId)
        {
            MxKey mxKey = new MxKey();
            mxKey.ObjectName = G0GMYA08XPFxfHIBBEMZ0oMg.ID23238;
            mxKey.Value = templateId.ToString();
            return mxKey.ToString();
        }

        internal void GenerateKey()
        {
            this.m_key.ObjectName = G0GMYA08XPFxfHIBBEMZ0oMg.ID23238;
            this.m_key.Value = this.m_Id.ToString();
        }

        #endregion

        /// <summary>
        /// Writes this template's id into campaignTemplate.ProgID by passing its own key through
        /// SetKeyValue.
        /// </summary>
        internal void AddToAddrBook(ref ICampaignProgLib campaignTemplate)
        {
            AutoCampaignTemplate.SetKeyValue(ref campaignTemplate, this.m_key.ToString());
        }

        /// <summary>
        /// Unlike ConvertKeyToId, accepts only the object name that GenerateKey uses. A key for any
        /// other object throws MxKeyTypeException and leaves campaignTemplate unchanged.
        /// </summary>
        internal static void SetKeyValue(ref ICampaignProgLib campaignTemplate, string key)
        {
            MxKey mxKey = new MxKey(key);
            if (mxKey.IsForObject(G0GMYA08XPFxfHIBBEMZ0oMg.ID23238))
            {
                campaignTemplate.ProgID = Convert.ToInt32(mxKey.Value);
            }
            else
            {
                throw new MxKeyTypeException(key);
            }
        }

        /// <summary>
        /// Copies the id, type, name and description from the record and rebuilds the key from the
        /// new id. Name and Description must already exist, which Reset ensures. Always returns
        /// true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool FillObject(BridaTix.ICampaignProgLib campaignTemplate)
        {
            int progID = campaignTemplate.ProgID;
            this.m_Id = progID;
            this.GenerateKey();
            int progType = campaignTemplate.ProgType;
            this.m_TemplateType = progType;
            this.Name.m_sValue = campaignTemplate.ProgName;
            string description = campaignTemplate.Description;
            this.Description.m_sValue = description;
            return true;
        }

        /// <summary>
        /// A write is made only where FieldPublicEqual reports a difference. That helper
        /// also sets foundUpdate. For an existing record with id 0 it returns false and writes
        /// nothing. For a new record the id and type are skipped and only the name and description
        /// are synced.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool UpdateMaAccObj(BridaTix.ICampaignProgLib campaignTemplate, [MarshalAs(UnmanagedType.U1)] bool isNew, ref bool foundUpdate)
        {
            bool result = false;
            // Cleared first, so it reflects only the differences found in this call.
            foundUpdate = false;

            int id = this.m_Id;
            if (!isNew)
            {
                if (id == 0)
                {
                    return result;
                }
                if (FieldPublicEqual(campaignTemplate.ProgID, id, ref foundUpdate))
                {
                    campaignTemplate.ProgID = this.m_Id;
                }
                if (FieldPublicEqual(campaignTemplate.ProgType, this.m_TemplateType, ref foundUpdate))
                {
                    campaignTemplate.ProgType = this.m_TemplateType;
                }
            }
            string sName = this.Name.m_sValue;

            if (FieldPublicEqual(campaignTemplate.ProgName, sName, ref foundUpdate))
            {
                campaignTemplate.ProgName = this.Name.m_sValue;
            }
            string sDescription = this.Description.m_sValue;
            if (FieldPublicEqual(campaignTemplate.Description, sDescription, ref foundUpdate))
            {
                campaignTemplate.Description = this.Description.m_sValue;
            }
            // Reached for every new record and every existing record with a nonzero id, whether or
            // not anything differed. foundUpdate tells the two cases apart.
            result = true;

            return result;
        }

        /// <summary>
        /// When disposing is true, Cleanup runs and base.Dispose(true) follows in a finally, so the
        /// base is released even if Cleanup throws. Otherwise only base.Dispose(false) runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Cleanup();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }
    }

    /// <summary>
    /// Typed wrapper over CollectionBase that holds AutoCampaignTemplate objects and looks them up
    /// by index or by key string.
    /// </summary>
    public class AutoCampaignTemplateList : System.Collections.CollectionBase, IDisposable
    {
        public AutoCampaignTemplateList()
        {
        }

        #region IDisposable Members

        private void Cleanup()
        {
        }
        #endregion

        public int Add(AutoCampaignTemplate pAutoCampaignTemplate)
        {
            return List.Add(pAutoCampaignTemplate);
        }

        /// <summary>
        /// Valid indexes are 0 to Count-1. For example, with 3 items Remove(3) throws
        /// OverflowException before the collection's own range check is reached.
        /// </summary>
        public void Remove(int iIndex)
        {
            if (iIndex >= 0 && iIndex < Count)
                List.RemoveAt(iIndex);
            else
                throw new System.OverflowException(k.i(22930));
        }

        public void Insert(int index, AutoCampaignTemplate value)
        {
            List.Insert(index, value);
        }

        public void SetItem(int index, AutoCampaignTemplate value)
        {
            List[index] = value;
        }

        /// <summary>
        /// Scans the list in order and returns the first template whose key string compares equal
        /// to sKey under String.CompareTo, which is culture-sensitive. A null sKey never matches,
        /// because CompareTo(null) returns 1, so it ends in MxFindObjectException like any missing
        /// key.
        /// </summary>
        public AutoCampaignTemplate GetItem(string sKey)
        {
            for (int i = 0, iCount = List.Count; i < iCount && i < List.Count; ++i)
            {
                AutoCampaignTemplate pAutoCampaignTemplate = List[i] as AutoCampaignTemplate;
                if (0 == pAutoCampaignTemplate.m_key.ToString().CompareTo(sKey))
                    return pAutoCampaignTemplate;
            }
            throw new MxFindObjectException(sKey);
        }

        /// <summary>
        /// Same search as GetItem, exposed as an indexer.
        /// </summary>
        [IndexerName("Item")]
        public AutoCampaignTemplate this[string sKey]
        {
            get
            {
                for (int i = 0, iCount = List.Count; i < iCount && i < List.Count; ++i)
                {
                    AutoCampaignTemplate pAutoCampaignTemplate = List[i] as AutoCampaignTemplate;
                    if (0 == pAutoCampaignTemplate.m_key.ToString().CompareTo(sKey))
                        return pAutoCampaignTemplate;
                }
                throw new MxFindObjectException(sKey);
            }
        }

        /// <summary>
        /// Has no range check of its own, so an out-of-range index fails inside CollectionBase.
        /// </summary>
        [IndexerName("Item")]
        public AutoCampaignTemplate this[int index]
        {
            get
            {
                return List[index] as AutoCampaignTemplate;
            }
            set
            {
                List[index] = value;
            }
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                Cleanup();
        }

        /// <summary>
        /// Runs the disposing path, then suppresses finalization, as in the standard dispose
        /// pattern.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
