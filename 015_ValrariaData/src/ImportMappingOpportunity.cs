using System;

namespace Valraria.Data
{
	/// <summary>
	/// Serializable so the entry can be copied by value along with the collections that hold it.
	/// </summary>
	[Serializable]
	public class ImportMappingOpportunity : ImportMapping
	{
		public ImportMappingOpportunity()
			: base()
		{
			Reset();
		}

		#region Dispose
		/// <summary>
		/// Releases the unmanaged resources and disposes of the managed resources.
		/// </summary>
		/// <param name="disposing">When true, releases all resources; when false, releases only unmanaged resources.</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion

		/// <summary>
		/// Key format is "&lt;Table_Id&gt;.&lt;Type_Id&gt;", e.g. table 12 and type 3 give "12.3";
		/// lists look entries up by this string.
		/// </summary>
		internal override void __ResetKey()
		{
			// The key containing table information, looks like
			// '[Table Id].[Type Id]'
			m_key.ObjectName = "ImportMappingOpportunity";
			m_key.Value = Table_Id.ToString() + "." + Type_Id.ToString();
		}
	}
}
