/*
 * Reads a dBase table sequentially from a byte array that holds the whole file. Callers must call
 * openDbf, then processDbfHeader, then processFldDescr, then loop on getNextRecord and read values
 * with getFieldByName. recPos links the last two calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace dbfwork {
    // Последовательное чтение таблицы dBase (.dbf)
    public class DbfWork {
        private byte[] data;                                    // содержимое файла
        private headerInfo header;
        private List<fieldInfo> fields = new List<fieldInfo>();
        /// <summary>
        /// Starts at -1 so that the first increment in getNextRecord selects record 0.
        /// </summary>
        private int recNum = -1;                                // номер текущей записи
        private int recPos;                                     // смещение текущей записи
        private Encoding enc = Encoding.GetEncoding(866);

        /// <summary>
        /// Returns -1 if the file cannot be read, -2 if it is shorter than the 32-byte header, and
        /// 0 otherwise. Reopening resets the record cursor.
        /// </summary>
        public int openDbf(string fileName) {
            try {
                data = File.ReadAllBytes(fileName);
            }
            catch (Exception) {
                return -1;
            }
            recNum = -1;
            return data.Length < 32 ? -2 : 0;
        }

        public void processDbfHeader() {
            // The header stores the record count at offset 4 (32-bit), the header size at 8 and
            // the record size at 10.
            header.recordCount = BitConverter.ToUInt32(data, 4);
            header.headerSize = BitConverter.ToUInt16(data, 8);
            header.recordSize = BitConverter.ToUInt16(data, 10);
        }

        public void processFldDescr() {
            Int16 offset = 1;                                   // первый байт записи - признак удаления
            fields.Clear();
            // Descriptors are 32 bytes each. Reading stops at the 0x0D terminator or at the header
            // end.
            for (int p = 32; p + 32 <= header.headerSize && data[p] != 0x0D; p += 32) {
                fieldInfo fi;
                fi.fieldName = Encoding.ASCII.GetString(data, p, 11).Split('\0')[0].Trim();
                fi.fieldType = ((char)data[p + 11]).ToString();
                fi.fieldSize = data[p + 16];
                fi.fieldDecSize = data[p + 17];
                fi.fieldOffset = offset;
                // Field offsets run on from each other. For example, sizes 10 and 8 give offsets 1
                // and 11.
                offset += fi.fieldSize;
                fields.Add(fi);
            }
        }

        public bool getNextRecord() {
            do {
                if (++recNum >= header.recordCount) return false;
                // For example, a header of 97 bytes, records of 50 bytes and recNum 2 give recPos
                // 197.
                recPos = header.headerSize + recNum * header.recordSize;
                if (recPos + header.recordSize > data.Length) return false;
            } while (data[recPos] == '*');                      // удаленные записи пропускаем
            return true;
        }

        public string getFieldByName(string name) {
            foreach (fieldInfo fi in fields) {
                // The name match ignores case. The value is decoded as code page 866 and trimmed.
                // An unknown name yields "".
                if (String.Compare(fi.fieldName, name, StringComparison.OrdinalIgnoreCase) == 0)
                    return enc.GetString(data, recPos + fi.fieldOffset, fi.fieldSize).Trim();
            }
            return "";
        }
    }
}
