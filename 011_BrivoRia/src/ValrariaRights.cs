namespace BrivoRia
{
    /// <summary>
    /// The current user's rights on the server (CURRENTUSER), read once and kept until ResetRights
    /// (a change of user or address book).
    /// </summary>
    internal static class ValrariaRights
    {
        private static readonly string[] s_Names = { "DocumentInsert", "CSCaseInsert" };
        private static bool[] s_Values;

        /// <summary>Reads the rights from the server; false when they could not be read.</summary>
        public static bool LoadRights(TalkToServer talk)
        {
            string[] names = s_Names;
            bool[] values = new bool[s_Names.Length];
            if (talk == null || !talk.GetCurrentUserRights(ref names, ref values))
                return false;
            s_Values = values;
            return true;
        }

        public static void ResetRights()
        {
            s_Values = null;
        }

        /// <summary>Whether the user may save documents; the rights are read first when not yet held.</summary>
        public static bool GetDocumentInsert(TalkToServer talk)
        {
            return Get(0, talk);
        }

        /// <summary>Whether the user may create customer service cases.</summary>
        public static bool GetCsCaseInsert(TalkToServer talk)
        {
            return Get(1, talk);
        }

        private static bool Get(int index, TalkToServer talk)
        {
            if (s_Values == null)
                LoadRights(talk ?? new TalkToServer());
            return s_Values != null && s_Values[index];
        }
    }
}
