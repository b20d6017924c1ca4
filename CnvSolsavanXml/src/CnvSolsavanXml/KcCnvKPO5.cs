using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    class KcCnvKPO5 : KcConverter
    {            
        /// <summary>
        /// Init sets these paths on every makeSolsavanForm call; the temporary directory is deleted
        /// later, while outPath stays as the result.
        /// </summary>
        string tempDirPath;
        string tempFilePath;
        public string outPath;
        StreamWriter sw = null;

        public override void ConvertFromXmlLine(string[] inl, out string[] outl)
        {
            try
            {
                Stopwatch sw1 = Stopwatch.StartNew();
                outl = new string[] { "" };

                try
                {
                    LoadXmlNew(inl[0]);
                    ReadRepParamsFromXmlLine(inl[0]);
                }
                catch (Exception e)
                {
                    throw (new Exception("Ошибка чтения xml-файла" + "\n" + e.Message));
                }

                // The code is stored globally before rep is built, because the SolsaVanReport
                // constructor takes it.
                PrgPubl.CurrentSolsavanCode = GetSolsavanCode(PrgPubl.CurrentXmlCode);
                rep = new SolsaVanReport(PrgPubl.CurrentSolsavanCode, dRepDate, dtRepMake, dVersPO, sBnkRegN, sBnkFilN, sNameKo);

                make_REKW();

                makePrivate_REKW();

                makeSolsavanForm();   // форма отчета

                make_OED();        // отчет об ошибках

                make_SOD();        // справка об объеме печатного документа

                makeSolsavanProtocolLine(inl[0]);
                makeSolsavanPoyasnLine2(inl[0]);

                SaveToLine(rep);

                // The caller receives no report text, only the path of the written file.
                outl[0] = "file://" + outPath;

                sw1.Stop();

                Console.WriteLine("End Report ({0:c})", sw1.Elapsed);
            }
            catch (Exception e)
            {
                // Only the inner exception's message is carried into the new exception.
                throw (new Exception("Ошибка!!!!"+ e.Message));
            }
        }

        public override void makeSolsavanForm()
        {
            // Init has to come first: it creates the temporary directory and opens sw, which the
            // using block below disposes.
            Init();

            formokud = "0409303";

            using (sw)
            {
                XmlReader xr = ReadXml.GetXmlReader(xmlstr);

                try
                {
                    using (xr)
                    {
                         // The reader starts at the first "Договор". Each element is read as a
                         // subtree, sorted, written to sw, and then skipped to reach the next
                         // sibling.
                         xr.ReadToFollowing("Договор");
                         while (!xr.EOF)
                         {
                              
                             if (xr.NodeType == XmlNodeType.Element)
                             {
                                   XmlReader sub=xr.ReadSubtree();
                                   DogovorKPO dog = new DogovorKPO(sub);
                                   dog.dogovor_sort();
                                   dog.SaveForm(sw);
                                   sub.Close();
                                   xr.Skip();
                             }
                            
                             if (xr.NodeType == XmlNodeType.EndElement && xr.Name == "Данные303")
                            {
                                break;
                            }
                            // Non-element nodes are stepped over one Read at a time. The loop ends
                            // at EOF or at the closing "Данные303" tag.
                            if (xr.NodeType != XmlNodeType.Element) xr.Read();
                         }
                    }
               }
                catch (Exception) {
                    // On failure the temporary directory is removed before rethrowing, so
                    // SaveToLine never runs on a partial file.
                    sw.Close();
                    Directory.Delete(tempDirPath, true);               
                    throw;
                }
                 finally {
                    sw.Close();
                }
               
            }
            
        }
        
        private void Init(){
           tempDirPath = Path.Combine(Path.GetTempPath() , Path.GetRandomFileName());
           tempFilePath = Path.Combine(tempDirPath, Path.GetRandomFileName());
           outPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
           Directory.CreateDirectory(tempDirPath);
           sw = new StreamWriter(tempFilePath, true, Encoding.GetEncoding(866));
        }
        /// <summary>
        /// Splits the temporary file into blocks named formName plus a running number. A new block
        /// opens only when more than 49995 lines are already in the current one and the next line
        /// ends with the marker. For example, after 49996 lines, the next matching line becomes the
        /// first line of F303_2, and c counts from 1 again.
        /// </summary>
        private void MakeFormFromFile(StreamWriter sw, string formName, string path){
           int formNumber=1;
           int c=0;
           string line=string.Empty;
           sw.WriteLine(string.Format("BEGIN_FORM {0}{1} FULL",formName,formNumber));
           using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding(866)))
            {
                while (!sr.EndOfStream)
                {
                  line = sr.ReadLine();
                  if (c > 49995 && line.EndsWith(",\"С\",\"1\",\"1\",\"\"")) {
                     sw.WriteLine(string.Format("END_FORM {0}{1} 0", formName, formNumber));
                     formNumber++;
                     sw.WriteLine(string.Format("BEGIN_FORM {0}{1} FULL", formName, formNumber));
                     c = 0;
                  }  
                  c++;  
                  sw.WriteLine(line); 
                }    
            }
          sw.WriteLine(string.Format("END_FORM {0}{1} 0", formName, formNumber)); 
        }
        public void SaveToLine(SolsaVanReport rep)
        {
            //сохраняем отчет в файл
            StreamWriter sw = new StreamWriter(outPath, true, Encoding.GetEncoding(866));
            // CRLF line endings are forced regardless of platform.
            sw.NewLine = "\r\n";
            // заголовок
            sw.WriteLine(rep.outHeader7504());
            // отчет REKW
            rep.getForm("REKW").outForm(sw);
            // отчет F303_n
            MakeFormFromFile( sw, "F303_",tempFilePath);  
            // отчет OED
            rep.getForm("OED_PO").outForm(sw);
            // отчет SOD
            rep.getForm("SOD_PO").outForm(sw);

            // The protocol form is optional: any error while writing it is swallowed, so
            // END_REPORT is still written.
            try
            {
                // протокол
                rep.getForm("KPO_PROT").outForm(sw);
            }
            catch
            { }

            sw.WriteLine("END_REPORT 0");

            sw.Close();
            // The temporary F303 lines are already copied into outPath, so only their directory is
            // removed.
            Directory.Delete(tempDirPath,true);
        }

      }

}
