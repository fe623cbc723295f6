/*
 * Models the print kind of automated-campaign activity. Its Reset writes the same fixed subject
 * and template name as the fax activity, but sets TypeId to Print.
 */
using System;
using System.Web;

namespace Valraria.Data
{
	public class AutoCampaignPrintActivity : AutoCampaignActivity
	{
        /// <summary>
        /// Reads m_ccName, the same storage the fax Printer and email CcName use.
        /// </summary>
        public MxString Printer { get { return m_ccName; } }

		public AutoCampaignPrintActivity() : base()
		{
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

		/// <summary>
		/// Reset has already run through this() before the template id is set.
		/// </summary>
		public AutoCampaignPrintActivity(string campaignTemplateKey): this() 
			{ AutoCampaignTemplateId = Valraria.Data.AutoCampaignTemplate.ConvertKeyToId(campaignTemplateKey); }

        public override void Reset()
        {   
            base.Reset();
            
            m_subject.Value = @"sender@mail.example";
            TemplateName.Value = @"Fax Template";

		    TypeId = MarketingPlanActivityType.Print;
		}
	}
}
