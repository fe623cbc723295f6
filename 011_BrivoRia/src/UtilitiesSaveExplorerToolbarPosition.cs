/*
 * Records the position and size of the Valraria toolbar in the active Explorer in ToolbarPosCache,
 * under TbarName_Explorer. That is the key GetValrariaToolbar uses for Explorer parents, so a
 * later rebuild can put the bar back in place. Unlike Utilities.HideValrariaToolbar, this leaves
 * the bar visible and in place. Nothing is stored when no bar with that name exists.
 */
using Microsoft.Office.Core;


namespace BrivoRia
{
    public static class UtilitiesSaveExplorerToolbarPosition
    {
        // cache Explorer toolbar position and renew it on each new instance with any significant difference
        public static void SaveExplorerToolbarPosition(Microsoft.Office.Interop.Outlook._Application Application)
        {
            Logger.Enter("SaveExplorerToolbarPosition");

            CommandBars cbs = null;
            CommandBar maxcb = null;

            // get the command bars into the CommandBars dynamic list
            cbs = Application.ActiveExplorer().CommandBars;
            if (cbs != null)
            {
                foreach (object item in cbs)
                {
                    if (item is CommandBar && ((CommandBar)item).Name == Utilities.BarName_Valraria)
                    {
                        maxcb = (CommandBar)item;
                        ToolbarPosition tbpos = new ToolbarPosition();
                        tbpos.Position = (int)maxcb.Position;
                        tbpos.RowIndex = maxcb.RowIndex;
                        tbpos.Top = maxcb.Top;
                        tbpos.Left = maxcb.Left;
                        tbpos.Height = maxcb.Height;
                        tbpos.Width = maxcb.Width;
                        tbpos.Name = Utilities.TbarName_Explorer;
                        // Only the first matching bar is recorded, and SetToolbarPosition receives
                        // the same name as the snapshot's Name field.
                        ToolbarPosCache.SetToolbarPosition(tbpos.Name, tbpos);
                        break;
                    }
                }
            }

            Logger.Leave("SaveExplorerToolbarPosition");
        }
    }
}
