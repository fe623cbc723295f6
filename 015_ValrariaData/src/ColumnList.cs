using Valraria.Utilities;
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	[Serializable]
	[DefaultMember("Item")]

	//' The collection of the Summary boxes used in the TextBuilder.
	public class ColumnList : SortedList, IDisposable
	{
		public ColumnList()
		{
		}

		private void ReleaseManagedResources()
		{
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseManagedResources();
			}
		}

		/// <summary>
		/// This method returns a list of 
		/// ColumnSetupNativeRecord records which the native code when 
		/// then process.  For 6.8, the Corporate Export and Task Manager
		/// uses these Output Fields as well as Maximize using its own
		/// repository to display a selected record.  Items within
		/// brackets are interpreted as Output Fields and it will try to use
		/// them as a column data item.  Lets walk through the 
		/// Output Expression:
		/// 
		/// Converts the Column Expression string into a NATIVE DATA RECORD
		/// that the native layer will use to build/process the native data.
		/// The Maximize Desktop uses its own Output Expression.
		/// Within system layer, Project Manager, Corp Export, and Task Manager
		/// use these Native Data Records for their Output Expression
		/// data rows.  Lets see how it works:
		/// 
		/// Walking through the Columns collection, which reflects the user
		/// entries in the Output Expression area, process each of the fields.
		///   Walk through each of the lines...
		///   _Only_ grab the Header record of the Item, the first line
		///   Split the line into parts using the semi-colon
		///     Strip off the "Selection Set Identifier", if any
		///	  Lets see if the "Style" was parsed from bracket and icon identifier
		///	  Split the parts into a new array
		///	  Replace any double-quotes with a single quote (for now)
		///	   Search for any {} inline Output Fields...
		///	   Is this the icon thing...
		///	   Define the New Column...
		///	   Split the bracket into a field identifier and title text...
		///	   Found the Output Field Identifier within the brackets, replace with null
		///	   Crop length if greater than 40
		///	   Add the record to our native output collection
		///   
		/// Now we have our data.  Set it in the Project/File Configuration
		/// as part of the Column setup stuff.
		/// OutputExpressionLayout is being used here.
		/// </summary>
		internal ColumnSetupNativeRecordList GetNativeCollection(int TypeId,
	Hashtable FieldPrefixLookup, Hashtable FieldTypeLookup)
		{
			ColumnSetupNativeRecordList crnResults =
				new ColumnSetupNativeRecordList();

			//Walk through the collection of columns, these are basically the lines
			//of the output expression.
			//Process each of the line items within the output expression...
			Column Col;
			// ColumnId is 1-based and goes up once per column, even if that column adds no
			// records.
			int ColumnId = 1;
			foreach (Column currentCol in Values)
			{
				// RowCounter restarts at 1 for every column.
				int RowCounter = 1;
				string[] FieldArr;
				Col = currentCol;

				FieldArr = Col.Text.m_sValue.Split(new char[] { ';' });

				bool hasStyle = false;
				// A line with no semicolon, or exactly two parts without an icon, counts as a
				// single field: hasStyle is true. Any other line gets a separate header row
				// followed by per-field rows.
				if (2 > FieldArr.Length || (2 == FieldArr.Length && !Col.IncludeIcon.Value))
				{
					hasStyle = true;
				}
				else
				{
					hasStyle = false;
				}

				if (!hasStyle)
				{
					AddNativeRecord(ref crnResults, TypeId, 0, ColumnId,
						RowCounter, Col.Width.m_iValue, (int)Format.Header,
						"", Col.Header.m_sValue, Col.StyleId.m_iValue);

					RowCounter++;
				}

				if (Col.IncludeIcon.Value)
				{
					if (hasStyle)
					{
						AddNativeRecord(ref crnResults, TypeId, 0, ColumnId,
							RowCounter, Col.Width.m_iValue, (int)Format.Icon,
							"", Col.Header.m_sValue, Col.StyleId.m_iValue);
						RowCounter++;
					}
					else
					{
						AddNativeRecord(ref crnResults, TypeId, 0, ColumnId,
							RowCounter, Col.Width.m_iValue, (int)Format.Icon,
							"", "", Col.StyleId.m_iValue);
						RowCounter++;
					}
				}

				string FieldId;

				//This line, Could be a header or a data item, hasStyle is true if the line has a header style
				if (hasStyle)
				{
					//Do the Header Item :)
					int slsh = FieldArr[0].ToString().IndexOf('`') + 1;
					string tmpPrefixedFieldId =
							FieldArr[0].ToString().Substring(slsh,
							FieldArr[0].ToString().Length - slsh);

					FieldId = "";
					int FieldType = 0;

					int PrefixValue = 0;
					GetColSetupFieldInfo(tmpPrefixedFieldId, FieldPrefixLookup,
							FieldTypeLookup, out FieldId, out FieldType,
							out PrefixValue);

					// A field that does not resolve adds no record, but its row number is still
					// used up.
					if (0 < FieldId.Length && 0 < FieldType)
					{
						AddNativeRecord(ref crnResults, TypeId, PrefixValue, ColumnId,
							RowCounter, Col.Width.m_iValue, FieldType, FieldId,
							Col.Header.m_sValue, Col.StyleId.m_iValue);
					}

					// This increments even when no record was added. In the multi-field branch
					// below, the count only goes up on a successful add.
					RowCounter++;
				}
				else
				{
					IEnumerator en = FieldArr.GetEnumerator();
					while (en.MoveNext())
					{
						string EndSingleQuote = "'";
						string BegSingleQuote = "`";
						// Each backtick becomes a quote in CurrentField, so the separator is
						// searched for in the original text, which has the same length.
						string CurrentField = en.Current.ToString().Replace(BegSingleQuote, EndSingleQuote).Replace(BegSingleQuote, EndSingleQuote);
						if (0 != CurrentField.Length)
						{
							int iSlash = en.Current.ToString().IndexOf('`') + 1;
							if (0 != iSlash)
							{
								string FieldIdTmp =
									CurrentField.ToString().Substring(iSlash, CurrentField.Length - iSlash);
								// The text before the separator becomes the header, with "]"
								// appended. For example, "{Empty`" gives "{Empty]".
								string HeaderField =
									CurrentField.ToString().Substring(0, iSlash - 1) + "]";

								if (0 == HeaderField.CompareTo("Empty}"))
									HeaderField = "";

								string EscapedLeftBracket = "";
								HeaderField =
									HeaderField.Replace("{", EscapedLeftBracket).Replace("}", EscapedLeftBracket);
								// Headers are cut to 40 characters.
								if (40 < HeaderField.Length)
									HeaderField = HeaderField.Substring(0, 40);
								FieldId = "";

								int FieldType = 0;
								int PrefixValue = 0;
								GetColSetupFieldInfo(FieldIdTmp, FieldPrefixLookup, FieldTypeLookup,
									out FieldId, out FieldType, out PrefixValue);

								if (0 < FieldId.Length && 0 < FieldType)
								{
									AddNativeRecord(ref crnResults, TypeId, PrefixValue, ColumnId,
										RowCounter, Col.Width.m_iValue, FieldType,
										FieldId, HeaderField, Col.StyleId.m_iValue);
									RowCounter++;
								}
							}
						}
					}
				}

				ColumnId++;
			}
			return crnResults;
		}

		private void AddNativeRecord(ref ColumnSetupNativeRecordList List,
			int SetupId, int SetupType, int ColumnId, int RowId,
			int ColumnWidth, int FieldType, string FieldId, string FieldHeader,
			int StyleId)
		{
			ColumnSetupNativeRecord nativeRecord = new ColumnSetupNativeRecord();
			nativeRecord.SetupId = SetupId;
			nativeRecord.TypeId = SetupType;
			nativeRecord.ColumnId = ColumnId;
			nativeRecord.RowId = RowId;
			nativeRecord.ColumnWidth = ColumnWidth;
			nativeRecord.FieldType = FieldType;
			nativeRecord.FieldId = FieldId;
			// FieldPrefix carries the header text, not a prefix.
			nativeRecord.FieldPrefix = FieldHeader;
			nativeRecord.StyleId = StyleId;
			List.Add(nativeRecord);
		}

		private void GetColSetupFieldInfo(string sFieldCode,
			Hashtable FieldPrefixLookup, Hashtable FieldTypeLookup,
			out string FieldId, out int FieldType, out int PrefixValue)
		{
			// "cqrs-g" is treated the same as "cqrs", and the comparison ignores case.
			if ((0 == String.Compare(sFieldCode, "cqrs", true)) ||
				(0 == String.Compare(sFieldCode, "cqrs-g", true)))
				sFieldCode = "cqrs";

			FieldId = "";
			PrefixValue = 0;
			FieldType = 0;

			// Custom fields are two letters followed by a number, for example "Cb12" gives
			// PrefixValue 12. The named exceptions are excluded because they would not parse as a
			// number.
			if (((sFieldCode.StartsWith("Ca")) | (sFieldCode.StartsWith("Cb")) |
				(sFieldCode.StartsWith("Cc")) | (sFieldCode.StartsWith("Cd")) |
				(sFieldCode.StartsWith("Co")) | (sFieldCode.StartsWith("Ct")) |
				(sFieldCode.StartsWith("Cu"))) &&
				((0 != sFieldCode.CompareTo("Cu1")) && (0 != sFieldCode.CompareTo("Co1")) &&
					(0 != sFieldCode.CompareTo("Cd1")) && (0 != sFieldCode.CompareTo("CmMeFullName"))))
			{
				try
				{
					FieldId = "CustomField";
					string sNumber = sFieldCode.Substring(2, sFieldCode.Length - 2);
					PrefixValue = Convert.ToInt32(sNumber);
					try
					{
						// The type is looked up by the number as a string. A missing key or bad
						// value leaves FieldType at 0, so the caller skips the field.
						FieldType = int.Parse(FieldTypeLookup[Convert.ToString(PrefixValue)].ToString());
					}
					catch (Exception)
					{
						FieldType = 0;
					}
				}
				catch (Exception)
				{
					// If the suffix is not numeric, PrefixValue becomes -999 while FieldId stays
					// "CustomField". FieldType stays 0, so the field is not added.
					PrefixValue = -999;
				}
			}
			else if (sFieldCode.StartsWith("Up"))
			{
				// For "Up", "Ua" and "Uc" codes, the field id is everything after the two-letter
				// prefix, and the type is always 2081.
				FieldId = sFieldCode.Substring(2, sFieldCode.Length - 2);
				FieldType = 2081;
			}
			else if ((sFieldCode.StartsWith("Ua")) | (sFieldCode.StartsWith("Uc")))
			{
				FieldId = sFieldCode.Substring(2, sFieldCode.Length - 2);
				FieldType = 2081;
			}
			else
			{
				try
				{
					// A code missing from the table gives null, the cast and dereference throw,
					// and FieldType falls back to 0.
					ColumnSetupNativeFieldInfo tmpFieldInfo =
						(ColumnSetupNativeFieldInfo)FieldPrefixLookup[sFieldCode];
					FieldId = tmpFieldInfo.FieldId;
					FieldType = tmpFieldInfo.FieldType;
				}
				catch (Exception)
				{
					FieldType = 0;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
