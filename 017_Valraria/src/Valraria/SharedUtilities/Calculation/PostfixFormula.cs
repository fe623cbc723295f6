/*
 * Compiles a typed expression tree into a flat postfix list of constants, field references and
 * typed operations, stores that list as a Base64 binary string, and runs it on one record's values
 * with an object stack. The tree constructor visits children before their node, so every operation
 * follows the items that produce its operands. The string constructor rebuilds the same list from
 * GetBase64String output, so the enums' byte values are the stored format. GetIndexedFields must
 * run before Evaluate to give every field item its fieldIndex, the position the caller's value
 * lists must follow. GetFieldIndexTable then maps UDF type ids to those positions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Valraria.SharedUtilities.Calculation
{
    internal class PostfixFormula
    {
        /// <summary>
        /// Written as one byte in front of every stored item. The byte comes from the member's
        /// position (CONST 0, OPERATION 1, FIELD 2), so reordering these members would misread
        /// strings already stored.
        /// </summary>
        public enum ItemType { CONST, OPERATION, FIELD };

        /// <summary>
        /// Stored as the byte after the item type (NUMERIC 0, STRING 1). It decides whether a
        /// double or a counted char run follows.
        /// </summary>
        private enum ConstType { NUMERIC, STRING };

        /// <summary>
        /// Each operation item stores its member's position as one byte, so a new member belongs at
        /// the end. Inserting one earlier would shift every later opcode in stored formulas. The
        /// prefix names the type of the left operand that AddElements matched on, not the result
        /// type. A trailing 2 or 3 marks the argument count of a function whose last argument is
        /// optional.
        /// </summary>
        private enum OperationType
        {
            OP_STR_IF, OP_NUM_IF, OP_DATE_IF, OP_COND_IF, OP_NUM_ADD, OP_STR_ADD,
            OP_NUM_SUBTRACT, OP_DATE_SUBTRACT, OP_NUM_MULTIPLY, OP_NUM_DIVIDE,
            OP_STR_EQUAL, OP_NUM_EQUAL, OP_DATE_EQUAL, OP_STR_NOT_EQUAL,
            OP_NUM_NOT_EQUAL, OP_DATE_NOT_EQUAL, OP_STR_GREATER, OP_NUM_GREATER,
            OP_DATE_GREATER, OP_STR_LESS, OP_NUM_LESS, OP_DATE_LESS,
            OP_STR_GREATEREQUAL, OP_NUM_GREATEREQUAL, OP_DATE_GREATEREQUAL,
            OP_STR_LESSEQUAL, OP_NUM_LESSEQUAL, OP_DATE_LESSEQUAL,
            OP_COND_OR, OP_COND_AND, OP_COND_NOT,
            OP_NUM_UNARY_MINUS,
            OP_DATE_SUBTRACT_NUM, OP_DATE_ADD_NUM, OP_NUM_ADD_DATE,
            OP_NUM_ROUND, OP_NUM_ROUND2, OP_NUM_CEILING, OP_NUM_CEILING2, OP_NUM_FLOOR, OP_NUM_FLOOR2,
            OP_STR_MID2, OP_STR_MID3, OP_STR_SUBST, OP_STR_LEN, OP_STR_SEARCH2, OP_NUM_TEXT, OP_NUM_TEXT2, OP_STR_VALUE,
            OP_NUM_DATE, OP_DATE_DAY, OP_DATE_MONTH, OP_DATE_YEAR, OP_DATE_DAYOFWEEK, OP_STR_SEARCH3
        };

        /// <summary>
        /// For BASIC kinds the two ids are a client type and a field id; for UDF kinds they are a
        /// data machine id and a sequence number, as AddElements fills them. The BASIC/UDF split
        /// also decides which value list Evaluate reads.
        /// </summary>
        public enum FieldType { BASIC_NUMERIC, UDF_NUMERIC, BASIC_ALPHA, UDF_ALPHA, BASIC_DATE, UDF_DATE };

        /// <summary>
        /// Common base of the postfix entries. itemType lets Evaluate and the decoder choose the
        /// subclass by switching on a value instead of testing types.
        /// </summary>
        public abstract class Item
        {
            public ItemType itemType;

            /// <summary>
            /// Writes the type byte and then the body. The BinaryReader constructors read only the
            /// body, because the decoding loop has already consumed the type byte to pick the
            /// class.
            /// </summary>
            public abstract void writeToBinary(BinaryWriter b);
        }

        private class ConstItem : Item
        {
            public ConstType constType;
            public double numValue;
            public string strValue;

            /// <summary>
            /// AddElements passes 0 or "" for the value slot that the constant's type does not use.
            /// </summary>
            public ConstItem(ConstType t, double num, string str)
            {
                itemType = ItemType.CONST;
                constType = t;
                numValue = num;
                strValue = str;
            }

            /// <summary>
            /// Reads only the body after the type byte. A string is a ushort char count followed by
            /// that many chars decoded through the reader's encoding, so a count of 0 yields an
            /// empty string. Any other ConstType byte leaves both values at their defaults.
            /// </summary>
            public ConstItem(BinaryReader b)
            {
                itemType = ItemType.CONST;
                constType = (ConstType)b.ReadByte();
                if (constType == ConstType.NUMERIC)
                {
                    numValue = b.ReadDouble();
                }
                else if (constType == ConstType.STRING)
                {
                    ushort length = b.ReadUInt16();
                    StringBuilder builder = new StringBuilder(length);
                    builder.Append(b.ReadChars(length));
                    strValue = builder.ToString();
                }
            }

            public override void writeToBinary(BinaryWriter b)
            {
                b.Write((byte)itemType);
                b.Write((byte)constType);
                if (constType == ConstType.NUMERIC)
                {
                    b.Write(numValue);
                }
                else if (constType == ConstType.STRING)
                {
                    // Text longer than 65535 chars is cut to its first 65535 so the count fits the
                    // ushort prefix. Only that prefix survives a save and reload.
                    int length = strValue.Length;
                    if (length > 65535) 
                    {
                        length = 65535;
                    }
                    b.Write((ushort)length);
                    // The chars go through the writer's encoding together, so the length counts
                    // chars, not bytes. Reading must use ReadChars with the same count.
                    b.Write(strValue.ToCharArray(0, length));
                }
            }
        }

        /// <summary>
        /// An operation carries only its opcode. Its operands are whatever the earlier items left
        /// on the evaluation stack.
        /// </summary>
        private class OpItem : Item
        {
            public OperationType opType;

            public OpItem(OperationType t)
            {
                itemType = ItemType.OPERATION;
                opType = t;
            }

            public OpItem(BinaryReader b)
            {
                itemType = ItemType.OPERATION;
                opType = (OperationType)b.ReadByte();
            }

            /// <summary>
            /// Each operation is two bytes: item type, then opcode.
            /// </summary>
            public override void writeToBinary(BinaryWriter b)
            {
                b.Write((byte)itemType);
                b.Write((byte)opType);
            }
        }

        /// <summary>
        /// A reference to a record value, identified by two ids whose meaning depends on fieldType.
        /// It is public because GetIndexedFields hands these items to callers.
        /// </summary>
        public class FieldItem : Item
        {
            public FieldType fieldType;
            public uint dataMachineOrTableId;
            public uint sequenceOrFieldId;
            /// <summary>
            /// Index into the basic or UDF value list that Evaluate receives. It is not serialized,
            /// so it stays 0 after construction or decoding until GetIndexedFields assigns it.
            /// </summary>
            public int fieldIndex;

            /// <summary>
            /// For standard fields AddElements passes the client type and field id; for UDFs it
            /// passes the data machine id and sequence number.
            /// </summary>
            public FieldItem(FieldType t, uint id1, uint id2)
            {
                itemType = ItemType.FIELD;
                fieldType = t;
                dataMachineOrTableId = id1;
                sequenceOrFieldId = id2;
            }

            /// <summary>
            /// Reads the kind byte and two 32-bit ids, the 9-byte body that writeToBinary emits
            /// after the type byte.
            /// </summary>
            public FieldItem(BinaryReader b)
            {
                itemType = ItemType.FIELD;
                fieldType = (FieldType)b.ReadByte();
                dataMachineOrTableId = b.ReadUInt32();
                sequenceOrFieldId = b.ReadUInt32();
            }

            public override void writeToBinary(BinaryWriter b)
            {
                b.Write((byte)itemType);
                b.Write((byte)fieldType);
                b.Write(dataMachineOrTableId);
                b.Write(sequenceOrFieldId);
            }

            /// <summary>
            /// Builds a text key from the two ids, prefixed with "B " for standard fields. For
            /// example, a BASIC field with ids 3 and 17 gives "B 3 17", and a UDF with 5 and 42
            /// gives "5 42".
            /// </summary>
            public string numericKey()
            {
                string r = "";
                if (fieldType == FieldType.BASIC_ALPHA ||
                    fieldType == FieldType.BASIC_DATE ||
                    fieldType == FieldType.BASIC_NUMERIC)
                {
                    r = "B ";
                }
                r = r + dataMachineOrTableId.ToString() + " " + sequenceOrFieldId.ToString();
                return r;
            }
        }

        /// <summary>
        /// The formula in postfix order: operands first, then the operation that consumes them.
        /// </summary>
        private List<Item> elements;
        /// <summary>
        /// Deduplicated standard fields in first-use order, where list position equals fieldIndex.
        /// It is null until GetIndexedFields builds it.
        /// </summary>
        private List<FieldItem> m_basicFields;
        /// <summary>
        /// Deduplicated UDF fields in first-use order, where list position equals fieldIndex. It is
        /// null until GetIndexedFields builds it.
        /// </summary>
        private List<FieldItem> m_udfs;
        /// <summary>
        /// Maps a resolved UDF typeID to its position in the UDF value list. It is built lazily by
        /// GetFieldIndexTable.
        /// </summary>
        private Dictionary<int, int> m_fieldIndexTable;
        /// <summary>
        /// Holds the ids passed to the decoding constructor; the tree constructor sets both to 0.
        /// This class only stores them.
        /// </summary>
        public uint m_calcUdfDataMachineID;
        public uint m_calcUdfSequenceNumber;
        public TableID m_recordType;


        /// <summary>
        /// Appends a subtree in postfix form by recursing into the left, mid and right children
        /// before handling the node, so a - b becomes a, b, subtract. A node with a token is a leaf
        /// constant or field. A node without one is an operation. Its opcode is picked from the
        /// left child's return type and refined by the right child's type, a missing right child
        /// (one argument) or a present mid child (three arguments).
        /// </summary>
        private void AddElements(ExpressionTree node)
        {
            if (node.m_left != null)
                AddElements(node.m_left);
            if (node.m_mid != null)
                AddElements(node.m_mid);
            if (node.m_right != null)
                AddElements(node.m_right);
            if (node.m_token != null)
            {
                Token t = node.m_token;
                TokenType tt = t.m_tokenType;
                if (tt == TokenType.CONST_NUM)
                {
                    elements.Add(new ConstItem(ConstType.NUMERIC, t.m_numValue, ""));
                }
                else if (tt == TokenType.CONST_STR)
                {
                    elements.Add(new ConstItem(ConstType.STRING, 0, t.m_strValue));
                }
                else if (tt == TokenType.FIELD_DATE)
                {
                    Field f = t.m_field;
                    // A field whose data machine id and sequence number are both 0 is treated as
                    // standard and keyed by client type and field id. Any other field is a UDF
                    // keyed by its two ids. The same test is repeated for numeric and text fields
                    // below.
                    if (f.dataMachineID == 0 && f.sequenceNumber == 0)
                    {
                        elements.Add(new FieldItem(FieldType.BASIC_DATE, (uint)f.fieldClientType, f.fieldID));
                    }
                    else
                    {
                        elements.Add(new FieldItem(FieldType.UDF_DATE, f.dataMachineID, f.sequenceNumber));
                    }
                }
                else if (tt == TokenType.FIELD_NUM)
                {
                    Field f = t.m_field;
                    if (f.dataMachineID == 0 && f.sequenceNumber == 0)
                    {
                        elements.Add(new FieldItem(FieldType.BASIC_NUMERIC, (uint)f.fieldClientType, f.fieldID));
                    }
                    else
                    {
                        elements.Add(new FieldItem(FieldType.UDF_NUMERIC, f.dataMachineID, f.sequenceNumber));
                    }
                }
                else if (tt == TokenType.FIELD_STR)
                {
                    Field f = t.m_field;
                    if (f.dataMachineID == 0 && f.sequenceNumber == 0)
                    {
                        elements.Add(new FieldItem(FieldType.BASIC_ALPHA, (uint)f.fieldClientType, f.fieldID));
                    }
                    else
                    {
                        elements.Add(new FieldItem(FieldType.UDF_ALPHA, f.dataMachineID, f.sequenceNumber));
                    }
                }
            }
            else
            {
                TokenType t = node.m_operator;
                // The opcode follows the operand type, not the result type. For example, in 2 = 3
                // the left child is numeric, so the node becomes OP_NUM_EQUAL, whose result is the
                // int 1 or 0.
                ReturnType rt = node.m_left.m_returnType;
                // A one-argument function or unary minus keeps its operand in m_left and has no
                // right child. That selects ROUND over ROUND2, or unary minus over subtraction. A
                // mid child marks the three-argument forms of MID and SEARCH.
                bool unary = (node.m_right == null);
                bool ternary = (node.m_mid != null);
                if (rt == ReturnType.TYPE_BOOLEAN)
                {
                    if (t == TokenType.OP_OR)
                        elements.Add(new OpItem(OperationType.OP_COND_OR));
                    else if (t == TokenType.OP_AND)
                        elements.Add(new OpItem(OperationType.OP_COND_AND));
                    else if (t == TokenType.OP_NOT)
                        elements.Add(new OpItem(OperationType.OP_COND_NOT));
                    else if (t == TokenType.OP_IF_THEN_ELSE)
                        elements.Add(new OpItem(OperationType.OP_COND_IF));
                }
                else if (rt == ReturnType.TYPE_DATE)
                {
                    if (t == TokenType.OP_SUBTRACT)
                    {
                        // date minus date gives a day count (OP_DATE_SUBTRACT); date minus number
                        // moves the date back (OP_DATE_SUBTRACT_NUM).
                        if (node.m_right.m_returnType == ReturnType.TYPE_DATE)
                            elements.Add(new OpItem(OperationType.OP_DATE_SUBTRACT));
                        else
                            elements.Add(new OpItem(OperationType.OP_DATE_SUBTRACT_NUM));
                    }
                    else if (t == TokenType.OP_ADD)
                        elements.Add(new OpItem(OperationType.OP_DATE_ADD_NUM));
                    else if (t == TokenType.FUNCT_DAY)
                        elements.Add(new OpItem(OperationType.OP_DATE_DAY));
                    else if (t == TokenType.FUNCT_MONTH)
                        elements.Add(new OpItem(OperationType.OP_DATE_MONTH));
                    else if (t == TokenType.FUNCT_YEAR)
                        elements.Add(new OpItem(OperationType.OP_DATE_YEAR));
                    else if (t == TokenType.FUNCT_DAYOFWEEK)
                        elements.Add(new OpItem(OperationType.OP_DATE_DAYOFWEEK));
                    else if (t == TokenType.OP_IF_THEN_ELSE)
                        elements.Add(new OpItem(OperationType.OP_DATE_IF));
                    else if (t == TokenType.OP_EQUAL)
                        elements.Add(new OpItem(OperationType.OP_DATE_EQUAL));
                    else if (t == TokenType.OP_NOTEQUAL)
                        elements.Add(new OpItem(OperationType.OP_DATE_NOT_EQUAL));
                    else if (t == TokenType.OP_GREATERTHAN)
                        elements.Add(new OpItem(OperationType.OP_DATE_GREATER));
                    else if (t == TokenType.OP_LESSTHAN)
                        elements.Add(new OpItem(OperationType.OP_DATE_LESS));
                    else if (t == TokenType.OP_GREATEREQUAL)
                        elements.Add(new OpItem(OperationType.OP_DATE_GREATEREQUAL));
                    else if (t == TokenType.OP_LESSEQUAL)
                        elements.Add(new OpItem(OperationType.OP_DATE_LESSEQUAL));
                }
                else if (rt == ReturnType.TYPE_STRING)
                {
                    if (t == TokenType.OP_ADD)
                        elements.Add(new OpItem(OperationType.OP_STR_ADD));
                    else if (t == TokenType.OP_IF_THEN_ELSE)
                        elements.Add(new OpItem(OperationType.OP_STR_IF));
                    else if (t == TokenType.FUNCT_MID)
                    {
                        // The optional third argument sits in m_mid. With it, MID3 and SEARCH3 are
                        // emitted and Evaluate pops three operands instead of two.
                        if (ternary)
                            elements.Add(new OpItem(OperationType.OP_STR_MID3));
                        else
                            elements.Add(new OpItem(OperationType.OP_STR_MID2));
                    }
                    else if (t == TokenType.FUNCT_SEARCH)
                    {
                        if (ternary)
                            elements.Add(new OpItem(OperationType.OP_STR_SEARCH3));
                        else
                            elements.Add(new OpItem(OperationType.OP_STR_SEARCH2));
                    }
                    else if (t == TokenType.FUNCT_SUBSTITUTE)
                        elements.Add(new OpItem(OperationType.OP_STR_SUBST));
                    else if (t == TokenType.FUNCT_LEN)
                        elements.Add(new OpItem(OperationType.OP_STR_LEN));
                    else if (t == TokenType.FUNCT_VALUE)
                        elements.Add(new OpItem(OperationType.OP_STR_VALUE));
                    else if (t == TokenType.OP_EQUAL)
                        elements.Add(new OpItem(OperationType.OP_STR_EQUAL));
                    else if (t == TokenType.OP_NOTEQUAL)
                        elements.Add(new OpItem(OperationType.OP_STR_NOT_EQUAL));
                    else if (t == TokenType.OP_GREATERTHAN)
                        elements.Add(new OpItem(OperationType.OP_STR_GREATER));
                    else if (t == TokenType.OP_LESSTHAN)
                        elements.Add(new OpItem(OperationType.OP_STR_LESS));
                    else if (t == TokenType.OP_GREATEREQUAL)
                        elements.Add(new OpItem(OperationType.OP_STR_GREATEREQUAL));
                    else if (t == TokenType.OP_LESSEQUAL)
                        elements.Add(new OpItem(OperationType.OP_STR_LESSEQUAL));
                }
                else if (rt == ReturnType.TYPE_NUMERIC)
                {
                    if (t == TokenType.OP_ADD)
                    {
                        // number + date gets its own opcode because Evaluate must pop the DateTime
                        // first for it. For date + number, the number is on top.
                        if (node.m_right.m_returnType == ReturnType.TYPE_DATE)
                            elements.Add(new OpItem(OperationType.OP_NUM_ADD_DATE));
                        else
                            elements.Add(new OpItem(OperationType.OP_NUM_ADD));
                    }
                    else if (t == TokenType.OP_SUBTRACT)
                    {
                        // A subtraction with no right child is negation of m_left.
                        if (unary)
                            elements.Add(new OpItem(OperationType.OP_NUM_UNARY_MINUS));
                        else
                            elements.Add(new OpItem(OperationType.OP_NUM_SUBTRACT));
                    }
                    else if (t == TokenType.OP_MULTIPLY)
                        elements.Add(new OpItem(OperationType.OP_NUM_MULTIPLY));
                    else if (t == TokenType.OP_DIVIDE)
                        elements.Add(new OpItem(OperationType.OP_NUM_DIVIDE));
                    else if (t == TokenType.FUNCT_ROUND)
                    {
                        if (unary)
                            elements.Add(new OpItem(OperationType.OP_NUM_ROUND));
                        else
                            elements.Add(new OpItem(OperationType.OP_NUM_ROUND2));
                    }
                    else if (t == TokenType.FUNCT_CEILING)
                    {
                        if (unary)
                            elements.Add(new OpItem(OperationType.OP_NUM_CEILING));
                        else
                            elements.Add(new OpItem(OperationType.OP_NUM_CEILING2));
                    }
                    else if (t == TokenType.FUNCT_FLOOR)
                    {
                        if (unary)
                            elements.Add(new OpItem(OperationType.OP_NUM_FLOOR));
                        else
                            elements.Add(new OpItem(OperationType.OP_NUM_FLOOR2));
                    }
                    else if (t == TokenType.FUNCT_TEXT)
                    {
                        if (unary)
                            elements.Add(new OpItem(OperationType.OP_NUM_TEXT));
                        else
                            elements.Add(new OpItem(OperationType.OP_NUM_TEXT2));
                    }
                    else if (t == TokenType.FUNCT_DATE)
                        elements.Add(new OpItem(OperationType.OP_NUM_DATE));
                    else if (t == TokenType.OP_IF_THEN_ELSE)
                        elements.Add(new OpItem(OperationType.OP_NUM_IF));
                    else if (t == TokenType.OP_EQUAL)
                        elements.Add(new OpItem(OperationType.OP_NUM_EQUAL));
                    else if (t == TokenType.OP_NOTEQUAL)
                        elements.Add(new OpItem(OperationType.OP_NUM_NOT_EQUAL));
                    else if (t == TokenType.OP_GREATERTHAN)
                        elements.Add(new OpItem(OperationType.OP_NUM_GREATER));
                    else if (t == TokenType.OP_LESSTHAN)
                        elements.Add(new OpItem(OperationType.OP_NUM_LESS));
                    else if (t == TokenType.OP_GREATEREQUAL)
                        elements.Add(new OpItem(OperationType.OP_NUM_GREATEREQUAL));
                    else if (t == TokenType.OP_LESSEQUAL)
                        elements.Add(new OpItem(OperationType.OP_NUM_LESSEQUAL));
                }
            }
        }


        /// <summary>
        /// Builds the postfix list straight from the tree. Field indexes, lists and the index table
        /// stay empty until GetIndexedFields and GetFieldIndexTable run.
        /// </summary>
        public PostfixFormula(ExpressionTree tree, TableID recordType)
        {
            elements = new List<Item>();
            this.AddElements(tree);
            m_basicFields = null;
            m_udfs = null;
            m_fieldIndexTable = null;
            m_calcUdfDataMachineID = 0;
            m_calcUdfSequenceNumber = 0;
            m_recordType = recordType;
        }


        /// <summary>
        /// Rebuilds a formula from GetBase64String output and records the ids it is given. Field
        /// indexes are not stored, so GetIndexedFields must run again before Evaluate.
        /// </summary>
        public PostfixFormula(string base64String, uint calcDataMachineID, uint calcSequenceNumber, TableID recordType)
        {
            m_calcUdfDataMachineID = calcDataMachineID;
            m_calcUdfSequenceNumber = calcSequenceNumber;
            m_recordType = recordType;
            elements = new List<Item>();
            // An empty string gives an empty list, and Evaluate returns null for that.
            if (base64String.Length > 0)
            {
                byte[] bytes = Convert.FromBase64String(base64String);
                MemoryStream m = new MemoryStream(bytes, false);
                // UTF-8 matches the encoding GetBase64String writes with. String constants are
                // stored as chars encoded this way, so the two sides must agree.
                BinaryReader b = new BinaryReader(m, Encoding.UTF8);
                // The count was written as a ushort. Reading it as Int16 and casting back restores
                // the same 16 bits, so counts up to 65535 return unchanged.
                ushort len = (ushort)b.ReadInt16();
                for (ushort i = 0; i < len; i++)
                {
                    // The type byte is read as a char. Values 0 to 2 are single UTF-8 bytes that
                    // decode to the same numbers, so comparing with the cast enum works. Each item
                    // constructor then reads the rest of its item.
                    char itemType = b.ReadChar();
                    if (itemType == (char)ItemType.CONST)
                    {
                        elements.Add(new ConstItem(b));
                    }
                    else if (itemType == (char)ItemType.FIELD)
                    {
                        elements.Add(new FieldItem(b));
                    }
                    else if (itemType == (char)ItemType.OPERATION)
                    {
                        elements.Add(new OpItem(b));
                    }
                }
            }
            m_basicFields = null;
            m_udfs = null;
            m_fieldIndexTable = null;
        }


        /// <summary>
        /// Serializes the list as a ushort count followed by each item's type byte and body. For
        /// example, one numeric constant takes 2 + 1 + 1 + 8 = 12 bytes, which is 16 Base64
        /// characters.
        /// </summary>
        public string GetBase64String()
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter b = new BinaryWriter(m, Encoding.UTF8);
            b.Write((ushort)elements.Count);
            foreach (Item i in elements)
            {
                i.writeToBinary(b);
            }
            // GetBuffer returns the stream's whole internal array, which can be longer than the
            // data. Passing m.Length encodes only the bytes written.
            string r = Convert.ToBase64String(m.GetBuffer(), 0, (int)m.Length, Base64FormattingOptions.None);
            return r;
        }

        /// <summary>
        /// Resolves every indexed UDF to its field definition and maps the definition's typeID to
        /// the fieldIndex used in the UDF value list.
        /// </summary>
        public Dictionary<int, int> GetFieldIndexTable(string uniqueDatabaseId)
        {
            // Builds the table only when GetIndexedFields has already filled m_udfs, and only
            // once. Before that it returns null. Later calls return the cached table, whatever
            // uniqueDatabaseId they pass.
            if (m_udfs != null && m_fieldIndexTable == null)
            {
                m_fieldIndexTable = new Dictionary<int, int>();
                foreach (FieldItem f in m_udfs)
                {
                    // Rebuilds the UDF key text: ids 5 and 42 give "5 42", the same text
                    // numericKey gives for a UDF.
                    string udfNumericStr = f.dataMachineOrTableId.ToString() + " " + f.sequenceOrFieldId.ToString();
                    Field udf = FieldConversion.FieldNumericToField(udfNumericStr, uniqueDatabaseId);
                    // Dictionary.Add throws if two indexed UDFs resolve to the same typeID.
                    m_fieldIndexTable.Add((int)udf.typeID, f.fieldIndex);
                } 
            }
            return m_fieldIndexTable;
        }

        /// <summary>
        /// Assigns fieldIndex to every field item and returns the deduplicated standard and UDF
        /// lists. The caller must order its value lists by these lists, because Evaluate looks
        /// values up by fieldIndex.
        /// </summary>
        public void GetIndexedFields(out List<FieldItem> basicFields, out List<FieldItem> udfs)
        {
            // Runs only while a list is still null. Later calls return the same list instances
            // without renumbering.
            if (m_basicFields == null || m_udfs == null)
            {
                m_basicFields = new List<FieldItem>();
                m_udfs = new List<FieldItem>();

                foreach (Item i in elements)
                {
                    if (i.itemType == ItemType.FIELD)
                    {
                        FieldItem f = (FieldItem) i;
                        if (f.fieldType == FieldType.BASIC_ALPHA || f.fieldType == FieldType.BASIC_DATE || f.fieldType == FieldType.BASIC_NUMERIC)
                        {
                            bool matched = false;
                            // Fields match on both ids, not on kind, and a repeated reference
                            // takes the index of the stored one. For example, UDFs 5/42, 7/1, 5/42
                            // get indexes 0, 1, 0, and m_udfs holds two items.
                            foreach (FieldItem f2 in m_basicFields)
                            {
                                if (f2.dataMachineOrTableId == f.dataMachineOrTableId && f2.sequenceOrFieldId == f.sequenceOrFieldId)
                                {
                                    matched = true;
                                    f.fieldIndex = f2.fieldIndex;
                                }
                            }
                            if (!matched)
                            {
                                // A new field's index is the list's count before it is added, so
                                // indexes run 0, 1, 2 in first-use order.
                                f.fieldIndex = m_basicFields.Count;
                                m_basicFields.Add(f);
                            }
                        }
                        else if (f.fieldType == FieldType.UDF_ALPHA || f.fieldType == FieldType.UDF_DATE || f.fieldType == FieldType.UDF_NUMERIC)
                        {
                            bool matched = false;
                            foreach (FieldItem f2 in m_udfs)
                            {
                                if (f2.dataMachineOrTableId == f.dataMachineOrTableId && f2.sequenceOrFieldId == f.sequenceOrFieldId)
                                {
                                    matched = true;
                                    f.fieldIndex = f2.fieldIndex;
                                }
                            }
                            if (!matched)
                            {
                                f.fieldIndex = m_udfs.Count;
                                m_udfs.Add(f);
                            }
                        }
                    }
                }
            }
            basicFields = m_basicFields;
            udfs = m_udfs;
        }

        /// <summary>
        /// Runs the postfix list on one record's values. Numbers are doubles, text is strings,
        /// dates are DateTime, and truth values are ints 1 or 0. It returns null for an empty
        /// formula, a missing standard field, an invalid date, a date overflow, a division giving
        /// infinity or an empty search text.
        /// </summary>
        public object Evaluate(Evaluator.Client c)
        {
            // An empty formula has nothing to compute and yields null, as the summary states.
            if (elements.Count == 0)
            {
                return null;
            }

            // Both lists must follow the order GetIndexedFields produced, because field items
            // index them by fieldIndex.
            List<object> BasicFields = c.basicFieldValues;
            List<object> Udfs = c.udfValues;
            // Values are boxed, and every operation unboxes with an exact cast. A value must
            // therefore be pushed as the type its consumer casts to: numbers as double, truth
            // values as int. Unboxing an int as double, for example, throws InvalidCastException.
            Stack<object> s = new Stack<object>();
            
            foreach (Item i in elements)
            {
                double d1, d2, d3;
                string st1, st2, st3;
                int n1, n2;
                int precision;
                string formatStr;
                switch (i.itemType)
                {
                    case ItemType.CONST:
                        {
                            ConstItem ci = (ConstItem)i;
                            if (ci.constType == ConstType.NUMERIC)
                            {
                                s.Push(ci.numValue);
                            }
                            else if (ci.constType == ConstType.STRING)
                            {
                                s.Push(ci.strValue);
                            }
                        }
                        break;
                    case ItemType.FIELD:
                        {
                            FieldItem fi = (FieldItem)i;
                            
                            if (fi.fieldType == FieldType.BASIC_ALPHA ||
                                fi.fieldType == FieldType.BASIC_DATE ||
                                fi.fieldType == FieldType.BASIC_NUMERIC)
                            {
                                // A null standard field ends the whole evaluation with null. A
                                // null UDF value is pushed as it is.
                                if (BasicFields[fi.fieldIndex] == null)
                                {
                                    return null;
                                }
                                else
                                {
                                    s.Push(BasicFields[fi.fieldIndex]);
                                }
                            }
                            else
                            {
                                s.Push(Udfs[fi.fieldIndex]);
                            }
                        }
                        break;
                    case ItemType.OPERATION:
                        OpItem oi = (OpItem)i;
                        switch (oi.opType)
                        {
                            // AND and OR combine the ints 1 and 0 bitwise. Both operands have
                            // already been computed by the time the operator runs, so there is no
                            // short-circuit.
                            case OperationType.OP_COND_AND:
                                n1 = (int)s.Pop();
                                n2 = (int)s.Pop();
                                s.Push(n2 & n1);
                                break;
                            case OperationType.OP_STR_IF:
                            case OperationType.OP_NUM_IF:
                            case OperationType.OP_DATE_IF:
                            case OperationType.OP_COND_IF:
                                // The condition is third from the top, below the two candidate
                                // values. A condition of exactly 1 keeps the value pushed first of
                                // the pair; any other int keeps the one pushed last. Both branches
                                // were computed before this point, so a branch that returns null,
                                // such as a division by zero, ends evaluation even when it would
                                // not be chosen.
                                object result1 = s.Pop();
                                object result2 = s.Pop();
                                n1 = (int)s.Pop();
                                if (n1 == 1)
                                    s.Push(result2);
                                else
                                    s.Push(result1);
                                break;
                            case OperationType.OP_COND_NOT:
                                n1 = (int)s.Pop();
                                // 1 - n turns 1 into 0 and 0 into 1.
                                s.Push(1 - n1);
                                break;
                            case OperationType.OP_COND_OR:
                                n1 = (int)s.Pop();
                                n2 = (int)s.Pop();
                                s.Push(n2 | n1);
                                break;
                            // The top string is the right operand, the text searched in; the one
                            // below is the text to find. Both are lowered with the invariant
                            // culture. The position is 1-based, with 0 for no match: finding "b"
                            // in "ABC" gives IndexOf 1, pushed as 2.0.
                            case OperationType.OP_STR_SEARCH2:
                                st1 = (string)s.Pop();
                                st2 = (string)s.Pop();
                                n1 = st1.ToLowerInvariant().IndexOf(st2.ToLowerInvariant());
                                if (n1 < 0)
                                {
                                    n1 = 0;
                                }
                                else
                                {
                                    n1++;
                                }
                                s.Push((double)n1);
                                break;
                            case OperationType.OP_STR_SEARCH3:
                                d1 = (double)s.Pop();
                                st1 = (string)s.Pop();
                                st2 = (string)s.Pop();
                                // Pops the start position, then the text searched in, then the
                                // text to find. The 1-based start becomes 0-based and is clamped
                                // to 0..length. For example, finding "a" in "banana" from 3
                                // searches from index 2, finds index 3 and pushes 4.0.
                                n1 = (int)d1;
                                n1 -= 1;
                                if (n1 < 0)
                                {
                                    n1 = 0;
                                }
                                if (n1 > st1.Length)
                                {
                                    n1 = st1.Length;
                                }
                                n2 = st1.ToLowerInvariant().IndexOf(st2.ToLowerInvariant(), n1);
                                if (n2 < 0)
                                {
                                    n2 = 0;
                                }
                                else
                                {
                                    n2++;
                                }
                                s.Push((double)n2);
                                break;
                            case OperationType.OP_DATE_EQUAL:
                                {
                                    // In all the date comparisons the top value is the right
                                    // operand, so dt2 is the left one: dt2 > dt1 means left >
                                    // right. The result is pushed as the int 1 or 0.
                                    DateTime dt1 = (DateTime)s.Pop();
                                    DateTime dt2 = (DateTime)s.Pop();
                                    s.Push(dt2.Equals(dt1) ? 1 : 0);
                                }
                                break;
                            case OperationType.OP_DATE_GREATER:
                                {
                                    DateTime dt1 = (DateTime)s.Pop();
                                    DateTime dt2 = (DateTime)s.Pop();
                                    s.Push(dt2.CompareTo(dt1) > 0 ? 1 : 0);
                                }
                                break;
                            case OperationType.OP_DATE_GREATEREQUAL:
                                {
                                    DateTime dt1 = (DateTime)s.Pop();
                                    DateTime dt2 = (DateTime)s.Pop();
                                    s.Push(dt2.CompareTo(dt1) >= 0 ? 1 : 0);
                                }
                                break;
                            case OperationType.OP_DATE_LESS:
                                {
                                    DateTime dt1 = (DateTime)s.Pop();
                                    DateTime dt2 = (DateTime)s.Pop();
                                    s.Push(dt2.CompareTo(dt1) < 0 ? 1 : 0);
                                }
                                break;
                            case OperationType.OP_DATE_LESSEQUAL:
                                {
                                    DateTime dt1 = (DateTime)s.Pop();
                                    DateTime dt2 = (DateTime)s.Pop();
                                    s.Push(dt2.CompareTo(dt1) <= 0 ? 1 : 0);
                                }
                                break;
                            case OperationType.OP_DATE_NOT_EQUAL:
                                {
                                    DateTime dt1 = (DateTime)s.Pop();
                                    DateTime dt2 = (DateTime)s.Pop();
                                    s.Push(dt2.Equals(dt1) ? 0 : 1);
                                }
                                break;
                            // Pops day, month and year in that order, so the year is the first of
                            // the three pushed. Each is truncated to int. An impossible
                            // combination such as month 13, or day 30 with month 2, makes the
                            // DateTime constructor throw, and evaluation returns null.
                            case OperationType.OP_NUM_DATE:
                                {
                                    d1 = (double)s.Pop();
                                    d2 = (double)s.Pop();
                                    d3 = (double)s.Pop();
                                    try
                                    {
                                        s.Push(new DateTime((int)d3, (int)d2, (int)d1));
                                    }
                                    catch
                                    {
                                        return null;
                                    }
                                }
                                break;
                            case OperationType.OP_DATE_DAY:
                                {
                                    DateTime dt1 = (DateTime)s.Pop();
                                    s.Push((double)dt1.Day);
                                }
                                break;
                            case OperationType.OP_DATE_MONTH:
                                {
                                    DateTime dt1 = (DateTime)s.Pop();
                                    s.Push((double)dt1.Month);
                                }
                                break;
                            case OperationType.OP_DATE_YEAR:
                                {
                                    DateTime dt1 = (DateTime)s.Pop();
                                    s.Push((double)dt1.Year);
                                }
                                break;
                            case OperationType.OP_DATE_DAYOFWEEK:
                                {
                                    DateTime dt1 = (DateTime)s.Pop();
                                    // DayOfWeek counts Sunday as 0, so adding 1 gives Sunday 1
                                    // through Saturday 7.
                                    s.Push((double)dt1.DayOfWeek + 1);
                                }
                                break;
                            // Left minus right as a fractional day count: two values 36 hours
                            // apart give 1.5, and a later right operand gives a negative result.
                            case OperationType.OP_DATE_SUBTRACT:
                                {
                                    DateTime dt1 = (DateTime)s.Pop();
                                    DateTime dt2 = (DateTime)s.Pop();
                                    try
                                    {
                                        s.Push(dt2.Subtract(dt1).TotalDays);
                                    }
                                    catch
                                    {
                                        return null;
                                    }
                                }
                                break;
                            // AddDays takes fractional days, so 0.5 moves the date back 12 hours.
                            // A result outside DateTime's range throws, and evaluation returns
                            // null.
                            case OperationType.OP_DATE_SUBTRACT_NUM:
                                {
                                    d1 = (double)s.Pop();
                                    DateTime dt = (DateTime)s.Pop();
                                    try
                                    {
                                        s.Push(dt.AddDays(-d1));
                                    }
                                    catch
                                    {
                                        return null;
                                    }
                                }
                                break;
                            // Date plus days. Here the number is on top of the DateTime; a result
                            // beyond DateTime's range ends evaluation with null.
                            case OperationType.OP_DATE_ADD_NUM:
                                {
                                    d1 = (double)s.Pop();
                                    DateTime dt = (DateTime)s.Pop();
                                    try
                                    {
                                        s.Push(dt.AddDays(d1));
                                    }
                                    catch
                                    {
                                        return null;
                                    }
                                }
                                break;
                            // number + date pushes the date last, so it is popped first. The sum
                            // is the same as OP_DATE_ADD_NUM.
                            case OperationType.OP_NUM_ADD_DATE:
                                {
                                    DateTime dt = (DateTime)s.Pop();
                                    d1 = (double)s.Pop();
                                    try
                                    {
                                        s.Push(dt.AddDays(d1));
                                    }
                                    catch
                                    {
                                        return null;
                                    }
                                }
                                break;
                            // Formats the number below the top with a fixed count of decimals
                            // taken from the top, at most 20. For example, precision 2 builds
                            // "{0:0.00}", so 3.14159 gives "3.14". A precision of 0 or less
                            // truncates to int instead: 3.7 and -3.7 give "3" and "-3". Both paths
                            // format with the current culture.
                            case OperationType.OP_NUM_TEXT2:
                                {
                                    d1 = (double)s.Pop();
                                    d2 = (double)s.Pop();
                                    precision = (int)d1;
                                    if (precision > 20)
                                    {
                                        precision = 20;
                                    }
                                    if (precision <= 0)
                                    {
                                        s.Push(((int)d2).ToString());
                                    }
                                    else
                                    {
                                        formatStr = "{0:0." + new string('0', precision) + "}";
                                        s.Push(String.Format(formatStr, d2));
                                    }
                                }
                                break;
                            case OperationType.OP_NUM_TEXT:
                                {
                                    d1 = (double)s.Pop();
                                    // Uses double.ToString with the current culture, so the
                                    // decimal separator depends on the machine.
                                    s.Push(d1.ToString());
                                }
                                break;
                            case OperationType.OP_NUM_ROUND:
                                {
                                    d1 = (double)s.Pop();
                                    s.Push((double)Math.Round(d1));
                                }
                                break;
                            case OperationType.OP_NUM_ROUND2:
                                {
                                    d1 = (double)s.Pop();
                                    d2 = (double)s.Pop();
                                    // The precision is clamped to 0..15, the range Math.Round
                                    // accepts. Math.Round defaults to banker's rounding, so 2.5
                                    // gives 2.
                                    precision = (int)d1;
                                    if (precision < 0)
                                    {
                                        precision = 0;
                                    }
                                    if (precision > 15)
                                    {
                                        precision = 15;
                                    }
                                    s.Push(Math.Round(d2, precision));
                                }
                                break;
                            case OperationType.OP_NUM_FLOOR:
                                {
                                    d1 = (double)s.Pop();
                                    s.Push(Math.Floor(d1));
                                }
                                break;
                            // Floors to a number of decimals clamped to 0..20 by scaling with
                            // 10^p. For example, 3.14159 with p 2 gives floor(314.159) = 314, then
                            // 3.14. A negative value moves away from zero: -3.141 gives -315, then
                            // -3.15. The result is a double, so it is only close to the decimal
                            // value.
                            case OperationType.OP_NUM_FLOOR2:
                                {
                                    d1 = (double)s.Pop();
                                    d2 = (double)s.Pop();
                                    precision = (int)d1;
                                    if (precision < 0)
                                    {
                                        precision = 0;
                                    }
                                    if (precision > 20)
                                    {
                                        precision = 20;
                                    }
                                    double multipler = Math.Pow(10, precision);
                                    double ra = Math.Floor(d2 * multipler);
                                    s.Push((double)(ra / multipler));
                                }
                                break;
                            case OperationType.OP_NUM_CEILING:
                                {
                                    d1 = (double)s.Pop();
                                    s.Push(Math.Ceiling(d1));
                                }
                                break;
                            // Same scaling as FLOOR2 but rounded up: 3.141 with p 1 gives
                            // ceiling(31.41) = 32, then 3.2.
                            case OperationType.OP_NUM_CEILING2:
                                {
                                    d1 = (double)s.Pop();
                                    d2 = (double)s.Pop();
                                    precision = (int)d1;
                                    if (precision < 0)
                                    {
                                        precision = 0;
                                    }
                                    if (precision > 20)
                                    {
                                        precision = 20;
                                    }
                                    double multipler = Math.Pow(10, precision);
                                    double ra = Math.Ceiling(d2 * multipler);
                                    s.Push(ra / multipler);
                                }
                                break;
                            
                            case OperationType.OP_NUM_ADD:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                s.Push(d2 + d1);
                                break;
                            // Left divided by right. A zero divisor with a nonzero dividend, or an
                            // overflow such as 1e308 / 0.1, gives infinity and ends evaluation
                            // with null. Only infinity is tested, so 0/0 produces NaN, which is
                            // pushed like any number.
                            case OperationType.OP_NUM_DIVIDE:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                d3 = d2 / d1;
                                if (double.IsInfinity(d3))
                                {
                                    // cannot do division by 0
                                    return null;
                                }
                                s.Push(d3);
                                break;
                            // Exact double comparison: 0.1 + 0.2 = 0.3 yields 0, because the sum
                            // is 0.30000000000000004.
                            case OperationType.OP_NUM_EQUAL:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                s.Push((d2 == d1) ? 1 : 0);
                                break;
                            case OperationType.OP_NUM_GREATER:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                s.Push(d2 > d1 ? 1 : 0);
                                break;
                            case OperationType.OP_NUM_GREATEREQUAL:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                s.Push(d2 >= d1 ? 1 : 0);
                                break;
                            case OperationType.OP_NUM_LESS:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                s.Push(d2 < d1 ? 1 : 0);
                                break;
                            case OperationType.OP_NUM_LESSEQUAL:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                s.Push(d2 <= d1 ? 1 : 0);
                                break;
                            case OperationType.OP_NUM_MULTIPLY:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                s.Push(d2 * d1);
                                break;
                            case OperationType.OP_NUM_NOT_EQUAL:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                s.Push(d2 == d1 ? 0 : 1);
                                break;
                            case OperationType.OP_NUM_SUBTRACT:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                s.Push(d2 - d1);
                                break;
                            // Negates the single operand that a unary minus node pushed.
                            case OperationType.OP_NUM_UNARY_MINUS:
                                d1 = (double)s.Pop();
                                s.Push(-d1);
                                break;
                            // Concatenates left then right, since the right operand is on top.
                            case OperationType.OP_STR_ADD:
                                st1 = (string)s.Pop();
                                st2 = (string)s.Pop();
                                s.Push(st2 + st1);
                                break;
                            // Keeps the text from the first sign, point or digit up to the last
                            // digit, then parses it with the current culture; failure gives 0. For
                            // example, "ab12.5cd" is cut to "12.5" and gives 12.5. Text with no
                            // such character stays whole and gives 0. A leading "-" that is not
                            // followed by a number, as in "a-b", also ends at 0.
                            case OperationType.OP_STR_VALUE:
                                st1 = (string)s.Pop();
                                double answer = 0;
                                n1 = st1.IndexOfAny("-.0123456789".ToCharArray());
                                if (n1 > 0)
                                {
                                    st1 = st1.Substring(n1);
                                }
                                n2 = st1.LastIndexOfAny("0123456789".ToCharArray());
                                if (n2 >= 0 && n2 < st1.Length - 1)
                                {
                                    st1 = st1.Substring(0, n2 + 1);
                                }
                                try
                                {
                                    answer = Double.Parse(st1);
                                }
                                catch
                                {
                                    // ignore exception;
                                }
                                s.Push((double)answer);
                                break;
                            // Returns the text from a 1-based start to the end. The start is
                            // clamped into range: "hello" from 2 gives "ello", a start of 0 or
                            // less gives the whole text, and a start past the end gives "".
                            case OperationType.OP_STR_MID2:
                                d1 = (double)s.Pop();
                                st1 = (string)s.Pop();
                                n1 = (int)(d1 - 1);
                                if (n1 < 0)
                                {
                                    n1 = 0;
                                }
                                if (n1 > st1.Length)
                                {
                                    n1 = st1.Length;
                                }
                                s.Push(st1.Substring(n1));
                                break;
                            // Pops the length, then the 1-based start, then the text. The start is
                            // clamped to 0..length, and the count is cut to what remains: "hello"
                            // from 2 for 3 gives "ell", and from 4 for 10 gives "lo". A negative
                            // count gives "".
                            case OperationType.OP_STR_MID3:
                                d1 = (double)s.Pop();
                                d2 = (double)s.Pop();
                                st1 = (string)s.Pop();
                                n1 = (int)(d2 - 1);
                                if (n1 < 0)
                                {
                                    n1 = 0;
                                }
                                if (n1 > st1.Length)
                                {
                                    n1 = st1.Length;
                                }
                                n2 = (int)d1;
                                if (n2 < 0)
                                {
                                    n2 = 0;
                                }
                                if (n1 + n2 > st1.Length)
                                {
                                    n2 = st1.Length - n1;
                                }
                                s.Push(st1.Substring(n1, n2));
                                break;
                            case OperationType.OP_STR_SUBST:
                                st3 = (string)s.Pop();
                                st2 = (string)s.Pop();
                                st1 = (string)s.Pop();
                                // Replaces every occurrence, and the match is case-sensitive. The
                                // arguments are popped in reverse: replacement, search text, then
                                // source. An empty search text makes Replace throw; that ends
                                // evaluation with null.
                                try
                                {
                                    s.Push(st1.Replace(st2, st3));
                                }
                                catch
                                {
                                    return null;
                                }
                                break;
                            // The length counts UTF-16 chars, pushed as a double.
                            case OperationType.OP_STR_LEN:
                                st1 = (string)s.Pop();
                                s.Push((double)(st1.Length));
                                break;
                            // string.Equals is ordinal and case-sensitive, so "a" and "A" are not
                            // equal.
                            case OperationType.OP_STR_EQUAL:
                                st1 = (string)s.Pop();
                                st2 = (string)s.Pop();
                                s.Push(st2.Equals(st1) ? 1 : 0);
                                break;
                            // String.CompareTo uses the current culture, so the order follows
                            // culture rules rather than char codes. This differs from the ordinal
                            // equality test above.
                            case OperationType.OP_STR_GREATER:
                                st1 = (string)s.Pop();
                                st2 = (string)s.Pop();
                                s.Push(st2.CompareTo(st1) > 0 ? 1 : 0);
                                break;
                            case OperationType.OP_STR_GREATEREQUAL:
                                st1 = (string)s.Pop();
                                st2 = (string)s.Pop();
                                s.Push(st2.CompareTo(st1) >= 0 ? 1 : 0);
                                break;
                            case OperationType.OP_STR_LESS:
                                st1 = (string)s.Pop();
                                st2 = (string)s.Pop();
                                s.Push(st2.CompareTo(st1) < 0 ? 1 : 0);
                                break;
                            case OperationType.OP_STR_LESSEQUAL:
                                st1 = (string)s.Pop();
                                st2 = (string)s.Pop();
                                s.Push(st2.CompareTo(st1) <= 0 ? 1 : 0);
                                break;
                            case OperationType.OP_STR_NOT_EQUAL:
                                st1 = (string)s.Pop();
                                st2 = (string)s.Pop();
                                s.Push(st2.Equals(st1) ? 0 : 1);
                                break;

                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            // After the last item the formula's value is on top of the stack, as a double, string,
            // DateTime or the int 1 or 0.
            return s.Pop();
        }
    }
}
