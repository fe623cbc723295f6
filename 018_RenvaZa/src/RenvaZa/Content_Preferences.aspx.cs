/*
 * Declares nested kinds and delegate shapes for a preferences page: opportunity and campaign
 * preference kinds, button placement, and signatures for filling a tree branch from a RootNode,
 * reading an UdfSetupList by search string, and reading one system field.
 */
namespace RenvaZa
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Valraria.Data;
    using System.Resources;
    using Valraria.License;
    using Valraria.Portal.Shared;

    public partial class Content_Preferences : MaxAdminContentPage
    {
        public enum OpportuntyPreferenceKind
        {
            Process, Stage, Rating, Reason
        }

        public enum CampaignPreferenceKind
        {
            Reason
        }

        private enum ButtonLocation
        {
            Top,
            Bottom,
            Both
        };

        private delegate void PopulateTreeBranchMethod(RootNode oNode);

        /// <summary>
        /// The bool chooses whether the returned list includes its items as well.
        /// </summary>
        private delegate UdfSetupList ReadSomeUdfSetupList(string searchString, bool readItems);

        private delegate UdfSetup ReadSystemFieldMethod();
    }
}
