using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    public static class UtilitiesGetValrariaToolbar
    {
        // gets the Valraria toolbar anew each time, building it if it doesn't already exist
        public static CommandBar GetValrariaToolbar(object parent)
        {
            Logger.Enter("GetValrariaToolbar");

            CommandBars cbs = null;
            CommandBar maxcb = null;

            // will be the Valraria toolbar as a specific command bar of the Explorer or Contact
            // get the command bars into the CommandBars dynamic list
            if (parent is Explorer)
            {
                cbs = ((Explorer)parent).CommandBars;
            }
            else if (parent is Inspector)
            {
                Inspector Insp = (Inspector)parent;
                try
                {
                    cbs = Insp.CommandBars;
                }
                catch // ignore error getting commandbars from inspector if internal error caused by certain Social Connector situations.
                {
                    cbs = null;
                }
            }
            if (cbs == null)
            {
                return null;
            }

            foreach (object item in cbs)
            {
                if (item is CommandBar && ((CommandBar)item).Name == Utilities.BarName_Valraria)
                {
                    maxcb = (CommandBar)item;
                    break;
                }
            }

            if (maxcb == null)
            {
                // create the Valraria toolbar
                maxcb = cbs.Add(Utilities.BarName_Valraria, MsoBarPosition.msoBarTop, false, true);
            }

            maxcb.Visible = true;

            // The cached position is keyed by parent type. An Inspector that holds neither a
            // contact nor a mail gives "" and so finds no entry.
            ToolbarPosition tbpos = ToolbarPosCache.GetToolbarPosition(UtilitiesParentType.ParentType(parent));
            if (tbpos != null && tbpos.IsValid)
            {
                // Setting the position can throw, for example for a docking that is no longer
                // possible. The bar then stays at its default place.
                try
                {
                    maxcb.Position = (MsoBarPosition)tbpos.Position;
                    maxcb.RowIndex = tbpos.RowIndex;
                    maxcb.Top = tbpos.Top;
                    maxcb.Left = tbpos.Left;
                }
                catch (System.Exception)
                {
                }
            }

            Logger.Leave("GetValrariaToolbar");

            return maxcb;
        }
    }
}
