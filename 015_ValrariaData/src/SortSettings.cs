/*
 * Holds a sort column index and direction, defaulting to column 0 ascending. SetConfigKey fills
 * the key fields of a BridaTix config record, and WriteTo fills its values.
 */
using Valraria;
using System;

namespace Valraria.Data
{
    public class SortSettings
    {
		internal enum SortScope
		{
			Column = 0,
			General = 1
		}

		public enum SortOrder
		{
			Ascending,
			Descending,
			None
		}

		private SortOrder sortOrder;

		private int columnIndex;

		public int ColumnIndex
		{
			get
			{
				return columnIndex;
			}
			set
			{
				columnIndex = value;
			}
		}

		public SortOrder Order
		{
			get
			{
				return sortOrder;
			}
			set
			{
				sortOrder = value;
			}
		}

		public SortSettings(int colIndex, SortOrder order)
		{
			columnIndex = colIndex;
			sortOrder = order;
		}

		public SortSettings()
		{
			sortOrder = SortOrder.Ascending;
			columnIndex = 0;
		}

		internal string GetValueString()
		{
			// The direction is written as its number, so column 3 descending gives ('3','1').
			return string.Format("('{0}','{1}')", columnIndex, (int)sortOrder);
		}

		internal void WriteTo(BridaTix.IConfig config)
		{
			config.IntValue = columnIndex;
			// The direction is stored by name here, for example "Descending", unlike in
			// GetValueString.
			config.CharValue = Enum.GetName(typeof(SortOrder), sortOrder);
		}

		internal static void SetConfigKey(BridaTix.IConfig config, string taskName, string appCode, string columnName, SortScope scope, int index)
		{
			// A null or empty code leaves the config's existing value unchanged.
			if (!string.IsNullOrEmpty(appCode))
			{
				config.AppCode = appCode;
			}
			if (!string.IsNullOrEmpty(taskName))
			{
				config.TaskCode = User.GetUserIdFromKey(taskName);
			}
			config.KeyCode = "SOR";
			// Column scope keys by column name with scope 0. General scope leaves the name empty
			// and writes its scope number, so index 2 gives ('','1','2').
			if (scope == SortScope.Column)
			{
				config.SubKeyCode = string.Format("('{0}','{1}','{2}')", columnName, 0, index);
				return;
			}
			config.SubKeyCode = string.Format("('{0}','{1}','{2}')", "", (int)scope, index);
		}
    }
}
