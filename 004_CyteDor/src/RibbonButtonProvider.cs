/*
 * Builds the Word ribbon from markup embedded in the assembly. GetCustomUI loads one of two XML
 * resources, chosen by includeAll. It walks the group, button, menu and check box elements and
 * replaces labels and tips with DataManager resource strings, matched by each element's id. The
 * edited document is serialized back to a string for Word. GetImage turns an embedded picture into
 * the OLE picture the ribbon asks for, through an AxHost helper. The command-bar members of the
 * interface return null or do nothing here.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System.IO;
using System.Xml;
using CyteDor.Data;

namespace CyteDor
{
    class RibbonButtonProvider : IToolbarInterface
    {
        /// <summary>
        /// The ribbon needs no setup; Word asks for its markup and images through the Connect
        /// callbacks.
        /// </summary>
        public void Init(Microsoft.Office.Interop.Word.Application application, string SessionExpired)
        {
            // Do nothing here. This is the ribbon toolbar.
        }

        /// <summary>
        /// Each element matched below must carry an id and every attribute written to it (label,
        /// and for some, screentip, supertip or tag); a missing attribute, or a missing resource,
        /// throws to the caller.
        /// </summary>
        public string GetCustomUI(string input, bool includeAll)
        {
            Assembly current = System.Reflection.Assembly.GetExecutingAssembly();
            Stream s = null;
            // True loads RibbonThin.xml and false loads Ribbon.xml; only the true case also
            // relabels the save and template controls and the check box below.
            if (includeAll)
                s = current.GetManifestResourceStream("CyteDor.imagesRibbon.RibbonThin.xml");
            else
                s = current.GetManifestResourceStream("CyteDor.imagesRibbon.Ribbon.xml");
            XmlDocument dom = new XmlDocument();
            // Nothing is cached, so each call parses the resource again and localizes it again.
            dom.Load(s);

            // Group labels are set by id; a group with any other id keeps the label written in its
            // markup.
            XmlNodeList groups = dom.GetElementsByTagName("group");
            // Valraria Insert and Preview

            foreach (XmlNode group in groups)
            {
                if (group.Attributes["id"].Value == "CustomGroupValrariaInsAndPrev")
                {
                    group.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_LABEL_INSERT_PREVIEW");
                }
                else if (group.Attributes["id"].Value == "CustomGroupValrariaNavigate")
                {
                    group.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_LABEL_NAVIGATION");
                }
                else if (group.Attributes["id"].Value == "CustomGroupValrariaMerge")
                {
                    group.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_LABEL_MERGE");
                }
                else if (group.Attributes["id"].Value == "CustomGroupValrariaPrint")
                {
                    group.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_LABEL_PRINT");
                }
            }

            // The first matching test wins for each button. The four includeAll tests come first,
            // so when includeAll is false those ids fall through every later test and keep their
            // markup text.
            XmlNodeList items = dom.GetElementsByTagName("button");
            foreach (XmlNode fields in items)
            {
                if (includeAll == true && fields.Attributes["id"].Value == "SaveDocument")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_SAVE_DOC");
                    fields.Attributes["screentip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_SAVE_DOC_TIP");
                    fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_SAVE_DOC_SUPERTIP");
                }
                else if (includeAll == true && fields.Attributes["id"].Value == "SaveToValraria")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("BUTTON_SAVE_DOCUMENT");
                }
                else if (includeAll == true && fields.Attributes["id"].Value == "CreateTemplate")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("BUTTON_CREATE_TEMPLATE");
                }
                else if (includeAll == true && fields.Attributes["id"].Value == "UpdateTemplate")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("BUTTON_UPDATE_TEMPLATE");
                }
                else if (fields.Attributes["id"].Value == "InsertMerge")
                {
                    // These command buttons get a label, a screentip and a supertip, so the markup
                    // must already hold all three attributes.
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_INSERT_FIELD");
                    fields.Attributes["screentip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_INSERT_FIELD");
                    fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_INSERT_FIELD_SUPERTIP");
                }
                else if (fields.Attributes["id"].Value == "C.NameAndAddress")
                {
                    // Field buttons get the same resource string as both label and tag.
                    // Connect.OnAction passes that tag to InsertField along with the id, so
                    // changing the resource string changes what is inserted.
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_NAME_ADDRESS");
                }
                else if (fields.Attributes["id"].Value == "C.MrMs")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_MR_MS");
                }
                else if (fields.Attributes["id"].Value == "C.FirstName")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_FIRST_NAME");
                }
                else if (fields.Attributes["id"].Value == "C.LastName")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_LAST_NAME");
                }
                else if (fields.Attributes["id"].Value == "C.CompanyName")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_COMPANY");
                } 
                else if (fields.Attributes["id"].Value == "C.AddressLine1")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_ADDRESS_1");
                }
                else if (fields.Attributes["id"].Value == "C.AddressLine2")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_ADDRESS_2");
                }
                else if (fields.Attributes["id"].Value == "C.City")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_CITY");
                }
                else if (fields.Attributes["id"].Value == "C.StateProvince")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PROV");
                }
                else if (fields.Attributes["id"].Value == "C.ZipCode")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_ZIPCODE");
                }
                else if (fields.Attributes["id"].Value == "C.Country")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_COUNTRY");
                }
                else if (fields.Attributes["id"].Value == "C.Phone1")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PHONE_1");
                }
                else if (fields.Attributes["id"].Value == "C.Phone2")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PHONE_2");
                }
                else if (fields.Attributes["id"].Value == "UC.schrxfbkEmailschrx0020Address")
                {
                    fields.Attributes["label"].Value = fields.Attributes["tag"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_EMAIL");
                }
                else if (fields.Attributes["id"].Value == "PrevEntry")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PREENTRY");
                    fields.Attributes["screentip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PREENTRY");
                    fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PREENTRY_SUPERTIP");
                }
                else if (fields.Attributes["id"].Value == "NextEntry")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_NEXTENTRY");
                    fields.Attributes["screentip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_NEXTENTRY");
                    fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_NEXTENTRY_SUPERTIP");
                }
                else if (fields.Attributes["id"].Value == "SendTo")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_SEND_TO");
                    fields.Attributes["screentip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_SEND_TO");
                    fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_SEND_TO_SUPERTIP");
                }
                else if (fields.Attributes["id"].Value == "PrintCurrent")
                {
                    // The two print-merge buttons get a label only, and their tips stay as written
                    // in the markup.
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_CURRENT");
                }
                else if (fields.Attributes["id"].Value == "PrintSelected")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_SELECT");
                }
                else if (fields.Attributes["id"].Value == "PrintEnvelops")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_ENV");
                    fields.Attributes["screentip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_ENV_TIP");
                    fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_ENV_SUPERTIP");
                }
                else if (fields.Attributes["id"].Value == "PrintLabels")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_LABEL");
                    fields.Attributes["screentip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_LABEL_TIP");
                    fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_LABEL_SUPERTIP");
                }
                else if (fields.Attributes["id"].Value == "SelectTemplate")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_TEMPLATE");
                    fields.Attributes["screentip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_TEMPLATE_TIP");
                    fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_TEMPLATE_SUPERTIP");
                }
                else if (fields.Attributes["id"].Value == "Preview")
                {
                    fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_TBUTTON_PREVIEW");
                    fields.Attributes["screentip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_TBUTTON_PREVIEW");
                    fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_TBUTTON_PREVIEW_SUPERTIP");
                }
            }

            // Only the send-to menu is localized, and only its supertip.
            XmlNodeList menus = dom.GetElementsByTagName("menu");
            foreach (XmlNode fields in menus)
            {
                if (fields.Attributes["id"].Value == "SendToShortcut")
                {
                    fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_MENU_SEND_TO_SHORTCUT");
                }
            }

            // Look for Save Merge CheckBox
            if (includeAll == true)
            {
                // The check box's pressed state is kept by Connect's OnMergeAndSave and
                // GetMergeAndSave callbacks; only its text is set here.
                XmlNodeList check = dom.GetElementsByTagName("checkBox");
                foreach (XmlNode fields in check)
                {
                    if (fields.Attributes["id"].Value == "MergeAndSave")
                    {
                        fields.Attributes["label"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_SAVE_MERGE_DOC");
                        fields.Attributes["supertip"].Value = Data.DataManager.Instance.ResString("TOOLBAR_BUTTON_SAVE_MERGE_DOC_SUPERTIP1");
                    }
                }
            }

            // An XmlWriter over a StringWriter writes an XML declaration that names UTF-16, the
            // StringWriter's encoding.
            StringWriter str = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(str))
            {
                dom.WriteTo(w);
                // Flush moves the writer's buffered output into the StringWriter before its text
                // is read; without it the returned string could be cut short.
                w.Flush();
                return (str.GetStringBuilder().ToString());
            }
        }

        /// <summary>
        /// Word passes the image name from the markup, which must name a resource in the ribbon
        /// images folder: "X.png" becomes "CyteDor.imagesRibbon.X.png".
        /// </summary>
        public stdole.IPictureDisp GetImage(string imagebase)
        {
            return GetButtonImageFromAxHost("CyteDor.imagesRibbon." + imagebase);
        }

        /// <summary>
        /// Not used. Added to satisfy IToolbarInterface.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="caption"></param>
        /// <param name="iconbase"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public CommandBarButton CreateButton(string id, string name, string caption,
            string iconbase, _CommandBarButtonEvents_ClickEventHandler handler)
        {
            // Ribbon buttons come from the markup, so nothing is created here and callers get
            // null.
            return null;
        }

        /// <summary>
        /// Not used. Added to satisfy IToolbarInterface.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="caption"></param>
        /// <param name="iconbase"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public CommandBarButton CreateIconAndCaptionButton(string id,
            string name, string caption, string iconbase, _CommandBarButtonEvents_ClickEventHandler handler)
        {
            return null;
        }

        /// <summary>
        /// Not used. Ribbon toolbar is always open.
        /// </summary>
        public void HideToolbar()
        {
        }

        /// <summary>
        /// Create an IPictureDisp object from the desired image.
        /// </summary>
        /// <param name="ResourceName">
        /// Location of the image, ex. CyteDor.images.W1.bmp
        /// </param>
        /// <returns>IPictureDisp object of the desired image</returns>
        private static stdole.IPictureDisp GetButtonImageFromAxHost(string ResourceName)
        {
            // A name that matches no embedded resource gives a null stream, and Image.FromStream
            // then throws.
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            Stream myStream = myAssembly.GetManifestResourceStream(ResourceName);

            string[] names = myAssembly.GetManifestResourceNames();
            System.Drawing.Image img = System.Drawing.Image.FromStream(myStream);

            // Ribbon images are returned as this OLE picture.
            return ImageConverter.Convert(img);
        }

        /// <summary>
        /// Very smart hack to convert a System.Drawing.Image to a System.__ComObj IPictureDisp object
        /// </summary>
        class ImageConverter : System.Windows.Forms.AxHost
        {
            /// <summary>
            /// The constructor is private and never called; the class exists so that Convert can
            /// reach AxHost's protected static GetIPictureDispFromPicture.
            /// </summary>
            private ImageConverter() : base(null) { }
            public static stdole.IPictureDisp Convert(System.Drawing.Image image)
            {
                try
                {
                    // Wraps the GDI+ image in an OLE picture through the AxHost helper.
                    return GetIPictureDispFromPicture(image) as stdole.IPictureDisp;
                }
                catch (NotImplementedException)
                {
                    // Mono has no OLE pictures: the host takes the image itself.
                    return new stdole.StdPicture(image);
                }
            }
        }
    }
}
