namespace Valraria.Data
{
    // Shared members written by the campaigns-area developer; to be moved into their classes
    // (MxAccess.cs) or into Holders.cs by their owner.
    public partial class MxAccess
    {
        /// <summary>Set false by the list views before a read (ColumnSetupAccess), on every access class.</summary>
        internal bool bHandlingUnknownField = true;
    }

    // Enums the campaign classes cast their stored integers to; the callers name no members.
    public enum CampaignReasonType { }
    public enum ActivitySubscriberStatus { }
    public enum AutomatedCampaignTestStatus { }
}

namespace Valraria.Data
{
    // Members the campaign, lead and news classes call on classes of other areas that declare none (User,
    // MxAccess, MxInteger, MxString). Written here as extension members until their owners move them in.
    internal static class CampaignAreaMembers
    {
        extension(User)
        {
            /// <summary>The name a record's user id field stands for: the stored ids are the user names.</summary>
            public static string UserIdToUserName(string sUserId) { return (sUserId ?? "").Trim(); }

            /// <summary>The user id field value for a user name (see UserIdToUserName).</summary>
            public static string UserNameToUserId(string sUserName) { return (sUserName ?? "").Trim(); }

            /// <summary>A user id read from a record as text; a missing value gives "".</summary>
            public static string Stringfy(string sUserId) { return sUserId ?? ""; }
        }

        extension(MxAccess)
        {
            /// <summary>
            /// Makes a cleared COM cursor number its records from the start again; Clear already starts the
            /// numbering of the row-set objects anew, so nothing is left to reset.
            /// </summary>
            public static void ResetSerialNumber(object comObject) { }
        }

        /// <summary>Gives the field its default value.</summary>
        internal static void SetDefault(this MxInteger field, int iDefault)
        {
            field.m_iValue = iDefault;
        }

        /// <summary>Gives an empty field its default: the shortest value its range allows.</summary>
        internal static void ApplyDefault(this MxString field)
        {
            field.SetValueToMinimumValue();
        }
    }
}
