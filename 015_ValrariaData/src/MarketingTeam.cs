/*
 * A Team whose Type is TeamType.Marketing as an int; it adds no state of its own.
 */
using System;

namespace Valraria.Data
{
	public class MarketingTeam : Team
	{
		public MarketingTeam() : base()
		{
		}

		public override int Type { get { return (int) (TeamType.Marketing); } }

		protected override void Dispose( bool bDisposing)
		{
			base.Dispose( bDisposing);
		}
	}
}
