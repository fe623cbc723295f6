/*
 * A Team whose Type is TeamType.Sales as an int; it adds no state of its own.
 */
using System;

namespace Valraria.Data
{
	public class SalesTeam : Team
	{
		public SalesTeam() : base()
		{
		}

		public override int Type { get { return (int) (TeamType.Sales); } }

		protected override void Dispose( bool bDisposing)
		{
			base.Dispose( bDisposing);
		}
	}
}
