/*
 * Checks that MultiLineInput takes in a posted value and reports a change only when that value
 * differs from the text it already holds. It also checks that HtmlMultiLineInputAdapter renders
 * the held text back out.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web.UI;
using System.Web.UI.MobileControls.Adapters;
using MiveNex;
using Xunit;

namespace MiveNex.Tests
{
    public class MultiLineInputTests
    {
        // The job: a posted multi-line text is taken in, kept with its line breaks, and rendered back as a textarea.
        [Fact]
        public void PostedTextRendersAsTextareaWithItsLines()
        {
            var input = new MultiLineInput { ID = "note", Rows = 3, Cols = 20 };
            bool changed = false;
            input.TextChanged += delegate { changed = true; };

            var post = new NameValueCollection { { "note", "first <line>\r\nsecond" } };
            // The posted value differs from the empty starting text, so LoadPostData reports a
            // change. The handler fires only once RaisePostDataChangedEvent is called.
            Assert.True(input.LoadPostData("note", post));
            input.RaisePostDataChangedEvent();
            Assert.True(changed);
            // The held text keeps the line break as this token in place of the CRLF.
            Assert.Equal("first <line>&nlch;second", input.Text);

            var adapter = new HtmlMultiLineInputAdapter();
            ((ControlAdapter)adapter).Control = input;
            var text = new StringWriter();
            adapter.Render(new HtmlMobileTextWriter(text));

            // Rendering turns the token back into CRLF and escapes the angle brackets.
            Assert.Equal("<textarea name=\"note\" cols=\"20\" rows=\"3\" id=\"note\">first &lt;line&gt;\r\nsecond</textarea><br />", text.ToString());
        }

        [Fact]
        public void UnchangedTextRaisesNoChange()
        {
            var input = new MultiLineInput { ID = "note", TextValue = "a\r\nb" };
            // The posted text equals the held text, so no change is reported.
            Assert.False(input.LoadPostData("note", new NameValueCollection { { "note", "a\r\nb" } }));
        }
    }
}
