namespace QuaneTec.Client.QuaneTec.ServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="QuaneTec.ServiceReference.IData")]
    public interface IData {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/EmailProfileGetFieldOptions", ReplyAction="http://tempuri.org/IData/EmailProfileGetFieldOptionsResponse")]
        System.IO.Stream EmailProfileGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AuditLogCreate", ReplyAction="http://tempuri.org/IData/AuditLogCreateResponse")]
        System.IO.Stream AuditLogCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AuditLogRead", ReplyAction="http://tempuri.org/IData/AuditLogReadResponse")]
        System.IO.Stream AuditLogRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AuditLogUpdate", ReplyAction="http://tempuri.org/IData/AuditLogUpdateResponse")]
        System.IO.Stream AuditLogUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AuditLogDelete", ReplyAction="http://tempuri.org/IData/AuditLogDeleteResponse")]
        System.IO.Stream AuditLogDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AuditLogGetFieldInfo", ReplyAction="http://tempuri.org/IData/AuditLogGetFieldInfoResponse")]
        System.IO.Stream AuditLogGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AuditLogGetFieldOptions", ReplyAction="http://tempuri.org/IData/AuditLogGetFieldOptionsResponse")]
        System.IO.Stream AuditLogGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaCreate", ReplyAction="http://tempuri.org/IData/SchemaCreateResponse")]
        System.IO.Stream SchemaCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaRead", ReplyAction="http://tempuri.org/IData/SchemaReadResponse")]
        System.IO.Stream SchemaRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaUpdate", ReplyAction="http://tempuri.org/IData/SchemaUpdateResponse")]
        System.IO.Stream SchemaUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaDelete", ReplyAction="http://tempuri.org/IData/SchemaDeleteResponse")]
        System.IO.Stream SchemaDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaGetFieldInfo", ReplyAction="http://tempuri.org/IData/SchemaGetFieldInfoResponse")]
        System.IO.Stream SchemaGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaGetFieldOptions", ReplyAction="http://tempuri.org/IData/SchemaGetFieldOptionsResponse")]
        System.IO.Stream SchemaGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaCreateOrUpdate", ReplyAction="http://tempuri.org/IData/SchemaCreateOrUpdateResponse")]
        System.IO.Stream SchemaCreateOrUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaFolderCreate", ReplyAction="http://tempuri.org/IData/SchemaFolderCreateResponse")]
        System.IO.Stream SchemaFolderCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaFolderRead", ReplyAction="http://tempuri.org/IData/SchemaFolderReadResponse")]
        System.IO.Stream SchemaFolderRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaFolderUpdate", ReplyAction="http://tempuri.org/IData/SchemaFolderUpdateResponse")]
        System.IO.Stream SchemaFolderUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaFolderDelete", ReplyAction="http://tempuri.org/IData/SchemaFolderDeleteResponse")]
        System.IO.Stream SchemaFolderDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaFolderGetFieldInfo", ReplyAction="http://tempuri.org/IData/SchemaFolderGetFieldInfoResponse")]
        System.IO.Stream SchemaFolderGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaFolderGetFieldOptions", ReplyAction="http://tempuri.org/IData/SchemaFolderGetFieldOptionsResponse")]
        System.IO.Stream SchemaFolderGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/SchemaFolderCreateOrUpdate", ReplyAction="http://tempuri.org/IData/SchemaFolderCreateOrUpdateResponse")]
        System.IO.Stream SchemaFolderCreateOrUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ConfigurationRead", ReplyAction="http://tempuri.org/IData/ConfigurationReadResponse")]
        System.IO.Stream ConfigurationRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ConfigurationSave", ReplyAction="http://tempuri.org/IData/ConfigurationSaveResponse")]
        System.IO.Stream ConfigurationSave(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/UserCreate", ReplyAction="http://tempuri.org/IData/UserCreateResponse")]
        System.IO.Stream UserCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/UserRead", ReplyAction="http://tempuri.org/IData/UserReadResponse")]
        System.IO.Stream UserRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/UserUpdate", ReplyAction="http://tempuri.org/IData/UserUpdateResponse")]
        System.IO.Stream UserUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/UserDelete", ReplyAction="http://tempuri.org/IData/UserDeleteResponse")]
        System.IO.Stream UserDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/UserGetFieldInfo", ReplyAction="http://tempuri.org/IData/UserGetFieldInfoResponse")]
        System.IO.Stream UserGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/UserGetFieldOptions", ReplyAction="http://tempuri.org/IData/UserGetFieldOptionsResponse")]
        System.IO.Stream UserGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NotificationSetupCreate", ReplyAction="http://tempuri.org/IData/NotificationSetupCreateResponse")]
        System.IO.Stream NotificationSetupCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NotificationSetupRead", ReplyAction="http://tempuri.org/IData/NotificationSetupReadResponse")]
        System.IO.Stream NotificationSetupRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NotificationSetupUpdate", ReplyAction="http://tempuri.org/IData/NotificationSetupUpdateResponse")]
        System.IO.Stream NotificationSetupUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NotificationSetupDelete", ReplyAction="http://tempuri.org/IData/NotificationSetupDeleteResponse")]
        System.IO.Stream NotificationSetupDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NotificationSetupGetFieldInfo", ReplyAction="http://tempuri.org/IData/NotificationSetupGetFieldInfoResponse")]
        System.IO.Stream NotificationSetupGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NotificationSetupGetFieldOptions", ReplyAction="http://tempuri.org/IData/NotificationSetupGetFieldOptionsResponse")]
        System.IO.Stream NotificationSetupGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductSetupCreate", ReplyAction="http://tempuri.org/IData/ProductSetupCreateResponse")]
        System.IO.Stream ProductSetupCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductSetupRead", ReplyAction="http://tempuri.org/IData/ProductSetupReadResponse")]
        System.IO.Stream ProductSetupRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductSetupUpdate", ReplyAction="http://tempuri.org/IData/ProductSetupUpdateResponse")]
        System.IO.Stream ProductSetupUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductSetupDelete", ReplyAction="http://tempuri.org/IData/ProductSetupDeleteResponse")]
        System.IO.Stream ProductSetupDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductSetupGetFieldInfo", ReplyAction="http://tempuri.org/IData/ProductSetupGetFieldInfoResponse")]
        System.IO.Stream ProductSetupGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductSetupGetFieldOptions", ReplyAction="http://tempuri.org/IData/ProductSetupGetFieldOptionsResponse")]
        System.IO.Stream ProductSetupGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductCreate", ReplyAction="http://tempuri.org/IData/ProductCreateResponse")]
        System.IO.Stream ProductCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductRead", ReplyAction="http://tempuri.org/IData/ProductReadResponse")]
        System.IO.Stream ProductRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductUpdate", ReplyAction="http://tempuri.org/IData/ProductUpdateResponse")]
        System.IO.Stream ProductUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductDelete", ReplyAction="http://tempuri.org/IData/ProductDeleteResponse")]
        System.IO.Stream ProductDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductGetFieldInfo", ReplyAction="http://tempuri.org/IData/ProductGetFieldInfoResponse")]
        System.IO.Stream ProductGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ProductGetFieldOptions", ReplyAction="http://tempuri.org/IData/ProductGetFieldOptionsResponse")]
        System.IO.Stream ProductGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ImportCreate", ReplyAction="http://tempuri.org/IData/ImportCreateResponse")]
        System.IO.Stream ImportCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ImportRead", ReplyAction="http://tempuri.org/IData/ImportReadResponse")]
        System.IO.Stream ImportRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ImportUpdate", ReplyAction="http://tempuri.org/IData/ImportUpdateResponse")]
        System.IO.Stream ImportUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ImportDelete", ReplyAction="http://tempuri.org/IData/ImportDeleteResponse")]
        System.IO.Stream ImportDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ImportGetFieldInfo", ReplyAction="http://tempuri.org/IData/ImportGetFieldInfoResponse")]
        System.IO.Stream ImportGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/ImportGetFieldOptions", ReplyAction="http://tempuri.org/IData/ImportGetFieldOptionsResponse")]
        System.IO.Stream ImportGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AlertRead", ReplyAction="http://tempuri.org/IData/AlertReadResponse")]
        System.IO.Stream AlertRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/EventRead", ReplyAction="http://tempuri.org/IData/EventReadResponse")]
        System.IO.Stream EventRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NotificationMessageCreate", ReplyAction="http://tempuri.org/IData/NotificationMessageCreateResponse")]
        System.IO.Stream NotificationMessageCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NotificationMessageRead", ReplyAction="http://tempuri.org/IData/NotificationMessageReadResponse")]
        System.IO.Stream NotificationMessageRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NotificationMessageUpdate", ReplyAction="http://tempuri.org/IData/NotificationMessageUpdateResponse")]
        System.IO.Stream NotificationMessageUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NotificationMessageDelete", ReplyAction="http://tempuri.org/IData/NotificationMessageDeleteResponse")]
        System.IO.Stream NotificationMessageDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AttachmentCreate", ReplyAction="http://tempuri.org/IData/AttachmentCreateResponse")]
        System.IO.Stream AttachmentCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/LeadCreate", ReplyAction="http://tempuri.org/IData/LeadCreateResponse")]
        System.IO.Stream LeadCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/LeadRead", ReplyAction="http://tempuri.org/IData/LeadReadResponse")]
        System.IO.Stream LeadRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/LeadUpdate", ReplyAction="http://tempuri.org/IData/LeadUpdateResponse")]
        System.IO.Stream LeadUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/LeadDelete", ReplyAction="http://tempuri.org/IData/LeadDeleteResponse")]
        System.IO.Stream LeadDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/LeadGetFieldOptions", ReplyAction="http://tempuri.org/IData/LeadGetFieldOptionsResponse")]
        System.IO.Stream LeadGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/Authenticate", ReplyAction="http://tempuri.org/IData/AuthenticateResponse")]
        System.IO.Stream Authenticate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/TokenValid", ReplyAction="http://tempuri.org/IData/TokenValidResponse")]
        System.IO.Stream TokenValid(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/GetSystemInfo", ReplyAction="http://tempuri.org/IData/GetSystemInfoResponse")]
        System.IO.Stream GetSystemInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/GetSessionInfo", ReplyAction="http://tempuri.org/IData/GetSessionInfoResponse")]
        System.IO.Stream GetSessionInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/GetVersionInfo", ReplyAction="http://tempuri.org/IData/GetVersionInfoResponse")]
        System.IO.Stream GetVersionInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CheckCompatibility", ReplyAction="http://tempuri.org/IData/CheckCompatibilityResponse")]
        int CheckCompatibility(out string xmlResult, string xmlManifest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/DatabaseTemplateImport", ReplyAction="http://tempuri.org/IData/DatabaseTemplateImportResponse")]
        QuaneTec.Client.QuaneTec.ServiceReference.ImportResults DatabaseTemplateImport(string token, string[] ImportFileNames, byte[][] ImportFilesData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/Create", ReplyAction="http://tempuri.org/IData/CreateResponse")]
        System.IO.Stream Create(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/Read", ReplyAction="http://tempuri.org/IData/ReadResponse")]
        System.IO.Stream Read(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/Update", ReplyAction="http://tempuri.org/IData/UpdateResponse")]
        System.IO.Stream Update(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/Delete", ReplyAction="http://tempuri.org/IData/DeleteResponse")]
        System.IO.Stream Delete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/FieldOptionsCreate", ReplyAction="http://tempuri.org/IData/FieldOptionsCreateResponse")]
        System.IO.Stream FieldOptionsCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/FieldOptionsRead", ReplyAction="http://tempuri.org/IData/FieldOptionsReadResponse")]
        System.IO.Stream FieldOptionsRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/FieldOptionsUpdate", ReplyAction="http://tempuri.org/IData/FieldOptionsUpdateResponse")]
        System.IO.Stream FieldOptionsUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/FieldOptionsDelete", ReplyAction="http://tempuri.org/IData/FieldOptionsDeleteResponse")]
        System.IO.Stream FieldOptionsDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AbEntryCreate", ReplyAction="http://tempuri.org/IData/AbEntryCreateResponse")]
        System.IO.Stream AbEntryCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AbEntryRead", ReplyAction="http://tempuri.org/IData/AbEntryReadResponse")]
        System.IO.Stream AbEntryRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AbEntryUpdate", ReplyAction="http://tempuri.org/IData/AbEntryUpdateResponse")]
        System.IO.Stream AbEntryUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AbEntryDelete", ReplyAction="http://tempuri.org/IData/AbEntryDeleteResponse")]
        System.IO.Stream AbEntryDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AbEntryGetFieldInfo", ReplyAction="http://tempuri.org/IData/AbEntryGetFieldInfoResponse")]
        System.IO.Stream AbEntryGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AbEntryGetFieldOptions", ReplyAction="http://tempuri.org/IData/AbEntryGetFieldOptionsResponse")]
        System.IO.Stream AbEntryGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AddressCreate", ReplyAction="http://tempuri.org/IData/AddressCreateResponse")]
        System.IO.Stream AddressCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AddressRead", ReplyAction="http://tempuri.org/IData/AddressReadResponse")]
        System.IO.Stream AddressRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AddressUpdate", ReplyAction="http://tempuri.org/IData/AddressUpdateResponse")]
        System.IO.Stream AddressUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AddressDelete", ReplyAction="http://tempuri.org/IData/AddressDeleteResponse")]
        System.IO.Stream AddressDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AddressGetFieldInfo", ReplyAction="http://tempuri.org/IData/AddressGetFieldInfoResponse")]
        System.IO.Stream AddressGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AddressGetFieldOptions", ReplyAction="http://tempuri.org/IData/AddressGetFieldOptionsResponse")]
        System.IO.Stream AddressGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NoteCreate", ReplyAction="http://tempuri.org/IData/NoteCreateResponse")]
        System.IO.Stream NoteCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NoteRead", ReplyAction="http://tempuri.org/IData/NoteReadResponse")]
        System.IO.Stream NoteRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NoteUpdate", ReplyAction="http://tempuri.org/IData/NoteUpdateResponse")]
        System.IO.Stream NoteUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NoteDelete", ReplyAction="http://tempuri.org/IData/NoteDeleteResponse")]
        System.IO.Stream NoteDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NoteGetFieldInfo", ReplyAction="http://tempuri.org/IData/NoteGetFieldInfoResponse")]
        System.IO.Stream NoteGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/NoteGetFieldOptions", ReplyAction="http://tempuri.org/IData/NoteGetFieldOptionsResponse")]
        System.IO.Stream NoteGetFieldOptions(System.IO.Stream request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/DocumentCreate", ReplyAction="http://tempuri.org/IData/DocumentCreateResponse")]
        System.IO.Stream DocumentCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/DocumentRead", ReplyAction="http://tempuri.org/IData/DocumentReadResponse")]
        System.IO.Stream DocumentRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/DocumentDownload", ReplyAction="http://tempuri.org/IData/DocumentDownloadResponse")]
        System.IO.Stream DocumentDownload(string key);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/DocumentUpdate", ReplyAction="http://tempuri.org/IData/DocumentUpdateResponse")]
        System.IO.Stream DocumentUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/DocumentDelete", ReplyAction="http://tempuri.org/IData/DocumentDeleteResponse")]
        System.IO.Stream DocumentDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/DocumentGetFieldInfo", ReplyAction="http://tempuri.org/IData/DocumentGetFieldInfoResponse")]
        System.IO.Stream DocumentGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/DocumentGetFieldOptions", ReplyAction="http://tempuri.org/IData/DocumentGetFieldOptionsResponse")]
        System.IO.Stream DocumentGetFieldOptions(System.IO.Stream request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/UploadFile", ReplyAction="http://tempuri.org/IData/UploadFileResponse")]
        bool UploadFile(string token, string key, string fileName, System.IO.MemoryStream fileContents);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/OpportunityCreate", ReplyAction="http://tempuri.org/IData/OpportunityCreateResponse")]
        System.IO.Stream OpportunityCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/OpportunityRead", ReplyAction="http://tempuri.org/IData/OpportunityReadResponse")]
        System.IO.Stream OpportunityRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/OpportunityUpdate", ReplyAction="http://tempuri.org/IData/OpportunityUpdateResponse")]
        System.IO.Stream OpportunityUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/OpportunityDelete", ReplyAction="http://tempuri.org/IData/OpportunityDeleteResponse")]
        System.IO.Stream OpportunityDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/OpportunityGetFieldInfo", ReplyAction="http://tempuri.org/IData/OpportunityGetFieldInfoResponse")]
        System.IO.Stream OpportunityGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/OpportunityGetFieldOptions", ReplyAction="http://tempuri.org/IData/OpportunityGetFieldOptionsResponse")]
        System.IO.Stream OpportunityGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CaseCreate", ReplyAction="http://tempuri.org/IData/CaseCreateResponse")]
        System.IO.Stream CaseCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CaseRead", ReplyAction="http://tempuri.org/IData/CaseReadResponse")]
        System.IO.Stream CaseRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CaseUpdate", ReplyAction="http://tempuri.org/IData/CaseUpdateResponse")]
        System.IO.Stream CaseUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CaseDelete", ReplyAction="http://tempuri.org/IData/CaseDeleteResponse")]
        System.IO.Stream CaseDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CaseGetFieldInfo", ReplyAction="http://tempuri.org/IData/CaseGetFieldInfoResponse")]
        System.IO.Stream CaseGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CaseGetFieldOptions", ReplyAction="http://tempuri.org/IData/CaseGetFieldOptionsResponse")]
        System.IO.Stream CaseGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AppointmentCreate", ReplyAction="http://tempuri.org/IData/AppointmentCreateResponse")]
        System.IO.Stream AppointmentCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AppointmentRead", ReplyAction="http://tempuri.org/IData/AppointmentReadResponse")]
        System.IO.Stream AppointmentRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AppointmentUpdate", ReplyAction="http://tempuri.org/IData/AppointmentUpdateResponse")]
        System.IO.Stream AppointmentUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AppointmentDelete", ReplyAction="http://tempuri.org/IData/AppointmentDeleteResponse")]
        System.IO.Stream AppointmentDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AppointmentGetFieldInfo", ReplyAction="http://tempuri.org/IData/AppointmentGetFieldInfoResponse")]
        System.IO.Stream AppointmentGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/AppointmentGetFieldOptions", ReplyAction="http://tempuri.org/IData/AppointmentGetFieldOptionsResponse")]
        System.IO.Stream AppointmentGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/FreeTimeRead", ReplyAction="http://tempuri.org/IData/FreeTimeReadResponse")]
        System.IO.Stream FreeTimeRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/FreeTimeGetFieldInfo", ReplyAction="http://tempuri.org/IData/FreeTimeGetFieldInfoResponse")]
        System.IO.Stream FreeTimeGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/FreeTimeGetFieldOptions", ReplyAction="http://tempuri.org/IData/FreeTimeGetFieldOptionsResponse")]
        System.IO.Stream FreeTimeGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/TaskCreate", ReplyAction="http://tempuri.org/IData/TaskCreateResponse")]
        System.IO.Stream TaskCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/TaskRead", ReplyAction="http://tempuri.org/IData/TaskReadResponse")]
        System.IO.Stream TaskRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/TaskUpdate", ReplyAction="http://tempuri.org/IData/TaskUpdateResponse")]
        System.IO.Stream TaskUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/TaskDelete", ReplyAction="http://tempuri.org/IData/TaskDeleteResponse")]
        System.IO.Stream TaskDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/TaskGetFieldInfo", ReplyAction="http://tempuri.org/IData/TaskGetFieldInfoResponse")]
        System.IO.Stream TaskGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/TaskGetFieldOptions", ReplyAction="http://tempuri.org/IData/TaskGetFieldOptionsResponse")]
        System.IO.Stream TaskGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomCreate", ReplyAction="http://tempuri.org/IData/CustomCreateResponse")]
        System.IO.Stream CustomCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomRead", ReplyAction="http://tempuri.org/IData/CustomReadResponse")]
        System.IO.Stream CustomRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomUpdate", ReplyAction="http://tempuri.org/IData/CustomUpdateResponse")]
        System.IO.Stream CustomUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomDelete", ReplyAction="http://tempuri.org/IData/CustomDeleteResponse")]
        System.IO.Stream CustomDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomGetFieldInfo", ReplyAction="http://tempuri.org/IData/CustomGetFieldInfoResponse")]
        System.IO.Stream CustomGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomGetFieldOptions", ReplyAction="http://tempuri.org/IData/CustomGetFieldOptionsResponse")]
        System.IO.Stream CustomGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomChildCreate", ReplyAction="http://tempuri.org/IData/CustomChildCreateResponse")]
        System.IO.Stream CustomChildCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomChildRead", ReplyAction="http://tempuri.org/IData/CustomChildReadResponse")]
        System.IO.Stream CustomChildRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomChildUpdate", ReplyAction="http://tempuri.org/IData/CustomChildUpdateResponse")]
        System.IO.Stream CustomChildUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomChildDelete", ReplyAction="http://tempuri.org/IData/CustomChildDeleteResponse")]
        System.IO.Stream CustomChildDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomChildGetFieldInfo", ReplyAction="http://tempuri.org/IData/CustomChildGetFieldInfoResponse")]
        System.IO.Stream CustomChildGetFieldInfo(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/CustomChildGetFieldOptions", ReplyAction="http://tempuri.org/IData/CustomChildGetFieldOptionsResponse")]
        System.IO.Stream CustomChildGetFieldOptions(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/EmailProfileCreate", ReplyAction="http://tempuri.org/IData/EmailProfileCreateResponse")]
        System.IO.Stream EmailProfileCreate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/EmailProfileRead", ReplyAction="http://tempuri.org/IData/EmailProfileReadResponse")]
        System.IO.Stream EmailProfileRead(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/EmailProfileUpdate", ReplyAction="http://tempuri.org/IData/EmailProfileUpdateResponse")]
        System.IO.Stream EmailProfileUpdate(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/EmailProfileDelete", ReplyAction="http://tempuri.org/IData/EmailProfileDeleteResponse")]
        System.IO.Stream EmailProfileDelete(System.IO.Stream request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IData/EmailProfileGetFieldInfo", ReplyAction="http://tempuri.org/IData/EmailProfileGetFieldInfoResponse")]
        System.IO.Stream EmailProfileGetFieldInfo(System.IO.Stream request);
    }
}
