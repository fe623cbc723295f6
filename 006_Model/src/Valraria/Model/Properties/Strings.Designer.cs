namespace Valraria.Model.Properties
{
	/// <summary>
	/// Strongly typed access to the messages in Strings.resx (embedded as
	/// Valraria.Model.Properties.Strings.resources).
	/// </summary>
	internal class Strings
	{
		private static global::System.Resources.ResourceManager resourceMan;
		private static global::System.Globalization.CultureInfo resourceCulture;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new global::System.Resources.ResourceManager("Valraria.Model.Properties.Strings", typeof(Strings).Assembly);
				return resourceMan;
			}
		}

		internal static global::System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string AccessBadFieldAccessDenied
		{
			get { return ResourceManager.GetString("AccessBadFieldAccessDenied", resourceCulture); }
		}

		internal static string AccessBadFieldInvalidKey
		{
			get { return ResourceManager.GetString("AccessBadFieldInvalidKey", resourceCulture); }
		}

		internal static string AccessDenyKeyMessage
		{
			get { return ResourceManager.GetString("AccessDenyKeyMessage", resourceCulture); }
		}

		internal static string AccessDenyMessage
		{
			get { return ResourceManager.GetString("AccessDenyMessage", resourceCulture); }
		}

		internal static string AccessDenySCodeMessage
		{
			get { return ResourceManager.GetString("AccessDenySCodeMessage", resourceCulture); }
		}

		internal static string AccessDriverDisabledFullTextEntity
		{
			get { return ResourceManager.GetString("AccessDriverDisabledFullTextEntity", resourceCulture); }
		}

		internal static string AccessDriverError
		{
			get { return ResourceManager.GetString("AccessDriverError", resourceCulture); }
		}

		internal static string AccessDriverNotSupported
		{
			get { return ResourceManager.GetString("AccessDriverNotSupported", resourceCulture); }
		}

		internal static string AccessLegacyBadFieldAccessDenied
		{
			get { return ResourceManager.GetString("AccessLegacyBadFieldAccessDenied", resourceCulture); }
		}

		internal static string AccessSqlBadBaseIdException
		{
			get { return ResourceManager.GetString("AccessSqlBadBaseIdException", resourceCulture); }
		}

		internal static string AccessSqlBadIdException
		{
			get { return ResourceManager.GetString("AccessSqlBadIdException", resourceCulture); }
		}

		internal static string AuthCredentialsFailed
		{
			get { return ResourceManager.GetString("AuthCredentialsFailed", resourceCulture); }
		}

		internal static string AuthIncompatibleDb
		{
			get { return ResourceManager.GetString("AuthIncompatibleDb", resourceCulture); }
		}

		internal static string AuthInvalidToken
		{
			get { return ResourceManager.GetString("AuthInvalidToken", resourceCulture); }
		}

		internal static string AuthLoginFailed
		{
			get { return ResourceManager.GetString("AuthLoginFailed", resourceCulture); }
		}

		internal static string AuthLoginFailedDetail
		{
			get { return ResourceManager.GetString("AuthLoginFailedDetail", resourceCulture); }
		}

		internal static string AuthLoginLockOut
		{
			get { return ResourceManager.GetString("AuthLoginLockOut", resourceCulture); }
		}

		internal static string AuthUserIdPwdFail
		{
			get { return ResourceManager.GetString("AuthUserIdPwdFail", resourceCulture); }
		}

		internal static string BadDataKeyAuditLog
		{
			get { return ResourceManager.GetString("BadDataKeyAuditLog", resourceCulture); }
		}

		internal static string BadOperationAuditLog
		{
			get { return ResourceManager.GetString("BadOperationAuditLog", resourceCulture); }
		}

		internal static string BadValue
		{
			get { return ResourceManager.GetString("BadValue", resourceCulture); }
		}

		internal static string BadValueLong
		{
			get { return ResourceManager.GetString("BadValueLong", resourceCulture); }
		}

		internal static string BadValueSchema
		{
			get { return ResourceManager.GetString("BadValueSchema", resourceCulture); }
		}

		internal static string ColumnNotNullableException
		{
			get { return ResourceManager.GetString("ColumnNotNullableException", resourceCulture); }
		}

		internal static string DBNullException
		{
			get { return ResourceManager.GetString("DBNullException", resourceCulture); }
		}

		internal static string DataLayerAccess
		{
			get { return ResourceManager.GetString("DataLayerAccess", resourceCulture); }
		}

		internal static string DataLayerActionCreate
		{
			get { return ResourceManager.GetString("DataLayerActionCreate", resourceCulture); }
		}

		internal static string DataLayerActionDelete
		{
			get { return ResourceManager.GetString("DataLayerActionDelete", resourceCulture); }
		}

		internal static string DataLayerActionRead
		{
			get { return ResourceManager.GetString("DataLayerActionRead", resourceCulture); }
		}

		internal static string DataLayerActionUpdate
		{
			get { return ResourceManager.GetString("DataLayerActionUpdate", resourceCulture); }
		}

		internal static string DataLayerMessage
		{
			get { return ResourceManager.GetString("DataLayerMessage", resourceCulture); }
		}

		internal static string DataLayerMessageField
		{
			get { return ResourceManager.GetString("DataLayerMessageField", resourceCulture); }
		}

		internal static string DataLayerMessageFieldLabel
		{
			get { return ResourceManager.GetString("DataLayerMessageFieldLabel", resourceCulture); }
		}

		internal static string DataLayerMessageUnknown
		{
			get { return ResourceManager.GetString("DataLayerMessageUnknown", resourceCulture); }
		}

		internal static string DataLayerSql
		{
			get { return ResourceManager.GetString("DataLayerSql", resourceCulture); }
		}

		internal static string DefaultException
		{
			get { return ResourceManager.GetString("DefaultException", resourceCulture); }
		}

		internal static string DeveloperException
		{
			get { return ResourceManager.GetString("DeveloperException", resourceCulture); }
		}

		internal static string EmptyException
		{
			get { return ResourceManager.GetString("EmptyException", resourceCulture); }
		}

		internal static string EmptyInParen
		{
			get { return ResourceManager.GetString("EmptyInParen", resourceCulture); }
		}

		internal static string EventKey
		{
			get { return ResourceManager.GetString("EventKey", resourceCulture); }
		}

		internal static string FieldNotNullableException
		{
			get { return ResourceManager.GetString("FieldNotNullableException", resourceCulture); }
		}

		internal static string GetFieldOptionsMessage
		{
			get { return ResourceManager.GetString("GetFieldOptionsMessage", resourceCulture); }
		}

		internal static string IValueException
		{
			get { return ResourceManager.GetString("IValueException", resourceCulture); }
		}

		internal static string IdDisplayFormat
		{
			get { return ResourceManager.GetString("IdDisplayFormat", resourceCulture); }
		}

		internal static string IdRevDisplayFormat
		{
			get { return ResourceManager.GetString("IdRevDisplayFormat", resourceCulture); }
		}

		internal static string InvalidCastMessage
		{
			get { return ResourceManager.GetString("InvalidCastMessage", resourceCulture); }
		}

		internal static string InvalidCastSourceTargetMessage
		{
			get { return ResourceManager.GetString("InvalidCastSourceTargetMessage", resourceCulture); }
		}

		internal static string InvalidKeyKeyMessage
		{
			get { return ResourceManager.GetString("InvalidKeyKeyMessage", resourceCulture); }
		}

		internal static string InvalidKeyMessage
		{
			get { return ResourceManager.GetString("InvalidKeyMessage", resourceCulture); }
		}

		internal static string InvalidParameterValueException
		{
			get { return ResourceManager.GetString("InvalidParameterValueException", resourceCulture); }
		}

		internal static string ItemToStringFormat
		{
			get { return ResourceManager.GetString("ItemToStringFormat", resourceCulture); }
		}

		internal static string ItemToStringPrefix
		{
			get { return ResourceManager.GetString("ItemToStringPrefix", resourceCulture); }
		}

		internal static string ItemToStringSuffix
		{
			get { return ResourceManager.GetString("ItemToStringSuffix", resourceCulture); }
		}

		internal static string MalformedAbEntryAuditLog
		{
			get { return ResourceManager.GetString("MalformedAbEntryAuditLog", resourceCulture); }
		}

		internal static string MalformedKeyAuditLog
		{
			get { return ResourceManager.GetString("MalformedKeyAuditLog", resourceCulture); }
		}

		internal static string MalformedRecordAccessRightsAuditLog
		{
			get { return ResourceManager.GetString("MalformedRecordAccessRightsAuditLog", resourceCulture); }
		}

		internal static string MalformedUdfAuditLog
		{
			get { return ResourceManager.GetString("MalformedUdfAuditLog", resourceCulture); }
		}

		internal static string NotSupportedMessage
		{
			get { return ResourceManager.GetString("NotSupportedMessage", resourceCulture); }
		}

		internal static string NotSupportedMethodMessage
		{
			get { return ResourceManager.GetString("NotSupportedMethodMessage", resourceCulture); }
		}

		internal static string NullException
		{
			get { return ResourceManager.GetString("NullException", resourceCulture); }
		}

		internal static string OVEDefaultStatus
		{
			get { return ResourceManager.GetString("OVEDefaultStatus", resourceCulture); }
		}

		internal static string OVEKeyMessage
		{
			get { return ResourceManager.GetString("OVEKeyMessage", resourceCulture); }
		}

		internal static string OVEMessage
		{
			get { return ResourceManager.GetString("OVEMessage", resourceCulture); }
		}

		internal static string OVEUpdateStatus
		{
			get { return ResourceManager.GetString("OVEUpdateStatus", resourceCulture); }
		}

		internal static string ObjectKeyNotFoundMessage
		{
			get { return ResourceManager.GetString("ObjectKeyNotFoundMessage", resourceCulture); }
		}

		internal static string ObjectNotFoundMessage
		{
			get { return ResourceManager.GetString("ObjectNotFoundMessage", resourceCulture); }
		}

		internal static string PropertyException
		{
			get { return ResourceManager.GetString("PropertyException", resourceCulture); }
		}

		internal static string PropertyLongException
		{
			get { return ResourceManager.GetString("PropertyLongException", resourceCulture); }
		}

		internal static string QueryThrottle
		{
			get { return ResourceManager.GetString("QueryThrottle", resourceCulture); }
		}

		internal static string SourceAndValue
		{
			get { return ResourceManager.GetString("SourceAndValue", resourceCulture); }
		}

		internal static string SourceTypeException
		{
			get { return ResourceManager.GetString("SourceTypeException", resourceCulture); }
		}

		internal static string UnknownAuditLogException
		{
			get { return ResourceManager.GetString("UnknownAuditLogException", resourceCulture); }
		}

		internal static string YearIdDisplayFormat
		{
			get { return ResourceManager.GetString("YearIdDisplayFormat", resourceCulture); }
		}
	}
}
