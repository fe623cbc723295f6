using Valraria.Model;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>Attachment records compared by value, as a change check compares an edited record with its loaded copy.</summary>
    public class AttachmentEqualityTests : OnContext
    {
        [Fact]
        public void Attachment_EqualsAnotherAttachmentWithTheSameValues()
        {
            var schema = new AttachmentSchema(Context, new FieldCode("Attachment"));
            var loaded = schema.CreateObject<IAttachmentObject>();
            var edited = schema.CreateObject<IAttachmentObject>();
            loaded.Property<IStringValue>(StringTableLoader.GetString(54801)).Value = "minutes.docx";
            edited.Property<IStringValue>(StringTableLoader.GetString(54801)).Value = "minutes.docx";

            Assert.True(edited.Equals(loaded));
        }
    }
}
