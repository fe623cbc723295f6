/*
 * Builds and runs parameterized SQL commands for sales process rows. Each row has two key values
 * and four detail values. The Build methods clear the command's parameters and bind six named
 * parameters (two for the lookup) to the first columns of Columns2. They then format the command
 * text from a string-table template. The Add and Save methods fill those parameters from a
 * ProcessRow and execute the command. ProcessRow keeps its values in one array whose slot order
 * matches the declared parameter order, so a Build method must run before the matching Add or
 * Save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access.Sql;
using Valraria.Data;

/// <summary>
/// Every method shown works on the single inherited Command, so building text for one operation
/// replaces the text and parameters set by a previous build.
/// </summary>
class ProcessStore : SalesProcessMapper
{ 

    /// <summary>
    /// Passes no command to the base, and turns SearchMode off before OnBeforeBuild runs with true.
    /// </summary>
    public ProcessStore(IAccessContext context):base(context, null, StringTableLoader.GetString(96812))
	{
		this.SearchMode=false;	

        OnBeforeBuild(true);
	}

	public void BuildProcessCommandText ()
	{
		// Columns2 must hold at least six entries. Slots 0 and 1 are the key and 2 to 5 the
		// details, matching ProcessRow's array order.
		var keyDescr = Columns2;

        var column1 = keyDescr[0];
        var column2 = keyDescr[1];
        var column3 = keyDescr[2];
        var column4 = keyDescr[3];
        var column5 = keyDescr[4];
        var column6 = keyDescr[5];

		// Clears parameters left by an earlier build, then declares the six under the string-table
		// names that the Add methods later fill.
		this.ResetCommandParameters();
		this.DeclareParameter(StringTableLoader.GetString(132413), column1);
		this.DeclareParameter(StringTableLoader.GetString(132411), column2);
		this.DeclareParameter(StringTableLoader.GetString(132289), column3);
		this.DeclareParameter(StringTableLoader.GetString(132302), column4);
		this.DeclareParameter(StringTableLoader.GetString(132309), column5);
		this.DeclareParameter(StringTableLoader.GetString(132316), column6);

		// The template receives the plain table name as placeholder 0 and the six column names as
		// placeholders 1 to 6.
		Command.CommandText = string.Format(StringTableLoader.GetString(132314),
			ClauseContext.Name,
			column1.Name,
			column2.Name,
			column3.Name,
			column4.Name,
			column5.Name,
			column6.Name);
	}

	public void AddProcessInTransaction (ProcessRow row, SqlTransaction transaction)
	{
        // The key does not come from the caller: a new id is saved within the transaction, and
        // both key parameters are set before the detail ones.
        AssignProcessNumber(row, transaction);

		this.AddProcessDetailParameters(row);
		// Attaching the transaction lets the insert share it with the file record saved by
		// AssignProcessNumber.
		Command.Transaction = transaction;
		Command.ExecuteNonQuery();
	}

	public void BuildAliasedProcessCommandText ()
	{
		var keyDescr = Columns2;

        var column1 = keyDescr[0];
        var column2 = keyDescr[1];
        var column3 = keyDescr[2];
        var column4 = keyDescr[3];
        var column5 = keyDescr[4];
        var column6 = keyDescr[5];

		this.ResetCommandParameters();
		this.DeclareParameter(StringTableLoader.GetString(132413), column1);
		this.DeclareParameter(StringTableLoader.GetString(132411), column2);
		this.DeclareParameter(StringTableLoader.GetString(132289), column3);
		this.DeclareParameter(StringTableLoader.GetString(132302), column4);
		this.DeclareParameter(StringTableLoader.GetString(132309), column5);
		this.DeclareParameter(StringTableLoader.GetString(132316), column6);

		// Unlike BuildProcessCommandText, placeholder 0 is the clause context's SQL text and 1 its
		// alias, which shifts the six column names to placeholders 2 to 7.
		Command.CommandText = string.Format(StringTableLoader.GetString(132158),
			ClauseContext.ToSqlText(),
			ClauseContext.Alias,
			column1.Name,
			column2.Name,
			column3.Name,
			column4.Name,
			column5.Name,
			column6.Name);	
	}

	public void AddProcess (ProcessRow row)
	{
		// Uses the row's own key, so the caller must set ProcessId and ProcessNumber;
		// AddProcessInTransaction replaces them instead.
		this.AddProcessKeyParameters(row);
		this.AddProcessDetailParameters(row);
		Command.ExecuteNonQuery(); 
	}

	public IEnumerable<ProcessRow> ReadProcesses (string firstFilter, string secondFilter)
	{
		// Runs lazily: the text is built and the reader opened only when enumeration starts, and
		// the reader is disposed when enumeration ends or the enumerator is disposed.
		var builder = new StringBuilder(512);
		AppendSelect(builder);
		AppendTableHeader(builder);
		// firstFilter goes to AppendBlock2 and secondFilter to AppendBlock, in that order in the
		// text.
		AppendBlock2(builder, firstFilter);
		AppendBlock(builder, secondFilter);
		Command.CommandText = builder.ToString();

		using (SqlDataReader reader = Command.ExecuteReader())
		{
			if (reader.HasRows)
			{
				while (reader.Read())
				{
					// A new row per record keeps each yielded row distinct while later records are
					// read.
					var row = new ProcessRow();
					// The row converts implicitly to its own value array, so GetValues writes the
					// columns straight into the row in ordinal order, up to six values.
					reader.GetValues(row);
					yield return row;
				}
			}
		}
	}

	public void BuildProcessLookupCommandText ()
	{
		var keyDescr = Columns2;

        var column1 = keyDescr[0];
        var column2 = keyDescr[1];

		this.ResetCommandParameters();
		this.DeclareParameter(StringTableLoader.GetString(132413), column1);
		this.DeclareParameter(StringTableLoader.GetString(132411), column2);
		// Declares only the two key parameters. Placeholders 0 and 1 take the clause SQL text and
		// alias, and 2 and 3 the key column names.
		Command.CommandText = string.Format(StringTableLoader.GetString(146212), 
			ClauseContext.ToSqlText(),
			ClauseContext.Alias,
			column1.Name,
			column2.Name);
	}

	public void SaveProcessKeys (ProcessRow row)
	{
		// Sets only the key parameters before executing; any other declared parameters keep their
		// previous values.
		AddProcessKeyParameters(row);
		Command.ExecuteNonQuery();
	}

	protected void AssignProcessNumber (ProcessRow row, SqlTransaction transaction)
	{
        // The returned string becomes the id: any ProcessId already on the row is overwritten, and
        // the number is forced to 0.
        string processId = AccessBase.SaveFileRecord(transaction, FileNumber.SALESPROCESS_FILE, StringTableLoader.GetString(146011), StringTableLoader.GetString(146021));
		row.ProcessId = processId;
		row.ProcessNumber = 0;

		SetParameterValue(StringTableLoader.GetString(132413), row.ProcessId);
		SetParameterValue(StringTableLoader.GetString(132411), row.ProcessNumber);
	}

	protected void AddProcessKeyParameters (ProcessRow row)
	{
		// The parameter names are the same string-table entries that the Build methods declare for
		// slots 0 and 1.
		SetParameterValue(StringTableLoader.GetString(132413), row.ProcessId);
		SetParameterValue(StringTableLoader.GetString(132411), row.ProcessNumber);
	}

	protected void AddProcessDetailParameters (ProcessRow row)
	{
		// Fills slots 2 to 5. A row made with the default constructor sends DBNull here, which
		// ADO.NET passes as SQL NULL.
		SetParameterValue(StringTableLoader.GetString(132289), row.Type);
		SetParameterValue(StringTableLoader.GetString(132302), row.OriginalProcessId);
		SetParameterValue(StringTableLoader.GetString(132309), row.OriginalProcessNumber);
		SetParameterValue(StringTableLoader.GetString(132316), row.Description);
	}


	public static ProcessRow CreateProcess (string id, int number)
	{
		// Uses the key constructor, so the details start as type 0, an empty original id, original
		// number 0 and a DBNull description.
		return new ProcessRow(id, number);
	}
	public static ProcessRow CreateProcessFromKey(SalesProcessSetupKey key)
	{
		return new ProcessRow(key.Id, key.Number);
	}

    /// <summary>
    /// Six untyped values in fixed slots: 0 id, 1 number, 2 type, 3 original id, 4 original number,
    /// 5 description. The properties and the indexer all read and write the same array.
    /// </summary>
    public class ProcessRow
	{
		protected object[] values;

		public object ProcessId { get { return this.values[0] ; } set {this.values[0] =value;}}

		public object ProcessNumber { get { return this.values[1] ; } set {this.values[1] =value;}}

		public object Type { get { return this.values[2] ; } set {this.values[2] =value;}}

		public object OriginalProcessId { get { return this.values[3] ; } set {this.values[3] =value;}}

		public object OriginalProcessNumber { get { return this.values[4] ; } set {this.values[4] =value;}}

		public object Description { get { return this.values[5] ; } set {this.values[5] =value;}}

		/// <summary>
		/// 	This constructor will initialize all reference type
		/// </summary>
		public ProcessRow()
		{
			// Filling the slots with DBNull instead of null lets them go straight into SQL
			// parameters and lets GetHashCode call each element.
			this.values = new object[]{
				System.DBNull.Value,
				System.DBNull.Value,
				System.DBNull.Value,
				System.DBNull.Value,
				System.DBNull.Value,
				System.DBNull.Value
			};
		}

	    /// <summary>
        /// 	This constructor will initialise this row with the specified
        /// 	source primary key values.
        /// </summary>
		public ProcessRow(string id, int number)
		{
			this.values = new object[]{
				id,
				number,
				0,
				string.Empty,
				0,
				System.DBNull.Value
			};
		}


		/// <summary>
		/// this constructor will initialise this row with the specified value.
		/// </summary>
		protected ProcessRow(object[] ae)
		{
			// Wraps the given array without copying, so changes made through either reference are
			// seen by both; Copy clones the array before passing it here.
			this.values = ae;
		}

		/// <summary>
		/// Any index outside 0 to 5 throws from the array access.
		/// </summary>
		public object this [int idx] { get{return this.values[idx];} set{this.values[idx] = value;}}

		public static implicit operator object[] (ProcessRow r)
		{
			// Returns the live array, not a copy, so writes through it change the row.
			return r.values;
		}

		public ProcessRow Copy()
		{
			// Array.Clone is shallow: the copy gets its own slots but shares the element objects.
			return new ProcessRow((object[]) this.values.Clone());
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
	
			var otherRow = obj as ProcessRow;
			if (otherRow == null)
			{
				return false;
			}

			if (values.Length != otherRow.values.Length)
			{
				return false;
			}

			// Slots are compared with object.Equals, so boxed 5 equals boxed 5 and DBNull.Value
			// equals DBNull.Value, but a boxed int and a boxed long of equal value differ.
			return values.SequenceEqual(otherRow.values);
		}

		public override int GetHashCode()
		{
			int hash = 19;
			foreach (var item in values)
			{
				// For two slots the result is (19 * 31 + h0) * 31 + h1, wrapping on overflow in
				// the default unchecked context. Slots must not be null, since each element's
				// GetHashCode is called.
				hash = hash *31 + item.GetHashCode();
			}
			return hash;
		}
	}
}	//	ProcessStore
