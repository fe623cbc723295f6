namespace Valraria.Data
{
    /// <summary>
    /// The kind of record a key string stands for, read from the object name the record's class writes into its key
    /// (AbEntry.BuildKey, Individual.BuildKey, Contact.BuildKey, CSCase, Opportunity, Campaign, Appointment, Task, Lead,
    /// User and Group keys). The numbers are the ones the mobile site compares with (a case 2, an opportunity 3, a
    /// campaign 4, an appointment 8); UNDEFINEDOBJECT is also the "no object" id the string manager takes.
    /// </summary>
    public static class ObjectType
    {
        public const int UNDEFINEDOBJECT = -1;
        public const int COMPANYOBJECT = 1;
        public const int CSCASEOBJECT = 2;
        public const int OPPORTUNITYOBJECT = 3;
        public const int CAMPAIGNOBJECT = 4;
        public const int CONTACTOBJECT = 5;
        public const int CONTACT_PRIVATEOBJECT = 6;
        public const int CONTACT_PERSONALOBJECT = 7;
        public const int APPOINTMENTOBJECT = 8;
        public const int TASKOBJECT = 9;
        public const int LEADOBJECT = 10;
        public const int INDIVIDUALOBJECT = 11;
        public const int User = 12;
        public const int Group = 13;
        public const int AbEntry = COMPANYOBJECT;
        public const int Opportunity = OPPORTUNITYOBJECT;
        public const int Activity = APPOINTMENTOBJECT;
        public const int Prospecting = LEADOBJECT;

        /// <summary>The type of the record <paramref name="key"/> names; UNDEFINEDOBJECT for an empty or unknown key.</summary>
        public static int GetObjectType(string key)
        {
            MxKey mxKey = new MxKey(key);
            string name = mxKey.ObjectName;
            if (name.Length == 0)
                return UNDEFINEDOBJECT;
            if (name == MxObjectType.MX_AB_ENTRY || name == "AbEntry" || name == AbEntryAccess.TABLECOMPANY)
                return COMPANYOBJECT;
            if (name == "Individual")
                return INDIVIDUALOBJECT;
            if (name == "ContactView" || name == MxObjectType.MX_CONTACT)
                return CONTACTOBJECT;
            if (name == CSCase.KeyName || name == ar.coe(19219))
                return CSCASEOBJECT;
            if (name == ar.coe(19326))
                return OPPORTUNITYOBJECT;
            if (name == Campaign.CampaignObjectName)
                return CAMPAIGNOBJECT;
            if (name == "APPOINTMENT" || name == "ACTIVITYKEY" || name == Constants.ktypeAppointment)
                return APPOINTMENTOBJECT;
            if (name == Task.TASK_TYPE || name == Task.ACTION_PLAN_OBJECT)
                return TASKOBJECT;
            if (name == "LEAD" || name == "AbLead")
                return LEADOBJECT;
            if (name == Valraria.Data.User.KEY_OBJECT_NAME_USER)
                return User;
            if (name == Valraria.Data.User.KEY_OBJECT_NAME_GROUP)
                return Group;
            return UNDEFINEDOBJECT;
        }
    }
}
