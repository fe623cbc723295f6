using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using RenvaZa;
using Valraria.Data;

using Valraria.Wireless.mvc;
using Valraria.Wireless.mvc.Models.Shared;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace Valraria.Wireless.mvc.Classes.SearchField
{
    /// <summary>
    /// Base for every search prompt field. Subclasses read a saved value set into form state and
    /// write the user's input back through SetValues.
    /// </summary>
    [Serializable]
    public abstract class SearchField : ISearchField<SearchCondition>
    {
        private string m_ConditionSign = null;

        /// <summary>
        /// Sets the search field values from the value set.
        /// </summary>
        /// <param name="vs">The new values.</param>
        /// <param name="strResMgr">Resource used to convert keys into real values.</param>
        public abstract void SetValues(ValueSet vs, StrResourceMgr strResMgr);

        /// <summary>
        /// Gets or sets the type of the field.
        /// </summary>
        /// <value>The type of the field.</value>
        public string FieldType { get; set; }

        /// <summary>
        /// Gets or sets the id that contains only safe alphabetic and numeric characters.
        /// </summary>
        /// <value>The id.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets the escaped/url-safe version of the id
        /// </summary>
        public string EscapedId
        {
            get
            {
                // Only "=" is replaced, so "a=b" becomes "a_b". Any other character in Id passes
                // through unchanged.
                return this.Id.Replace("=", "_");
            }
        }

        /// <summary>
        /// Gets or sets the label that is displayed in search prompts.
        /// </summary>
        /// <value>The label.</value>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the search conditions.
        /// </summary>
        /// <value>The conditions.</value>
        public List<SearchCondition> Conditions { get; set; }

        /// <summary>
        /// Gets the condition sign.
        /// </summary>
        /// <value>The condition sign.</value>
        public string ConditionSign
        {
            get
            {
                return m_ConditionSign;
            }
        }

        /// <summary>
        /// True shows "=". False shows the HTML entity for the not-equal sign, so the value is
        /// meant to be rendered as HTML.
        /// </summary>
        protected void SetConditionSign(bool equal)
        {
            m_ConditionSign = (equal ? "=" : "&ne;");
        }

        /// <summary>
        /// Stores the given text as the sign without changing it.
        /// </summary>
        protected void SetConditionSign(string customCondition)
        {
            m_ConditionSign = customCondition;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [prompt enabled].
        /// </summary>
        /// <value><c>true</c> if [prompt enabled]; otherwise, <c>false</c>.</value>
        public bool PromptEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [match all].
        /// </summary>
        /// <value><c>true</c> if [match all]; otherwise, <c>false</c>.</value>
        public bool MatchAll { get; set; }

        /// <summary>
        /// Gets or sets the text displayed on list when it is selected.
        /// </summary>
        /// <value>The not assigned label.</value>
        public string NoValueAssignedDisplayValue
        {
            get
            {
                return MxSearchString.NoValueAssignedValue;
            }
        }

        /// <summary>
        /// Gets or sets the string representaion of selecting the <see cref="NoValueAssignedDisplayValue" />.
        /// </summary>
        /// <value>The not assigned value.</value>
        public string NoValueAssignedFieldValue
        {
            get
            {
                return MxSearchString.NoValueAssignedCode;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchField" /> class.
        /// </summary>
        public SearchField()
        {
            this.Id = "";
            this.Label = "";
            this.MatchAll = true;
            this.Conditions = new List<SearchCondition>();
            // A new field shows the equal sign until a value set's IsEqual is loaded.
            SetConditionSign(true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchField" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="label">The label.</param>
        public SearchField(string id, string label)
        {
            this.Id = id;
            this.Label = label;
            this.MatchAll = true;
            this.Conditions = new List<SearchCondition>();
            // Same defaults as the parameterless constructor: match all, no conditions, equal
            // sign.
            SetConditionSign(true);
        }

        /// <summary>
        /// Gets or sets Name of the view to use to display this search criteria
        /// </summary>
        public String ViewName { get; set; }

        /// <summary>
        /// Throws a ValidationException with the text specified, prefixed with the ID of the current field to indicate an error for this field.
        /// </summary>
        /// <param name="p">Text of the error</param>
        protected void ValidationError(string p)
        {
            // The message is "ErrorFor" + EscapedId + "|" + text, for example "ErrorForabc|Invalid
            // date". Whatever reads it can split on the first "|" to find the field. This method
            // always throws.
            throw new ValidationException("ErrorFor" + this.EscapedId + "|" + p);
        }
    }
}
