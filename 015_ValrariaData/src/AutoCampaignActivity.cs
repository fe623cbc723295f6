/*
 * Keeps one step of an automated campaign as a set of Mx field objects and copies it to and from
 * two BridaTix records. ICampaignActLib carries the ids, status, type, name, schedule, redirection
 * URLs and counters, and ICampaignActEmail carries the mail headers, template references, flag
 * bits and email type. Reset creates each field once, registers it in FieldList and only clears it
 * on later calls; the constructor runs Reset, so every field exists before LoadFrom or SaveTo
 * dereferences it. The activity id and the template id together make up m_key, which UpdateKey
 * rebuilds and which SetKeyIds parses back into ActID and ProgID on a record. Each SaveTo overload
 * writes a record property only where FieldPublicEqual returns true, and returns false without
 * writing when both ids are zero and the update is not forced.
 */
namespace Valraria.Data;
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;


/// <summary>
/// Uses FieldList, m_key, populateFieldLabels, Dispose and FieldPublicEqual from MxAbObject. Every
/// Mx field below is null until the first Reset, and Reset runs from the constructor.
/// </summary>
public class AutoCampaignActivity : Valraria.Data.MxAbObject
{
	/// <summary>
	/// Second part of m_key. The AutoCampaignTemplateId and AutoCampaignTemplate setters rebuild
	/// the key after writing it, but ResetKey and LoadFrom write this field directly and then call
	/// UpdateKey themselves.
	/// </summary>
	internal int m_templateId;
	internal int m_activityId;
	internal MarketingActivityStatus m_status;
	/// <summary>
	/// Filled only by LoadFrom(ICampaignActLib) through GetStatusName. The Status setter leaves it
	/// alone, so StatusName can show an older status than Status.
	/// </summary>
	internal string m_statusName;
	public static int Template_In_Library = 3;
	public MxString Name;
	public MxString Description;
	public MxInteger NumberOfDaysToDelayStart;
	public MxDateTime StartTime;
	public MxDateTime FinishTime;
	public MxInteger NumberOfSucceededSent;
	public MxInteger NumberOfFailedSent;
	public MxInteger NumberOfPendingSent;
	public MxInteger NumberOfEmailOpened;
	public MxInteger NumberOfEmailUrlClicked;
	public MxInteger NumberOfEmailUrlClicked1;
	public MxInteger NumberOfEmailUrlClicked2;
	public MxInteger NumberOfEmailUrlClicked3;
	public MxInteger NumberOfEmailUrlClicked4;
	public MxInteger NumberOfUnsubscribedClicked;
	public MxInteger NumberOfReplied;
	public MxInteger NumberOfBounced;
	internal MarketingPlanActivityType m_typeId;
	internal MxString m_redirectionUrl;
	internal MxString m_redirectionUrl1;
	internal MxString m_redirectionUrl2;
	internal MxString m_redirectionUrl3;
	internal MxString m_redirectionUrl4;
	internal MxString m_subject;
	internal MxString m_senderName;
	internal MxString m_senderAddress;
	internal MxString m_ccName;
	internal MxString m_ccAddress;
	internal MxString m_bccAddress;
	internal MxString m_replyToName;
	internal MxString m_replyToAddress;
	internal MxString m_smtpServer;
	public MxString TemplateName;
	/// <summary>
	/// Holds the raw integer that ICampaignActEmail.BitFlags is loaded into and saved from. The two
	/// logging booleans are constructed over it by reference.
	/// </summary>
	internal MxBitMaster m_bitFlags;
	public MxBoolean LogSuccessfulActivity;
	public MxBoolean LogUnsuccessfulActivity;
	/// <summary>
	/// Null after Reset, but an empty string after MessageBody is set to null or empty. It stays
	/// paired with m_messageTemplateNumber.
	/// </summary>
	internal string m_messageTemplateId;
	internal int m_messageTemplateNumber;
	internal string m_textTemplateId;
	internal int m_textTemplateNumber;
	/// <summary>
	/// Built lazily on the first GetStatusName call and shared by all instances.
	/// </summary>
	internal static NameValueCollection s_statusNames = null;
	internal MxInteger m_emailType;

	/// <summary>
	/// Builds the key with the same object-name and separator arguments and the same order as
	/// UpdateKey: the activity id first, then the second id. As a result, planId lands in the slot
	/// that ResetKey reads as the template id. For example, ActivityId "7" and planId "12" give the
	/// key an instance holds when m_activityId is 7 and m_templateId is 12.
	/// </summary>
	public static string KeyFromPlanIdActivityId(string planId, string ActivityId)
	{
		MxKey lK = new MxKey();
		lK.ObjectName = ar.coe(89439);
		lK.Value = ActivityId + ar.coe(17518) + planId;
		return lK.ToString();
	}

	internal int Id
	{
		get
		{
			return this.m_activityId;
		}

		// Calling UpdateKey here keeps m_key in step with the id. Code that writes m_activityId
		// directly must call UpdateKey on its own.
		set
		{
			this.m_activityId = value;
			this.UpdateKey();
		}
	}

	internal int AutoCampaignTemplateId
	{
		get
		{
			return this.m_templateId;
		}

		set
		{
			this.m_templateId = value;
			this.UpdateKey();
		}
	}

	/// <summary>
	/// The getter builds a new key rather than returning m_key. It uses a different object-name
	/// argument and has only the template id as its value.
	/// </summary>
	public string AutoCampaignTemplate
	{
		get
		{
			MxKey key = new MxKey();
			key.ObjectName = ar.coe(89556);
			key.Value = this.m_templateId.ToString();
			return key.ToString();
		}

		// The setter goes through AutoCampaignTemplateId, so m_key is rebuilt as well.
		set
		{
			// The setter expects a key of that single-value form. Convert.ToInt32 throws
			// FormatException when Value is not numeric and gives 0 when it is null.
			MxKey key = new MxKey((value));
			this.AutoCampaignTemplateId = Convert.ToInt32(key.Value);
		}
	}

	public MarketingPlanActivityType TypeId
	{
		get
		{
			return this.m_typeId;
		}

		set
		{
			this.m_typeId = value;
		}
	}

	public MarketingActivityStatus Status
	{
		get
		{
			return this.m_status;
		}

		// This does not refresh m_statusName or m_key. Only LoadFrom(ICampaignActLib) recomputes
		// the name.
		set
		{
			this.m_status = value;
		}
	}

	public string StatusName
	{
		get
		{
			return this.m_statusName;
		}
	}

	/// <summary>
	/// The body is stored as a template id plus a template number, and Library.MakeKeyStr rebuilds it from
	/// those two values.
	/// </summary>
	public string MessageBody
	{
		get
		{
			return Library.MakeKeyStr((this.m_messageTemplateId), (this.m_messageTemplateNumber));
		}

		set
		{
			// Null or empty clears both parts, and Reset later sets the id to null instead. Any
			// other value is parsed as a key: Value1 becomes the id and Value2 becomes the number,
			// and a non-numeric Value2 throws FormatException after the id has already changed.
			if (string.IsNullOrEmpty(value) == true)
			{
				m_messageTemplateId = "";
				m_messageTemplateNumber = 0;
			}
			else
			{
				MxKey msgBodyKey = new MxKey((value));
				m_messageTemplateId = msgBodyKey.Value1;
				m_messageTemplateNumber = Convert.ToInt32(msgBodyKey.Value2);
			}
		}
	}

	public string TextMessageBody
	{
		get
		{
			return Library.MakeKeyStr((this.m_textTemplateId), (this.m_textTemplateNumber));
		}

		set
		{
			// Unlike MessageBody, there is no empty check here. Every value goes through MxKey and
			// Convert.ToInt32 on Value2.
			MxKey msgBodyKey = new MxKey((value));
			this.m_textTemplateId = msgBodyKey.Value1;
			this.m_textTemplateNumber = Convert.ToInt32(msgBodyKey.Value2);
		}
	}

	/// <summary>
	/// Maps a status to its display name by its numeric value written as a decimal string. For
	/// example, a status whose integer value is 4 is looked up under the key "4". A value outside
	/// the eight registered entries gives null from the NameValueCollection indexer.
	/// </summary>
	internal static string GetStatusName(MarketingActivityStatus status)
	{
		// The table is filled only on the first call and reused on every later call. Adding a
		// status means adding an entry here, or its name stays null.
		if (s_statusNames == null)
		{
			s_statusNames = new NameValueCollection();
			s_statusNames.Add(Convert.ToString((int)(MarketingActivityStatus.New)), ar.coe(89242));
			s_statusNames.Add(Convert.ToString((int)(MarketingActivityStatus.Pending)), ar.coe(89246));
			s_statusNames.Add(Convert.ToString((int)(MarketingActivityStatus.Processing)), ar.coe(89254));
			s_statusNames.Add(Convert.ToString((int)(MarketingActivityStatus.CompletedButNotConfirm)), ar.coe(59974));
			s_statusNames.Add(Convert.ToString((int)(MarketingActivityStatus.Completed)), ar.coe(89266));
			s_statusNames.Add(Convert.ToString((int)(MarketingActivityStatus.Error)), ar.coe(89276));
			s_statusNames.Add(Convert.ToString((int)(MarketingActivityStatus.Aborted)), ar.coe(89167));
			s_statusNames.Add(Convert.ToString((int)(MarketingActivityStatus.Unknown)), ar.coe(89188));
		}
		return s_statusNames[Convert.ToString((int)(status))];
	}

	/// <summary>
	/// lbDisposing is set to true only after Reset returns. If Reset throws, the finally block
	/// calls Dispose(true) before the exception leaves the constructor, and a constructor that
	/// completes normally never disposes.
	/// </summary>
	public AutoCampaignActivity()
	{
		bool lbDisposing = false;
		try
		{
			this.Reset();
			lbDisposing = true;
		}
		finally
		{
			if ((lbDisposing == false))
			{
				this.Dispose(true);
			}
		}
	}

	/// <summary>
	/// On the first call each field is created, labelled and added to FieldList. On later calls the
	/// same objects are kept and only their values are cleared, so FieldList never gets a duplicate
	/// entry and outside references to the fields stay valid.
	/// </summary>
	public virtual void Reset()
	{
		this.m_activityId = 0;
		this.m_templateId = 0;
		// Every field block follows this shape: the label is kept only while populateFieldLabels
		// is true, otherwise it is blank.
		if (this.Name == null)
		{
			MxString lmxNewName = null;
			string lsFieldLabel = ar.coe(89195);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewName = new MxString(ar.coe(2801), lsFieldLabel, 0, 80, true);
			this.Name = lmxNewName;
			FieldList.Add(lmxNewName);
		}
		else
		{
			// A repeat Reset writes m_sValue directly, which is the same path LoadFrom uses.
			Name.m_sValue = "";
		}
		if (this.Description == null)
		{
			MxString lmxNewDescription = null;
			string lsFieldLabel = ar.coe(89089);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewDescription = new MxString(ar.coe(27932), lsFieldLabel, 0, 256, true);
			this.Description = lmxNewDescription;
			FieldList.Add(lmxNewDescription);
		}
		else
		{
			Description.m_sValue = "";
		}
		if (this.m_redirectionUrl == null)
		{
			MxString lmxNewUrl = null;
			string lsFieldLabel = ar.coe(89111);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewUrl = new MxString(ar.coe(89141), lsFieldLabel, 0, 256, true);
			this.m_redirectionUrl = lmxNewUrl;
			FieldList.Add(lmxNewUrl);
		}
		else
		{
			m_redirectionUrl.m_sValue = "";
		}
		if (this.m_redirectionUrl1 == null)
		{
			MxString lmxNewUrl = null;
			string lsFieldLabel = ar.coe(86982);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewUrl = new MxString(ar.coe(87018), lsFieldLabel, 0, 256, true);
			this.m_redirectionUrl1 = lmxNewUrl;
			FieldList.Add(lmxNewUrl);
		}
		else
		{
			m_redirectionUrl1.m_sValue = "";
		}
		if (this.m_redirectionUrl2 == null)
		{
			MxString lmxNewUrl = null;
			string lsFieldLabel = ar.coe(87036);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewUrl = new MxString(ar.coe(86944), lsFieldLabel, 0, 256, true);
			this.m_redirectionUrl2 = lmxNewUrl;
			FieldList.Add(lmxNewUrl);
		}
		else
		{
			m_redirectionUrl2.m_sValue = "";
		}
		if (this.m_redirectionUrl3 == null)
		{
			MxString lmxNewUrl = null;
			string lsFieldLabel = ar.coe(86962);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewUrl = new MxString(ar.coe(86870), lsFieldLabel, 0, 256, true);
			this.m_redirectionUrl3 = lmxNewUrl;
			FieldList.Add(lmxNewUrl);
		}
		else
		{
			m_redirectionUrl3.m_sValue = "";
		}
		if (this.m_redirectionUrl4 == null)
		{
			MxString lmxNewUrl = null;
			string lsFieldLabel = ar.coe(86888);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewUrl = new MxString(ar.coe(86796), lsFieldLabel, 0, 256, true);
			this.m_redirectionUrl4 = lmxNewUrl;
			FieldList.Add(lmxNewUrl);
		}
		else
		{
			m_redirectionUrl4.m_sValue = "";
		}
		// Integer fields are zeroed in place on later calls, the same as the counters further
		// down.
		if (this.NumberOfDaysToDelayStart == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(86814);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86842), lsFieldLabel, 0, 9999, true);
			this.NumberOfDaysToDelayStart = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfDaysToDelayStart.m_iValue = 0;
		}
		if (this.StartTime == null)
		{
			MxDateTime lmxNewDate = null;
			string lsFieldLabel = ar.coe(86739);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewDate = new MxDateTime(ar.coe(7516), lsFieldLabel, true, true);
			this.StartTime = lmxNewDate;
			FieldList.Add(lmxNewDate);
		}
		else
		{
			// Date fields are cleared through ValueNoCheck, the same setter LoadFrom uses for
			// record dates.
			StartTime.ValueNoCheck = "";
		}
		// This sits outside the if/else, so DateValue is applied again on every Reset, not only
		// when StartTime is first created.
		StartTime.DateValue = ar.coe(86766);
		if (this.FinishTime == null)
		{
			MxDateTime lmxNewDate = null;
			string lsFieldLabel = ar.coe(86777);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewDate = new MxDateTime(ar.coe(85320), lsFieldLabel, true, true);
			this.FinishTime = lmxNewDate;
			FieldList.Add(lmxNewDate);
		}
		else
		{
			FinishTime.ValueNoCheck = "";
		}
		// From here through NumberOfBounced, each counter is created or zeroed in the same way.
		// LoadFrom(ICampaignActLib) fills them, and SaveTo(ICampaignActLib) writes them back.
		if (this.NumberOfSucceededSent == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86677), lsFieldLabel, 0, 9999, true);
			this.NumberOfSucceededSent = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfSucceededSent.m_iValue = 0;
		}
		if (this.NumberOfFailedSent == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86699), lsFieldLabel, 0, 9999, true);
			this.NumberOfFailedSent = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfFailedSent.m_iValue = 0;
		}
		if (this.NumberOfPendingSent == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86718), lsFieldLabel, 0, 9999, true);
			this.NumberOfPendingSent = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfPendingSent.m_iValue = 0;
		}
		if (this.NumberOfEmailOpened == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86610), lsFieldLabel, 0, 9999, true);
			this.NumberOfEmailOpened = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfEmailOpened.m_iValue = 0;
		}
		if (this.NumberOfEmailUrlClicked == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86630), lsFieldLabel, 0, 9999, true);
			this.NumberOfEmailUrlClicked = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfEmailUrlClicked.m_iValue = 0;
		}
		if (this.NumberOfEmailUrlClicked1 == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86654), lsFieldLabel, 0, 9999, true);
			this.NumberOfEmailUrlClicked1 = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfEmailUrlClicked1.m_iValue = 0;
		}
		if (this.NumberOfEmailUrlClicked2 == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86551), lsFieldLabel, 0, 9999, true);
			this.NumberOfEmailUrlClicked2 = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfEmailUrlClicked2.m_iValue = 0;
		}
		if (this.NumberOfEmailUrlClicked3 == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86576), lsFieldLabel, 0, 9999, true);
			this.NumberOfEmailUrlClicked3 = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfEmailUrlClicked3.m_iValue = 0;
		}
		if (this.NumberOfEmailUrlClicked4 == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86473), lsFieldLabel, 0, 9999, true);
			this.NumberOfEmailUrlClicked4 = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfEmailUrlClicked4.m_iValue = 0;
		}
		if (this.NumberOfUnsubscribedClicked == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(86498);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86511), lsFieldLabel, 0, 9999, true);
			this.NumberOfUnsubscribedClicked = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfUnsubscribedClicked.m_iValue = 0;
		}
		if (this.NumberOfReplied == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86411), lsFieldLabel, 0, 9999, true);
			this.NumberOfReplied = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfReplied.m_iValue = 0;
		}
		if (this.NumberOfBounced == null)
		{
			MxInteger lmxNewNumber = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewNumber = new MxInteger(ar.coe(86427), lsFieldLabel, 0, 9999, true);
			this.NumberOfBounced = lmxNewNumber;
			FieldList.Add(lmxNewNumber);
		}
		else
		{
			NumberOfBounced.m_iValue = 0;
		}
		// m_bitFlags has to exist before the two MxBoolean blocks below, because each is
		// constructed with a ref to it. Moving this block after them would pass a null master on
		// the first call.
		if (this.m_bitFlags == null)
		{
			m_bitFlags = new MxBitMaster(0);
		}
		else
		{
			m_bitFlags.m_iValue = 0;
		}
		if (this.LogSuccessfulActivity == null)
		{
			MxBoolean lmxNewBool = null;
			string lsFieldLabel = ar.coe(86443);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			// Both logging booleans are built over m_bitFlags with different integer arguments, so
			// LoadFrom and SaveTo move them together as the single BitFlags value.
			lmxNewBool = new MxBoolean(ar.coe(86344), lsFieldLabel, ref m_bitFlags, 1, false, true);
			this.LogSuccessfulActivity = lmxNewBool;
			FieldList.Add(lmxNewBool);
		}
		else
		{
			// On a repeat Reset, this clears the value through the boolean's own master.
			LogSuccessfulActivity.master.m_iValue = 0;
		}
		if (this.LogUnsuccessfulActivity == null)
		{
			MxBoolean lmxNewBool = null;
			string lsFieldLabel = ar.coe(86366);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewBool = new MxBoolean(ar.coe(86397), lsFieldLabel, ref m_bitFlags, 2, false, true);
			this.LogUnsuccessfulActivity = lmxNewBool;
			FieldList.Add(lmxNewBool);
		}
		else
		{
			LogUnsuccessfulActivity.master.m_iValue = 0;
		}
		// From here on, each string field is loaded and saved only by the ICampaignActEmail
		// overloads.
		if (this.m_subject == null)
		{
			MxString lmxNewTemplate = null;
			string lsFieldLabel = ar.coe(86293);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewTemplate = new MxString(ar.coe(86320), lsFieldLabel, 0, 256, true);
			this.m_subject = lmxNewTemplate;
			FieldList.Add(lmxNewTemplate);
		}
		else
		{
			m_subject.m_sValue = "";
		}
		if (this.TemplateName == null)
		{
			MxString lmxNewTemplate = null;
			string lsFieldLabel = ar.coe(86330);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewTemplate = new MxString(ar.coe(54499), lsFieldLabel, 0, 256, true);
			this.TemplateName = lmxNewTemplate;
			FieldList.Add(lmxNewTemplate);
		}
		else
		{
			TemplateName.m_sValue = "";
		}
		if (this.m_senderName == null)
		{
			MxString lmxNewTemplate = null;
			string lsFieldLabel = ar.coe(86229);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewTemplate = new MxString(ar.coe(86258), lsFieldLabel, 0, 256, true);
			this.m_senderName = lmxNewTemplate;
			FieldList.Add(lmxNewTemplate);
		}
		else
		{
			m_senderName.m_sValue = "";
		}
		if (this.m_senderAddress == null)
		{
			MxString lmxNewTemplate = null;
			string lsFieldLabel = ar.coe(86271);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewTemplate = new MxString(ar.coe(86172), lsFieldLabel, 0, 256, true);
			this.m_senderAddress = lmxNewTemplate;
			FieldList.Add(lmxNewTemplate);
		}
		else
		{
			m_senderAddress.m_sValue = "";
		}
		if (this.m_ccName == null)
		{
			MxString lmxNewTemplate = null;
			string lsFieldLabel = ar.coe(86188);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewTemplate = new MxString(ar.coe(86085), lsFieldLabel, 0, 256, true);
			this.m_ccName = lmxNewTemplate;
			FieldList.Add(lmxNewTemplate);
		}
		else
		{
			m_ccName.m_sValue = "";
		}
		if (this.m_ccAddress == null)
		{
			MxString lmxNewTemplate = null;
			string lsFieldLabel = ar.coe(86094);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewTemplate = new MxString(ar.coe(86119), lsFieldLabel, 0, 256, true);
			this.m_ccAddress = lmxNewTemplate;
			FieldList.Add(lmxNewTemplate);
		}
		else
		{
			m_ccAddress.m_sValue = "";
		}
		if (this.m_bccAddress == null)
		{
			MxString lmxNewTemplate = null;
			string lsFieldLabel = ar.coe(86131);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewTemplate = new MxString(ar.coe(86029), lsFieldLabel, 0, 256, true);
			this.m_bccAddress = lmxNewTemplate;
			FieldList.Add(lmxNewTemplate);
		}
		else
		{
			m_bccAddress.m_sValue = "";
		}
		if (this.m_replyToName == null)
		{
			MxString lmxNewTemplate = null;
			string lsFieldLabel = ar.coe(86042);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewTemplate = new MxString(ar.coe(86072), lsFieldLabel, 0, 256, true);
			this.m_replyToName = lmxNewTemplate;
			FieldList.Add(lmxNewTemplate);
		}
		else
		{
			m_replyToName.m_sValue = "";
		}
		if (this.m_replyToAddress == null)
		{
			MxString lmxNewTemplate = null;
			string lsFieldLabel = ar.coe(88006);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewTemplate = new MxString(ar.coe(88036), lsFieldLabel, 0, 256, true);
			this.m_replyToAddress = lmxNewTemplate;
			FieldList.Add(lmxNewTemplate);
		}
		else
		{
			m_replyToAddress.m_sValue = "";
		}
		if (this.m_smtpServer == null)
		{
			MxString lmxNewTemplate = null;
			string lsFieldLabel = ar.coe(49531);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewTemplate = new MxString(ar.coe(88053), lsFieldLabel, 0, 256, true);
			this.m_smtpServer = lmxNewTemplate;
			FieldList.Add(lmxNewTemplate);
		}
		else
		{
			m_smtpServer.m_sValue = "";
		}
		if (this.m_emailType == null)
		{
			MxInteger lmxNewType = null;
			string lsFieldLabel = ar.coe(87938);
			if ((populateFieldLabels == false))
			{
				lsFieldLabel = "";
			}
			lmxNewType = new MxInteger(ar.coe(87966), lsFieldLabel, 0, 9999, true);
			this.m_emailType = lmxNewType;
			FieldList.Add(lmxNewType);
		}
		else
		{
			m_emailType.m_iValue = 0;
		}
		// The template references return to null and zero. Status goes back to New, and UpdateKey
		// rebuilds m_key from the zeroed ids, which makes both SaveTo overloads return false until
		// an id is set or the save is forced.
		this.m_messageTemplateId = null;
		this.m_messageTemplateNumber = 0;
		this.m_textTemplateId = null;
		this.m_textTemplateNumber = 0;
		this.m_status = MarketingActivityStatus.New;
		this.UpdateKey();
	}

	/// <summary>
	/// Value1 goes to the activity id and Value2 to the template id, written to the fields directly
	/// and followed by a single UpdateKey. Unlike SetKeyIds, this does not check the key's object
	/// name. If Value2 fails to parse, m_activityId has already changed and m_key is not rebuilt.
	/// </summary>
	public override void ResetKey(string keyStr)
	{
		MxKey key = new MxKey((keyStr));
		this.m_activityId = Convert.ToInt32(key.Value1);
		this.m_templateId = Convert.ToInt32(key.Value2);
		this.UpdateKey();
	}

	/// <summary>
	/// The value is the activity id, the separator, then the template id. For example, ids 7 and 12
	/// give 7, the separator, then 12, which is the order ResetKey and SetKeyIds read back as
	/// Value1 and Value2.
	/// </summary>
	internal void UpdateKey()
	{
		int lnTemplate_ID_Internal, lnActivity_ID_Internal;
		m_key.ObjectName = ar.coe(89439);
		lnTemplate_ID_Internal = this.m_templateId;
		lnActivity_ID_Internal = this.m_activityId;
		m_key.Value = lnActivity_ID_Internal.ToString() + ar.coe(17518) + lnTemplate_ID_Internal.ToString();
	}

	/// <summary>
	/// Copies this instance's ids onto a mail record by passing m_key to SetKeyIds, which checks it
	/// against the same object-name argument UpdateKey writes.
	/// </summary>
	internal void ApplyKey(ref BridaTix.ICampaignActEmail lActEmail)
	{
		AutoCampaignActivity.SetKeyIds(ref lActEmail, m_key.ToString());
	}

	internal void ApplyKey(ref BridaTix.ICampaignActLib lActTemplate)
	{
		AutoCampaignActivity.SetKeyIds(ref lActTemplate, m_key.ToString());
	}

	internal static void SetKeyIds(ref BridaTix.ICampaignActEmail lActEmail, string ActivityIdTemplateId)
	{
		// Value1 becomes ActID and Value2 becomes ProgID. A key for any other object throws
		// MxKeyTypeException carrying the given string, and the record is left untouched. A
		// non-numeric part throws FormatException from Convert.ToInt32.
		MxKey lKeyActivity = new MxKey(ActivityIdTemplateId);
		if ((lKeyActivity.IsForObject(ar.coe(89439)) == true))
		{
			lActEmail.ActID = Convert.ToInt32(lKeyActivity.Value1);
			lActEmail.ProgID = Convert.ToInt32(lKeyActivity.Value2);
		}
		else
		{
			throw new MxKeyTypeException((ActivityIdTemplateId));
		}
	}

	internal static void SetKeyIds(ref BridaTix.ICampaignActLib lActTemplate, string ActivityIdTemplateId)
	{
		// This is the same check and mapping as the ICampaignActEmail overload, applied to a
		// library record.
		MxKey lKeyActivity = new MxKey(ActivityIdTemplateId);
		if ((lKeyActivity.IsForObject(ar.coe(89439)) == true))
		{
			lActTemplate.ActID = Convert.ToInt32(lKeyActivity.Value1);
			lActTemplate.ProgID = Convert.ToInt32(lKeyActivity.Value2);
		}
		else
		{
			throw new MxKeyTypeException((ActivityIdTemplateId));
		}
	}

	/// <summary>
	/// Copies only the mail settings. The ids, status and m_key stay as they were, for example from
	/// an earlier ICampaignActLib load. The fields must already exist, which the constructor's
	/// Reset guarantees. It always returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal virtual bool LoadFrom(BridaTix.ICampaignActEmail lActEmail)
	{
		m_subject.m_sValue = lActEmail.Subject;
		m_senderName.m_sValue = lActEmail.SenderName;
		m_senderAddress.m_sValue = lActEmail.SenderAddress;
		m_ccName.m_sValue = lActEmail.CCName;
		m_ccAddress.m_sValue = lActEmail.CCAddress;
		m_bccAddress.m_sValue = lActEmail.BCCAddress;
		m_replyToName.m_sValue = lActEmail.ReplyToName;
		m_replyToAddress.m_sValue = lActEmail.ReplyToAddress;
		m_smtpServer.m_sValue = lActEmail.SmtpServer;
		TemplateName.m_sValue = lActEmail.TemplateName;
		// The template id and number are taken as two separate values. MessageBody and
		// TextMessageBody rebuild key strings from them later.
		m_messageTemplateId = lActEmail.TemplateId;
		m_messageTemplateNumber = lActEmail.TemplateNumber;
		m_textTemplateId = lActEmail.TextTemplateId;
		m_textTemplateNumber = lActEmail.TextTemplateNumber;
		// The whole flag integer lands in m_bitFlags, so both logging booleans change with this
		// one assignment.
		m_bitFlags.m_iValue = lActEmail.BitFlags;
		m_emailType.m_iValue = lActEmail.Email_Type;
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal virtual bool LoadFrom(BridaTix.ICampaignActLib lActTemplate)
	{
		// The ids are written to the fields directly rather than through the Id setters, so that
		// m_key is rebuilt only once, at the end.
		this.m_templateId = lActTemplate.ProgID;
		this.m_activityId = lActTemplate.ActID;
		// Both branches store the record's Status as the enum value. An integer with no named
		// member is still stored, and GetStatusName then gives null for it.
		switch (lActTemplate.Status)
		{
			case (int)(MarketingActivityStatus.New):
				this.m_status = MarketingActivityStatus.New;
				break;
			default:
				this.m_status = (MarketingActivityStatus)(lActTemplate.Status);
				break;
		}
		this.m_statusName = AutoCampaignActivity.GetStatusName((this.m_status));
		this.m_typeId = (MarketingPlanActivityType)(lActTemplate.TypeID);
		Name.m_sValue = lActTemplate.ActName;
		Description.m_sValue = lActTemplate.Description;
		NumberOfDaysToDelayStart.m_iValue = lActTemplate.DelayStartDay;
		// Dates are loaded through ValueNoCheck, while SaveTo reads them back through Value.
		StartTime.ValueNoCheck = lActTemplate.StartTime;
		FinishTime.ValueNoCheck = lActTemplate.FinishTime;
		m_redirectionUrl.m_sValue = lActTemplate.RedirectionURL;
		m_redirectionUrl1.m_sValue = lActTemplate.RedirectionURL1;
		m_redirectionUrl2.m_sValue = lActTemplate.RedirectionURL2;
		m_redirectionUrl3.m_sValue = lActTemplate.RedirectionURL3;
		m_redirectionUrl4.m_sValue = lActTemplate.RedirectionURL4;
		NumberOfSucceededSent.m_iValue = lActTemplate.CountSentSuccess;
		NumberOfFailedSent.m_iValue = lActTemplate.CountSentFail;
		NumberOfPendingSent.m_iValue = lActTemplate.CountSendPending;
		NumberOfEmailOpened.m_iValue = lActTemplate.CountEmailOpened;
		NumberOfEmailUrlClicked.m_iValue = lActTemplate.CountEmailURLClicked;
		NumberOfEmailUrlClicked1.m_iValue = lActTemplate.CountEmailURLClicked1;
		NumberOfEmailUrlClicked2.m_iValue = lActTemplate.CountEmailURLClicked2;
		NumberOfEmailUrlClicked3.m_iValue = lActTemplate.CountEmailURLClicked3;
		NumberOfEmailUrlClicked4.m_iValue = lActTemplate.CountEmailURLClicked4;
		NumberOfUnsubscribedClicked.m_iValue = lActTemplate.CountUnsubsribedClicked;
		NumberOfReplied.m_iValue = lActTemplate.CountReplied;
		NumberOfBounced.m_iValue = lActTemplate.CountBounced;
		// Without this call, m_key would still hold the ids from before the load, and ApplyKey
		// would write those old ids.
		this.UpdateKey();
		return true;
	}

	/// <summary>
	/// Writes only the values that FieldPublicEqual reports for, passing rbUpdatedBefore by reference on
	/// every call.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal virtual bool SaveTo(BridaTix.ICampaignActEmail lActEmail, [MarshalAs(UnmanagedType.U1)] bool lbForceUpdate, ref bool rbUpdatedBefore)
	{
		// The flag is cleared first and then passed by reference into every FieldPublicEqual call,
		// so after the call it reflects what those calls set on it.
		rbUpdatedBefore = false;
		// Without lbForceUpdate, an instance whose ids are both zero, such as one straight after
		// Reset, returns false and writes nothing. Ids 0 and 5 still proceed, because both ids
		// must be zero to stop.
		if (lbForceUpdate == false)
		{
			if (this.m_templateId == 0 && this.m_activityId == 0)
			{
				return false;
			}
		}
		// The ids are checked and written here, even though LoadFrom(ICampaignActEmail) never
		// reads them from the record.
		if (FieldPublicEqual(lActEmail.ActID, this.m_activityId, ref rbUpdatedBefore))
		{
			lActEmail.ActID = this.m_activityId;
		}
		if (FieldPublicEqual(lActEmail.ProgID, this.m_templateId, ref rbUpdatedBefore))
		{
			lActEmail.ProgID = this.m_templateId;
		}
		if (FieldPublicEqual(lActEmail.Subject, (this.m_subject.m_sValue), ref rbUpdatedBefore))
		{
			lActEmail.Subject = this.m_subject.m_sValue;
		}
		if (FieldPublicEqual(lActEmail.SenderName, (this.m_senderName.m_sValue), ref rbUpdatedBefore))
		{
			lActEmail.SenderName = this.m_senderName.m_sValue;
		}
		if (FieldPublicEqual(lActEmail.SenderAddress, (this.m_senderAddress.m_sValue), ref rbUpdatedBefore))
		{
			lActEmail.SenderAddress = this.m_senderAddress.m_sValue;
		}
		if (FieldPublicEqual(lActEmail.CCName, (this.m_ccName.m_sValue), ref rbUpdatedBefore))
		{
			lActEmail.CCName = this.m_ccName.m_sValue;
		}
		if (FieldPublicEqual(lActEmail.CCAddress, (this.m_ccAddress.m_sValue), ref rbUpdatedBefore))
		{
			lActEmail.CCAddress = this.m_ccAddress.m_sValue;
		}
		if (FieldPublicEqual(lActEmail.BCCAddress, (this.m_bccAddress.m_sValue), ref rbUpdatedBefore))
		{
			lActEmail.BCCAddress = this.m_bccAddress.m_sValue;
		}
		if (FieldPublicEqual(lActEmail.ReplyToName, (this.m_replyToName.m_sValue), ref rbUpdatedBefore))
		{
			lActEmail.ReplyToName = this.m_replyToName.m_sValue;
		}
		if (FieldPublicEqual(lActEmail.ReplyToAddress, (this.m_replyToAddress.m_sValue), ref rbUpdatedBefore))
		{
			lActEmail.ReplyToAddress = this.m_replyToAddress.m_sValue;
		}
		if (FieldPublicEqual(lActEmail.SmtpServer, (this.m_smtpServer.m_sValue), ref rbUpdatedBefore))
		{
			lActEmail.SmtpServer = this.m_smtpServer.m_sValue;
		}
		if (FieldPublicEqual(lActEmail.TemplateName, (this.TemplateName.m_sValue), ref rbUpdatedBefore))
		{
			lActEmail.TemplateName = this.TemplateName.m_sValue;
		}
		if (FieldPublicEqual(lActEmail.TemplateId, (this.m_messageTemplateId), ref rbUpdatedBefore))
		{
			lActEmail.TemplateId = this.m_messageTemplateId;
		}
		if (FieldPublicEqual(lActEmail.TemplateNumber, (this.m_messageTemplateNumber), ref rbUpdatedBefore))
		{
			lActEmail.TemplateNumber = this.m_messageTemplateNumber;
		}
		if (FieldPublicEqual(lActEmail.TextTemplateId, (this.m_textTemplateId), ref rbUpdatedBefore))
		{
			lActEmail.TextTemplateId = this.m_textTemplateId;
		}
		if (FieldPublicEqual(lActEmail.TextTemplateNumber, (this.m_textTemplateNumber), ref rbUpdatedBefore))
		{
			lActEmail.TextTemplateNumber = this.m_textTemplateNumber;
		}
		// The flag integer is written whole, which covers both logging booleans at once.
		if (FieldPublicEqual(lActEmail.BitFlags, (this.m_bitFlags.m_iValue), ref rbUpdatedBefore))
		{
			lActEmail.BitFlags = this.m_bitFlags.m_iValue;
		}
		if (FieldPublicEqual(lActEmail.Email_Type, (this.m_emailType.m_iValue), ref rbUpdatedBefore))
		{
			lActEmail.Email_Type = this.m_emailType.m_iValue;
		}
		// This returns true once the id check has been passed, whether or not any property was
		// actually written.
		return true;
	}

	/// <summary>
	/// Writes the step's ids, status, type, name, schedule, URLs and counters to the template
	/// record. Each assignment is guarded by FieldPublicEqual with rbUpdatedBefore, as in the mail
	/// overload.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal virtual bool SaveTo(BridaTix.ICampaignActLib lActTemplate, [MarshalAs(UnmanagedType.U1)] bool lbForceUpdate, ref bool rbUpdatedBefore)
	{
		rbUpdatedBefore = false;
		// When lbForceUpdate is true, this whole block is skipped, including the ActID write. The
		// record's ActID then keeps its value, and writing starts from ProgID.
		if (lbForceUpdate == false)
		{
			if (this.m_templateId == 0 && this.m_activityId == 0)
			{
				return false;
			}
			if (FieldPublicEqual(lActTemplate.ActID, this.m_activityId, ref rbUpdatedBefore))
			{
				lActTemplate.ActID = this.m_activityId;
			}
		}
		if (FieldPublicEqual(lActTemplate.ProgID, this.m_templateId, ref rbUpdatedBefore))
		{
			lActTemplate.ProgID = this.m_templateId;
		}
		// Status and type go out as integer casts of the enums, which is the reverse of the casts
		// in LoadFrom(ICampaignActLib).
		if (FieldPublicEqual(lActTemplate.Status, (int)(this.m_status), ref rbUpdatedBefore))
		{
			lActTemplate.Status = (int)(this.m_status);
		}
		if (FieldPublicEqual(lActTemplate.TypeID, (int)(this.m_typeId), ref rbUpdatedBefore))
		{
			lActTemplate.TypeID = (int)(this.m_typeId);
		}
		if (FieldPublicEqual(lActTemplate.ActName, (Name.m_sValue), ref rbUpdatedBefore))
		{
			lActTemplate.ActName = Name.m_sValue;
		}
		if (FieldPublicEqual(lActTemplate.Description, (Description.m_sValue), ref rbUpdatedBefore))
		{
			lActTemplate.Description = Description.m_sValue;
		}
		if (FieldPublicEqual(lActTemplate.DelayStartDay, (NumberOfDaysToDelayStart.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.DelayStartDay = NumberOfDaysToDelayStart.m_iValue;
		}
		// Dates are read here through Value, not ValueNoCheck.
		if (FieldPublicEqual(lActTemplate.StartTime, (StartTime.Value), ref rbUpdatedBefore))
		{
			lActTemplate.StartTime = StartTime.Value;
		}
		if (FieldPublicEqual(lActTemplate.FinishTime, (FinishTime.Value), ref rbUpdatedBefore))
		{
			lActTemplate.FinishTime = FinishTime.Value;
		}
		if (FieldPublicEqual(lActTemplate.RedirectionURL, (m_redirectionUrl.m_sValue), ref rbUpdatedBefore))
		{
			lActTemplate.RedirectionURL = m_redirectionUrl.m_sValue;
		}
		if (FieldPublicEqual(lActTemplate.RedirectionURL1, (m_redirectionUrl1.m_sValue), ref rbUpdatedBefore))
		{
			lActTemplate.RedirectionURL1 = m_redirectionUrl1.m_sValue;
		}
		if (FieldPublicEqual(lActTemplate.RedirectionURL2, (m_redirectionUrl2.m_sValue), ref rbUpdatedBefore))
		{
			lActTemplate.RedirectionURL2 = m_redirectionUrl2.m_sValue;
		}
		if (FieldPublicEqual(lActTemplate.RedirectionURL3, (m_redirectionUrl3.m_sValue), ref rbUpdatedBefore))
		{
			lActTemplate.RedirectionURL3 = m_redirectionUrl3.m_sValue;
		}
		if (FieldPublicEqual(lActTemplate.RedirectionURL4, (m_redirectionUrl4.m_sValue), ref rbUpdatedBefore))
		{
			lActTemplate.RedirectionURL4 = m_redirectionUrl4.m_sValue;
		}
		// The counters are written back as well, so saving an instance that was reset and never
		// loaded sends zeros for every counter that FieldPublicEqual reports.
		if (FieldPublicEqual(lActTemplate.CountSentSuccess, (NumberOfSucceededSent.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountSentSuccess = NumberOfSucceededSent.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountSentFail, (NumberOfFailedSent.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountSentFail = NumberOfFailedSent.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountSendPending, (NumberOfPendingSent.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountSendPending = NumberOfPendingSent.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountEmailOpened, (NumberOfEmailOpened.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountEmailOpened = NumberOfEmailOpened.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountEmailURLClicked, (NumberOfEmailUrlClicked.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountEmailURLClicked = NumberOfEmailUrlClicked.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountEmailURLClicked1, (NumberOfEmailUrlClicked1.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountEmailURLClicked1 = NumberOfEmailUrlClicked1.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountEmailURLClicked2, (NumberOfEmailUrlClicked2.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountEmailURLClicked2 = NumberOfEmailUrlClicked2.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountEmailURLClicked3, (NumberOfEmailUrlClicked3.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountEmailURLClicked3 = NumberOfEmailUrlClicked3.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountEmailURLClicked4, (NumberOfEmailUrlClicked4.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountEmailURLClicked4 = NumberOfEmailUrlClicked4.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountUnsubsribedClicked, (NumberOfUnsubscribedClicked.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountUnsubsribedClicked = NumberOfUnsubscribedClicked.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountReplied, (NumberOfReplied.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountReplied = NumberOfReplied.m_iValue;
		}
		if (FieldPublicEqual(lActTemplate.CountBounced, (NumberOfBounced.m_iValue), ref rbUpdatedBefore))
		{
			lActTemplate.CountBounced = NumberOfBounced.m_iValue;
		}
		// As with the mail overload, this returns true after the id check regardless of how many
		// properties changed.
		return true;
	}
}
