using System;
using System.Web.UI;
using System.Web.UI.MobileControls;

using System.Collections.Specialized;

namespace MiveNex
{
    public class MultiLineInput : TextBox, IPostBackDataHandler
    {
        public const string strRowsConstName = "Rows";
        public const string strColsConstName = "Cols";

        public int Rows
        {
            get
            {
                // Kept in ViewState so the value survives postbacks without being set again.
                object obj = ViewState[strRowsConstName];

                //  Return a default value of 0 if property has not been set.
                if (obj == null)
                    return 0;

                return (int)obj;
            }

            set
            {
                // Zero is allowed and is also what an unset Rows returns.
                if (value < 0)
                    throw new System.ArgumentOutOfRangeException(strRowsConstName, (object)value, "Negative!");

                ViewState[strRowsConstName] = value;
            }
        } // Rows

        public int Cols
        {
            get
            {
                object obj = ViewState[strColsConstName];

                //	Return a default value of 0 if property has not been set.
                if (obj == null)
                    return 0;

                return (int)obj;
            }

            set
            {
                // Zero is allowed and is also what an unset Cols returns.
                if (value < 0)
                    throw new System.ArgumentOutOfRangeException(strColsConstName, (object)value, "Negative!");

                ViewState[strColsConstName] = value;
            }
        } // Cols

        public string TextValue
        {
            get
            {

                // Text stores line breaks as the "&nlch;" marker, so CRLF pairs are restored here;
                // a lone "\n" was never replaced on the way in and passes through unchanged.
                return this.Text.Replace("&nlch;", "\r\n");
            }
            set
            {
                // A null value throws here, since Replace is called on it directly.
                this.Text = value.Replace("\r\n", "&nlch;");
            }
           
        }

        #region IPostBackDataHandler Members
        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // get saved state and compare it to new state
            string savedText = TextValue;
            string newText = postCollection[postDataKey];
            // The comparison runs on the decoded TextValue, so posted text with CRLF line breaks
            // matches saved text that holds the marker.
            if ((savedText == null) || !(savedText.Equals(newText)))
            {
                // Text is different 
                // so save it and return true so RaisePostDataChangedEvent will be called  
                // in which OnTextChanged will be called, which will raise event TextChanged
                TextValue = newText;
                // Returning true makes the page call RaisePostDataChangedEvent later, after all
                // controls have loaded their post data.
                return true;
            }
            else
            {
                // text has not changed,return false so RaisePostDataChangedEvent will not be called  
                return false;
            }
        }
        #endregion

        #region IPostBackDataHandler Members


        public event EventHandler TextChanged;

        public virtual void RaisePostDataChangedEvent()
        {
            OnTextChanged(EventArgs.Empty);
        }

        protected virtual void OnTextChanged(EventArgs e)
        {
            // With no subscribers the event is null, and invoking it would throw.
            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
        }

        
        #endregion
    } // class MultiLineInput
}
