namespace BrivoRia.QuaneTec {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BasicHttpBinding_IData", Namespace="http://tempuri.org/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MarshalByRefObject))]
    public partial class Data : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback EmailProfileUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback EmailProfileDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback EmailProfileGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback EmailProfileGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback EmailProfileCreateOperationCompleted;

        private System.Threading.SendOrPostCallback EmailProfileReadOperationCompleted;

        private System.Threading.SendOrPostCallback AuditLogCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuditLogReadOperationCompleted;

        private System.Threading.SendOrPostCallback AuditLogUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuditLogDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuditLogGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuditLogGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaCreateOrUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaFolderCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaFolderReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaFolderUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaFolderDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaFolderGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaFolderGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchemaFolderCreateOrUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConfigurationReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConfigurationSaveOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConfigurationSettingGetOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConfigurationSettingSetOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback NotificationSetupCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback NotificationSetupReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback NotificationSetupUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback NotificationSetupDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback NotificationSetupGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback NotificationSetupGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductSetupCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductSetupReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductSetupUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductSetupDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductSetupGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductSetupGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProductGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ImportCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ImportReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback ImportUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ImportDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback ImportGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback ImportGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback AlertReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback EventReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback NotificationMessageCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback NotificationMessageReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback NotificationMessageUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback NotificationMessageDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback AttachmentCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeadCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeadReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeadUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeadDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeadGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback PayloadExecuteOperationCompleted;
        
        private System.Threading.SendOrPostCallback CalendarLegendCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback CalendarLegendReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback CalendarLegendUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback CalendarLegendDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback CalendarLegendGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCurrentUserViewOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetCurrentUserViewOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateOperationCompleted;
        
        private System.Threading.SendOrPostCallback TokenValidOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSystemInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSessionInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetVersionInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckCompatibilityOperationCompleted;
        
        private System.Threading.SendOrPostCallback DatabaseTemplateImportOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateOperationCompleted;
        
        private System.Threading.SendOrPostCallback FieldOptionsCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback FieldOptionsReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback FieldOptionsUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback FieldOptionsDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback AbEntryCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback AbEntryReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback AbEntryUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback AbEntryDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback AbEntryGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback AbEntryGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddressCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddressReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddressUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddressDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddressGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddressGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback NoteCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback NoteReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback NoteUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback NoteDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback NoteGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback NoteGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback NoteCopyOperationCompleted;
        
        private System.Threading.SendOrPostCallback DocumentCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback DocumentReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback DocumentDownloadOperationCompleted;
        
        private System.Threading.SendOrPostCallback DocumentUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback DocumentDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback DocumentGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback DocumentGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback UploadFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback DocumentCopyOperationCompleted;
        
        private System.Threading.SendOrPostCallback OpportunityCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback OpportunityReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback OpportunityUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback OpportunityDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback OpportunityGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback OpportunityGetFieldOptionsOperationCompleted;

        private System.Threading.SendOrPostCallback CaseCreateOperationCompleted;

        private System.Threading.SendOrPostCallback CaseReadOperationCompleted;

        private System.Threading.SendOrPostCallback CaseUpdateOperationCompleted;

        private System.Threading.SendOrPostCallback CaseDeleteOperationCompleted;

        private System.Threading.SendOrPostCallback CaseGetFieldInfoOperationCompleted;

        private System.Threading.SendOrPostCallback CaseGetFieldOptionsOperationCompleted;

        private System.Threading.SendOrPostCallback AppointmentCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback AppointmentReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback AppointmentUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback AppointmentDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback AppointmentGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback AppointmentGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback FreeTimeReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback FreeTimeGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback FreeTimeGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback TaskCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback TaskReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback TaskUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback TaskDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback TaskGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback TaskGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomGetFieldOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomChildCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomChildReadOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomChildUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomChildDeleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomChildGetFieldInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomChildGetFieldOptionsOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public Data() {
            this.Url = global::BrivoRia.Properties.Settings.Default.BrivoRia_com_garnefen_www_Data;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if (((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event EmailProfileUpdateCompletedEventHandler EmailProfileUpdateCompleted;
        
        public event EmailProfileDeleteCompletedEventHandler EmailProfileDeleteCompleted;
        
        public event EmailProfileGetFieldInfoCompletedEventHandler EmailProfileGetFieldInfoCompleted;
        
        public event EmailProfileGetFieldOptionsCompletedEventHandler EmailProfileGetFieldOptionsCompleted;

        public event AuditLogCreateCompletedEventHandler AuditLogCreateCompleted;
        
        public event AuditLogReadCompletedEventHandler AuditLogReadCompleted;

    }
}
