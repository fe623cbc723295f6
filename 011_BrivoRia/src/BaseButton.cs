/*
 * Creates the add-in's Office command bar buttons in Outlook, on the main explorer window's
 * toolbar and on the toolbar of each item window as it opens. AddExplorerButton and
 * AddInspectorButton both go through AddButton, which looks up the tag, caption and images for a
 * ButtonType, removes an older button with the same tag prefix, inserts the new one in
 * alphabetical tag order and wires its click handler. RememberButton then keeps an explorer button
 * in m_Button, or pairs an item-window button with a new InspectorWrapper stored in m_Wrappers by
 * id. That id, appended to the button's tag, lets FindInspectorWrapper map a clicked button back
 * to its window, and Inspector_Close drops the wrapper, first asking whether to keep a saved
 * message that was never sent.
 */
using System.Windows.Forms;

namespace BrivoRia
{
	/// <summary>
	/// Thrown by the BaseButton constructor when Outlook has no active explorer window to put
	/// buttons on.
	/// </summary>
	public class BaseButton_NoExplorer_Exception : System.Exception
	{
		public BaseButton_NoExplorer_Exception()
		{
		}
	}

	public class BaseButton
	{	
		/// <summary>
		/// AddButton places buttons by a case-insensitive comparison of these tags, so the digit
		/// after "::" decides their order on the toolbar. An item-window copy gets "ForInspector"
		/// and then "==id" appended.
		/// </summary>
		public const string ButtonTag_EmailSave             = "ValrariaThin::1.EmailSaveAsDoc";
		public const string ButtonTag_EmailSave2Opp         = "ValrariaThin::1.EmailSaveAsOppDoc";
		public const string ButtonTag_EmailSendAndSave2Opp  = "ValrariaThin::1.EmailSendAndSaveAsOppDoc";
		public const string ButtonTag_EmailSave2Case        = "ValrariaThin::1.EmailSaveAsCaseDoc";
		public const string ButtonTag_EmailSendAndSave2Case = "ValrariaThin::1.EmailSendAndSaveAsCaseDoc";
		public const string ButtonTag_EmailSave2Lead        = "ValrariaThin::1.EmailSaveAsLeadDoc";
		public const string ButtonTag_EmailSendAndSave2Lead = "ValrariaThin::1.EmailSendAndSaveAsLeadDoc";
		public const string ButtonTag_EmailSaveAndTrack     = "ValrariaThin::2.EmailSaveAndTrack";
		public const string ButtonTag_EmailSaveTrackByEmail = "ValrariaThin::2.EmailSaveTrackByEmail";
		public const string ButtonTag_EmailViewTracking     = "ValrariaThin::2.EmailViewTracking";
		public const string ButtonTag_EmailStopTracking     = "ValrariaThin::2.EmailStopTracking";
		public const string ButtonTag_EmailSaveAndSend      = "ValrariaThin::1.EmailSendSave";
		

		public const string ButtonTag_ContactSave            = "ValrariaThin::4.ContactSave";
		public const string ButtonTag_ContactSaveFromMail    = "ValrariaThin::4.ContactFromMailSave";
		public const string ButtonTag_GetMaxAddress          = "ValrariaThin::GetMaxAddress";
		public const string ButtonTag_ViewContactInMax       = "ValrariaThin::5.ViewContInMax";

		public const string ButtonTag_CSCaseCreate           = "ValrariaThin::3.CSCaseCreate";
		public const string ButtonTag_TaskCreate			  = "ValrariaThin::3.TaskCreate";
		

		public const string ButtonTag_MaxSync                = "ValrariaThin::6.MaxSync";
		public const string ButtonTag_Options                = "ValrariaThin::7.ViewOptions";

		public const string ButtonTag_EmailType = "ValrariaThin::1.EmailTypeList";

		// have to put resources in toolbar objects on email message window
		//  because can't reference to the resources in the addin dll file
		public const string ButtonRes_EmailSave             = "BrivoRia.images.SaveEmailToContact.bmp";
		public const string ButtonRes_EmailSave2Opp         = "BrivoRia.images.SaveEmailToOpp.bmp";
		public const string ButtonRes_EmailSendAndSave2Opp  = "BrivoRia.images.SendSaveEmailToOpp.bmp";
		public const string ButtonRes_EmailSave2Case        = "BrivoRia.images.SaveEmailToCase.bmp";
		public const string ButtonRes_EmailSendAndSave2Case = "BrivoRia.images.SendSaveEmailToCase.bmp";
		/// <summary>
		/// The Lead entries reuse the Case images.
		/// </summary>
		public const string ButtonRes_EmailSave2Lead        = "BrivoRia.images.SaveEmailToCase.bmp";
		public const string ButtonRes_EmailSendAndSave2Lead = "BrivoRia.images.SendSaveEmailToCase.bmp";
		public const string ButtonRes_EmailSaveAndTrack     = "BrivoRia.images.TrackingEmails.bmp";
		public const string ButtonRes_EmailSaveTrackByEmail = "BrivoRia.images.EmailSaveTrackByEmail.bmp";
		public const string ButtonRes_EmailViewTracking     = "BrivoRia.images.trackingList.bmp";
		public const string ButtonRes_EmailStopTracking     = "BrivoRia.images.StopTrackingEmail.bmp";
		public const string ButtonRes_EmailSaveAndSend      = "BrivoRia.images.SendEmailAndSaveContact.bmp";
		public const string ButtonRes_ContactSave           = "BrivoRia.images.SaveContact.bmp";
		public const string ButtonRes_GetMaxAddress         = "BrivoRia.images.GetValrariaAddress.bmp";
		public const string ButtonRes_ViewContactInMax      = "BrivoRia.images.ViewContactInMax.bmp";
		public const string ButtonRes_CSCaseCreate          = "BrivoRia.images.CSCaseCreate.bmp";
		public const string ButtonRes_TaskCreate			  = "BrivoRia.images.SaveTask.bmp";
		
		public const string ButtonRes_MaxSync               = "BrivoRia.images.Sync.bmp";
		public const string ButtonRes_Options               = "BrivoRia.images.Options.bmp";
		public const string ButtonRes_EmailType = "BrivoRia.images.EmailTypeList.bmp";

		/// <summary>
		/// Each mask goes in Button.Mask next to the matching picture and is loaded from the
		/// embedded resource of exactly this name.
		/// </summary>
		public const string ButtonMask_EmailSave             = "BrivoRia.images.SaveEmailToContact_Mask.bmp";
		public const string ButtonMask_EmailSave2Opp         = "BrivoRia.images.SaveEmailToOpp_Mask.bmp";
		public const string ButtonMask_EmailSendAndSave2Opp  = "BrivoRia.images.SendSaveEmailToOpp_Mask.bmp";
		public const string ButtonMask_EmailSave2Case        = "BrivoRia.images.SaveEmailToCase_Mask.bmp";
		public const string ButtonMask_EmailSendAndSave2Case = "BrivoRia.images.SendSaveEmailToCase_Mask.bmp";
		public const string ButtonMask_EmailSave2Lead        = "BrivoRia.images.SaveEmailToCase_Mask.bmp";
		public const string ButtonMask_EmailSendAndSave2Lead = "BrivoRia.images.SendSaveEmailToCase_Mask.bmp";
		public const string ButtonMask_EmailSaveAndTrack     = "BrivoRia.images.TrackingEmails_Mask.bmp";
		public const string ButtonMask_EmailSaveTrackByEmail = "BrivoRia.images.EmailSaveTrackByEmail_Mask.bmp";
		public const string ButtonMask_EmailViewTracking     = "BrivoRia.images.trackingList_Mask.bmp";
		public const string ButtonMask_EmailStopTracking     = "BrivoRia.images.StopTrackingEmail_Mask.bmp";
		public const string ButtonMask_EmailSaveAndSend      = "BrivoRia.images.SendEmailAndSaveContact_Mask.bmp";
		public const string ButtonMask_ContactSave           = "BrivoRia.images.SaveContact_Mask.bmp";
		public const string ButtonMask_GetMaxAddress         = "BrivoRia.images.GetValrariaAddress_Mask.bmp";
		public const string ButtonMask_ViewContactInMax      = "BrivoRia.images.ViewContactInMax_Mask.bmp";
		public const string ButtonMask_CSCaseCreate          = "BrivoRia.images.CSCaseCreate_Mask.bmp";
		public const string ButtonMask_TaskCreate			  = "BrivoRia.images.SaveTask_Mask.bmp";
		
		public const string ButtonMask_MaxSync               = "BrivoRia.images.Sync_Mask.bmp";
		public const string ButtonMask_Options               = "BrivoRia.images.Options_Mask.bmp";
		public const string ButtonMask_EmailType = "BrivoRia.images.EmailTypeList_Mask.bmp";

		/// <summary>
		/// Derives from AxHost only to reach its protected static GetIPictureDispFromPicture; the
		/// private constructor keeps it from being created.
		/// </summary>
		internal class ImageConverter : AxHost
		{
			private ImageConverter() : base(null) {
			}
			/// <summary>
			/// Turns a System.Drawing image into the OLE picture that a CommandBarButton's Picture
			/// and Mask properties take.
			/// </summary>
			public static stdole.IPictureDisp Convert(System.Drawing.Image image) {
				try {
					return (stdole.IPictureDisp)AxHost.GetIPictureDispFromPicture(image);
				} catch(System.NotImplementedException) {
					// Mono has no OLE pictures: the host takes the image itself.
					return new stdole.StdPicture(image);
				}
			}
		}

		/// <summary>
		/// Static, so shared by every BaseButton instance. When it is set, Inspector_Close keeps a
		/// saved message without asking and then clears the flag.
		/// </summary>
		protected static bool MessageWasSavedAndSent = false;

		/// <summary>
		/// Values with no case in AddButton, InitTestSync and CompleteTestSync, make it return null
		/// without adding a button.
		/// </summary>
		public enum ButtonType
		{
			EmailSendAndSave, EmailSave, EmailSendAndSave2Opp
			, EmailSave2Opp, EmailSendAndSave2Case
			, EmailSendAndSave2Lead, EmailSave2Case
			, EmailSave2Lead, EmailSaveAndTrack
			, EmailSaveTrackByEmail, EmailStopTracking
			, EmailViewTracking, ContactSave
			, ContactSaveFromMail, GetMaxAddress
			, ViewContactInValraria, CSCaseCreate, MaxSync
			, Options, InitTestSync, CompleteTestSync, TaskCreate, EmailTypeDrop			
		}

		/// <summary>
		/// Major Outlook version only, such as 16 for a version string "16.0.0.1234".
		/// </summary>
		protected double							m_version;
		protected Microsoft.Office.Interop.Outlook._Application				m_Application;
		/// <summary>
		/// The explorer toolbar button, set by RememberButton when no inspector is given;
		/// item-window buttons are held by their wrappers instead.
		/// </summary>
		protected Microsoft.Office.Core.CommandBarButton					m_Button;
		protected Microsoft.Office.Core.CommandBar m_ValrariaBar;
		protected Microsoft.Office.Interop.Outlook.Explorer					m_Explorer;
		protected Microsoft.Office.Interop.Outlook.Inspectors				m_Inspectors;
		/// <summary>
		/// InspectorWrapper objects keyed by their string id, one per item-window button; each
		/// entry is removed in Inspector_Close.
		/// </summary>
		private System.Collections.Hashtable				m_Wrappers;

		/// <summary>
		/// Reads and sets the explorer button only; it reads false while no such button exists.
		/// </summary>
		public bool Enabled
		{
			get {
					if(m_Button != null)
						return m_Button.Enabled;
					else
						return false;
				}

			set {
					if(m_Button != null)
						m_Button.Enabled = value;
				}
		}

		/// <summary>
		/// Needs an open explorer window, else it throws BaseButton_NoExplorer_Exception. The
		/// Inspectors collection is kept so AddInspectorButton can subscribe to NewInspector.
		/// </summary>
		public BaseButton(Microsoft.Office.Interop.Outlook._Application Application)
		{
			m_Application = Application;

			m_Explorer = m_Application.ActiveExplorer();
			if(m_Explorer == null)
			{
				throw new BaseButton_NoExplorer_Exception();
			}

			m_Inspectors = m_Application.Inspectors;

			// Only the part before the first dot is parsed, so "16.0.0.1234" gives 16; a
			// non-numeric first part makes double.Parse throw.
			string[] vSplit = m_Application.Version.Split(new char[]{'.'});
			double version = double.Parse(vSplit[0]);
			m_version = version;

			m_Wrappers = new System.Collections.Hashtable();
		}

		/// <summary>
		/// The explorer's toolbar button of this command (Outlook versions without the ribbon): added to the
		/// add-in's toolbar with its click handler, and re-enabled on each selection change when given one.
		/// </summary>
		protected void AddExplorerButton(ButtonType type, Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler clickHandler,
			Microsoft.Office.Interop.Outlook.ExplorerEvents_10_SelectionChangeEventHandler selectionChange)
		{
			bool bNewOne = false;
			m_ValrariaBar = UtilitiesGetValrariaToolbar.GetValrariaToolbar(m_Explorer);
			// A null inspector makes RememberButton store the result in m_Button, which the check
			// below relies on.
			AddButton(m_ValrariaBar, type, null, ref bNewOne, clickHandler);
			if(selectionChange != null && m_Button != null)
			{
				((Microsoft.Office.Interop.Outlook.ExplorerEvents_10_Event)m_Explorer).SelectionChange += selectionChange;
				// Called once right away so the button's state matches the selection already
				// present, before any change event fires.
				selectionChange();
			}
		}

		/// <summary>
		/// The button of this command on the add-in's toolbar of each item window that opens (Outlook versions
		/// without the ribbon), where showOn accepts the window; the window's closing is handled by its wrapper.
		/// </summary>
		protected void AddInspectorButton(ButtonType type, Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler clickHandler,
			System.Predicate<Microsoft.Office.Interop.Outlook.Inspector> showOn)
		{
			((Microsoft.Office.Interop.Outlook.InspectorsEvents_Event)m_Inspectors).NewInspector += delegate(Microsoft.Office.Interop.Outlook.Inspector Inspector)
			{
				// Windows that showOn rejects get no button; IsComposeWindow and IsReadWindow fit
				// this predicate.
				if(showOn(Inspector))
				{
					bool bNewOne = false;
					// The flag telling whether the button was new is not used here.
					AddButton(UtilitiesGetValrariaToolbar.GetValrariaToolbar(Inspector), type, Inspector, ref bNewOne, clickHandler);
				}
			};
		}

		/// <summary>A mail being written (not sent yet).</summary>
		protected static bool IsComposeWindow(Microsoft.Office.Interop.Outlook.Inspector Inspector)
		{
			Microsoft.Office.Interop.Outlook.MailItem mail = Inspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;
			// Non-mail items, such as contacts, give false here and in IsReadWindow.
			return mail != null && !mail.Sent;
		}

		/// <summary>A mail received or sent.</summary>
		protected static bool IsReadWindow(Microsoft.Office.Interop.Outlook.Inspector Inspector)
		{
			Microsoft.Office.Interop.Outlook.MailItem mail = Inspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;
			return mail != null && mail.Sent;
		}

		/// <summary>
		/// Builds one button of the given type on bar and returns it. It returns null when bar is
		/// null, when the type has no case below, or when an exception was shown before the button
		/// existed. NewOne is true only when this call created a button.
		/// </summary>
		public Microsoft.Office.Core.CommandBarButton AddButton(Microsoft.Office.Core.CommandBar bar, ButtonType type, Microsoft.Office.Interop.Outlook.Inspector Inspector, ref bool NewOne, Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler clickHandler)
		{
			// A null bar ends the call before anything is logged.
			if(bar == null) 
			{
				return null;
			}

			Logger.Enter("AddButton");
			Microsoft.Office.Core.CommandBarButton Button = null;
			object omissing = System.Reflection.Missing.Value;

			string sTag = "";
			string sText = "";
			string sResource = "";
			string sMask = "";

			try
			{
				// Cleared first so that an early return or an exception before creation leaves it
				// false.
				NewOne = false;

				// set all the stuff
				switch(type)
				{
					case ButtonType.EmailSave:
						sTag      = ButtonTag_EmailSave;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSave");
						sResource = ButtonRes_EmailSave;
						sMask     = ButtonMask_EmailSave;
						break;
					case ButtonType.EmailSave2Opp:
						sTag      = ButtonTag_EmailSave2Opp;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSave2Opp");
						sResource = ButtonRes_EmailSave2Opp;
						sMask     = ButtonMask_EmailSave2Opp;
						break;
					case ButtonType.EmailSendAndSave2Opp:
						sTag      = ButtonTag_EmailSendAndSave2Opp;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSaveAndSend2Opp");
						sResource = ButtonRes_EmailSendAndSave2Opp;
						sMask     = ButtonMask_EmailSendAndSave2Opp;
						break;
					case ButtonType.EmailSave2Case:
						sTag      = ButtonTag_EmailSave2Case;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSave2Case");
						sResource = ButtonRes_EmailSave2Case;
						sMask     = ButtonMask_EmailSave2Case;
						break;
					case ButtonType.EmailSendAndSave2Case:
						sTag      = ButtonTag_EmailSendAndSave2Case;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSaveAndSend2Case");
						sResource = ButtonRes_EmailSendAndSave2Case;
						sMask     = ButtonMask_EmailSendAndSave2Case;
						break;
					case ButtonType.EmailSave2Lead:
						sTag      = ButtonTag_EmailSave2Lead;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSave2Lead");
						sResource = ButtonRes_EmailSave2Lead;
						sMask     = ButtonMask_EmailSave2Lead;
						break;
					case ButtonType.EmailSendAndSave2Lead:
						sTag      = ButtonTag_EmailSendAndSave2Lead;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSaveAndSend2Lead");
						sResource = ButtonRes_EmailSendAndSave2Lead;
						sMask     = ButtonMask_EmailSendAndSave2Lead;
						break;

					case ButtonType.EmailSaveAndTrack:
						sTag      = ButtonTag_EmailSaveAndTrack;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSaveAndTrack");
						sResource = ButtonRes_EmailSaveAndTrack;
						sMask     = ButtonMask_EmailSaveAndTrack;
						break;
					case ButtonType.EmailSaveTrackByEmail:
						sTag      = ButtonTag_EmailSaveTrackByEmail;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSaveTrackByEmail");
						sResource = ButtonRes_EmailSaveTrackByEmail;
						sMask     = ButtonMask_EmailSaveTrackByEmail;
						break;
					case ButtonType.EmailViewTracking:
						sTag      = ButtonTag_EmailViewTracking;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSaveAndViewTrack");
						sResource = ButtonRes_EmailViewTracking;
						sMask     = ButtonMask_EmailViewTracking;
						break;
					case ButtonType.EmailStopTracking:
						sTag      = ButtonTag_EmailStopTracking;
						sText     = UtilitiesResString.ResString("ButtonName_EmailStopTracking");
						sResource = ButtonRes_EmailStopTracking;
						sMask     = ButtonMask_EmailStopTracking;
						break;

					case ButtonType.EmailSendAndSave:
						sTag      = ButtonTag_EmailSaveAndSend;
						sText     = UtilitiesResString.ResString("ButtonName_EmailSaveAndSend");
						sResource = ButtonRes_EmailSaveAndSend;
						sMask     = ButtonMask_EmailSaveAndSend;
						break;
					case ButtonType.EmailTypeDrop:
						sTag      = ButtonTag_EmailType;
						sText     = UtilitiesResString.ResString("ButtonName_EmailType");
						sResource = ButtonRes_EmailType;
						sMask     = ButtonMask_EmailType;
						break;

					case ButtonType.ContactSave:
						sTag      = ButtonTag_ContactSave;
						sText     = UtilitiesResString.ResString("ButtonName_ContactSave");
						sResource = ButtonRes_ContactSave;
						sMask     = ButtonMask_ContactSave;
						break;

					case ButtonType.ContactSaveFromMail:
						// not a first class member
						sTag      = ButtonTag_ContactSaveFromMail;
						sText     = UtilitiesResString.ResString("ButtonName_ContactSaveFromMail");
						// Shares the ContactSave images; only the tag and the text differ.
						sResource = ButtonRes_ContactSave;
						sMask     = ButtonMask_ContactSave;
						break;
					
					case ButtonType.GetMaxAddress:
						sTag      = ButtonTag_GetMaxAddress;
						sText     = UtilitiesResString.ResString("ButtonName_GetMaxAddress");
						sResource = ButtonRes_GetMaxAddress;
						sMask     = ButtonMask_GetMaxAddress;
						break;

					case ButtonType.ViewContactInValraria:
						sTag      = ButtonTag_ViewContactInMax;
						sText     = UtilitiesResString.ResString("ButtonName_ViewContactInMax");
						sResource = ButtonRes_ViewContactInMax;
						sMask     = ButtonMask_ViewContactInMax;
						break;
					case ButtonType.CSCaseCreate:
						sTag      = ButtonTag_CSCaseCreate;
						sText     = UtilitiesResString.ResString("ButtonName_CSCaseCreate");
						sResource = ButtonRes_CSCaseCreate;
						sMask     = ButtonMask_CSCaseCreate;
						break;
				    case ButtonType.TaskCreate:
						sTag      = ButtonTag_TaskCreate;
						sText     = UtilitiesResString.ResString("ButtonName_TaskCreate");
						sResource = ButtonRes_TaskCreate;
						sMask     = ButtonMask_TaskCreate;
						break;
					case ButtonType.MaxSync:
						sTag      = ButtonTag_MaxSync;
						sText     = UtilitiesResString.ResString("ButtonName_MaxSync");
						sResource = ButtonRes_MaxSync;
						sMask     = ButtonMask_MaxSync;
						break;

					case ButtonType.Options:
						sTag      = ButtonTag_Options;
						sText     = UtilitiesResString.ResString("ButtonName_Options");
						sResource = ButtonRes_Options;
						sMask     = ButtonMask_Options;
						break;

					default:
						return null;
				}

				// make it unique to this inspector window
				if(Inspector != null)
				{
					// Gives item-window buttons their own tag, which RememberButton later extends
					// with "==id".
					sTag += "ForInspector";
				}

				// gotta add in the right alpha order near the valraria buttons
				int nIndex = 0;
				string sAfterStr = "";
				string sAfterTag = "";
				// Office control indexes start at 1, so the loop runs from Count down to 1. Among
				// the other tags it keeps the index of the smallest one that sorts after sTag,
				// ignoring case. Example, all with the ValrariaThin:: prefix: with
				// 1.EmailSaveAsDoc at 1, 6.MaxSync at 2 and 7.ViewOptions at 3, adding
				// 3.TaskCreate first records 3 for 7.ViewOptions, then 2 for 6.MaxSync, so the new
				// button goes before MaxSync.
				for(int i = bar.Controls.Count; i>0; i--)
				{
					if(bar.Controls[i] != null)
					{
						if(bar.Controls[i].Tag.StartsWith("Button_"))
						{
							// I dunno where these are coming from, BUT they are! want to skip them
						}
						else
						{
							// A prefix match also catches a copy whose tag was extended with
							// "==id". Button is reset to null after the delete so the creation
							// branch below still runs.
							if(bar.Controls[i].Tag.StartsWith(sTag))
							{
								// punch out the existing one (for re-adding); means we don't have to
								// have a DeleteButtonByTag thing because won't see it here
								Button = bar.Controls[i] as Microsoft.Office.Core.CommandBarButton;
								Button.Delete(false);
								Button = null;
							}
							else
							{
								// tags come in alpha order, regardless of hide/show and order in GUI config
								sAfterTag = bar.Controls[i].Tag;
								if(string.Compare(sAfterTag, sTag, true) > 0)
								{
									// Replaces the candidate only with a tag nearer to sTag, so
									// the button lands right before its closest successor.
									if(sAfterStr == "" || (string.Compare(sAfterTag, sAfterStr, true) < 0))
									{
										nIndex = i;
										sAfterStr = sAfterTag;
									}
								}
							}
						}
					}
				}

				if(nIndex == 0)
				{
					// no alpha higher in list, just add it at end
					nIndex = bar.Controls.Count + 1;
				}

				// Button is null at this point on every path, since the loop resets it after any
				// delete, so a new control is always added at nIndex.
				if(Button == null)
				{
					// nIndex is the Before position. The last argument makes the control temporary
					// in Office, so it is not saved with the toolbar between sessions.
					Button = (Microsoft.Office.Core.CommandBarButton)bar.Controls.Add(
						Microsoft.Office.Core.MsoControlType.msoControlButton, omissing, omissing, nIndex, true);

					if(sResource.Length == 0)
					{
						Button.Style = Microsoft.Office.Core.MsoButtonStyle.msoButtonCaption;
						Button.Caption = sText;
					}
					else
					{
						Button.Style = Microsoft.Office.Core.MsoButtonStyle.msoButtonIcon;
						stdole.IPictureDisp cur = GetButtonImageFromAxHost(sResource);
						try
						{
							Button.Picture = cur;
							if(sMask.Length > 0)
							{
								cur = GetButtonImageFromAxHost(sMask);
								Button.Mask = cur;
							}
						} catch(System.Exception){
							// If Office rejects the picture or the mask, the button falls back to
							// showing its text.
							Button.Style = Microsoft.Office.Core.MsoButtonStyle.msoButtonCaption;
							Button.Caption = sText;
						}
					}

					// with the event info, we can add and remove event handlers
					try {
					var eventInfo = new System.Runtime.InteropServices.ComAwareEventInfo (
						typeof (Microsoft.Office.Core._CommandBarButtonEvents_Event),
						"Click"
						);
					eventInfo.AddEventHandler (Button, clickHandler);
					} catch(System.NotImplementedException) {
						// Mono lacks ComAwareEventInfo: a plain subscription to the same event.
						Button.Click += clickHandler;
					}

					// The tag is set only after the handler is attached, and RememberButton may
					// then extend it with "==id".
					Button.TooltipText = sText;
					Button.Tag = sTag;

					NewOne = true;
				}

				// Explorer buttons go to m_Button, item-window ones to a new wrapper.
				RememberButton(Inspector, Button);
			}
			catch(System.Exception e)
			{
				// Exceptions are shown to the user rather than thrown, so callers see only the
				// returned button, which may be null.
				UtilitiesShowException.ShowException(e);
			}

			Logger.Leave("AddButton");
			return Button;
		}

		/// <summary>
		/// The resource name must match the embedded resource exactly, including the
		/// "BrivoRia.images." prefix.
		/// </summary>
		private stdole.IPictureDisp GetButtonImageFromAxHost(string ResourceName)
		{
			System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();

			System.IO.Stream stream = a.GetManifestResourceStream(ResourceName);
			string[] names = a.GetManifestResourceNames();
			// The embedded bitmap stream is decoded to an Image and converted to an OLE picture
			// for the command bar.
			return BaseButton.ImageConverter.Convert(System.Drawing.Image.FromStream(stream));
		}

		private void RememberButton(Microsoft.Office.Interop.Outlook.Inspector Inspector, Microsoft.Office.Core.CommandBarButton Button)
		{
			try
			{
				if(Inspector == null)
				{
					// the Does->Valraria and Contacts->Valraria commands go here
					m_Button = Button;
				}
				else // these are "inspector" buttons, like the email open window etc. that track mails sent etc.
				{
					InspectorWrapper wrapper = new InspectorWrapper();		//remembers one button/inspector combo

					// Each new wrapper takes the next number from InspectorWrapper's static
					// counter as its id. Remember returns false, and nothing is stored, when the
					// inspector or the button is null.
					if(!m_Wrappers.ContainsKey(wrapper.m_sId))
					{
						if(wrapper.Remember(Inspector, Button, this))
						{
							// Stored under the same id that Remember appended to the tag, so
							// FindInspectorWrapper can find it from a click.
							m_Wrappers.Add(wrapper.m_sId, wrapper);
						}
					}
				}
			}
			catch(System.Exception e)
			{
				UtilitiesShowException.ShowException(e);
			}
		}
		/// <summary>
		/// Called by a wrapper when its item window closes. The saved entry id comes from the
		/// wrapper found in m_Wrappers, and the MAPI helper checks that the message still exists
		/// before asking.
		/// </summary>
		public void Inspector_Close(InspectorWrapper Wrapper)
		{
			try
			{
				if(m_Wrappers.ContainsKey(Wrapper.m_sId))
				{
					Interop.MaOutlAddinMAPIHelperLib.MAPIHelper mapi = null;
					InspectorWrapper foundWrapper = m_Wrappers[Wrapper.m_sId] as InspectorWrapper;
					// have to see if this message was not sent and if we had saved it and as a draft
					//   if so, ask if they want to keep it

					mapi = UtilitiesGetMAPIHelper.GetMAPIHelper();
					// if was saved and then closed
					//   OR    was saved the sent
					if(
						(foundWrapper != null && 
						foundWrapper.m_EntryIdToMaybeDelete != null && foundWrapper.m_EntryIdToMaybeDelete.Length > 0 &&
						!MessageWasSavedAndSent && mapi.MessageExists(foundWrapper.m_EntryIdToMaybeDelete))
					)
					{
						// Any answer but Yes deletes the saved entry through MAPI and clears the
						// id; Yes leaves the message in place.
						if(System.Windows.Forms.DialogResult.Yes != System.Windows.Forms.MessageBox.Show(UtilitiesResString.ResString("SHOULD_KEEP_MESSAGE"), UtilitiesResString.ResString("VALRARIA_CRM"), System.Windows.Forms.MessageBoxButtons.YesNo))
						{
							// real delete
							mapi.DeleteEntry(foundWrapper.m_EntryIdToMaybeDelete);

							foundWrapper.m_EntryIdToMaybeDelete = null;
						}
					}

					if(
						(foundWrapper != null && 
						foundWrapper.m_EntryIdToMaybeDelete != null && foundWrapper.m_EntryIdToMaybeDelete.Length > 0 &&
						MessageWasSavedAndSent)
					)
					{
						// it's been sent, so keep it
						// but reset this first
						MessageWasSavedAndSent = false;
					}

					// The wrapper is removed whether or not a message was involved, so each
					// window's entry lasts only until the window closes.
					m_Wrappers[Wrapper.m_sId] = null;
					m_Wrappers.Remove(Wrapper.m_sId);
				}
			}
			catch(System.Exception ex)
			{
				UtilitiesShowException.ShowException(ex);
			}
		}
		/// <summary>
		/// Maps a clicked button back to its window's wrapper using the id after the last "==" in
		/// its tag. For example, a tag ending in "ForInspector==7" gives "7". It returns null when
		/// that id is no longer in m_Wrappers, such as after the window has closed.
		/// </summary>
		public InspectorWrapper FindInspectorWrapper(Microsoft.Office.Core.CommandBarButton Ctrl)
		{
			string sTag = Ctrl.Tag;
			int nLast = sTag.LastIndexOf("==");
			// LastIndexOf gives -1 when "==" is absent, and 0 means nothing comes before it; both
			// return null.
			if(nLast <= 0) {
				return null;
			}
			nLast += 2;
			string sID = sTag.Substring(nLast, sTag.Length - nLast);
			if(m_Wrappers.ContainsKey(sID))
			{
				return m_Wrappers[sID] as InspectorWrapper;
			}

			return null;
		}
	}
}
