/*
 * Grants or refuses each campaign operation purely from the logged-in user's privilege flags.
 * Create, read, update and delete map to InsertCampaign, ReadCampaign, ModifyCampaign and
 * DeleteCampaign, with no per-record check.
 */
namespace Valraria.Model.Security
{
    public sealed class CampaignSecHandler : SecHandlerBase
    {
        /// <summary>
        /// SC reads its flags from the context passed here.
        /// </summary>
        public CampaignSecHandler(ISecContext sctx) : base(sctx) { }
        
        protected override bool OnCreate()
        {
            if (!this.SC.Privilege.InsertCampaign)
                return false;
            return true;
        }
        protected override bool OnRead()
        {
            if (!this.SC.Privilege.ReadCampaign)
                return false;
            return true;
        }
        protected override bool OnUpdate()
        {
            if (!this.SC.Privilege.ModifyCampaign)
                return false;
            return true;
        }
        protected override bool OnDelete()
        {
            if (!this.SC.Privilege.DeleteCampaign)
                return false;
            return true;
        }
    }
}
