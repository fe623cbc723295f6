using System;
using System.Collections;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Helper search string object to notify calling client of search string params
	/// </summary>
	public class TaskSearchStringHelper
    {
		public string DateTimeFrom;
		public string DateTimeTo;

		public void OnSearchStringParamProcessed(string opr, string searchString, ArrayList paramList)
		{
			// The operator and the first parameter are both compared case-insensitively.
			// Parameters 1 and 2 are stored as the from and to values of the date range.
			if (0 == string.Compare(opr, ar.coe(30058), true))
			{
				if (null != paramList && 0 < paramList.Count)
				{
					if (0 == string.Compare(paramList[0].ToString(), ar.coe(3878), true))  //hard coded
					{
						this.DateTimeFrom = paramList[1].ToString();
						this.DateTimeTo = paramList[2].ToString();
					}
				}
			}
		}

	}
}
