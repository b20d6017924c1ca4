/*
 * Holds one SOLSAVAN report, with its header fields and an ordered list of forms, and renders it
 * as text. The text is the header line, then each form's own text in the order the forms were
 * added, then END_REPORT 0, with CRLF line ends.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Отчет SOLSAVAN: заголовок, формы, END_REPORT
    /// </summary>
    public class SolsaVanReport
    {
        string code, regN, filN, nameKo;
        DateTime repDate, makeDate, versPO;
        List<SolsavanForm> forms = new List<SolsavanForm>();

        public SolsaVanReport(string code, DateTime repDate, DateTime makeDate, DateTime versPO, string regN, string filN, string nameKo)
        {
            this.code = code;
            this.repDate = repDate;
            this.makeDate = makeDate;
            this.versPO = versPO;
            this.regN = regN;
            this.filN = filN;
            this.nameKo = nameKo;
        }

        public void AddForm(SolsavanForm form)
        {
            forms.Add(form);
        }

        public SolsavanForm getForm(string name)
        {
            // Returns the first form with that name, or null if none matches.
            return forms.Find(f => f.getFormName() == name);
        }

        public void set_bnkRegn(string regN)
        {
            this.regN = regN;
        }

        /// <summary>
        /// Both setter spellings change the same registration number field.
        /// </summary>
        public void setBnkRegN(string regN)
        {
            set_bnkRegn(regN);
        }

        public void setNameKo(string nameKo)
        {
            this.nameKo = nameKo;
        }

        public void setRepDate(DateTime repDate)
        {
            this.repDate = repDate;
        }

        // BEGIN_REPORT <код> <дата отчета> <дата и время формирования> <дата версии ПО> <рег.N>/<филиал> <наименование>
        public string outHeader7504()
        {
            // The registration and branch numbers are left-padded with zeros to four characters,
            // and a null number gives 0000. In the name, tildes are doubled before quotes become
            // ~^, so the tilde added for a quote is not doubled again.
            return "BEGIN_REPORT " + code + " " + repDate.ToString("dd.MM.yyyy") + " " + makeDate.ToString("dd.MM.yyyy HH:mm") + " " +
                versPO.ToString("dd.MM.yyyy") + " " + (regN ?? "").PadLeft(4, '0') + "/" + (filN ?? "").PadLeft(4, '0') + " " +
                (nameKo ?? "").Replace("~", "~~").Replace("\"", "~^");
        }

        public override string ToString()
        {
            // The header ends with CRLF and form texts are appended unchanged, so any line breaks
            // between forms come from the forms' own text.
            StringBuilder sb = new StringBuilder(outHeader7504() + "\r\n");
            foreach (SolsavanForm f in forms) sb.Append(f.ToString());
            return sb.Append("END_REPORT 0\r\n").ToString();
        }
    }
}
