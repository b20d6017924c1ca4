/*
 * Holds record count, header size and record size as unsigned fields.
 */
using System;

namespace dbfwork {
    public struct headerInfo{
        public UInt32 recordCount;
        public UInt16 headerSize;
        public UInt16 recordSize;
    }
}
