using System;
using System.Web;

namespace Valraria.Data
{
	/// <summary>
	/// E-mail campaign step with options to include this step in all Cc and Bcc e-mails.
	/// </summary>
	public class AutoCampaignEmailActivity : AutoCampaignActivity
	{
		// Fields
        public MxBoolean IncludeInAllCcEmails;
        public MxBoolean IncludeInAllBccEmails;
		
		public AutoCampaignEmailActivity()
			: base()
		{
			// Reset runs from the constructor; if it throws, the partly built object is disposed
			// before the exception is rethrown.
			try
			{
				Reset();
			}
			catch (Exception)
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Runs the parameterless constructor first, so fields exist before the template id is set
		/// from the key.
		/// </summary>
		public AutoCampaignEmailActivity(string campaignTemplateKey): this() 
		{ 
            CampaignTemplateId = AutoCampaignTemplate.ConvertKeyToId(campaignTemplateKey); 
		}

        public MxString RedirectionURL { get { return m_RedirectionURL; } }
        public MxString RedirectionURL1 { get { return m_RedirectionURL1; } }
        public MxString RedirectionURL2 { get { return m_RedirectionURL2; } }
        public MxString RedirectionURL3 { get { return m_RedirectionURL3; } }
        public MxString RedirectionURL4 { get { return m_RedirectionURL4; } }
        public MxString SenderName { get { return m_SenderName; } }
        public MxString SenderAddress { get { return m_SenderAddress; } }
        public MxString CcName { get { return m_CcName; } }
        public MxString CcAddress { get { return m_CcAddress; } }
        public MxString BccAddress { get { return m_BccAddress; } }
        public MxString ReplyToName { get { return m_ReplyToName; } }
        public MxString ReplyToAddress { get { return m_ReplyToAddress; } }
        public MxString Subject { get { return m_Subject; } }
        public MxInteger EmailType { get { return m_EmailType; } }

        public override void Reset()
        {           
            base.Reset();
            
            // The field is created and added to FieldList only on the first Reset; later Resets
            // only clear its value, so FieldList never gets a duplicate entry.
            if (IncludeInAllCcEmails == null)
            {
                // The label text is loaded only when populateFieldLabels is set; otherwise the
                // field gets an empty label.
                if (populateFieldLabels)
                    IncludeInAllCcEmails = new MxBoolean("MD_IS_INCLUDE_CC", Utilities.LoadString(ValrariaErrorMessages.IDS_NONE_SELECTED_RAD), ref FieldListConfig, 4, false, true);
                else
                    IncludeInAllCcEmails = new MxBoolean("MD_IS_INCLUDE_CC", "", ref FieldListConfig, 4, false, true);
                FieldList.Add(IncludeInAllCcEmails);
            }
            else
                IncludeInAllCcEmails.Value = false;

            // Same pattern as the Cc option: created and registered once, cleared to false on
            // every later Reset.
            if (IncludeInAllBccEmails == null)
            {
                if (populateFieldLabels)
                    IncludeInAllBccEmails = new MxBoolean("MD_IS_INCLUDE_BCC", Utilities.LoadString(ValrariaErrorMessages.IDS_NONE_SELECTED_RAD), ref FieldListConfig, 8, false, true);
                else
                    IncludeInAllBccEmails = new MxBoolean("MD_IS_INCLUDE_BCC", "", ref FieldListConfig, 8, false, true);
                FieldList.Add(IncludeInAllBccEmails);
            }
            else
                IncludeInAllBccEmails.Value = false;

            // Set after base.Reset so the base cannot overwrite the activity type.
            ActivityType = MarketingPlanActivityType.Email;
        }
	}
}
