namespace BrivoRia.QuaneTec {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    public partial class Data : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event NotificationMessageReadCompletedEventHandler NotificationMessageReadCompleted;
        
        /// <remarks/>
        public event NotificationMessageUpdateCompletedEventHandler NotificationMessageUpdateCompleted;
        
        /// <remarks/>
        public event NotificationMessageDeleteCompletedEventHandler NotificationMessageDeleteCompleted;
        
        /// <remarks/>
        public event AttachmentCreateCompletedEventHandler AttachmentCreateCompleted;
        
        /// <remarks/>
        public event LeadCreateCompletedEventHandler LeadCreateCompleted;
        
        /// <remarks/>
        public event LeadReadCompletedEventHandler LeadReadCompleted;
        
        /// <remarks/>
        public event LeadUpdateCompletedEventHandler LeadUpdateCompleted;
        
        /// <remarks/>
        public event LeadDeleteCompletedEventHandler LeadDeleteCompleted;
        
        /// <remarks/>
        public event LeadGetFieldOptionsCompletedEventHandler LeadGetFieldOptionsCompleted;
        
        /// <remarks/>
        public event PayloadExecuteCompletedEventHandler PayloadExecuteCompleted;
        
        /// <remarks/>
        public event CalendarLegendCreateCompletedEventHandler CalendarLegendCreateCompleted;
        
        /// <remarks/>
        public event CalendarLegendReadCompletedEventHandler CalendarLegendReadCompleted;
        
        /// <remarks/>
        public event CalendarLegendUpdateCompletedEventHandler CalendarLegendUpdateCompleted;
        
        /// <remarks/>
        public event CalendarLegendDeleteCompletedEventHandler CalendarLegendDeleteCompleted;
        
        /// <remarks/>
        public event CalendarLegendGetFieldOptionsCompletedEventHandler CalendarLegendGetFieldOptionsCompleted;
        
        /// <remarks/>
        public event GetCurrentUserViewCompletedEventHandler GetCurrentUserViewCompleted;
        
        /// <remarks/>
        public event SetCurrentUserViewCompletedEventHandler SetCurrentUserViewCompleted;
        
        /// <remarks/>
        public event AuthenticateCompletedEventHandler AuthenticateCompleted;
        
        /// <remarks/>
        public event TokenValidCompletedEventHandler TokenValidCompleted;
        
        /// <remarks/>
        public event GetSystemInfoCompletedEventHandler GetSystemInfoCompleted;
        
        /// <remarks/>
        public event GetSessionInfoCompletedEventHandler GetSessionInfoCompleted;
        
        /// <remarks/>
        public event GetVersionInfoCompletedEventHandler GetVersionInfoCompleted;
        
        /// <remarks/>
        public event CheckCompatibilityCompletedEventHandler CheckCompatibilityCompleted;
        
        /// <remarks/>
        public event DatabaseTemplateImportCompletedEventHandler DatabaseTemplateImportCompleted;
        
        /// <remarks/>
        public event CreateCompletedEventHandler CreateCompleted;
        
        /// <remarks/>
        public event ReadCompletedEventHandler ReadCompleted;
        
        /// <remarks/>
        public event UpdateCompletedEventHandler UpdateCompleted;
        
        /// <remarks/>
        public event DeleteCompletedEventHandler DeleteCompleted;
        
        /// <remarks/>
        public event ValidateCompletedEventHandler ValidateCompleted;
    }
}
