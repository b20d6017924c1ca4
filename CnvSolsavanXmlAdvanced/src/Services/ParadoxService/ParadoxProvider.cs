/*
 * Reads a Paradox .db file straight from its bytes into a DataTable. GetData parses the fixed
 * header, the field type table and the null-terminated field names, then follows the chain of data
 * blocks and decodes each record field by field through GetValue. The reader opened in the
 * constructor is shared by every step and positioned explicitly, and disposing the provider closes
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace CnvSolsavanXmlAdvanced.Services.ParadoxService
{
    /// <summary>
    /// Чтение таблицы Paradox (.db) без драйвера: заголовок, описания полей и цепочка блоков данных
    /// </summary>
    internal sealed class ParadoxProvider : IParadoxProvider
    {
        private readonly BinaryReader reader;

        internal ParadoxProvider(string dbfTableName, string dataSourceLocation)
        {
            reader = new BinaryReader(File.OpenRead(Path.Combine(dataSourceLocation, dbfTableName)));
        }

        public DataTable GetData()
        {
            var header = reader.ReadBytes(0x78);
            // blockSize is the header byte times 1024; for example, 1 gives 1024 bytes.
            int recordSize = BitConverter.ToUInt16(header, 0), headerSize = BitConverter.ToUInt16(header, 2), blockSize = header[5] * 0x400;
            int fieldsCount = BitConverter.ToUInt16(header, 0x21), version = header[0x39], codePage = BitConverter.ToUInt16(header, 0x6A);
            // начиная с Paradox 4 заголовок длиннее и содержит кодовую страницу
            var encoding = Encoding.GetEncoding(version >= 5 && codePage != 0 ? codePage : 866);
            // Field descriptors are two bytes each, type then byte size. They start at 0x78 for
            // version 5 and up, and at 0x58 otherwise.
            reader.BaseStream.Position = version >= 5 ? 0x78 : 0x58;
            var fieldTypes = reader.ReadBytes(fieldsCount * 2);
            // указатель на имя таблицы, указатели на имена полей, имя таблицы
            reader.BaseStream.Position += 4 + fieldsCount * 4 + (version >= 0x0C ? 261 : 79);
            var table = new DataTable();
            for (var i = 0; i < fieldsCount; i++)
            {
                var name = new List<byte>();
                for (byte b; (b = reader.ReadByte()) != 0;)
                {
                    name.Add(b);
                }
                table.Columns.Add(encoding.GetString(name.ToArray()), fieldTypes[2 * i] == 1 ? typeof(string) : IsInteger(fieldTypes[2 * i]) ? typeof(int) : typeof(object));
            }
            for (int block = BitConverter.ToUInt16(header, 0x0E), next; block != 0; block = next)
            {
                // The first block number comes from offset 0x0E, and a next value of 0 ends the
                // chain. Blocks are numbered from 1 and start after the header, so block 1 sits at
                // headerSize.
                reader.BaseStream.Position = headerSize + (block - 1) * blockSize;
                next = reader.ReadUInt16();
                reader.ReadUInt16();
                // lastOffset is the offset of the last record in the block. With recordSize 20 and
                // lastOffset 20, the loop reads records at 0 and 20; a negative value reads none.
                // Fields are read back to back, so offset only counts records.
                for (int offset = 0, lastOffset = reader.ReadInt16(); offset <= lastOffset; offset += recordSize)
                {
                    table.Rows.Add(Enumerable.Range(0, fieldsCount).Select(i => GetValue(fieldTypes[2 * i], reader.ReadBytes(fieldTypes[2 * i + 1]), encoding)).ToArray());
                }
            }
            return table;
        }

        private static bool IsInteger(byte fieldType)
        {
            return fieldType == 3 || fieldType == 4 || fieldType == 0x16;
        }

        private static object GetValue(byte fieldType, byte[] data, Encoding encoding)
        {
            if (fieldType == 1)
            {
                var length = Array.IndexOf(data, (byte)0);
                length = length < 0 ? data.Length : length;
                // An Alpha field ends at its first zero byte, and an empty one becomes DBNull.
                return length == 0 ? (object)DBNull.Value : encoding.GetString(data, 0, length);
            }
            if (!IsInteger(fieldType) || data.All(x => x == 0))
            {
                return DBNull.Value;
            }
            // целые хранятся в big-endian с инвертированным знаковым битом
            data[0] ^= 0x80;
            // Flipping the top bit restores two's complement, and the seed sign-extends. For
            // example, 80 05 gives 5, and 7F FF becomes FF FF and so -1.
            return (int)data.Aggregate(data[0] > 0x7F ? -1L : 0L, (value, b) => value << 8 | b);
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
