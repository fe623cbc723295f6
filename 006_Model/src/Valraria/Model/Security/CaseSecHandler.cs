/*
 * Grants or refuses each customer service case operation from privilege flags alone. Create, read,
 * update and delete return InsertCsCases, ReadCsCases, ModifyCsCases and DeleteCsCases of the
 * context's Privilege.
 */
namespace Valraria.Model.Security
{
    public sealed class CaseSecHandler : SecHandlerBase
    {
        public CaseSecHandler(ISecContext sctx) : base(sctx) { }
        
        /// <summary>
        /// No per-case data is consulted, so every case gets the same answer for a given user.
        /// </summary>
        protected override bool OnCreate()
        {
            if (!this.SC.Privilege.InsertCsCases)
                return false;
            return true;
        }
        protected override bool OnRead()
        {
            if (!this.SC.Privilege.ReadCsCases)
                return false;
            return true;
        }
        protected override bool OnUpdate()
        {
            if (!this.SC.Privilege.ModifyCsCases)
                return false;
            return true;
        }
        protected override bool OnDelete()
        {
            if (!this.SC.Privilege.DeleteCsCases)
                return false;
            return true;
        }
    }
}
