using Valraria.Descriptors;
using Valraria.Services;
using Valraria.ObjectTypes;
using System;

namespace Valraria.Data
{
    /// <summary>
    /// Serializable is required because instances can be serialized together with the Opportunity
    /// data they derive from.
    /// </summary>
    [Serializable()]
    public class DefaultOpportunityEntry : Opportunity
	{
        /// <summary>
        /// A user key whose value is "ab12" gives the template name "AB124726". ToUpper uses the
        /// current culture.
        /// </summary>
        public static string GetDefaultEntryKey(string sCurrentUserKey)
        {
            // Create an empty key object.
            MxKey pKey = new MxKey();

            // Compute the name of the default opportunity based on the current user key.
            string sDefaultTemplateName = new MxKey(sCurrentUserKey).Value.ToUpper() + "4726";

            // Only the user key's Value is carried over; the new key starts empty.
            pKey.Value = sDefaultTemplateName;

            // The object name is fixed, so the result depends only on the user key's value.
            pKey.ObjectName = "operation";

            // Return the object string from the Key object we just initialized.
            return pKey.ToString();
        }

        // These forward to the reads and the write of the opportunity record.
        internal void ReadFromDb(BridaTix.IMaHost ma, string conId, System.Resources.ResourceManager theFieldNamesResource)
        {
            SetFieldLabels(ma, conId, theFieldNamesResource);
        }
        internal bool ReadFromDb(BridaTix.IOppSearcher refData, bool bModifiable) { return GetOpportunity(refData, bModifiable); }
        internal bool ReadMaAccessProps(BridaTix.IOpportunity refData) { return GetOpportunity(refData); }

        /// <summary>
        /// Copies the changed values into the record (CompareOpportunity); bChanged is set when any
        /// field changed (a new record always counts as changed).
        /// </summary>
        internal bool WriteMaAccessProps(BridaTix.IOpportunity refData, bool bNew, ref bool bChanged, OpportunityAccess oppAccess)
        {
            bool bStageChanged = false;
            bool ok = CompareOpportunity(refData, false, ref bStageChanged, oppAccess);
            bChanged = bChanged || bNew || bStageChanged || 0 < m_sChangedFieldsNote.Length;
            return ok;
        }
	}
}
