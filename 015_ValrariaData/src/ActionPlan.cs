/*
 * Holds one action plan, or a plan template, as a set of typed fields registered in FieldList, and
 * moves it to and from the plan and template table rows. Reset creates every field on first use
 * and only clears values after that. unpack fills the object from a row once, while RecordId is
 * still 0, and pack writes back each column for which FieldPublicEqual returns true, passing
 * modified through by reference. The object's key (m_key) is rebuilt from PlanId and PlanNumber by
 * UpdateKey, with the object name chosen by IsTemplate. ComposeParentKeys and pack for plans turn
 * client and master ids into ClientKey and ParentKey and back, deriving EntityType along the way.
 */
#nullable disable
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Valraria.SharedUtilities;

using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// A single object serves both templates and concrete plans; IsTemplate selects which key
	/// object name UpdateKey uses and which row type fits.
	/// </summary>
	[Serializable()]
	public class ActionPlan : MxAbObject
	{
		#region Data Members

		public MxString		PlanId;
		public MxString		Name;
		public MxString		Description;
		public MxDateTime	StartDate;
		public MxDateTime	CreationDate;
		public MxString		Creator;
		public MxString		RequestedBy;
		public MxString		Owner;
		public MxString		ReadAccess;
		public MxDateTime	LastModifyDate;
		public MxString		ModifiedBy;

		public AppointmentList	Appointments;
		public TaskList			Tasks;

		public MxInteger	EntityType;
		public MxString		ParentKey;
		public MxString		ClientKey;
		public MxString		Tag;
		public int			ActivitiesCount;

		public bool			IsTemplate;
		public bool			SkipNonWorkDay;
		public bool			IsDependent;

		/// <summary>
		/// Stays 0 until a row is unpacked; both unpack overloads copy data only while it is 0, and
		/// Reset sets it back to 0.
		/// </summary>
		internal MxInteger	RecordId;

		internal MxInteger	PlanNumber;
		internal MxString	ClientId;
		internal MxInteger	ContactNumber;
		internal MxString	MasterId;
		internal MxInteger	MasterNumber;

		#endregion

		#region Methods

		#region Constructor and Destructor

		/// <summary>
		/// IsTemplate is assigned before Reset because Reset ends with UpdateKey, which reads
		/// IsTemplate to pick the key's object name.
		/// </summary>
		public ActionPlan( [MarshalAs( UnmanagedType.U1 )] bool Templated ) : base()
		{
			// If Reset throws, instantiated stays false and the finally block disposes the base
			// before the exception leaves the constructor.
			bool instantiated = false;
			try
			{
				IsTemplate = Templated;
				Reset();
				instantiated = true;
			}
			finally
			{
				if ( !instantiated ) base.Dispose( true );
			}
		}

		/// <summary>
		/// Leaves IsTemplate at its default false, so Reset builds a non-template key.
		/// </summary>
		public ActionPlan() : base()
		{
			bool instantiated = false;
			try
			{
				Reset();
				instantiated = true;
			}
			finally
			{
				if ( !instantiated ) base.Dispose( true );
			}
		}

		#region Dispose pattern

		#region Private members

		private void _Dispose()
		{
		}

		#endregion

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
		{
			// On explicit disposal the local cleanup runs first, and base.Dispose( true ) sits in
			// finally so the base still cleans up if _Dispose throws.
			if ( disposing )
			{
				try
				{
					_Dispose();
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}

		#endregion

		#endregion

		#region Other methods

		#region Public members

		/// <summary>
		/// Each field is created and added to FieldList only when null, so calling Reset again
		/// clears values without adding duplicate entries. Labels are filled only when
		/// populateFieldLabels is set, otherwise they are empty. Reset does not touch IsTemplate,
		/// SkipNonWorkDay, IsDependent, Appointments, Tasks or ActivitiesCount.
		/// </summary>
		public void Reset()
		{
			if ( null == RecordId )
			{
				RecordId = new MxInteger( ar.coe( 3054 ), populateFieldLabels ? ar.coe( 3030 ) : "", 0, 1000000000, false );
				FieldList.Add( RecordId );
			}
			else
			{
				// Zeroing RecordId lets a later unpack fill this object again.
				RecordId.m_iValue = 0;
			}

			if ( null == PlanId )
			{
				PlanId = new MxString( ar.coe( 2957 ), populateFieldLabels ? ar.coe( 3063 ) : "", 0, 60, false );
				FieldList.Add( PlanId );
			}
			else
			{
				PlanId.m_sValue = "";
			}

			if ( null == PlanNumber )
			{
				PlanNumber = new MxInteger( ar.coe( 2990 ), populateFieldLabels ? ar.coe( 2964 ) : "", 0, 59999, false );
				FieldList.Add( PlanNumber );
			}
			else
			{
				PlanNumber.m_iValue = 0;
			}

			if ( null == ClientId )
			{
				ClientId = new MxString( ar.coe( 27965 ), populateFieldLabels ? ar.coe( 3001 ) : "", 0, 60, false );
				FieldList.Add( ClientId );
			}
			else
			{
				ClientId.m_sValue = "";
			}

			if ( null == ContactNumber )
			{
				ContactNumber = new MxInteger( ar.coe( 27872 ), populateFieldLabels ? ar.coe( 2897 ) : "", 0, 59999, false );
				FieldList.Add( ContactNumber );
			}
			else
			{
				ContactNumber.m_iValue = 0;
			}

			if ( null == MasterId )
			{
				MasterId = new MxString( ar.coe( 2822 ), populateFieldLabels ? ar.coe( 2926 ) : "", 0, 60, false );
				FieldList.Add( MasterId );
			}
			else
			{
				MasterId.m_sValue = "";
			}

			if ( null == MasterNumber )
			{
				MasterNumber = new MxInteger( ar.coe( 2859 ), populateFieldLabels ? ar.coe( 2831 ) : "", 0, 59999, false );
				FieldList.Add( MasterNumber );
			}
			else
			{
				MasterNumber.m_iValue = 0;
			}

			if ( null == EntityType )
			{
				EntityType = new MxInteger( ar.coe( 2770 ), populateFieldLabels ? ar.coe( 2872 ) : "", 0, 99, false );
				FieldList.Add( EntityType );
			}
			else
			{
				EntityType.m_iValue = 0;
			}

			if ( null == Name )
			{
				// Name is the only field created with 1 as its first numeric argument; the others
				// use 0.
				Name = new MxString( ar.coe( 2801 ), populateFieldLabels ? ar.coe( 2781 ) : "", 1, 79, true );
				FieldList.Add( Name );
			}
			else
			{
				Name.m_sValue = "";
			}

			if ( null == Description )
			{
				Description = new MxString( ar.coe( 27932 ), populateFieldLabels ? ar.coe( 2806 ) : "", 0, 254, true );
				FieldList.Add( Description );
			}
			else
			{
				Description.m_sValue = "";
			}

			if ( null == StartDate )
			{
				StartDate = new MxDateTime( ar.coe( 2730 ), populateFieldLabels ? ar.coe( 2705 ) : "", true, true );
				FieldList.Add( StartDate );
			}
			else
			{
				// Date fields are cleared through ValueNoCheck with an empty string rather than
				// through Value.
				StartDate.ValueNoCheck = "";
			}

			if ( null == CreationDate )
			{
				CreationDate = new MxDateTime( ar.coe( 25930 ), populateFieldLabels ? ar.coe( 2740 ) : "", true, false );
				FieldList.Add( CreationDate );
			}
			else
			{
				CreationDate.ValueNoCheck = "";
			}

			if ( null == Creator )
			{
				Creator = new MxString( ar.coe( 25896 ), populateFieldLabels ? ar.coe( 2640 ) : "", 0, 500, false );
				FieldList.Add( Creator );
			}
			else
			{
				Creator.m_sValue = "";
			}

			if ( null == LastModifyDate )
			{
				LastModifyDate = new MxDateTime( ar.coe( 26080 ), populateFieldLabels ? ar.coe( 2663 ) : "", true, false );
				FieldList.Add( LastModifyDate );
			}
			else
			{
				LastModifyDate.ValueNoCheck = "";
			}

			if ( null == ModifiedBy )
			{
				ModifiedBy = new MxString( ar.coe( 25826 ), populateFieldLabels ? ar.coe( 2565 ) : "", 0, 500, false );
				FieldList.Add( ModifiedBy );
			}
			else
			{
				ModifiedBy.m_sValue = "";
			}

			if ( null == Owner )
			{
				Owner = new MxString( ar.coe( 25757 ), populateFieldLabels ? ar.coe( 2591 ) : "", 0, 256, true );
				FieldList.Add( Owner );
			}
			else
			{
				Owner.m_sValue = "";
			}

			if ( null == ReadAccess )
			{
				ReadAccess = new MxString( ar.coe( 25683 ), populateFieldLabels ? ar.coe( 2612 ) : "", 0, 256, true );
				FieldList.Add( ReadAccess );
			}
			else
			{
				ReadAccess.m_sValue = "";
			}

			if ( null == RequestedBy )
			{
				RequestedBy = new MxString( ar.coe( 2537 ), populateFieldLabels ? ar.coe( 2510 ) : "", 0, 256, true );
				FieldList.Add( RequestedBy );
			}
			else
			{
				RequestedBy.m_sValue = "";
			}

			if ( null == ParentKey )
			{
				ParentKey = new MxString( ar.coe( 32453 ), populateFieldLabels ? ar.coe( 2549 ) : "", 0, 500, true );
				FieldList.Add( ParentKey );
			}
			else
			{
				ParentKey.m_sValue = "";
			}

			if ( null == ClientKey )
			{
				ClientKey = new MxString( ar.coe( 2471 ), populateFieldLabels ? ar.coe( 2446 ) : "", 0, 500, true );
				FieldList.Add( ClientKey );
			}
			else
			{
				ClientKey.m_sValue = "";
			}

			if ( null == Tag )
			{
				Tag = new MxString( ar.coe( 2372 ), populateFieldLabels ? ar.coe( 2481 ) : "", 0, 255, true );
				FieldList.Add( Tag );
			}
			else
			{
				Tag.m_sValue = "";
			}

			// These settings are reapplied on every Reset, so they hold whether the fields were
			// just created or only cleared. Creator and RequestedBy both use the creator option
			// list.
			Owner.m_bMustBeUserOrGroupKey = true;
			Owner.m_iOptionListId = Convert.ToInt32( OptionListID.OPTIONLIST_OWNER );
			Owner.m_bOptionListExclusive = true;

			ReadAccess.m_bMustBeUserOrGroupKey = true;
			ReadAccess.m_iOptionListId = Convert.ToInt32( OptionListID.OPTIONLIST_READACCESS );
			ReadAccess.m_bOptionListExclusive = true;

			Creator.m_bMustBeUserOrGroupKey = true;
			Creator.m_iOptionListId = Convert.ToInt32( OptionListID.OPTIONLIST_CREATOR );
			Creator.m_bOptionListExclusive = true;

			RequestedBy.m_bMustBeUserOrGroupKey = true;
			RequestedBy.m_iOptionListId = Convert.ToInt32( OptionListID.OPTIONLIST_CREATOR );
			RequestedBy.m_bOptionListExclusive = true;

			// Rebuilds the key from the cleared PlanId and PlanNumber.
			UpdateKey();
		}

		#endregion

		#region Internal members

		[return: MarshalAs( UnmanagedType.U1 )]
		internal bool unpack( IActionPlanTemplateTbl tbl )
		{
			// A second unpack on an object already filled does nothing and still returns true;
			// call Reset first to load a different row.
			if ( 0 == RecordId.m_iValue )
			{
				RecordId.m_iValue = tbl.Record_Id;
				bool isSkipNonWorkDay = false;
				PlanId.m_sValue = tbl.Plan_Id;
				PlanNumber.m_iValue = tbl.Plan_Number;
				EntityType.m_iValue = tbl.Entity_Type;
				Name.m_sValue = tbl.Name;
				Description.m_sValue = tbl.Description;
				CreationDate.ValueNoCheck = tbl.Create_Date;
				// User ids from the row are stored as user keys here; pack converts them back with
				// GetUserIdFromKey.
				Creator.m_sValue = User.GetUserKeyFromId( tbl.Creator_Id );
				LastModifyDate.ValueNoCheck = tbl.Last_Modify_Date;
				ModifiedBy.m_sValue = User.GetUserKeyFromId( tbl.Modified_By_Id );
				RequestedBy.m_sValue = User.GetUserKeyFromId( tbl.Requestor_Id );
				// A null Tag column becomes an empty string so Tag never holds null.
				Tag.m_sValue = tbl.Tag != null ? tbl.Tag : "";

				// Private = 0 means no owner and no read access; only when Private is set is
				// ReadPriv consulted to decide whether ReadOnly_Id is read.
				if ( 0 == tbl.Private )
				{
					Owner.m_sValue = "";
					ReadAccess.m_sValue = "";
				}
				else
				{
					Owner.m_sValue = User.GetUserKeyFromId( tbl.Owner_Id );
					if ( 0 == tbl.ReadPriv )
					{
						ReadAccess.m_sValue = "";
					}
					else
					{
						ReadAccess.m_sValue = User.GetUserKeyFromId( tbl.ReadOnly_Id );
					}
				}

				// Template rows always set IsTemplate, even on an object built as a plan, so
				// UpdateKey below yields a template key.
				IsTemplate = true;
				// Bit 0x20 (32) is the same skip-non-work-day bit that the plan row overload reads
				// with a shift of 5.
				isSkipNonWorkDay = ( ( tbl.Flags & 32 ) != 0 );
				SkipNonWorkDay = isSkipNonWorkDay;
				UpdateKey();
			}

			return true;
		}

		[return: MarshalAs( UnmanagedType.U1 )]
		internal bool unpack( IActionPlanTbl tbl )
		{
			if ( 0 == RecordId.m_iValue )
			{
				RecordId.m_iValue = tbl.Record_Id;

				PlanId.m_sValue = tbl.Plan_Id;
				PlanNumber.m_iValue = tbl.Plan_Number;
				ClientId.m_sValue = tbl.Client_Id;
				ContactNumber.m_iValue = tbl.Contact_Number;
				MasterId.m_sValue = tbl.Master_Id;
				MasterNumber.m_iValue = tbl.Master_Number;
				EntityType.m_iValue = tbl.Entity_Type;
				Name.m_sValue = tbl.Name;
				Description.m_sValue = tbl.Description;
				StartDate.ValueNoCheck = tbl.Start_Date;
				CreationDate.ValueNoCheck = tbl.Create_Date;
				Creator.m_sValue = User.GetUserKeyFromId( tbl.Creator_Id );
				LastModifyDate.ValueNoCheck = tbl.Last_Modify_Date;
				ModifiedBy.m_sValue = User.GetUserKeyFromId( tbl.Modified_By_Id );
				// Plan rows carry no tag, so any earlier Tag value is cleared.
				Tag.m_sValue = "";

				IsTemplate = false;

				// Flags bit 5 gives SkipNonWorkDay and bit 8 gives IsDependent; for example Flags
				// = 0x120 gives (0x120 >> 5) & 1 = 1 and (0x120 >> 8) & 1 = 1, so both are true.
				int iFlag = ( ( tbl.Flags >> 5 ) & 0x01 );
				SkipNonWorkDay = ( iFlag != 0 );
				iFlag = ( ( tbl.Flags >> 8 ) & 0x01 );
				IsDependent = ( iFlag != 0 );

				// Must run after ClientId, ContactNumber, MasterId, MasterNumber and EntityType
				// are set, because it builds ClientKey and ParentKey from them.
				ComposeParentKeys();

				UpdateKey();
			}

			return true;
		}

		[return: MarshalAs( UnmanagedType.U1 )]
		internal virtual bool pack( IActionPlanTemplateTbl tbl, [MarshalAs( UnmanagedType.U1 )] bool isNew, ref bool modified )
		{
			// New rows receive Plan_Id and Plan_Number; existing rows are matched by Record_Id
			// instead.
			if ( isNew )
			{
				if ( FieldPublicEqual( tbl.Plan_Id, PlanId.m_sValue, ref modified ) )
				{
					tbl.Plan_Id = PlanId.m_sValue;
				}
				if ( FieldPublicEqual( tbl.Plan_Number, PlanNumber.m_iValue, ref modified ) )
				{
					tbl.Plan_Number = PlanNumber.m_iValue;
				}
			}
			else
			{
				if ( FieldPublicEqual( tbl.Record_Id, RecordId.m_iValue, ref modified ) )
				{
					tbl.Record_Id = RecordId.m_iValue;
				}
			}

			if ( FieldPublicEqual( tbl.Entity_Type, EntityType.m_iValue, ref modified ) )
			{
				tbl.Entity_Type = EntityType.m_iValue;
			}
			if ( FieldPublicEqual( tbl.Name, Name.m_sValue, ref modified ) )
			{
				tbl.Name = Name.m_sValue;
			}
			if ( FieldPublicEqual( tbl.Description, Description.m_sValue, ref modified ) )
			{
				tbl.Description = Description.m_sValue;
			}
			if ( FieldPublicEqual( tbl.Create_Date, CreationDate.Value, ref modified ) )
			{
				tbl.Create_Date = CreationDate.Value;
			}
			// GetUserIdFromKey is called once for the comparison and again for the assignment.
			if ( FieldPublicEqual( tbl.Requestor_Id, User.GetUserIdFromKey( RequestedBy.m_sValue ), ref modified ) )
			{
				tbl.Requestor_Id = User.GetUserIdFromKey( RequestedBy.m_sValue );
			}
			if ( FieldPublicEqual( tbl.Tag, Tag.m_sValue, ref modified ) )
			{
				tbl.Tag = Tag.m_sValue;
			}

			// An empty Owner clears both Private and ReadPriv and leaves Owner_Id and ReadOnly_Id
			// as they are; this mirrors how unpack reads these columns.
			if ( 0 == Owner.m_sValue.Length )
			{
				if ( FieldPublicEqual( tbl.Private, 0, ref modified ) ) tbl.Private = 0;
				if ( FieldPublicEqual( tbl.ReadPriv, 0, ref modified ) ) tbl.ReadPriv = 0;
			}
			else
			{
				string sOwner = User.GetUserIdFromKey( Owner.m_sValue );
				if ( FieldPublicEqual( tbl.Private, 1, ref modified ) ) tbl.Private = 1;
				if ( FieldPublicEqual( tbl.Owner_Id, sOwner, ref modified ) ) tbl.Owner_Id = sOwner;

				if ( 0 == ReadAccess.m_sValue.Length )
				{
					if ( FieldPublicEqual( tbl.ReadPriv, 0, ref modified ) ) tbl.ReadPriv = 0;
				}
				else
				{
					string sReadAccess = User.GetUserIdFromKey( ReadAccess.m_sValue );
					if ( FieldPublicEqual( tbl.ReadPriv, 1, ref modified ) ) tbl.ReadPriv = 1;
					if ( FieldPublicEqual( tbl.ReadOnly_Id, sReadAccess, ref modified ) ) tbl.ReadOnly_Id = sReadAccess;
				}
			}

			return true;
		}

		[return: MarshalAs( UnmanagedType.U1 )]
		internal virtual bool pack( IActionPlanTbl tbl, [MarshalAs( UnmanagedType.U1 )] bool isNew, ref bool modified )
		{
			if ( isNew )
			{
				if ( FieldPublicEqual( tbl.Plan_Id, PlanId.m_sValue, ref modified ) )
				{
					tbl.Plan_Id = PlanId.m_sValue;
				}
				if ( FieldPublicEqual( tbl.Plan_Number, PlanNumber.m_iValue, ref modified ) )
				{
					tbl.Plan_Number = PlanNumber.m_iValue;
				}
			}
			else
			{
				if ( FieldPublicEqual( tbl.Record_Id, RecordId.m_iValue, ref modified ) )
				{
					tbl.Record_Id = RecordId.m_iValue;
				}
			}
			if ( FieldPublicEqual( tbl.Start_Date, StartDate.Value, ref modified ) )
			{
				tbl.Start_Date = StartDate.Value;
			}
			if ( FieldPublicEqual( tbl.Name, Name.m_sValue, ref modified ) )
			{
				tbl.Name = Name.m_sValue;
			}
			if ( FieldPublicEqual( tbl.Description, Description.m_sValue, ref modified ) )
			{
				tbl.Description = Description.m_sValue;
			}

			// pack also changes this object: ClientId and ContactNumber are rebuilt from ClientKey
			// before being compared, and int.Parse throws if the key's second part is not a whole
			// number.
			if ( 0 < ClientKey.m_sValue.Length )
			{
				MxKey cKey = new MxKey( ClientKey.m_sValue );
				ClientId.m_sValue = cKey.Value1;
				ContactNumber.m_iValue = int.Parse( cKey.Value2 );
			}
			else
			{
				ClientId.m_sValue = "";
				ContactNumber.m_iValue = 0;
			}

			if ( FieldPublicEqual( tbl.Client_Id, ClientId.m_sValue, ref modified ) )
			{
				tbl.Client_Id = ClientId.m_sValue;
			}
			if ( FieldPublicEqual( tbl.Contact_Number, ContactNumber.m_iValue, ref modified ) )
			{
				tbl.Contact_Number = ContactNumber.m_iValue;
			}

			// An EntityType of 1 with no ParentKey falls back to the client key as the parent.
			if ( EntityType.m_iValue == 1
				&& 0 == ParentKey.m_sValue.Length )
			{
				ParentKey.m_sValue = ClientKey.m_sValue;
			}

			// EntityType is derived again from the parent key's object name: 2, 3 or 5 for the
			// first three names, 1 for any of the four in the last test. Any other name throws
			// after earlier columns of tbl have already been written.
			if ( 0 < ParentKey.m_sValue.Length )
			{
				MxKey parentKey = new MxKey( ParentKey.m_sValue );
				if ( parentKey.IsForObject( ar.coe( 19326 ) ) )
				{
					EntityType.m_iValue = 2;
				}
				else
				{
					if ( parentKey.IsForObject( ar.coe( 19210 ) ) )
					{
						EntityType.m_iValue = 3;
					}
					else
					{
						if ( parentKey.IsForObject( ar.coe( 19219 ) ) )
						{
							EntityType.m_iValue = 5;
						}
						else
						{
							if ( parentKey.IsForObject( ar.coe( 19318 ) ) ||
								parentKey.IsForObject( ar.coe( 17532 ) ) ||
								parentKey.IsForObject( ar.coe( 17412 ) ) ||
								parentKey.IsForObject( ar.coe( 17420 ) )
								)
							{
								EntityType.m_iValue = 1;
							}
							else
							{
								throw new MxKeyTypeException( ar.coe( 2376 ) );
							}
						}
					}
				}

				MasterId.m_sValue = parentKey.Value1;
				MasterNumber.m_iValue = int.Parse( parentKey.Value2 );
			}
			else
			{
				// Without a parent key, EntityType and the master id and number are reset to 0 and
				// empty.
				EntityType.m_iValue = 0;
				MasterId.m_sValue = "";
				MasterNumber.m_iValue = 0;
			}

			if ( FieldPublicEqual( tbl.Entity_Type, EntityType.m_iValue, ref modified ) )
			{
				tbl.Entity_Type = EntityType.m_iValue;
			}
			if ( FieldPublicEqual( tbl.Master_Id, MasterId.m_sValue, ref modified ) )
			{
				tbl.Master_Id = MasterId.m_sValue;
			}
			if ( FieldPublicEqual( tbl.Master_Number, MasterNumber.m_iValue, ref modified ) )
			{
				tbl.Master_Number = MasterNumber.m_iValue;
			}

			if ( FieldPublicEqual( tbl.Create_Date, CreationDate.Value, ref modified ) )
			{
				tbl.Create_Date = CreationDate.Value;
			}

			// Flags are written only for new rows and are built up from 0, so no other bits are
			// set; for example SkipNonWorkDay true and IsDependent false gives 0x20 = 32.
			if ( isNew )
			{
				int iData = 0;
				if ( SkipNonWorkDay ) iData = ( iData | 0x20 );
				if ( IsDependent ) iData = ( iData | 0x100 );
				tbl.Flags = iData;
			}

			return true;
		}

		/// <summary>
		/// Builds ClientKey from ClientId and ContactNumber, and ParentKey from MasterId and
		/// MasterNumber, with object names chosen by EntityType. Types 0 and 1 make ParentKey equal
		/// to ClientKey. Any EntityType other than 0, 1, 2, 3 or 5 leaves both keys unchanged.
		/// </summary>
		internal void ComposeParentKeys()
		{
			MxKey tmpKey = new MxKey();
			tmpKey.Value = ClientId.ToString() + ar.coe( 17518 ) + ContactNumber.ToString();

			switch ( EntityType.m_iValue )
			{
				case 0:
				case 1:
					tmpKey.ObjectName = ar.coe( 19318 );
					ClientKey.m_sValue = tmpKey.ToString();
					ParentKey.m_sValue = ClientKey.m_sValue;
					break;

				case 2:
					tmpKey.ObjectName = ar.coe( 19326 );
					ClientKey.m_sValue = tmpKey.ToString();
					tmpKey = new MxKey();
					tmpKey.ObjectName = ar.coe( 19326 );
					tmpKey.Value = MasterId.ToString() + MxKey.DELIM + MasterNumber.ToString();
					ParentKey.m_sValue = tmpKey.ToString();
					break;

				case 3:
					tmpKey.ObjectName = ar.coe( 19210 );
					ClientKey.m_sValue = tmpKey.ToString();
					tmpKey = new MxKey();
					tmpKey.ObjectName = ar.coe( 19210 );
					tmpKey.Value = MasterId.ToString() + ar.coe( 17518 ) + MasterNumber.ToString();
					ParentKey.m_sValue = tmpKey.ToString();
					break;

				case 5:
					tmpKey.ObjectName = ar.coe( 19219 );
					ClientKey.m_sValue = tmpKey.ToString();
					tmpKey = new MxKey();
					tmpKey.ObjectName = ar.coe( 19219 );
					tmpKey.Value = MasterId.ToString() + ar.coe( 17518 ) + MasterNumber.ToString();
					ParentKey.m_sValue = tmpKey.ToString();
					break;
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// Builds the same non-template key form that UpdateKey builds, from a plan id and number
		/// passed in, for example planId "P1" and planNumber 7 joined with the ar.coe( 17518 )
		/// separator.
		/// </summary>
		internal static string ComposeKey( string planId, int planNumber )
		{
			MxKey tmpKey = new MxKey() { ObjectName = ar.coe( 2410 ) };
			tmpKey.Value = planId + ar.coe( 17518 ) + Convert.ToString( planNumber );
			return tmpKey.ToString();
		}

		internal void UpdateKey()
		{
			// The object name depends only on IsTemplate, so setting IsTemplate without calling
			// UpdateKey leaves the key out of step.
			m_key.ObjectName = IsTemplate ? ar.coe( 2421 ) : ar.coe( 2410 );
			m_key.Value = PlanId.ToString() + ar.coe( 17518 ) + PlanNumber.ToString();
		}

		/// <summary>
		/// Both instance overloads pass the object's current key text to the static overloads
		/// below.
		/// </summary>
		internal void PackKey( ref IActionPlanTemplateTbl tbl )
		{
			PackKey( ref tbl, m_key.ToString() );
		}

		internal void PackKey( ref IActionPlanTbl tbl )
		{
			PackKey( ref tbl, m_key.ToString() );
		}

		/// <summary>
		/// Accepts only a template key and sets Plan_Number to 0 whatever the key's second part
		/// holds; any other key type throws MxKeyTypeException carrying the key text.
		/// </summary>
		internal static void PackKey( ref IActionPlanTemplateTbl tbl, string sKey )
		{
			MxKey tmpKey = new MxKey( sKey );

			if ( tmpKey.IsForObject( ar.coe( 2421 ) ) )
			{
				tbl.Plan_Id = tmpKey.Value1;
				tbl.Plan_Number = 0;
			}
			else
			{
				throw new MxKeyTypeException( sKey );
			}
		}

		/// <summary>
		/// Accepts only a non-template key, and int.Parse throws if the key's second part is not
		/// numeric.
		/// </summary>
		internal static void PackKey( ref IActionPlanTbl tbl, string sKey )
		{
			MxKey tmpKey = new MxKey( sKey );

			if ( tmpKey.IsForObject( ar.coe( 2410 ) ) )
			{
				tbl.Plan_Id = tmpKey.Value1;
				tbl.Plan_Number = int.Parse( tmpKey.Value2 );
			}
			else
			{
				throw new MxKeyTypeException( sKey );
			}
		}

		#endregion

		#endregion

		#endregion

		#region Schema-dependent methods

		/// <summary>
		/// Both key object names are accepted and parsed the same way, but UpdateKey then picks the
		/// object name from IsTemplate, not from the key passed in. Any other key type throws
		/// MxKeyTypeException.
		/// </summary>
		public override void ResetKey( string sKey )
		{
			MxKey tmpKey = new MxKey( sKey );

			if ( tmpKey.IsForObject( ar.coe( 2410 ) ) )
			{
				PlanId.m_sValue = tmpKey.Value1;
				PlanNumber.m_iValue = int.Parse( tmpKey.Value2 );
			}
			else if ( tmpKey.IsForObject( ar.coe( 2421 ) ) )
			{
				PlanId.m_sValue = tmpKey.Value1;
				PlanNumber.m_iValue = int.Parse( tmpKey.Value2 );
			}
			else
			{
				throw new MxKeyTypeException( sKey );
			}

			UpdateKey();
		}

		/// <summary>
		/// True only when the key has the ar.coe( 23504 ) object name and a Value equal to ar.coe(
		/// 2312 ); any other key returns false.
		/// </summary>
		[return: MarshalAs( UnmanagedType.U1 )]
		public static bool IsGenericCurrentUser( string sUserKey )
		{
			MxKey tmpKey = new MxKey( sUserKey );

			if ( tmpKey.IsForObject( ar.coe( 23504 ) ) )
			{
				if ( tmpKey.Value == ar.coe( 2312 ) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds a key from the same two strings that IsGenericCurrentUser tests.
		/// </summary>
		public static string ComposeGenericCurrentUserKey()
		{
			MxKey key = new MxKey();

			key.ObjectName = ar.coe( 23504 );
			key.Value = ar.coe( 2312 );

			return key.ToString();
		}

		/// <summary>
		/// Returns a new User whose key is set to the generic current-user key.
		/// </summary>
		public static User CreateCurrentUserDummy()
		{
			User user = new User();
			user.ResetKey( ComposeGenericCurrentUserKey() );
			return user;
		}

		#endregion
	}
}
