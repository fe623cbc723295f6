using System;
using System.Collections.Generic;
using System.Data;


namespace Valraria.Data
{
	/// <summary>
	/// Contains one row of data.  An instance of this can be passed
	/// back in response to various events in the MaxLightDataTable
	/// container.
	/// <remarks>
	/// This object can also be created and then added to a MaxLightDataTable.
	/// </remarks>
	/// </summary>
	/// <example>
	/// <b>Creating MaxLightDataRow directly.</b>
	/// <code>
	///  // Create a new row and add some text.
	///	 MaxLightDataRow r = new MaxLightDataRow(2);
	///	 r[0] = "blah 0";
	///	 r[1] = "blah 1";
	///	 // Add it to a MaxLightDataTable.
	///	 MaxLightDataTable t = new MaxLightDataTable( "blah" );
	///	 t.AddRowReference( r );
	/// </code>
	/// </example>
	[Serializable]
	public class MaxLightDataRow
	{
		//represents a collection of strings.
		private string[] content;

		public MaxLightDataRow(int columns)
		{
			content = new string[columns];
		}

		public int Columns
		{
			get 
			{
				return content.Length; 
			}
		}

		public string this[int i]
		{
			get { return content[i]; }
			set { content[i] = value; }
		}
	}

	/// <summary>
	/// A lightweight table of string rows that can be filled from ADO.NET rows.
	/// <remarks>Note that you can make the Table entirely from the C# portion, meaning
	/// you do not have to use ADO.NET to get data.</remarks>
	/// </summary>

	[Serializable]
	public class MaxLightDataTable
	{
		private List<MaxLightDataRow> m_list;
		private List<string> m_columnNames;
		private string m_tableName;

		public MaxLightDataTable(string TableName)
		{
			m_list = new List<MaxLightDataRow>();
			m_columnNames = new List<string>();
			m_tableName = TableName;
		}

		public void Add(DataRow r)
		{
			// Every column of the source table is copied as text, e.g. a 3-column DataRow yields a
			// 3-cell row.
			int colCtCnt = r.Table.Columns.Count;
			MaxLightDataRow newRow = new MaxLightDataRow(colCtCnt);

			for (int colCt = 0; colCt < colCtCnt; ++colCt)
			{
				// ToString turns DBNull into an empty string, so nulls and empty text become
				// indistinguishable.
				newRow[colCt] = r[colCt].ToString();
			}

			m_list.Add(newRow);
		}

		public void AddRowReference(MaxLightDataRow r)
		{
			// The row is stored by reference; later edits to it show in the table.
			m_list.Add(r);
		}

		/// <summary>
		/// Column names are tracked separately and are not checked against row widths.
		/// </summary>
		public void AddColumnName(string columnName)
		{
			m_columnNames.Add(columnName);
		}

		public List<string> ColumnNames
		{
			get
			{
				// The live list is returned, so callers can change column names directly.
				return m_columnNames;
			}
		}

		public MaxLightDataRow this[int i]
		{
			get
			{
				return m_list[i];
			}
			set
			{
				m_list[i] = value;
			}
		}

		public int Rows
		{
			get
			{
				return m_list.Count;
			}
		}

		public int Columns
		{
			//We assume all the rows have the same number of columns.
			//This shouldn't be a problem, but we can check for it
			//if it becomes so.
			get
			{
				// Width comes from the first row only; an empty table reports zero columns.
				return m_list.Count == 0 ? 0 : m_list[0].Columns;
			}
		}

		public string TableName
		{
			get
			{
				return m_tableName;
			}
		}
	}
}
