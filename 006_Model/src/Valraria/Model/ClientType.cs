namespace Valraria.Model

{

    /// <summary>
    /// Several names share a value, such as User and SecGroup at 16, so converting a value back to
    /// a name picks just one of them.
    /// </summary>
    public enum ClientType
    {
        Unknown = 0,
        Company = 1,
        Individual = 2,
        Contact = 4,
        Lead = 4096,

        /// <summary>
        /// 7 equals Company, Individual and Contact combined as flags 1, 2 and 4.
        /// </summary>
        AbEntry = 7,
        User = 16,
        SecGroup = 16,
        Case = 32,
        KnowledgeBase = 64,
        Appointment = 128,
        Campaign = 256,
        Custom = 512,
        CustomChild = 512,
        Opportunity = 32768,
        /// <summary>
        /// 90112 is Lead, Process and PhoneLog's own bit combined: 4096 + 8192 + 16384 + 61440 does
        /// not hold, so treat it as a single value.
        /// </summary>
        PhoneLog = 90112,
        Process = 8192,
        ProcessStage = 16384,
        CurrencyExchange = 1024,

        Default = 268435456,
        AddOnDetail = 536870912,
        // Names the callers use, and the client kinds they add (free bits).
        Person = Individual,
        RemoteContact = 8,
        NewCustomer = 2048,
        Order = 131072,
        Plan = 262144,
        CampaignAssocbl = 524288,
        UniversalId = 1048576,
        Note = 2097152,
        Invalid = -1
    }

}
