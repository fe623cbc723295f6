using System;
using System.Collections.Generic;

namespace Valraria.Import.CSVImport.GlobalEdit
{
    #region JSON Serialization Classes

    /// This is the main serializable object that is stored in the GlobalEdit table in database and in the front-end.
    /// It is deserialized (and validated on the back-end) to be converted to a supported format to be processed correctly.
    public class GlobalEditPackage
    {
        /// Gets or sets the Global Options.
        /// <value>The JSON model for Global Options.</value>
        public GlobalEditOptions GlobalOptions { get; set; }

        /// Gets or sets the fields of the global edit.
        /// <value>The fields to be Global Edited.</value>
        public List<GlobalEditField> Fields { get; set; }

        /// Gets or sets the global edit entity.
        /// <value>The entity that is targeted to be Global Edited.</value>
        public string Entity { get; set; }

        /// Gets or sets the Global Edit note of the entity (if applicable).
        /// <value>The Note that is targeted to be Global Edited.</value>
        public string Note { get; set; }

        /// <summary>
        /// Note details applied together with the edited fields; may be null when there is no note.
        /// </summary>
        public GlobalEditNote GlobalNote { get; set; }

        /// <summary>
        /// Carries the package's default flag as it arrives in JSON.
        /// </summary>
        public Boolean IsDefault { get; set; }
    }

    /// This is the object that stores the updating method
    public class GlobalEditOptions
    {
    }

    /// This is object that dictates which fields are to be processed.
    public class GlobalEditField
    {
        /// This string is used to identify the field as the Valraria Field.
        /// ie. Lead/Logo.
        public string MaxFieldKey { get; set; }

        /// This JSON object stores the Replace Options.
        public GlobalEditFieldRule MaxFieldRule { get; set; }

        /// This JSON object stores the values to be either merged or replaced with the merge options provided.
        /// ie. Lead/Logo - Value >> The currently inputed logo lead that is about to be replaced.
        public object MaxFieldValue { get; set; }

        /// <summary>
        /// Type name supplied alongside the key, held as plain text.
        /// </summary>
        public string MaxFieldType { get; set; }
    }

    /// <summary>
    /// Body of a note plus its access and category values, all carried as strings.
    /// </summary>
    public class GlobalEditNote
    {
        public string Body { get; set; }
        public string FullAccess { get; set; }
        public string ReadAccess { get; set; }
        public string Category { get; set; }
    }

    #endregion
}
