/*
 * Holds one field's name, type, size, decimal size and offset as public mutable fields.
 */
using System;

namespace dbfwork {
    public struct fieldInfo {
        public String fieldName;
        public String fieldType;
        public Int16 fieldSize;
        public Int16 fieldDecSize;
        public Int16 fieldOffset;
    }
}
