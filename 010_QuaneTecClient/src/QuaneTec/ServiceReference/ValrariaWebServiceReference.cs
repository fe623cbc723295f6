using QuaneTec.Client;

namespace QuaneTec.Client.QuaneTec.ServiceReference {
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="QuaneTec.ServiceReference.IData")]
public interface IData
{				
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/EmailProfile/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/EmailProfile/GetFieldOptionsResponse")]
	System.IO.Stream EmailProfileGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AuditLog/Create", ReplyAction="http://Valraria.Data.Web/AuditLog/CreateResponse")]
	System.IO.Stream AuditLogCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AuditLog/Read", ReplyAction="http://Valraria.Data.Web/AuditLog/ReadResponse")]
	System.IO.Stream AuditLogRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AuditLog/Update", ReplyAction="http://Valraria.Data.Web/AuditLog/UpdateResponse")]
	System.IO.Stream AuditLogUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AuditLog/Delete", ReplyAction="http://Valraria.Data.Web/AuditLog/DeleteResponse")]
	System.IO.Stream AuditLogDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AuditLog/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/AuditLog/GetFieldInfoResponse")]
	System.IO.Stream AuditLogGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AuditLog/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/AuditLog/GetFieldOptionsResponse")]
	System.IO.Stream AuditLogGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Schema/Create", ReplyAction="http://Valraria.Data.Web/Schema/CreateResponse")]
	System.IO.Stream SchemaCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Schema/Read", ReplyAction="http://Valraria.Data.Web/Schema/ReadResponse")]
	System.IO.Stream SchemaRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Schema/Update", ReplyAction="http://Valraria.Data.Web/Schema/UpdateResponse")]
	System.IO.Stream SchemaUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Schema/Delete", ReplyAction="http://Valraria.Data.Web/Schema/DeleteResponse")]
	System.IO.Stream SchemaDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Schema/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/Schema/GetFieldInfoResponse")]
	System.IO.Stream SchemaGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Schema/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Schema/GetFieldOptionsResponse")]
	System.IO.Stream SchemaGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Schema/CreateOrUpdate", ReplyAction="http://Valraria.Data.Web/Schema/CreateOrUpdateResponse")]
	System.IO.Stream SchemaCreateOrUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/SchemaFolder/Create", ReplyAction="http://Valraria.Data.Web/SchemaFolder/CreateResponse")]
	System.IO.Stream SchemaFolderCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/SchemaFolder/Read", ReplyAction="http://Valraria.Data.Web/SchemaFolder/ReadResponse")]
	System.IO.Stream SchemaFolderRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/SchemaFolder/Update", ReplyAction="http://Valraria.Data.Web/SchemaFolder/UpdateResponse")]
	System.IO.Stream SchemaFolderUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/SchemaFolder/Delete", ReplyAction="http://Valraria.Data.Web/SchemaFolder/DeleteResponse")]
	System.IO.Stream SchemaFolderDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/SchemaFolder/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/SchemaFolder/GetFieldInfoResponse")]
	System.IO.Stream SchemaFolderGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/SchemaFolder/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/SchemaFolder/GetFieldOptionsResponse")]
	System.IO.Stream SchemaFolderGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/SchemaFolder/CreateOrUpdate", ReplyAction="http://Valraria.Data.Web/SchemaFolder/CreateOrUpdateResponse")]
	System.IO.Stream SchemaFolderCreateOrUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Configuration/Read", ReplyAction="http://Valraria.Data.Web/Configuration/ReadResponse")]
	System.IO.Stream ConfigurationRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Configuration/Save", ReplyAction="http://Valraria.Data.Web/Configuration/SaveResponse")]
	System.IO.Stream ConfigurationSave(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/User/Create", ReplyAction="http://Valraria.Data.Web/User/CreateResponse")]
	System.IO.Stream UserCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/User/Read", ReplyAction="http://Valraria.Data.Web/User/ReadResponse")]
	System.IO.Stream UserRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/User/Update", ReplyAction="http://Valraria.Data.Web/User/UpdateResponse")]
	System.IO.Stream UserUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/User/Delete", ReplyAction="http://Valraria.Data.Web/User/DeleteResponse")]
	System.IO.Stream UserDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/User/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/User/GetFieldInfoResponse")]
	System.IO.Stream UserGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/User/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/User/GetFieldOptionsResponse")]
	System.IO.Stream UserGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/NotificationSetup/Create", ReplyAction="http://Valraria.Data.Web/NotificationSetup/CreateResponse")]
	System.IO.Stream NotificationSetupCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/NotificationSetup/Read", ReplyAction="http://Valraria.Data.Web/NotificationSetup/ReadResponse")]
	System.IO.Stream NotificationSetupRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/NotificationSetup/Update", ReplyAction="http://Valraria.Data.Web/NotificationSetup/UpdateResponse")]
	System.IO.Stream NotificationSetupUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/NotificationSetup/Delete", ReplyAction="http://Valraria.Data.Web/NotificationSetup/DeleteResponse")]
	System.IO.Stream NotificationSetupDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/NotificationSetup/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/NotificationSetup/GetFieldInfoResponse")]
	System.IO.Stream NotificationSetupGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/NotificationSetup/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/NotificationSetup/GetFieldOptionsResponse")]
	System.IO.Stream NotificationSetupGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/ProductSetup/Create", ReplyAction="http://Valraria.Data.Web/ProductSetup/CreateResponse")]
	System.IO.Stream ProductSetupCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/ProductSetup/Read", ReplyAction="http://Valraria.Data.Web/ProductSetup/ReadResponse")]
	System.IO.Stream ProductSetupRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/ProductSetup/Update", ReplyAction="http://Valraria.Data.Web/ProductSetup/UpdateResponse")]
	System.IO.Stream ProductSetupUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/ProductSetup/Delete", ReplyAction="http://Valraria.Data.Web/ProductSetup/DeleteResponse")]
	System.IO.Stream ProductSetupDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/ProductSetup/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/ProductSetup/GetFieldInfoResponse")]
	System.IO.Stream ProductSetupGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/ProductSetup/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/ProductSetup/GetFieldOptionsResponse")]
	System.IO.Stream ProductSetupGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Product/Create", ReplyAction="http://Valraria.Data.Web/Product/CreateResponse")]
	System.IO.Stream ProductCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Product/Read", ReplyAction="http://Valraria.Data.Web/Product/ReadResponse")]
	System.IO.Stream ProductRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Product/Update", ReplyAction="http://Valraria.Data.Web/Product/UpdateResponse")]
	System.IO.Stream ProductUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Product/Delete", ReplyAction="http://Valraria.Data.Web/Product/DeleteResponse")]
	System.IO.Stream ProductDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Product/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/Product/GetFieldInfoResponse")]
	System.IO.Stream ProductGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Product/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Product/GetFieldOptionsResponse")]
	System.IO.Stream ProductGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Import/Create", ReplyAction="http://Valraria.Data.Web/Import/CreateResponse")]
	System.IO.Stream ImportCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Import/Read", ReplyAction="http://Valraria.Data.Web/Import/ReadResponse")]
	System.IO.Stream ImportRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Import/Update", ReplyAction="http://Valraria.Data.Web/Import/UpdateResponse")]
	System.IO.Stream ImportUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Import/Delete", ReplyAction="http://Valraria.Data.Web/Import/DeleteResponse")]
	System.IO.Stream ImportDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Import/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/Import/GetFieldInfoResponse")]
	System.IO.Stream ImportGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Import/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Import/GetFieldOptionsResponse")]
	System.IO.Stream ImportGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Alert/Read", ReplyAction="http://Valraria.Data.Web/Alert/ReadResponse")]
	System.IO.Stream AlertRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Event/Read", ReplyAction="http://Valraria.Data.Web/Event/ReadResponse")]
	System.IO.Stream EventRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/NotificationMessage/Create", ReplyAction="http://Valraria.Data.Web/NotificationMessage/CreateResponse")]
	System.IO.Stream NotificationMessageCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/NotificationMessage/Read", ReplyAction="http://Valraria.Data.Web/NotificationMessage/ReadResponse")]
	System.IO.Stream NotificationMessageRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/NotificationMessage/Update", ReplyAction="http://Valraria.Data.Web/NotificationMessage/UpdateResponse")]
	System.IO.Stream NotificationMessageUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/NotificationMessage/Delete", ReplyAction="http://Valraria.Data.Web/NotificationMessage/DeleteResponse")]
	System.IO.Stream NotificationMessageDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Attachment/Create", ReplyAction="http://Valraria.Data.Web/Attachment/CreateResponse")]
	System.IO.Stream AttachmentCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Lead/Create", ReplyAction="http://Valraria.Data.Web/Lead/CreateResponse")]
	System.IO.Stream LeadCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Lead/Read", ReplyAction="http://Valraria.Data.Web/Lead/ReadResponse")]
	System.IO.Stream LeadRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Lead/Update", ReplyAction="http://Valraria.Data.Web/Lead/UpdateResponse")]
	System.IO.Stream LeadUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Lead/Delete", ReplyAction="http://Valraria.Data.Web/Lead/DeleteResponse")]
	System.IO.Stream LeadDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Lead/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Lead/GetFieldOptionsResponse")]
	System.IO.Stream LeadGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/System/Authenticate", ReplyAction="http://Valraria.Data.Web/System/AuthenticateResponse")]
	System.IO.Stream Authenticate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/System/TokenValid", ReplyAction="http://Valraria.Data.Web/System/TokenValidResponse")]
	System.IO.Stream TokenValid(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/System/GetSystemInfo", ReplyAction="http://Valraria.Data.Web/System/GetSystemInfoResponse")]
	System.IO.Stream GetSystemInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/System/GetSessionInfo", ReplyAction="http://Valraria.Data.Web/System/GetSessionInfoResponse")]
	System.IO.Stream GetSessionInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/System/GetVersionInfo", ReplyAction="http://Valraria.Data.Web/System/GetVersionInfoResponse")]
	System.IO.Stream GetVersionInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/System/CheckCompatibility", ReplyAction="http://Valraria.Data.Web/System/CheckCompatibilityResponse")]
	int CheckCompatibility(out string xmlResult, string xmlManifest);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Database/TemplateImport", ReplyAction="http://Valraria.Data.Web/Database/TemplateImportResponse")]
	global::QuaneTec.Client.QuaneTec.ServiceReference.ImportResults DatabaseTemplateImport(string token, string[] ImportFileNames, byte[][] ImportFilesData);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://QuaneTec/Create", ReplyAction="http://QuaneTec/CreateResponse")]
	System.IO.Stream Create(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://QuaneTec/Read", ReplyAction="http://QuaneTec/ReadResponse")]
	System.IO.Stream Read(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://QuaneTec/Update", ReplyAction="http://QuaneTec/UpdateResponse")]
	System.IO.Stream Update(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://QuaneTec/Delete", ReplyAction="http://QuaneTec/DeleteResponse")]
	System.IO.Stream Delete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://QuaneTec/FieldOptionsCreate", ReplyAction="http://QuaneTec/FieldOptionsCreateResponse")]
	System.IO.Stream FieldOptionsCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://QuaneTec/FieldOptionsRead", ReplyAction="http://QuaneTec/FieldOptionsReadResponse")]
	System.IO.Stream FieldOptionsRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://QuaneTec/FieldOptionsUpdate", ReplyAction="http://QuaneTec/FieldOptionsUpdateResponse")]
	System.IO.Stream FieldOptionsUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://QuaneTec/FieldOptionsDelete", ReplyAction="http://QuaneTec/FieldOptionsDeleteResponse")]
	System.IO.Stream FieldOptionsDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AbEntry/Create", ReplyAction="http://Valraria.Data.Web/AbEntry/CreateResponse")]
	System.IO.Stream AbEntryCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AbEntry/Read", ReplyAction="http://Valraria.Data.Web/AbEntry/ReadResponse")]
	System.IO.Stream AbEntryRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AbEntry/Update", ReplyAction="http://Valraria.Data.Web/AbEntry/UpdateResponse")]
	System.IO.Stream AbEntryUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AbEntry/Delete", ReplyAction="http://Valraria.Data.Web/AbEntry/DeleteResponse")]
	System.IO.Stream AbEntryDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AbEntry/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/AbEntry/GetFieldInfoResponse")]
	System.IO.Stream AbEntryGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/AbEntry/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/AbEntry/GetFieldOptionsResponse")]
	System.IO.Stream AbEntryGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Address/Create", ReplyAction="http://Valraria.Data.Web/Address/CreateResponse")]
	System.IO.Stream AddressCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Address/Read", ReplyAction="http://Valraria.Data.Web/Address/ReadResponse")]
	System.IO.Stream AddressRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Address/Update", ReplyAction="http://Valraria.Data.Web/Address/UpdateResponse")]
	System.IO.Stream AddressUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Address/Delete", ReplyAction="http://Valraria.Data.Web/Address/DeleteResponse")]
	System.IO.Stream AddressDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Address/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/Address/GetFieldInfoResponse")]
	System.IO.Stream AddressGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Address/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Address/GetFieldOptionsResponse")]
	System.IO.Stream AddressGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Note/Create", ReplyAction="http://Valraria.Data.Web/Note/CreateResponse")]
	System.IO.Stream NoteCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Note/Read", ReplyAction="http://Valraria.Data.Web/Note/ReadResponse")]
	System.IO.Stream NoteRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Note/Update", ReplyAction="http://Valraria.Data.Web/Note/UpdateResponse")]
	System.IO.Stream NoteUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Note/Delete", ReplyAction="http://Valraria.Data.Web/Note/DeleteResponse")]
	System.IO.Stream NoteDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Note/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/Note/GetFieldInfoResponse")]
	System.IO.Stream NoteGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Note/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Note/GetFieldOptionsResponse")]
	System.IO.Stream NoteGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Document/Create", ReplyAction="http://Valraria.Data.Web/Document/CreateResponse")]
	System.IO.Stream DocumentCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Document/Read", ReplyAction="http://Valraria.Data.Web/Document/ReadResponse")]
	System.IO.Stream DocumentRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Document/Download", ReplyAction="http://Valraria.Data.Web/Document/DownloadResponse")]
	System.IO.Stream DocumentDownload(string key);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Document/Update", ReplyAction="http://Valraria.Data.Web/Document/UpdateResponse")]
	System.IO.Stream DocumentUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Document/Delete", ReplyAction="http://Valraria.Data.Web/Document/DeleteResponse")]
	System.IO.Stream DocumentDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Document/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/Document/GetFieldInfoResponse")]
	System.IO.Stream DocumentGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Document/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Document/GetFieldOptionsResponse")]
	System.IO.Stream DocumentGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Document/UploadFile", ReplyAction="http://Valraria.Data.Web/Document/UploadFileResponse")]
	bool UploadFile(string token, string key, string fileName, System.IO.MemoryStream fileContents);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Opportunity/Create", ReplyAction="http://Valraria.Data.Web/Opportunity/CreateResponse")]
	System.IO.Stream OpportunityCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Opportunity/Read", ReplyAction="http://Valraria.Data.Web/Opportunity/ReadResponse")]
	System.IO.Stream OpportunityRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Opportunity/Update", ReplyAction="http://Valraria.Data.Web/Opportunity/UpdateResponse")]
	System.IO.Stream OpportunityUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Opportunity/Delete", ReplyAction="http://Valraria.Data.Web/Opportunity/DeleteResponse")]
	System.IO.Stream OpportunityDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Opportunity/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/Opportunity/GetFieldInfoResponse")]
	System.IO.Stream OpportunityGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Opportunity/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Opportunity/GetFieldOptionsResponse")]
	System.IO.Stream OpportunityGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Case/Create", ReplyAction="http://Valraria.Data.Web/Case/CreateResponse")]
	System.IO.Stream CaseCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Case/Read", ReplyAction="http://Valraria.Data.Web/Case/ReadResponse")]
	System.IO.Stream CaseRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Case/Update", ReplyAction="http://Valraria.Data.Web/Case/UpdateResponse")]
	System.IO.Stream CaseUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Case/Delete", ReplyAction="http://Valraria.Data.Web/Case/DeleteResponse")]
	System.IO.Stream CaseDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Case/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/Case/GetFieldInfoResponse")]
	System.IO.Stream CaseGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Case/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Case/GetFieldOptionsResponse")]
	System.IO.Stream CaseGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Appointment/Create", ReplyAction="http://Valraria.Data.Web/Appointment/CreateResponse")]
	System.IO.Stream AppointmentCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Appointment/Read", ReplyAction="http://Valraria.Data.Web/Appointment/ReadResponse")]
	System.IO.Stream AppointmentRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Appointment/Update", ReplyAction="http://Valraria.Data.Web/Appointment/UpdateResponse")]
	System.IO.Stream AppointmentUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Appointment/Delete", ReplyAction="http://Valraria.Data.Web/Appointment/DeleteResponse")]
	System.IO.Stream AppointmentDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Appointment/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/Appointment/GetFieldInfoResponse")]
	System.IO.Stream AppointmentGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Appointment/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Appointment/GetFieldOptionsResponse")]
	System.IO.Stream AppointmentGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/FreeTime/Read", ReplyAction="http://Valraria.Data.Web/FreeTime/ReadResponse")]
	System.IO.Stream FreeTimeRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/FreeTime/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/FreeTime/GetFieldInfoResponse")]
	System.IO.Stream FreeTimeGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/FreeTime/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/FreeTime/GetFieldOptionsResponse")]
	System.IO.Stream FreeTimeGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Task/Create", ReplyAction="http://Valraria.Data.Web/Task/CreateResponse")]
	System.IO.Stream TaskCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Task/Read", ReplyAction="http://Valraria.Data.Web/Task/ReadResponse")]
	System.IO.Stream TaskRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Task/Update", ReplyAction="http://Valraria.Data.Web/Task/UpdateResponse")]
	System.IO.Stream TaskUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Task/Delete", ReplyAction="http://Valraria.Data.Web/Task/DeleteResponse")]
	System.IO.Stream TaskDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Task/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/Task/GetFieldInfoResponse")]
	System.IO.Stream TaskGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/Task/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/Task/GetFieldOptionsResponse")]
	System.IO.Stream TaskGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomForms/Create", ReplyAction="http://Valraria.Data.Web/CustomForms/CreateResponse")]
	System.IO.Stream CustomCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomForms/Read", ReplyAction="http://Valraria.Data.Web/CustomForms/ReadResponse")]
	System.IO.Stream CustomRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomForms/Update", ReplyAction="http://Valraria.Data.Web/CustomForms/UpdateResponse")]
	System.IO.Stream CustomUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomForms/Delete", ReplyAction="http://Valraria.Data.Web/CustomForms/DeleteResponse")]
	System.IO.Stream CustomDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomForms/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/CustomForms/GetFieldInfoResponse")]
	System.IO.Stream CustomGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomForms/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/CustomForms/GetFieldOptionsResponse")]
	System.IO.Stream CustomGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomChild/Create", ReplyAction="http://Valraria.Data.Web/CustomChild/CreateResponse")]
	System.IO.Stream CustomChildCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomChild/Read", ReplyAction="http://Valraria.Data.Web/CustomChild/ReadResponse")]
	System.IO.Stream CustomChildRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomChild/Update", ReplyAction="http://Valraria.Data.Web/CustomChild/UpdateResponse")]
	System.IO.Stream CustomChildUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomChild/Delete", ReplyAction="http://Valraria.Data.Web/CustomChild/DeleteResponse")]
	System.IO.Stream CustomChildDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomChild/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/CustomChild/GetFieldInfoResponse")]
	System.IO.Stream CustomChildGetFieldInfo(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/CustomChild/GetFieldOptions", ReplyAction="http://Valraria.Data.Web/CustomChild/GetFieldOptionsResponse")]
	System.IO.Stream CustomChildGetFieldOptions(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/EmailProfile/Create", ReplyAction="http://Valraria.Data.Web/EmailProfile/CreateResponse")]
	System.IO.Stream EmailProfileCreate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/EmailProfile/Read", ReplyAction="http://Valraria.Data.Web/EmailProfile/ReadResponse")]
	System.IO.Stream EmailProfileRead(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/EmailProfile/Update", ReplyAction="http://Valraria.Data.Web/EmailProfile/UpdateResponse")]
	System.IO.Stream EmailProfileUpdate(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/EmailProfile/Delete", ReplyAction="http://Valraria.Data.Web/EmailProfile/DeleteResponse")]
	System.IO.Stream EmailProfileDelete(System.IO.Stream request);
	
	[System.ServiceModel.OperationContractAttribute(Action="http://Valraria.Data.Web/EmailProfile/GetFieldInfo", ReplyAction="http://Valraria.Data.Web/EmailProfile/GetFieldInfoResponse")]
	System.IO.Stream EmailProfileGetFieldInfo(System.IO.Stream request);
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class DataClient : System.ServiceModel.ClientBase<IData>, IData {
	
	public DataClient() {
	}
	
	public DataClient(string endpointConfigurationName) : 
			base(endpointConfigurationName) {
	}
	
	public DataClient(string endpointConfigurationName, string remoteAddress) : 
			base(endpointConfigurationName, remoteAddress) {
	}
	
	public DataClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
			base(endpointConfigurationName, remoteAddress) {
	}
	
	public DataClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
			base(binding, remoteAddress) {
	}

	public System.IO.Stream EmailProfileGetFieldOptions(System.IO.Stream request) {
		return base.Channel.EmailProfileGetFieldOptions(request);
	}

	public System.IO.Stream AuditLogCreate(System.IO.Stream request) {
		return base.Channel.AuditLogCreate(request);
	}

	public System.IO.Stream AuditLogRead(System.IO.Stream request) {
		return base.Channel.AuditLogRead(request);
	}
	
	public System.IO.Stream AuditLogUpdate(System.IO.Stream request) {
		return base.Channel.AuditLogUpdate(request);
	}
	
	public System.IO.Stream AuditLogDelete(System.IO.Stream request) {
		return base.Channel.AuditLogDelete(request);
	}
	
	public System.IO.Stream AuditLogGetFieldInfo(System.IO.Stream request) {
		return base.Channel.AuditLogGetFieldInfo(request);
	}
	
	public System.IO.Stream AuditLogGetFieldOptions(System.IO.Stream request) {
		return base.Channel.AuditLogGetFieldOptions(request);
	}
	
	public System.IO.Stream SchemaCreate(System.IO.Stream request) {
		return base.Channel.SchemaCreate(request);
	}
	
	public System.IO.Stream SchemaRead(System.IO.Stream request) {
		return base.Channel.SchemaRead(request);
	}
	
	public System.IO.Stream SchemaUpdate(System.IO.Stream request) {
		return base.Channel.SchemaUpdate(request);
	}
	
	public System.IO.Stream SchemaDelete(System.IO.Stream request) {
		return base.Channel.SchemaDelete(request);
	}
	
	public System.IO.Stream SchemaGetFieldInfo(System.IO.Stream request) {
		return base.Channel.SchemaGetFieldInfo(request);
	}
	
	public System.IO.Stream SchemaGetFieldOptions(System.IO.Stream request) {
		return base.Channel.SchemaGetFieldOptions(request);
	}
	
	public System.IO.Stream SchemaCreateOrUpdate(System.IO.Stream request) {
		return base.Channel.SchemaCreateOrUpdate(request);
	}
	
	public System.IO.Stream SchemaFolderCreate(System.IO.Stream request) {
		return base.Channel.SchemaFolderCreate(request);
	}
	
	public System.IO.Stream SchemaFolderRead(System.IO.Stream request) {
		return base.Channel.SchemaFolderRead(request);
	}
	
	public System.IO.Stream SchemaFolderUpdate(System.IO.Stream request) {
		return base.Channel.SchemaFolderUpdate(request);
	}
	
	public System.IO.Stream SchemaFolderDelete(System.IO.Stream request) {
		return base.Channel.SchemaFolderDelete(request);
	}
	
	public System.IO.Stream SchemaFolderGetFieldInfo(System.IO.Stream request) {
		return base.Channel.SchemaFolderGetFieldInfo(request);
	}
	
	public System.IO.Stream SchemaFolderGetFieldOptions(System.IO.Stream request) {
		return base.Channel.SchemaFolderGetFieldOptions(request);
	}
	
	public System.IO.Stream SchemaFolderCreateOrUpdate(System.IO.Stream request) {
		return base.Channel.SchemaFolderCreateOrUpdate(request);
	}

	public System.IO.Stream ConfigurationRead(System.IO.Stream request) {
		return base.Channel.ConfigurationRead(request);
	}
	
	public System.IO.Stream ConfigurationSave(System.IO.Stream request) {
		return base.Channel.ConfigurationSave(request);
	}
	
	public System.IO.Stream UserCreate(System.IO.Stream request) {
		return base.Channel.UserCreate(request);
	}
	
	public System.IO.Stream UserRead(System.IO.Stream request) {
		return base.Channel.UserRead(request);
	}
	
	public System.IO.Stream UserUpdate(System.IO.Stream request) {
		return base.Channel.UserUpdate(request);
	}
	
	public System.IO.Stream UserDelete(System.IO.Stream request) {
		return base.Channel.UserDelete(request);
	}
	
	public System.IO.Stream UserGetFieldInfo(System.IO.Stream request) {
		return base.Channel.UserGetFieldInfo(request);
	}
	
	public System.IO.Stream UserGetFieldOptions(System.IO.Stream request) {
		return base.Channel.UserGetFieldOptions(request);
	}
	
	public System.IO.Stream NotificationSetupCreate(System.IO.Stream request) {
		return base.Channel.NotificationSetupCreate(request);
	}
	
	public System.IO.Stream NotificationSetupRead(System.IO.Stream request) {
		return base.Channel.NotificationSetupRead(request);
	}
	
	public System.IO.Stream NotificationSetupUpdate(System.IO.Stream request) {
		return base.Channel.NotificationSetupUpdate(request);
	}
	
	public System.IO.Stream NotificationSetupDelete(System.IO.Stream request) {
		return base.Channel.NotificationSetupDelete(request);
	}
	
	public System.IO.Stream NotificationSetupGetFieldInfo(System.IO.Stream request) {
		return base.Channel.NotificationSetupGetFieldInfo(request);
	}
	
	public System.IO.Stream NotificationSetupGetFieldOptions(System.IO.Stream request) {
		return base.Channel.NotificationSetupGetFieldOptions(request);
	}
	
	public System.IO.Stream ProductSetupCreate(System.IO.Stream request) {
		return base.Channel.ProductSetupCreate(request);
	}
	
	public System.IO.Stream ProductSetupRead(System.IO.Stream request) {
		return base.Channel.ProductSetupRead(request);
	}
	
	public System.IO.Stream ProductSetupUpdate(System.IO.Stream request) {
		return base.Channel.ProductSetupUpdate(request);
	}
	
	public System.IO.Stream ProductSetupDelete(System.IO.Stream request) {
		return base.Channel.ProductSetupDelete(request);
	}
	
	public System.IO.Stream ProductSetupGetFieldInfo(System.IO.Stream request) {
		return base.Channel.ProductSetupGetFieldInfo(request);
	}
	
	public System.IO.Stream ProductSetupGetFieldOptions(System.IO.Stream request) {
		return base.Channel.ProductSetupGetFieldOptions(request);
	}
	
	public System.IO.Stream ProductCreate(System.IO.Stream request) {
		return base.Channel.ProductCreate(request);
	}
	
	public System.IO.Stream ProductRead(System.IO.Stream request) {
		return base.Channel.ProductRead(request);
	}
	
	public System.IO.Stream ProductUpdate(System.IO.Stream request) {
		return base.Channel.ProductUpdate(request);
	}
	
	public System.IO.Stream ProductDelete(System.IO.Stream request) {
		return base.Channel.ProductDelete(request);
	}
	
	public System.IO.Stream ProductGetFieldInfo(System.IO.Stream request) {
		return base.Channel.ProductGetFieldInfo(request);
	}
	
	public System.IO.Stream ProductGetFieldOptions(System.IO.Stream request) {
		return base.Channel.ProductGetFieldOptions(request);
	}
	
	public System.IO.Stream ImportCreate(System.IO.Stream request) {
		return base.Channel.ImportCreate(request);
	}
	
	public System.IO.Stream ImportRead(System.IO.Stream request) {
		return base.Channel.ImportRead(request);
	}
	
	public System.IO.Stream ImportUpdate(System.IO.Stream request) {
		return base.Channel.ImportUpdate(request);
	}
	
	public System.IO.Stream ImportDelete(System.IO.Stream request) {
		return base.Channel.ImportDelete(request);
	}
	
	public System.IO.Stream ImportGetFieldInfo(System.IO.Stream request) {
		return base.Channel.ImportGetFieldInfo(request);
	}
	
	public System.IO.Stream ImportGetFieldOptions(System.IO.Stream request) {
		return base.Channel.ImportGetFieldOptions(request);
	}
	
	public System.IO.Stream AlertRead(System.IO.Stream request) {
		return base.Channel.AlertRead(request);
	}
	
	public System.IO.Stream EventRead(System.IO.Stream request) {
		return base.Channel.EventRead(request);
	}
	
	public System.IO.Stream NotificationMessageCreate(System.IO.Stream request) {
		return base.Channel.NotificationMessageCreate(request);
	}
	
	public System.IO.Stream NotificationMessageRead(System.IO.Stream request) {
		return base.Channel.NotificationMessageRead(request);
	}
	
	public System.IO.Stream NotificationMessageUpdate(System.IO.Stream request) {
		return base.Channel.NotificationMessageUpdate(request);
	}
	
	public System.IO.Stream NotificationMessageDelete(System.IO.Stream request) {
		return base.Channel.NotificationMessageDelete(request);
	}
	
	public System.IO.Stream AttachmentCreate(System.IO.Stream request) {
		return base.Channel.AttachmentCreate(request);
	}
	
	public System.IO.Stream LeadCreate(System.IO.Stream request) {
		return base.Channel.LeadCreate(request);
	}
	
	public System.IO.Stream LeadRead(System.IO.Stream request) {
		return base.Channel.LeadRead(request);
	}
	
	public System.IO.Stream LeadUpdate(System.IO.Stream request) {
		return base.Channel.LeadUpdate(request);
	}

	public System.IO.Stream LeadDelete(System.IO.Stream request) {
		return base.Channel.LeadDelete(request);
	}
	
	public System.IO.Stream LeadGetFieldOptions(System.IO.Stream request) {
		return base.Channel.LeadGetFieldOptions(request);
	}
	
	public System.IO.Stream Authenticate(System.IO.Stream request) {
		return base.Channel.Authenticate(request);
	}
	
	public System.IO.Stream TokenValid(System.IO.Stream request) {
		return base.Channel.TokenValid(request);
	}
	
	public System.IO.Stream GetSystemInfo(System.IO.Stream request) {
		return base.Channel.GetSystemInfo(request);
	}
	
	public System.IO.Stream GetSessionInfo(System.IO.Stream request) {
		return base.Channel.GetSessionInfo(request);
	}
	
	public System.IO.Stream GetVersionInfo(System.IO.Stream request) {
		return base.Channel.GetVersionInfo(request);
	}
	
	public int CheckCompatibility(out string xmlResult, string xmlManifest) {
		return base.Channel.CheckCompatibility(out xmlResult, xmlManifest);
	}
	
	public global::QuaneTec.Client.QuaneTec.ServiceReference.ImportResults DatabaseTemplateImport(string token, string[] ImportFileNames, byte[][] ImportFilesData) {
		return base.Channel.DatabaseTemplateImport(token, ImportFileNames, ImportFilesData);
	}
	
	public System.IO.Stream Create(System.IO.Stream request) {
		return base.Channel.Create(request);
	}
	
	public System.IO.Stream Read(System.IO.Stream request) {
		return base.Channel.Read(request);
	}
	
	public System.IO.Stream Update(System.IO.Stream request) {
		return base.Channel.Update(request);
	}
	
	public System.IO.Stream Delete(System.IO.Stream request) {
		return base.Channel.Delete(request);
	}

	public System.IO.Stream FieldOptionsCreate(System.IO.Stream request) {
		return base.Channel.FieldOptionsCreate(request);
	}
	
	public System.IO.Stream FieldOptionsRead(System.IO.Stream request) {
		return base.Channel.FieldOptionsRead(request);
	}
	
	public System.IO.Stream FieldOptionsUpdate(System.IO.Stream request) {
		return base.Channel.FieldOptionsUpdate(request);
	}
	
	public System.IO.Stream FieldOptionsDelete(System.IO.Stream request) {
		return base.Channel.FieldOptionsDelete(request);
	}
	
	public System.IO.Stream AbEntryCreate(System.IO.Stream request) {
		return base.Channel.AbEntryCreate(request);
	}
	
	public System.IO.Stream AbEntryRead(System.IO.Stream request) {
		return base.Channel.AbEntryRead(request);
	}
	
	public System.IO.Stream AbEntryUpdate(System.IO.Stream request) {
		return base.Channel.AbEntryUpdate(request);
	}
	
	public System.IO.Stream AbEntryDelete(System.IO.Stream request) {
		return base.Channel.AbEntryDelete(request);
	}
	
	public System.IO.Stream AbEntryGetFieldInfo(System.IO.Stream request) {
		return base.Channel.AbEntryGetFieldInfo(request);
	}
	
	public System.IO.Stream AbEntryGetFieldOptions(System.IO.Stream request) {
		return base.Channel.AbEntryGetFieldOptions(request);
	}
	
	public System.IO.Stream AddressCreate(System.IO.Stream request) {
		return base.Channel.AddressCreate(request);
	}
	
	public System.IO.Stream AddressRead(System.IO.Stream request) {
		return base.Channel.AddressRead(request);
	}
	
	public System.IO.Stream AddressUpdate(System.IO.Stream request) {
		return base.Channel.AddressUpdate(request);
	}
	
	public System.IO.Stream AddressDelete(System.IO.Stream request) {
		return base.Channel.AddressDelete(request);
	}
	
	public System.IO.Stream AddressGetFieldInfo(System.IO.Stream request) {
		return base.Channel.AddressGetFieldInfo(request);
	}
	
	public System.IO.Stream AddressGetFieldOptions(System.IO.Stream request) {
		return base.Channel.AddressGetFieldOptions(request);
	}
	
	public System.IO.Stream NoteCreate(System.IO.Stream request) {
		return base.Channel.NoteCreate(request);
	}
	
	public System.IO.Stream NoteRead(System.IO.Stream request) {
		return base.Channel.NoteRead(request);
	}
	
	public System.IO.Stream NoteUpdate(System.IO.Stream request) {
		return base.Channel.NoteUpdate(request);
	}
	
	public System.IO.Stream NoteDelete(System.IO.Stream request) {
		return base.Channel.NoteDelete(request);
	}
	
	public System.IO.Stream NoteGetFieldInfo(System.IO.Stream request) {
		return base.Channel.NoteGetFieldInfo(request);
	}
	
	public System.IO.Stream NoteGetFieldOptions(System.IO.Stream request) {
		return base.Channel.NoteGetFieldOptions(request);
	}
	
	public System.IO.Stream DocumentCreate(System.IO.Stream request) {
		return base.Channel.DocumentCreate(request);
	}
	
	public System.IO.Stream DocumentRead(System.IO.Stream request) {
		return base.Channel.DocumentRead(request);
	}
	
	public System.IO.Stream DocumentDownload(string key) {
		return base.Channel.DocumentDownload(key);
	}
	
	public System.IO.Stream DocumentUpdate(System.IO.Stream request) {
		return base.Channel.DocumentUpdate(request);
	}
	
	public System.IO.Stream DocumentDelete(System.IO.Stream request) {
		return base.Channel.DocumentDelete(request);
	}
	
	public System.IO.Stream DocumentGetFieldInfo(System.IO.Stream request) {
		return base.Channel.DocumentGetFieldInfo(request);
	}
	
	public System.IO.Stream DocumentGetFieldOptions(System.IO.Stream request) {
		return base.Channel.DocumentGetFieldOptions(request);
	}
	
	public bool UploadFile(string token, string key, string fileName, System.IO.MemoryStream fileContents) {
		return base.Channel.UploadFile(token, key, fileName, fileContents);
	}
	
	public System.IO.Stream OpportunityCreate(System.IO.Stream request) {
		return base.Channel.OpportunityCreate(request);
	}
	
	public System.IO.Stream OpportunityRead(System.IO.Stream request) {
		return base.Channel.OpportunityRead(request);
	}
	
	public System.IO.Stream OpportunityUpdate(System.IO.Stream request) {
		return base.Channel.OpportunityUpdate(request);
	}
	
	public System.IO.Stream OpportunityDelete(System.IO.Stream request) {
		return base.Channel.OpportunityDelete(request);
	}
	
	public System.IO.Stream OpportunityGetFieldInfo(System.IO.Stream request) {
		return base.Channel.OpportunityGetFieldInfo(request);
	}
	
	public System.IO.Stream OpportunityGetFieldOptions(System.IO.Stream request) {
		return base.Channel.OpportunityGetFieldOptions(request);
	}
	
	public System.IO.Stream CaseCreate(System.IO.Stream request) {
		return base.Channel.CaseCreate(request);
	}
	
	public System.IO.Stream CaseRead(System.IO.Stream request) {
		return base.Channel.CaseRead(request);
	}
	
	public System.IO.Stream CaseUpdate(System.IO.Stream request) {
		return base.Channel.CaseUpdate(request);
	}
	
	public System.IO.Stream CaseDelete(System.IO.Stream request) {
		return base.Channel.CaseDelete(request);
	}
	
	public System.IO.Stream CaseGetFieldInfo(System.IO.Stream request) {
		return base.Channel.CaseGetFieldInfo(request);
	}
	
	public System.IO.Stream CaseGetFieldOptions(System.IO.Stream request) {
		return base.Channel.CaseGetFieldOptions(request);
	}
	
	public System.IO.Stream AppointmentCreate(System.IO.Stream request) {
		return base.Channel.AppointmentCreate(request);
	}
	
	public System.IO.Stream AppointmentRead(System.IO.Stream request) {
		return base.Channel.AppointmentRead(request);
	}
	
	public System.IO.Stream AppointmentUpdate(System.IO.Stream request) {
		return base.Channel.AppointmentUpdate(request);
	}
	
	public System.IO.Stream AppointmentDelete(System.IO.Stream request) {
		return base.Channel.AppointmentDelete(request);
	}
	
	public System.IO.Stream AppointmentGetFieldInfo(System.IO.Stream request) {
		return base.Channel.AppointmentGetFieldInfo(request);
	}
	
	public System.IO.Stream AppointmentGetFieldOptions(System.IO.Stream request) {
		return base.Channel.AppointmentGetFieldOptions(request);
	}
	
	public System.IO.Stream FreeTimeRead(System.IO.Stream request) {
		return base.Channel.FreeTimeRead(request);
	}
	
	public System.IO.Stream FreeTimeGetFieldInfo(System.IO.Stream request) {
		return base.Channel.FreeTimeGetFieldInfo(request);
	}
	
	public System.IO.Stream FreeTimeGetFieldOptions(System.IO.Stream request) {
		return base.Channel.FreeTimeGetFieldOptions(request);
	}

	public System.IO.Stream TaskCreate(System.IO.Stream request) {
		return base.Channel.TaskCreate(request);
	}
	
	public System.IO.Stream TaskRead(System.IO.Stream request) {
		return base.Channel.TaskRead(request);
	}
	
	public System.IO.Stream TaskUpdate(System.IO.Stream request) {
		return base.Channel.TaskUpdate(request);
	}
	
	public System.IO.Stream TaskDelete(System.IO.Stream request) {
		return base.Channel.TaskDelete(request);
	}
	
	public System.IO.Stream TaskGetFieldInfo(System.IO.Stream request) {
		return base.Channel.TaskGetFieldInfo(request);
	}
	
	public System.IO.Stream TaskGetFieldOptions(System.IO.Stream request) {
		return base.Channel.TaskGetFieldOptions(request);
	}
	
	public System.IO.Stream CustomCreate(System.IO.Stream request) {
		return base.Channel.CustomCreate(request);
	}
	
	public System.IO.Stream CustomRead(System.IO.Stream request) {
		return base.Channel.CustomRead(request);
	}
	
	public System.IO.Stream CustomUpdate(System.IO.Stream request) {
		return base.Channel.CustomUpdate(request);
	}
	
	public System.IO.Stream CustomDelete(System.IO.Stream request) {
		return base.Channel.CustomDelete(request);
	}
	
	public System.IO.Stream CustomGetFieldInfo(System.IO.Stream request) {
		return base.Channel.CustomGetFieldInfo(request);
	}
	
	public System.IO.Stream CustomGetFieldOptions(System.IO.Stream request) {
		return base.Channel.CustomGetFieldOptions(request);
	}
	
	public System.IO.Stream CustomChildCreate(System.IO.Stream request) {
		return base.Channel.CustomChildCreate(request);
	}
	
	public System.IO.Stream CustomChildRead(System.IO.Stream request) {
		return base.Channel.CustomChildRead(request);
	}
	
	public System.IO.Stream CustomChildUpdate(System.IO.Stream request) {
		return base.Channel.CustomChildUpdate(request);
	}
	
	public System.IO.Stream CustomChildDelete(System.IO.Stream request) {
		return base.Channel.CustomChildDelete(request);
	}
	
	public System.IO.Stream CustomChildGetFieldInfo(System.IO.Stream request) {
		return base.Channel.CustomChildGetFieldInfo(request);
	}
	
	public System.IO.Stream CustomChildGetFieldOptions(System.IO.Stream request) {
		return base.Channel.CustomChildGetFieldOptions(request);
	}
	
	public System.IO.Stream EmailProfileCreate(System.IO.Stream request) {
		return base.Channel.EmailProfileCreate(request);
	}
	
	public System.IO.Stream EmailProfileRead(System.IO.Stream request) {
		return base.Channel.EmailProfileRead(request);
	}
	
	public System.IO.Stream EmailProfileUpdate(System.IO.Stream request) {
		return base.Channel.EmailProfileUpdate(request);
	}
	
	public System.IO.Stream EmailProfileDelete(System.IO.Stream request) {
		return base.Channel.EmailProfileDelete(request);
	}
	
	public System.IO.Stream EmailProfileGetFieldInfo(System.IO.Stream request) {
		return base.Channel.EmailProfileGetFieldInfo(request);
	}
}

}
