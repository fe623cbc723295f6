using System;
using System.Web;

namespace Valraria.Data
{
	public class AutoCampaignPrintActivity : AutoCampaignActivity
	{
        /// <summary>
        /// Printer shares its backing field with CcName in the base class.
        /// </summary>
        public MxString Printer { get { return m_CcName; } }

		public AutoCampaignPrintActivity() : base()
		{
			// If Reset throws, the object is disposed and the exception rethrown.
			try
			{
				Reset();
			}
			catch (Exception )
			{
				Dispose();
				throw;
			}
		}

		public AutoCampaignPrintActivity(string campaignTemplateKey): this() 
			{ CampaignTemplateId = AutoCampaignTemplate.ConvertKeyToId(campaignTemplateKey); }

        public override void Reset()
        {   
            base.Reset();
            
            // Reset overwrites the subject and template name with fixed defaults each time it
            // runs.
            m_Subject.Value = @"sender@mail.example";
            TemplateName.Value = @"Fax Template";

		    ActivityType = MarketingPlanActivityType.Print;
		}
	}
}
