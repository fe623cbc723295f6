/*
 * Refreshes the read, update and delete flags named in a scope, plus a sales-team flag, from a
 * security handler.
 */
using Valraria.Model.Security;

namespace Valraria.Model
{
	public class OpportunitySecStatusField : SecStatusField
	{
		internal bool CanUpdateSalesTeam;
		
		public OpportunitySecStatusField(SecStatusSchema sch) : base(sch)
		{
		}
		
		
		public void Update(OpportunitySecHandler sh, IOpportunitySecDescriptor sd, IScope scope)
		{
			foreach(var f in scope.GetScope()) {
				// Codes are matched in lower case; flags not named in the scope keep their
				// previous values.
				var s = f.ToLower();
				
				switch(s)
				{
				case SecScopeText.read:
					CanRead = sh.CanRead(sd);
					break;
				case SecScopeText.update:
					CanUpdate = sh.CanUpdate(sd);
					break;
				case SecScopeText.delete:
					CanDelete = sh.CanDelete(sd);
					break;
				}
			}
			
			// Recomputed on every call, whatever the scope holds.
			CanUpdateSalesTeam = sh.CanUpdateSalesTeam(sd);
		}
	}
}
