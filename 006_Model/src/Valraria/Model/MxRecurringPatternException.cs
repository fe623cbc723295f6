/*
 * Exception for bad recurrence data whose Message depends on the stored error code.
 * InvalidParameter yields the invalid-pattern text, and any other code yields the serialization
 * text. With the parameterless constructor, the field keeps its default enum value.
 */
using System;

namespace Valraria.Model
{
	/// <summary>
	/// Used when the custom pattern contain invalid data
	/// </summary>
	public class MxRecurringPatternException : MxException
	{
		protected ErrorCode  errorCode;
		public MxRecurringPatternException( ErrorCode errorCode )
			: base( StatusCode.Unsuccessful, ErrorCode.Ok )
		{
			this.errorCode = errorCode;
		}

		public MxRecurringPatternException()
			: base( StatusCode.Unsuccessful, ErrorCode.Ok )
		{
		}

		public override string Message
		{
			get
			{
				if ( errorCode.Equals( ErrorCode.InvalidParameter ) )
				{
					return String.Format("The Appointment custom pattern contains invalid recurrence data.");
				}
				else
				{
					return String.Format("Error: Appointment object recurrence data malformed, could not serialize it.");
				}
			}
		}
	}
}
