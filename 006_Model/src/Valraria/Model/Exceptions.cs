using System;
using System.Data.SqlClient;
using Valraria.Model.Properties;
using Valraria.Model.Query;

namespace Valraria.Model {
  // MxDisposable is a base class for disposable objects in the Valraria.Model.
  // Derived classes override Dispose(bool); Dispose() only calls it once.
  public abstract class MxDisposable : IDisposable {
    private bool _mxDisposed = false;

    /// <summary>
    /// Overrides should call this base so the flag is set; an override that skips it lets Dispose()
    /// run Dispose(true) again on a later call.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      _mxDisposed = true;
    }

    /// <summary>
    /// Only the first call reaches Dispose(true), as long as overrides keep the base call; there is
    /// no finalizer here, so Dispose(false) is never called from this class.
    /// </summary>
    public void Dispose() {
      if (!_mxDisposed)
        Dispose(true);
    }
  }

  /// <summary>
  /// The base class for Valraria.Model errors.
  ///
  /// All errors have a specific ErrorCode encoding the source and nature of the error.
  /// </summary>
  public class MxException : Exception {
    public StatusCode StatusCode {
      get;
      protected set;
    }

    // The error code of this error.
    public ErrorCode ErrorCode {
      get;
      protected set;
    }

    // Protected constructor so that subclass that defines message can author.

    protected MxException(StatusCode statusCode, ErrorCode errorCode) : base(null) {
      this.StatusCode = statusCode;
      this.ErrorCode = errorCode;
    }

    // Constructs a new  Valraria.Model error.
    // Defaults to the 'Unsuccessful' status code and ErrorCode of 'Ok'.

    public MxException(string message) : base(message) {
      this.StatusCode = StatusCode.Unsuccessful;
      this.ErrorCode = ErrorCode.Ok;
    }

    // Constructs a new Valraria.Model with a message, status and error code.

    public MxException(string message, StatusCode statusCode, ErrorCode errorCode) : base(message) {
      this.StatusCode = statusCode;
      this.ErrorCode = errorCode;
    }
  }

  /// <summary>
  /// Base for errors about a single field; schema may be null, and every subclass checks for that
  /// before reading schema.Code or schema.ValrariaType.
  /// </summary>
  public abstract class MxFieldException : MxException {
    protected MxFieldSchema schema;

    public MxFieldException(StatusCode scode, ErrorCode ecode, MxFieldSchema schema) : base(scode, ecode) {
      this.schema = schema;
    }
  }

  // MxPropertyException is thrown when a given property isn't set on a field and code needs that property to be set
  public class MxPropertyException : MxFieldException {
    readonly private string scode;

    public MxPropertyException(MxFieldSchema schema, string scode) 
      : base(StatusCode.Unsuccessful, ErrorCode.NotSupported, schema) {
      this.scode = scode;
    }

    /// <summary>
    /// With no schema only the property code is shown; with a schema the field ID and type come
    /// first and the property code last.
    /// </summary>
    public override string Message => schema is null ? string.Format(Strings.PropertyException, scode) : string.Format(Strings.PropertyLongException, schema.Code.ID, schema.ValrariaType, scode);
  }

  // MxValueException is thrown when the value has an issue, either is not compatible with the field type
  // or is otherwise out of bounds in some way.
  public class MxValueException : MxFieldException {
    protected string value;

    /// <summary>
    /// The code defaults to NotSupportedValue; callers may pass a narrower code, but the message
    /// text does not depend on it.
    /// </summary>
    public MxValueException(MxFieldSchema schema, string value, ErrorCode code = ErrorCode.NotSupportedValue) : base(StatusCode.Unsuccessful, code, schema) {
      this.value = value;
    }

    /// <summary>
    /// The value is stored as a string, so callers must format it before throwing; a null value
    /// simply formats as empty.
    /// </summary>
    public override string Message => schema is null ? string.Format(Strings.BadValue, value) : string.Format(Strings.BadValueLong, schema.Code.ID, schema.ValrariaType, value);
  }

  // MxThrottleException is the mechanizm for QueryProcess to 'throttle'.
  public class MxThrottleException : MxException {
    // The amount of time in milliseconds to wait before retrying.
    public int RetryAfter {
      get;
      protected set;
    }

    /// <summary>
    /// RetryAfter is in milliseconds and defaults to 1000, so a caller retrying on the default
    /// waits one second; no range is enforced, so zero or negative values pass through unchanged.
    /// </summary>
    public MxThrottleException(ErrorCode ecode, int retryAfter = 1000) : base(StatusCode.Throttle, ecode) {
      this.RetryAfter = retryAfter;
    }

    public override string Message => Strings.QueryThrottle;
  }

  /// <summary>
  /// Represents an access 'error' related to communication with the server VIA SqlAccess Driver.
  /// </summary>
  public class SqlAccessException : AccessException {

    /// <summary>
    /// Used by subclasses that supply their own message; the null SqlException is cast to pick the
    /// SqlException overload of the base constructor, and it leaves Code and Exception both null.
    /// </summary>
    protected SqlAccessException(ErrorCode errorCode) : base(errorCode, (SqlException)null, QueryException.SqlDriverName) { }

    /// <summary>
    /// Accepts the error code and the field code which caused the exception.
    /// </summary>
    public SqlAccessException(ErrorCode errorCode, FieldCode code) : base(errorCode, code, QueryException.SqlDriverName) { }
    public SqlAccessException(ErrorCode errorCode, SqlException exception) : base(errorCode, exception, QueryException.SqlDriverName) { }
  }

  public class AccessSqlException : SqlAccessException {
    protected string extra;

    /// <summary>
    /// The extra text fills the first slot of the formatted message; codes other than the two
    /// handled below fall back to AccessException's message, which then ends in its no-field,
    /// no-SqlException branch.
    /// </summary>
    public AccessSqlException(ErrorCode ecode, string msg) : base(ecode) {
      this.extra = msg;
    }

    public override string Message {
      get {
        switch (ErrorCode) {
          case ErrorCode.AccessInvalidNewMachSeqId:
            return string.Format(Strings.AccessSqlBadIdException, extra, DriverName);
          case ErrorCode.AccessInvalidNewMaxId:
            return string.Format(Strings.AccessSqlBadBaseIdException, extra, DriverName);
          default: return base.Message;
        }
      }
    }
  }

  public static class SqlExceptionExtensions
  {
    /// <summary>
    /// Maps SQL Server error numbers onto ErrorCode; any unlisted number, including 0, yields
    /// ErrorCode.Ok, so callers must treat Ok as "not recognised" rather than as success.
    /// </summary>
    public static ErrorCode ToErrorCode(this SqlException exception)
    {
      // 2601 and 2627 are both reported as a duplicate; adding a number here changes how every
      // caller classifies that SQL failure.
      switch (exception.Number)
      {
        case 2601: // Unique index violation indicates attempted duplicate recid
        case 2627: // Unique constraint violation indicates attempted duplicate recid
          return ErrorCode.UniqueIndexViolation;

        case 7601: // Invalid SQL 'SELECT' statement.  Usually indicates full text search is disabled.
          return ErrorCode.FullTextSearchDisabled;
      }

      return ErrorCode.Ok;
    }
  }

  /// <summary>
  /// Represents an Access 'error' related to validity of the particular operation.
  ///
  /// The base class contains an optional SqlException clause.
  /// </summary>
  public abstract class AccessException : MxException {
    /// <summary>
    /// At most one of Exception and Code is set by the constructors; Message checks Code first,
    /// then Exception, then falls back on ErrorCode alone.
    /// </summary>
    protected SqlException Exception;
    protected FieldCode Code;
    protected string DriverName;

    public AccessException(ErrorCode errorCode, FieldCode code, string driverName) : base(StatusCode.Access, errorCode) {
      this.Code = code;
      this.DriverName = driverName;
    }

    public AccessException(ErrorCode errorCode, SqlException exception, string driverName) : base(StatusCode.Access, errorCode) {
      this.Exception = exception;
      this.DriverName = driverName;
    }

    /// <summary>
    /// Order matters: a field code wins over a SqlException, and with neither set only InvalidKey
    /// gets a specific message; every other code becomes the generic not-supported text.
    /// </summary>
    public override string Message {
      get {
        if (Code != null) {
          switch (ErrorCode) {
            case ErrorCode.InvalidFieldLegacyAccess: return string.Format(Strings.AccessLegacyBadFieldAccessDenied, Code, DriverName);
            case ErrorCode.FieldSetNullInvalidAccess: return string.Format(Strings.AccessBadFieldAccessDenied, Code, DriverName);
            default: return string.Format(Strings.AccessBadFieldAccessDenied, Code, DriverName);
          }
        }

        if (Exception != null) {
          switch (ErrorCode) {
            // Exception.ToString() is included in full, so the message also carries the inner SQL
            // error text and its stack trace.
            case ErrorCode.FullTextSearchDisabled: return string.Format(Strings.AccessDriverDisabledFullTextEntity, DriverName, Exception.ToString());
            default: return string.Format(Strings.AccessDriverError, DriverName, Exception.ToString());
          }
        }

        switch (ErrorCode) {
          case ErrorCode.InvalidKey: return string.Format(Strings.AccessBadFieldInvalidKey, DriverName);
          default: return Strings.AccessDriverNotSupported;
        }
      }
    }

    /// <summary>
    /// When a SqlException is wrapped, its stack trace replaces this one, so the trace points at
    /// the driver call rather than the throw site.
    /// </summary>
    public override string StackTrace {
      get {
        if (Exception != null)
          return Exception.StackTrace;
        else
          return base.StackTrace;
      }
    }
  }

  // AuditLogException indicates a failure while processing the audit log.
  public class AuditLogException : MxException {
    /// <summary>
    /// Only the six audit-log codes below have their own text; any other code gives the unknown
    /// audit-log message.
    /// </summary>
    public AuditLogException(ErrorCode errorCode) : base(StatusCode.Unsuccessful, errorCode) { }

    public override string Message {
      get {
        switch (this.ErrorCode) {
          case ErrorCode.OperationIdProcessAuditLog: return Strings.BadOperationAuditLog;
          case ErrorCode.DataKeyProcessAuditLog: return Strings.BadDataKeyAuditLog;
          case ErrorCode.MalformedAbEntryAuditLog: return Strings.MalformedAbEntryAuditLog;
          case ErrorCode.MalformedUdfAuditLog: return Strings.MalformedUdfAuditLog;
          case ErrorCode.MalformedRecordAccessRightsAuditLog: return Strings.MalformedRecordAccessRightsAuditLog;
          case ErrorCode.MalformedKeyAuditLog: return Strings.MalformedKeyAuditLog;
          default: return Strings.UnknownAuditLogException;
        }
      }
    }
  }

  // ObjectValidationException represents exceptions caused by schema validation issues.
  //
  // Normalized, common object schema validation exception.
  // Use when update or add action is taken but fails due to incomplete object.
  public class ObjectValidationException : MxException {
    protected string    Action;
    protected string    EntityName;
    protected MxKey     Key;
    protected string    Msg;
    protected MxFieldSchema schema;

    public ObjectValidationException(ErrorCode errorCode, string entityName, string msg)
        : base (StatusCode.Unsuccessful, errorCode) {
      // Action is fixed at construction from the code, so changing ErrorCode afterwards does not
      // change the action shown in Message.
      this.Action     = ErrorCode2Action(errorCode);
      this.EntityName = entityName;
      this.Msg        = msg;
      this.Key        = null;
    }

    public ObjectValidationException(ErrorCode errorCode, MxFieldSchema schema, string msg) 
        : base(StatusCode.Unsuccessful, errorCode) {
      this.Action     = ErrorCode2Action(errorCode);
      this.schema     = schema;
      this.Msg        = msg;
      this.Key        = null;
    }

    public ObjectValidationException(ErrorCode errorCode, string entityName, string msg, MxKey key) 
        : base(StatusCode.Unsuccessful, errorCode) {
      this.Action = ErrorCode2Action(errorCode);
      this.EntityName = entityName;
      this.Key = key;
      this.Msg = msg;
    }

    public ObjectValidationException(ErrorCode errorCode, MxFieldSchema schema, string msg, MxKey key) 
        : base(StatusCode.Unsuccessful, errorCode) {
      this.Action = ErrorCode2Action(errorCode);
      this.schema = schema;
      this.Key = key;
      this.Msg = msg;
    }

    /// <summary>
    /// Codes other than UpdateValidationFail and CreateValidationFailed fall back to the default
    /// status text.
    /// </summary>
    protected string ErrorCode2Action(ErrorCode code) {
      switch (code) {
        case ErrorCode.UpdateValidationFail:
          return Strings.OVEUpdateStatus;

        case ErrorCode.CreateValidationFailed:
          return Strings.DataLayerActionCreate;

        default:
          return Strings.OVEDefaultStatus;
      }
    }

    public override string Message {
      get {
        // The schema's field ID replaces EntityName when a schema is given; the key is shown only
        // when it is non-null.
        if (schema is null) {
          return Key is null ? string.Format(Strings.OVEMessage, EntityName, Action, Msg) : string.Format(Strings.OVEKeyMessage, EntityName, Action, Key, Msg);
        } else {
          return Key is null ? string.Format(Strings.OVEMessage, schema.Code.ID, Action, Msg) : string.Format(Strings.OVEKeyMessage, schema.Code.ID, Action, Key, Msg);
        }
      }
    }
  }

  // InvalidKeyException represent unsucessful attempts to locate a record by an Id (key).
  //
  // Results due to attempting to Get a Company, Person, Opportunity, or Activity that does not exist in our database.
  //
  public class InvalidKeyException : MxException {
    protected string keyType;
    protected string KeyVal;
    protected int    number;
    protected MxFieldSchema sch;

    // Parameterless constructor is essentially for when the message can be derived from the stack trace.
    public InvalidKeyException() : base(StatusCode.Unsuccessful, ErrorCode.InvalidKey) {
      this.keyType = null;
      this.KeyVal = null;
    }

    public InvalidKeyException(string keyType) : this(keyType, null) { }

    public InvalidKeyException(string keyType, string keyVal) : base(StatusCode.Unsuccessful, ErrorCode.InvalidKey) {
      this.keyType = keyType;
      this.KeyVal = keyVal;
    }

    public InvalidKeyException(MxFieldSchema sch, string keyVal = null) : base(StatusCode.Unsuccessful, ErrorCode.InvalidKey) {
      this.sch = sch;
      this.KeyVal = keyVal;
    }

    /// <summary>
    /// keyType takes priority; the schema is only consulted when keyType is null, and then its FID
    /// is used, unlike other classes here that use Code.ID.
    /// </summary>
    public override string Message {
      get {
        if (keyType is null) {
          if (sch is null) return Strings.DefaultException;
          if (KeyVal is null) return string.Format(Strings.InvalidKeyMessage, sch.Code.FID);
          return string.Format(Strings.InvalidKeyKeyMessage, sch.Code.FID, KeyVal);
        }
        if (KeyVal is null) return string.Format(Strings.InvalidKeyMessage, keyType);
        return string.Format(Strings.InvalidKeyKeyMessage, keyType, KeyVal);
      }
    }
  }

  // MxInvalidCastException represents an attempt to assign a value from a source to target type.
  //
  public class MxInvalidCastException : MxException {
    protected  string         TargetType;
    protected  string         SourceType;
    protected  string         Msg;
    protected MxFieldSchema   sch;
    protected string        value;

    /// <summary>
    /// A null source reports the null text and a non-null empty string the empty text; any other
    /// string is embedded in the source description.
    /// </summary>
    public MxInvalidCastException(String sourceValue, String targetType, String message = null) : base(StatusCode.Unsuccessful, ErrorCode.InvalidCast) {
      this.TargetType = targetType;
      this.Msg = message;
      if (sourceValue == null) this.SourceType = Strings.NullException;
      else if (string.IsNullOrEmpty(sourceValue)) this.SourceType = Strings.EmptyException; 
      else this.SourceType = string.Format(Strings.SourceTypeException, sourceValue);
    }

    /// <summary>
    /// Chains to the ErrorCode overload, then sets Msg afterwards because that overload takes no
    /// message.
    /// </summary>
    public MxInvalidCastException(Object source, String targetType, String message = null) : this(ErrorCode.InvalidCast, source, targetType) { this.Msg = message; }

    /// <summary>A cast of source that failed for the given reason, with no target type.</summary>
    public MxInvalidCastException(Object source, ErrorCode code, String message) : this(code, source, (String)null) { this.Msg = message; }

    /// <summary>
    /// For objects, only the runtime type name is recorded, not the value; DBNull.Value is reported
    /// separately from a true null.
    /// </summary>
    public MxInvalidCastException(ErrorCode code, Object source, String targetType) : base(StatusCode.Unsuccessful, code) {
      this.ErrorCode = code;
      this.TargetType = targetType;
      if (source == null) this.SourceType = Strings.NullException;
      else if (System.DBNull.Value.Equals(source)) this.SourceType = Strings.DBNullException;
      else this.SourceType = source.GetType().Name;
    }

    /// <summary>
    /// This overload sets neither SourceType nor TargetType; Message uses the schema branch
    /// instead, since sch is non-null.
    /// </summary>
    public MxInvalidCastException(MxFieldSchema schema, string value, ErrorCode code) : base(StatusCode.Unsuccessful, code) {
      this.sch = schema;
      this.value = value;
    }

    public MxInvalidCastException(IValue source) : this(ErrorCode.InvalidCast, source) { }

    /// <summary>
    /// The source's type name and ToString() are both recorded; a null source throws here on
    /// GetType().
    /// </summary>
    public MxInvalidCastException(ErrorCode code, IValue source) : base(StatusCode.Unsuccessful, code) {
      this.TargetType = Strings.IValueException;
      this.SourceType = string.Format(Strings.SourceAndValue, source.GetType().Name, source.ToString());
    }

    /// <summary>
    /// The three listed codes always replace any caller-supplied Msg; every other code keeps Msg,
    /// or an empty string if none was given.
    /// </summary>
    protected string ErrorCode2Message(ErrorCode code) {
      switch (code) {
        case ErrorCode.ColumnNotNullable: return Strings.ColumnNotNullableException;
        case ErrorCode.FieldNotNullable: return Strings.FieldNotNullableException;
        case ErrorCode.Developer: return Strings.DeveloperException;
        default: return Msg ?? string.Empty;
      }
    }

    /// <summary>
    /// Reading Message overwrites Msg, so a caller-supplied message is replaced by the fixed text
    /// for the three codes in ErrorCode2Message.
    /// </summary>
    public override string Message {
      get {
        Msg = ErrorCode2Message(this.ErrorCode);
        // With no message text and no schema, only source and target types appear; e.g. a null
        // source cast to an int field gives the null text plus that target type.
        if (string.IsNullOrEmpty(Msg) && sch is null) return string.Format(Strings.InvalidCastSourceTargetMessage, SourceType, TargetType);
        if (sch is null) return string.Format(Strings.InvalidCastMessage, SourceType, TargetType, Msg);
        return string.Format(Strings.BadValueSchema, sch.Code.ID, value, sch.ValrariaType, ErrorCode2Message(this.ErrorCode));
      }
    }
  }

  // ObjectNotFoundException represents an unsucessful attempt to locate a particular object
  //
  // This can happen if the object is non-existant or the user has been denied access.
  //
  public class ObjectNotFoundException : MxException {
    protected  MxFieldSchema  sch;
    protected  string         EntityName;
    protected  MxKey          Key;
    /// <summary>
    /// Only the ErrorCode overload sets erCode; the others leave it at the enum default, so their
    /// messages take the not-found branch unless InvalidParameter is that default.
    /// </summary>
    protected  ErrorCode      erCode;

    public ObjectNotFoundException(string entityName) : base(StatusCode.Unsuccessful, ErrorCode.ObjectNotFound) {
      this.EntityName = entityName;
      this.Key = null;
    }

    public ObjectNotFoundException(MxFieldSchema sch) : base(StatusCode.Unsuccessful, ErrorCode.ObjectNotFound) {
      this.sch = sch;
      this.Key = null;
    }

    public ObjectNotFoundException(string entityName, MxKey key) : base(StatusCode.Unsuccessful, ErrorCode.ObjectNotFound) {
      this.EntityName = entityName;
      this.Key = key;
    }

    public ObjectNotFoundException(MxFieldSchema sch, MxKey key) : base(StatusCode.Unsuccessful, ErrorCode.ObjectNotFound) {
      this.sch = sch;
      this.Key = key;
    }

    public ObjectNotFoundException(string entityName, ErrorCode errorCode) : base(StatusCode.Unsuccessful, errorCode) {
      this.EntityName = entityName;
      this.erCode = errorCode;
    }

    public override string Message {
      get {
        // This tests erCode, not ErrorCode, so the invalid-parameter text appears only when it
        // came through the ErrorCode overload.
        if (erCode.Equals(ErrorCode.InvalidParameter)) {
          return string.Format(Strings.InvalidParameterValueException, EntityName);
        }
        else {
          if (Key is null && sch is null)
            return string.Format(Strings.ObjectNotFoundMessage, EntityName);

          if (sch is null)
            return string.Format(Strings.ObjectKeyNotFoundMessage, EntityName, Key);

          if (Key is null)
            return string.Format(Strings.ObjectNotFoundMessage, sch.Code.ID);

          return string.Format(Strings.ObjectKeyNotFoundMessage, sch.Code.ID, Key);
        }
      }
    }
  }

  // DataLayerException is used when an operation (create, read, update or delete) fails within the data layer.
  //
  /// <summary>
  /// More detailed specific information is known about the operation which caused the error.  Used when
  /// a create/update/deleteFail is triggered.
  ///
  /// FieldSchema is extremely useful information, because it gives a bit more information than the Entity Name and clues to the user
  /// as to what went wrong.
  /// </summary>
  public class DataLayerException : MxException {
    protected string          EntityName;
    protected Exception       OriginalException;
    protected MxKey           Key;
    protected MxFieldSchema   sch;
    protected string          fieldLabel;
    protected string          Action;
    protected string          DataLayer;


    /// <summary>
    /// Action and DataLayer are derived from ErrorCode, which the base constructor has already set
    /// before this body runs.
    /// </summary>
    public DataLayerException(ErrorCode errorCode, string entityName, Exception originalException) : base(StatusCode.Unsuccessful, errorCode) {
      this.Action = ErrorCode2Action();
      this.DataLayer = ErrorCode2DataLayer();
      this.EntityName = entityName;
      this.OriginalException = originalException;
      this.Key = null;
    }

    public DataLayerException(ErrorCode errorCode, MxFieldSchema sch, Exception originalException) : base(StatusCode.Unsuccessful, errorCode) {
      this.Action = ErrorCode2Action();
      this.DataLayer = ErrorCode2DataLayer();
      this.sch = sch;
      this.OriginalException = originalException;
      this.Key = null;
    }

    public DataLayerException(ErrorCode errorCode, MxFieldSchema sch, string fieldLabel, Exception originalException) : base(StatusCode.Unsuccessful, errorCode) {
      this.Action = ErrorCode2Action();
      this.DataLayer = ErrorCode2DataLayer();
      this.sch = sch;
      this.fieldLabel = fieldLabel;
      this.OriginalException = originalException;
      this.Key = null;
    }

    /// <summary>
    /// Read is both the explicit action for ReadFail and the fallback for any unlisted code.
    /// </summary>
    protected string ErrorCode2Action() {
      switch (this.ErrorCode) {
        case ErrorCode.CreateFailMaAccessDataLayer:
        case ErrorCode.CreateFailValrariaDataLayer:
          return Strings.DataLayerActionCreate;

        case ErrorCode.UpdateFailMaAccessDataLayer:
        case ErrorCode.UpdateFailValrariaDataLayer:
          return Strings.DataLayerActionUpdate;

        case ErrorCode.DeleteFailMaAccessDataLayer:
        case ErrorCode.DeleteFailValrariaDataLayer:
          return Strings.DataLayerActionDelete;

        case ErrorCode.ReadFailValrariaDataLayer:
          return Strings.DataLayerActionRead;

        default:
          return Strings.DataLayerActionRead;
      }
    }

    /// <summary>
    /// Only the four Valraria codes map to the SQL layer name; every other code, including
    /// unrelated ones, is reported as the access layer.
    /// </summary>
    protected string ErrorCode2DataLayer() {
      switch (this.ErrorCode) {
        case ErrorCode.CreateFailValrariaDataLayer:
        case ErrorCode.UpdateFailValrariaDataLayer:
        case ErrorCode.ReadFailValrariaDataLayer:
        case ErrorCode.DeleteFailValrariaDataLayer:
          return Strings.DataLayerSql;

        default:
          return Strings.DataLayerAccess;
      }
    }

    /// <summary>
    /// OriginalException must be non-null: both Message and StackTrace read it without a check.
    /// </summary>
    public override string Message {
      get {
        // An empty inner message switches to the "unknown" formats, which omit the inner text; a
        // field label is shown only when non-empty.
        if (string.IsNullOrEmpty(OriginalException.Message)) {
          if (sch is null)
            return string.Format(Strings.DataLayerMessageUnknown, DataLayer, Action, EntityName);

          if (string.IsNullOrEmpty(fieldLabel))
            return string.Format(Strings.DataLayerMessageUnknown, DataLayer, Action, sch.Code.ID);

          return string.Format(Strings.DataLayerMessageField, DataLayer, Action, sch.Code.ID, fieldLabel);
        }
                
        if (sch is null) return string.Format(Strings.DataLayerMessage, DataLayer, Action, EntityName, OriginalException.Message);
        if (string.IsNullOrEmpty(fieldLabel)) return string.Format(Strings.DataLayerMessage, DataLayer, Action, sch.Code.ID, OriginalException.Message);
        return string.Format(Strings.DataLayerMessageFieldLabel, DataLayer, Action, sch.Code.ID, fieldLabel, OriginalException.Message);
      }
    }

    /// <summary>
    /// Always reports the wrapped exception's trace rather than this exception's own.
    /// </summary>
    public override string StackTrace {
      get => OriginalException.StackTrace;
    }
  }

  // MxAccessDeniedException is distinct from access exceptions, this exceptions indicates the user does not have the right context to perform the operation.
  public class MxAccessDeniedException : MxException {
    protected string ObjectName;
    protected MxKey  Key;
    protected string SCode;
    protected string Action;
    protected MxFieldSchema sch;

    /// <summary>
    /// Constructors set at most one of Key and SCode; Message checks Key first, then SCode.
    /// </summary>
    public MxAccessDeniedException(ErrorCode errorCode, string objectName) : base(StatusCode.AccessDenied, errorCode) {
      this.Action = ErrorCode2Action(errorCode);
      this.ObjectName = objectName;
      this.Key = null;
      this.SCode = null;
    }

    public MxAccessDeniedException(ErrorCode errorCode, MxFieldSchema sch) : base(StatusCode.AccessDenied, errorCode) {
      this.Action = ErrorCode2Action(errorCode);
      this.sch = sch;
      this.Key = null;
      this.SCode = null;
    }

    public MxAccessDeniedException(ErrorCode errorCode, string objectName, MxKey key) : base(StatusCode.AccessDenied, errorCode) {
      this.Action = ErrorCode2Action(errorCode);
      this.ObjectName = objectName;
      this.Key = key;
      this.SCode = null;
    }

    public MxAccessDeniedException(ErrorCode errorCode, MxFieldSchema sch, MxKey key) : base(StatusCode.AccessDenied, errorCode) {
      this.Action = ErrorCode2Action(errorCode);
      this.sch = sch;
      this.Key = key;
      this.SCode = null;
    }

    /// <summary>
    /// The UDF field code is stored as its ToString() text, so it prints the same as the string
    /// overload would.
    /// </summary>
    public MxAccessDeniedException (ErrorCode errorCode, string objectName, UdfFieldCode code) :
      base(StatusCode.AccessDenied, errorCode) {
        this.Action = ErrorCode2Action (errorCode);
        this.ObjectName = objectName;
        this.SCode = code.ToString ();
        this.Key = null;
      }

    public MxAccessDeniedException(ErrorCode errorCode, string objectName, string scode) : base(StatusCode.AccessDenied, errorCode) {
      this.Action = ErrorCode2Action(errorCode);
      this.ObjectName = objectName;
      this.SCode = scode;
      this.Key = null;
    }

    protected string ErrorCode2Action(ErrorCode code) {
      switch (code) {
        case ErrorCode.CreateAccessDenied:
          return Strings.DataLayerActionCreate;

        case ErrorCode.UpdateAccessDenied:
          return Strings.DataLayerActionUpdate;

        case ErrorCode.DeleteAccessDenied:
          return Strings.DataLayerActionDelete;

        case ErrorCode.ReadAccessDenied:
          return Strings.DataLayerActionRead;

        default:
          return Strings.DataLayerActionRead;
      }
    }

    /// <summary>
    /// With a schema its Code.ID replaces the object name; a key, when present, wins over the
    /// scode.
    /// </summary>
    public override string Message {
      get {
        if (this.sch is null) {
          if (this.Key != null) return string.Format(Strings.AccessDenyKeyMessage, this.Action, this.ObjectName, this.Key);
          return this.SCode is null ? string.Format(Strings.AccessDenyMessage, this.Action, this.ObjectName) : string.Format(Strings.AccessDenySCodeMessage, this.Action, this.ObjectName, this.SCode);
        } else {
          if (this.Key != null) return string.Format(Strings.AccessDenyKeyMessage, this.Action, this.sch.Code.ID, this.Key);
          return this.SCode is null ? string.Format(Strings.AccessDenyMessage, this.Action, this.sch.Code.ID) : string.Format(Strings.AccessDenySCodeMessage, this.Action, this.sch.Code.ID, this.SCode);
        }
      }
    }
  }

  // MxNotSupportedException represents an unsupported method on the particular driver payload.
  //
  // Includes methods not supposed by a particular driver
  //
  //
  public class MxNotSupportedException : MxException {
    /// <summary>
    /// The message is built once here through the public base constructor, so this class needs no
    /// Message override.
    /// </summary>
    public MxNotSupportedException(string method, string paramName, object value)
        : base(string.Format(Strings.NotSupportedMessage, method, paramName, value), StatusCode.Unsuccessful, ErrorCode.NotSupported) { }

    public MxNotSupportedException(string name, string value)
      : base(string.Format(Strings.NotSupportedMethodMessage, name, value), StatusCode.Unsuccessful, ErrorCode.NotSupported) { }

    /// <summary>The operation and the failure named by their error codes, with the value that failed.</summary>
    public MxNotSupportedException(ErrorCode method, ErrorCode reason, object value)
      : this(method.ToString(), reason.ToString(), value) { }
  }

  // GetFieldOptionsException represents an attempt to obtain options from a field, whose type is not a list or option field.
  //
  // Obtaining list of options AND from a non-option field.
  //
  public class GetFieldOptionsException : MxException {
    protected string entityName;
    protected string fieldName;
    protected MxFieldSchema sch;

    // NOTE: We need both to know the specific instance, which caused the exceptoin
    public GetFieldOptionsException(string entityName, string fieldName) 
        : base(StatusCode.Unsuccessful, ErrorCode.FieldNotSupportedGetFieldOptions) {
      this.entityName = entityName;
      this.fieldName = fieldName;
    }

    // NOTE: We need both to know the specific instance, which caused the exceptoin
    public GetFieldOptionsException(MxFieldSchema sch, string fieldName) 
        : base(StatusCode.Unsuccessful, ErrorCode.FieldNotSupportedGetFieldOptions) {
      this.sch = sch;
      this.fieldName = fieldName;
    }

    /// <summary>
    /// The same format is used either way; only the entity name is swapped for the schema's field
    /// ID.
    /// </summary>
    public override string Message {
      get {
        return this.sch is null ? string.Format(Strings.GetFieldOptionsMessage, this.entityName, this.fieldName) : string.Format(Strings.GetFieldOptionsMessage, this.sch.Code.ID, this.fieldName);
      }
    }
  }

  // AuthenticationException represents errors while logging a user into the Sql Server.
  public class AuthenticationException : MxException {
    protected Exception _e;

    public AuthenticationException(ErrorCode errorCode) : base(StatusCode.Authentication, errorCode) { }
    /// <summary>
    /// Wrapping an exception always records InvalidTokenAuth, and its message then reports the
    /// wrapped exception's full ToString() instead of the token text.
    /// </summary>
    public AuthenticationException(Exception e) : base(StatusCode.Authentication, ErrorCode.InvalidTokenAuth) {
      _e = e;
    }

    public override string Message {
      get {
        // A wrapped exception takes priority over the error code in both Message and StackTrace.
        if (!(this._e is null)) return string.Format(Strings.AuthLoginFailedDetail, this._e.ToString());

        switch (this.ErrorCode) {
          case ErrorCode.DbLoginFailAuth: return Strings.AuthCredentialsFailed;
          case ErrorCode.LockedOutAuth: return Strings.AuthLoginLockOut;
          case ErrorCode.UserIdPwdFailAuth: return Strings.AuthUserIdPwdFail;
          case ErrorCode.InvalidTokenAuth: return Strings.AuthInvalidToken;
          case ErrorCode.IncompatibleDbAuth: return Strings.AuthIncompatibleDb;
          default: return Strings.AuthLoginFailed;
        }
      }
    }

    public override string StackTrace {
      get {
        if (this._e != null) return this._e.StackTrace;
        else return base.StackTrace;
      }
    }

  }

    // QueryException is the base class for query errors raised by a driver.
    public abstract class QueryException : MxException {
    public const string SqlDriverName = "Valraria.Model.Access.Sql";
    public const string LegacyDriverName = "MaAccess\\Valraria.Data";
    public const string EvaluatorDriveName = "Valraria.Model.Evaluator";

    protected string DriverName;

    public QueryException (ErrorCode errorCode, string driverName) : base(StatusCode.Query, errorCode) {
      this.DriverName = driverName;
    }

    /// <summary>
    /// Objects of SecureRecordBase type are attributed to the SQL driver; anything else, including
    /// null, is reported as the legacy driver.
    /// </summary>
    public static string DetectDriver(Object o) {
      if (o is SecureRecordBase) {
        return QueryException.SqlDriverName;
      }

      return QueryException.LegacyDriverName;
    }
  }

  // Specialization of QueryException adding a clause for a single reason.
  public abstract class QueryFieldExceptionBase<Q> : QueryException where Q : Clause {
    /// <summary>
    /// Holds the clause that caused the error; the constraint keeps it typed to the subclass's own
    /// kind of clause.
    /// </summary>
    protected Q clause;
    public QueryFieldExceptionBase(ErrorCode ecode, Q clause, string driverName) : base(ecode, driverName) { this.clause = clause; }
  }
}
