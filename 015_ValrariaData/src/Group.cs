using System;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for Group
	/// </summary>
	[Serializable]
	public class Group : MxAbObject
	{
		#region Valraria Fields
		// Group fixed length fields
		public MxString InternalGroupId;		
		/// <summary>
		/// Name and Id are added to FieldList after InternalGroupId, so each Reset that creates all
		/// three keeps them in this order.
		/// </summary>
		public MxString Name;
		public MxString Id;
		#endregion

		#region Constructors/Destructors
		/// <summary>
		/// Constructor
		/// </summary>
		public Group () : base()
		{
			// Flag stays false if Reset throws, so the finally block disposes the half-built
			// object before the exception leaves the constructor.
			bool _ = false;
			try
			{
				Reset();
				_ = true;
			}
			finally
			{
				if ( !_ )
					Dispose( true );
			}
		}
		#endregion

		#region Disposing functions
		/// <summary>
		/// Virtual dispose function used to destroy the current COM
		/// object and all told interfaces.  Derived classes instead
		/// overload their own equivalent dispose function and then
		/// call this one here manually since we are calling this
		/// function from the base class
		/// </summary>
		/// <param name="disposing">
		/// Boolean flag set to "true" to manually destroy interfaces, "false"
		/// when the garbage collector is destroying the interfaces
		/// </param>
		[HandleProcessCorruptedStateExceptions]
		override protected void Dispose( bool disposing )
		{
			if ( disposing )
			{
				try
				{
					// Manually destroy all interfaces here

				}
				finally
				{
					// Call the base class Dispose to free the COM object
					base.Dispose(true);
				}
			}
			else
			{
				// Call the base class Dispose to free the COM object
				base.Dispose(false);
			}
		}
		#endregion

		#region Wrapper Functions

		/// <summary>
		/// Reset function to initialize our class
		/// </summary>
		public void Reset()
		{
			// Define the length of each field and add to fixed length collection
			MxString InternalGroupId_T = InternalGroupId;
			// The first Reset creates each field and adds it to FieldList once; later calls only
			// blank the value, so repeated resets never add duplicate fields.
			if (InternalGroupId_T == null)
			{
				string sDisplayName = "";
				if (base.populateFieldLabels) sDisplayName = "Group ID";
				// Internal group id field, at most 11 characters; labels stay empty unless
				// populateFieldLabels is set.
				MxString InternalGroupId_TF = new MxString("Group_Id", sDisplayName, 0, 11, false);
				InternalGroupId = InternalGroupId_TF;
				FieldList.Add( InternalGroupId_TF );
			}
			else
				InternalGroupId_T.m_sValue = "";

			if (this.Name == null)
			{
				string sDisplayName = "";
				if (base.populateFieldLabels) sDisplayName = "Group name";
				// Group name field, at most 60 characters.
				MxString Name_TF = new MxString("Name", sDisplayName, 0, 60, true);
				this.Name = Name_TF;
				FieldList.Add( Name_TF );
			}
			else
				this.Name.m_sValue = "";

			MxString Id_T = this.Id;
			if (Id_T == null)
			{
				string sDisplayName = "";
				if (base.populateFieldLabels) sDisplayName = "ID";
				// Short group id field, at most 6 characters.
				MxString Id_TF = new MxString("ID", sDisplayName, 0, 6, true);
				this.Id = Id_TF;
				FieldList.Add( Id_TF );
			}
			else
				Id_T.m_sValue = "";

			// Object key
			UpdateKey();
		}

		/// <summary>
		/// Read() function
		/// </summary>
		/// <param name="iGroup">Group object to transfer from</param>
		/// <returns>True if successful, false if invalid object</returns>
		internal bool Read(BridaTix.ISysGroups iGroup)
		{
			// Transfer data to object
			InternalGroupId.m_sValue = iGroup.Original_Group_Id;
			// Id takes Group_Id, while the key is built from Original_Group_Id, so the two can
			// differ.
			Name.m_sValue = iGroup.Name;
			Id.m_sValue = iGroup.Group_Id;

			// Update our object key
			UpdateKey();

			// Success
			return true;
		}

		/// <summary>
		/// Read() function
		/// </summary>
		/// <param name="iSecurityGroup">Security group object to transfer from</param>
		/// <returns>True if successful, false if invalid object</returns>
		internal bool Read(BridaTix.ISecurityGroup iSecurityGroup)
		{
			// Transfer data to object
			InternalGroupId.m_sValue = iSecurityGroup.SecurityGroup_Id;
			// Unlike the ISysGroups overload, the short Id here is derived from the security group
			// id with pad characters trimmed and the POSSIBLE_SUITCASE_BUILDER_INVALID_GROUP_IDS
			// text removed.
			Name.m_sValue = iSecurityGroup.SecurityGroup_Name;
			Id.m_sValue = iSecurityGroup.SecurityGroup_Id.TrimEnd(MxConverter.ToCharArray(GlobalDefines.PAD_CHAR)).Replace(GlobalDefines.POSSIBLE_SUITCASE_BUILDER_INVALID_GROUP_IDS, "");

			// Update our object key
			UpdateKey();

			// Success
			return true;
		}

		/// <summary>
		/// Write() function
		/// </summary>
		/// <param name="iGroup">Group object to transfer to</param>
		/// <param name="bForceAdd">True to force add operation</param>
		/// <param name="sendNotification">Set to true when a value has changed</param>
		/// <returns>True if successful, false if invalid object</returns>
		internal bool Write(BridaTix.ISysGroups iGroup, bool bForceAdd, ref bool sendNotification)
		{
			// Transfer data to object
			if ( bForceAdd )
			{
				// Group Id is straight from the object
				iGroup.Group_Id				= Id.m_sValue;
			}
			else
			{
				// For compatibility with Replication changes need to update 
				// ORIGINAL_GROUP_ID if different
				if(FieldPublicEqual(iGroup.Original_Group_Id, InternalGroupId.m_sValue, ref sendNotification))
					iGroup.Original_Group_Id = InternalGroupId.m_sValue;
			}

			// Group name updates as required
			if(FieldPublicEqual(iGroup.Name, this.Name.m_sValue, ref sendNotification))
				iGroup.Name = this.Name.m_sValue;

			// Success
			return true;
		}

		/// <summary>
		/// Write() function
		/// </summary>
		/// <param name="iGroup">Group object to transfer to</param>
		/// <param name="bForceAdd">True to force add operation</param>
		/// <param name="sendNotification">Set to true when a value has changed</param>
		/// <returns>True if successful, false if invalid object</returns>
		internal virtual bool UpdateSecurityGroup(BridaTix.ISecurityGroup iGroup, bool bForceAdd, ref bool sendNotification)
		{
			// Transfer data to object
			if ( !bForceAdd )
			{
				// SecurityGroupId updates as required
				if(FieldPublicEqual(iGroup.SecurityGroup_Id, InternalGroupId.m_sValue, ref sendNotification))
					iGroup.SecurityGroup_Id = InternalGroupId.m_sValue;
			}

			// SecurityGroupName updates as required
			if(FieldPublicEqual(iGroup.SecurityGroup_Name, this.Name.m_sValue, ref sendNotification))
				iGroup.SecurityGroup_Name = this.Name.m_sValue;

			// Success
			return true;
		}

		/// <summary>
		/// Update the key for the current object since this happens
		/// in a few places and we want to have consistency
		/// </summary>
		internal void UpdateKey()
		{
			// Update the key, convert to uppercase as keys will always be in uppercase
			m_key.ObjectName = GlobalDefines.sOBJTYPE_GROUPS;
			// Keys are upper case, so lookups by key must compare against an upper-case value.
			m_key.Value = this.InternalGroupId.ToString().ToUpper();
		}

		/// <summary>
		/// Fills the request with this object's own key; it throws MxKeyTypeException when the key
		/// is not a groups key.
		/// </summary>
		internal void Read(ref BridaTix.ISysGroups iGroup)
		{
			Read(ref iGroup, m_key.ToString());
		}

		/// <summary>
		/// Sets only Original_Group_Id on the COM record, as the selector for a fill request.
		/// </summary>
		internal static void Read( ref BridaTix.ISysGroups iGroup, string sKey )
		{
			MxKey key = new MxKey( sKey );
			if ( key.IsForObject( GlobalDefines.sOBJTYPE_GROUPS ) )
				// Groups or Security Groups for request to fill records
				iGroup.Original_Group_Id		= key.Value;
			else
				throw new MxKeyTypeException( sKey );
		}
		internal void Read(ref BridaTix.ISecurityGroup iGroup)
		{
			Read(ref iGroup, m_key.ToString());
		}

	
		/// <summary>
		/// Accepts either a groups key, which sets SecurityGroup_Id, or a users key, which sets
		/// User_Id; any other key type throws.
		/// </summary>
		internal static void Read( ref BridaTix.ISecurityGroup iGroup, string sKey )
		{
			MxKey key = new MxKey( sKey );
			if ( key.IsForObject( GlobalDefines.sOBJTYPE_GROUPS ) )
				// Groups or Security Groups for request to fill records
				iGroup.SecurityGroup_Id		= key.Value;
			else
				if ( key.IsForObject( GlobalDefines.sOBJTYPE_USERS ) )
					// Groups or Security Groups for request to fill records
					iGroup.User_Id		= key.Value;
				else
					throw new MxKeyTypeException( sKey );
		}
		#endregion

		#region Object Support Functions
		/// <summary>
		/// Function to reset the object from a key string
		/// </summary>
		/// <param name="sKey">Key string for this object</param>
		public override void ResetKey( string sKey )
		{
			// Only a groups key is accepted; the value is copied as given and upper-cased when
			// UpdateKey rebuilds the key.
			MxKey key = new MxKey( sKey );
			if ( key.IsForObject( GlobalDefines.sOBJTYPE_GROUPS ) )
				this.InternalGroupId.m_sValue = key.Value;
			else
				throw new MxKeyTypeException( sKey );

			// Update the key structure (in case this is changed outside the Read function)
			UpdateKey();
		}

		/// <summary>
		/// Function to make the object a printable string
		/// </summary>
		/// <returns>String containing object details</returns>
		public override string ToString()
		{
			// Prints the group name, not the key.
			return this.Name.m_sValue;
		}

		/// <summary>
		/// Function to convert group ID to key
		/// </summary>
		public static string GetGroupKeyFromId(string groupId)
		{
			// The value is stored without upper-casing, so keys built here match UpdateKey only
			// when groupId is already upper case.
			MxKey key = new MxKey();
			key.ObjectName = GlobalDefines.sOBJTYPE_GROUPS;
			key.Value = groupId.ToString();
			return key.ToString();
		}

		/// <summary>
		/// Function to convert group key to an ID
		/// </summary>
		public static string GetGroupIdFromKey(string groupKey)
		{
			// Returns the value part of any key, without checking its object type.
			return new MxKey(groupKey).Value;
		}
		#endregion
	}
}
