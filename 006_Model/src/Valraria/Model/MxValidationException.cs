/*
 * Field validation exception raised with an Unsuccessful status, a caller-chosen error code and
 * the schema involved. Message maps each listed code to a fixed sentence, most naming the schema's
 * Code.ID, and returns an empty string for any other code.
 */
namespace Valraria.Model
{
	public class MxValidationException : MxFieldException
	{
		public MxValidationException(MxFieldSchema schema, ErrorCode errorCode)
			: base(StatusCode.Unsuccessful, errorCode, schema)
		{
		}

		public override string Message
		{
			get
			{
				switch (ErrorCode)
				{
					case ErrorCode.InvalidProcessSetupKey: return string.Format("ID of Process Setup in '{0}' is not valid.", schema.Code.ID);
					case ErrorCode.InvalidProcessStageSetupKey: return string.Format("ID of Process Stage Setup in '{0}' is not valid.", schema.Code.ID);
					case ErrorCode.ProcessStageSetupKeyIdProcessSetupKeyIdNotEqual: return string.Format("Process Stage Setup does not belong to Process Setup in '{0}'.", schema.Code.ID);
					// Paired cases share one message: the two missing-key codes, the name codes
					// and the applies-to codes each produce the same text.
					case ErrorCode.MissingProcessSetupKey:
					case ErrorCode.MissingProcessStageSetupKey: return string.Format("Process Setup ID is not specified in '{0}'.", schema.Code.ID);
					case ErrorCode.MissingSchemaName:
					case ErrorCode.MissingFolderName: return string.Format("Property name is not specified in '{0}'.", schema.Code.ID);
					// This is the only listed message that does not name the schema's code.
					case ErrorCode.MissingSchemaType: return string.Format("Schema type is not specified.");
					case ErrorCode.InvalidSchemaType: return string.Format("Schema Type is '{0}' is not valid.", schema.Code.ID);
					case ErrorCode.MissingSchemaAppliesTo:
					case ErrorCode.MissingFolderAppliesTo: return string.Format("'Applies To' is not specified in '{0}'.", schema.Code.ID);
					case ErrorCode.InvalidSchemaAppliesTo:
					case ErrorCode.InvalidFolderAppliesTo: return string.Format("'Applies To' field in '{0}' is not valid.", schema.Code.ID);
					case ErrorCode.MissingUDFItemValue: return string.Format("Item value is not specified for UDF '{0}'.", schema.Code.ID);
					// Codes not listed give an empty message rather than any fallback text.
					default: return "";
				}
			}
		}
	}
}
