/*
 * Plain record of public fields with no behaviour of its own. The empty constructor leaves the
 * numbers at 0 and the strings null.
 */
using System;
using BridaTix;

namespace Valraria.Data
{
	public class NativeUdfDefsRecord: IDisposable
	{
		#region <methods>

		#region <public>
		public NativeUdfDefsRecord()
		{
			
		}
		#endregion <public>

		/// <summary>
		/// Empty; present so derived classes can add cleanup.
		/// </summary>
		protected virtual void Dispose( bool disposing)
		{
		}

		/// <summary>
		/// IDisposable.Dispose
		/// </summary>
		public void Dispose()
		{

			Dispose(true);
			GC.SuppressFinalize(this);

		}


		#endregion <methods>

		#region <members>
		public int tableId;
		public int typeId;
		public int codeId;
		public int styleId;
		public int hotlist;
		public int clientType;
		public int priv;
		public string ownerId;
		public int readPriv;
		public string readAccessId;
		public int mandatory;
		public string requestorId;
		public string description;
		public int customSort;
		public int inactive;
		#endregion <members>
	}

}
