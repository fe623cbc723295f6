/*
 * Tests the web text helpers. One test reverses Encryptor's hex XOR output by reading its private
 * key field. Others convert between HTML and plain text and check how links are wrapped.
 */
using System.Globalization;
using System.Reflection;
using System.Text;
using Valraria.SharedUtilities.WebEncryption;
using Xunit;

namespace Valraria.SharedUtilities.Tests
{
    public class WebTextTests
    {
        [Fact]
        public void WebEncryptionRoundTrip()
        {
            string encrypted = new Encryptor().Encrypt("Secret: 42 & more");
            Assert.Matches("^([0-9A-F]{2})+$", encrypted);

            // Undo it as the readers of these strings do: each hex pair XOR the key character at
            // (position + 1) modulo the key length.
            string key = (string)typeof(Encryptor).GetField("ph", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            StringBuilder decrypted = new StringBuilder();
            for (int i = 0; i < encrypted.Length / 2; i++)
            {
                // Each pair of hex digits is one encrypted character. It is XORed with the key
                // character one place further on, and the index wraps at the key length.
                int value = int.Parse(encrypted.Substring(2 * i, 2), NumberStyles.HexNumber);
                decrypted.Append((char)(value ^ key[(i + 1) % key.Length]));
            }
            Assert.Equal("Secret: 42 & more", decrypted.ToString());
        }

        [Fact]
        public void HtmlToTextAndBack()
        {
            HtmlUtils utils = new HtmlUtils();
            string html = "<html><head><title>T</title></head><body><p>Hello &amp; <b>welcome</b></p>\r\n"
                + "<div>a &lt; b&nbsp;c</div><script>run()</script><ul><li>one</li><li>two</li></ul></body></html>";
            // Title and script text are dropped and entities are decoded. The div and the list
            // items each start a new line.
            Assert.Equal("Hello & welcome\n a < b c\none\ntwo", utils.Html2PlainText(html));

            string back = utils.PlainText2Html("a < b\n\n\"q\"");
            // Each line becomes a Span followed by BR. An empty line becomes &nbsp;, and the
            // output ends with </P> but has no opening tag.
            Assert.Equal("<Span>a &lt; b</Span><BR><Span>&nbsp;</Span><BR><Span>&quot;q&quot;</Span><BR></P>", back);
            // Converting back turns the &nbsp; line into a single space, so the round trip does
            // not give back the exact input.
            Assert.Equal("a < b\n \n\"q\"", utils.Html2PlainText(back));
        }

        [Fact]
        public void LinksAreWrappedOnceWithoutTheEscapedQuote()
        {
            // The URL is wrapped in placeholder markers only once. The &quot; escapes on either
            // side stay outside the link.
            Assert.Equal("<Span>&quot;****Place Holder**** http://www.x.com*** End Place Holder ***http://www.x.com*END*&quot;</Span><BR></P>",
                new HtmlUtils().PlainText2Html("\"http://www.x.com\""));
        }
    }
}
