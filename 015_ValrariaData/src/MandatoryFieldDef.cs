using System;

namespace Valraria.Data
{
	/// <summary>
	/// Mandatory (required) field definition.  This class contains a mandatory field
	/// along with a field name, index, and value.  The mandatory name contains a 
	/// friendly name (ie First Name) for the given field.  The index is the column
	/// index (ie 6).  The value is MANDATORY, MANDUPONINPUT, HIDDEN, or OPTIONAL.
	/// </summary>
	[Serializable]
	public class MandatoryFieldDef
	{
		private string m_Name;				//friendly field name
		private int m_Index;				//column index
		private MandatoryDefinition m_Value;//value of whether field is mandatory

		/// <summary>
		/// Store the friendly field name
		/// </summary>
		public string Name
		{
			get{ return m_Name; }
			set{ m_Name=value; }
		}

		/// <summary>
		/// Store the column index
		/// </summary>
		public int Index
		{
			get{ return m_Index; }
			set{ m_Index=value; }
		}

		/// <summary>
		/// Store whether field is MANDATORY, MANDUPONINPUT, HIDDEN, or OPTIONAL
		/// </summary>
		public MandatoryDefinition Value
		{
			get{ return m_Value; }
			set{m_Value=value; }
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="name">friendly name</param>
		/// <param name="index">column index</param>
		public MandatoryFieldDef(string name, int index)
		{
			// Fields are optional unless a value is given.
			m_Name=name;
			m_Index=index;
			m_Value=MandatoryDefinition.Optional;
		}

		/// <summary>
		/// Alternate constructor. 
		/// </summary>
		/// <param name="name">friendly name</param>
		/// <param name="index">column index</param>
		/// <param name="value">value of mandatory (required) field</param>
		public MandatoryFieldDef(string name, int index, MandatoryDefinition value)
		{
			m_Name=name;
			m_Index=index;
			m_Value=value;
		}
	}//end MandatoryFieldDef
}
