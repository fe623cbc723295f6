namespace BrivoRia.QuaneTec {

    #pragma warning disable 1591
    
    public partial class Data : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <remarks/>
        public event UserGetFieldOptionsCompletedEventHandler UserGetFieldOptionsCompleted;
        
        /// <remarks/>
        public event NotificationSetupCreateCompletedEventHandler NotificationSetupCreateCompleted;
        
        /// <remarks/>
        public event NotificationSetupReadCompletedEventHandler NotificationSetupReadCompleted;
        
        /// <remarks/>
        public event NotificationSetupUpdateCompletedEventHandler NotificationSetupUpdateCompleted;
        
        /// <remarks/>
        public event NotificationSetupDeleteCompletedEventHandler NotificationSetupDeleteCompleted;
        
        /// <remarks/>
        public event NotificationSetupGetFieldInfoCompletedEventHandler NotificationSetupGetFieldInfoCompleted;
        
        /// <remarks/>
        public event NotificationSetupGetFieldOptionsCompletedEventHandler NotificationSetupGetFieldOptionsCompleted;
        
        /// <remarks/>
        public event ProductSetupCreateCompletedEventHandler ProductSetupCreateCompleted;
        
        /// <remarks/>
        public event ProductSetupReadCompletedEventHandler ProductSetupReadCompleted;
        
        /// <remarks/>
        public event ProductSetupUpdateCompletedEventHandler ProductSetupUpdateCompleted;
        
        /// <remarks/>
        public event ProductSetupDeleteCompletedEventHandler ProductSetupDeleteCompleted;
        
        /// <remarks/>
        public event ProductSetupGetFieldInfoCompletedEventHandler ProductSetupGetFieldInfoCompleted;
        
        /// <remarks/>
        public event ProductSetupGetFieldOptionsCompletedEventHandler ProductSetupGetFieldOptionsCompleted;
        
        /// <remarks/>
        public event ProductCreateCompletedEventHandler ProductCreateCompleted;
        
        /// <remarks/>
        public event ProductReadCompletedEventHandler ProductReadCompleted;
        
        /// <remarks/>
        public event ProductUpdateCompletedEventHandler ProductUpdateCompleted;
        
        /// <remarks/>
        public event ProductDeleteCompletedEventHandler ProductDeleteCompleted;
        
        /// <remarks/>
        public event ProductGetFieldInfoCompletedEventHandler ProductGetFieldInfoCompleted;

        /// <remarks/>
        public event ProductGetFieldOptionsCompletedEventHandler ProductGetFieldOptionsCompleted;
        
        /// <remarks/>
        public event ImportCreateCompletedEventHandler ImportCreateCompleted;
        
        /// <remarks/>
        public event ImportReadCompletedEventHandler ImportReadCompleted;
        
        /// <remarks/>
        public event ImportUpdateCompletedEventHandler ImportUpdateCompleted;
        
        /// <remarks/>
        public event ImportDeleteCompletedEventHandler ImportDeleteCompleted;
        
        /// <remarks/>
        public event ImportGetFieldInfoCompletedEventHandler ImportGetFieldInfoCompleted;
        
        /// <remarks/>
        public event ImportGetFieldOptionsCompletedEventHandler ImportGetFieldOptionsCompleted;
        
        /// <remarks/>
        public event AlertReadCompletedEventHandler AlertReadCompleted;
        
        /// <remarks/>
        public event EventReadCompletedEventHandler EventReadCompleted;

        /// <remarks/>
        public event NotificationMessageCreateCompletedEventHandler NotificationMessageCreateCompleted;
    }

    #pragma warning restore 1591
}
