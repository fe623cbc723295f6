using System;

namespace Valraria
{
	namespace ModuleLoad
	{
		// Declare our ModuleLoad exceptions.
		/// <summary>
		/// Indicates that a platform module encountered a problem while loading or unloading.
		/// </summary>
		[Serializable()]
		internal class ModuleLoadException : System.Exception
		{
			/// <summary>
			/// A nested exception occurred after the primary exception that caused the C++ module to fail to load.
			/// </summary>
			public const string NestedExceptionUserMsg = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

			/// <summary>
			/// Serialisation constructor, needed for a Serializable exception to cross AppDomain
			/// boundaries.
			/// </summary>
			protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
				: base(info, context) { }

			public ModuleLoadException(string message, System.Exception inner)
				: base(message, inner) { }

			public ModuleLoadException(string message)
				: base(message) { }
		}

		/// <summary>
		/// Indicates that a platform module encountered a problem while loading or unloading, and 
		/// that the handling of the problem produced another exception.
		/// </summary>
		[Serializable()]
		internal class ModuleLoadExceptionHandlerException : ModuleLoadException
		{
			/// <summary>
			/// Placeholders are type, message, primary (inner) exception and nested exception, in
			/// that order.
			/// </summary>
			private const string m_exceptionMessage =
			"\n"                                        +
			"{0}: {1}\n"                                +
			"--- Start of primary exception ---\n"      +
			"{2}\n"                                     +
			"--- End of primary exception ---\n"        +
			"\n"                                        +
			"--- Start of nested exception ---\n"       +
			"{3}\n"                                     +
			"--- End of nested exception ---\n";

			private System.Exception m_nestedException;

			protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
				: base(info, context)
			{
				// The nested exception is restored under the same name GetObjectData writes;
				// renaming one side breaks deserialisation.
				this.NestedException = ((System.Exception)(info.GetValue("NestedException", typeof(System.Exception))));
			}

			public ModuleLoadExceptionHandlerException(string message, System.Exception inner,
																		 System.Exception nested)
				: base(message, inner)
			{
				this.NestedException = nested;
			}

			public System.Exception NestedException
			{
				get
				{
					return m_nestedException;
				}
				set
				{
					m_nestedException = value;
				}
			}

			public override string ToString()
			{
				Exception m_inner = this.InnerException;
				// Missing inner or nested exceptions print as empty sections rather than failing
				// the format.
				string inner = (m_inner != null) ? this.InnerException.ToString() : string.Empty;

				Exception p = this.NestedException;
				string nested = (p != null) ? this.NestedException.ToString() : string.Empty;

				object[] args = new object[4];
				// The runtime type is printed, so subclasses show their own name.
				args[0] = this.GetType();
				args[1] = this.Message ?? string.Empty;
				args[2] = inner ?? string.Empty;
				args[3] = nested ?? string.Empty;
				return string.Format(m_exceptionMessage, args);
			}

			#region Serialization
			[System.Security.SecurityCritical()]
			public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			{
				base.GetObjectData(info, context);
				// Stored with declared type Exception so deserialisation can read it back with
				// that type.
				info.AddValue("NestedException", this.NestedException, typeof(System.Exception));
			}
			#endregion
		}
	}
}
