/*
 * Checks how BinaryColumnBinding puts a binary field into an outgoing row. Write binds a VarBinary
 * column named Data at ordinal 0 and lets WriteFrom store through a setter into a one-slot array,
 * which the tests then inspect.
 */
using System;
using System.Data;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>How a binary field is put into the row that a write sends to the server.</summary>
    public class BinaryFieldWriteTests : OnContext
    {
        private object[] Write(IBinaryField field)
        {
            var row = new object[1];
            var binding = new SecureRecordBase.BinaryColumnBinding("Data", new SecureRecordBase.DataColumn(0, "Data", null, SqlDbType.VarBinary));
            binding.WriteFrom((ordinal, value) => row[ordinal] = value, field);
            return row;
        }

        [Fact]
        public void NullableBinaryField_HoldingBytesWritesThem()
        {
            var field = new BinarySchema(Context, new FieldCode("Data")) { Nullable = true }.CreateObject<IBinaryField>();
            var bytes = new byte[] { 1, 2, 3 };
            field.Value = bytes;

            // Assert.Same shows that the field's own array is written, not a copy.
            Assert.Same(bytes, Write(field)[0]);
        }

        [Fact]
        public void NullableBinaryField_WithoutBytesWritesDatabaseNull()
        {
            var field = new BinarySchema(Context, new FieldCode("Data")) { Nullable = true }.CreateObject<IBinaryField>();

            // A nullable field never given bytes writes DBNull.Value.
            Assert.Same(DBNull.Value, Write(field)[0]);
        }
    }
}
