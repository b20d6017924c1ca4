/*
 * Buffers parsed lines for one account and writes them out in batches of up to 1000, each batch as
 * its own numbered XML file. The caller's delegate fills each document, after which
 * CreateAddXmlDoc stamps the root and account element with type, a fresh GUID, sequence numbers
 * and the account number, then saves and validates through AdditionalXmlCreator. Each instance
 * takes its sequence number from a static counter at construction. AddPsdLine flushes only when
 * 1000 lines are reached, so a smaller remainder stays buffered until CreateAddXmlDoc is called
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using csdll.AddXmlDoc;
using System.Xml;

namespace csdll.PsdModel._440P
{
    class PsdCnv440p
    {
        /// <summary>
        /// CreateAddXmlDoc reads the root "Файл" with attributes ТипИнф and ИдЭС and an element
        /// "ВЫПБНДОПОЛ" after the delegate returns, so the delegate must create them or a
        /// NullReferenceException follows.
        /// </summary>
        public delegate void konvertPSDtoXml(List<PsdStruct> listPsdStruct, AdditionalXmlCreator xmlDoc);

        /// <summary>
        /// Shared by all instances; post-increment gives the first instance 1, the second 2 and so
        /// on.
        /// </summary>
        static int spornom = 1;
        public static string cl_inn;
        public static string cl_kpp;
        public static string cl_name_organization;
        public static string dt_state;
        public static string dt_start;
        public static string dt_end;

        int pornom;
        string numAccount;
        string nameFile;

        List<PsdStruct> listAddPsdLine;
        List<String> listAddNameDoc;

        konvertPSDtoXml algorithmXmlProc;

        public string acc;
        public string acc_status;
        public string acc_dt_open;
        public string acc_dt_end;
        public string acc_dt_close;
        public string acc_dt_start_period;
        public string acc_dt_end_period;
        public string acc_code_currency;
        public string acc_code_type;
        public string acc_code_other;
        public string acc_opening_balance;
        public string acc_debit;
        public string acc_credit;
        public string acc_closing_balance;
        

        int countLineFile = 1000;
        public PsdCnv440p(string numAccount, string nameFile, konvertPSDtoXml algoritm)
        {
            pornom = spornom++;
            this.numAccount = numAccount;
            listAddNameDoc = new List<string>();
            listAddPsdLine = new List<PsdStruct>();

            listAddNameDoc = new List<string>();

            // Replaces every "BVS" and drops ".xml", e.g. "abcBVS.xml" becomes "abcBVD";
            // WriteXmlDoc later adds ".xml" back.
            this.nameFile = nameFile.Replace("BVS", "BVD").Replace(".xml", "");

            algorithmXmlProc = algoritm;
        }

        public int GetPorNom()
        {
            return pornom;
        }

        public List<String> GetNameAddXmlDoc()
        {
            return listAddNameDoc;
        }


        public void AddPsdLine(PsdStruct psdStructLine)
        {
            listAddPsdLine.Add(psdStructLine);
            // Because the buffer is flushed as soon as it reaches 1000, it never holds more than
            // one batch.
            if (listAddPsdLine.Count >= countLineFile)
            {
                CreateAddXmlDoc();
            }
        }

        public void CreateAddXmlDoc()
        {
            // One-based number of this output file for the account, taken from how many files were
            // already written.
            int numAdd = listAddNameDoc.Count + 1;
            int numCurLine = countLineFile;
            // For pornom 3 and the second file this gives the base name followed by
            // "_000003_000002".
            var nameOutFile = this.nameFile + "_" + pornom.ToString().PadLeft(6, '0') + "_" + numAdd.ToString().PadLeft(6, '0');
            AdditionalXmlCreator myXmlDoc = new AdditionalXmlCreator(nameOutFile);

            myXmlDoc.LoadXmlSchemas("440-П_BVD.xsd");

            myXmlDoc.createRoot("Файл", @"urn:cbr-440P:oper4:v4.00..3");

            // A final partial batch takes only what remains; an empty buffer still produces a file
            // built from zero lines.
            if (listAddPsdLine.Count < numCurLine)
            {
                numCurLine = listAddPsdLine.Count;
            }

            algorithmXmlProc(listAddPsdLine.GetRange(0, numCurLine), myXmlDoc);


            XmlElement rootFile = myXmlDoc.GetXmlElement("Файл");

            rootFile.Attributes["ТипИнф"].Value = "ВЫПБНДОПОЛ";
            rootFile.Attributes["ИдЭС"].Value = Guid.NewGuid().ToString();

            XmlElement acc440p =  myXmlDoc.GetXmlElement("ВЫПБНДОПОЛ");

            acc440p.SetAttribute("ПорНом", pornom.ToString().PadLeft(6, '0'));
            acc440p.SetAttribute("ПорНомДФ", numAdd.ToString().PadLeft(6, '0'));
            acc440p.SetAttribute("НомСч", numAccount);

            // Clears the whole buffer, not only the range handed to the delegate, before the next
            // batch starts.
            listAddPsdLine.Clear();
        
            // The name is recorded before writing, so it appears in GetNameAddXmlDoc even if
            // saving or validation throws.
            listAddNameDoc.Add(nameOutFile);

            myXmlDoc.WriteXmlDoc();
        }
    }
}
