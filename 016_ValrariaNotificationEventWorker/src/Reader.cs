/*
 * Wraps one configured service client and uses it to describe and read the records a notification
 * worker needs. The constructor builds the binding and credentials from a message's API settings.
 * The schema methods build the entry-type, notification-setup, configuration and audit-log schemas
 * that the read methods take as arguments. ReadLastCompletedTime and UpdateLastCompletedTime keep
 * a single "LastProcessedAuditLog" setting as a round-trip date string. The list readers return an
 * empty list when a call's result code is not zero, so a failed call and an empty result look the
 * same to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using System.Globalization;

using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Valraria.Notification.EventWorker
{
    /// <summary>
    /// Holds one client and environment for its whole life; every method after the constructor uses
    /// both, so schemas and operations made here share one compatibility setting.
    /// </summary>
    class Reader
    {
        private QuaneTecClient client;
        private MxEnvironment env;
        public Reader(Valraria.ServiceBus.Interface.IMessage E)
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            // The value is in bytes, 4096000 or about 3.9 MiB; larger responses are rejected by
            // the binding.
            binding.MaxReceivedMessageSize = 4096000;
            EndpointAddress endPointAddress = new EndpointAddress(E.API_URL);
            string auth = E.API_basicAuthenticationPassword;
            // The token suffix alone picks between the integrated branch and the native branch,
            // both here and again before the client credentials are set.
            bool isIntegratedSecurity = E.API_token.EndsWith("w");
            bool useHttps = E.API_URL.ToLowerInvariant().StartsWith("https://");

            if (isIntegratedSecurity)
            {
                // Without https, TransportCredentialOnly authenticates in HTTP headers but does
                // not encrypt the message.
                if (useHttps) binding.Security.Mode = BasicHttpSecurityMode.Transport;
                else binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;

                // Basic credentials are used only when a password is given and the URL is https.
                // An http URL falls to Windows credentials even with a password.
                if (!string.IsNullOrEmpty(auth) && useHttps)
                {   // client credential
                    binding.Security.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.Basic;
                }
                else
                {   // windows credential
                    binding.Security.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.Windows;
                }
            }
            else // use native
            {
                // In the native branch no credential type is set, so only the scheme of the URL
                // decides the mode: https gives Transport and anything else gives None.
                if (useHttps) binding.Security.Mode = BasicHttpSecurityMode.Transport;
                else binding.Security.Mode = BasicHttpSecurityMode.None;
            }

            // The environment is created at one level and then has CompatibilityLevel set to
            // another; every schema built by this class gets this environment.
            env = new MxEnvironment(Compatibility.L2P17);
            env.CompatibilityLevel = Compatibility.L2P8;
            client = new QuaneTecClient(env, binding, endPointAddress);
            if (isIntegratedSecurity)
            {

                if (!string.IsNullOrEmpty(auth) && useHttps)
                { // user/password is specified
                    // The user name is the running process's domain and account joined with a
                    // backslash; only the password comes from the message.
                    client.ClientCredentials.UserName.UserName = Environment.UserDomainName + "\\" + Environment.UserName;
                    client.ClientCredentials.UserName.Password = auth;
                }
                else // use default (i.e. windows) network credential 
                {
                    // Delegation lets the service pass on the caller's Windows identity.
                    client.ClientCredentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Delegation;
                }
            }            
            // The token is set for both security branches after the credentials.
            client.Token = E.API_token;
        }
        public AbEntrySchema ReadAbEntrySchema()
        {
            // The schema is filled from the server: ReadSchema loads the fields whose AppliesTo is
            // one of the listed types, so address, email and phone fields come along with the
            // entry's own.
            AbEntrySchema abEntrySchema = new AbEntrySchema(env, new FieldCode("/AbEntry"));

            // define filter criteria
            MxStringClause typeClause = new MxStringClause("AppliesTo", "$IN", "AbEntry", "Address", "Email", "Phone");

            // execute the filter
            client.ReadSchema(abEntrySchema, typeClause);

            return abEntrySchema;
        }

        public OpportunitySchema ReadOpportunitySchema()
        {
            OpportunitySchema oppSchema = new OpportunitySchema(env, new FieldCode("/Opportunity"));

            // define filter criteria
            MxStringClause typeClause = new MxStringClause("AppliesTo", "$IN", "Opportunity", "SalesTeam");

            // execute the filter
            client.ReadSchema(oppSchema, typeClause);

            return oppSchema;
        }

        public CaseSchema ReadCaseSchema()
        {
            CaseSchema caseSchema = new CaseSchema(env, new FieldCode("/Case"));

            // define filter criteria
            MxStringClause typeClause = new MxStringClause("AppliesTo", "$IN", "Case");

            // execute the filter
            client.ReadSchema(caseSchema, typeClause);

            return caseSchema;
        }

        /// <summary>
        /// The schema is built locally, with no server call. Criteria is bound to the given
        /// entry-type schema so that notification criteria are read against that entry type's
        /// fields.
        /// </summary>
        public NotificationSetupSchema ReadNotificationSetupSchema(MxEntrySchema entryTypeSchema)
        {
            NotificationSetupSchema schema = new NotificationSetupSchema(env, new FieldCode("/NotificationSetup"));

            schema.AddProperty("Key", (code) => new MxInt32KeySchema(schema.Environment, code, () => new NotificationSetupKey()));
            schema.AddProperty("EntityType", (code) => new MxIntegerSchema(schema.Environment, code));
            schema.AddProperty("Trigger", (code) => new MxIntegerSchema(schema.Environment, code));
            schema.AddProperty("Status", (code) => new MxIntegerSchema(schema.Environment, code));
            schema.AddProperty("NotifySource", (code) => new MxBooleanSchema(schema.Environment, code));
            schema.AddProperty("Name", (code) => new MxStringSchema(schema.Environment, code));
            schema.AddProperty("Description", (code) => new MxStringSchema(schema.Environment, code));
            schema.AddProperty("Criteria", (code) => new MxCriteriaSchema(schema.Environment, code) { Schema = entryTypeSchema });
            schema.AddProperty("Creator", (code) => new MxUidKeySchema(schema.Environment, code));
            schema.AddProperty("Recipients", (code) => new MxUidKeyEnumSchema(schema.Environment, code, new MxUidObjectSchema(schema.Environment, new FieldCode("Item"))));
            // Targets is an enumeration of this target schema, whose Data property holds XML.
            NotificationTargetSchema targetSchema = new NotificationTargetSchema(schema.Environment, new FieldCode("/NotificationTarget"));
            targetSchema.AddProperty("Data", (code) => new MxXmlSchema(schema.Environment, code));
            schema.AddProperty("Targets", (code) => new NotificationTargetEnumSchema(schema.Environment, code, targetSchema));

            return schema;
        }

        public ConfigurationSettingSchema ReadConfigSettingSchema()
        {
            // Built locally like the notification schema; the key is a ConfigurationSettingKey,
            // matched by four codes in ReadLastCompletedTime.
            ConfigurationSettingSchema schema = new ConfigurationSettingSchema(env, new FieldCode("/AdmnConfig"));

            schema.AddProperty("Key", (code) => new MxKeySchema(env, code, () => new ConfigurationSettingKey()));
            schema.AddProperty("TextValue", (code) => new MxStringSchema(env, code));
            schema.AddProperty("IntValue", (code) => new MxIntegerSchema(env, code));

            return schema;
        }

        private string DateToUniversalString(DateTime dt)
        {
            // The "o" format writes an ISO 8601 round-trip string with fractional seconds and the
            // DateTime's Kind, which UniversalStringToDate reads back with RoundtripKind.
            return dt.ToString("o");
        }

        /// <summary>
        /// Any parse failure, such as null or malformed text, is swallowed and dtDefault is
        /// returned. With RoundtripKind, a string ending in Z parses as Utc and one with no zone as
        /// Unspecified.
        /// </summary>
        private DateTime UniversalStringToDate(string sDate, DateTime dtDefault)
        {
            DateTime result = dtDefault;
            try
            {
                result = DateTime.Parse(sDate, null, DateTimeStyles.RoundtripKind);

            } catch
            {

            }
            return result;
        }

        /// <summary>
        /// Returns the stored time if the setting exists and parses. Otherwise it returns dtDefault
        /// and, when the setting was not found, creates it holding dtDefault so later reads find
        /// it.
        /// </summary>
        public DateTime ReadLastCompletedTime(ConfigurationSettingSchema schema, DateTime dtDefault)
        {
            var serviceName = "NotificationService";
            var keyName = "LastProcessedAuditLog";
            var configDateTime = dtDefault;

            // "key/{code1,code2,code3,code4}, TextValue, IntValue"
            Scope scopeForConfigSetting = new Scope();
            scopeForConfigSetting.Add("key/{code1,code2,code3,code4}");
            scopeForConfigSetting.Add("TextValue");
            scopeForConfigSetting.Add("IntValue");

            var reqConfigurationSetting = new ReadEntityOperation<ConfigurationSettingSchema, ConfigurationSetting>("ConfigurationSetting", new ConfigurationSettingTransformer(schema), schema, scopeForConfigSetting,
                new ConfigurationSettingKeyClause("Key", "$EQ", serviceName, null, keyName, null));

            var result = client.Execute(client.NotificationSetupRead, reqConfigurationSetting);

            ConfigurationSetting configSetting = null;
            // A nonzero code is handled like a missing entry, so a failed read also leads to the
            // create step below.
            if (result.Code == 0)
            {
                configSetting = reqConfigurationSetting.GetData().FirstOrDefault();
            }
            if (configSetting == null)
            {
                // use the default if the entry is not present
                configSetting = schema.CreateObject() as ConfigurationSetting;
                // The key uses the same four-code pattern as the read clause, so the created
                // record is the one the next read matches.
                configSetting.Key.Assign(serviceName, null, keyName, null);
                configSetting.Property<MxInteger>("IntValue").Value = 0;
                configSetting.Property<MxString>("TextValue").Value = DateToUniversalString(dtDefault);

                // this should save it to the db
                var saveConfigSetting = new SaveEntityOperation<ConfigurationSettingSchema, ConfigurationSetting>("ConfigurationSetting", new ConfigurationSettingTransformer(schema), configSetting);
                // The result of the create is not looked at; this call returns dtDefault either
                // way.
                result = client.Execute(client.NotificationSetupCreate, saveConfigSetting);
                
            } else
            {
                configDateTime = UniversalStringToDate(configSetting.Property<MxString>("TextValue").Value, dtDefault);
            }

            return configDateTime;
        }

        /// <summary>
        /// Builds a fresh setting with the same key rather than reading the existing one, and
        /// overwrites IntValue with 0 and TextValue with the new time. The call's result is not
        /// returned, so callers learn nothing of a failed update.
        /// </summary>
        public void UpdateLastCompletedTime(ConfigurationSettingSchema schema, DateTime dtEndTime)
        {
            var serviceName = "NotificationService";
            var keyName = "LastProcessedAuditLog";
            var textDateTime = DateToUniversalString(dtEndTime);

            // this should save it to the db
            var configSetting = schema.CreateObject() as ConfigurationSetting;
            configSetting.Key.Assign(serviceName, null, keyName, null);
            configSetting.Property<MxInteger>("IntValue").Value = 0;
            configSetting.Property<MxString>("TextValue").Value = textDateTime;

            // update this
            var reqConfigurationSetting = new SaveEntityOperation<ConfigurationSettingSchema, ConfigurationSetting>("ConfigurationSetting", new ConfigurationSettingTransformer(schema), configSetting);

            client.Execute(client.NotificationSetupUpdate, reqConfigurationSetting);
        }

        /// <summary>
        /// readCondition is passed to the server as is; a nonzero result code yields an empty list.
        /// </summary>
        public List<NotificationSetup> ReadNotificationSetupList(NotificationSetupSchema schema, Clause readCondition)
        {
            // return all records that we can find
            Scope scope = new Scope();
            scope.Add("Key");
            scope.Add("EntityType");
            scope.Add("Trigger");
            scope.Add("NotifySource");
            scope.Add("status");
            scope.Add("Name");
            scope.Add("Description");
            // Only the ID part of each target's key is read, together with its XML Data.
            scope.Add("Targets/{Key/{ID}, Data}");
            scope.Add("Criteria");
            scope.Add("Creator");
            scope.Add("Recipients");

            var reqNotificationSetup = new ReadEntityOperation<NotificationSetupSchema, NotificationSetup>("NotificationSetup", new NotificationSetupTransformer(schema), schema, scope, readCondition);

            var result = client.Execute(client.NotificationSetupRead, reqNotificationSetup);
            List<NotificationSetup> notifications = new List<NotificationSetup>();
            if (result.Code == 0)
            {
                foreach (NotificationSetup rs in reqNotificationSetup.GetData())
                {
                    notifications.Add(rs);
                }
            }

            return notifications;
        }
        /// <summary>
        /// Three separate mutable schemas are made, one for each of Org, New and Info, each
        /// registering entryTypeName with the same schema and transformer, so all three can hold
        /// that entry type.
        /// </summary>
        public AuditLogSchema ReadAuditLogSchema(string entryTypeName, MxEntrySchema entryTypeSchema, MxTransformer t)
        {
            AuditLogSchema auditSchema = new AuditLogSchema(env, new FieldCode("/AuditLog"));


            MxMutableSchema mutableOrg = new MxMutableSchema(auditSchema.Environment, new FieldCode("/Org"));
            mutableOrg.Register(entryTypeName, entryTypeSchema, t);
            MxMutableSchema mutableNew = new MxMutableSchema(auditSchema.Environment, new FieldCode("/New"));
            mutableNew.Register(entryTypeName, entryTypeSchema, t);
            MxMutableSchema mutableInfo = new MxMutableSchema(auditSchema.Environment, new FieldCode("/Info"));
            mutableInfo.Register(entryTypeName, entryTypeSchema, t);



            auditSchema.AddProperty("Key", (code) => new MxKeySchema(auditSchema.Environment, code, () => new AuditLogKey()));
            auditSchema.AddProperty("Created", (code) => new MxDateTimeSchema(auditSchema.Environment, code));
            auditSchema.AddProperty("Creator", (code) => new MxUidObjectSchema(auditSchema.Environment, code));
            auditSchema.AddProperty("Application", (code) => new MxStringSchema(auditSchema.Environment, code));
            auditSchema.AddProperty("Type", (code) => new MxStringSchema(auditSchema.Environment, code));
            auditSchema.AddProperty("Source", (code) => new MxStringSchema(auditSchema.Environment, code));
            auditSchema.AddProperty("Org", mutableOrg);
            auditSchema.AddProperty("New", mutableNew);
            auditSchema.AddProperty("Info", mutableInfo);
            return auditSchema;
        }
        /// <summary>
        /// For each name in fieldScope, three paths are added under Org, New and Info. For example,
        /// fieldPrefix "AbEntry" and field "Name" add "Org/AbEntry/Name", "New/AbEntry/Name" and
        /// "Info/AbEntry/Name". An empty fieldScope reads only the four fixed fields.
        /// </summary>
        public List<AuditLog> ReadAuditLogList(AuditLogSchema schema, Clause readCondition, string fieldPrefix, List<string> fieldScope)
        {
            // return all records that we can find
            Scope scope = new Scope();
            scope.Add("Created");
            // Only the creator's Uid is read, not the whole creator object.
            scope.Add("Creator/Key/Uid");
            scope.Add("Application");
            scope.Add("Type");
            foreach (var s in fieldScope)
            {
                var orgfield = "Org/" + fieldPrefix + "/" + s;
                scope.Add(orgfield);
                var newfield = "New/" + fieldPrefix + "/" + s;
                scope.Add(newfield);
                var infofield = "Info/" + fieldPrefix + "/" + s;
                scope.Add(infofield);
            }

            var readLog = new ReadEntityOperation<AuditLogSchema, AuditLog>("AuditLog", new AuditLogTransformer(schema), schema, scope, readCondition);

            var result = client.Execute(client.NotificationSetupRead, readLog);
            List<AuditLog> outtlogs = new List<AuditLog>();
            // As in the other readers, a nonzero code gives an empty list and no exception.
            if (result.Code == 0)
            {
                foreach (AuditLog rs in readLog.GetData())
                {
                    outtlogs.Add(rs);
                }
            }

            return outtlogs;
        }
    }
}
