/*
 * Describes one expected row: its display name, a row code that defaults to "1", and the attribute
 * whose non-empty value marks a present sub-row.
 */
namespace CnvSolsavanXmlAdvanced.CommonReverseConverter
{
    internal sealed class RowInfo
    {
        internal string Name { get; private set; }
        internal string RowCode { get; private set; }
        internal string NotEmptyAttribute { get; private set; }

        internal RowInfo(string name, string rowCode = "1", string notEmpryAttribute = "")
        {
            Name = name;
            RowCode = rowCode;
            NotEmptyAttribute = notEmpryAttribute;
        }
    }
}
