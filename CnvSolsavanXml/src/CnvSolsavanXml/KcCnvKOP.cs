/*
 * Builds the Solsavan form F0415003 from the ДанныеОтчет element of `xml`. For each row number in
 * a fixed list, every child whose НомерСтроки matches gives one line: the row number, ЗначГр3, and
 * the joined ЗначГр4 values of its children. The form is added to `rep` even when ДанныеОтчет is
 * missing.
 */
using System.Xml;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    class KcCnvKOP : KcConverter
    {
        #region Конструкторы и деструкторы

        public KcCnvKOP()
        {
        }

        #endregion

        #region Методы

        #region Методы перегрузки базового класса


        /// <summary>
        /// Перегружаемый метод
        /// </summary>
        public override void makeSolsavanForm()
        {
            // The order of this list sets the order of the output lines, and children whose
            // НомерСтроки is not listed are skipped.
            var klikonums = new string[,] {
                {"1"},
                {"2"},
                {"3"},
                {"3.1"},
                {"5"},
                {"5.1"},
                {"5.2"},
                {"5.3"},
                {"5.4"},
                {"5.5"},
                {"6"},
                {"7"}};
            SolsavanForm dat0415003 = new SolsavanForm("F0415003");
            XmlElement datas = (XmlElement)xml.DocumentElement["Данные0415003"];
            XmlNode dat = xml.GetElementsByTagName("ДанныеОтчет")[0];
            for (int i = 0; i < klikonums.GetLength(0);++i )
            {
                if (dat != null)
                    foreach (XmlNode node in dat)
                    {
                        // Every child of ДанныеОтчет must have a НомерСтроки attribute, and each
                        // matching child must have ЗначГр3; a missing attribute gives a null and
                        // throws.
                        if (node != null && klikonums[i, 0] == node.Attributes["НомерСтроки"].Value)
                        {
                            SolsavanLine kl = new SolsavanLine();
                            string l2 = "";
                            kl.Add(klikonums[i, 0]);
                            kl.Add(node.Attributes["ЗначГр3"].Value);
                            foreach (XmlNode n in node.ChildNodes)
                            {
                                // Values are joined with no separator; children with "ab" and "cd"
                                // give "abcd".
                                l2 += n.Attributes["ЗначГр4"].Value;
                            }
                            kl.Add(l2);
                            dat0415003.addLine(kl);
                        }
                    }
            }
            rep.AddForm(dat0415003);
        }
        #endregion       

        #endregion
    }
}
