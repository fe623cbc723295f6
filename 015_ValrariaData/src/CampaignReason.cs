using System;

namespace Valraria.Data
{
	/// <summary>
	/// Represents a campaign response reason record.
	/// </summary>
	[Serializable]
    public class CampaignReason : OMSObject
	{
		#region Constructors
		/// <summary>
		/// Constructor method for a <see cref="CampaignReason"/> instance.
		/// </summary>
		public CampaignReason() : base()
		{
			// reset MxFields to build correct MxField list
			Reset();
		}
		#endregion
		#region Properties
		/// <summary>
		/// The type of this campaign.
		/// </summary>
		public CampaignReasonType Type 
		{
			get {return (CampaignReasonType)m_Type.m_iValue;}
			set 
			{ 
				// campaign reason types
				if ((int)value >= 17 && (int)value <= 19)
					m_Type.m_iValue = (int)value;
				else
					throw(new Exception("Invalid APP_TYPE value in CampaignReason.Type"));
			}
		}
		/// <summary>
		/// The id of this campaign.
		/// </summary>
		public int ReasonId
		{
			get {return m_StepId;}
			// Changing the id rebuilds the key so list lookups and access calls use the new id.
			set { m_StepId = value; UpdateKey(); }
		}
		/// <summary>
		/// The name of this object.
		/// </summary>
		protected override string ObjectName 
		{
			get { return "MxResponseReason";}
		}
		#endregion
		#region Member Functions
		/// <summary>
		/// Setup method.
		/// </summary>
		internal override void Reset()
		{
			// Base Reset zeroes the type, so it must run before the type is set.
			base.Reset();
            // Set to campaign reason type
            m_Type.m_iValue = APP_TYPE.CAMPAIGN_REASON;
		}
		#endregion
    }
}
