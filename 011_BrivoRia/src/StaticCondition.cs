/*
 * Holds one shared set of flags and a compose-item counter, reached only through the lazily
 * created Conditions instance. The private constructor runs initialConditcion, so a new instance
 * starts from the same defaults that a later call to initialConditcion restores. The Set and Get
 * pairs write and read each value with no checks or side effects, and IncreaseCount and
 * DecreaseCount change the counter in place.
 */
namespace BrivoRia
{
    class StaticCondition
    {
        /// <summary>
        /// Backing store for the single instance; null until Conditions is first read.
        /// </summary>
        private  static StaticCondition conditions;
        private StaticCondition()
        {
            initialConditcion();
        }

        public static StaticCondition Conditions
        {
            get
            {
                // The instance is created on first access and reused by every later read, so all
                // callers share the same values.
                if (conditions == null)
                {
                    conditions = new StaticCondition();
                }
                return conditions;
            }
        }

        /// <summary>
        /// Public, so callers can put the shared state back to its defaults without a new instance:
        /// every flag becomes false except the save-and-send override, which starts true, and the
        /// counter becomes 0.
        /// </summary>
        public void initialConditcion()
        {
            m_Cancel = false;
            m_EmailSent = false;
            m_EmailSaved = false;
            m_bSaveAndSend = false;
            m_bSaveAndSendOverride = true;
            m_bIsOverrided = false;
            m_bItemIsOverrided = false;
            m_iComposseItems = 0;
        }

        public void SetCancel(bool cancel)
        {
            m_Cancel = cancel;
        }

        public void SetEmailSent(bool sent)
        {
            m_EmailSent = sent;
        }

        public void SetEmailSaved(bool saved)
        {
            m_EmailSaved = saved;
        }

        public void SetSaveAndSend(bool saveAndsend)
        {
            m_bSaveAndSend = saveAndsend;
        }

        public void SetSaveAndSendOverride(bool saveAndsendOverride)
        {
            m_bSaveAndSendOverride = saveAndsendOverride;
        }

        public void SetIsOverrided(bool isOverrided)
        {
            m_bIsOverrided = isOverrided;
        }

        public void SetItemIsOverrided(bool isOverrided)
        {
            m_bItemIsOverrided = isOverrided;
        }

        public void SetComposeItemsCount(int items)
        {
            m_iComposseItems = items;
        }

        public bool GetCancel()
        {
            return m_Cancel;
        }

        public bool GetEmailSent()
        {
            return m_EmailSent;
        }

        public bool GetEmailSaved()
        {
            return m_EmailSaved;
        }

        public bool GetSaveAndSend()
        {
            return m_bSaveAndSend;
        }

        public bool GetSaveAndSendOverride()
        {
            return m_bSaveAndSendOverride;
        }

        public bool GetIsOverrided()
        {
            return m_bIsOverrided;
        }

        public bool GetItemIsOverrided()
        {
            return m_bItemIsOverrided;
        }

        public int GetComposeItemsCount()
        {
            return m_iComposseItems;
        }

        public void IncreaseCount()
        {
            m_iComposseItems++;
        }

        /// <summary>
        /// There is no lower bound: calling this at 0 leaves the count at -1.
        /// </summary>
        public void DecreaseCount()
        {
            m_iComposseItems--;
        }

        private bool m_Cancel { get; set; }
        private bool m_EmailSent { get; set; }
        private bool m_EmailSaved { get; set; }
        private bool m_bSaveAndSend { get; set; }
        private bool m_bSaveAndSendOverride { get; set; }
        private bool m_bIsOverrided { get; set; }
        private bool m_bItemIsOverrided { get; set; }
        private int m_iComposseItems { get; set; }
    }
}
