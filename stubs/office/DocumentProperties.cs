// Stand-in for the Office core library (office.dll, Microsoft.Office.Core): this is not the real library.
// A document's custom properties, as the Word add-in reads and writes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoDocProperties
    {
        msoPropertyTypeNumber = 1,
        msoPropertyTypeBoolean = 2,
        msoPropertyTypeDate = 3,
        msoPropertyTypeString = 4,
        msoPropertyTypeFloat = 5
    }

    public interface DocumentProperty
    {
        string Name { get; set; }
        MsoDocProperties Type { get; set; }
        object Value { get; set; }
        void Delete();
    }

    public interface DocumentProperties : IEnumerable
    {
        int Count { get; }
        DocumentProperty this[object Index] { get; }
        DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null);
    }

    /// <summary>A document's custom properties, held in memory by a stand-in host.</summary>
    public class DocumentPropertiesClass : DocumentProperties
    {
        internal readonly List<DocumentPropertyClass> Items = new List<DocumentPropertyClass>();

        public int Count { get { return Items.Count; } }

        public DocumentProperty this[object Index]
        {
            get
            {
                DocumentProperty prop = Index is string
                    ? Items.Find(p => string.Equals(p.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
                    : Items[Convert.ToInt32(Index) - 1];
                if (prop == null)
                    throw new ArgumentException("No such property: " + Index);
                return prop;
            }
        }

        /// <summary>
        /// LinkToContent and LinkSource are ignored, and Type falls back to a string property.
        /// Office needs Type and Value for a property that is not linked to content, and a
        /// LinkSource for a linked one.
        /// </summary>
        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            if (Items.Exists(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("The property already exists: " + Name);
            DocumentPropertyClass prop = new DocumentPropertyClass(this);
            prop.Name = Name;
            prop.Type = Type is MsoDocProperties ? (MsoDocProperties)Type : MsoDocProperties.msoPropertyTypeString;
            prop.Value = Value;
            Items.Add(prop);
            return prop;
        }

        public IEnumerator GetEnumerator()
        {
            return Items.ToArray().GetEnumerator();
        }
    }

    public class DocumentPropertyClass : DocumentProperty
    {
        private readonly DocumentPropertiesClass m_Owner;

        public DocumentPropertyClass(DocumentPropertiesClass owner)
        {
            m_Owner = owner;
        }

        public string Name { get; set; }
        public MsoDocProperties Type { get; set; }
        public object Value { get; set; }

        public void Delete()
        {
            m_Owner.Items.Remove(this);
        }
    }
}
