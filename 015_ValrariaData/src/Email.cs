using System;
using System.Data.Odbc;
using System.Text;
using Valraria.SharedUtilities;
using BridaTix;

using ServerLib;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for Email.
	/// </summary>
	[Serializable()]
	public class Email : MxAbObject
	{
		// The constructor
		public Email()
		{
			// If Reset throws, the half-built object is disposed before the exception is passed
			// on, so the fields it already added to FieldList are released with it.
			try
			{
				Reset();
			}
			catch
			{
				this.Dispose();
				throw;
			}
		}
	
        #region finalize/dispose/reset

        /// <summary>
		/// Resets the object to its 'empty' state.
		/// Allowing it to be reused.
		/// Fields that do not exist yet are created; their labels are only
		/// set when populateFieldLabels is true. This
		/// is useful for PATs labeling this object for the Print Engine,
		/// because you really only need to do it once, and not for every
		/// call to the database.
		/// </summary>
		public void Reset()
		{
			string sLabel;

			// populateFieldLabels allows us to decide when we want to populate them.
			if (AttachmentId == null)
			{
				// Each field is created only once per object; later resets just clear the value,
				// so FieldList never holds duplicates.
				sLabel = Msg.get_LDS("Table_Attachment") + Msg.get_LDS("Field_Id");
				AttachmentId = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 23, true);
				FieldList.Add(AttachmentId);
			}
			else
			{
				AttachmentId.m_sValue = "";
			}

			if (From == null)
			{
				sLabel = Msg.get_LDS("Table_EMail") + Msg.get_LDS("Field_From");
				From = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 255, true);
				FieldList.Add(From);
			}
			else
			{
				From.m_sValue = "";
			}

			if (To == null)
			{
				sLabel = Msg.get_LDS("Table_EMail") + Msg.get_LDS("Field_To");
				To = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 2000, true);
				FieldList.Add(To);
			}
			else
			{
				To.m_sValue = "";
			}

			if (Cc == null)
			{
				sLabel = Msg.get_LDS("Table_EMail") + Msg.get_LDS("Field_Cc");
				Cc = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 2000, true);
				FieldList.Add(Cc);
			}
			else
			{
				Cc.m_sValue = "";
			}

			if (Bcc == null)
			{
				sLabel = Msg.get_LDS("Table_EMail") + Msg.get_LDS("Field_Bcc");
				Bcc = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 2000, true);
				FieldList.Add(Bcc);
			}
			else
			{
				Bcc.m_sValue = "";
			}

			if (Subject == null)
			{
				sLabel = Msg.get_LDS("Table_EMail") + Msg.get_LDS("Field_Subject");
				Subject = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 255, true);
				FieldList.Add(Subject);
			}
			else
			{
				Subject.m_sValue = "";
			}

			if (Body == null)
			{
				sLabel = Msg.get_LDS("Table_EMail") + Msg.get_LDS("Field_Body");
				// Body is bounded only by int.MaxValue, so in practice its length is not limited
				// here.
				Body = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 2147483647, true);
				FieldList.Add(Body);
			}
			else
			{
				Body.m_sValue = "";
			}

			if (Priority == null)
			{
				sLabel = Msg.get_LDS("Table_EMail") + Msg.get_LDS("Field_Priority");
				// Priority keeps the range 0 to 5 even though the named constants only go up to
				// PriorityHigh = 2.
				Priority = new MxInteger(sLabel, populateFieldLabels ? sLabel : "", 0, 5, true);
				FieldList.Add(Priority);
			}
			else
			{
				Priority.m_iValue = 0;
			}

			if (ReferenceType == null)
			{
				sLabel = Msg.get_LDS("Field_RefelenceType");
				// This is the only field with a minimum of 1, so the 0 written by a later reset
				// falls below its own range.
				ReferenceType = new MxInteger(sLabel, populateFieldLabels ? sLabel : "", 1, 5, true);
				FieldList.Add(ReferenceType);
			}
			else
			{
				ReferenceType.m_iValue = 0;
			}

			if (ReferenceId == null)
			{
				sLabel = Msg.get_LDS("Field_RefelenceId");
				ReferenceId = new MxString(sLabel, populateFieldLabels ? sLabel : "", 0, 24, true);
				FieldList.Add(ReferenceId);
			}
			else
			{
				ReferenceId.m_sValue = "";
			}

			if (ReferenceNumber == null)
			{
				sLabel = Msg.get_LDS("Field_RefelenceNumber");
				ReferenceNumber = new MxInteger(sLabel, populateFieldLabels ? sLabel : "", 0, 59999, true);
				FieldList.Add(ReferenceNumber);
			}
			else
			{
				ReferenceNumber.m_iValue = 0;
			}

			if (Type == null)
			{
				sLabel = Msg.get_LDS("Table_EMail") + Msg.get_LDS("Field_Type");
				Type = new MxInteger(sLabel, populateFieldLabels ? sLabel : "", 0, 1, true);
				FieldList.Add(Type);
			}
			else
			{
				Type.m_iValue = 0;
			}

			if (DateTime == null)
			{
				sLabel = Msg.get_LDS("Table_EMail") + Msg.get_LDS("Field_DateTime");
				DateTime = new MxDateTime(sLabel, populateFieldLabels ? sLabel : "", false, true);
				FieldList.Add(DateTime);
			}
			else
			{
				// ValueNoCheck is used so that the empty value skips the date check that the Value
				// setter may apply.
				DateTime.ValueNoCheck = "";
			}

			// These run on every reset, not just the first, so each reuse starts with text type, a
			// new empty attachment list and medium priority.
			EmailType = Email.TypeText;
			Attachments = new AttachmentList();
			Priority.Value = Email.PriorityMedium;

			StandardizeFields();
		}

		/// <summary>
		/// Frees the resources tied up by this class
		/// </summary>
		private void clean_up()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Do the things that must be done to clean up this item
					clean_up();
					// Free the managed objects held by this item
					// free the unmanaged resources held by this item.
					// THESE LINES OF CODE MUST EXIST IN THIS ORDER!
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}

        #endregion

        #region syncronous Get...

        /// <summary>
		/// Standardizes the fields read from the e-mail interface.
		/// </summary>
		/// <param name="pIEmail"></param>
		/// <returns></returns>
		internal bool GetFields(IEmail pIEmail)
		{
			// make sure that the string values are all trimmed and lowered before validation
			// if they need to be
			StandardizeFields();

			return true;
		}

		internal void GetAttachmentFields(ref IEmail pIEmail)
		{
		}

        /// <summary>
		/// This method implements standardizing the field data for fields that need it.
		/// </summary>
		internal void StandardizeFields()
		{
		}

        #endregion

        #region Validate & Object2Interface

        /// <summary>
		/// This function copies the data from this class to the
		/// interface wherever the values differ, and reports in bUnequal
		/// whether any value differed.
		/// </summary>
		/// <param name="pIEmail"></param>
		/// <param name="bValidate"></param>
		/// <param name="bUnequal"></param>
		/// <returns></returns>
		internal virtual bool Object2Interface(IEmail pIEmail, bool bValidate, ref bool bUnequal)
		{
			// bUnequal is cleared first; each Compare call can only set it, so it ends true if any
			// single field differed.
			bUnequal = false;

			if (FieldPublicEqual(pIEmail.Mail_From, From.m_sValue, ref bUnequal))
				pIEmail.Mail_From = From.m_sValue;
			if (FieldPublicEqual(pIEmail.Mail_To, To.m_sValue, ref bUnequal))
				pIEmail.Mail_To = To.m_sValue;
			if (FieldPublicEqual(pIEmail.Mail_Cc, Cc.m_sValue, ref bUnequal))
				pIEmail.Mail_Cc = Cc.m_sValue;
			if (FieldPublicEqual(pIEmail.Mail_Bcc, Bcc.m_sValue, ref bUnequal))
				pIEmail.Mail_Bcc = Bcc.m_sValue;
			if (FieldPublicEqual(pIEmail.Subject, Subject.m_sValue, ref bUnequal))
				pIEmail.Subject = Subject.m_sValue;
			if (FieldPublicEqual(pIEmail.Body, Body.m_sValue, ref bUnequal))
				pIEmail.Body = Body.m_sValue;
			// The interface takes a short; Priority stays within 0 to 5, so the cast never
			// truncates.
			if (FieldPublicEqual(pIEmail.Priority, Priority.m_iValue, ref bUnequal))
				pIEmail.Priority = (short)Priority.m_iValue;
			if (FieldPublicEqual(pIEmail.Reference_Type, ReferenceType.m_iValue, ref bUnequal))
				pIEmail.Reference_Type = ReferenceType.m_iValue;

			if (FieldPublicEqual(pIEmail.Reference_Id, ReferenceId.m_sValue, ref bUnequal))
				pIEmail.Reference_Id = ReferenceId.m_sValue;
			if (FieldPublicEqual(pIEmail.Reference_Number, ReferenceNumber.m_iValue, ref bUnequal))
				pIEmail.Reference_Number = ReferenceNumber.m_iValue;
			if (FieldPublicEqual(pIEmail.Attachment_Id, AttachmentId.m_sValue, ref bUnequal))
				pIEmail.Attachment_Id = AttachmentId.m_sValue;

			if (FieldPublicEqual(pIEmail.Type, Type.m_iValue, ref bUnequal))
				pIEmail.Type = Type.m_iValue;

			// An attachment id ending in the suffix marks a reference attachment (ref type 1); any
			// other id, empty included, gives 0.
			if (0 < AttachmentId.m_sValue.Length &&
				AttachmentId.m_sValue.EndsWith(MxEmail.ATTACHMENT_REF_TYPE_SUFFIX))
			{
				if (FieldPublicEqual(pIEmail.Attachment_Ref_Type, 1, ref bUnequal))
					pIEmail.Attachment_Ref_Type = 1;
			}
			else if (FieldPublicEqual(pIEmail.Attachment_Ref_Type, 0, ref bUnequal))
				pIEmail.Attachment_Ref_Type = 0;

			return true;
		}

        #endregion

        #region private & protected methods

		public override void ResetKey(string sKey)
		{
		}

		internal static void PopulateInterface(ref IEmail pIEmail, String sKey)
		{
		}

        #endregion

        #region public members

        /// <summary>
		/// Checks the address itself and e-mail format.
		/// Does not check address existence.
		/// </summary>
		/// <param name="sEmailAddress"></param>
		/// <param name="addressOnly"></param>
		/// <returns></returns>
		static public bool IsValidEmailAddress(string sEmailAddress, bool addressOnly)
		{

			if (addressOnly)
			{
				string sPattern = @"(^[-a-zA-Z0-9_.]+@([-a-zA-Z0-9]+\.)+[a-zA-Z]{2,5}$)";
				return System.Text.RegularExpressions.Regex.IsMatch(sEmailAddress, sPattern);
			}

			// Is form "abc" <abc@someaddr.com>
			int iET = sEmailAddress.LastIndexOf("<");
			// A "<" at index 0 has no display name in front of it, so it falls through and the
			// whole string is checked as a bare address.
			if (iET > 0)
			{
				int iES = sEmailAddress.LastIndexOf(">");
				// Make sure we have something less than the length..
				if (iES > iET + 1)
				{
					return IsValidEmailAddress(sEmailAddress.Substring(iET + 1, (iES - iET - 1)), true);
				}
				return false;
			}

			return IsValidEmailAddress(sEmailAddress, true);
		}
		

		/// <summary>
		/// Checks the address itself and e-mail format.
		/// Does not check address existence.
		/// Same as calling this.isValidEmailAddress(sEmailAddress, false);
		/// </summary>
		/// <param name="sEmailAddress"></param>
		/// <returns></returns>
		static public bool IsValidEmailAddress(string sEmailAddress)
		{
			return IsValidEmailAddress(sEmailAddress, false);
		}

		static public void AddToEmailAddressString(ref String s, String sFullName, String sEmailAddress, String sTypeString)
		{
			// An address that fails the check is dropped silently and s is left as it was.
			if (IsValidEmailAddress(sEmailAddress)){
				int length = 10000000;
				StringBuilder res = new StringBuilder();
				res.Append(s);

				StringBuilder sb = new StringBuilder();

				// A space is only added between entries, never before the first one.
				if (0 < s.Length)
				{
					sb.Append(" ");
				}
				if (0 < sFullName.Length)
				{
					sb.Append("/");
					sb.Append(sFullName);
					sb.Append("/");
					sb.Append(" ");
					sb.Append("<");
				}
				sb.Append(sEmailAddress);
				if (sFullName.Length>0)
				{
					sb.Append(">");
				}
				
				// This is the total length the string would have after appending, checked against
				// the field limit below.
				int res_length = sb.Length + res.Length;

				// The limit of 2000 for To, Cc and Bcc matches the maximum length of those fields
				// in Reset.
				switch(sTypeString.ToUpper())
				{
					case(MxEmail.TO):
						length=2000;
						break;
					case(MxEmail.CC):
						length=2000;
						break;
					case(MxEmail.BCC):
						length=2000;
						break;
					default:
						length=10000000;
						break;
				}

				// An entry that would go over the limit is skipped whole, never cut short, and the
				// earlier entries are kept.
				if (length >= res_length)
				{
					res.Append(sb.ToString());
				}
				s = res.ToString();
			}
		}

		static public void AddToEmailAddressString(ref String s, String sFullName, String sEmailAddress)
		{
			Email.AddToEmailAddressString(ref s, sFullName, sEmailAddress, "");
		}

        #endregion

        #region public fields

        // This is the name of the field that needs to be considered the key
		// of this particular table.
		internal MxString AttachmentId;
		public MxString From;
		public MxString To;
		public MxString Cc;
		public MxString Bcc;
		public MxString Subject;
		public MxString Body;
		public MxInteger Priority;
		public MxInteger ReferenceType;
		public MxString ReferenceId;
		public MxInteger ReferenceNumber;
		public MxInteger Type;
		public MxDateTime DateTime;
		public int EmailType;
		public AttachmentList Attachments;
       
		public static int PriorityHigh = 2;
		public static int PriorityMedium = 1;
		public static int PriorityLow = 0;
		public static int TypeText = 0;
		public static int TypeHtml = 1;
		// The notify flag of a case or opportunity (0 none, 1 all users, 2 selected users).
		public enum NoteNotification { No_Notification = 0, Notify_Group = 1, Notify_Monitored_Individuals = 2 }

        #endregion
    }
}
