/*
 * Declares the contract Connect uses for its buttons: command-bar members create, hide and return
 * toolbar buttons, while the ribbon members return customization XML and images; each provider
 * leaves the other's members empty.
 */
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;

namespace CyteDor
{
    public enum mxMergeAction
    {
        actNoneAtAll = 0,
        actPrint = 1,
        actFax = 2,
        actEmail = 3,
        actPrintLabel = 4
    }

    public interface IToolbarInterface
    {
        void Init(Application application, string SessionExpired);

        CommandBarButton CreateButton(string id, string name, string caption,
            string iconbase, _CommandBarButtonEvents_ClickEventHandler handler);
        CommandBarButton CreateIconAndCaptionButton(string id, 
            string name, string caption, string iconbase, _CommandBarButtonEvents_ClickEventHandler handler);

        void HideToolbar();
        string GetCustomUI(string input, bool includeAll);
        stdole.IPictureDisp GetImage(string imagebase);
    }
}
