/*
 * Exception carrying an optional appointment id and number, raised with an Unsuccessful status.
 * Message includes both only when the id has non-whitespace text and the number is present. For
 * example, id "A" with number 2 gives "The appointment A 2 ...", while a missing number gives the
 * generic text.
 */
using System;

namespace Valraria.Model
{
	/// <summary>
	/// Used when attempting to remove an instance from a recurring appointment series.
	/// </summary>
	public class MxAppointmentDeletionException : MxException
	{
		protected string id;
		protected int? number;
		public MxAppointmentDeletionException()
			: base( StatusCode.Unsuccessful, ErrorCode.Ok )
		{
		}

		public MxAppointmentDeletionException( string id, int? number )
			: base( StatusCode.Unsuccessful, ErrorCode.Ok )
		{
			this.id = id;
			this.number = number;
		}

		public override string Message
		{
			get
			{
				if ( !String.IsNullOrWhiteSpace( id ) && number.HasValue )
				{
					return String.Format( "The appointment {0} {1} is not an instance in a recurring appointment series.", id, number );
				}
				else
				{
					return String.Format( "The appointment is not an instance in a recurring appointment series." );

				}
			}
		}
	}
}
