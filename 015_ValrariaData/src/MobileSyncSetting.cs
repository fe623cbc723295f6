/*
 * Holds mobile synchronization settings as typed field objects and fills them from a list of sync
 * schedule rows. The constructor calls Reset, which creates each field once, registers it in
 * FieldList and links the option lists. Init then writes default values and creates the category
 * and UDF lists. Load calls Init and overwrites values it parses from each row's table name and
 * criteria text through ExtractSetting, GetTime and GetFavListKey. Boolean fields keep their state
 * as bits in four shared MxBitMaster values, so each flag on one master has its own mask; Reset
 * must run before Init or Load, which both dereference the fields it creates.
 */
using System;
using System.Runtime.InteropServices;
using BridaTix;
using MxConstants.AllowableValues;

namespace Valraria.Data
{
	/// <descr>Valraria Mobile Synchronization Settings Object</descr>
	/// <tier>CN</tier>
	/// <object>MobileSyncSetting</object>
	/// <plural>MobileSyncSetting</plural>
	public class MobileSyncSetting : MxAbObject
	{
		//Enable/Disable Abstract bit fields 
		private MxBitMaster gxAbstractBits;
		/// <summary>
		/// Bits for the three per-object note flags, with masks 0x1, 0x2 and 0x4 for Abstract,
		/// Opportunity and CSCase.
		/// </summary>
		private MxBitMaster gxActivityBits;
		/// <summary>
		/// Bits for the three per-object document flags, with the same 0x1, 0x2 and 0x4 layout as
		/// the activity bits.
		/// </summary>
		private MxBitMaster gxDocumentBits;
		/// <summary>
		/// Option bits for IgnoreDocSize (0x1), IncludePrivateAppt (0x4) and
		/// CarryForwardUnfinishedTasks (0x8); a new option needs a mask not already used here.
		/// </summary>
		private MxBitMaster gxOptionBits;

		/// <summary>
		/// Per-object flags and raw category and UDF strings stay internal; Load fills them from
		/// schedule rows and then derives NotesSync and DocSync from the three note flags and the
		/// three document flags.
		/// </summary>
		internal MxBoolean mNotesFromAb;
		internal MxString mNotesCategoryFromAb;
		internal MxBoolean mDocFromAb;
		internal MxString mDocCategoryFromAb;
		internal MxString mUdfListFromAb;
		internal MxBoolean mNotesFromOpp;
		internal MxString mNotesCategoryFromOpp;
		internal MxBoolean mDocFromOpp;
		internal MxString mDocCategoryFromOpp;
		internal MxString mUdfListFromOpp;
		internal MxBoolean mNotesFromCsCase;
		internal MxString mNotesCategoryFromCsCase;
		internal MxBoolean mDocFromCsCase;
		internal MxString mDocCategoryFromCsCase;
		internal MxString mUdfListFromCsCase;

		///Properties of the MobileSyncSetting Object///////
		public MxBoolean AbEntrySync;

		public MxString AbEntryFavListKey;

		public MxString AbEntryNoteType;

		/// <summary>
		/// The category and UDF lists are created only by Init, not by Reset, so they are null
		/// after the constructor until Init or Load runs.
		/// </summary>
		public UdfSetupTableItemList AbEntryNoteCategoryList;

		public UdfSetupTableItemList AbEntryDocCategoryList;

		public UdfSetupList AbEntryUDFList;

		//Opp
		public MxBoolean OppSync;

		public MxString OppFavListKey;


		public MxString OppNoteType;

		public UdfSetupTableItemList OppNoteCategoryList;

		public UdfSetupTableItemList OppDocCategoryList;


		public UdfSetupList OppUDFList;

		//CSCase
		public MxBoolean CSCaseSync;


		public MxString CSCaseFavListKey;


		public MxString CSCaseNoteType;


		public UdfSetupTableItemList CSCaseNoteCategoryList;


		public UdfSetupTableItemList CSCaseDocCategoryList;


		public UdfSetupList CSCaseUDFList;

		//Activity
		public MxBoolean NotesSync;

		/// <summary>
		/// Init sets 7200 and Load overwrites it through GetTime when the Activity criteria carry a
		/// period.
		/// </summary>
		public MxInteger NotesSyncFromMinutes;

		//Documents
		public MxBoolean DocSync;


		public MxBoolean IgnoreDocSize;


		public MxString DocType;


		/// <summary>
		/// Init sets 0, and Load changes it only when a Documents row has a non-empty size value.
		/// </summary>
		public MxDouble DocSizeBytes;


		public MxInteger DocAgeMinutes;

		//Appointments
		public MxBoolean ApptSync;


		public MxInteger ApptSyncFromMinutes;


		public MxInteger ApptSyncToMinutes;


		public MxBoolean IncludePrivateAppt;

		//Tasks
		public MxBoolean TasksSync;


		public MxInteger TasksSyncFromMinutes;


		public MxInteger TasksSyncToMinutes;


		public MxBoolean CarryForwardUnfinishedTasks;


		/// <summary>
		/// Init and Load set one of two ar.coe texts here; Load picks one by testing the Abstract
		/// row's extended criteria.
		/// </summary>
		public MxString ConflictResolution;


		//Constructors and Destructors///////////////////////
		public MobileSyncSetting()
		{
			// If Reset throws, bInitComplete stays false and the finally block disposes the base
			// object before the exception leaves the constructor.
			bool bInitComplete=false;
			//Set Reset Object
			try
			{
				Reset();
				bInitComplete = true;
			}
			finally 
			{
				if (bInitComplete == false)
					base.Dispose(true);
			}
		}

		//IDisposable
		private void _Dispose()
		{
		}

		
		//Functions//////////////////////////////////////////
		/// <descr>Resets the MobileSyncSetting object</descr>
		public void Reset()
		{
		//Init Setting object

			//Abstract
			if (gxAbstractBits == null)
				gxAbstractBits = new MxBitMaster(0);
			else
				gxAbstractBits.m_iValue = 0;

			//Activity
			if (gxActivityBits == null)
				gxActivityBits = new MxBitMaster(0);
			else
				gxActivityBits.m_iValue = 0;

			//Documents
			if (gxDocumentBits == null)
				gxDocumentBits = new MxBitMaster(0);
			else
				gxDocumentBits.m_iValue = 0;

			//Options
			if (gxOptionBits == null)
				gxOptionBits = new MxBitMaster(0);
			else
				gxOptionBits.m_iValue = 0;


			//Abstract
			if (AbEntrySync == null)
			{
				// Each field is created and added to FieldList only while it is null, so repeated
				// Reset calls add no duplicates and only clear values. The second argument is a
				// label text when populateFieldLabels is true and empty otherwise. The seven
				// top-level switches share gxAbstractBits with masks 0x1 to 0x40, one bit each.
				AbEntrySync = new MxBoolean(ar.coe(115336), populateFieldLabels == true ? ar.coe(115450) : "", ref gxAbstractBits, 0x1, false, true);
				FieldList.Add(AbEntrySync);
			}
			else
				AbEntrySync.master.m_iValue = 0;
			if (AbEntryFavListKey == null)
			{
				AbEntryFavListKey = new MxString(ar.coe(115368), populateFieldLabels == true ? ar.coe(115348) : "", 0, 500, true);
				FieldList.Add(AbEntryFavListKey);
			}
			else
				AbEntryFavListKey.m_sValue = "";
			if (AbEntryNoteType == null)
			{
				AbEntryNoteType = new MxString(ar.coe(115276), populateFieldLabels == true ? ar.coe(115386) : "", 0, 500, true);
				FieldList.Add(AbEntryNoteType);
			}
			else
				AbEntryNoteType.m_sValue = "";
			if (mNotesCategoryFromAb == null)
			{
				mNotesCategoryFromAb = new MxString(ar.coe(115314), populateFieldLabels == true ? ar.coe(115292) : "", 0, 500, true);
				FieldList.Add(mNotesCategoryFromAb);
			}
			else
				mNotesCategoryFromAb.m_sValue = "";
			if (mDocCategoryFromAb == null)
			{
				mDocCategoryFromAb = new MxString(ar.coe(115227), populateFieldLabels == true ? ar.coe(115206) : "", 0, 500, false);
				FieldList.Add(mDocCategoryFromAb);
			}
			else
				mDocCategoryFromAb.m_sValue = "";
			if (mUdfListFromAb == null)
			{
				mUdfListFromAb = new MxString(ar.coe(115259), populateFieldLabels == true ? ar.coe(115246) : "", 0, 500, false);
				FieldList.Add(mUdfListFromAb);
			}
			else
				mUdfListFromAb.m_sValue = "";

			//Opp
			if (OppSync == null)
			{
				OppSync = new MxBoolean(ar.coe(115152), populateFieldLabels == true ? ar.coe(115142) : "", ref gxAbstractBits, 0x2, false, true);
				FieldList.Add(OppSync);
			}
			else
				OppSync.master.m_iValue = 0;
			if (OppFavListKey == null)
			{
				OppFavListKey = new MxString(ar.coe(115176), populateFieldLabels == true ? ar.coe(115160) : "", 0, 500, true);
				FieldList.Add(OppFavListKey);
			}
			else
				OppFavListKey.m_sValue = "";
			if (OppNoteType == null)
			{
				OppNoteType = new MxString(ar.coe(115076), populateFieldLabels == true ? ar.coe(115190) : "", 0, 500, true);
				FieldList.Add(OppNoteType);
			}
			else
				OppNoteType.m_sValue = "";
			if (mNotesCategoryFromOpp == null)
			{
				mNotesCategoryFromOpp = new MxString(ar.coe(115106), populateFieldLabels == true ? ar.coe(115088) : "", 0, 500, true);
				FieldList.Add(mNotesCategoryFromOpp);
			}
			else
				mNotesCategoryFromOpp.m_sValue = "";
			if (mDocCategoryFromOpp == null)
			{
				mDocCategoryFromOpp = new MxString(ar.coe(115011), populateFieldLabels == true ? ar.coe(115122) : "", 0, 500, false);
				FieldList.Add(mDocCategoryFromOpp);
			}
			else
				mDocCategoryFromOpp.m_sValue = "";
			if (mUdfListFromOpp == null)
			{
				mUdfListFromOpp = new MxString(ar.coe(115035), populateFieldLabels == true ? ar.coe(115026) : "", 0, 500, false);
				FieldList.Add(mUdfListFromOpp);
			}
			else
				mUdfListFromOpp.m_sValue = "";

			//CSCase
			if (CSCaseSync == null)
			{
				CSCaseSync = new MxBoolean(ar.coe(115055), populateFieldLabels == true ? ar.coe(115042) : "", ref gxAbstractBits, 0x4, false, true);
				FieldList.Add(CSCaseSync);
			}
			else
				CSCaseSync.master.m_iValue = 0;
			if (CSCaseFavListKey == null)
			{
				CSCaseFavListKey = new MxString(ar.coe(114957), populateFieldLabels == true ? ar.coe(115066) : "", 0, 500, true);
				FieldList.Add(CSCaseFavListKey);
			}
			else
				CSCaseFavListKey.m_sValue = "";
			if (CSCaseNoteType == null)
			{
				CSCaseNoteType = new MxString(ar.coe(114991), populateFieldLabels == true ? ar.coe(114974) : "", 0, 500, true);
				FieldList.Add(CSCaseNoteType);
			}
			else
				CSCaseNoteType.m_sValue = "";
			if (mNotesCategoryFromCsCase == null)
			{
				mNotesCategoryFromCsCase = new MxString(ar.coe(114899), populateFieldLabels == true ? ar.coe(115006) : "", 0, 500, true);
				FieldList.Add(mNotesCategoryFromCsCase);
			}
			else
				mNotesCategoryFromCsCase.m_sValue = "";
			if (mDocCategoryFromCsCase == null)
			{
				mDocCategoryFromCsCase = new MxString(ar.coe(114938), populateFieldLabels == true ? ar.coe(114918) : "", 0, 500, false);
				FieldList.Add(mDocCategoryFromCsCase);
			}
			else
				mDocCategoryFromCsCase.m_sValue = "";
			if (mUdfListFromCsCase == null)
			{
				mUdfListFromCsCase = new MxString(ar.coe(114840), populateFieldLabels == true ? ar.coe(114828) : "", 0, 500, false);
				FieldList.Add(mUdfListFromCsCase);
			}
			else
				mUdfListFromCsCase.m_sValue = "";

			//Activity
			if (NotesSync == null)
			{
				// NotesSync is a top-level switch on gxAbstractBits; its per-object counterparts
				// below use gxActivityBits instead.
				NotesSync = new MxBoolean(ar.coe(114862), populateFieldLabels == true ? ar.coe(114850) : "", ref gxAbstractBits, 0x8, false, true);
				FieldList.Add(NotesSync);
			}
			else
				NotesSync.master.m_iValue = 0;
			if (mNotesFromAb == null)
			{
				mNotesFromAb = new MxBoolean(ar.coe(114763), populateFieldLabels == true ? ar.coe(114872) : "", ref gxActivityBits, 0x1, false, true);
				FieldList.Add(mNotesFromAb);
			}
			else
				mNotesFromAb.master.m_iValue = 0;
			if (mNotesFromOpp == null)
			{
				mNotesFromOpp = new MxBoolean(ar.coe(114795), populateFieldLabels == true ? ar.coe(114780) : "", ref gxActivityBits, 0x2, false, true);
				FieldList.Add(mNotesFromOpp);
			}
			else
				mNotesFromOpp.master.m_iValue = 0;
			if (mNotesFromCsCase == null)
			{
				mNotesFromCsCase = new MxBoolean(ar.coe(114698), populateFieldLabels == true ? ar.coe(114808) : "", ref gxActivityBits, 0x4, false, true);
				FieldList.Add(mNotesFromCsCase);
			}
			else
				mNotesFromCsCase.master.m_iValue = 0;
			if (NotesSyncFromMinutes == null)
			{
				NotesSyncFromMinutes = new MxInteger(ar.coe(114737), populateFieldLabels == true ? ar.coe(114714) : "", 1, 4276800, true);
				FieldList.Add(NotesSyncFromMinutes);
			}
			else
				NotesSyncFromMinutes.m_iValue = 0;

			//Documents
			if (DocSync == null)
			{
				// DocSync is a top-level switch with mask 0x10, while the three per-object
				// document flags below use gxDocumentBits.
				DocSync = new MxBoolean(ar.coe(116688), populateFieldLabels == true ? ar.coe(116678) : "", ref gxAbstractBits, 0x10, false, true);
				FieldList.Add(DocSync);
			}
			else
				DocSync.master.m_iValue = 0;
			if (mDocFromAb == null)
			{
				mDocFromAb = new MxBoolean(ar.coe(116713), populateFieldLabels == true ? ar.coe(116696) : "", ref gxDocumentBits, 0x1, false, true);
				FieldList.Add(mDocFromAb);
			}
			else
				mDocFromAb.master.m_iValue = 0;
			if (mDocFromOpp == null)
			{
				mDocFromOpp = new MxBoolean(ar.coe(116613), populateFieldLabels == true ? ar.coe(116728) : "", ref gxDocumentBits, 0x2, false, true);
				FieldList.Add(mDocFromOpp);
			}
			else
				mDocFromOpp.master.m_iValue = 0;
			if (mDocFromCsCase == null)
			{
				mDocFromCsCase = new MxBoolean(ar.coe(116640), populateFieldLabels == true ? ar.coe(116624) : "", ref gxDocumentBits, 0x4, false, true);
				FieldList.Add(mDocFromCsCase);
			}
			else
				mDocFromCsCase.master.m_iValue = 0;
			if (IgnoreDocSize == null)
			{
				IgnoreDocSize = new MxBoolean(ar.coe(116670), populateFieldLabels == true ? ar.coe(116654) : "", ref gxOptionBits, 0x1, false, true);
				FieldList.Add(IgnoreDocSize);
			}
			else
				IgnoreDocSize.master.m_iValue = 0;
			if (DocType == null)
			{
				DocType = new MxString(ar.coe(116566), populateFieldLabels == true ? ar.coe(116556) : "", 0, 500, true);
				FieldList.Add(DocType);
			}
			else
				DocType.m_sValue = "";
			if (DocSizeBytes == null)
			{
				DocSizeBytes = new MxDouble(ar.coe(116589), populateFieldLabels == true ? ar.coe(116574) : "", 10.24, 1.02400000E+12, 2, true);
				FieldList.Add(DocSizeBytes);
			}
			else
				DocSizeBytes.m_dValue = 0;
			if (DocAgeMinutes == null)
			{
				DocAgeMinutes = new MxInteger(ar.coe(116490), populateFieldLabels == true ? ar.coe(116602) : "", 1, 4276800, true);
				FieldList.Add(DocAgeMinutes);
			}
			else
				DocAgeMinutes.m_iValue = 0;

			//Appointments
			if (ApptSync == null)
			{
				ApptSync = new MxBoolean(ar.coe(116515), populateFieldLabels == true ? ar.coe(116504) : "", ref gxAbstractBits, 0x20, false, true);
				FieldList.Add(ApptSync);
			}
			else
				ApptSync.master.m_iValue = 0;
			if (ApptSyncFromMinutes == null)
			{
				ApptSyncFromMinutes = new MxInteger(ar.coe(116418), populateFieldLabels == true ? ar.coe(116524) : "", 1, 4276800, true);
				FieldList.Add(ApptSyncFromMinutes);
			}
			else
				ApptSyncFromMinutes.m_iValue = 0;
			if (ApptSyncToMinutes == null)
			{
				ApptSyncToMinutes = new MxInteger(ar.coe(116458), populateFieldLabels == true ? ar.coe(116438) : "", 1, 4276800, true);
				FieldList.Add(ApptSyncToMinutes);
			}
			else
				ApptSyncToMinutes.m_iValue = 0;
			if (IncludePrivateAppt == null)
			{
				IncludePrivateAppt = new MxBoolean(ar.coe(116369), populateFieldLabels == true ? ar.coe(116476) : "", ref gxOptionBits, 0x4, false, true);
				FieldList.Add(IncludePrivateAppt);
			}
			else
				IncludePrivateAppt.master.m_iValue = 0;

			//Tasks
			if (TasksSync == null)
			{
				TasksSync = new MxBoolean(ar.coe(116400), populateFieldLabels == true ? ar.coe(116388) : "", ref gxAbstractBits, 0x40, false, true);
				FieldList.Add(TasksSync);
			}
			else
				TasksSync.master.m_iValue = 0;
			if (TasksSyncFromMinutes == null)
			{
				TasksSyncFromMinutes = new MxInteger(ar.coe(116305), populateFieldLabels == true ? ar.coe(116410) : "", 1, 4276800, true);
				FieldList.Add(TasksSyncFromMinutes);
			}
			else
				TasksSyncFromMinutes.m_iValue = 0;
			if (TasksSyncToMinutes == null)
			{
				TasksSyncToMinutes = new MxInteger(ar.coe(116347), populateFieldLabels == true ? ar.coe(116326) : "", 1, 4276800, true);
				FieldList.Add(TasksSyncToMinutes);
			}
			else
				TasksSyncToMinutes.m_iValue = 0;
			if (CarryForwardUnfinishedTasks == null)
			{
				CarryForwardUnfinishedTasks = new MxBoolean(ar.coe(116268), populateFieldLabels == true ? ar.coe(116238) : "", ref gxOptionBits, 0x8, false, true);
				FieldList.Add(CarryForwardUnfinishedTasks);
			}
			else
				CarryForwardUnfinishedTasks.master.m_iValue = 0;
			if (ConflictResolution == null)
			{
				ConflictResolution = new MxString(ar.coe(116189), populateFieldLabels == true ? ar.coe(116168) : "", 0, 500, true);
				FieldList.Add(ConflictResolution);
			}
			else
				ConflictResolution.m_sValue = "";

			//Set field OptionLists
			AbEntryNoteType.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_NOTETYPE);
			// Option list ids are set on every Reset, after the blocks above, because the fields
			// must exist. The note-type, note-category and document-category fields of all three
			// objects use the same three list ids.
			mNotesCategoryFromAb.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_NOTECATEGORY);
			mDocCategoryFromAb.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_DOCUMENTCATEGORY);
			OppNoteType.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_NOTETYPE);
			mNotesCategoryFromOpp.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_NOTECATEGORY);
			mDocCategoryFromOpp.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_DOCUMENTCATEGORY);
			CSCaseNoteType.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_NOTETYPE);
			mNotesCategoryFromCsCase.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_NOTECATEGORY);
			mDocCategoryFromCsCase.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_DOCUMENTCATEGORY);

			// Runs last so the object key is set once all fields exist; Load calls it again after
			// reading rows.
			InitObjectKey();
		}
		/// <descr>Sets the initial values for the bore MobileSyncSetting properties</descr>
		public void Init()
		{

			//Abstract
			AbEntrySync.ValueNoCheck = false;
			// Writes every field's default whether Reset ran once or many times, and replaces the
			// category and UDF list objects with new empty lists on each call.
			AbEntryFavListKey.m_sValue = "";
			// All three note types start from the same ar.coe text.
			AbEntryNoteType.m_sValue = ar.coe(116208);
			mNotesCategoryFromAb.m_sValue = "";
			AbEntryNoteCategoryList = new UdfSetupTableItemList();
			mDocCategoryFromAb.m_sValue = "";
			AbEntryDocCategoryList = new UdfSetupTableItemList();
			mUdfListFromAb.m_sValue = "";
			AbEntryUDFList = new UdfSetupList();

			//Opp
			OppSync.ValueNoCheck = false;
			OppFavListKey.m_sValue = "";
			OppNoteType.m_sValue = ar.coe(116208);
			mNotesCategoryFromOpp.m_sValue = "";
			OppNoteCategoryList = new UdfSetupTableItemList();
			mDocCategoryFromOpp.m_sValue = "";
			OppDocCategoryList = new UdfSetupTableItemList();
			mUdfListFromOpp.m_sValue = "";
			OppUDFList = new UdfSetupList();

			//CSCase
			CSCaseSync.ValueNoCheck = false;
			CSCaseFavListKey.m_sValue = "";
			CSCaseNoteType.m_sValue = ar.coe(116208);
			mNotesCategoryFromCsCase.m_sValue = "";
			CSCaseNoteCategoryList = new UdfSetupTableItemList();
			mDocCategoryFromCsCase.m_sValue = "";
			CSCaseDocCategoryList = new UdfSetupTableItemList();
			mUdfListFromCsCase.m_sValue = "";
			CSCaseUDFList = new UdfSetupList();

			//Activity
			NotesSync.ValueNoCheck = false;
			// All per-object note and document flags start false, so NotesSync and DocSync stay
			// false after Load unless some row enables an object.
			mNotesFromAb.ValueNoCheck = false;
			mNotesFromOpp.ValueNoCheck = false;
			mNotesFromCsCase.ValueNoCheck = false;

			// 7200 minutes is 5 days, the same value GetTime returns for a 0-0-5 period.
			NotesSyncFromMinutes.m_iValue = 7200;


			//Documents
			DocSync.ValueNoCheck = false;

			mDocFromAb.ValueNoCheck = false;
			mDocFromOpp.ValueNoCheck = false;
			mDocFromCsCase.ValueNoCheck = false;

			// IgnoreDocSize is the only boolean here that defaults to true.
			IgnoreDocSize.ValueNoCheck = true;
			DocType.m_sValue = "";
			DocSizeBytes.m_dValue = 0;
			DocAgeMinutes.m_iValue = 7200; //5 Days

			//Appointments
			ApptSync.ValueNoCheck = false;
			ApptSyncFromMinutes.m_iValue = 7200; //5 days
			// 1440 minutes per day times 14 gives 20160.
			ApptSyncToMinutes.m_iValue = 1440 * 14; //14 days
			IncludePrivateAppt.ValueNoCheck = false;

			//Tasks
			TasksSync.ValueNoCheck = false;
			TasksSyncFromMinutes.m_iValue = 7200; //5 days
			TasksSyncToMinutes.m_iValue = 1440 * 14; //14 days
			CarryForwardUnfinishedTasks.ValueNoCheck = false;

			//Conflict Resolution
			ConflictResolution.m_sValue = ar.coe(116218);

		}

		/// <descr>inits this MobileSyncSetting object from the mobile sync BORES</descr>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load(MECISyncScheduleList pMECISyncScheduleList)
		{
			//Init Settings
			Init();

			// Rows are matched on their SyncTable text, and rows for any other table are skipped.
			// A later row overwrites any field that an earlier row already set.
			foreach (MECISyncSchedule pMECISyncSchedule in pMECISyncScheduleList)
			{
				//Setup the Settings
				if (pMECISyncSchedule.SyncTable.m_sValue == ar.coe(71842))
				{
					//Abstract
					AbEntrySync.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1;
					// Leaves the key field as Init set it when the criteria contain neither
					// favorite-list marker.
					GetFavListKey(AbEntryFavListKey, pMECISyncSchedule.SyncCriteria.m_sValue);

					// Only the Abstract row decides ConflictResolution: the first text when its
					// extended criteria contain the marker, otherwise the second.
					if (pMECISyncSchedule.SyncCriteriaExt.m_sValue.Contains(ar.coe(116103)))
						ConflictResolution.m_sValue = ar.coe(116218);
					else
						ConflictResolution.m_sValue = ar.coe(116115);

				}
				else if (pMECISyncSchedule.SyncTable.m_sValue == ar.coe(65581))
				{
					//Opporutnity
					OppSync.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1;
					GetFavListKey(OppFavListKey, pMECISyncSchedule.SyncCriteria.m_sValue);
				}
				else if (pMECISyncSchedule.SyncTable.m_sValue == ar.coe(97707))
				{
					//Case
					CSCaseSync.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1;
					GetFavListKey(CSCaseFavListKey, pMECISyncSchedule.SyncCriteria.m_sValue);
				}
				else if (pMECISyncSchedule.SyncTable.m_sValue == ar.coe(5781))
				{
					//Activity
					GetTime(NotesSyncFromMinutes, ar.coe(116125), pMECISyncSchedule.SyncCriteria.m_sValue);


					// Every Activity row updates NotesSyncFromMinutes, so the last one wins. The
					// criteria then choose which object's note flag, type and category this row
					// sets, testing Abstract, then Opportunity, then CSCase, and the first marker
					// found wins.
					if (pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(116138)))
					{
						//Abstract - Enable/Disable
						mNotesFromAb.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1 ? true : false;
						// The note-type key is shared by all three objects; only the category key
						// differs.
						AbEntryNoteType.m_sValue = ExtractSetting(ar.coe(116156), pMECISyncSchedule.SyncCriteria.m_sValue);
						mNotesCategoryFromAb.m_sValue = ExtractSetting(ar.coe(116035), pMECISyncSchedule.SyncCriteria.m_sValue);
					}
					else if (pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(116049)))
					{
						//Opportunity - Enable/Disable 
						mNotesFromOpp.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1 ? true : false;
						OppNoteType.m_sValue = ExtractSetting(ar.coe(116156), pMECISyncSchedule.SyncCriteria.m_sValue);
						mNotesCategoryFromOpp.m_sValue = ExtractSetting(ar.coe(116070), pMECISyncSchedule.SyncCriteria.m_sValue);
					}
					else if (pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(116085)))
					{
						mNotesFromCsCase.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1 ? true : false;
						CSCaseNoteType.m_sValue = ExtractSetting(ar.coe(116156), pMECISyncSchedule.SyncCriteria.m_sValue);
						mNotesCategoryFromCsCase.m_sValue = ExtractSetting(ar.coe(115970), pMECISyncSchedule.SyncCriteria.m_sValue);
					}
				}
				else if (pMECISyncSchedule.SyncTable.m_sValue == ar.coe(84485))
				{
					//Documents
					DocSync.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1;
					// True exactly when the criteria contain the marker, and false otherwise,
					// replacing Init's default of true.
					IgnoreDocSize.ValueNoCheck = !pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(115984)) ? false : true;
					DocType.m_sValue = ExtractSetting(ar.coe(116003), pMECISyncSchedule.SyncCriteria.m_sValue);
					string sDocSize = ExtractSetting(ar.coe(116014), pMECISyncSchedule.SyncCriteria.m_sValue);
					if (!string.IsNullOrEmpty(sDocSize))
						DocSizeBytes.m_dValue = System.Convert.ToDouble(sDocSize);
					// Uses its own period key, different from the one shared by Activity,
					// Appointments and Tasks.
					GetTime(DocAgeMinutes, ar.coe(116024), pMECISyncSchedule.SyncCriteria.m_sValue);


					// As with notes, the first matching object marker decides which document flag
					// and category this row fills.
					if (pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(116138)))
					{
						//Abstract
						mDocFromAb.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1 ? true : false;
						// All three document categories are read with the same key; only the
						// target field differs.
						mDocCategoryFromAb.m_sValue = ExtractSetting(ar.coe(115909), pMECISyncSchedule.SyncCriteria.m_sValue);

					}
					else if (pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(116049)))
					{
						//Opportunity
						mDocFromOpp.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1 ? true : false;
						mDocCategoryFromOpp.m_sValue = ExtractSetting(ar.coe(115909), pMECISyncSchedule.SyncCriteria.m_sValue);
					}
					else if (pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(116085)))
					{
						//CSCase
						mDocFromCsCase.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1 ? true : false;
						mDocCategoryFromCsCase.m_sValue = ExtractSetting(ar.coe(115909), pMECISyncSchedule.SyncCriteria.m_sValue);
					}
				}
				else if (pMECISyncSchedule.SyncTable.m_sValue == ar.coe(115921))
				{
					//Appointments
					ApptSync.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1;

					// Appointments and Tasks use the same from and to keys, and the from key is
					// also the one the Activity row uses.
					GetTime(ApptSyncFromMinutes, ar.coe(116125), pMECISyncSchedule.SyncCriteria.m_sValue);
					GetTime(ApptSyncToMinutes, ar.coe(115936), pMECISyncSchedule.SyncCriteria.m_sValue);
					// True only when the criteria contain the marker; a row without it clears
					// Init's value too, though Init's value is also false.
					IncludePrivateAppt.ValueNoCheck = pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(115947)) ? true : false;
				}
				else if (pMECISyncSchedule.SyncTable.m_sValue == ar.coe(115966))
				{
					//Tasks
					TasksSync.ValueNoCheck = pMECISyncSchedule.Enabled.m_iValue == 1;
					GetTime(TasksSyncFromMinutes, ar.coe(116125), pMECISyncSchedule.SyncCriteria.m_sValue);
					GetTime(TasksSyncToMinutes, ar.coe(115936), pMECISyncSchedule.SyncCriteria.m_sValue);
					// True only when the Tasks criteria contain this marker.
					CarryForwardUnfinishedTasks.ValueNoCheck = pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(115846)) ? true : false;
				}
				else if (pMECISyncSchedule.SyncTable.m_sValue == ar.coe(115873))
				{
					//Custom BOREs
					if (pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(116138)))
					{
						//Abstract
						mUdfListFromAb.m_sValue = ExtractSetting(ar.coe(115880), pMECISyncSchedule.SyncCriteria.m_sValue);
					}
					else if (pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(116049)))
					{
						//Opportunity
						mUdfListFromOpp.m_sValue = ExtractSetting(ar.coe(115880), pMECISyncSchedule.SyncCriteria.m_sValue);
					}
					else if (pMECISyncSchedule.SyncCriteria.m_sValue.Contains(ar.coe(116085)))
					{
						//CSCase
						mUdfListFromCsCase.m_sValue = ExtractSetting(ar.coe(115880), pMECISyncSchedule.SyncCriteria.m_sValue);
					}
				}
			}

			//Update Tab Enables based on individual object settings
			NotesSync.ValueNoCheck = (mNotesFromAb.Value || mNotesFromOpp.Value || mNotesFromCsCase.Value) ? true : false;
			// Runs after all rows so that one enabled object turns its tab on. The DocSync value
			// read from a Documents row does not survive this line, and NotesSync is set only
			// here.
			DocSync.ValueNoCheck = (mDocFromAb.Value || mDocFromOpp.Value || mDocFromCsCase.Value) ? true : false;

			InitObjectKey();
			return true;
		}

		/// <descr>Gets time information about a particular setting</descr>
		public void GetTime(MxInteger pTime, string sSettingToGet, string sSettings)
		{

			// A missing key leaves pTime unchanged, so the default from Init stays.
			if (!sSettings.Contains(sSettingToGet))
				return;

			// Only the first occurrence of the key counts, and the text right after it must start
			// with a year-month-day period.
			sSettings = sSettings.Substring(sSettings.IndexOf(sSettingToGet) + sSettingToGet.Length);


			// Splitting the whole remainder puts any later text in further pieces, which are
			// ignored. Fewer than three pieces throws IndexOutOfRangeException, and a non-numeric
			// piece makes Convert.ToInt32 throw FormatException.
			string[] sPeriod = sSettings.Split(new char[] { '-' });

			int iYear = System.Convert.ToInt32(sPeriod[0]);
			int iMonth = System.Convert.ToInt32(sPeriod[1]);
			// The day piece may carry a time part after 'T', which is dropped.
			string[] sTimeSpan2 = sPeriod[2].Split(new char[] { 'T' });

			int iDay = System.Convert.ToInt32(sTimeSpan2[0]);

			// Months count as 30 days and years as 12 months: 0-0-5 gives 5*1440 = 7200, 0-1-2
			// gives 32*1440 = 46080, and 1-0-0 gives 360*1440 = 518400.
			pTime.m_iValue = (((iYear * 12 + iMonth) * 30) + iDay) * 24 * 60;

		}

		/// <descr>Gets the fav list key from FavListKey entry</descr>
		public void GetFavListKey(MxString pFavListKey, string sSettings)
		{
			string pFavListDetails;
			// The first key is preferred, and the second is tried only when the first is absent
			// from the string.
			if (sSettings.Contains(ar.coe(115889)))
				pFavListDetails = ExtractSetting(ar.coe(115889), sSettings);
			else
				pFavListDetails = ExtractSetting(ar.coe(115901), sSettings);
			// When neither key yields text, the field keeps its previous value, which Load's call
			// to Init sets to empty.
			if (!string.IsNullOrEmpty(pFavListDetails))
			{
				// The stored value is the string form of an MxKey built from a fixed object name
				// and the extracted text.
				MxKey pMxKeyFavorite = new MxKey();
				pMxKeyFavorite.ObjectName = ar.coe(96707);
				pMxKeyFavorite.Value = pFavListDetails;
				pFavListKey.m_sValue = pMxKeyFavorite.ToString();
			}
			return;
		}

		/// <descr>Extracts a setting from the serialized settings string and returns that setting value.</descr>
		public string ExtractSetting(string sSettingToExtract, string sSettings)
		{
			string sResult = "";
			// A key that is absent returns the empty string.
			if (sSettings.Contains(sSettingToExtract))
			{
				// Uses the first occurrence of the key, and the value starts right after it.
				int iStart = sSettings.IndexOf(sSettingToExtract) + sSettingToExtract.Length;

				// The end is the first terminator after the start; with key K and terminator T,
				// the settings aKxyTbT give xy. If no terminator follows, IndexOf gives -1, iEnd
				// becomes iStart - 1, and Substring throws ArgumentOutOfRangeException.
				int iEnd = iStart + sSettings.Substring(iStart).IndexOf(ar.coe(23050));

				sResult = sSettings.Substring(iStart, iEnd - iStart);
			}
			return sResult;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Save(IMECISyncScheduleTbl pMECISyncScheduleTbl, ref bool bIsChanged)
		{
			bIsChanged = false;
			return true;
		}

		//Overridables///////////////////////////////////////
		internal virtual void InitObjectKey()
		{
			// Sets the key from two fixed ar.coe values, so instances share one key unless a
			// derived class overrides this; Reset and Load both call it.
			m_key.ObjectName = ar.coe(115433);
			m_key.Value = ar.coe(17500);
		}

		//External Calls/////////////////////////////////////
		internal void AttachTable(ref BridaTix.IMECISyncScheduleTbl pTable) { }
		internal static void AttachTableByName(ref BridaTix.IMECISyncScheduleTbl pTable, string sName) { }
		public override void ResetKey(string sKey) { }

		//Destructors////////////////////////////////////////
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// With disposing true, _Dispose runs first and base.Dispose(true) follows in finally,
			// so base cleanup runs even if _Dispose throws; otherwise only base.Dispose(false)
			// runs.
			if (disposing)
			{
				try
				{
					_Dispose();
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
	}
}
