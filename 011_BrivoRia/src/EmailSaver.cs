/*
 * Saves an Outlook mail item to the server as a document linked to chosen address-book contacts,
 * opportunities, cases or leads. Each Save method follows the same path: check the server
 * interface version, get a MAPI helper, build From, To, CC and BCC strings, optionally filter
 * recipients through the server by email type, pick the HTML or plain body, optionally gather
 * attachments and point image tags at them by content ID, then call SaveEmailAsDocument and set
 * the item's status. The Confirm...Dlg overload chains fill default arguments and end in one
 * method per target kind that shows a modal dialog and copies its choices back through ref
 * parameters. Static string helpers format and split "Name <Address>" strings and semicolon lists
 * that the Save methods pass between these steps. The TalkToServer field is shared by the instance
 * Save methods, while recipient filtering and the lead search create their own TalkToServer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using System.Xml;
using Interop.MaOutlAddinMAPIHelperLib;

namespace BrivoRia
{
    /// <summary>
    /// Instance methods need the TalkToServer held in the field below, while the dialog, attachment
    /// and string helpers are static and work without an instance. Every instance Save method
    /// returns false early if the server interface version check fails, so no dialog or server
    /// write happens against a mismatched server.
    /// </summary>
    public class EmailSaver
    {
        /// <summary>
        /// Created once per EmailSaver and reused for the version check, client searches, the save
        /// call and DiagnoseFailedCall in the instance Save methods. Recipient filtering and the
        /// lead search build their own TalkToServer instead of using this one.
        /// </summary>
        private TalkToServer m_TalkToServer;

        /// <summary>
        /// constructor for EmailSaver
        /// </summary>
        public EmailSaver()
        {
            m_TalkToServer = new TalkToServer();
        }

        /// <summary>
        /// This is the version of EmailSaver.ConfirmSaveEmailDlg with one less parameter that includes hasMultipleSelections
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="names"></param>
        /// <param name="them"></param>
        /// <param name="FirstNameInTheList"></param>
        /// <param name="Title"></param>
        /// <param name="groupTitle"></param>
        /// <param name="includeAttachemnt"></param>
        /// <returns></returns>
        public static bool ConfirmSaveEmailDlg(NameSpace Session, System.Collections.ArrayList emails,
            System.Collections.ArrayList names, ref System.Collections.ArrayList them,
            ref string FirstNameInTheList, string Title, string groupTitle, ref Boolean includeAttachemnt)
        {
            // Forwards with hasMultipleSelections false, so callers of this overload always get
            // the single-selection form of the dialog.
            bool hasMultipleSelections = false;
            return ConfirmSaveEmailDlg(Session, emails, names, ref them, ref FirstNameInTheList,
                Title, groupTitle, ref includeAttachemnt, hasMultipleSelections);
        }

        /// <summary>
        /// Display the "important" or "intermediate" version of ConfirmSaveEmailDlg, whichever is appropriate.
        /// This is the one called for just emails, not opps, cases or leads.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="names"></param>
        /// <param name="them"></param>
        /// <param name="FirstNameInTheList"></param>
        /// <param name="Title"></param>
        /// <param name="groupTitle"></param>
        /// <param name="includeAttachemnt"></param>
        /// <param name="hasMultipleSelections"></param>
        /// <returns>whether the person clicked OK or cancelled out</returns>
        public static bool ConfirmSaveEmailDlg(NameSpace Session, System.Collections.ArrayList emails,
            System.Collections.ArrayList names, ref System.Collections.ArrayList them,
            ref string FirstNameInTheList, string Title, string groupTitle, ref Boolean includeAttachemnt,
            bool hasMultipleSelections)
        {
            // These locals exist only to fill the ref parameters of the longer overload. Whatever
            // the dialog writes back to owner, category, read access, name and description is
            // dropped when this method returns, and the dialog is told there is no regular
            // attachment.
            string selectedOwner = "";
            string selectedCatgory = "";
            string selectedReadAccess ="";
            string strName = "";
            string strDescription = "";
            bool hasRegularAttachment = false;

            return ConfirmSaveEmailDlg(Session, emails, names, ref them, ref FirstNameInTheList,
                Title, groupTitle, hasRegularAttachment, ref includeAttachemnt, ref selectedOwner, 
                ref selectedCatgory, ref selectedReadAccess, ref strName, ref strDescription, hasMultipleSelections);
        }

        /// <summary>
        /// Display the "important" or "intermediate" version of ConfirmSaveEmailDlg, whichever is appropriate.
        /// This is the one called for just emails, not opps, cases or leads.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="names"></param>
        /// <param name="them"></param>
        /// <param name="FirstNameInTheList"></param>
        /// <param name="Title"></param>
        /// <param name="groupTitle"></param>
        /// <param name="includeAttachemnt"></param>
        /// <param name="hasMultipleSelections"></param>
        /// <returns>whether the person clicked OK or cancelled out</returns>
        public static bool ConfirmSaveEmailDlg(NameSpace Session, System.Collections.ArrayList emails,
            System.Collections.ArrayList names, ref System.Collections.ArrayList them,
            ref string FirstNameInTheList, string Title, string groupTitle, bool hasRegularAttachment, ref Boolean includeAttachemnt,
             ref string selectedOwner, ref string selectedCatgory, ref string selectedReadAccess, bool hasMultipleSelections)
        {
            // Name and description start empty, so the dialog gets no preset document name, and
            // any name or description the user enters is lost when this overload returns. Owner,
            // category and read access still flow back to the caller.
            string strName="";
            string strDescription="";

            return ConfirmSaveEmailDlg(Session, emails, names, ref them, ref FirstNameInTheList,
                Title, groupTitle, hasRegularAttachment, ref includeAttachemnt, ref selectedOwner, ref selectedCatgory , 
                ref selectedReadAccess, ref strName, ref strDescription, hasMultipleSelections);
        }

        /// <summary>
        /// Display the "important" or "intermediate" version of ConfirmSaveEmailDlg, whichever is appropriate.
        /// This is the one called for just emails, not opps, cases or leads.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="names"></param>
        /// <param name="them"></param>
        /// <param name="FirstNameInTheList"></param>
        /// <param name="Title"></param>
        /// <param name="groupTitle"></param>
        /// <param name="includeAttachemnt"></param>
        /// <returns>whether the person clicked OK or cancelled out</returns>
        public static bool ConfirmSaveEmailDlg(NameSpace Session, System.Collections.ArrayList emails,
            System.Collections.ArrayList names, ref System.Collections.ArrayList them,
            ref string FirstNameInTheList, string Title, string groupTitle, bool hasRegularAttachment, ref Boolean includeRegularAttachemnt,
            ref string selectedOwner, ref string selectedCatgory, ref string selectedReadAccess, ref string strName, ref string strDescription)
        {
            // For callers that want name and description back but have a single email selected; it
            // chooses the single-selection form and changes nothing else.
            bool hasMultipleSelections = false;

            return ConfirmSaveEmailDlg(Session, emails, names, ref them, ref FirstNameInTheList,
                Title, groupTitle, hasRegularAttachment, ref includeRegularAttachemnt, ref selectedOwner, 
                ref selectedCatgory, ref selectedReadAccess, ref strName, ref strDescription, hasMultipleSelections);
        }

        /// <summary>
        /// Display the "important" or "intermediate" version of ConfirmSaveEmailDlg, whichever is appropriate.
        /// This is the one called for just emails, not opps, cases or leads.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="names"></param>
        /// <param name="them"></param>
        /// <param name="FirstNameInTheList"></param>
        /// <param name="Title"></param>
        /// <param name="groupTitle"></param>
        /// <param name="includeAttachemnt"></param>
        /// <param name="hasMultipleSelections"></param>
        /// <returns>whether the person clicked OK or cancelled out</returns>
        public static bool ConfirmSaveEmailDlg(NameSpace Session, System.Collections.ArrayList emails,
            System.Collections.ArrayList names, ref System.Collections.ArrayList them,
            ref string FirstNameInTheList, string Title, string groupTitle, bool hasRegularAttachment, ref Boolean includeRegularAttachemnt,
            ref string selectedOwner, ref string selectedCatgory, ref string selectedReadAccess, ref string strName, ref string strDescription,
            bool hasMultipleSelections)
        {
            // Use the new save email dialog to ask the used what to save
            SaveEmailDlg dlg = new SaveEmailDlg(Session, emails, names, hasRegularAttachment, strName, hasMultipleSelections);
            // The caption always comes from Title, but the group title is replaced only when a
            // non-empty value is given, so null or "" keeps the dialog's own default.
            dlg.Text = Title;
            if (groupTitle != null && groupTitle.Length > 0)
                dlg.GroupTitle = groupTitle;
            // Cleared before the dialog opens, so on Cancel, or when every entry is disabled, the
            // caller gets an empty first name rather than a value left from an earlier call.
            FirstNameInTheList = "";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // them is cleared only on OK. On Cancel it keeps whatever the caller passed in,
                // which is why callers that treat Cancel as "nothing chosen" empty the list
                // themselves after a false return.
                them.Clear();
                // Only entries still enabled when the dialog closes are returned, in dialog order,
                // and the first of them supplies FirstNameInTheList. Example: entries A disabled,
                // B and C enabled give them = [B, C] and the display name with parent of B.
                foreach (SaveEmailDlg.MaxABEntry entry in dlg.ValrariaContacts)
                {
                    if (entry.Enabled)
                    {
                        them.Add(entry.Contact);
                        if (String.IsNullOrEmpty(FirstNameInTheList))
                            FirstNameInTheList = entry.Contact.DisplayNameWithParent();
                    }
                }
                // The remaining choices are copied out only on OK, so on Cancel every ref
                // parameter keeps its incoming value. The attachment flag from the dialog decides
                // later whether all attachments are read or only embedded images.
                includeRegularAttachemnt = dlg.includAttach;
                strName = dlg.EmailSubject;
                strDescription = dlg.Description;
                selectedOwner = dlg.SelectedOwner;
                selectedCatgory = dlg.SelectedCategory;
                selectedReadAccess = dlg.SelectedReadAccess;
            }
            // Compares the dialog's DialogResult after ShowDialog, so the return value always
            // agrees with the branch taken above: true only when the copy-out ran.
            return dlg.DialogResult == DialogResult.OK;
        }

        /// <summary>
        /// Convert an Outlook Recipient object to a string that we can log.
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        private string RecipientToString(Recipient r)
        {
            // Produces the same "Name <Address>" shape MakeNameAddress uses. Example: Name "N" and
            // Address "A" give "N <A>"; nothing is trimmed or escaped.
            return r.Name + " <" + r.Address + ">";
        }

        /// <summary>
        /// Adds all attachments for an email to the MAPI helper object.
        /// Makes sure the attachments are flagged as embedded or not.
        /// </summary>
        public static void AddAllAttachments(MAPIHelper mh, string MailEntryId, ref System.Collections.ArrayList attachmentList)
        {
            // numAttach is filled by GetAttachmentStart and bounds the loop; GetAttachment then
            // fills path, file name and CID for attachment i of the enumeration that call opened.
            int numAttach;
            string path = null, fileName = null, cid = null;
            // Any exception from the helper or from file I/O is shown to the user and ends the
            // loop. Attachments read before the failure stay in attachmentList, so the caller may
            // go on and save with a partial list.
            try
            {
                mh.GetAttachmentStart(MailEntryId, out numAttach);
                for (int i = 0; i < numAttach; i++)
                {
                    // path must name a file that already exists, since it is opened with
                    // FileMode.Open; its bytes become the attachment data while fileName and cid
                    // come straight from the helper.
                    mh.GetAttachment(i, ref path, ref fileName, ref cid);
                    Attachment attachment = new Attachment();
                    // The file is read into one buffer sized by the stream length, and DataSize is
                    // that length cast to Int32. The using block closes the file before the
                    // attachment is added to the list.
                    using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open))
                    {
                        // The CID is stored as the helper returned it; LinkAttachmentCIDs may
                        // later rewrite it when an image tag in the body matches this attachment.
                        attachment.CID = cid;
                        attachment.DisplayName = fileName;
                        attachment.Data = new byte[fs.Length];
                        attachment.DataSize = (Int32)fs.Length;
                        fs.Read(attachment.Data, 0, (Int32)fs.Length);
                    }
                    // Appended, not replaced, so a caller that passes a list with items keeps
                    // them; the Save methods always pass a fresh list.
                    attachmentList.Add(attachment);
                }
                // Closes the enumeration opened by GetAttachmentStart; every GetAttachment call in
                // this method sits between the two.
                mh.GetAttachmentStop();
            }
            catch (System.Exception e)
            {
                UtilitiesShowException.ShowException(e);
            }
        }

        /// <summary>
        /// adds only embedded attachments for an email to the MAPI helper
        /// </summary>
        /// <param name="item"></param>
        /// <param name="mh"></param>
        /// <param name="MailEntryId"></param>
        /// <param name="attachmentList"></param>
        public static void AddEmbeddedAttachments(_MailItem item, MAPIHelper mh, string MailEntryId, ref System.Collections.ArrayList attachmentList)
        {
            // Same enumeration and file reading as AddAllAttachments, with a filter so only
            // attachments judged embedded are loaded.
            int numAttach;
            string path = null, fileName = null, cid = null;
            try
            {
                mh.GetAttachmentStart(MailEntryId, out numAttach);
                for (int i = 0; i < numAttach; i++)
                {
                    mh.GetAttachment(i, ref path, ref fileName, ref cid);
                    // IsEmbeddedAttachment decides from the Outlook item's bodies and the helper's
                    // file name and CID. Skipped attachments are never opened, but i still
                    // advances, so helper indices stay aligned with the enumeration.
                    if (IsEmbeddedAttachment(item, fileName, cid))
                    {
                        Attachment attachment = new Attachment();
                        using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open))
                        {
                            attachment.CID = cid;
                            attachment.DisplayName = fileName;
                            attachment.Data = new byte[fs.Length];
                            attachment.DataSize = (Int32)fs.Length;
                            fs.Read(attachment.Data, 0, (Int32)fs.Length);
                        }
                        // Only embedded attachments reach the list, so a later LinkAttachmentCIDs
                        // can match image tags only against these.
                        attachmentList.Add(attachment);
                    }
                }
                mh.GetAttachmentStop();
            }
            catch (System.Exception e)
            {
                // Errors end the loop and are shown to the user; attachments already added stay in
                // the list.
                UtilitiesShowException.ShowException(e);
            }
        }

        /// <summary>
        /// If a string is an HTML tag, it splits it up into its constituent parts for easier parsing.
        /// So, <img width="20" src="blah.jpg" /> becomes
        /// {"img", "width=\"20\"", "src=\"blah.jpg\"", "/"}
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private static List<string> GetHTMLTagParts(string tag)
        {
            // Parts are built character by character in s and flushed into parts at unquoted
            // whitespace.
            List<string> parts = new List<string>();
            // Starting at 1 and stopping before the last index skips the opening '<' and the
            // closing '>'. A tag shorter than three characters yields an empty list.
            int i = 1;
            int end = tag.Length - 1;
            bool inSingle = false;
            bool inDouble = false;
            bool inPart = false;
            string s = "";
            for (; i < end; i++)
            {
                char c = tag[i];
                // Whitespace outside quotes ends the current part, so attributes separate, while
                // whitespace inside single or double quotes stays part of the value.
                if ((c == ' ' || c == '\t' || c == '\r' || c == '\n') && !inSingle && !inDouble)
                {
                    if (inPart)
                    {
                        // Whitespace next to '=' is kept, so spaced attributes stay whole. tag[i +
                        // 1] is in range because i is below Length - 1. Example: <img a = "x">
                        // gives the parts "img" and "a = \"x\"".
                        if (tag[i - 1] == '=' || tag[i + 1] == '=')
                        {
                            s += c;
                            continue;
                        }
                        parts.Add(s);
                        s = "";
                        inPart = false;
                    }
                    // Runs of whitespace between parts are skipped without creating empty parts,
                    // since a part is only added while inPart is set.
                    continue;
                }
                if (!inPart)
                    inPart = true;
                s += c;
                // Quote state toggles after the quote is appended, so quotes stay inside the part
                // and LinkImageTag strips them later.
                if (c == '\'')
                    inSingle = !inSingle;
                else if (c == '"')
                    inDouble = !inDouble;
            }
            // The last part has no whitespace after it to close it, so it is added here. Example:
            // <img src='a.gif'> gives "img" and "src='a.gif'".
            if (inPart)
                parts.Add(s);
            return parts;
        }

        /// <summary>
        /// Links an image tag to the corresponding attachment according to the source
        /// and alt values of the attachment
        /// </summary>
        /// <param name="imageTag"></param>
        /// <param name="attachmentList"></param>
        private static string LinkImageTag(string imageTag, ref System.Collections.ArrayList attachmentList)
        {
            // The tag is returned unchanged when it has no src, already uses a cid: source, or
            // matches no attachment.
            string ret = imageTag;
            List<string> parts = GetHTMLTagParts(imageTag);
            string srcAttr = "";
            string srcString = "";
            string altString = "";
            foreach (string part in parts)
            {
                // Only parts containing '=' are treated as attributes; the tag name and a lone "/"
                // are skipped.
                int idx = part.IndexOf('=');
                if (idx != -1)
                {
                    // Names and values are lowercased, so matching is case-insensitive, but
                    // srcAttr keeps the original part text so Replace can find it in imageTag.
                    string name = part.Substring(0, idx).Trim().ToLowerInvariant();
                    string val = part.Substring(idx + 1).Trim().ToLowerInvariant();
                    // One level of matching outer quotes is removed. Example: the part
                    // SRC="Pic.JPG" gives name "src" and value "pic.jpg". A value with mismatched
                    // quotes is kept with its quotes.
                    if (val.Length > 1 && ((val.StartsWith("\"") && val.EndsWith("\"")) || (val.StartsWith("'") && val.EndsWith("'"))))
                        val = val.Substring(1, val.Length - 2).Trim();
                    if (name == "src")
                    {
                        srcAttr = part;
                        srcString = val;
                    }
                    else if (name == "alt")
                    {
                        altString = val;
                    }
                }
            }
            // A src already starting with cid: needs no rewrite, and a tag without src has no
            // attribute to replace.
            if (srcAttr.Length <= 0 || srcString.StartsWith("cid:"))
                return ret;
            foreach (Attachment attachment in attachmentList)
            {
                // An attachment matches when alt is "cid:" plus its CID, or when src is the text
                // \htmlbase followed by a space and its display name, all compared lowercased.
                string cid = attachment.CID.ToLower().Trim();
                if (altString == "cid:" + cid || srcString == "\\htmlbase " + attachment.DisplayName.ToLowerInvariant())
                {
                    // The CID is lowercased and '@' and '.' become '_', and the attachment's CID
                    // is overwritten, so the tag and the stored attachment carry the same value.
                    // Example: "Img1.png@01AB" becomes "img1_png_01ab".
                    cid = cid.Replace("@", "_");
                    cid = cid.Replace(".", "_");
                    attachment.CID = cid;
                    // Only the first matching attachment is used. The original src attribute text
                    // is replaced with src="cid:..." in double quotes, wherever that text occurs
                    // in the tag.
                    ret = imageTag.Replace(srcAttr, "src=\"cid:" + cid + "\"");
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Links an email body with the given attachments. This "parses" Body in a pretty
        /// stupid way, since it's all based on similarity between attributes and the content
        /// of the attachment.
        /// </summary>
        /// <param name="Body"></param>
        /// <param name="attachmentList"></param>
        public static void LinkAttachmentCIDs(ref string Body, ref System.Collections.ArrayList attachmentList)
        {
            // go region by region and see if it's an "embedded" image tag,
            // try to match it up with an attachemnt
            StringBuilder sb = new StringBuilder();
            // pos marks the first character of Body not yet copied to sb; each pass copies the
            // text before the next image tag, then the possibly rewritten tag.
            int pos = 0;
            int len = Body.Length;
            while (pos < len)
            {
                // Image tags are found case-insensitively; text outside them is copied unchanged.
                int start = Body.IndexOf("<img", pos, StringComparison.InvariantCultureIgnoreCase);
                if (start == -1)
                {
                    sb.Append(Body.Substring(pos));
                    pos = len;
                }
                else
                {
                    int end = Body.IndexOf(">", start, StringComparison.InvariantCultureIgnoreCase);
                    // With no closing '>', the rest of Body from pos is copied as it is and the
                    // loop ends.
                    if (end == -1)
                    {
                        sb.Append(Body.Substring(pos));
                        pos = len;
                    }
                    else
                    {
                        // The text between the previous tag and this one goes out untouched before
                        // the tag itself.
                        sb.Append(Body.Substring(pos, start - pos));
                        // The tag runs from "<img" through the first '>' after it, inclusive. pos
                        // then moves past it, so each tag is handled once.
                        string tag = Body.Substring(start, (end - start) + 1);
                        pos = end + 1;
                        // CRLF inside the returned tag becomes a space; this applies to unmatched
                        // tags too, since LinkImageTag returns them as given.
                        tag = LinkImageTag(tag, ref attachmentList).Replace("\r\n", " ");
                        sb.Append(tag);
                    }
                }
            }
            // Body is always replaced, even when nothing matched. LinkImageTag may also have
            // changed the CIDs of matched attachments in the list, so the body and list must be
            // sent together.
            Body = sb.ToString();
        }

        /// <summary>
        /// Strips out the UglyName following the naming convention of FirstName (Org) LastName into
        /// an address in the proper FirstName LastName <SMTP> format and prepends the Address to
        /// the end in a comma delimited form.  If Address is empty, then JUST the properly formed
        /// name is returned.
        /// </summary>
        /// <param name="UglyName"></param>
        /// <param name="Address"></param>
        /// <returns></returns>
        public static string MakeNameAddress(string UglyName, string Address)
        {
            // null inputs are treated as empty strings, so the result is never null.
            string ret = "";
            if (Address == null) Address = "";
            if (UglyName == null) UglyName = "";
            // Only the first '(' and the last ')' are used, so everything between them, including
            // several groups, is removed.
            int start = UglyName.IndexOf('(');
            if (start >= 0)
            {
                int end = UglyName.LastIndexOf(')');
                // A missing ')' makes end -1, and the code then removes from '(' to the end.
                // Example: "A (Org" becomes "A ".
                if (end <= 0)
                    end = UglyName.Length - 1;
                // The removal length counts both brackets. Example: "A (Org) B" has start 2 and
                // end 6, so 5 characters go and "A  B" remains with the double space kept.
                UglyName = UglyName.Remove(start, (end - start) + 1);
            }
            // Without an address the cleaned name alone is returned; no trimming happens, so an
            // all-blank name with no address gives a non-empty blank string.
            if (Address.Length > 0)
                ret = UglyName + " <" + Address + ">";
            else
                ret = UglyName;
            return ret;
        }

        /// <summary>
        /// Split "Name <Address>" into its component parts Name and Address.
        /// </summary>
        /// <param name="NameAddress"></param>
        /// <param name="Name"></param>
        /// <param name="Address"></param>
        public static void ParseNameAddress(string NameAddress, ref string Name, ref string Address)
        {
            // Uses the first '<' and the first '>'; for a semicolon list this picks the first
            // entry that has brackets.
            int start = NameAddress.IndexOf('<');
            int end = NameAddress.IndexOf('>');
            if (start >= 0 && end >= 0 && start < end)
            {
                // Name keeps any trailing space before '<'. Example: "N <A>" gives Name "N " and
                // Address "A".
                Name = NameAddress.Substring(0, start);
                Address = NameAddress.Substring(start + 1, end - start - 1);
            }
            else
            {
                // Without a well-formed pair the whole string is taken as the address and Name is
                // empty. An empty input gives an empty Address, which ParseNameAddressList skips.
                Name = "";
                Address = NameAddress;
            }
        }

        /// <summary>
        /// Separates a semicolon-delimited list of names and addresses into an arraylist of names and an arraylist of addresses.
        /// </summary>
        /// <param name="NameAddressList"></param>
        /// <param name="names"></param>
        /// <param name="emails"></param>
        public static void ParseNameAddressList(string NameAddressList, ref System.Collections.ArrayList names, ref System.Collections.ArrayList emails)
        {
            // Split keeps empty segments, such as one from a trailing ';'; those yield empty
            // addresses and are dropped below.
            char[] deli = { ';' };
            string[] thisList = NameAddressList.Split(deli);
            for (int i = 0; i < thisList.Length; i++)
            {
                string thisName = "";
                string thisAddress = "";
                ParseNameAddress(thisList[i], ref thisName, ref thisAddress);
                // Names and addresses are appended together, so index i in one list matches index
                // i in the other. SaveEmailAsDoc relies on that pairing when it tracks one address
                // at a time. The lists are appended to, not cleared, so the To, CC and BCC calls
                // build one combined list.
                if (thisAddress.Length > 0)
                {
                    names.Add(thisName);
                    emails.Add(thisAddress.Trim());		// do the trim just in case
                }
            }
        }

        /// <summary>
        /// determine if there are attachments in an Outlook item, and whether those attachments are embedded
        /// </summary>
        /// <param name="item"></param>
        /// <param name="hasRegularAttachment"></param>
        /// <param name="hasEmbeddedAttachment"></param>
        /// <returns></returns>
        private static int DetectAttachemntType(_MailItem item, ref bool hasRegularAttachment, ref bool hasEmbeddedAttachment)
        {
            // Returns the attachment count and only ever sets the flags to true, so callers start
            // both at false. A mail with inline images and ordinary files can set both.
            Microsoft.Office.Interop.Outlook.Attachments att = item.Attachments;
            int attNum = att.Count;
            int attCntr = 0;
            foreach (Microsoft.Office.Interop.Outlook.Attachment attachment in att)
            {
                // An attachment whose file name appears in the HTML body counts as embedded,
                // unless the name also appears in the plain body, in which case it counts as
                // regular.
                if (item.HTMLBody.Contains(attachment.FileName))//for embedded images
                {
                    if (item.Body.Contains(attachment.FileName))
                    {
                        hasRegularAttachment = true;
                    }
                    else
                    {
                        hasEmbeddedAttachment = true;
                    }                    
                }
                else
                {
                    // When the file name is not in the HTML body, the property read here, which
                    // the code treats as the content ID, decides. A missing, non-string or empty
                    // value means a regular attachment.
                    object oCID = attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E");
                    if (oCID != null && (oCID is string))
                    {
                        string strCID = oCID as string;
                        if (strCID.Length > 0)
                        {
                            // A separate helper enumeration is opened for each such attachment,
                            // and attCntr, the foreach position, is used as the helper's
                            // attachment index, so the two orders have to agree.
                            MAPIHelper mh = UtilitiesGetMAPIHelper.GetMAPIHelper();
                            string path = null, fileName = null, cid = null;
                            int styCounter;
                            mh.GetAttachmentStart(item.EntryID, out styCounter);
                            mh.GetAttachment(attCntr, ref path, ref fileName, ref cid);
                            // The helper's CID makes the attachment embedded only when the HTML
                            // body references it as "cid:" plus that value.
                            if (cid != null && cid.Length > 0 && item.HTMLBody.Contains("cid:" + cid))//embedded image in Exchange
                            {
                                hasEmbeddedAttachment = true;
                            }
                            else
                            {
                                hasRegularAttachment = true;
                            }
                            mh.GetAttachmentStop();
                        }
                        else // normal attachment
                        {
                            hasRegularAttachment = true;
                        }
                    }
                    else // normal attachment
                    {
                        hasRegularAttachment = true;
                    }
                }
                
                // attCntr advances after every attachment, whichever branch ran, so it always
                // equals the position in the Outlook collection.
                attCntr++;
            }

            return attNum;
        }

        /// <summary>
        /// determine if an attachment is an embedded one
        /// </summary>
        /// <param name="item"></param>
        /// <param name="fileName"></param>
        /// <param name="CID"></param>
        /// <returns></returns>
        private static bool IsEmbeddedAttachment(_MailItem item, string fileName, string CID)
        {
            // Applies the same rules as DetectAttachemntType to one attachment: a name found in
            // the HTML body but not the plain body is embedded, a name found in both is not.
            if (item.HTMLBody.Contains(fileName))//for embedded images
            {
                if (item.Body.Contains(fileName))
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
            else
            {
                // Otherwise only a non-empty CID that the HTML body references as "cid:" plus the
                // CID makes it embedded.
                if (CID != null && CID.Length > 0 && item.HTMLBody.Contains("cid:" + CID))//embedded image in Exchange
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Calls TalkToServer.RelateDocumentWith to write the details of the given email to the server.
        /// Applies to AddressBook Entries.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="item"></param>
        /// <param name="toSender"></param>
        /// <param name="WriteNote"></param>
        /// <param name="bTrackIt"></param>
        /// <param name="DoTrackByEmail"></param>
        /// <param name="ContactCreated"></param>
        /// <param name="DialogShown"></param>
        /// <returns>True Indicates Operation Success, False indicates failure</returns>
        public bool SaveEmailAsDoc(NameSpace Session, _MailItem item, bool toSender, bool WriteNote, bool bTrackIt, bool DoTrackByEmail, ref bool ContactCreated, ref bool DialogShown,
            int emailType, string emailTypeName, ref bool invalidatedEmail)
        {
            // Builds the address strings, body and attachment list, then saves either through the
            // confirm dialog or through an address search, depending on the confirm option.
            string from = "", to = "", cc = "", bcc = "";
            string senderName = "", senderAddress = "";
            string subject = "";
            string body = "";
            bool isHtml = false;
            bool retVal = false;

            MAPIHelper mh = null;

            bool sending_emails_excludes_attachments = Options.m_bIncludeAttachment;
            bool _bConfirmEmail = Options.m_bConfirmEmail;

            // verify that the server interface is the right version
            if (!m_TalkToServer.ValidateInterfaceVersion())
                return false;

            // DialogShown is cleared only after the version check, so an early false from that
            // check leaves the caller's value untouched.
            DialogShown = false;
            // The options are copied into locals so the dialog can change the attachment choice
            // for this call through its ref parameter without touching the shared setting. When
            // the local is true, every attachment is read and sent.
            sending_emails_excludes_attachments = Options.m_bIncludeAttachment;
            _bConfirmEmail = Options.m_bConfirmEmail;

            // Create the MAPI Helper
            mh = UtilitiesGetMAPIHelper.GetMAPIHelper();
            // Without a MAPI helper no body or attachments can be read, so false is returned
            // before the item is touched.
            if (mh == null)
                return false;

            // Cleared here; nothing below sets it to true.
            ContactCreated = false;

            // Validate arguments
            if (item.Saved == false)
                item.Save();

            // The item has been saved first so it has an EntryID for the helper calls below.
            // GetRecipients builds semicolon lists of "name <address>" or bare addresses from
            // Outlook's recipients.
            GetRecipients(item, out to, out cc, out bcc);

            // SenderName may be null; MakeNameAddress treats null as empty.
            senderName = item.SenderName;
          
            // Exchange senders are resolved to their primary SMTP address; other senders use
            // SenderEmailAddress.
            senderAddress = getSenderEmailAddress(item);
            from = MakeNameAddress(senderName, senderAddress);

            // Fixes the bug where if the from value is empty, we write the account into the doc with no From email.
            // Sometimes the senderName will be null, so we fall back to item.SendUsingAccount.
            if (from.Length == 0)
            {
                // The sending account is used only when both sender name and address were empty.
                // If its user name equals its SMTP address, the bare address is used instead of
                // repeating it inside angle brackets.
                if (item.SendUsingAccount != null)
                {
                    senderName = item.SendUsingAccount.UserName;
                    senderAddress = item.SendUsingAccount.SmtpAddress;

                    if (senderName != senderAddress)
                    {
                        from = MakeNameAddress(senderName, senderAddress);
                    }
                    else
                    {
                        from = item.SendUsingAccount.SmtpAddress;
                    }
                    
                }
            }


            // Fill out whatever missing addresses there are. 
            if (to == null || to.Trim().Length == 0)
            {
                // For some (probably malicious) reason, some junk email isn't really
                // being sent to anyone specific, so we lok at the primary recipients.

                foreach (Recipient r in item.Recipients)
                {
                    // Only reached when GetRecipients produced no To entries; recipients of every
                    // type are then listed by address, or by name when the address is null.
                    to += ((r.Address == null) ? r.Name : r.Address) + ";";
                }
            }
            // Drops the trailing ';' the loop leaves; a To string that already had none is
            // unchanged.
            to = to.TrimEnd((";").ToCharArray());

            // When saving against recipients, an empty From falls back to the current user.
            // senderName and senderAddress are then overwritten with the first bracketed entry of
            // the To string, and the contact-creation branch later uses them.
            if (!toSender)
            {
                if (from.Length == 0)
                {
                    senderName = Session.CurrentUser.Name;
                    // Exchange users get their primary SMTP address; other address types pass
                    // through unchanged.
                    senderAddress = GetSenderSMTPAddress(Session, Session.CurrentUser.Address);
                    from = MakeNameAddress(senderName, senderAddress);
                }
                ParseNameAddress(to, ref senderName, ref senderAddress);
            }

            // Stops when there is nothing to save against: no sender when saving to the sender, or
            // no To, CC or BCC at all otherwise. The user is told and false is returned.
            if ((toSender == true && from.Length == 0) ||
                (toSender == false && to.Length == 0 && cc.Length == 0 &&
                           bcc.Length == 0))
            {
                MessageBox.Show(UtilitiesResString.ResString("NO_ADDRESSES"),
                    UtilitiesResString.ResString("Valraria"));
                return false;
            }

            // If thay have chosen to exclude the addresses, then isntead of showing
            // those addresses in the dialog, we show the remaining addresses.
            {
                // A non-zero emailType asks the server which addresses are permitted. If that
                // request fails the lists stay unfiltered and the save goes on.
                if (emailType != 0)
                {                    
                    TalkToServer ts = new TalkToServer();
                    string validEmailXml = "";
                    // Uses a new TalkToServer, so any failure state from this request is kept
                    // apart from the one used for saving.
                    bool retValue = ts.GetValidEmailXml(ref validEmailXml, to, cc, bcc, emailType);
                    if (retValue)
                    {
                        // Replaces to, cc and bcc with the server's lists. When some but not all
                        // addresses were dropped, the user is warned and invalidatedEmail is set.
                        ConvertXmlToString(validEmailXml, ref to, ref cc, ref bcc, emailTypeName, ref invalidatedEmail);
                        // The emptiness test is repeated because filtering may have removed every
                        // address; then invalidatedEmail is set and false returned.
                        if ((toSender == true && from.Length == 0) ||
                            (toSender == false && to.Length == 0 && cc.Length == 0 && bcc.Length == 0))
                        {
                            MessageBox.Show(string.Format(UtilitiesResString.ResString("NO_PERMITTED_ADDRESSES"), Utilities.EncodeDisplayString(emailTypeName)));
                            invalidatedEmail = true;
                            return false;
                        }
                        // The filtered lists are written back to the Outlook item itself, not only
                        // to the locals, so the stored item matches what is saved.
                        item.To = to;
                        item.CC = cc;
                        item.BCC = bcc;

                        item.Recipients.ResolveAll();       // this is necessary to get the Recipient objects to refresh
                    }
                }
            }


            // A null, empty or whitespace-only subject becomes empty; any other subject is kept as
            // is, including surrounding spaces. Example: "   " becomes "", while " Re: x " stays
            // unchanged.
            if (String.IsNullOrEmpty(item.Subject))
                subject = "";
            else if (item.Subject.Length > 0 && String.IsNullOrEmpty(item.Subject.Trim()))
                subject = "";
            else
                subject = item.Subject;

            // See if they sent it in HTML. If they sent it in HTML we want to pass it over as is...
            body = mh.GetBody(item.EntryID, out isHtml);

            // The helper decides isHtml. Its body is then replaced by Outlook's HTMLBody or Body
            // of the same kind when that property is not null, and kept otherwise.
            if (isHtml == true && item.HTMLBody != null)
                body = item.HTMLBody;
            else if (isHtml == false && item.Body != null)
                body = item.Body;

            DateTime sentOn = item.SentOn;
            DateTime receivedTime;
            // When ReceivedTime equals the fixed date parsed here, SentOn is used as the document
            // time instead. The parse uses the invariant culture, so the result does not depend on
            // regional settings.
            if (item.ReceivedTime == DateTime.ParseExact("01/01/4501", "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture))
                receivedTime = item.SentOn;
            else
                receivedTime = item.ReceivedTime;
            
            // Reports whether the confirm path will be taken; it is set before any dialog appears,
            // so it is true even if the user later cancels.
            DialogShown = _bConfirmEmail;

            #region first dialog
            System.Collections.ArrayList selectedAB = new System.Collections.ArrayList();
            System.Collections.ArrayList emailsName = new System.Collections.ArrayList();
            System.Collections.ArrayList emails = new System.Collections.ArrayList();
            string contactName = "";
            string contactEmail = "";
            string firstNameInTheList = "";
            // The candidate list is the sender alone when saving to the sender, or every To, CC
            // and BCC entry in that order, with names and addresses at matching indices.
            if (toSender)
            {
                ParseNameAddress(from, ref contactName, ref contactEmail);
                emails.Add(contactEmail);
                emailsName.Add(contactName);
            }
            else
            {
                ParseNameAddressList(to, ref emailsName, ref emails);
                ParseNameAddressList(cc, ref emailsName, ref emails);
                ParseNameAddressList(bcc, ref emailsName, ref emails);
            }
            #endregion

            // Wraps the item and the helper; its EmailStatus is set only after a successful save.
            EmailItemInstance emailSaved = new EmailItemInstance(item, mh);

            string strName = "";
            string strDescription = "";
            string selectedOwner = "";
            string selectedCategory = "";
            string selectedReadAccess = "";
            // strName is the document name offered in the dialog and follows the same
            // blank-subject rule as subject; the dialog may change it.
            if (String.IsNullOrEmpty(item.Subject))
                strName = "";
            else if (item.Subject.Length > 0 && String.IsNullOrEmpty(item.Subject.Trim()))
                strName = "";
            else
                strName = item.Subject;
            
            // With confirmation on, the user picks contacts in a dialog; otherwise contacts are
            // found by searching the server for the collected addresses.
            if (_bConfirmEmail == true)
            {
                bool hasRegularAttachment = false;
                bool hasEmbeddedAttachment = false;
                // The regular-attachment flag goes to the dialog. The embedded flag decides later
                // whether inline images are still sent when the user leaves attachments out.
                DetectAttachemntType(item, ref hasRegularAttachment, ref hasEmbeddedAttachment);

                // Tracking by email shows one dialog per address, after a Yes/No warning when
                // there is more than one address. Answering No sets retVal false without saving
                // anything.
                if (DoTrackByEmail)
                {
                    // one dialog per address, so each address is tracked on its own
                    System.Collections.ArrayList singleEmail = new System.Collections.ArrayList();
                    System.Collections.ArrayList singleName = new System.Collections.ArrayList();
                    bool proceed = true;
                    if (emails.Count > 1)
                    {
                        DialogResult warningResult = MessageBox.Show(UtilitiesResString.ResString("EMAIL_TRACKING_BYEMAIL_WARNING"), UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);
                        if (warningResult != DialogResult.Yes)
                            proceed = false;
                    }
                    if (proceed)
                    {
                        // Each pass puts one address and its paired name into singleEmail and
                        // singleName, shows the dialog for them, and clears both lists at the end
                        // of the pass.
                        for (int i = 0; i < emails.Count; i++)
                        {
                            string thisEmail = emails[i].ToString();
                            string thisName = emailsName[i].ToString();
                            singleEmail.Add(thisEmail);
                            singleName.Add(thisName);
                            // Cancel empties selectedAB and is handled like choosing no contacts,
                            // so the loop moves on to the next address. strName is fed to the next
                            // dialog, so a name the user entered carries over to later addresses.
                            if (!ConfirmSaveEmailDlg(Session, singleEmail, singleName, ref selectedAB,
                                    ref firstNameInTheList, UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_EMAIL"),
                                    "", hasRegularAttachment, ref sending_emails_excludes_attachments, ref selectedOwner,
                                    ref selectedCategory, ref selectedReadAccess, ref strName, ref strDescription))
                                selectedAB.Clear();
                            // No contacts chosen counts as success for this address. retVal is
                            // reassigned on each pass, so after the loop it holds the result for
                            // the last address.
                            if (selectedAB.Count == 0)
                                retVal = true;
                            else
                            {
                                System.Collections.ArrayList dlgResultsAttachment = new System.Collections.ArrayList();
                                // The whole attachment list and its body links are rebuilt for
                                // each address, each time from a fresh copy of body.
                                string thisBody = body;
                                // When the attachment choice is true, every attachment is read and
                                // linked into the body; otherwise only embedded images are, and
                                // only when DetectAttachemntType found any.
                                if (sending_emails_excludes_attachments == true)
                                {
                                    AddAllAttachments(mh, item.EntryID, ref dlgResultsAttachment);
                                    LinkAttachmentCIDs(ref thisBody, ref dlgResultsAttachment);
                                }
                                else if (hasEmbeddedAttachment)
                                {
                                    AddEmbeddedAttachments(item, mh, item.EntryID, ref dlgResultsAttachment);
                                    LinkAttachmentCIDs(ref thisBody, ref dlgResultsAttachment);
                                }

                                bool emailSaveOK = false;
                                System.Collections.ArrayList abKeys = new System.Collections.ArrayList();
                                // Only the Key of each chosen contact is sent to the server.
                                for (int j = 0; j < selectedAB.Count; j++)
                                {
                                    abKeys.Add(((ValrariaContact)selectedAB[j]).Key);
                                }
                                // A tracked email whose From string equals its To string is
                                // refused with a message, and false returns at once, ending the
                                // loop. string.Compare here is culture-sensitive and
                                // case-sensitive.
                                if (string.Compare(from, to) == 0 && bTrackIt)
                                {
                                    MessageBox.Show(UtilitiesResString.ResString("EMAIL_NOT_SAME_FROM_TO"), UtilitiesResString.ResString("VALRARIA_CRM"));
                                    return false;
                                }
                                // Log the details of the email to the server
                                retVal = m_TalkToServer.SaveEmailAsDocument(abKeys, toSender, receivedTime,
                                    from, to, cc, bcc, subject, thisBody, isHtml, dlgResultsAttachment, WriteNote,
                                    bTrackIt, DoTrackByEmail, emailSaved, selectedOwner, selectedCategory,
                                    selectedReadAccess, ref emailSaveOK, thisEmail, strName, strDescription) && emailSaveOK;

                                // A save counts only when the server call succeeds and emailSaveOK
                                // is set; on failure DiagnoseFailedCall reports the problem. A
                                // success marks the item eAutoSavedByTracking.
                                if (retVal == false)
                                    m_TalkToServer.DiagnoseFailedCall();
                                else
                                    emailSaved.EmailStatus = DoTrackByEmail ? EmailItemInstance.enEmailStatus.eAutoSavedByTracking : EmailItemInstance.enEmailStatus.eAutoSavedByTracking;
                            }
                            singleEmail.Clear();
                            singleName.Clear();
                        }
                    }
                    else
                        retVal = false;
                }
                else
                {
                    // Here Cancel ends the whole save with false, unlike the per-address loop
                    // where Cancel only skips one address.
                    if (!ConfirmSaveEmailDlg(Session, emails, emailsName, ref selectedAB,
                            ref firstNameInTheList, UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_EMAIL"),
                            "", hasRegularAttachment, ref sending_emails_excludes_attachments, ref selectedOwner,
                            ref selectedCategory, ref selectedReadAccess, ref strName, ref strDescription))
                        return false;
                    // Choosing no contacts is not an error; the method returns true without
                    // saving.
                    if (selectedAB.Count == 0)
                        retVal = true;
                    else
                    {
                        System.Collections.ArrayList dlgResultsAttachment = new System.Collections.ArrayList();
                        // Unlike the per-address loop, body itself is rewritten, since only one
                        // save follows.
                        if (sending_emails_excludes_attachments == true)
                        {
                            AddAllAttachments(mh, item.EntryID, ref dlgResultsAttachment);
                            LinkAttachmentCIDs(ref body, ref dlgResultsAttachment);
                        }
                        else if (hasEmbeddedAttachment)
                        {
                            AddEmbeddedAttachments(item, mh, item.EntryID, ref dlgResultsAttachment);
                            LinkAttachmentCIDs(ref body, ref dlgResultsAttachment);
                        }

                        // emailSaveOK is filled by the server call and must be true for the save
                        // to count.
                        bool emailSaveOK = false;
                        System.Collections.ArrayList abKeys = new System.Collections.ArrayList();
                        for (int i = 0; i < selectedAB.Count; i++)
                        {
                            abKeys.Add(((ValrariaContact)selectedAB[i]).Key);
                        }
                        // The same From-equals-To check as in the tracking loop; it only applies
                        // when bTrackIt is set.
                        if (string.Compare(from, to) == 0 && bTrackIt)
                        {
                            MessageBox.Show(UtilitiesResString.ResString("EMAIL_NOT_SAME_FROM_TO"), UtilitiesResString.ResString("VALRARIA_CRM"));
                            return false;
                        }
                        // Log the details of the email to the server
                        retVal = m_TalkToServer.SaveEmailAsDocument(abKeys, toSender, receivedTime,
                            from, to, cc, bcc, subject, body, isHtml, dlgResultsAttachment, WriteNote,
                            bTrackIt, DoTrackByEmail, emailSaved, selectedOwner, selectedCategory,
                            selectedReadAccess, ref emailSaveOK, strName, strDescription) && emailSaveOK;

                        // On success the status is eInitialTracked when bTrackIt is set, otherwise
                        // eAutoSavedByTracking.
                        if (retVal == false)
                            m_TalkToServer.DiagnoseFailedCall();
                        else
                            emailSaved.EmailStatus = bTrackIt ? EmailItemInstance.enEmailStatus.eInitialTracked : EmailItemInstance.enEmailStatus.eAutoSavedByTracking;
                    }
                }
            }
            else // do not show dialog
            {
                #region no dialog
                // Without a dialog, all attachments are sent when the option is on; otherwise
                // embedded images are looked for regardless, since DetectAttachemntType was not
                // run on this path.
                System.Collections.ArrayList dlgResultsAttachment = new System.Collections.ArrayList();
                if (sending_emails_excludes_attachments == true)
                {
                    AddAllAttachments(mh, item.EntryID, ref dlgResultsAttachment);
                    LinkAttachmentCIDs(ref body, ref dlgResultsAttachment);
                }
                else
                {
                    AddEmbeddedAttachments(item, mh, item.EntryID, ref dlgResultsAttachment);
                    LinkAttachmentCIDs(ref body, ref dlgResultsAttachment);
                }

                bool emailSaveOK = false;
                // SearchClients fills these lists. The owner, category and read access lists carry
                // entries whose IsSelected flag marks the value to use.
                System.Collections.ArrayList abEntryList = new System.Collections.ArrayList();
                System.Collections.ArrayList docOwners = new System.Collections.ArrayList();
                System.Collections.ArrayList docCategories = new System.Collections.ArrayList();
                System.Collections.ArrayList docReadAccesses = new System.Collections.ArrayList();
                if (DoTrackByEmail)
                {
                    System.Collections.ArrayList singleEmail = new System.Collections.ArrayList();
                    // Each address is searched on its own, with singleEmail holding only that
                    // address.
                    foreach (string thisEmail in emails)
                    {
                        singleEmail.Add(thisEmail);
                        if (m_TalkToServer.SearchClients(false, false, TalkToServer.SearchClientsHow.ByEmail, singleEmail,
                                ref abEntryList, ref docOwners, ref docCategories, ref docReadAccesses))
                        {
                            // The first entry flagged IsSelected wins; if none is flagged, the
                            // previous value stays, which is empty on the first address.
                            if (docOwners.Count > 0)
                            {
                                foreach (ValrariaDocOwner owner in docOwners)
                                {
                                    if (owner.IsSelected)
                                    {
                                        selectedOwner = owner.OwnerValue;
                                        break;
                                    }
                                }
                            }
                            if (docReadAccesses.Count > 0)
                            {
                                foreach (ValrariaDocReadAccess readAccess in docReadAccesses)
                                {
                                    if (readAccess.IsSelected)
                                    {
                                        selectedReadAccess = readAccess.ReadAccessValue;
                                        break;
                                    }
                                }
                            }
                            if (docCategories.Count > 0)
                            {
                                foreach (ValrariaDocCategory category in docCategories)
                                {
                                    if (category.IsSelected)
                                    {
                                        selectedCategory = category.CategoryValue;
                                        break;
                                    }
                                }
                            }

                            // With no contact found, the user may create one from this address and
                            // its paired name; emailsName is indexed by the first position of the
                            // address in emails.
                            if (abEntryList.Count == 0)			// create an address entry
                            {
                                // The prompt names the address being searched, and the new contact
                                // is made from that address and its name.
                                String msgClient = String.Format(UtilitiesResString.ResString("NO_AB_ENTRY_WITH_ADDRESS"), thisEmail);

                                DialogResult dialogResult = MessageBox.Show(msgClient, UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);
                                if (dialogResult == DialogResult.Yes)
                                {
                                    ContactSaver cs = new ContactSaver();
                                    ValrariaContact aContact = null;
                                    cs.m_bPopExistsMessage = false;		// no need to see if the contact exists, they just told us it does not.
                                    bool bBeenModified = false;

                                    Microsoft.Office.Interop.Outlook.ContactItem aCI = UtilitiesMakeContactItemFromNameAndAddress.MakeContactItemFromNameAndAddress(Session, thisEmail, emailsName[emails.IndexOf(thisEmail)].ToString(), ref bBeenModified);
                                    // Only a successfully saved contact is added; after No or a
                                    // failed save the list stays empty and retVal becomes false
                                    // for this address.
                                    if (cs.SaveContactToValraria(Session, aCI, out aContact))
                                    {
                                        abEntryList.Add(aContact);
                                    }
                                }
                            }
                            // At least one contact, found or created, is needed before anything is
                            // saved.
                            if (0 < abEntryList.Count)
                            {
                                System.Collections.ArrayList abKeys = new System.Collections.ArrayList();
                                for (int i = 0; i < abEntryList.Count; i++)
                                {
                                    abKeys.Add(((ValrariaContact)abEntryList[i]).Key);
                                }
                                // Same From-equals-To refusal as in the dialog path; returning
                                // here skips the remaining addresses.
                                if (string.Compare(from, to) == 0 && bTrackIt)
                                {
                                    MessageBox.Show(UtilitiesResString.ResString("EMAIL_NOT_SAME_FROM_TO"), UtilitiesResString.ResString("VALRARIA_CRM"));
                                    return false;
                                }

                                // Log the details of the email to the server
                                retVal = m_TalkToServer.SaveEmailAsDocument(abKeys, toSender, receivedTime,
                                    from, to, cc, bcc, subject, body, isHtml, dlgResultsAttachment, WriteNote,
                                    bTrackIt, DoTrackByEmail, emailSaved, selectedOwner, selectedCategory,
                                    selectedReadAccess, ref emailSaveOK, thisEmail) && emailSaveOK;

                                // Success marks the item eAutoSavedByTracking; failure reports
                                // through DiagnoseFailedCall and leaves the status alone.
                                if (retVal == false)
                                    m_TalkToServer.DiagnoseFailedCall();
                                else
                                    emailSaved.EmailStatus = DoTrackByEmail ? EmailItemInstance.enEmailStatus.eAutoSavedByTracking : EmailItemInstance.enEmailStatus.eAutoSavedByTracking;
                            }
                            else
                                retVal = false;
                        }
                        else
                            m_TalkToServer.DiagnoseFailedCall();
                        // Emptied so the next pass searches only its own address.
                        singleEmail.Clear();
                    }
                }
                else if (m_TalkToServer.SearchClients(false, false, TalkToServer.SearchClientsHow.ByEmail, emails,
                        ref abEntryList, ref docOwners, ref docCategories, ref docReadAccesses))
                {
                    // Owner, read access and category come from the first IsSelected entry of each
                    // list the search returned.
                    if (docOwners.Count > 0)
                    {
                        foreach (ValrariaDocOwner owner in docOwners)
                        {
                            if (owner.IsSelected)
                            {
                                selectedOwner = owner.OwnerValue;
                                break;
                            }
                        }
                    }
                    if (docReadAccesses.Count > 0)
                    {
                        foreach (ValrariaDocReadAccess readAccess in docReadAccesses)
                        {
                            if (readAccess.IsSelected)
                            {
                                selectedReadAccess = readAccess.ReadAccessValue;
                                break;
                            }
                        }
                    }
                    if (docCategories.Count > 0)
                    {
                        foreach (ValrariaDocCategory category in docCategories)
                        {
                            if (category.IsSelected)
                            {
                                selectedCategory = category.CategoryValue;
                                break;
                            }
                        }
                    }

                    // The prompt names the first collected address, while the new contact is built
                    // from senderAddress and senderName, which on a recipient save were taken from
                    // the To string earlier.
                    if (abEntryList.Count == 0)			// create an address entry
                    {
                        String msgClient = String.Format(UtilitiesResString.ResString("NO_AB_ENTRY_WITH_ADDRESS"), emails[0]);

                        DialogResult dialogResult = MessageBox.Show(msgClient, UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);
                        if (dialogResult == DialogResult.Yes)
                        {
                            ContactSaver cs = new ContactSaver();
                            ValrariaContact aContact = null;
                            cs.m_bPopExistsMessage = false;		// no need to see if the contact exists, they just told us it does not.
                            bool bBeenModified = false;

                            Microsoft.Office.Interop.Outlook.ContactItem aCI = UtilitiesMakeContactItemFromNameAndAddress.MakeContactItemFromNameAndAddress(Session, senderAddress, senderName, ref bBeenModified);
                            if (cs.SaveContactToValraria(Session, aCI, out aContact))
                            {
                                abEntryList.Add(aContact);
                            }
                        }
                    }
                    // Without any contact, found or created, nothing is saved and retVal is false.
                    if (0 < abEntryList.Count)
                    {
                        System.Collections.ArrayList abKeys = new System.Collections.ArrayList();
                        for (int i = 0; i < abEntryList.Count; i++)
                        {
                            abKeys.Add(((ValrariaContact)abEntryList[i]).Key);
                        }
                        // The From-equals-To refusal applies here too, before any server write.
                        if (string.Compare(from, to) == 0 && bTrackIt)
                        {
                            MessageBox.Show(UtilitiesResString.ResString("EMAIL_NOT_SAME_FROM_TO"), UtilitiesResString.ResString("VALRARIA_CRM"));
                            return false;
                        }

                        // Log the details of the email to the server
                        retVal = m_TalkToServer.SaveEmailAsDocument(abKeys, toSender, receivedTime,
                            from, to, cc, bcc, subject, body, isHtml, dlgResultsAttachment, WriteNote,
                            bTrackIt, DoTrackByEmail, emailSaved, selectedOwner, selectedCategory,
                            selectedReadAccess, ref emailSaveOK) && emailSaveOK;

                        // Success marks the item eInitialTracked when bTrackIt is set, otherwise
                        // eAutoSavedByTracking.
                        if (retVal == false)
                            m_TalkToServer.DiagnoseFailedCall();
                        else
                            emailSaved.EmailStatus = bTrackIt ? EmailItemInstance.enEmailStatus.eInitialTracked : EmailItemInstance.enEmailStatus.eAutoSavedByTracking;
                    }
                    else
                        retVal = false;
                }
                else
                    m_TalkToServer.DiagnoseFailedCall();
                #endregion
            }

            // False unless a save call succeeded or the user chose no contacts in a dialog.
            return retVal;
        }

        /// <summary>
        /// Logs an email item to the server with as a document associated with
        /// the selected addresses in the address book.
        /// Applies to AddressBoo Entries
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="item"></param>
        /// <param name="abKeys">AddressBook keys</param>
        /// <param name="toSender"></param>
        /// <param name="WriteNote"></param>
        /// <param name="bTrackIt"></param>
        /// <param name="DoTrackByEmail"></param>
        /// <param name="ContactCreated"></param>
        /// <param name="DialogShown"></param>
        /// <returns>True Indicates Operation Success, False indicates failure</returns>
        /// 
        public bool SaveEmailsAsDoc(NameSpace Session, _MailItem item,
                                    System.Collections.ArrayList abKeys, bool toSender, 
                                    bool WriteNote, bool bTrackIt, bool DoTrackByEmail, ref bool ContactCreated, ref bool DialogShown,
                                    int emailType, string emailTypeName, ref bool invalidatedEmail, bool IncludeAttachment, string selectedOwner, string selectedCategory, string selectedReadaccess)
        {
            // Saves one item against address-book keys the caller already chose, so the owner,
            // category, read access and attachment choice come in as parameters instead of from a
            // dialog.
            string from = "", to = "", cc = "", bcc = "";
            string senderName = "", senderAddress = "";
            string subject = "";
            string body = "";
            bool isHtml = false;
            bool retVal = false;
            bool bConfirm = true;    // assuming there is ALWAYS a confirm because we are in the "simple" case.

            // Create the MAPI Helper
            MAPIHelper mh = null;
           
            // verify that the server interface is the right version
            if (!m_TalkToServer.ValidateInterfaceVersion())
                return false;

            // As in SaveEmailAsDoc, DialogShown is cleared only after the version check passes.
            DialogShown = false;
            
           
            // Create the MAPI Helper
            mh = UtilitiesGetMAPIHelper.GetMAPIHelper();
            if (mh == null)
                return false;

            ContactCreated = false;

            // Validate arguments
            if (item.Saved == false)
                item.Save();
            // Recipients and sender come from the MAPI helper by EntryID rather than from Outlook
            // properties, and there is no sending-account fallback when From is empty.
            string emailEntryId = item.EntryID;
            mh.GetRecipients(emailEntryId, out to, out cc, out bcc);


            mh.GetSenderNameAndAddress(emailEntryId, out senderName, out senderAddress);
            from = MakeNameAddress(senderName, senderAddress);

            // When saving against recipients, an empty From falls back to the current user, and
            // senderName and senderAddress are taken from the first bracketed To entry.
            if (!toSender)
            {
                if (from.Length == 0)
                {
                    senderName = Session.CurrentUser.Name;
                    senderAddress = GetSenderSMTPAddress(Session, Session.CurrentUser.Address);
                    from = MakeNameAddress(senderName, senderAddress);
                }
                ParseNameAddress(to, ref senderName, ref senderAddress);
            }

            // The same no-address check as SaveEmailAsDoc; a message is shown and false returned.
            if ((toSender == true && from.Length == 0) ||
                (toSender == false && to.Length == 0 && cc.Length == 0 &&
                           bcc.Length == 0))
            {
                MessageBox.Show(UtilitiesResString.ResString("NO_ADDRESSES"),
                    UtilitiesResString.ResString("Valraria"));
                return false;
            }


            // If thay have chosen to exclude the addresses, then isntead of showing
            // those addresses in the dialog, we show the remaining addresses.
            {
                // Same server-side filtering of recipients by email type; the filtered lists are
                // written back to the item.
                if (emailType != 0)
                {
                    TalkToServer ts = new TalkToServer();
                    string validEmailXml = "";
                    bool retValue = ts.GetValidEmailXml(ref validEmailXml, to, cc, bcc, emailType);
                    if (retValue)
                    {
                        ConvertXmlToString(validEmailXml, ref to, ref cc, ref bcc, emailTypeName, ref invalidatedEmail);
                        if ((toSender == true && from.Length == 0) ||
                            (toSender == false && to.Length == 0 && cc.Length == 0 && bcc.Length == 0))
                        {
                            MessageBox.Show(string.Format(UtilitiesResString.ResString("NO_PERMITTED_ADDRESSES"), Utilities.EncodeDisplayString(emailTypeName)));
                            invalidatedEmail = true;
                            return false;
                        }
                        item.To = to;
                        item.CC = cc;
                        item.BCC = bcc;

                        item.Recipients.ResolveAll();       // this is necessary to get the Recipient objects to refresh
                    }
                }

            }
            

            // A null or whitespace-only subject becomes empty; others are kept unchanged.
            if (String.IsNullOrEmpty(item.Subject))
                subject = "";
            else if (item.Subject.Length > 0 && String.IsNullOrEmpty(item.Subject.Trim()))
                subject = "";
            else
                subject = item.Subject;

            // See if they sent it in HTML. If they sent it in HTML we want to pass it over as is...
            body = mh.GetBody(emailEntryId, out isHtml);


            // The body from GetBody is kept as it is, and attachments are read and linked only
            // when IncludeAttachment is set; embedded images are not added separately here.
            System.Collections.ArrayList dlgResultsAttachment = new System.Collections.ArrayList();
            if (IncludeAttachment)
            {
                AddAllAttachments(mh, emailEntryId, ref dlgResultsAttachment);

                LinkAttachmentCIDs(ref body, ref dlgResultsAttachment);
            }

            DateTime sentOn = item.SentOn;
            DateTime receivedTime;
            // receivedTime takes SentOn only when SentOn equals the fixed date parsed here; in
            // every other case it is ReceivedTime.
            if (item.SentOn == DateTime.ParseExact("01/01/4501", "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture))
                receivedTime = item.SentOn;
            else
                receivedTime = item.ReceivedTime;

            // Set true on every path that gets this far.
            DialogShown = bConfirm;

            System.Collections.ArrayList selectedAB = new System.Collections.ArrayList();
            System.Collections.ArrayList emailsName = new System.Collections.ArrayList();
            System.Collections.ArrayList emails = new System.Collections.ArrayList();
            string contactName = "";
            string contactEmail = "";
            // The sender or recipient list is built the same way as in SaveEmailAsDoc.
            if (toSender)
            {
                ParseNameAddress(from, ref contactName, ref contactEmail);
                emails.Add(contactEmail);    
                emailsName.Add(contactName);
            }
            else
            {
                ParseNameAddressList(to, ref emailsName, ref emails);
                ParseNameAddressList(cc, ref emailsName, ref emails);
                ParseNameAddressList(bcc, ref emailsName, ref emails);
            }

            EmailItemInstance emailSaved = new EmailItemInstance(item, mh);

            if (bConfirm == true)
            {                               

                bool emailSaveOK = false;

                // With no keys the call returns true without saving, after the item may already
                // have been saved and its recipients rewritten by filtering.
                if (abKeys.Count == 0)
                {
                    return true;
                }
                // Log the details of the email to the server
                {
                    System.Collections.ArrayList kkk2 = abKeys;
                    retVal = m_TalkToServer.SaveEmailAsDocument(kkk2, toSender, receivedTime,
                        from, to, cc, bcc, subject, body, isHtml, dlgResultsAttachment, WriteNote,
                        bTrackIt, DoTrackByEmail, emailSaved, selectedOwner, selectedCategory, 
                        selectedReadaccess, ref emailSaveOK) && emailSaveOK;
                    // Status on success: eInitialTracked when bTrackIt is set, else
                    // eAutoSavedByTracking when DoTrackByEmail is set, else eSavedByUser.
                    if (retVal)
                    {
                        if (bTrackIt)
                           emailSaved.EmailStatus = bTrackIt ? EmailItemInstance.enEmailStatus.eInitialTracked : EmailItemInstance.enEmailStatus.eAutoSavedByTracking;
                        else
                            if (DoTrackByEmail)
                                emailSaved.EmailStatus = DoTrackByEmail ?  EmailItemInstance.enEmailStatus.eAutoSavedByTracking : EmailItemInstance.enEmailStatus.eAutoSavedByTracking;
                            else
                               emailSaved.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
                    }
                    else
                        m_TalkToServer.DiagnoseFailedCall();
                }
            }
            else
            {
                // Log the details of the email to the server
                bool emailSaveOK = false;

                System.Collections.ArrayList abEntryList = new System.Collections.ArrayList();
                System.Collections.ArrayList docOwners = new System.Collections.ArrayList();
                System.Collections.ArrayList docCategories = new System.Collections.ArrayList();
                System.Collections.ArrayList docReadAccesses = new System.Collections.ArrayList();
                // Finds contacts by the collected addresses; owner and category are the passed-in
                // values, and read access is sent as an empty string.
                bool retValue = m_TalkToServer.SearchClients(false, false, TalkToServer.SearchClientsHow.ByEmail, emails,
                    ref abEntryList, ref docOwners, ref docCategories, ref docReadAccesses);
                if (retValue == true)
                {
                    if (abEntryList.Count == 0)			// create an address entry
                    {
                        // The prompt names the first collected address, while the contact is built
                        // from senderAddress and senderName.
                        String msgClient = String.Format(UtilitiesResString.ResString("NO_AB_ENTRY_WITH_ADDRESS"), emails[0]);

                        DialogResult dialogResult = MessageBox.Show(msgClient, UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);
                        if (dialogResult == DialogResult.Yes)
                        {
                            ContactSaver cs = new ContactSaver();
                            ValrariaContact aContact = null;
                            cs.m_bPopExistsMessage = false;		// no need to see if the contact exists, they just told us it does not.
                            bool bBeenModified = false;

                            Microsoft.Office.Interop.Outlook.ContactItem aCI = UtilitiesMakeContactItemFromNameAndAddress.MakeContactItemFromNameAndAddress(Session, senderAddress, senderName, ref bBeenModified);
                            if (cs.SaveContactToValraria(Session, aCI, out aContact))
                            {
                                abEntryList.Add(aContact);
                            }
                        }
                    }

                    if (0 < abEntryList.Count)
                    {
                        System.Collections.ArrayList abKeys1 = new System.Collections.ArrayList();
                        for (int i = 0; i < abEntryList.Count; i++)
                        {
                            abKeys1.Add(((ValrariaContact)abEntryList[i]).Key);
                        }

                        // Saves against the keys of the found or created contacts, with the same
                        // success rule of call result and emailSaveOK together.
                        retVal = m_TalkToServer.SaveEmailAsDocument(abKeys1, toSender, receivedTime,
                            from, to, cc, bcc, subject, body, isHtml, dlgResultsAttachment, WriteNote,
                            bTrackIt, DoTrackByEmail, emailSaved, selectedOwner, selectedCategory, 
                            "", ref emailSaveOK) && emailSaveOK;
                        if (retVal)
                        {
                            if (bTrackIt)
                                emailSaved.EmailStatus = bTrackIt ? EmailItemInstance.enEmailStatus.eInitialTracked : EmailItemInstance.enEmailStatus.eAutoSavedByTracking;
                            else
                                if (DoTrackByEmail)
                                    emailSaved.EmailStatus = DoTrackByEmail ? EmailItemInstance.enEmailStatus.eAutoSavedByTracking : EmailItemInstance.enEmailStatus.eAutoSavedByTracking;
                                else
                                   emailSaved.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
                        }
                        else
                            m_TalkToServer.DiagnoseFailedCall();
                    }
                    else
                        retVal = false;
                }
                else
                    m_TalkToServer.DiagnoseFailedCall();
            }

            
            return retVal;
        }

        /// <summary>
        /// Retrieves the recipient name and address from the Outlook item
        /// </summary>
        /// <param name="mail"></param>
        /// <param name="names"></param>
        /// <param name="emails"></param>
        public static void GetNameAndAddressFromRecipients(_MailItem mail, ref System.Collections.ArrayList names,
			ref System.Collections.ArrayList emails)
        {
            // Appends one name and one address per recipient of any type, keeping the two lists
            // index-aligned; the lists are not cleared first.
            Recipients tos = mail.Recipients;
            foreach (Recipient re in tos)
            {

                // it's possible that re.AddressEntry is null
                PropertyAccessor pa = re.PropertyAccessor;
                // The address is a MAPI property read through PropertyAccessor rather than
                // Recipient.Address, converted with ToString and stored as is.
                string _email = pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString();
                string _username = re.Name;
                // The display name is cleaned by removing the address text and every '(', ')', '<'
                // and '>'. Example: name "Q (x)" with address "x" becomes "Q".
                _username = _username.Replace(_email, "").Replace("(", "").Replace(")", "").Replace("<", "").Replace(">", "").Trim();
                names.Add(_username);
                emails.Add(_email);
            }
        }

        /// <summary>
        /// Separates the Outlook mail recipients into To, CC, and Bcc.
        /// </summary>
        /// <param name="mail"></param>
        /// <param name="To"></param>
        /// <param name="CC"></param>
        /// <param name="Bcc"></param>
        public static void GetRecipients(_MailItem mail, out string To,
            out string CC, out string Bcc)
        {
            // Builds three semicolon lists from one pass over the recipients, using the same
            // address property and name cleaning as GetNameAndAddressFromRecipients.
            Recipients tos = mail.Recipients;
            string tosret = "";
            string ccsret = "";
            string bccsret = "";
            foreach (Recipient r in tos)
            {
                // it's possible that r.AddressEntry is null
                PropertyAccessor pa = r.PropertyAccessor;
                string _email = pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString();
                string _username = r.Name;
                _username = _username.Replace(_email, "").Replace("(", "").Replace(")", "").Replace("<", "").Replace(">", "").Trim();
                // Recipient types 1, 2 and 3 go to To, CC and BCC; any other type is left out.
                if (r.Type == 1)
                {
                    // Each entry is "name <address>" or the bare address when the cleaned name is
                    // blank, followed by ';'. Example: name "Q" and address "x" add "Q <x>;".
                    tosret += (_username.Trim().Length > 0) ? (_username + " <" + _email + ">").Trim() + ";" : _email.Trim() + ";";
                }
                else if (r.Type == 2)
                {
                    ccsret += (_username.Trim().Length > 0) ? (_username + " <" + _email + ">").Trim() + ";" : _email.Trim() + ";";
                }
                else if (r.Type == 3)
                {
                    bccsret += (_username.Trim().Length > 0) ? (_username + " <" + _email + ">").Trim() + ";" : _email.Trim() + ";";
                }
            }
            // The final ';' is removed, so a category with no recipients yields "", which the
            // emptiness checks in the Save methods expect.
            tosret = tosret.TrimEnd((";").ToCharArray());
            ccsret = ccsret.TrimEnd((";").ToCharArray());
            bccsret = bccsret.TrimEnd((";").ToCharArray());

            To = tosret;
            CC = ccsret;
            Bcc = bccsret;
        }

        /// <summary>
        /// Get the SMTP Address for a MAPI Address
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="currentAddress"></param>
        /// <returns></returns>
        internal static string GetSenderSMTPAddress(NameSpace Session, string currentAddress)
        {
            // Only when the current user's own entry is of type "EX" is currentAddress resolved;
            // for any other type it is returned unchanged.
            AddressEntry currentUser = Session.CurrentUser.AddressEntry;
            if (currentUser.Type == "EX")
            {
                Recipient currentRecipient = Session.CreateRecipient(currentAddress);
                // If the recipient does not resolve, has no address entry, or has no Exchange user
                // with a primary SMTP address, the input is returned as given.
                if (currentRecipient != null && currentRecipient.Resolve() && currentRecipient.AddressEntry != null)
                {
                    // Use the ExchangeUser object PrimarySMTPAddress
                    ExchangeUser exchUser = currentRecipient.AddressEntry.GetExchangeUser();
                    if (exchUser != null && !String.IsNullOrEmpty(exchUser.PrimarySmtpAddress))
                    {
                        currentAddress = exchUser.PrimarySmtpAddress;
                    }
                }
            }
            return currentAddress;
        }

        #region mulitple selections

        /// <summary>
        /// Show the important or intermediate versions of the ConfirmSaveEmailDlg, whichever is appropriate.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="Explorer"></param>
        /// <param name="toSender"></param>
        /// <param name="Title"></param>
        /// <param name="groupTitle"></param>
        /// <param name="incldAttach"></param>
        /// <returns>Returns an arraylist of all the entryIDs selected</returns>
        public static System.Collections.ArrayList GetSelectedEntriesFromConfirmSaveEmailDlg(
            NameSpace Session, Explorer Explorer, 
            bool toSender, string Title, string groupTitle, 
            SaveEmailEntityType entityType, ref Boolean incldAttach,
            ref string selectedOwner,ref string selectedCatgory ,ref string selectedReadaccess)
        {
            // Collects candidate addresses from every selected mail, shows the dialog matching
            // entityType once, and returns whatever was chosen.
            string from = "", to = "", cc = "", bcc = "";
            string selectedEmailAsStr = "";
            string emailEntryId = "";
            
            MAPIHelper mh = null;
            mh = UtilitiesGetMAPIHelper.GetMAPIHelper();
            // Returns null, not an empty list, when no MAPI helper is available, so callers must
            // check for null.
            if (mh == null)
                return null;

            string To = "" ;
            string CC = "";
            string Bcc = "";
            string strEmailAddress = "";

            System.Collections.ArrayList names = new System.Collections.ArrayList();
            System.Collections.ArrayList emails = new System.Collections.ArrayList();
            string sendToName = "";

            string senderName = "";
            string senderAddress = "";
            bool hasRegularAttachment = false;
            // More than one selected item switches the dialogs to their multiple-selection form.
            bool hasMultipleSelections = Explorer.Selection.Count > 1;
            bool dummy = false;
            // Items that are not mail are skipped. Addresses from every selected mail go into the
            // same lists, so the dialog offers all of them together, repeated if an address occurs
            // in several mails.
            foreach (var item in Explorer.Selection)
            {
                if (item is _MailItem)
                {
                    _MailItem messageOL = (_MailItem)item;

                    // Validate arguments
                    if (messageOL.Saved == false)
                        messageOL.Save();
                    emailEntryId = messageOL.EntryID;
                    // Recipients and sender come from the helper by EntryID, after the item has
                    // been saved if needed.
                    mh.GetRecipients(emailEntryId, out To, out CC, out Bcc);


                    mh.GetSenderNameAndAddress(emailEntryId, out senderName, out senderAddress);
                    from = MakeNameAddress(senderName, senderAddress);
                    // hasRegularAttachment is never reset between items, so it is true if any
                    // selected mail has a regular attachment; the embedded flag is not used.
                    DetectAttachemntType(messageOL, ref hasRegularAttachment, ref dummy);
                    if (toSender == true)
                    {
                        ParseNameAddress(from, ref sendToName, ref strEmailAddress);
                        emails.Add(strEmailAddress);
                        names.Add(sendToName);
                    }
                    else
                    {
                        ParseNameAddressList(To, ref names, ref emails); 
                        ParseNameAddressList(CC, ref names, ref emails); 
                        ParseNameAddressList(Bcc, ref names, ref emails);
                    }
                }
            }
            
            System.Collections.ArrayList selectedAB = new System.Collections.ArrayList();
            string firstNameInTheList = "";
            // The dialog is picked by entityType; for any other value no dialog is shown and an
            // empty list is returned.
            if (entityType == SaveEmailEntityType.eEmail)
            {
                // A Cancel from any dialog yields an empty list, so callers cannot tell Cancel
                // from choosing nothing. Owner, category, read access and the attachment choice
                // flow back through the ref parameters.
                if (!ConfirmSaveEmailDlg(Session, emails, names, ref selectedAB,
                        ref firstNameInTheList, Title,
                        groupTitle, hasRegularAttachment, ref incldAttach, ref selectedOwner, ref selectedCatgory, 
                        ref selectedReadaccess, hasMultipleSelections))
                    selectedAB = new System.Collections.ArrayList();
            }
            else if (entityType == SaveEmailEntityType.eOpportunity)
            {
                // The opportunity and case dialogs get only the addresses; the lead dialog also
                // gets the names.
                if (!ConfirmSaveEmailAsOppDocDlg(Session, emails, ref selectedAB,
                    hasRegularAttachment, ref incldAttach, ref selectedOwner, ref selectedCatgory,
                    ref selectedReadaccess, hasMultipleSelections))
                    selectedAB = new System.Collections.ArrayList();
            }
            else if (entityType == SaveEmailEntityType.eCSCase)
            {
                if (!ConfirmSaveEmailAsCaseDocDlg(Session, emails, ref selectedAB,
                hasRegularAttachment, ref incldAttach, ref selectedOwner, ref selectedCatgory, ref selectedReadaccess, hasMultipleSelections))
                selectedAB = new System.Collections.ArrayList();                
            }
            else if (entityType == SaveEmailEntityType.eLead)
            {
                if (!ConfirmSaveEmailAsLeadDocDlg(Session, emails, names, ref selectedAB,
                   hasRegularAttachment, ref incldAttach, ref selectedOwner, ref selectedCatgory, ref selectedReadaccess, hasMultipleSelections))
                    selectedAB = new System.Collections.ArrayList();           
            }

            return selectedAB;
        }
        #endregion

        #region EmailSaveAsOpportunityDoc
        /// <summary>
        /// Calls TalkToServer.RelateDocumentWith to write the details of the given email to the server.
        /// Applies to Opportunities.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="item"></param>
        /// <returns>True Indicates Save Success, False indicates failure</returns>
        public bool SaveEmailAsOpportunityDoc(NameSpace Session, _MailItem item,
            int emailType, string emailTypeName, ref bool invalidatedEmail)
        {
            // Follows the SaveEmailAsDoc preparation, then always shows the opportunity dialog
            // before saving.
            string to = "", cc = "", bcc = "";
            string senderName = "", senderAddress = "";
            string from = "";
            string subject = "";
            string body = "";
            bool isHtml = false;

            // When true after the dialog, every attachment is read and linked into the body.
            bool sending_emails_excludes_attachments = Options.m_bIncludeAttachment;

            // verify that the server interface is the right version
            if (!m_TalkToServer.ValidateInterfaceVersion())
                return false;

            MAPIHelper mh = UtilitiesGetMAPIHelper.GetMAPIHelper();
            if (mh == null)
                return false;
            // Validate arguments
            item.Save();


            // The item is saved first, then recipients and sender are read from Outlook as in
            // SaveEmailAsDoc, including the sending-account fallback.
            string emailEntryId = item.EntryID;
            GetRecipients(item, out to, out cc, out bcc);

            senderName = item.SenderName;
            senderAddress = getSenderEmailAddress(item);
            from = MakeNameAddress(senderName, senderAddress);
            if (from.Length == 0 && item.SendUsingAccount != null)
            {
                senderName = item.SendUsingAccount.UserName;
                senderAddress = item.SendUsingAccount.SmtpAddress;
                if (senderName != senderAddress)
                    from = MakeNameAddress(senderName, senderAddress);
                else
                    from = item.SendUsingAccount.SmtpAddress;
            }
            // sentMessage is true when item.Sent is set and the helper's MessageIsInSentItems
            // check returns false. It chooses between the sender and the recipients, the way
            // toSender does in SaveEmailAsDoc.
            bool sentMessage = (!mh.MessageIsInSentItems(item.EntryID) && item.Sent);

            // When saving against recipients, an empty From falls back to the current user's name
            // and SMTP address.
            if (!sentMessage)
            {
                if (from.Length == 0)
                    from = MakeNameAddress(Session.CurrentUser.Name, GetSenderSMTPAddress(Session, Session.CurrentUser.Address));
                ParseNameAddress(to, ref senderName, ref senderAddress);
            }

            // Stops with a message when there is no sender for a sent message, or no recipients
            // otherwise.
            if ((sentMessage == true && from.Length == 0) ||
                (sentMessage == false && to.Length == 0 && cc.Length == 0 &&
                           bcc.Length == 0))
            {
                MessageBox.Show(UtilitiesResString.ResString("NO_ADDRESSES"),
                    UtilitiesResString.ResString("Valraria"));
                return false;
            }

            // If thay have chosen to exclude the addresses, then isntead of showing
            // those addresses in the dialog, we show the remaining addresses.
            {
                // Recipients may be filtered by the server by email type, with the filtered lists
                // written back to the item.
                if (emailType != 0)
                {
                    TalkToServer ts = new TalkToServer();
                    string validEmailXml = "";
                    bool retValue = ts.GetValidEmailXml(ref validEmailXml, to, cc, bcc, emailType);
                    if (retValue)
                    {
                        ConvertXmlToString(validEmailXml, ref to, ref cc, ref bcc, emailTypeName, ref invalidatedEmail);
                        if ((sentMessage == true && from.Length == 0) ||
                            (sentMessage == false && to.Length == 0 && cc.Length == 0 && bcc.Length == 0))
                        {
                            MessageBox.Show(string.Format(UtilitiesResString.ResString("NO_PERMITTED_ADDRESSES"), Utilities.EncodeDisplayString(emailTypeName)));
                            invalidatedEmail = true;
                            return false;
                        }
                        item.To = to;
                        item.CC = cc;
                        item.BCC = bcc;

                        item.Recipients.ResolveAll();       // this is necessary to get the Recipient objects to refresh
                    }
                }
            }


            string selectedOwner = "";
            string selectedCatgory = "";
            string selectedReadAccess = "";
            string strName = "";
            string strDescription = "";
            System.Collections.ArrayList names = new System.Collections.ArrayList();
            System.Collections.ArrayList emails = new System.Collections.ArrayList();
            string sendToName = "";
            string strEmailAddress = "";

            // The list passed to the dialog is filled from the sender when sentMessage is true,
            // otherwise from To, CC and BCC.
            if (sentMessage)
            {
                ParseNameAddress(from, ref sendToName, ref strEmailAddress);
                names.Add(strEmailAddress);
            }
            else
            {
                ParseNameAddressList(to, ref emails, ref names);
                ParseNameAddressList(cc, ref emails, ref names);
                ParseNameAddressList(bcc, ref emails, ref names);
            }

            System.Collections.ArrayList dlgResultsOpportunities = new System.Collections.ArrayList();
            bool hasRegularAttachment = false;
            bool hasEmbeddedAttachment = false;
            // The regular-attachment flag goes to the dialog; the embedded flag decides later
            // whether inline images are still sent.
            DetectAttachemntType(item, ref hasRegularAttachment, ref hasEmbeddedAttachment);

            // The offered document name follows the blank-subject rule: null or whitespace-only
            // becomes empty.
            if (String.IsNullOrEmpty(item.Subject))
                strName = "";
            else if (item.Subject.Length > 0 && String.IsNullOrEmpty(item.Subject.Trim()))
                strName = "";
            else
                strName = item.Subject;
            // Cancel returns false; OK with no opportunities chosen returns true without saving.
            if (!ConfirmSaveEmailAsOppDocDlg(Session, names, ref dlgResultsOpportunities,
                hasRegularAttachment, ref sending_emails_excludes_attachments, ref selectedOwner, ref selectedCatgory, 
                ref selectedReadAccess, ref strName, ref strDescription))
                return false;
            if (dlgResultsOpportunities.Count == 0)
                return true;

            // Only the Key of each chosen opportunity is sent.
            System.Collections.ArrayList opportunityKeys = new System.Collections.ArrayList();
            for (int i = 0; i < dlgResultsOpportunities.Count; i++)
            {
                opportunityKeys.Add(((ValrariaOpportunity)dlgResultsOpportunities[i]).Key);
            }

            // Unlike strName, subject keeps a whitespace-only subject; only null becomes empty.
            subject = item.Subject;
            if (subject == null)
                subject = "";

            // See if they sent it in HTML. If they sent it in HTML we want to pass it over as is...
            body = mh.GetBody(emailEntryId, out isHtml);

            // Outlook's HTMLBody or Body replaces the helper's body when it matches isHtml and is
            // not null.
            if (isHtml == true && item.HTMLBody != null)
                body = item.HTMLBody;
            else if (isHtml == false && item.Body != null)
                body = item.Body;


            System.Collections.ArrayList attachmentList = new System.Collections.ArrayList();
            // Either all attachments, or the embedded ones when any were detected; the body's
            // image tags are relinked to whichever list was built.
            if (sending_emails_excludes_attachments)
            {
                AddAllAttachments(mh, emailEntryId, ref attachmentList);

                LinkAttachmentCIDs(ref body, ref attachmentList);
            }
            else if (hasEmbeddedAttachment)
            {
                AddEmbeddedAttachments(item, mh, item.EntryID, ref attachmentList);
                LinkAttachmentCIDs(ref body, ref attachmentList);
            }

            // ReceivedTime is used unless it equals the fixed date parsed here, in which case
            // SentOn is used.
            DateTime receivedTime = item.ReceivedTime;
            DateTime sentOn = item.SentOn;
            if (item.ReceivedTime == DateTime.ParseExact("01/01/4501", "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture))
                receivedTime = item.SentOn;

            EmailItemInstance emailSaved = new EmailItemInstance(item, mh);

            // Log the details of the email to the server
            bool emailSaveOK1 = false;

            // WriteNote, bTrackIt and DoTrackByEmail are all false for opportunity saves, and
            // sentMessage goes where SaveEmailAsDoc passes toSender. The dialog's name and
            // description are passed along.
            if (m_TalkToServer.SaveEmailAsDocument(opportunityKeys, sentMessage, receivedTime,
                from, to, cc, bcc, subject, body, isHtml, attachmentList, false,
                false, false, emailSaved, selectedOwner, selectedCatgory, selectedReadAccess, ref emailSaveOK1,
                strName, strDescription))
            {
                // Both the call result and emailSaveOK1 must be true; any other outcome falls
                // through to DiagnoseFailedCall and false.
                if (emailSaveOK1)
                {
                    emailSaved.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
                    return true;
                }
            }
            
            m_TalkToServer.DiagnoseFailedCall();
            return false;

        }

        /// <summary>
        /// Logs an email item to the server with as a document associated with the speled opportunities in the emails.
        /// Applies to Opportunities.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="item"></param>
        /// <param name="oppKeys">Opportunity keys for the email to be applied to</param>
        /// <returns>True Indicates Operation Success, False indicates failure</returns>
        public bool SaveEmailsAsOpportunityDoc(NameSpace Session,
            System.Collections.ArrayList oppKeys, _MailItem item,
            int emailType, string emailTypeName, ref bool invalidatedEmail, 
            bool IncludeAttachment, string selectedOwner, string selectedCategory, string selectedReadaccess)
        {
            // Saves against opportunity keys the caller already chose, so there is no dialog and
            // no sending-account fallback.
            string to = "", cc = "", bcc = "";
            string senderName = "", senderAddress = "";
            string from = "";
            string subject = "";
            string body = "";
            bool isHtml = false;

            // verify that the server interface is the right version
            if (!m_TalkToServer.ValidateInterfaceVersion())
                return false;

            MAPIHelper mh = UtilitiesGetMAPIHelper.GetMAPIHelper();
            if (mh == null)
                return false;
            // Validate arguments
            item.Save();

            string emailEntryId = item.EntryID;
            // Recipients and sender come from the MAPI helper by EntryID.
            mh.GetRecipients(emailEntryId, out to, out cc, out bcc);


            mh.GetSenderNameAndAddress(emailEntryId, out senderName, out senderAddress);
            from = MakeNameAddress(senderName, senderAddress);
            // sentMessage is true when item.Sent is set and the helper says the item is not in
            // Sent Items.
            bool sentMessage = (!mh.MessageIsInSentItems(item.EntryID) && item.Sent);

            if (!sentMessage)
            {
                if (from.Length == 0)
                    from = MakeNameAddress(Session.CurrentUser.Name, GetSenderSMTPAddress(Session, Session.CurrentUser.Address));
                ParseNameAddress(to, ref senderName, ref senderAddress);
            }

            // Stops with a message when there is no sender for a sent message, or no recipients
            // otherwise.
            if ((sentMessage == true && from.Length == 0) ||
                (sentMessage == false && to.Length == 0 && cc.Length == 0 &&
                           bcc.Length == 0))
            {
                MessageBox.Show(UtilitiesResString.ResString("NO_ADDRESSES"),
                    UtilitiesResString.ResString("Valraria"));
                return false;
            }

            // If thay have chosen to exclude the addresses, then isntead of showing
            // those addresses in the dialog, we show the remaining addresses.
            {
                if (emailType != 0)
                {
                    TalkToServer ts = new TalkToServer();
                    string validEmailXml = "";
                    bool retValue = ts.GetValidEmailXml(ref validEmailXml, to, cc, bcc, emailType);
                    if (retValue)
                    {
                        ConvertXmlToString(validEmailXml, ref to, ref cc, ref bcc, emailTypeName, ref invalidatedEmail);
                        if ((sentMessage == true && from.Length == 0) ||
                            (sentMessage == false && to.Length == 0 && cc.Length == 0 && bcc.Length == 0))
                        {
                            MessageBox.Show(string.Format(UtilitiesResString.ResString("NO_PERMITTED_ADDRESSES"), Utilities.EncodeDisplayString(emailTypeName)));
                            invalidatedEmail = true;
                            return false;
                        }
                        item.To = to;
                        item.CC = cc;
                        item.BCC = bcc;

                        item.Recipients.ResolveAll();       // this is necessary to get the Recipient objects to refresh
                    }
                }
            }

            // Empty oppKeys returns true, but only after address filtering, which may already have
            // rewritten the item's recipients.
            if (oppKeys.Count == 0)
                return true;

            // Only a null subject becomes empty; no document name or description is sent from this
            // method.
            subject = item.Subject;
            if (subject == null)
                subject = "";

            // See if they sent it in HTML. If they sent it in HTML we want to pass it over as is...
            body = mh.GetBody(emailEntryId, out isHtml);

            if (isHtml == true && item.HTMLBody != null)
                body = item.HTMLBody;
            else if (isHtml == false && item.Body != null)
                body = item.Body;

            bool hasRegularAttachment = false;
            bool hasEmbeddedAttachment = false;
            // Attachment types are detected after the early return, so an empty key list skips
            // this work.
            DetectAttachemntType(item, ref hasRegularAttachment, ref hasEmbeddedAttachment);

            System.Collections.ArrayList attachmentList = new System.Collections.ArrayList();
            // IncludeAttachment true reads every attachment; otherwise only embedded images are
            // read, and only when some were detected.
            if (IncludeAttachment)
            {
                AddAllAttachments(mh, emailEntryId, ref attachmentList);

                LinkAttachmentCIDs(ref body, ref attachmentList);
            }
            else if (hasEmbeddedAttachment)
            {
                AddEmbeddedAttachments(item, mh, item.EntryID, ref attachmentList);
                LinkAttachmentCIDs(ref body, ref attachmentList);
            }
            
            DateTime receivedTime = item.ReceivedTime;
            DateTime sentOn = item.SentOn;
            if (item.ReceivedTime == DateTime.ParseExact("01/01/4501", "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture))
                receivedTime = item.SentOn;

            EmailItemInstance emailSaved = new EmailItemInstance(item,mh);


            // Log the details of the email to the server
            bool emailSaveOK1 = false;

            // Saves with note and tracking flags all false; success needs both the call and
            // emailSaveOK1.
            if (m_TalkToServer.SaveEmailAsDocument(oppKeys, sentMessage, receivedTime,
                from, to, cc, bcc, subject, body, isHtml, attachmentList, false,
                false, false, emailSaved, selectedOwner, selectedCategory, selectedReadaccess, ref emailSaveOK1))
            {
                if (emailSaveOK1)
                {
                    emailSaved.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
                    return true;
                }
            }

            m_TalkToServer.DiagnoseFailedCall();
            return false;
        }

        /// <summary>
        /// same as ConfirmSaveEmailDlg, except for Opportunities
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="them"></param>
        /// <returns>Indicates user choice: True if Ok, False if cancel</returns>
        public static bool ConfirmSaveEmailAsOppDocDlg(NameSpace Session, System.Collections.ArrayList emails,
            ref System.Collections.ArrayList them, bool hasRegularAttachment, ref Boolean includeRegularAttachemnt,
            ref string selectedOwner, ref string selectedCategory, ref string selectedReadaccess,
            bool HasMultipleSelects)
        {
            // Empty name and description are passed in and anything the dialog returns for them is
            // dropped.
            string strName ="";
            string strDescription="";

            return ConfirmSaveEmailAsOppDocDlg(Session, emails, ref them,
                hasRegularAttachment, ref includeRegularAttachemnt, ref selectedOwner, ref selectedCategory,
                ref selectedReadaccess, ref strName, ref strDescription, HasMultipleSelects);
        }

        /// <summary>
        /// same as ConfirmSaveEmailDlg, except for Opportunities
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="them"></param>
        /// <returns>Indicates user choice: True if Ok, False if cancel</returns>
        public static bool ConfirmSaveEmailAsOppDocDlg(NameSpace Session, System.Collections.ArrayList emails,
            ref System.Collections.ArrayList them, bool hasRegularAttachment, ref Boolean includeRegularAttachemnt,
            ref string selectedOwner, ref string selectedCategory, ref string selectedReadaccess,
            ref string strName, ref string strDescription)
        {
            // Forwards with the single-selection form of the opportunity dialog.
            bool bHasMultipleSelects = false;
            
            return ConfirmSaveEmailAsOppDocDlg(Session, emails, ref them,
                hasRegularAttachment, ref includeRegularAttachemnt, ref selectedOwner,
                ref selectedCategory, ref selectedReadaccess, ref strName, ref strDescription, bHasMultipleSelects);
        }

        /// <summary>
        /// same as ConfirmSaveEmailDlg, except for Opportunities
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="them"></param>
        /// <returns>Indicates user choice: True if Ok, False if cancel</returns>
        public static bool ConfirmSaveEmailAsOppDocDlg(NameSpace Session, System.Collections.ArrayList emails, 
            ref System.Collections.ArrayList them, bool hasRegularAttachment, ref Boolean includeRegularAttachemnt, 
            ref string selectedOwner, ref string selectedCategory, ref string selectedReadaccess, 
            ref string strName, ref string strDescription, bool HasMultipleSelects)
        {
            // Use the new save email dialog to ask the used what to save
            SaveEmail2OppDlg dlg = new SaveEmail2OppDlg(Session, emails, hasRegularAttachment, strName, HasMultipleSelects);

            // On OK the choices are copied out; on Cancel them and the ref values keep what the
            // caller passed.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                them.Clear();
                // Only entries left enabled are returned, as the opportunity objects themselves.
                foreach (SaveEmail2OppDlg.MaxOppEntry entry in dlg.ValrariaOpportunities)
                {
                    if (entry.Enabled)
                    {
                        them.Add(entry.Opportunity);
                    }
                }
                // Owner, category, read access, name, description and the attachment choice are
                // copied only on OK.
                includeRegularAttachemnt = dlg.includAttach;
                strName = dlg.EmailSubject;
                strDescription = dlg.Description;
                selectedOwner = dlg.SelectedOwner;
                selectedCategory = dlg.SelectedCategory;
                selectedReadaccess = dlg.SelectedReadAccess;
            }
            // Returns true only when the dialog closed with OK.
            return dlg.DialogResult == DialogResult.OK;
        }
        
        #endregion

        #region EmailSaveAsCSCaseDoc
        /// <summary>
        /// Calls TalkToServer.RelateDocumentWith to write the details of the given email to the server.
        /// Applies to CRM Cases.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="item"></param>
        /// <returns>True Indicates Save Success, False indicates failure</returns>
        public bool SaveEmailAsCSCaseDoc(NameSpace Session, _MailItem item,
            int emailType, string emailTypeName, ref bool invalidatedEmail)
        {
            // Same flow as SaveEmailAsOpportunityDoc, with the case dialog and case keys.
            string to = "", cc = "", bcc = "";
            string senderName = "", senderAddress = "";
            string from = "";
            string subject = "";
            string body = "";
            bool isHtml = false;

            bool sending_emails_excludes_attachments = Options.m_bIncludeAttachment;

            // verify that the server interface is the right version
            if (!m_TalkToServer.ValidateInterfaceVersion())
                return false;

            MAPIHelper mh = UtilitiesGetMAPIHelper.GetMAPIHelper();
            if (mh == null)
                return false;
            // Validate arguments
            item.Save();

            string emailEntryId = item.EntryID;
            // Recipients and sender come from Outlook, with the sending-account fallback when From
            // is empty.
            GetRecipients(item, out to, out cc, out bcc);

            senderName = item.SenderName;
            senderAddress = getSenderEmailAddress(item);
            from = MakeNameAddress(senderName, senderAddress);
            if (from.Length == 0 && item.SendUsingAccount != null)
            {
                senderName = item.SendUsingAccount.UserName;
                senderAddress = item.SendUsingAccount.SmtpAddress;
                if (senderName != senderAddress)
                    from = MakeNameAddress(senderName, senderAddress);
                else
                    from = item.SendUsingAccount.SmtpAddress;
            }
            // sentMessage is true when item.Sent is set and the helper says the item is not in
            // Sent Items; it chooses between sender and recipients.
            bool sentMessage = (!mh.MessageIsInSentItems(item.EntryID) && item.Sent);

            if (!sentMessage)
            {
                if (from.Length == 0)
                    from = MakeNameAddress(Session.CurrentUser.Name, GetSenderSMTPAddress(Session, Session.CurrentUser.Address));
                ParseNameAddress(to, ref senderName, ref senderAddress);
            }

            // Stops with a message when there is no address to save against.
            if ((sentMessage == true && from.Length == 0) ||
                (sentMessage == false && to.Length == 0 && cc.Length == 0 &&
                           bcc.Length == 0))
            {
                MessageBox.Show(UtilitiesResString.ResString("NO_ADDRESSES"),
                    UtilitiesResString.ResString("Valraria"));
                return false;
            }

            // If thay have chosen to exclude the addresses, then isntead of showing
            // those addresses in the dialog, we show the remaining addresses.
            {
                // Recipients may be filtered by the server by email type before the dialog.
                if (emailType != 0)
                {
                    TalkToServer ts = new TalkToServer();
                    string validEmailXml = "";
                    bool retValue = ts.GetValidEmailXml(ref validEmailXml, to, cc, bcc, emailType);
                    if (retValue)
                    {
                        ConvertXmlToString(validEmailXml, ref to, ref cc, ref bcc, emailTypeName, ref invalidatedEmail);
                        if ((sentMessage == true && from.Length == 0) ||
                            (sentMessage == false && to.Length == 0 && cc.Length == 0 && bcc.Length == 0))
                        {
                            MessageBox.Show(string.Format(UtilitiesResString.ResString("NO_PERMITTED_ADDRESSES"), Utilities.EncodeDisplayString(emailTypeName)));
                            invalidatedEmail = true;
                            return false;
                        }
                        item.To = to;
                        item.CC = cc;
                        item.BCC = bcc;

                        item.Recipients.ResolveAll();       // this is necessary to get the Recipient objects to refresh
                    }
                }
            }


            string selectedOwner = "";
            string selectedCatgory = "";
            string selectedReadAccess = "";
            string strName = "";
            string strDescription = "";
            System.Collections.ArrayList names = new System.Collections.ArrayList();
            System.Collections.ArrayList emails = new System.Collections.ArrayList();
            string sendToName = "";
            string strEmailAddress = "";

            // The list passed to the case dialog comes from the sender when sentMessage is true,
            // otherwise from To, CC and BCC.
            if (sentMessage)
            {
                ParseNameAddress(from, ref sendToName, ref strEmailAddress);
                names.Add(strEmailAddress);
            }
            else
            {
                ParseNameAddressList(to, ref emails, ref names);
                ParseNameAddressList(cc, ref emails, ref names);
                ParseNameAddressList(bcc, ref emails, ref names);
            }

            System.Collections.ArrayList dlgResultsOpportunities = new System.Collections.ArrayList();
            bool hasRegularAttachment = false;
            bool hasEmbeddedAttachment = false;
            // The regular-attachment flag goes to the dialog, and the embedded flag is used after
            // it.
            DetectAttachemntType(item, ref hasRegularAttachment, ref hasEmbeddedAttachment);

            if (String.IsNullOrEmpty(item.Subject))
                strName = "";
            else if (item.Subject.Length > 0 && String.IsNullOrEmpty(item.Subject.Trim()))
                strName = "";
            else
                strName = item.Subject;
            // Cancel returns false; OK with no cases chosen returns true without saving.
            if (!ConfirmSaveEmailAsCaseDocDlg(Session, names, ref dlgResultsOpportunities,
                hasRegularAttachment, ref sending_emails_excludes_attachments, ref selectedOwner, ref selectedCatgory,
                ref selectedReadAccess, ref strName, ref strDescription))
                return false;
            if (dlgResultsOpportunities.Count == 0)
                return true;

            System.Collections.ArrayList opportunityKeys = new System.Collections.ArrayList();
            for (int i = 0; i < dlgResultsOpportunities.Count; i++)
            {
                // Each chosen entry is cast to ValrariaCSCase and only its Key is sent.
                opportunityKeys.Add(((ValrariaCSCase)dlgResultsOpportunities[i]).Key);
            }

            // Only a null subject becomes empty; the dialog's name is sent separately.
            subject = item.Subject;
            if (subject == null)
                subject = "";

            // See if they sent it in HTML. If they sent it in HTML we want to pass it over as is...
            body = mh.GetBody(emailEntryId, out isHtml);

            // Outlook's body of the kind the helper reported replaces the helper's body when not
            // null.
            if (isHtml == true && item.HTMLBody != null)
                body = item.HTMLBody;
            else if (isHtml == false && item.Body != null)
                body = item.Body;


            // All attachments when the dialog's choice is true, otherwise embedded images when
            // detected.
            System.Collections.ArrayList attachmentList = new System.Collections.ArrayList();
            if (sending_emails_excludes_attachments)
            {
                AddAllAttachments(mh, emailEntryId, ref attachmentList);

                LinkAttachmentCIDs(ref body, ref attachmentList);
            }
            else if (hasEmbeddedAttachment)
            {
                AddEmbeddedAttachments(item, mh, item.EntryID, ref attachmentList);
                LinkAttachmentCIDs(ref body, ref attachmentList);
            }

            // ReceivedTime is used unless it equals the fixed date parsed here, in which case
            // SentOn is used.
            DateTime receivedTime = item.ReceivedTime;
            DateTime sentOn = item.SentOn;
            if (item.ReceivedTime == DateTime.ParseExact("01/01/4501", "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture))
                receivedTime = item.SentOn;

            EmailItemInstance emailSaved = new EmailItemInstance(item, mh);

            // Log the details of the email to the server
            bool emailSaveOK1 = false;
            // Note and tracking flags are false; the dialog's name and description are passed.
            if (m_TalkToServer.SaveEmailAsDocument(opportunityKeys, sentMessage, receivedTime,
                from, to, cc, bcc, subject, body, isHtml, attachmentList, false,
                false, false, emailSaved, selectedOwner, selectedCatgory, selectedReadAccess, ref emailSaveOK1,
                strName, strDescription))
            {
                // Success needs both the call result and emailSaveOK1; otherwise
                // DiagnoseFailedCall runs and false is returned.
                if (emailSaveOK1)
                {
                    emailSaved.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
                    return true;
                }
            }
            m_TalkToServer.DiagnoseFailedCall();
            return false;

        }

        /// <summary>
        /// Logs an email item to the server with as a document associated with the speled crm cases in the emails.
        /// Applies to CRM cases.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="csKeys">Case keys for the email to be applied to</param>
        /// <param name="item"></param>
        /// <returns>True Indicates Operation Success, False indicates failure</returns>
        public bool SaveEmailsAsCSCaseDoc(NameSpace Session,
            System.Collections.ArrayList csKeys, _MailItem item,
            int emailType, string emailTypeName, ref bool invalidatedEmail,
            bool IncludeAttachment, string selectedOwner, string selectedCategory, string selectedReadAccess)
        {
            // Saves against case keys the caller already chose, with no dialog.
            string to = "", cc = "", bcc = "";
            string senderName = "", senderAddress = "";
            string from = "";
            string subject = "";
            string body = "";
            bool isHtml = false;

            // verify that the server interface is the right version
            if (!m_TalkToServer.ValidateInterfaceVersion())
                return false;

            MAPIHelper mh = UtilitiesGetMAPIHelper.GetMAPIHelper();
            if (mh == null)
                return false;
            // Validate arguments
            item.Save();

            string emailEntryId = item.EntryID;
            // Recipients and sender come from the MAPI helper by EntryID.
            mh.GetRecipients(emailEntryId, out to, out cc, out bcc);


            mh.GetSenderNameAndAddress(emailEntryId, out senderName, out senderAddress);
            from = MakeNameAddress(senderName, senderAddress);

            // sentMessage is true when item.Sent is set and the helper says the item is not in
            // Sent Items.
            bool sentMessage = (!mh.MessageIsInSentItems(item.EntryID) && item.Sent);

            if (!sentMessage)
            {
                if (from.Length == 0)
                    from = MakeNameAddress(Session.CurrentUser.Name, GetSenderSMTPAddress(Session, Session.CurrentUser.Address));
                ParseNameAddress(to, ref senderName, ref senderAddress);
            }

            // Stops with a message when there is no address to save against.
            if ((sentMessage == true && from.Length == 0) ||
                (sentMessage == false && to.Length == 0 && cc.Length == 0 &&
                           bcc.Length == 0))
            {
                MessageBox.Show(UtilitiesResString.ResString("NO_ADDRESSES"),
                    UtilitiesResString.ResString("Valraria"));
                return false;
            }

            // If thay have chosen to exclude the addresses, then isntead of showing
            // those addresses in the dialog, we show the remaining addresses.
            {
                // Recipients may be filtered by the server by email type, with the result written
                // back to the item.
                if (emailType != 0)
                {
                    TalkToServer ts = new TalkToServer();
                    string validEmailXml = "";
                    bool retValue = ts.GetValidEmailXml(ref validEmailXml, to, cc, bcc, emailType);
                    if (retValue)
                    {
                        ConvertXmlToString(validEmailXml, ref to, ref cc, ref bcc, emailTypeName, ref invalidatedEmail);
                        if ((sentMessage == true && from.Length == 0) ||
                            (sentMessage == false && to.Length == 0 && cc.Length == 0 && bcc.Length == 0))
                        {
                            MessageBox.Show(string.Format(UtilitiesResString.ResString("NO_PERMITTED_ADDRESSES"), Utilities.EncodeDisplayString(emailTypeName)));
                            invalidatedEmail = true;
                            return false;
                        }
                        item.To = to;
                        item.CC = cc;
                        item.BCC = bcc;

                        item.Recipients.ResolveAll();       // this is necessary to get the Recipient objects to refresh
                    }
                }
            }

            System.Collections.ArrayList names = new System.Collections.ArrayList();
            System.Collections.ArrayList emails = new System.Collections.ArrayList();
            string sendToName = "";
            string strEmailAddress = "";

            if (sentMessage)
            {
                ParseNameAddress(from, ref sendToName, ref strEmailAddress);
                names.Add(strEmailAddress);
            }
            else
            {
                ParseNameAddressList(to, ref emails, ref names);
                ParseNameAddressList(cc, ref emails, ref names);
                ParseNameAddressList(bcc, ref emails, ref names);
            }

            // Empty csKeys returns true after the item was saved and possibly filtered.
            if (csKeys.Count == 0)
                return true;

            // The caller's list is used directly as the key list.
            System.Collections.ArrayList opportunityKeys = csKeys;

            subject = item.Subject;
            if (subject == null)
                subject = "";

            // See if they sent it in HTML. If they sent it in HTML we want to pass it over as is...
            body = mh.GetBody(emailEntryId, out isHtml);

            if (isHtml == true && item.HTMLBody != null)
                body = item.HTMLBody;
            else if (isHtml == false && item.Body != null)
                body = item.Body;


            System.Collections.ArrayList attachmentList = new System.Collections.ArrayList();
            bool hasRegularAttachment = false;
            bool hasEmbeddedAttachment = false;
            // Attachment types are detected only to learn whether embedded images exist.
            DetectAttachemntType(item, ref hasRegularAttachment, ref hasEmbeddedAttachment);
            // IncludeAttachment true reads every attachment; otherwise only embedded images, when
            // detected.
            if (IncludeAttachment)
            {
                AddAllAttachments(mh, emailEntryId, ref attachmentList);

                LinkAttachmentCIDs(ref body, ref attachmentList);
            }
            else if (hasEmbeddedAttachment)
            {
                AddEmbeddedAttachments(item, mh, item.EntryID, ref attachmentList);
                LinkAttachmentCIDs(ref body, ref attachmentList);
            }

            // ReceivedTime is used unless it equals the fixed date parsed here, in which case
            // SentOn is used.
            DateTime receivedTime = item.ReceivedTime;
            DateTime sentOn = item.SentOn;
            if (item.ReceivedTime == DateTime.ParseExact("01/01/4501", "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture))
                receivedTime = item.SentOn;

            EmailItemInstance emailSaved = new EmailItemInstance(item, mh);

            // Log the details of the email to the server
            bool emailSaveOK1 = false;
            // Saves with note and tracking flags false and no name or description; success needs
            // emailSaveOK1 too.
            if (m_TalkToServer.SaveEmailAsDocument(opportunityKeys, sentMessage, receivedTime,
                from, to, cc, bcc, subject, body, isHtml, attachmentList, false,
                false, false, emailSaved, selectedOwner, selectedCategory, selectedReadAccess, ref emailSaveOK1))
            {
                if (emailSaveOK1)
                {
                    emailSaved.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
                    return true;
                }
            }
            m_TalkToServer.DiagnoseFailedCall();
            return false;
        }

        #region Cases
        /// <summary>
        /// same as ConfirmSaveEmailDlg, except for Cases
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="them"></param>
        /// <returns>Indicates user choice: True if Ok, False if cancel</returns>
        public static bool ConfirmSaveEmailAsCaseDocDlg(NameSpace Session, System.Collections.ArrayList emails,
            ref System.Collections.ArrayList them, bool hasRegularAttachment, ref Boolean includeRegularAttachemnt,
            ref string selectedOwner, ref string selectedCategory, ref string selectedReadaccess,
            bool HasMultipleSelects)
        {
            // Empty name and description are passed in and anything the dialog returns for them is
            // dropped.
            string strName = "";
            string strDescription = "";

            return ConfirmSaveEmailAsCaseDocDlg(Session, emails, ref them,
                hasRegularAttachment, ref includeRegularAttachemnt, ref selectedOwner, ref selectedCategory,
                ref selectedReadaccess, ref strName, ref strDescription, HasMultipleSelects);
        }

        /// <summary>
        /// same as ConfirmSaveEmailDlg, except for Cases
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="them"></param>
        /// <returns>Indicates user choice: True if Ok, False if cancel</returns>
        public static bool ConfirmSaveEmailAsCaseDocDlg(NameSpace Session, System.Collections.ArrayList emails,
            ref System.Collections.ArrayList them, bool hasRegularAttachment, ref Boolean includeRegularAttachemnt,
            ref string selectedOwner, ref string selectedCategory, ref string selectedReadaccess, 
            ref string strName, ref string strDescription)
        {
            // Forwards with the single-selection form of the case dialog.
            bool bHasMultipleSelects = false;

            return ConfirmSaveEmailAsCaseDocDlg(Session, emails, ref them,
                hasRegularAttachment, ref includeRegularAttachemnt, ref selectedOwner,
                ref selectedCategory, ref selectedReadaccess, ref strName, ref strDescription, bHasMultipleSelects);
        }

        /// <summary>
        /// same as ConfirmSaveEmailDlg, except for Cases
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="them"></param>
        /// <returns>Indicates user choice: True if Ok, False if cancel</returns>
        public static bool ConfirmSaveEmailAsCaseDocDlg(NameSpace Session, System.Collections.ArrayList emails,
            ref System.Collections.ArrayList them, bool hasRegularAttachment, ref Boolean includeRegularAttachemnt,
            ref string selectedOwner, ref string selectedCategory, ref string selectedReadaccess,
            ref string strName, ref string strDescription, bool HasMultipleSelects)
        {
            // Use the new save email dialog to ask the used what to save
            SaveEmail2CSCaseDlg dlg = new SaveEmail2CSCaseDlg(Session, emails, hasRegularAttachment, strName, HasMultipleSelects);

            // On OK the choices are copied out; on Cancel them and the ref values keep what the
            // caller passed.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                them.Clear();
                // Only entries left enabled are returned, as the case objects themselves.
                foreach (SaveEmail2CSCaseDlg.MaxCaseEntry entry in dlg.ValrariaCases)
                {
                    if (entry.Enabled)
                    {
                        them.Add(entry.Case);
                    }
                }
                // Owner, category, read access, name, description and the attachment choice are
                // copied only on OK.
                includeRegularAttachemnt = dlg.includAttach;
                strName = dlg.EmailSubject;
                strDescription = dlg.Description;
                selectedOwner = dlg.SelectedOwner;
                selectedCategory = dlg.SelectedCategory;
                selectedReadaccess = dlg.SelectedReadAccess;
            }
            // Returns true only when the dialog closed with OK.
            return dlg.DialogResult == DialogResult.OK;
        }

        #endregion Cases
        #endregion


        #region EmailSaveAsLeadDoc
        /// <summary>
        /// Calls TalkToServer.RelateDocumentWith to write the details of the given email to the server.
        /// Applies to leads.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="item"></param>
        /// <returns>True Indicates Save Success, False indicates failure</returns>
        public bool SaveEmailAsLeadDoc(NameSpace Session, _MailItem item,
            int emailType, string emailTypeName, ref bool invalidatedEmail)
        {
            // Like the opportunity and case saves, except that with confirmation off the leads are
            // found by searching the server instead of through a dialog.
            string to = "", cc = "", bcc = "";
            string senderName = "", senderAddress = "";
            string from = "";
            string subject = "";
            string body = "";
            bool isHtml = false;

            // When true after the dialog, every attachment is read and linked into the body.
            bool sending_emails_excludes_attachments = Options.m_bIncludeAttachment;

            // verify that the server interface is the right version
            if (!m_TalkToServer.ValidateInterfaceVersion())
                return false;

            // Read after the version check; it decides between the lead dialog and the server
            // search below.
            bool _bConfirmEmail = Options.m_bConfirmEmail;

            MAPIHelper mh = UtilitiesGetMAPIHelper.GetMAPIHelper();
            if (mh == null)
                return false;

            // Validate arguments
            item.Save();

            string emailEntryId = item.EntryID;
            // Recipients and sender come from Outlook, with the sending-account fallback when From
            // is empty.
            GetRecipients(item, out to, out cc, out bcc);

            senderName = item.SenderName;
            senderAddress = getSenderEmailAddress(item);
            from = MakeNameAddress(senderName, senderAddress);
            if (from.Length == 0 && item.SendUsingAccount != null)
            {
                senderName = item.SendUsingAccount.UserName;
                senderAddress = item.SendUsingAccount.SmtpAddress;
                if (senderName != senderAddress)
                    from = MakeNameAddress(senderName, senderAddress);
                else
                    from = item.SendUsingAccount.SmtpAddress;
            }
            // sentMessage is true when item.Sent is set and the helper says the item is not in
            // Sent Items.
            bool sentMessage = (!mh.MessageIsInSentItems(item.EntryID) && item.Sent);

            if (!sentMessage)
            {
                if (from.Length == 0)
                    from = MakeNameAddress(Session.CurrentUser.Name, GetSenderSMTPAddress(Session, Session.CurrentUser.Address));
                ParseNameAddress(to, ref senderName, ref senderAddress);
            }

            // Stops with a message when there is no address to save against.
            if ((sentMessage == true && from.Length == 0) ||
                (sentMessage == false && to.Length == 0 && cc.Length == 0 &&
                           bcc.Length == 0))
            {
                MessageBox.Show(UtilitiesResString.ResString("NO_ADDRESSES"),
                    UtilitiesResString.ResString("Valraria"));
                return false;
            }

            // If thay have chosen to exclude the addresses, then isntead of showing
            // those addresses in the dialog, we show the remaining addresses.
            {
                // Recipients may be filtered by the server by email type, with the result written
                // back to the item.
                if (emailType != 0)
                {
                    TalkToServer ts = new TalkToServer();
                    string validEmailXml = "";
                    bool retValue = ts.GetValidEmailXml(ref validEmailXml, to, cc, bcc, emailType);
                    if (retValue)
                    {
                        ConvertXmlToString(validEmailXml, ref to, ref cc, ref bcc, emailTypeName, ref invalidatedEmail);
                        if ((sentMessage == true && from.Length == 0) ||
                            (sentMessage == false && to.Length == 0 && cc.Length == 0 && bcc.Length == 0))
                        {
                            MessageBox.Show(string.Format(UtilitiesResString.ResString("NO_PERMITTED_ADDRESSES"), Utilities.EncodeDisplayString(emailTypeName)));
                            invalidatedEmail = true;
                            return false;
                        }
                        item.To = to;
                        item.CC = cc;
                        item.BCC = bcc;

                        item.Recipients.ResolveAll();       // this is necessary to get the Recipient objects to refresh
                    }
                }
            }


            System.Collections.ArrayList dlgResults = new System.Collections.ArrayList();
            System.Collections.ArrayList namesToShowInDialog = new System.Collections.ArrayList();
            System.Collections.ArrayList emails = new System.Collections.ArrayList();
            string selectedOwner = "";
            string selectedCatgory = "";
            string selectedReadAccess = "";
            string strName = "";
            string strDescription = "";
            string sendToName = "";
            string strEmailAddress = "";

            // The sender alone when sentMessage is true, otherwise every To, CC and BCC entry,
            // with names and addresses at matching indices.
            if (sentMessage)
            {
                ParseNameAddress(from, ref sendToName, ref strEmailAddress);
                emails.Add(strEmailAddress);
                namesToShowInDialog.Add(sendToName);
            }
            else
            {
                ParseNameAddressList(to, ref namesToShowInDialog, ref emails);
                ParseNameAddressList(cc, ref namesToShowInDialog, ref emails);
                ParseNameAddressList(bcc, ref namesToShowInDialog, ref emails);
            }

            bool hasRegularAttachment = false;
            bool hasEmbeddedAttachment = false;
            // Fills the attachment flags; the regular flag goes to the dialog and the embedded
            // flag is used after it.
            int attachmentNumber = DetectAttachemntType(item, ref hasRegularAttachment, ref hasEmbeddedAttachment);

            // The offered document name follows the blank-subject rule.
            if (String.IsNullOrEmpty(item.Subject))
                strName = "";
            else if (item.Subject.Length > 0 && String.IsNullOrEmpty(item.Subject.Trim()))
                strName = "";
            else
                strName = item.Subject;

            // Subject and body are read before the branch, since both the dialog and the search
            // path need them.
            subject = item.Subject;
            if (subject == null)
                subject = "";

            // See if they sent it in HTML. If they sent it in HTML we want to pass it over as is...
            body = mh.GetBody(emailEntryId, out isHtml);

            // Outlook's body of the kind the helper reported replaces the helper's body when not
            // null.
            if (isHtml == true && item.HTMLBody != null)
                body = item.HTMLBody;
            else if (isHtml == false && item.Body != null)
                body = item.Body;

            // With confirmation on, the user picks leads; Cancel returns false.
            if (_bConfirmEmail == true)
            {
                if (!ConfirmSaveEmailAsLeadDocDlg(Session, emails, namesToShowInDialog, ref dlgResults, 
                    hasRegularAttachment, ref sending_emails_excludes_attachments, ref selectedOwner, ref selectedCatgory, 
                    ref selectedReadAccess, ref strName, ref strDescription))
                    return false;
            }
            else			// don't show the dialog box, just do the search for them
            {
                // Searches leads by the collected addresses on a new TalkToServer, and every lead
                // found becomes a target.
                TalkToServer ts = new TalkToServer();
                System.Collections.ArrayList clientEntries = new System.Collections.ArrayList();
                System.Collections.ArrayList extraEntries1 = new System.Collections.ArrayList();
                System.Collections.ArrayList extraEntries2 = new System.Collections.ArrayList();
                bool retValue = ts.SearchLeads(TalkToServer.SearchClientsHow.ByEmail, emails, ref clientEntries, ref extraEntries1, ref extraEntries2);
                if (retValue == true)
                {
                    if (clientEntries != null && clientEntries.Count > 0)
                    {
                        for (int i = 0; i < clientEntries.Count; i++)
                            dlgResults.Add(clientEntries[i]);
                    }
                    else
                    {
                        // With no lead found, the prompt names the first collected address;
                        // answering No, or a failed lead save, returns false.
                        String msgClient = String.Format(UtilitiesResString.ResString("NO_LEAD_ENTRY_WITH_ADDRESS"), emails[0]);

                        DialogResult dialogResult = MessageBox.Show(msgClient, UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);
                        if (dialogResult == DialogResult.Yes)
                        {

                            LeadSaver ls = new LeadSaver();
                            ValrariaLead aLead = null;
                            ls.m_bPopExistsMessage = false;		// no need to see if the contact exists, they just told us it does not.
                            bool bBeenModified = false;
                            // The new lead is built from senderAddress and senderName, which on a
                            // recipient save were taken from the To string earlier.
                            Microsoft.Office.Interop.Outlook.ContactItem aCI = UtilitiesMakeContactItemFromNameAndAddress.MakeContactItemFromNameAndAddress(Session, senderAddress, senderName, ref bBeenModified);
                            if (ls.SaveLeadToValraria(Session, aCI, out aLead))
                            {
                                dlgResults.Add(aLead);
                            }
                            else
                                return false;

                        }
                        else return false;
                    }
                }
                else
                    ts.DiagnoseFailedCall();
                // If the search call itself fails, DiagnoseFailedCall runs and dlgResults stays
                // empty, so the method returns true below without saving.
                clientEntries.Clear();
                // Without the dialog the document name is the subject itself.
                strName = subject;
            }

            // With no lead selected there is nothing to save, and this counts as success.
            if (dlgResults.Count == 0)
                return true;

            // Only the Key of each chosen or found lead is sent.
            System.Collections.ArrayList leadKeys = new System.Collections.ArrayList();
            for (int i = 0; i < dlgResults.Count; i++)
            {
                leadKeys.Add(((ValrariaLead)dlgResults[i]).Key);
            }
            // All attachments when the choice is true, otherwise embedded images when detected.
            System.Collections.ArrayList attachmentList = new System.Collections.ArrayList();
            if (sending_emails_excludes_attachments)
            {
                AddAllAttachments(mh, emailEntryId, ref attachmentList);

                LinkAttachmentCIDs(ref body, ref attachmentList);
            }
            else if (hasEmbeddedAttachment)
            {
                AddEmbeddedAttachments(item, mh, item.EntryID, ref attachmentList);
                LinkAttachmentCIDs(ref body, ref attachmentList);
            }

            // ReceivedTime is used unless it equals the fixed date parsed here, in which case
            // SentOn is used.
            DateTime receivedTime = item.ReceivedTime;
            DateTime sentOn = item.SentOn;
            if (item.ReceivedTime == DateTime.ParseExact("01/01/4501", "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture))
                receivedTime = item.SentOn;

            EmailItemInstance emailSaved = new EmailItemInstance(item, mh);

            // Log the details of the email to the server
            bool emailSaveOK1 = false;
            // Note and tracking flags are false; the name and description are passed along.
            if (m_TalkToServer.SaveEmailAsDocument(leadKeys, sentMessage, receivedTime,
                from, to, cc, bcc, subject, body, isHtml, attachmentList, false,
                false, false, emailSaved, selectedOwner, selectedCatgory, selectedReadAccess, ref emailSaveOK1,
                strName, strDescription))
            {
                // Success needs both the call result and emailSaveOK1; otherwise
                // DiagnoseFailedCall runs and false is returned.
                if (emailSaveOK1)
                {
                    emailSaved.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
                    return true;
                }
            }
            m_TalkToServer.DiagnoseFailedCall();
            return false;

        }

        /// <summary>
        /// Logs the selected email to the server as a document associated with the selected lead id numbers in the email.
        /// Applies to leads.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="leadKeys">Selected lead keys</param>
        /// <returns>True Indicates Write Success, False indicates failure</returns>
        public bool SaveEmailsAsLeadDoc(NameSpace Session, System.Collections.ArrayList leadKeys,
             _MailItem item, int emailType, string emailTypeName, ref bool invalidatedEmail,
             bool IncludeAttachment, string selectedOwner, string selectedCategory, string selectedReadAccess)
        {
            // Saves against lead keys the caller already chose, with no dialog or search.
            string to = "", cc = "", bcc = "";
            string senderName = "", senderAddress = "";
            string from = "";
            string subject = "";
            string body = "";
            bool isHtml = false;

            // verify that the server interface is the right version
            if (!m_TalkToServer.ValidateInterfaceVersion())
                return false;

            MAPIHelper mh = UtilitiesGetMAPIHelper.GetMAPIHelper();
            if (mh == null)
                return false;

            // Validate arguments
            item.Save();

            string emailEntryId = item.EntryID;
            // Recipients and sender come from the MAPI helper by EntryID.
            mh.GetRecipients(emailEntryId, out to, out cc, out bcc);


            mh.GetSenderNameAndAddress(emailEntryId, out senderName, out senderAddress);
            from = MakeNameAddress(senderName, senderAddress);
            // sentMessage is true when item.Sent is set and the helper says the item is not in
            // Sent Items.
            bool sentMessage = (!mh.MessageIsInSentItems(item.EntryID) && item.Sent);

            if (!sentMessage)
            {
                if (from.Length == 0)
                    from = MakeNameAddress(Session.CurrentUser.Name, GetSenderSMTPAddress(Session, Session.CurrentUser.Address));
                ParseNameAddress(to, ref senderName, ref senderAddress);
            }

            // Stops with a message when there is no address to save against.
            if ((sentMessage == true && from.Length == 0) ||
                (sentMessage == false && to.Length == 0 && cc.Length == 0 &&
                           bcc.Length == 0))
            {
                MessageBox.Show(UtilitiesResString.ResString("NO_ADDRESSES"),
                    UtilitiesResString.ResString("Valraria"));
                return false;
            }

            // If thay have chosen to exclude the addresses, then isntead of showing
            // those addresses in the dialog, we show the remaining addresses.
            {
                // Recipients may be filtered by the server by email type, with the result written
                // back to the item.
                if (emailType != 0)
                {
                    TalkToServer ts = new TalkToServer();
                    string validEmailXml = "";
                    bool retValue = ts.GetValidEmailXml(ref validEmailXml, to, cc, bcc, emailType);
                    if (retValue)
                    {
                        ConvertXmlToString(validEmailXml, ref to, ref cc, ref bcc, emailTypeName, ref invalidatedEmail);
                        if ((sentMessage == true && from.Length == 0) ||
                            (sentMessage == false && to.Length == 0 && cc.Length == 0 && bcc.Length == 0))
                        {
                            MessageBox.Show(string.Format(UtilitiesResString.ResString("NO_PERMITTED_ADDRESSES"), Utilities.EncodeDisplayString(emailTypeName)));
                            invalidatedEmail = true;
                            return false;
                        }
                        item.To = to;
                        item.CC = cc;
                        item.BCC = bcc;

                        item.Recipients.ResolveAll();       // this is necessary to get the Recipient objects to refresh
                    }
                }
            }

            // Empty leadKeys returns true after the item was saved and possibly filtered.
            if (leadKeys.Count == 0)
                return true;

            subject = item.Subject;
            if (subject == null)
                subject = "";

            // See if they sent it in HTML. If they sent it in HTML we want to pass it over as is...
            body = mh.GetBody(emailEntryId, out isHtml);

            if (isHtml == true && item.HTMLBody != null)
                body = item.HTMLBody;
            else if (isHtml == false && item.Body != null)
                body = item.Body;

            bool hasRegularAttachment = false;
            bool hasEmbeddedAttachment = false;
            // Attachment types are detected only to learn whether embedded images exist.
            DetectAttachemntType(item, ref hasRegularAttachment, ref hasEmbeddedAttachment);

            System.Collections.ArrayList attachmentList = new System.Collections.ArrayList();
            // IncludeAttachment true reads every attachment; otherwise only embedded images, when
            // detected.
            if (IncludeAttachment)
            {
                AddAllAttachments(mh, emailEntryId, ref attachmentList);

                LinkAttachmentCIDs(ref body, ref attachmentList);
            }
            else if (hasEmbeddedAttachment)
            {
                AddEmbeddedAttachments(item, mh, item.EntryID, ref attachmentList);
                LinkAttachmentCIDs(ref body, ref attachmentList);
            }

            // ReceivedTime is used unless it equals the fixed date parsed here, in which case
            // SentOn is used.
            DateTime receivedTime = item.ReceivedTime;
            DateTime sentOn = item.SentOn;
            if (item.ReceivedTime == DateTime.ParseExact("01/01/4501", "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture))
                receivedTime = item.SentOn;

            EmailItemInstance emailSaved = new EmailItemInstance(item, mh);

            // Log the details of the email to the server
            bool emailSaveOK1 = false;
            // Saves with note and tracking flags false and no name or description; success needs
            // emailSaveOK1 too.
            if (m_TalkToServer.SaveEmailAsDocument(leadKeys, sentMessage, receivedTime,
                from, to, cc, bcc, subject, body, isHtml, attachmentList, false,
                false, false, emailSaved, selectedOwner, selectedCategory, selectedReadAccess, ref emailSaveOK1))
            {
                if (emailSaveOK1)
                {
                    emailSaved.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
                    return true;
                }
            }
            m_TalkToServer.DiagnoseFailedCall();
            return false;

        }

        #region lead
        /// <summary>
        /// same as ConfirmSaveEmailDlg, except for Leads
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="names"></param>
        /// <param name="them"></param>
        /// <returns>Indicates user choice: True if Ok, False if cancel</returns>
        public static bool ConfirmSaveEmailAsLeadDocDlg(NameSpace Session, System.Collections.ArrayList emails,
            System.Collections.ArrayList names, ref System.Collections.ArrayList them,
            bool hasRegularAttachment,
            ref Boolean includeRegularAttachemnt,
            ref string selectedOwner, ref string selectedCategory, ref string selectedReadAccess,
            bool HasMultipleSelects)
        {
            // Empty name and description are passed in and anything the dialog returns for them is
            // dropped.
            string strName="";
            string strDescription="";

            return ConfirmSaveEmailAsLeadDocDlg(Session, emails, names, ref them,
                hasRegularAttachment, ref includeRegularAttachemnt, ref selectedOwner, ref selectedCategory,
                ref selectedReadAccess, ref strName, ref strDescription, HasMultipleSelects);
        }

        /// <summary>
        /// same as ConfirmSaveEmailDlg, except for Leads
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="names"></param>
        /// <param name="them"></param>
        /// <returns>Indicates user choice: True if Ok, False if cancel</returns>
        public static bool ConfirmSaveEmailAsLeadDocDlg(NameSpace Session, System.Collections.ArrayList emails,
            System.Collections.ArrayList names, ref System.Collections.ArrayList them,
            bool hasRegularAttachment,
            ref Boolean includeRegularAttachemnt,
            ref string selectedOwner, ref string selectedCategory, ref string selectedReadAccess, 
            ref string strName, ref string strDescription)
        {
            // Forwards with the single-selection form of the lead dialog.
            bool bHasMultipleSelects = false;

            return ConfirmSaveEmailAsLeadDocDlg(Session, emails, names, ref them,
                hasRegularAttachment, ref includeRegularAttachemnt, ref selectedOwner, ref selectedCategory,
                ref selectedReadAccess, ref strName, ref strDescription, bHasMultipleSelects);
        }

        /// <summary>
        /// same as ConfirmSaveEmailDlg, except for Leads
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="emails"></param>
        /// <param name="names"></param>
        /// <param name="them"></param>
        /// <returns>Indicates user choice: True if Ok, False if cancel</returns>
        public static bool ConfirmSaveEmailAsLeadDocDlg(NameSpace Session, System.Collections.ArrayList emails,
            System.Collections.ArrayList names, ref System.Collections.ArrayList them,
            bool hasRegularAttachment,
            ref Boolean includeRegularAttachemnt,
            ref string selectedOwner, ref string selectedCategory, ref string selectedReadAccess,
            ref string strName, ref string strDescription, bool HasMultipleSelects)
        {

            // Use the new save email dialog to ask the used what to save
            SaveEmail2LeadDlg dlg = new SaveEmail2LeadDlg(Session, emails, names, hasRegularAttachment, strName, HasMultipleSelects);

            // The lead dialog gets names as well as addresses. On OK the choices are copied out;
            // on Cancel them and the ref values keep what the caller passed.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                them.Clear();
                // Only entries left enabled are returned, as the lead objects themselves.
                foreach (SaveEmail2LeadDlg.MaxLeadEntry entry in dlg.ValrariaLeads)
                {
                    if (entry.Enabled)
                    {
                        them.Add(entry.Lead);
                    }
                }
                // Owner, read access, name, description and the attachment choice are copied only
                // on OK.
                includeRegularAttachemnt = dlg.includAttach;
                strName = dlg.EmailSubject;
                strDescription = dlg.Description;
                selectedOwner = dlg.SelectedOwner;
                selectedReadAccess = dlg.SelectedReadAccess;
            }
            // Returns true only when the dialog closed with OK.
            return dlg.DialogResult == DialogResult.OK;
        }
        #endregion lead
        #endregion EmailSaveAsLeadDoc

        #region "Misc"

        /// <summary>
        /// if the email type is set, xml of the email is web-return.
        ///  this method will convert xml to plain string for to, cc and bcc.
        /// </summary>
        /// <param name="emailXML"></param>
        /// <param name="to"></param>
        /// <param name="cc"></param>
        /// <param name="bcc"></param>
        private void ConvertXmlToString(string emailXML, ref string to, ref string cc, ref string bcc,
            string emailTypeName, ref bool invalidatedEmail)
        {
            // Expects the first node to be an Email element whose To, CC and BCC children carry
            // the new lists in a Value attribute. Example: <Email><To Value="x"/></Email> sets to
            // to "x" and leaves cc and bcc as they were.
            System.IO.StringReader stringReader = new System.IO.StringReader(emailXML);
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stringReader);
            // The unfiltered lists are kept so that, after parsing, the addresses the server
            // dropped can be found.
            string preTo = to;
            string preCC = cc;
            string preBcc = bcc;
    

            // If the first node is not the Email element, for example an XML declaration, nothing
            // is parsed and the lists stay unchanged.
            if (reader.Read())
            {
                if ((reader.NodeType == System.Xml.XmlNodeType.Element) &&
               (string.Compare(reader.Name, "Email") == 0))
                {
                    // Every following node is checked by name; the first matching call wins, and
                    // the empty bodies only stop the else-if chain.
                    while (reader.Read())
                    {
                        if (RetrieveAndDecodeElementValueFromReader(ref reader, "To", ref to)) { }
                        else if (RetrieveAndDecodeElementValueFromReader(ref reader, "CC", ref cc)) { }
                        else if (RetrieveAndDecodeElementValueFromReader(ref reader, "BCC", ref bcc)) { }
                    }
                }
            }

             // invalidatedEmail is overwritten with the comparison result: true only when a
             // warning about dropped addresses was shown.
             invalidatedEmail = DisplayMessageWithNopermittedEmail(preTo, preCC, preBcc, to, cc, bcc, emailTypeName);
        }

        /// <summary>
        /// operation on xml parse
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="expectedElementName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool RetrieveAndDecodeElementValueFromReader(ref System.Xml.XmlReader reader,
            string expectedElementName, ref string value)
        {
            // Returns true when the current node has the expected name, and value becomes its
            // Value attribute. If reading the attribute throws, the exception is swallowed, the
            // method still returns true and value keeps its old content.
            bool retValue = false;
            try
            {
                if (string.Compare(reader.Name, expectedElementName) == 0)
                {
                    retValue = true;
                    value = reader.GetAttribute("Value").ToString() ;
                }
            }
            catch (System.Exception) { }

            return retValue;
        }

        /// <summary>
        /// get the difference of email address caused handling of email's type
        /// </summary>
        /// <param name="preTo"></param>
        /// <param name="preCC"></param>
        /// <param name="preBcc"></param>
        /// <param name="to"></param>
        /// <param name="cc"></param>
        /// <param name="bcc"></param>
        /// <returns></returns>
        private bool DisplayMessageWithNopermittedEmail(string preTo, string preCC, string preBcc, string to, string cc, string bcc,
            string emailTypeName)
        {
            // A list is compared only when it was non-empty before and its length changed, so a
            // filtered list of equal length counts as unchanged.
            string difemail = "";
            if (preTo.Length != 0 && preTo.Length != to.Length)
            {
                if (string.Compare(preTo, to) != 0)
                    CompareEmail(ref difemail, preTo, to);
            }

            if (preCC.Length != 0 && preCC.Length != cc.Length)
            {
                if (string.Compare(preCC, cc) != 0)
                    CompareEmail(ref difemail, preCC, cc);
            }

            if (preBcc.Length != 0 && preBcc.Length != bcc.Length)
            {
                if (string.Compare(preBcc, bcc) != 0)
                    CompareEmail(ref difemail, preBcc, bcc);
            }

            // The warning lists the dropped addresses and returns true only when some addresses
            // remain. When every address was dropped it returns false, and the caller shows its
            // NO_PERMITTED_ADDRESSES message instead.
            if (!string.IsNullOrEmpty(difemail))
            {
                if (to.Length != 0 ||
                    cc.Length != 0 ||
                    bcc.Length != 0)
                {
                    // Blank lines around the list separate it from the message text.
                    difemail = "\n\n" + difemail + "\n";
                    MessageBox.Show(string.Format(UtilitiesResString.ResString("NO_PERMITTED_SOME_ADDRESSES"), Utilities.EncodeDisplayString(emailTypeName), Utilities.EncodeDisplayString(difemail)));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// compare the address before handling with the address which is permited.
        ///  get the no-permited address.
        /// </summary>
        /// <param name="difemail"></param>
        /// <param name="preEmail"></param>
        /// <param name="postEmail"></param>
        private void CompareEmail(ref string difemail, string preEmail, string postEmail)
        {
            // Entries of the original list that also appear in the filtered list, after trimming
            // and whitespace collapsing, are removed; the rest are appended to difemail one per
            // line. Example: original "a; b" and filtered "a" append "b\n".
            string[] preArray = preEmail.Split(new char[] { ';' });
            string[] postArray = postEmail.Split(new char[] { ';' });
            List<string> forSingleArray = trimString(preArray);
            // A second trimmed copy of the original list is made so entries can be removed from it
            // while the first copy is being looped over.
            List<string> forCompareArray = trimString(preArray);
            List<string> postArrayList = trimString(postArray);
            foreach (string add in postArrayList)
            {
                foreach (string pre in forSingleArray)
                {
                    // Exact, case-sensitive comparison of the normalized entries.
                    if (string.Compare(add, pre) == 0)
                    {
                        if (forCompareArray.Count > 0)
                            forCompareArray.Remove(add);
                    }
                }
            }

            foreach (string diff in forCompareArray)
            {
                // difemail accumulates across the To, CC and BCC calls, so one warning can list
                // dropped addresses from all three.
                difemail += diff.Trim() + "\n";
            }
        }

        /// <summary>
        /// trim the string.
        ///  make sure no space between each address.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        private List<string> trimString(string[] array)
        {
            // Each entry is trimmed and inner runs of whitespace collapse to one space, so "N
            // <A>" and " N <A>" compare equal.
            List<string> resultArray = new List<string>();
            foreach (string ar in array)
            {
                string arItem = ar.Trim();
                arItem = System.Text.RegularExpressions.Regex.Replace(arItem, @"\s+", " ");
                resultArray.Add(arItem);
            }

            return resultArray;
        }

        /// <summary>
        /// get the sender's email address
        /// </summary>
        private string getSenderEmailAddress(_MailItem mail)
        {
            // Exchange user and remote user senders use the ExchangeUser primary SMTP address, and
            // the result stays empty if GetExchangeUser returns null. All other senders, and a
            // null Sender, fall back to SenderEmailAddress.
            AddressEntry sender = mail.Sender;
            string emailAddress = "";
            if (sender != null)
            {
                // Now we have an AddressEntry representing the Sender
                if (sender.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ||
                    sender.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                {
                    // Use the ExchangeUser object PrimarySMTPAddress
                    ExchangeUser exchUser = sender.GetExchangeUser();
                    if (exchUser != null)
                        emailAddress = exchUser.PrimarySmtpAddress;

                }
                else
                    emailAddress = mail.SenderEmailAddress;
            }
            else
                emailAddress = mail.SenderEmailAddress;
            return emailAddress;
        }

        #endregion
    }
}
