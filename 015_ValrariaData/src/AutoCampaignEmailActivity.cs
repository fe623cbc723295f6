/*
 * Models the email kind of automated-campaign activity. Each constructor runs Reset, and if Reset
 * throws, the object is disposed and the exception is rethrown. The read-only properties expose
 * sender, recipient, subject, redirection and type fields held by the base class. Two extra
 * boolean fields mark the activity for inclusion in all CC or BCC emails, and both are tied to the
 * shared m_bitFlags. Reset also sets TypeId to Email.
 */
using System;
using System.Web;

namespace Valraria.Data
{
	public class AutoCampaignEmailActivity : AutoCampaignActivity
	{
		// Fields
        public MxBoolean IncludeInAllCcEmails;
        public MxBoolean IncludeInAllBccEmails;
		
		public AutoCampaignEmailActivity()
			: base()
		{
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
		/// this() finishes Reset first, so the template id set here is not overwritten by the reset
		/// defaults.
		/// </summary>
		public AutoCampaignEmailActivity(string campaignTemplateKey): this() 
		{ 
            AutoCampaignTemplateId = Valraria.Data.AutoCampaignTemplate.ConvertKeyToId(campaignTemplateKey); 
		}

        public MxString RedirectionURL { get { return m_redirectionUrl; } }
        public MxString RedirectionURL1 { get { return m_redirectionUrl1; } }
        public MxString RedirectionURL2 { get { return m_redirectionUrl2; } }
        public MxString RedirectionURL3 { get { return m_redirectionUrl3; } }
        public MxString RedirectionURL4 { get { return m_redirectionUrl4; } }
        public MxString SenderName { get { return m_senderName; } }
        public MxString SenderAddress { get { return m_senderAddress; } }
        public MxString CcName { get { return m_ccName; } }
        public MxString CcAddress { get { return m_ccAddress; } }
        public MxString BccAddress { get { return m_bccAddress; } }
        public MxString ReplyToName { get { return m_replyToName; } }
        public MxString ReplyToAddress { get { return m_replyToAddress; } }
        public MxString Subject { get { return m_subject; } }
        public MxInteger EmailType { get { return m_emailType; } }

        public override void Reset()
        {           
            // The base fields are reset before the email-specific ones, and TypeId is assigned at
            // the end so the Email type is the value that stays.
            base.Reset();
            
            // A null field means this is the first Reset, the one called from the constructor.
            // Only then is the field created and added to FieldList, so repeated Resets never add
            // it twice. Later Resets just clear it to false.
            if (IncludeInAllCcEmails == null)
            {
                // populateFieldLabels decides whether the field gets its label from the resource
                // string or an empty label.
                if (populateFieldLabels)
                    IncludeInAllCcEmails = new MxBoolean("MD_IS_INCLUDE_CC", Utilities.LoadString(ValrariaErrorMessages.IDS_NONE_SELECTED_RAD), ref m_bitFlags, 4, false, true);
                else
                    IncludeInAllCcEmails = new MxBoolean("MD_IS_INCLUDE_CC", "", ref m_bitFlags, 4, false, true);
                FieldList.Add(IncludeInAllCcEmails);
            }
            else
                IncludeInAllCcEmails.Value = false;

            // The BCC flag passes 8 where the CC flag passes 4, along with the same m_bitFlags
            // reference.
            if (IncludeInAllBccEmails == null)
            {
                if (populateFieldLabels)
                    IncludeInAllBccEmails = new MxBoolean("MD_IS_INCLUDE_BCC", Utilities.LoadString(ValrariaErrorMessages.IDS_NONE_SELECTED_RAD), ref m_bitFlags, 8, false, true);
                else
                    IncludeInAllBccEmails = new MxBoolean("MD_IS_INCLUDE_BCC", "", ref m_bitFlags, 8, false, true);
                FieldList.Add(IncludeInAllBccEmails);
            }
            else
                IncludeInAllBccEmails.Value = false;

            TypeId = MarketingPlanActivityType.Email;
        }
	}
}
