/*
 * Builds and removes a classic Word command bar for hosts without a ribbon. CreateButton and
 * CreateIconAndCaptionButton turn an icon base into embedded bitmap names and call AddButton.
 * AddButton finds or creates the named temporary bar, restores its saved place from
 * ToolbarPosCache when it creates the bar, replaces any button with the same tag, and sets the new
 * button's picture, mask and tag. Each created button gets the click handler and goes into a list.
 * On shutdown HideToolbar records the bar's place, deletes the bar and writes the cache to the
 * registry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace CyteDor
{
    class ToolbarButtonProvider : IToolbarInterface
    {
        public void Init(Microsoft.Office.Interop.Word.Application application, string SessionExpired)
        {
            // Init must run before any Create call, because those calls add to this list.
            buttons = new List<CommandBarButton>();
        }

        public CommandBarButton CreateButton(string id, string name, string caption,
            string iconbase, _CommandBarButtonEvents_ClickEventHandler handler)
        {
            // With icon base "Save", the names are "CyteDor.imagesSolid.Save.bmp" and
            // "CyteDor.imagesSolid.Save_mask.bmp". A missing icon makes AddButton return null,
            // while a missing mask only turns the button into a caption button.
            string IconResource = "CyteDor.imagesSolid." + iconbase + ".bmp";
            string MaskResource = "CyteDor.imagesSolid." + iconbase + "_mask.bmp";
            CommandBarButton ret = ToolbarButtonProvider.AddButton(id, name, caption, IconResource, MaskResource, false);
            // A null result means AddButton has already shown the error, so no handler is
            // attached.
            if (ret == null)
                return null;
            ret.Click += handler;
            // The list keeps each button, and with it the Click handler attached to its wrapper,
            // referenced.
            buttons.Add(ret);
            return ret;
        }

        public CommandBarButton CreateIconAndCaptionButton(string id,
            string name, string caption, string iconbase, _CommandBarButtonEvents_ClickEventHandler handler)
        {
            string IconResource = "CyteDor.imagesSolid." + iconbase + ".bmp";
            // No mask name is passed, so the icon is drawn without a mask and the caption shows
            // beside it.
            CommandBarButton ret = ToolbarButtonProvider.AddButton(id, name, caption, IconResource, "", true);
            if (ret == null)
                return null;
            ret.Click += handler;
            buttons.Add(ret);
            return ret;
        }

        /// <summary>
        /// The order matters: the bar's place must reach the cache before SaveAll writes the cache
        /// out.
        /// </summary>
        public void HideToolbar()
        {
            ToolbarButtonProvider.HideValrariaToolbar();
            ToolbarPosCache.SaveAll();
        }

        /// <summary>
        /// The command bar has no ribbon markup or images, so these members return empty results.
        /// </summary>
        public string GetCustomUI(string input, bool includeAll)
        {
            return "";
        }

        public stdole.IPictureDisp GetImage(string imagebase)
        {
            return null;
        }

        private List<CommandBarButton> buttons;

        /// <summary>
        /// The bar name is used both to find the bar and to create it; the position name is the
        /// registry value the bar's place is saved under.
        /// </summary>
        private const string BarName_Valraria = "Valraria CRM";
        private const string ToolbarPosName = "Word Add-In Toolbar Position";
        private const string TagPopup = "mxzw popup";

        /// <summary>
        /// Handles only the first bar with the name. Its position, row, top, left, height and width
        /// go to the cache, then the bar is hidden and deleted, so the next AddButton creates a new
        /// bar.
        /// </summary>
        public static void HideValrariaToolbar()
        {
            CommandBars bars = null;
            CommandBar bar = null;

            bars = Connect.m_Application.CommandBars;
            if (bars == null)
                return;
            foreach (Object o in bars)
            {
                if (o is CommandBar && (o as CommandBar).Name == BarName_Valraria)
                {
                    bar = o as CommandBar;

                    ToolbarPosition pos = new ToolbarPosition();
                    pos.Position = (int)bar.Position;
                    pos.RowIndex = bar.RowIndex;
                    pos.Top = bar.Top;
                    pos.Left = bar.Left;
                    pos.Height = bar.Height;
                    pos.Width = bar.Width;
                    pos.Name = ToolbarPosName;
                    ToolbarPosCache.SetToolbarPosition(pos.Name, pos);

                    bar.Visible = false;
                    bar.Delete();
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the new button, or null when the command bars are unavailable or any step fails;
        /// failures are shown through Utilities.ShowException.
        /// </summary>
        public static CommandBarButton AddButton(string Tag, string Name, string sCaption, string IconResource,
            string MaskResource, bool bIconAndCaption)
        {
            Logger.Enter("AddButton");
            CommandBarButton ret = null;
            int i;
            object missing = System.Reflection.Missing.Value;
            CommandBars bars = null;
            CommandBar bar = null;

            try
            {
                bars = Connect.m_Application.CommandBars;
                if (bars == null)
                    return null;


                // Find Valraria Toolbar and create it if not exist.
                foreach (Object o in bars)
                {
                    if (o is CommandBar && (o as CommandBar).Name == BarName_Valraria)
                    {
                        bar = o as CommandBar;
                        break;
                    }
                }
                if (bar == null)
                {
                    // The bar is created at the top, not as a menu bar, and as temporary, which
                    // Word does not keep between sessions; that is why its place is restored from
                    // the cache here.
                    bar = bars.Add(BarName_Valraria, MsoBarPosition.msoBarTop, false, true);
                    bar.Visible = true;

                    ToolbarPosition pos = ToolbarPosCache.GetToolbarPosition(ToolbarPosName);
                    // Only a valid cached place is applied. Height and width are saved but never
                    // restored, and if Word rejects one value the rest of the restore is skipped.
                    if (pos != null && pos.IsValid == true)
                    {
                        try
                        {
                            bar.Position = (MsoBarPosition)pos.Position;
                            bar.RowIndex = pos.RowIndex;
                            bar.Top = pos.Top;
                            bar.Left = pos.Left;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                bool bBigButtons = false;
                if (bBigButtons)
                {
                    CommandBarPopup mainitem = null;

                    // Find the main popup. Create it if it does not exist.
                    for (i = bar.Controls.Count; i > 0; i--)
                    {
                        CommandBarPopup popup = bar.Controls[i] as CommandBarPopup;
                        if (popup != null && popup.Tag == TagPopup)
                        {
                            mainitem = popup;
                            break;
                        }
                    }
                    if (mainitem == null)
                    {
                        mainitem = (CommandBarPopup)bar.Controls.Add(MsoControlType.msoControlPopup,
                            missing, missing, missing, true);
                        mainitem.Caption = sCaption;
                        mainitem.Tag = TagPopup;
                    }

                    // Find it in the main popup
                    for (i = mainitem.Controls.Count; i > 0; i--)
                    {
                        CommandBarButton button = mainitem.Controls[i] as CommandBarButton;
                        if (button != null && button.Tag == Tag)
                        {
                            button.Delete(false);
                            button = null;
                        }
                    }

                    ret = (CommandBarButton)mainitem.Controls.Add(
                        MsoControlType.msoControlButton,
                        missing, missing, missing, true);
                    ret.Style = MsoButtonStyle.msoButtonCaption;
                    ret.Caption = Name;
                }
                else
                {
                    // Find Valraria Toolbar and Add New Button.
                    for (i = bar.Controls.Count; i > 0; i--)
                    {
                        // Controls are indexed from 1, and deleting one shifts the later ones
                        // down, so the loop counts from Count down to 1; every button with this
                        // tag is removed before the new one is added.
                        CommandBarButton button = bar.Controls[i] as CommandBarButton;
                        if (button != null && button.Tag == Tag)
                        {
                            button.Delete(false);
                            button = null;
                        }
                    }

                    ret = (CommandBarButton)bar.Controls.Add(MsoControlType.msoControlButton,
                            missing, missing, missing, true);

                    // An empty icon name gives a caption-only button.
                    if (IconResource.Length == 0)
                    {
                        ret.Style = MsoButtonStyle.msoButtonCaption;
                        ret.Caption = Name;
                    }
                    else
                    {
                        ret.Style = bIconAndCaption ? MsoButtonStyle.msoButtonIconAndCaption : MsoButtonStyle.msoButtonIcon;
                        ret.Caption = Name;

                        // A missing or unreadable icon throws here, outside the inner try, and
                        // ends in the outer catch with a null result.
                        stdole.IPictureDisp pic = GetButtonImageFromAxHost(IconResource);
                        try
                        {
                            ret.Picture = pic;
                            if (MaskResource.Length > 0)
                            {
                                ret.Mask = GetButtonImageFromAxHost(MaskResource);
                            }
                        }
                        catch (System.Exception ext)
                        {
                            // A failure to set the picture or mask is shown, and the button falls
                            // back to showing its caption.
                            Utilities.ShowException(ext);
                            ret.Style = MsoButtonStyle.msoButtonCaption;
                            ret.Caption = Name;
                        }
                    }
                }
                ret.TooltipText = Name;
                // The tag is what OnToolbarClick dispatches on and what the duplicate search above
                // matches.
                ret.Tag = Tag;
            }
            catch (System.Exception ex)
            {
                Utilities.ShowException(ex);
                ret = null;
            }
            Logger.Leave("AddButton");
            return ret;
        }

        /// <summary>
        /// Removes each button on Word's "Tools" bar whose tag matches the given button's tag,
        /// scanning backwards for the same reason as AddButton; errors are shown, not thrown.
        /// </summary>
        protected void RemoveButton(CommandBarButton Button)
        {
            Logger.Enter("RemoveButton");
            object missing = System.Reflection.Missing.Value;
            try
            {
                int i;

                Microsoft.Office.Core.CommandBar dest = Connect.m_Application.CommandBars["Tools"];

                for (i = dest.Controls.Count; i > 0; i--)
                {
                    Microsoft.Office.Core.CommandBarButton button = dest.Controls[i] as Microsoft.Office.Core.CommandBarButton;
                    if (button != null && button.Tag == Button.Tag)
                    {
                        button.Delete(false);
                        button = null;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Utilities.ShowException(ex);
            }
            Logger.Leave("RemoveButton");
        }

        /// <summary>
        /// Loads the bitmap resources named by CreateButton the same way the ribbon provider loads
        /// its images; a missing name throws to AddButton.
        /// </summary>
        private static stdole.IPictureDisp GetButtonImageFromAxHost(string ResourceName)
        {
            Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.Stream myStream = myAssembly.GetManifestResourceStream(ResourceName);
            myAssembly.GetManifestResourceNames();
            System.Drawing.Image img = System.Drawing.Image.FromStream(myStream);

            return ImageConverter.Convert(img);
        }

        /// <summary>
        /// Very smart hack to convert a System.Drawing.Image to a System.__ComObj IPictureDisp object
        /// </summary>
        class ImageConverter : System.Windows.Forms.AxHost
        {
            /// <summary>
            /// The private constructor leaves Convert as the only entry point, which reaches
            /// AxHost's protected static converter.
            /// </summary>
            private ImageConverter() : base(null) { }
            public static stdole.IPictureDisp Convert(System.Drawing.Image image)
            {
                try
                {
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
