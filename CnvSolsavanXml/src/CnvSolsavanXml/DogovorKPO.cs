/*
 * Reads one contract from an XML reader into rows of 118 fields. The rows are grouped as the
 * contract row with its substrings, then one group per tranche with that tranche's substrings, all
 * in document order. The constructor routes each element either to the contract or to the open
 * tranche, judged by depth. dogovor_sort reorders only the substrings inside each group, and
 * SaveForm writes every row as one line, group by group.
 */
namespace CnvSolsavanXml {
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// Договор формы 0409303: строка договора, строки траншей и их подстроки
    /// </summary>
    public class DogovorKPO {
        const int fldCount = 118;

        // группы строк: [0] - договор, далее транши; в группе первая строка - основная, остальные - подстроки
        List<List<SolsavanStrKPO>> groups = new List<List<SolsavanStrKPO>>();

        public DogovorKPO(XmlReader xmlReader) {
            SolsavanStrKPO dog = new SolsavanStrKPO(fldCount);
            SolsavanStrKPO tr = null;
            int trDepth = 0;
            dog.WriteEndStr();
            // The contract row becomes group 0 before anything is read, so groups[0] is always the
            // contract and tranche groups start at index 1.
            groups.Add(new List<SolsavanStrKPO> { dog });

            while (xmlReader.Read()) {
                if (xmlReader.NodeType != XmlNodeType.Element) continue;
                // An element at the tranche element's own depth or shallower lies outside that
                // tranche, so this element and later ones go back to the contract.
                if (tr != null && xmlReader.Depth <= trDepth) tr = null;    // вышли из транша

                // A candidate row is built for every element but is kept only if its tag is no
                // longer Empty after the calls below.
                SolsavanStrKPO s = new SolsavanStrKPO(fldCount);
                if (xmlReader.Name == "Договор") {
                    dog.Dogovor(xmlReader);
                }
                else if (xmlReader.Name == "Транш") {
                    tr = new SolsavanStrKPO(fldCount);
                    trDepth = xmlReader.Depth;
                    tr.Transh(xmlReader);
                    tr.WriteEndStrT();
                    groups.Add(new List<SolsavanStrKPO> { tr });
                }
                else if (tr == null) {
                    dog.R1(xmlReader); dog.R2(xmlReader); dog.R3(xmlReader); dog.R5(xmlReader);
                    dog.R6(xmlReader); dog.R7(xmlReader); dog.R8(xmlReader); dog.R9(xmlReader);
                    s.Usl(xmlReader); s.R4obesp(xmlReader); s.NeA(xmlReader); s.Pogshn(xmlReader); s.IstDog(xmlReader);
                    s.IstSum(xmlReader); s.R1GV3(xmlReader); s.R2obrem(xmlReader); s.R10(xmlReader);
                    if (s.tag != SubstrType.Empty) {
                        s.WriteEndSubStr();
                        groups[0].Add(s);
                    }
                }
                else {
                    tr.R2T(xmlReader); tr.R3T(xmlReader); tr.R5T(xmlReader); tr.R6T(xmlReader); tr.R7T(xmlReader); tr.R9T(xmlReader);
                    s.UslT(xmlReader); s.R4obespT(xmlReader); s.NeAT(xmlReader); s.PogshnT(xmlReader); s.IstDogT(xmlReader); s.IstSumT(xmlReader);
                    if (s.tag != SubstrType.Empty) {
                        s.WriteEndSubStrT();
                        // The last group is the open tranche, because each tranche group is
                        // appended when its element is met.
                        groups[groups.Count - 1].Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Подстроки каждой группы упорядочиваются по виду
        /// </summary>
        public void dogovor_sort() {
            // OrderBy is stable, so substrings of the same kind keep their reading order, and
            // Take(1) keeps the main row first.
            for (int i = 0; i < groups.Count; i++)
                groups[i] = groups[i].Take(1).Concat(groups[i].Skip(1).OrderBy(s => (int)s.tag)).ToList();
        }

        public void SaveForm(StreamWriter sw) {
            foreach (List<SolsavanStrKPO> g in groups)
                foreach (SolsavanStrKPO s in g)
                    sw.WriteLine(s.ToString());
        }
    }
}
