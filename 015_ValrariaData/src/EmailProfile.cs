/*
 * Holds one email-profile record as typed field objects plus a record id, and moves it to and from
 * an IEmailProfileTbl row. Reset creates the fields and registers them on first use, then only
 * blanks them on later calls. Read fills the fields from a selected row, and Save writes changed
 * values back so that EmailProfileAccess can insert or update the row. The record's identity lives
 * in the inherited m_key, which joins the address and the type code with a separator taken from
 * resources. Reset, Read and ResetKey each rebuild that key after changing the fields. The static
 * helpers build, parse and apply the same key layout without needing an instance.
 */
using BridaTix;
using System.Runtime.ExceptionServices;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	/// <summary>
	/// Description of EmailProfile.
	/// </summary>
	public class EmailProfile : MxAbObject
	{
		#region Static Fields

		/// <summary>
		/// Holds the table's Record_Id. Reset sets it to 0 and Read fills it. Save refuses the
		/// update path while it is 0, so only a profile that has been read back from the table can
		/// be updated.
		/// </summary>
		MxInteger m_pKeyEmailProfile = null;
		#endregion

		#region Fields
		public MxString				EmailAddress;
		public MxInteger			EmailType;
        public MxString 			Creator;
		public MxDateTime			CreationDate;
		public MxString 			ModifiedBy;
		public MxDateTime			LastModifyDate;
        public MxInteger			Method;
        public MxDateTime			EnrollDate;
        public MxDateTime			ExpiryDate;



        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Reset runs here to create every field. If it throws, the base object is disposed before
        /// the exception is rethrown, so the caller never receives a partly built instance.
        /// </summary>
        public EmailProfile()
		{
			try
			{
				Reset();
			}
			catch(System.Exception)
			{
				base.Dispose(true);
				throw;
			}
		} 

		#endregion // Constructors

		#region Methods

		/// <summary>
		/// Each field is created and added to FieldList only when it is still null. Later calls
		/// just blank its value, so calling Reset again never adds duplicate entries, and FieldList
		/// keeps the creation order shown here. Labels are loaded from resources only when
		/// populateFieldLabels is set; otherwise an empty label is passed.
		/// </summary>
		public void Reset()
		{
			if(null == m_pKeyEmailProfile)
			{
				m_pKeyEmailProfile	= new MxInteger(Valraria.Data.Resources.GetString(3054), populateFieldLabels ? Valraria.Data.Resources.GetString(125557) : "",	1, 1000000000, false);
				FieldList.Add(m_pKeyEmailProfile);
			}
			else
			{
				m_pKeyEmailProfile.m_iValue		= 0;
			}
			if(null == EmailAddress)
			{					
				EmailAddress	= new MxString	(Valraria.Data.Resources.GetString(24102), populateFieldLabels ? Valraria.Data.Resources.GetString(125455) : "",		1, 		128, true);
				FieldList.Add(EmailAddress);
			}
			else
			{
				EmailAddress.m_sValue	= "";
			}
			
			if(null == EmailType)
			{
				EmailType			= new MxInteger(Valraria.Data.Resources.GetString(50930), populateFieldLabels ? Valraria.Data.Resources.GetString(125485) : "",		1, 		9999, true);
				FieldList.Add(EmailType);
			}
			else
			{
				EmailType.m_iValue		= 0;
			}
			if(null == Creator)
			{					
				Creator			= new MxString	(Valraria.Data.Resources.GetString(25896), populateFieldLabels ? Valraria.Data.Resources.GetString(125384) : "",     0, 		12, false);				
				FieldList.Add(Creator);
			}
			else
			{
				Creator.m_sValue		= "";
			}
			if(null == CreationDate)
			{					
				CreationDate	= new MxDateTime(Valraria.Data.Resources.GetString(25930), populateFieldLabels ? Valraria.Data.Resources.GetString(125409) : "",	false, 	false);
				FieldList.Add(CreationDate);
			}
			else
			{
				// Date fields are blanked through ValueNoCheck, the same setter Read uses for
				// dates taken from the table.
				CreationDate.ValueNoCheck		= "";
			}
			if(null == ModifiedBy)
			{					
				ModifiedBy		= new MxString(Valraria.Data.Resources.GetString(25826), populateFieldLabels ? Valraria.Data.Resources.GetString(125439) : "",	0, 		12, true);
				FieldList.Add(ModifiedBy);
			}
			else
			{
				ModifiedBy.m_sValue		= "";
			}
			if(null == LastModifyDate)
			{					
				LastModifyDate  = new MxDateTime(Valraria.Data.Resources.GetString(26080), populateFieldLabels ? Valraria.Data.Resources.GetString(125339) : "",	false, 	true);
				FieldList.Add(LastModifyDate);
			}
			else
			{
				LastModifyDate.ValueNoCheck		= "";
			}
			if(null == Method)
			{					
				Method		    = new MxInteger(Valraria.Data.Resources.GetString(125267), populateFieldLabels ? Valraria.Data.Resources.GetString(125371) : "",	 0, 		 9999,true);
				FieldList.Add(Method);
			}
			else
			{
				Method.m_iValue		= 0;
			}
			if(null == EnrollDate)
			{					
				EnrollDate		= new MxDateTime(Valraria.Data.Resources.GetString(125302), populateFieldLabels ? Valraria.Data.Resources.GetString(125274) : "",	 true, 		true);
				FieldList.Add(EnrollDate);
			}
			else
			{
				EnrollDate.ValueNoCheck		= "";
			}
			if(null == ExpiryDate)
			{					
				ExpiryDate		= new MxDateTime(Valraria.Data.Resources.GetString(125213), populateFieldLabels ? Valraria.Data.Resources.GetString(125185) : "",	 true, 		true);
				FieldList.Add(ExpiryDate);
			}
			else
			{
				ExpiryDate.ValueNoCheck		= "";
			}
			// The key is rebuilt last, so m_key matches the blanked fields rather than the
			// previous record.
			BuildEmailProfileKey();
		}	


		/// <summary>
		/// Copies one table row into the fields; creator and modifier ids are turned into names
		/// through User.GetUserKeyFromId. It always returns true, so callers that test the result never skip a
		/// row.
		/// </summary>
		internal bool Read( BridaTix.IEmailProfileTbl pMaEmailProfileTbl )
		{
			int	iCode;
			int tempCode;
			int iId = pMaEmailProfileTbl.Record_Id;
			m_pKeyEmailProfile.m_iValue = iId;
			string tempString = pMaEmailProfileTbl.Email_Address;
			EmailAddress.m_sValue = tempString;							
			tempCode = pMaEmailProfileTbl.Email_Type;
			EmailType.m_iValue= tempCode;							
			CreationDate.ValueNoCheck		= pMaEmailProfileTbl.Create_Date;
			LastModifyDate.ValueNoCheck		= pMaEmailProfileTbl.Last_Modify_Date;
			string strUserName = User.GetUserKeyFromId(pMaEmailProfileTbl.Creator_Id);
			Creator.m_sValue	= strUserName;
			strUserName = User.GetUserKeyFromId(pMaEmailProfileTbl.Modified_By_Id);
			ModifiedBy.m_sValue = strUserName;
			iCode = pMaEmailProfileTbl.Method;
			Method.m_iValue	= iCode;
			EnrollDate.ValueNoCheck = pMaEmailProfileTbl.Enroll_Date;
			ExpiryDate.ValueNoCheck = pMaEmailProfileTbl.Expiry_Date;
			// The key is rebuilt after the address and type are loaded, so m_key matches this row;
			// Update and Delete later use that key to find the row again.
			BuildEmailProfileKey();
			return true;
		}

		/// <summary>
		/// Pushes changed values into the table row; FieldPublicEqual decides per field whether to write
		/// and set bSaved. Address and type are written only on insert, because on update they form
		/// the lookup key already linked to the row.
		/// </summary>
		internal virtual bool Save(BridaTix.IEmailProfileTbl pMaEmailProfileTbl, 
									bool bFromInsertMethod, ref bool bSaved )
		{
			// bSaved starts false, so if FieldPublicEqual reports no difference for any field it
			// stays false, and Update then skips the table write.
			bSaved = false;

			if(bFromInsertMethod)
			{
				if (false!=FieldPublicEqual(pMaEmailProfileTbl.Email_Address, EmailAddress.m_sValue, ref bSaved))
				{
					pMaEmailProfileTbl.Email_Address = EmailAddress.m_sValue;
				}
				if (false!=FieldPublicEqual(pMaEmailProfileTbl.Email_Type, EmailType.m_iValue, ref bSaved))
				{
					pMaEmailProfileTbl.Email_Type = EmailType.m_iValue;
				}
			}
			else
			{
				// On the update path the record id must be set. A value of 0, which is what Reset
				// leaves, makes Save return false, and Update turns that into
				// MxSaveObjectPropsException.
				int count = m_pKeyEmailProfile.m_iValue;
				if(0 == count)
				{
					return false;
				}
			}
			// Method, enrol date and expiry date are compared and written on both the insert and
			// the update path.
			if (false!=FieldPublicEqual(pMaEmailProfileTbl.Method, Method.m_iValue, ref bSaved))
			{
				pMaEmailProfileTbl.Method = Method.m_iValue;
			}
			// A null or empty date is sent as "" in both the comparison and the write, so both
			// steps see the same value.
			if (false!=FieldPublicEqual(pMaEmailProfileTbl.Enroll_Date, (string.IsNullOrEmpty(EnrollDate.Value) ? "" : EnrollDate.Value), ref bSaved))
			{
				pMaEmailProfileTbl.Enroll_Date = (string.IsNullOrEmpty(EnrollDate.Value) ? "" : EnrollDate.Value);
			}
			if (false!=FieldPublicEqual(pMaEmailProfileTbl.Expiry_Date, (string.IsNullOrEmpty(ExpiryDate.Value) ? "" : ExpiryDate.Value), ref bSaved))
			{
				pMaEmailProfileTbl.Expiry_Date = (string.IsNullOrEmpty(ExpiryDate.Value) ? "" : ExpiryDate.Value);
			}
			return true;
		}

		
		/// <summary>
		/// Public entry point to the internal key builder. The same address and type always yield
		/// the same key string.
		/// </summary>
		public static string ToEmailProfileKey(string emailAddress, int emailType)
		{
			return BuildEmailProfileKey(emailAddress, emailType);
		}

		
		public static string GetEmailAddressFromKey(string key, ref int emailType)
		{
			MxKey pKey;
			try
			{
				pKey = new MxKey(key);
				if (pKey.IsForObject(Resources.GetString(125224)))
				{
					emailType = System.Convert.ToInt32(pKey.Value2);
				}
				string returnString = pKey.Value1;
				return returnString;
			}
			catch (System.Exception)
			{
				emailType = -1;
				return null;
			}
		}

		/// <summary>
		/// Joins the address, a resource separator and the type code into the key value under the
		/// email-profile object name. A null address throws NullReferenceException from the
		/// ToString call.
		/// </summary>
		internal static string BuildEmailProfileKey(string a_pUdfFilterName, int a_pUdfFilterCode)
		{
			MxKey pKey = new MxKey();
			pKey.ObjectName = Resources.GetString(125224);
			string tempString = a_pUdfFilterName.ToString() + Resources.GetString(17518) + System.Convert.ToString(a_pUdfFilterCode);
			pKey.Value = tempString;
			return pKey.ToString();
		}


		/// <summary>
		/// Instance form of the same key layout, written into the inherited m_key from the current
		/// field values. Code that changes EmailAddress or EmailType directly must call it
		/// afterwards, as UpdateEmailTypesForEmailAddress does before Update and Delete.
		/// </summary>
		internal void BuildEmailProfileKey()
		{
			m_key.ObjectName = Resources.GetString(125224);
			string tempString = EmailAddress.ToString() + Resources.GetString(17518) + EmailType.ToString();
			m_key.Value = tempString;
		}

		internal void LinkEmailKey(ref BridaTix.IEmailProfileTbl pMaUdfFilterTbl)
		{
			LinkEmailKey(ref pMaUdfFilterTbl, m_key.ToString());
		}

		internal static void LinkEmailKey(ref BridaTix.IEmailProfileTbl pMaUdfFilterTbl, string keyString)
		{
			// Copies the key's address and type into the table fields so that the next Select
			// finds that row. A key for another object raises MxKeyTypeException, and a type part
			// that is not an integer makes Convert.ToInt32 throw FormatException.
			MxKey pKey = new MxKey(keyString);
			if (pKey.IsForObject(Resources.GetString(125224)))
			{
				pMaUdfFilterTbl.Email_Address = pKey.Value1;
				pMaUdfFilterTbl.Email_Type = System.Convert.ToInt32(pKey.Value2);
			}
			else
			{
				throw new MxKeyTypeException(keyString);
			}
		}

		/// <summary>
		/// Loads the address and type from a key string. A key of another object throws before any
		/// field changes, and m_key is rebuilt only when both parts are set.
		/// </summary>
		public override void ResetKey( string sKey )
		{
			MxKey pKey =  new MxKey( sKey ); 	
			if( pKey.IsForObject( Resources.GetString(125224) ) )
			{
				EmailAddress.Value = pKey.Value1;
				int pCodeUdfSetupItem1 = System.Convert.ToInt32(pKey.Value2);
				// The type is set through SetCheckedValue rather than m_iValue directly, unlike Read and Reset.
				EmailType.SetCheckedValue(pCodeUdfSetupItem1);
			}
			else
			{
				throw new MxKeyTypeException( sKey );
			}
			BuildEmailProfileKey( );
		}

		#endregion // Methods

		#region Nested Classes
		#endregion // Nested Classes

		#region Deconstructors

		#region Variables
		#endregion // Variables

		#region Properties
		#endregion // Properties

		#region Functions
		#endregion // Functions

		#region Disposable Framework
		/// <summary>
		/// Has nothing to release; Dispose still calls it before the base cleanup.
		/// </summary>
		void AbDispose()
		{
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposeManagedResources)
		{
			if (disposeManagedResources)
			{
				try
				{
					AbDispose();
				}
				finally
				{
					// The base cleanup sits in finally, so it runs even if AbDispose throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion //#region Disposable Framework

		#endregion // Deconstructors
	}  // EmailProfile


	
}
