/*
 * Builds a lookup table from a dictionary text resource embedded in the assembly. GetHashTable
 * reads the resource line by line and hands each line to AddRecordToHashTable, which fills the
 * shared table field. Each line names one target value, followed by a comma-separated list of
 * source values that all map to it.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;

namespace CnvSolsavanXmlAdvanced.Services
{
    namespace CorrespoindenceService
    {
        public sealed class HashCorrespondence : IHashCorrespondence, System.IDisposable
        {
            private readonly Hashtable hashCorrecpondenceTable = new Hashtable();
    
            public Hashtable GetHashTable()
            {
                using (Stream dictionaryStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("CnvSolsavanXmlAdvanced.Resources.Dictionary.txt"))
                {
                    string recordLine;
                    using (StreamReader hashRecordsStream = new StreamReader(dictionaryStream, Encoding.GetEncoding(1251)))
                        while ((recordLine = hashRecordsStream.ReadLine()) != null)
                            AddRecordToHashTable(recordLine);
                }
                return hashCorrecpondenceTable;
            }

            private void AddRecordToHashTable(string line)
            {
                // A line "A = x, y" splits into "A " and " x, y", so the trimmed keys "x" and "y"
                // both map to "A". A line with nothing after '=' has no record[1] and throws.
                string[] record = line.Split(new[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                string[] solsavanCorrecpondenceRecords = record[1].Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                int i = 1;
                foreach (string solsavanCorrecpondence in solsavanCorrecpondenceRecords)
                {
                    // Hashtable.Add throws on a key already present, so a source value listed
                    // twice fails. A second GetHashTable call on the same instance also fails,
                    // because it re-adds the same keys to the same table.
                    hashCorrecpondenceTable.Add(solsavanCorrecpondence.Trim(), record[0].Trim());
                    i++;
                }

            }

            public void Dispose()
            {
            }
        }
    }
}
