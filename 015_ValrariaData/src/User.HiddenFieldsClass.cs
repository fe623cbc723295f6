/*
 * Moves per-user settings between an IUsers record and two holder classes nested in User.
 * DefaultColumnSetupsClass writes nine grid column layouts to the record. Each grid value is
 * converted with User.ToComString and tested with FieldPublicEqual, and one failure flag, passed
 * by ref, is shared across all nine tests. HiddenFieldsClass holds email, merge, dialer, printer
 * and label-sheet settings as public fields. Reset fills them with defaults, Load copies them from
 * a record, and Save writes every one of them back. Call Reset or Load before Save, because Save
 * copies whatever the fields hold, including zeros and nulls.
 */
using System;
using System.Runtime.ExceptionServices;
using BridaTix;
using MaConfigLib;
using Valraria.SharedUtilities;
using MimeKit;

namespace Valraria.Data {
    public partial class User : AppMember {

        #region DefaultColumnSetups Class
        public partial class DefaultColumnSetupsClass : MxAbObject {
            /// <summary>
            /// Each grid is tested and copied on its own, so one rejected layout never blocks the
            /// later ones. bFailed is passed by ref through every FieldPublicEqual call, so after the
            /// method it reflects all nine checks together, not only the last one.
            /// </summary>
            internal void Save(IUsers user, ref bool bFailed) {
                // The record field is assigned only when FieldPublicEqual returns true for it. A
                // false result leaves that field as it was, and the method moves on to the next
                // grid. The converted grid value is computed twice: once for the test and once for
                // the assignment.
                if (FieldPublicEqual(user.Client_Col_Code, User.ToComString(AddressBookGrid.m_sValue), ref bFailed)) {
                    user.Client_Col_Code = User.ToComString(AddressBookGrid.m_sValue);
                }

                if (FieldPublicEqual(user.OMS_Column_Code, User.ToComString(OpportunityGrid.m_sValue), ref bFailed)) {
                    user.OMS_Column_Code = User.ToComString(OpportunityGrid.m_sValue);
                }

                if (FieldPublicEqual(user.Opp_Following_Column_Code, User.ToComString(OpportunityFollowingGrid.m_sValue), ref bFailed)) {
                    user.Opp_Following_Column_Code = User.ToComString(OpportunityFollowingGrid.m_sValue);
                }

                if (FieldPublicEqual(user.CS_Column_Code, User.ToComString(CustomerServiceGrid.m_sValue), ref bFailed)) {
                    user.CS_Column_Code = User.ToComString(CustomerServiceGrid.m_sValue);
                }

                if (FieldPublicEqual(user.CS_Following_Column_Code, User.ToComString(CustomerServiceFollowingGrid.m_sValue), ref bFailed)) {
                    user.CS_Following_Column_Code = User.ToComString(CustomerServiceFollowingGrid.m_sValue);
                }

                if (FieldPublicEqual(user.Campaign_Clients_Code, User.ToComString(CampaignGrid.m_sValue), ref bFailed)) {
                    user.Campaign_Clients_Code = User.ToComString(CampaignGrid.m_sValue);
                }

                if (FieldPublicEqual(user.Campaign_Roles_Code, User.ToComString(CampaignRolesGrid.m_sValue), ref bFailed)) {
                    user.Campaign_Roles_Code = User.ToComString(CampaignRolesGrid.m_sValue);
                }

                if (FieldPublicEqual(user.Related_Entries_Code, User.ToComString(RelatedEntriesGrid.m_sValue), ref bFailed)) {
                    user.Related_Entries_Code = User.ToComString(RelatedEntriesGrid.m_sValue);
                }

                // Contact_Col_Code is filled from ContactGrid, the grid Load reads it into.
                if (FieldPublicEqual(user.Contact_Col_Code, User.ToComString(ContactGrid.m_sValue), ref bFailed)) {
                    user.Contact_Col_Code = User.ToComString(ContactGrid.m_sValue);
                }
            }

            /// <summary>
            /// Empty override. A key reset has no effect on this class's grids.
            /// </summary>
            public override void ResetKey(String sKey) {
            }

            /// <summary>
            /// There are no catch handlers in this method, so the attribute does not change what
            /// happens to an exception raised here.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected override void Dispose(bool disposing) {
                // Both branches pass the disposing flag on to the base class. The try/finally form
                // still calls base.Dispose(true) if anything in the try block throws.
                if (disposing) {
                    try {
                    }
                    finally {
                        base.Dispose(true);
                    }
                } else {
                    base.Dispose(false);
                }
            }
        };
        #endregion

        #region HiddenFields Class
        /// <summary>
        /// Binary serialization carries only the fields without NonSerialized: the email, merge,
        /// flag and layout settings. On a deserialized copy, every dialer, printer and label field
        /// is zero or null until Reset or Load fills it.
        /// </summary>
        [Serializable]
        public class HiddenFieldsClass {
            // The dialer and typeface defaults are hidden strings (a pair of ids each); the pair
            // stands for itself.
            private static string Decode(int first, int second) {
                // Each id is looked up on its own, and the two results are joined with one dot
                // between them.
                return HiddenString.Get(first) + "." + HiddenString.Get(second);
            }

            /// <summary>
            /// These fields are serialized. Load and Save copy all of them except MWD_LAYOUT and
            /// MWD_STARTUP. EmailDefaultEdit is the only one whose type differs from its record
            /// column: it is a bool here and an int in the record.
            /// </summary>
            public int Use_Modify_Flags;
            public bool EmailDefaultEdit;
            public int NewEmailAction;
            public string Email_Auto_Signature;
            public int Email_No_Auto_Signature;
            public int Email_Simple_MAPI;
            public int Email_Suppress_Notification;
            public int MaxMergeMessage;
            public int MaxMergeCheckOut;
            public int LoggingMaxMerge;
            public int New_Preferences;
            public int Roadie_Over_Ride;
            public int Reset_Modify_Flag;
            public string MWD_LAYOUT;
            public int MWD_STARTUP;

            /// <summary>
            /// From this field down to Inch_Cm, every field is marked NonSerialized. These fields
            /// reach the record only through Save, and come back from it only through Load.
            /// </summary>
            [NonSerialized]
            public int Use_Tap1;
            [NonSerialized]
            public int Tapi_Device_Id;
            [NonSerialized]
            public int Tapi_Monitor;
            [NonSerialized]
            public string Local_Area_Code;
            [NonSerialized]
            public string Current_Area_Code;
            [NonSerialized]
            public string Long_Distance_Prefix;
            [NonSerialized]
            public string Hang_Up_Str;
            [NonSerialized]
            public string Modem_Init_1;
            [NonSerialized]
            public string Modem_Init_2;
            [NonSerialized]
            public int Dialing;
            [NonSerialized]
            public int Active_Prefix;
            [NonSerialized]
            public int Active_Suffix;
            [NonSerialized]
            public string Prefix_1;
            [NonSerialized]
            public string Prefix_2;
            [NonSerialized]
            public string Suffix_1;
            [NonSerialized]
            public string Suffix_2;
            [NonSerialized]
            public int Com_Port;
            [NonSerialized]
            public int Baud;
            [NonSerialized]
            public int Data_Bits;
            [NonSerialized]
            public int Parity;
            [NonSerialized]
            public int Stop_Bits;
            [NonSerialized]
            public int Auto_Minimize_Dial;
            [NonSerialized]
            public string Prt1_Name;
            [NonSerialized]
            public string Prt1_Port;
            [NonSerialized]
            public string Prt1_Type_Face;
            [NonSerialized]
            public int Prt1_Type_Size;
            [NonSerialized]
            public int Prt1_Type;
            [NonSerialized]
            public int Prt1_1st_Bin;
            [NonSerialized]
            public int Prt1_2nd_Bin;
            [NonSerialized]
            public int Prt1_Duplex;
            [NonSerialized]
            public int Prt1_Orientation;
            [NonSerialized]
            public int Prt1_Size;
            [NonSerialized]
            public int Prt1_Paper_Width;
            [NonSerialized]
            public int Prt1_Paper_Height;
            [NonSerialized]
            public int Prt1_Top_Margin;
            [NonSerialized]
            public int Prt1_Bottom_Margin;
            [NonSerialized]
            public int Prt1_Left_Margin;
            [NonSerialized]
            public int Prt1_Right_Margin;
            [NonSerialized]
            public int Prt1_Inch_Cm;
            [NonSerialized]
            public int Prt1_Lab_Env_Type;
            [NonSerialized]
            public string Prt2_Name;
            [NonSerialized]
            public string Prt2_Port;
            [NonSerialized]
            public string Prt2_Type_Face;
            [NonSerialized]
            public int Prt2_Type_Size;
            [NonSerialized]
            public int Prt2_Type;
            [NonSerialized]
            public int Prt2_1st_Bin;
            [NonSerialized]
            public int Prt2_2nd_Bin;
            [NonSerialized]
            public int Prt2_Duplex;
            [NonSerialized]
            public int Prt2_Orientation;
            [NonSerialized]
            public int Prt2_Size;
            [NonSerialized]
            public int Prt2_Paper_Width;
            [NonSerialized]
            public int Prt2_Paper_Height;
            [NonSerialized]
            public int Prt2_Top_Margin;
            [NonSerialized]
            public int Prt2_Bottom_Margin;
            [NonSerialized]
            public int Prt2_Left_Margin;
            [NonSerialized]
            public int Prt2_Right_Margin;
            [NonSerialized]
            public int Prt2_Inch_Cm;
            [NonSerialized]
            public int Prt2_Lab_Env_Type;
            [NonSerialized]
            public string Prt3_Name;
            [NonSerialized]
            public string Prt3_Port;
            [NonSerialized]
            public string Prt3_Type_Face;
            [NonSerialized]
            public int Prt3_Type_Size;
            [NonSerialized]
            public int Prt3_Type;
            [NonSerialized]
            public int Prt3_1st_Bin;
            [NonSerialized]
            public int Prt3_2nd_Bin;
            [NonSerialized]
            public int Prt3_Duplex;
            [NonSerialized]
            public int Prt3_Orientation;
            [NonSerialized]
            public int Prt3_Size;
            [NonSerialized]
            public int Prt3_Paper_Width;
            [NonSerialized]
            public int Prt3_Paper_Height;
            [NonSerialized]
            public int Prt3_Top_Margin;
            [NonSerialized]
            public int Prt3_Bottom_Margin;
            [NonSerialized]
            public int Prt3_Left_Margin;
            [NonSerialized]
            public int Prt3_Right_Margin;
            [NonSerialized]
            public int Prt3_Inch_Cm;
            [NonSerialized]
            public int Prt3_Lab_Env_Type;
            [NonSerialized]
            public string Prt4_Name;
            [NonSerialized]
            public string Prt4_Port;
            [NonSerialized]
            public string Prt4_Type_Face;
            [NonSerialized]
            public int Prt4_Type_Size;
            [NonSerialized]
            public int Prt4_Type;
            [NonSerialized]
            public int Prt4_1st_Bin;
            [NonSerialized]
            public int Prt4_2nd_Bin;
            [NonSerialized]
            public int Prt4_Duplex;
            [NonSerialized]
            public int Prt4_Orientation;
            [NonSerialized]
            public int Prt4_Size;
            [NonSerialized]
            public int Prt4_Paper_Width;
            [NonSerialized]
            public int Prt4_Paper_Height;
            [NonSerialized]
            public int Prt4_Top_Margin;
            [NonSerialized]
            public int Prt4_Bottom_Margin;
            [NonSerialized]
            public int Prt4_Left_Margin;
            [NonSerialized]
            public int Prt4_Right_Margin;
            [NonSerialized]
            public int Prt4_Inch_Cm;
            [NonSerialized]
            public int Prt4_Lab_Env_Type;
            /// <summary>
            /// The three port strings are reset to empty and copied one-to-one. No code in this
            /// class reads them.
            /// </summary>
            [NonSerialized]
            public string New_Prt_Ports0;
            [NonSerialized]
            public string New_Prt_Ports1;
            [NonSerialized]
            public string New_Prt_Ports2;
            /// <summary>
            /// The label-sheet fields have one set of values, separate from the four printers.
            /// Reset sets their defaults apart from the per-printer margins.
            /// </summary>
            [NonSerialized]
            public int Sheet_Top_Margin;
            [NonSerialized]
            public int Sheet_Left_Margin;
            [NonSerialized]
            public int Label_Width;
            [NonSerialized]
            public int Label_Height;
            [NonSerialized]
            public int Label_Gap;
            [NonSerialized]
            public int Num_Down;
            [NonSerialized]
            public int Num_Across;
            [NonSerialized]
            public int Inch_Cm;

            /// <summary>
            /// Writes defaults into memory only; nothing reaches the record until Save is called.
            /// Reset does not touch Email_Auto_Signature, Email_No_Auto_Signature,
            /// Email_Simple_MAPI, Email_Suppress_Notification, Roadie_Over_Ride, Reset_Modify_Flag,
            /// MWD_LAYOUT or MWD_STARTUP. Those keep whatever they held before.
            /// </summary>
            public void Reset() {
                Use_Modify_Flags = 1;
                EmailDefaultEdit = true;
                // This is an OR, not an assignment. It turns on the low three bits and keeps any
                // higher bits already set. For example, 8 becomes 15, and 7 stays 7.
                NewEmailAction |= 7;
                MaxMergeMessage = 1;
                MaxMergeCheckOut = 255;
                LoggingMaxMerge = 1;
                New_Preferences = 1;

                // Dialer stuff
                Use_Tap1 = 0;
                // The dialer defaults set the area codes, the second init string, and all prefixes
                // and suffixes to empty. Only the long-distance prefix, hang-up string and first
                // init string are given text, each built by Decode.
                Tapi_Device_Id = 0;
                Tapi_Monitor = 0;
                Local_Area_Code = "";
                Current_Area_Code = "";
                Long_Distance_Prefix = Decode(233, 130);
                Hang_Up_Str = Decode(100, 238);
                Modem_Init_1 = Decode(100, 240);
                Modem_Init_2 = "";
                Dialing = 84;
                Active_Prefix = 0;
                Active_Suffix = 0;
                Prefix_1 = "";
                Prefix_2 = "";
                Suffix_1 = "";
                Suffix_2 = "";
                Com_Port = 3;
                Baud = 160;
                Data_Bits = 3;
                Parity = 0;
                Stop_Bits = 0;
                Auto_Minimize_Dial = 1;

                // Printing stuff
                Prt1_Name = Prt2_Name = Prt3_Name = Prt4_Name = "";
                Prt1_Port = Prt2_Port = Prt3_Port = Prt4_Port = "";
                // Decode runs once here, and all four type-face fields point to that same string
                // instance. Strings are immutable, so changing one printer's type face later does
                // not affect the others.
                Prt1_Type_Face = Prt2_Type_Face = Prt3_Type_Face = Prt4_Type_Face = Decode(147, 84);
                Prt1_Type_Size = Prt2_Type_Size = Prt3_Type_Size = Prt4_Type_Size = 10;
                Prt1_Type = Prt2_Type = Prt3_Type = Prt4_Type = 0;
                Prt1_1st_Bin = Prt2_1st_Bin = Prt3_1st_Bin = Prt4_1st_Bin = 0;
                Prt1_2nd_Bin = Prt2_2nd_Bin = Prt3_2nd_Bin = Prt4_2nd_Bin = 0;
                Prt1_Duplex = Prt2_Duplex = Prt3_Duplex = Prt4_Duplex = 0;
                Prt1_Orientation = Prt2_Orientation = Prt3_Orientation = Prt4_Orientation = 0;
                // Paper size starts at 1 for every printer, while width and height start at 0. A
                // maintainer changing one of these should keep the pairing in mind when reading
                // the record.
                Prt1_Size = Prt2_Size = Prt3_Size = Prt4_Size = 1;
                Prt1_Paper_Width = Prt2_Paper_Width = Prt3_Paper_Width = Prt4_Paper_Width = 0;
                Prt1_Paper_Height = Prt2_Paper_Height = Prt3_Paper_Height = Prt4_Paper_Height = 0;
                // Margins are not shared across printers. Top and bottom are 100/100 for printers
                // 1 and 2, 5/5 for printer 3, and 200/50 for printer 4.
                Prt1_Top_Margin = Prt2_Top_Margin = 100;
                Prt3_Top_Margin = 5;
                Prt4_Top_Margin = 200;
                Prt1_Bottom_Margin = Prt2_Bottom_Margin = 100;
                Prt3_Bottom_Margin = 5;
                Prt4_Bottom_Margin = 50;
                // Left and right margins are 100/100 for printer 1, 125/125 for printer 2, 10/10
                // for printer 3 and 450/50 for printer 4. Printer 4 is the only one with unequal
                // sides.
                Prt1_Left_Margin = 100;
                Prt3_Left_Margin = 10;
                Prt2_Left_Margin = 125;
                Prt4_Left_Margin = 450;
                Prt1_Right_Margin = 100;
                Prt3_Right_Margin = 10;
                Prt2_Right_Margin = 125;
                Prt4_Right_Margin = 50;
                Prt1_Inch_Cm = Prt2_Inch_Cm = Prt3_Inch_Cm = Prt4_Inch_Cm = 0;
                // Printer 3 is the only printer whose Lab_Env_Type default is not 0; it is set to
                // 9 on the next line.
                Prt1_Lab_Env_Type = Prt2_Lab_Env_Type = Prt4_Lab_Env_Type = 0;
                Prt3_Lab_Env_Type = 9;
                New_Prt_Ports0 = New_Prt_Ports1 = New_Prt_Ports2 = "";
                // These defaults are plain constants. Nothing in this class derives them from, or
                // checks them against, the printer margins or the Inch_Cm fields.
                Sheet_Top_Margin = 50;
                Sheet_Left_Margin = 19;
                Label_Width = 262;
                Label_Height = 100;
                Label_Gap = 13;
                Num_Down = 10;
                Num_Across = 3;
                Inch_Cm = 0;
            }

            /// <summary>
            /// Overwrites every field that Save writes, copying one-to-one from the record with no
            /// checks. Values from the record therefore replace any defaults that Reset set
            /// earlier.
            /// </summary>
            public void Load(IUsers user) {
                Use_Modify_Flags = user.Use_Modify_Flags;
                // Any nonzero int counts as true. For example, a stored 5 loads as true, and Save
                // then writes it back as 1, not 5.
                EmailDefaultEdit = user.Email_Default_Edit != 0;
                NewEmailAction = user.New_Email_Action;
                Email_Auto_Signature = user.Email_Auto_Signature;
                Email_No_Auto_Signature = user.Email_No_Auto_Signature;
                Email_Simple_MAPI = user.Email_Simple_Mapi;
                Email_Suppress_Notification = user.Email_Suppress_Notification;
                MaxMergeMessage = user.Max_Merge_Message;
                MaxMergeCheckOut = user.Max_Merge_Check_Out;
                LoggingMaxMerge = user.Logging_Max_Merge;
                New_Preferences = user.New_Preferences;
                Roadie_Over_Ride = user.Roadie_Over_Ride;
                // This reads the record's plural Reset_Modify_Flags column into the singular
                // field. Save writes it back to the same column.
                Reset_Modify_Flag = user.Reset_Modify_Flags;

                // User Config
                Use_Tap1 = user.Use_Tap1;
                // The dialer block copies int and string values straight across. An empty or null
                // string in the record stays that way in the field.
                Tapi_Device_Id = user.Tapi_Device_Id;
                Tapi_Monitor = user.Tapi_Monitor;
                Local_Area_Code = user.Local_Area_Code;
                Current_Area_Code = user.Current_Area_Code;
                Long_Distance_Prefix = user.Long_Distance_Prefix;
                Hang_Up_Str = user.Hang_Up_Str;
                Modem_Init_1 = user.Modem_Init_1;
                Modem_Init_2 = user.Modem_Init_2;
                Dialing = user.Dialing;
                Active_Prefix = user.Active_Prefix;
                Active_Suffix = user.Active_Suffix;
                Prefix_1 = user.Prefix_1;
                Prefix_2 = user.Prefix_2;
                Suffix_1 = user.Suffix_1;
                Suffix_2 = user.Suffix_2;
                Com_Port = user.Com_Port;
                Baud = user.Baud;
                Data_Bits = user.Data_Bits;
                Parity = user.Parity;
                Stop_Bits = user.Stop_Bits;
                Auto_Minimize_Dial = user.Auto_Minimize_Dial;

                // The printer fields are copied one setting at a time across printers 1 to 4, not
                // printer by printer. Save uses the same order, so the two methods can be checked
                // side by side.
                Prt1_Name = user.Prt1_Name;
                Prt2_Name = user.Prt2_Name;
                Prt3_Name = user.Prt3_Name;
                Prt4_Name = user.Prt4_Name;
                Prt1_Port = user.Prt1_Port;
                Prt2_Port = user.Prt2_Port;
                Prt3_Port = user.Prt3_Port;
                Prt4_Port = user.Prt4_Port;
                Prt1_Type_Face = user.Prt1_Type_Face;
                Prt2_Type_Face = user.Prt2_Type_Face;
                Prt3_Type_Face = user.Prt3_Type_Face;
                Prt4_Type_Face = user.Prt4_Type_Face;
                Prt1_Type_Size = user.Prt1_Type_Size;
                Prt2_Type_Size = user.Prt2_Type_Size;
                Prt3_Type_Size = user.Prt3_Type_Size;
                Prt4_Type_Size = user.Prt4_Type_Size;
                Prt1_Type = user.Prt1_Type;
                Prt2_Type = user.Prt2_Type;
                Prt3_Type = user.Prt3_Type;
                Prt4_Type = user.Prt4_Type;
                Prt1_1st_Bin = user.Prt1_1st_Bin;
                Prt2_1st_Bin = user.Prt2_1st_Bin;
                Prt3_1st_Bin = user.Prt3_1st_Bin;
                Prt4_1st_Bin = user.Prt4_1st_Bin;
                Prt1_2nd_Bin = user.Prt1_2nd_Bin;
                Prt2_2nd_Bin = user.Prt2_2nd_Bin;
                Prt3_2nd_Bin = user.Prt3_2nd_Bin;
                Prt4_2nd_Bin = user.Prt4_2nd_Bin;
                Prt1_Duplex = user.Prt1_Duplex;
                Prt2_Duplex = user.Prt2_Duplex;
                Prt3_Duplex = user.Prt3_Duplex;
                Prt4_Duplex = user.Prt4_Duplex;
                Prt1_Orientation = user.Prt1_Orientation;
                Prt2_Orientation = user.Prt2_Orientation;
                Prt3_Orientation = user.Prt3_Orientation;
                Prt4_Orientation = user.Prt4_Orientation;
                Prt1_Size = user.Prt1_Size;
                Prt2_Size = user.Prt2_Size;
                Prt3_Size = user.Prt3_Size;
                Prt4_Size = user.Prt4_Size;
                Prt1_Paper_Width = user.Prt1_Paper_Width;
                Prt2_Paper_Width = user.Prt2_Paper_Width;
                Prt3_Paper_Width = user.Prt3_Paper_Width;
                Prt4_Paper_Width = user.Prt4_Paper_Width;
                Prt1_Paper_Height = user.Prt1_Paper_Height;
                Prt2_Paper_Height = user.Prt2_Paper_Height;
                Prt3_Paper_Height = user.Prt3_Paper_Height;
                Prt4_Paper_Height = user.Prt4_Paper_Height;
                // Margins come from the record exactly as stored. The per-printer defaults from
                // Reset are lost as soon as Load runs.
                Prt1_Top_Margin = user.Prt1_Top_Margin;
                Prt2_Top_Margin = user.Prt2_Top_Margin;
                Prt3_Top_Margin = user.Prt3_Top_Margin;
                Prt4_Top_Margin = user.Prt4_Top_Margin;
                Prt1_Bottom_Margin = user.Prt1_Bottom_Margin;
                Prt2_Bottom_Margin = user.Prt2_Bottom_Margin;
                Prt3_Bottom_Margin = user.Prt3_Bottom_Margin;
                Prt4_Bottom_Margin = user.Prt4_Bottom_Margin;
                Prt1_Left_Margin = user.Prt1_Left_Margin;
                Prt2_Left_Margin = user.Prt2_Left_Margin;
                Prt3_Left_Margin = user.Prt3_Left_Margin;
                Prt4_Left_Margin = user.Prt4_Left_Margin;
                Prt1_Right_Margin = user.Prt1_Right_Margin;
                Prt2_Right_Margin = user.Prt2_Right_Margin;
                Prt3_Right_Margin = user.Prt3_Right_Margin;
                Prt4_Right_Margin = user.Prt4_Right_Margin;
                Prt1_Inch_Cm = user.Prt1_Inch_Cm;
                Prt2_Inch_Cm = user.Prt2_Inch_Cm;
                Prt3_Inch_Cm = user.Prt3_Inch_Cm;
                Prt4_Inch_Cm = user.Prt4_Inch_Cm;
                Prt1_Lab_Env_Type = user.Prt1_Lab_Env_Type;
                Prt2_Lab_Env_Type = user.Prt2_Lab_Env_Type;
                Prt3_Lab_Env_Type = user.Prt3_Lab_Env_Type;
                Prt4_Lab_Env_Type = user.Prt4_Lab_Env_Type;
                // The label-sheet block closes Load with the same fields Reset sets last, so every
                // NonSerialized field is covered.
                New_Prt_Ports0 = user.New_Prt_Ports0;
                New_Prt_Ports1 = user.New_Prt_Ports1;
                New_Prt_Ports2 = user.New_Prt_Ports2;
                Sheet_Top_Margin = user.Sheet_Top_Margin;
                Sheet_Left_Margin = user.Sheet_Left_Margin;
                Label_Width = user.Label_Width;
                Label_Height = user.Label_Height;
                Label_Gap = user.Label_Gap;
                Num_Down = user.Num_Down;
                Num_Across = user.Num_Across;
                Inch_Cm = user.Inch_Cm;
            }

            /// <summary>
            /// Unlike DefaultColumnSetupsClass.Save, this method has no test and no failure flag;
            /// it writes every field it holds. If it runs on a freshly deserialized object before
            /// Load or Reset, it stores zeros and nulls over the dialer, printer and label columns.
            /// </summary>
            public void Save(IUsers user) {
                user.Use_Modify_Flags = Use_Modify_Flags;
                // Converts the bool back to the record's int form: true becomes 1 and false
                // becomes 0.
                user.Email_Default_Edit = EmailDefaultEdit ? 1 : 0;
                user.New_Email_Action = NewEmailAction;
                user.Email_Auto_Signature = Email_Auto_Signature;
                user.Email_No_Auto_Signature = Email_No_Auto_Signature;
                user.Email_Simple_Mapi = Email_Simple_MAPI;
                user.Email_Suppress_Notification = Email_Suppress_Notification;
                user.Max_Merge_Message = MaxMergeMessage;
                user.Max_Merge_Check_Out = MaxMergeCheckOut;
                user.Logging_Max_Merge = LoggingMaxMerge;
                user.New_Preferences = New_Preferences;
                user.Roadie_Over_Ride = Roadie_Over_Ride;
                user.Reset_Modify_Flags = Reset_Modify_Flag;

                // User Config
                user.Use_Tap1 = Use_Tap1;
                // The dialer fields go back in the same order that Load reads them.
                user.Tapi_Device_Id = Tapi_Device_Id;
                user.Tapi_Monitor = Tapi_Monitor;
                user.Local_Area_Code = Local_Area_Code;
                user.Current_Area_Code = Current_Area_Code;
                user.Long_Distance_Prefix = Long_Distance_Prefix;
                user.Hang_Up_Str = Hang_Up_Str;
                user.Modem_Init_1 = Modem_Init_1;
                user.Modem_Init_2 = Modem_Init_2;
                user.Dialing = Dialing;
                user.Active_Prefix = Active_Prefix;
                user.Active_Suffix = Active_Suffix;
                user.Prefix_1 = Prefix_1;
                user.Prefix_2 = Prefix_2;
                user.Suffix_1 = Suffix_1;
                user.Suffix_2 = Suffix_2;
                user.Com_Port = Com_Port;
                user.Baud = Baud;
                user.Data_Bits = Data_Bits;
                user.Parity = Parity;
                user.Stop_Bits = Stop_Bits;
                user.Auto_Minimize_Dial = Auto_Minimize_Dial;

                // The printer fields for printers 1 to 4 are written one setting at a time,
                // matching the order used in Load.
                user.Prt1_Name = Prt1_Name;
                user.Prt2_Name = Prt2_Name;
                user.Prt3_Name = Prt3_Name;
                user.Prt4_Name = Prt4_Name;
                user.Prt1_Port = Prt1_Port;
                user.Prt2_Port = Prt2_Port;
                user.Prt3_Port = Prt3_Port;
                user.Prt4_Port = Prt4_Port;
                user.Prt1_Type_Face = Prt1_Type_Face;
                user.Prt2_Type_Face = Prt2_Type_Face;
                user.Prt3_Type_Face = Prt3_Type_Face;
                user.Prt4_Type_Face = Prt4_Type_Face;
                user.Prt1_Type_Size = Prt1_Type_Size;
                user.Prt2_Type_Size = Prt2_Type_Size;
                user.Prt3_Type_Size = Prt3_Type_Size;
                user.Prt4_Type_Size = Prt4_Type_Size;
                user.Prt1_Type = Prt1_Type;
                user.Prt2_Type = Prt2_Type;
                user.Prt3_Type = Prt3_Type;
                user.Prt4_Type = Prt4_Type;
                user.Prt1_1st_Bin = Prt1_1st_Bin;
                user.Prt2_1st_Bin = Prt2_1st_Bin;
                user.Prt3_1st_Bin = Prt3_1st_Bin;
                user.Prt4_1st_Bin = Prt4_1st_Bin;
                user.Prt1_2nd_Bin = Prt1_2nd_Bin;
                user.Prt2_2nd_Bin = Prt2_2nd_Bin;
                user.Prt3_2nd_Bin = Prt3_2nd_Bin;
                user.Prt4_2nd_Bin = Prt4_2nd_Bin;
                user.Prt1_Duplex = Prt1_Duplex;
                user.Prt2_Duplex = Prt2_Duplex;
                user.Prt3_Duplex = Prt3_Duplex;
                user.Prt4_Duplex = Prt4_Duplex;
                user.Prt1_Orientation = Prt1_Orientation;
                user.Prt2_Orientation = Prt2_Orientation;
                user.Prt3_Orientation = Prt3_Orientation;
                user.Prt4_Orientation = Prt4_Orientation;
                user.Prt1_Size = Prt1_Size;
                user.Prt2_Size = Prt2_Size;
                user.Prt3_Size = Prt3_Size;
                user.Prt4_Size = Prt4_Size;
                user.Prt1_Paper_Width = Prt1_Paper_Width;
                user.Prt2_Paper_Width = Prt2_Paper_Width;
                user.Prt3_Paper_Width = Prt3_Paper_Width;
                user.Prt4_Paper_Width = Prt4_Paper_Width;
                user.Prt1_Paper_Height = Prt1_Paper_Height;
                user.Prt2_Paper_Height = Prt2_Paper_Height;
                user.Prt3_Paper_Height = Prt3_Paper_Height;
                user.Prt4_Paper_Height = Prt4_Paper_Height;
                // Each printer's margins are written as the fields hold them. Nothing here checks
                // them against paper width, height or the Inch_Cm setting.
                user.Prt1_Top_Margin = Prt1_Top_Margin;
                user.Prt2_Top_Margin = Prt2_Top_Margin;
                user.Prt3_Top_Margin = Prt3_Top_Margin;
                user.Prt4_Top_Margin = Prt4_Top_Margin;
                user.Prt1_Bottom_Margin = Prt1_Bottom_Margin;
                user.Prt2_Bottom_Margin = Prt2_Bottom_Margin;
                user.Prt3_Bottom_Margin = Prt3_Bottom_Margin;
                user.Prt4_Bottom_Margin = Prt4_Bottom_Margin;
                user.Prt1_Left_Margin = Prt1_Left_Margin;
                user.Prt2_Left_Margin = Prt2_Left_Margin;
                user.Prt3_Left_Margin = Prt3_Left_Margin;
                user.Prt4_Left_Margin = Prt4_Left_Margin;
                user.Prt1_Right_Margin = Prt1_Right_Margin;
                user.Prt2_Right_Margin = Prt2_Right_Margin;
                user.Prt3_Right_Margin = Prt3_Right_Margin;
                user.Prt4_Right_Margin = Prt4_Right_Margin;
                user.Prt1_Inch_Cm = Prt1_Inch_Cm;
                user.Prt2_Inch_Cm = Prt2_Inch_Cm;
                user.Prt3_Inch_Cm = Prt3_Inch_Cm;
                user.Prt4_Inch_Cm = Prt4_Inch_Cm;
                user.Prt1_Lab_Env_Type = Prt1_Lab_Env_Type;
                user.Prt2_Lab_Env_Type = Prt2_Lab_Env_Type;
                user.Prt3_Lab_Env_Type = Prt3_Lab_Env_Type;
                user.Prt4_Lab_Env_Type = Prt4_Lab_Env_Type;
                user.New_Prt_Ports0 = New_Prt_Ports0;
                user.New_Prt_Ports1 = New_Prt_Ports1;
                user.New_Prt_Ports2 = New_Prt_Ports2;
                // The label-sheet values are the last fields written.
                user.Sheet_Top_Margin = Sheet_Top_Margin;
                user.Sheet_Left_Margin = Sheet_Left_Margin;
                user.Label_Width = Label_Width;
                user.Label_Height = Label_Height;
                user.Label_Gap = Label_Gap;
                user.Num_Down = Num_Down;
                user.Num_Across = Num_Across;
                user.Inch_Cm = Inch_Cm;
            }
        }
        #endregion
    }
}
