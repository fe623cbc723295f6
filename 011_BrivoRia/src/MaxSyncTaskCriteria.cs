/*
 * Holds the task-sync settings: the enabled flag, the start and end offsets, whether to include
 * private tasks, whether to carry unfinished tasks forward, the conflict winner, and the
 * machine-name flag. Load fills these from a settings element, or sets only the two offsets when
 * it gets no element. SaveToXml writes them back as a Tasks element with SyncCriteria and
 * SyncCriteriaExt children, using the same attribute names. Load must run before SaveToXml,
 * because the offsets are set nowhere else and SaveToXml calls ToString on them.
 */
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    /// <summary>
    /// This class represents the settings for Valraria/Outlook task syncing
    /// </summary>
    public class MaxSyncTaskCriteria
    {
        /// <summary>
        /// Attribute names shared by Load and SaveToXml, so that written settings read back under
        /// the same keys.
        /// </summary>
        private const string XMLATTR_STARTOFFSET    = "StartOffset";
        private const string XMLATTR_ENDOFFSET      = "EndOffset";
        private const string XMLATTR_INCLUDEPRIVATE = "IncludePrivate";
        private const string XMLATTR_CARRYFORWARD   = "CarryForwardUnfinished";

        /// <summary>
        /// Enable or disable the sync
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The date in which to start syncing from
        /// </summary>
        public MaxSyncTimeSpan StartOffset { get; private set; }

        /// <summary>
        /// The date in which to end syncing at
        /// </summary>
        public MaxSyncTimeSpan EndOffset { get; private set; }

        /// <summary>
        /// Wheter or not to sync private data
        /// </summary>
        public bool IncludePrivate { get; set; }

        /// <summary>
        /// Wheter or not to carry over unfished tasks to the current date
        /// </summary>
        public bool CarryForward { get; set; }

        /// <summary>
        /// Which application wins in a conflict Max or Outlook
        /// </summary>
        public bool MaxWins { get; set; }
                
        public bool IgnoreMachineName { get; set; }

        /// <summary>
        /// With a null element, only the offsets are set, to 5 days and 2 weeks, and every bool
        /// keeps its default of false. Otherwise the first SyncCriteria and SyncCriteriaExt
        /// descendants are read; GetElementsByTagName searches at any depth.
        /// </summary>
        public void Load(XmlElement TaskSyncSettings)
        {
            if (TaskSyncSettings == null)
            {
                StartOffset = new MaxSyncTimeSpan(null, MaxSyncTimeSpan.MaxSyncTimeSpanInterval.Days, 5);
                EndOffset   = new MaxSyncTimeSpan(null, MaxSyncTimeSpan.MaxSyncTimeSpanInterval.Weeks, 2);
                return;
            }

            XmlElement SyncCriteria    = (XmlElement) TaskSyncSettings.GetElementsByTagName("SyncCriteria")[0];
            XmlElement SyncCriteriaExt = (XmlElement) TaskSyncSettings.GetElementsByTagName("SyncCriteriaExt")[0];

            // Enabled is passed true.ToString() where the other flags below pass "Yes", matching
            // how SaveToXml writes each of them.
            this.Enabled            = MaxSyncCriteria.GetBooleanAttribute(TaskSyncSettings, "Enabled", true.ToString());
            // The same 5-day and 2-week values as the null case are passed to MaxSyncTimeSpan
            // along with the stored attribute text.
            this.StartOffset        = new MaxSyncTimeSpan(SyncCriteria.GetAttribute(XMLATTR_STARTOFFSET), MaxSyncTimeSpan.MaxSyncTimeSpanInterval.Days, 5);
            this.EndOffset          = new MaxSyncTimeSpan(SyncCriteria.GetAttribute(XMLATTR_ENDOFFSET), MaxSyncTimeSpan.MaxSyncTimeSpanInterval.Weeks, 2);
            this.IncludePrivate     = MaxSyncCriteria.GetBooleanAttribute(SyncCriteria, XMLATTR_INCLUDEPRIVATE, "Yes");
            this.CarryForward       = MaxSyncCriteria.GetBooleanAttribute(SyncCriteria, XMLATTR_CARRYFORWARD, "Yes");
            this.MaxWins            = MaxSyncCriteria.GetBooleanAttribute(SyncCriteriaExt, "MaxWins", "Yes");
            this.IgnoreMachineName  = MaxSyncCriteria.GetBooleanAttribute(SyncCriteriaExt, "IgnoreMachineName", "Yes");
        }

        /// <summary>
        /// Appends a new Tasks element to root on every call, so saving twice into the same root
        /// produces two Tasks elements.
        /// </summary>
        public void SaveToXml(XmlDocument setingsDoc, XmlElement root)
        {
            XmlElement Tasks = setingsDoc.CreateElement("Tasks");
            // Written with bool.ToString, giving "True" or "False", unlike the Yes/No attributes
            // under SyncCriteria.
            Tasks.SetAttribute("Enabled", Enabled.ToString());
            root.AppendChild(Tasks);
            
            XmlElement SyncCriteria = setingsDoc.CreateElement("SyncCriteria");
            Tasks.AppendChild(SyncCriteria);
            SyncCriteria.SetAttribute(XMLATTR_STARTOFFSET, StartOffset.ToString());
            SyncCriteria.SetAttribute(XMLATTR_ENDOFFSET, EndOffset.ToString());
            SyncCriteria.SetAttribute(XMLATTR_INCLUDEPRIVATE, IncludePrivate ? "Yes" : "No");
            SyncCriteria.SetAttribute(XMLATTR_CARRYFORWARD, CarryForward ? "Yes" : "No");

            XmlElement SyncCriteriaExt = setingsDoc.CreateElement("SyncCriteriaExt");
            Tasks.AppendChild(SyncCriteriaExt);
            SyncCriteriaExt.SetAttribute("MaxWins", MaxWins ? "Yes" : "No");
            // IgnoreMachineName is written only when true; when false the attribute is simply
            // absent.
            if (IgnoreMachineName == true)
                SyncCriteriaExt.SetAttribute("IgnoreMachineName", "Yes");
        }
    }
}
