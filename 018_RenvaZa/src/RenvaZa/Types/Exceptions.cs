using System;

namespace RenvaZa
{
    /// <summary>A value typed into a preferences form that can't be saved; its message is shown to the user.</summary>
    public class ArgumentInvalidException : Exception
    {
        public ArgumentInvalidException(string message) : base(message) { }
    }

    /// <summary>The alarm lead time of the calendar preferences is out of range.</summary>
    public class InvalidAlarmLeadValueException : Exception
    {
        public InvalidAlarmLeadValueException(string message) : base(message) { }
    }

    /// <summary>An entry type that has no key-field list.</summary>
    public class InvalidEntryTypeException : Exception
    {
        public InvalidEntryTypeException() : base("The entry type has no key fields.") { }
    }
}
