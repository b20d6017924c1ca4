/*
 * Converts one or more Windows-1251 text reports named on the command line through
 * KxConverter.Conv, then picks a file name for each returned text and writes it. Main first reads
 * every -i file into memory and collects the -o names. After conversion it parses the returned
 * result XML for extra output names and applies naming rules that depend on the report code. The
 * exit code is the Code value from the result XML, or a negative number for the stage that failed,
 * and each failure is also shown in a message box.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using CnvSolsavanXml;

namespace callcsdll
{
    class Program
    {
        // ПАРАМЕТРЫ ВЫЗОВА:
        // -i<входной файл> -o<выходной файл> [-e]
        // можно указать каждый параметр несколько раз
        // если необходимо создать несколько файлов на основе одного (например декларация + ревизия),
        // следует указать несколько входных и выходных файлов
        // файлы, для которых есть пары (-i,-o) переводятся под указанными именами,
        // оставшиеся файлы переводятся в file0.txt, file1.txt, ...

        static int Main(string[] args)
        {
            // Each -i argument adds its whole file text here and grows the array by one, so the
            // order matches the command line.
            string[] dats1=new string[0];
            int ndats1=0;

            string[] fnames1 = new string[0];
            int nfnames1 = 0;
            
            // Filled by the converter, with nret1 giving how many texts to write.
            string[] ret1 = new string[0];
            int nret1 = 0;
            
            // Result XML from the converter; it is parsed twice, once for output names and once
            // for the final Code.
            string ret = "";

            string dirForInput = "";

            string efs = "";

            // Each -i file overwrites this, so only the last input decides the naming mode below.
            string rep_code = "";

            // Directory of the executable as given on the command line; it is passed to the
            // converter and is the base for the OutFileName path.
            string dirForSave = System.IO.Path.GetDirectoryName(System.Environment.GetCommandLineArgs()[0]);
            if (dirForSave.Length == 0)
            {
                dirForSave = Application.StartupPath.ToString(); // оно само определит рабочую директорию
            }
            Console.WriteLine("Working directory: " + dirForSave);

            // заведомо ошибочная ситуация - не задан ни один ключ
            if (args.Length == 0)
            {
                throwErrorString("Правила применения: CnvSolsavanXml.exe -iВходнойФайл -oВыходнойФайл",
                     "Ошибка командной строки !"
                    );
                return -97;
            }

            // The switch and its value are written together with no space, e.g. -iC:\in\rep.txt;
            // an argument matching none of the three switches is ignored.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].Substring(0, 2).ToLower() == "-i")
                {
                    string fn = "";
                    try
                    {
                        System.GC.Collect();
                        fn = args[i].Substring(2);
                        if (!File.Exists(fn))
                        {
                            throwErrorString("Файл не обнаружен: " + fn,
                                "Ошибка преобразования файлов !"
                            );
                            return -99;
                        }
                        // Generated fallback names go into the directory of the first input file.
                        if (dirForInput == "")
                        {
                            dirForInput = System.IO.Path.GetDirectoryName(fn);
                        }
                        string fs = "";
                        // Lines are re-joined with AppendLine, so the stored text always ends with
                        // a newline even if the file did not.
                        using (StreamReader F1 = new StreamReader(fn, Encoding.GetEncoding(1251)))
                        {
                            FileInfo fi1 = new FileInfo(fn);
                            StringBuilder sb = new StringBuilder((int)fi1.Length + 100);
                            while (!F1.EndOfStream)
                            {
                                string s1 = F1.ReadLine();
                                sb.AppendLine(s1);
                            }
                            fs = sb.ToString();
                        }

                        ndats1++;
                        Array.Resize(ref dats1, ndats1);
                        dats1.SetValue(fs, ndats1-1);
                        
                        // Only the start of the text is examined, so a file not beginning with
                        // BEGIN_REPORT leaves the code empty.
                        rep_code = GetRepCodeFromLine(fs);
                   }
                    catch (Exception exc)
                    {
                        throwErrorString("Файл не читается: " + fn,
                            "Ошибка преобразования файлов !");
                        return -98;
                    }
                }
                if (args[i].Substring(0, 2).ToLower() == "-o")
                {
                    string fn = "";
                    try
                    {
                        fn = args[i].Substring(2);
                        nfnames1++;
                        Array.Resize(ref fnames1, nfnames1);
                        fnames1.SetValue(fn, nfnames1 - 1);
                    }
                    catch (Exception exc)
                    {
                        throwErrorString("Файл не обработан: " + fn,
                            "Ошибка преобразования файлов !");
                        return -97;
                    }
                }
                if (args[i].Substring(0, 2).ToLower() == "-e")
                {
                    efs = "E";
                }
            }
            try
            {
                // Any exception here ends the run with -96 before any file is written.
                KxConverter.Conv(dirForSave, dats1, ndats1, out ret1, out nret1, out ret, efs);
                System.GC.Collect();
            }
            catch (Exception exc)
            {
                throwErrorString(exc.Message,
                    "Ошибка преобразования файлов !");
                return -96;
            }

            // An unparsable result shows a message and yields an empty list instead of stopping
            // the run.
            string[] appOfns = getOfnsFromRetXml(ret);
            // When set, OutFileName replaces the first output name and is placed in the directory
            // three levels above the executable's.
            if (!string.IsNullOrEmpty(PrgPubl.OutFileName))
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(dirForSave);
                fnames1[0] = di.Parent.Parent.Parent.FullName + "\\" + PrgPubl.OutFileName;
            }

            // For GRA the names listed in the result XML replace the -o names. Each becomes the
            // template's directory plus the listed name plus the template's whole file name, e.g.
            // template C:\out\r.xml and listed name A1 give C:\out\A1r.xml.
            if (rep_code == "GRA" && appOfns.Length > 0)
            {
                string fntemplate = "";
                if (fnames1.Length != 0 && fnames1[0] != null && fnames1[0] != "")
                {
                    fntemplate = fnames1[0];
                } else
                {
                    fntemplate = Path.Combine(dirForInput, "file0.txt");
                }
                string dirname = System.IO.Path.GetDirectoryName(fntemplate);
                string fiext = System.IO.Path.GetFileName(fntemplate);
                // Each element is read before being overwritten at the same index, so appOfns
                // serves as both source and target.
                fnames1 = appOfns;
                nfnames1 = appOfns.Length;
                for (int i = 0; i < nfnames1; i++)
                {
                    fnames1[i] = Path.Combine(dirname, appOfns[i] + fiext);
                }
            }
            
            for (int i = 0; i < nret1; i++)
            {
                string fsave = "";
                try
                {
                    // For KOH the name comes from the output's own XML root element, followed by
                    // the first -o file name or .xml. Unparsable output gives an empty name and
                    // falls through to the rules below.
                    if(rep_code == "KOH")
                    {
                        fsave = getKOHFileName(ret1[i]);
                        if (fnames1.Length != 0 && fnames1[0] != null && fnames1[0] != "")
                        {
                            fsave += Path.GetFileName(fnames1[0]);
                        } else
                        {
                            fsave += ".xml";
                        }
                    }

                    // A derived KOH name goes into the directory of the first -o entry, or beside
                    // the inputs when there is none.
                    if(fsave!="")
                    {
                        if (fnames1.Length != 0 && fnames1[0] != null && fnames1[0] != "")
                        {
                            fsave = Path.Combine(Path.GetDirectoryName(fnames1[0]), fsave);
                        } else
                        {
                            fsave = Path.Combine(dirForInput, fsave);
                        }
                    }

                    if (fsave == "")
                    {
                        // With three outputs and one -o name, the files are the -o name, file1.txt
                        // and xml_error.txt; the last output takes the xml_error.txt name only
                        // when there are several outputs.
                        if (i < nfnames1)
                        {
                            fsave = fnames1[i];
                        }
                        else
                        {
                            if(i == nret1-1 && nret1 > 1)
                            {
                                fsave = Path.Combine(dirForInput, "xml_error.txt");
                            } else
                            {
                                fsave = Path.Combine(dirForInput, "file" + i.ToString() + ".txt");
                            }
                        }
                    }
                    // Existing files are overwritten and the text is encoded in code page 1251,
                    // the same encoding used to read inputs.
                    StreamWriter fout = new StreamWriter(fsave, false, Encoding.GetEncoding(1251));
                    fout.Write(ret1.GetValue(i));
                    fout.Flush();
                    fout.Close();
                    System.GC.Collect();
                }
                catch (Exception exc)
                {
                    throwErrorString("Ошибка записи файла: " + fsave + " : " + exc.Message,
                        "Ошибка преобразования файлов !");
                    return -95;
                }
            }
            Console.WriteLine(ret);
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.LoadXml(ret);
                // The root's Code child becomes the exit code, and a nonzero value also shows the
                // whole result XML. A missing Code element or a non-numeric value lands in the
                // catch and yields -94.
                int c1 = Convert.ToInt32(xd.DocumentElement["Code"].InnerText);
                if (c1 != 0)
                {
                    throwErrorString(ret,
                        "Ошибка преобразования файлов !");
                }
                return c1;
            }
            catch (Exception exc)
            {
                throwErrorString("Ошибка формирования результата преобразования"+exc.Message,
                    "Ошибка преобразования файлов !");
            }
            return -94;
        }
        /// <summary>
        /// Shows a modal error box and returns without throwing, so each caller returns its own
        /// exit code.
        /// </summary>
        private static void throwErrorString(string s,string MBHeader)
        {
            MessageBox.Show(s, 
                MBHeader,
                MessageBoxButtons.OK,MessageBoxIcon.Error
                );
        }
        /// <summary>
        /// Builds an array indexed by the number after the first four characters of each attribute
        /// name on the root's OutFileNames child, e.g. attributes xxxx0 and xxxx1 fill indices 0
        /// and 1. The array has one slot per attribute. Names that are too short, non-numeric or
        /// out of range are skipped silently, and a slot is left null.
        /// </summary>
        private static string[] getOfnsFromRetXml(string rxml)
        {
            string[] s1=new string[0];
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.LoadXml(rxml);
                XmlNode xn = xd.DocumentElement["OutFileNames"];
                if(xn==null)
                {
                    return s1;
                }
                int n1 = xn.Attributes.Count;
                Array.Resize(ref s1, n1);
                foreach (XmlAttribute xa in xn.Attributes)
                {
                    string s2 = xa.Name.Substring(4);
                    try {
                        int i2 = Convert.ToInt32(s2);
                        s1[i2]=xa.Value;
                    } catch {}
                }
            }
            catch (Exception exc)
            {
                throwErrorString("Ошибка преобразования ответного файла ФНС:" + exc.Message,
                    "Ошибка преобразования ответного файла ФНС"
                );
            }
            return s1;
        }
        /// <summary>
        /// Returns the word that starts at index 13 and ends at the next space found from index 14.
        /// For "BEGIN_REPORT GRA RPT_DATE=..." that space is at 16, giving "GRA". Text not starting
        /// with BEGIN_REPORT gives an empty string.
        /// </summary>
        public static string GetRepCodeFromLine(string sLine)
        {
            string ret = "";
            if (sLine.Substring(0, 12).ToUpper() == "BEGIN_REPORT")
            {
                int ep = sLine.IndexOf(" ", 14);   // 012345678901234567890
                                                  // BEGIN_REPORT GRA RPT_DATE="27/11/2019" #S={28.11.2019}@{14:12:25}
                if (ep >= 0)
                {
                    ret = sLine.Substring(13, ep - 13);
                }
                // A shorter code is right-padded to three characters: "AB" becomes "AB ". When no
                // space follows the code, the result is three spaces.
                if (ret.Length < 3) { ret = ret.PadRight(3, ' '); }
            }
            return ret;
        }

        /// <summary>
        /// Drops the first five characters of the root element name, e.g. ABCDEFGH gives FGH. A
        /// name of five characters or fewer is returned whole, and unparsable XML gives an empty
        /// string.
        /// </summary>
        private static string getKOHFileName(string dat)
        {
            string s1 = "";
            s1 = GetFormCodeFromXmlLine(dat);
            if (s1 == "") { return ""; }
            if (s1.Length > 5)
            {
                s1 = s1.Substring(5);
            }
            return s1;
        }

        /// <summary>
        /// Any parse failure is swallowed and returned as an empty string, which the caller treats
        /// as no name.
        /// </summary>
        public static string GetFormCodeFromXmlLine(string sLine)
        {
            string ret = "";
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.LoadXml(sLine);
                ret = xd.DocumentElement.Name;
            }
            catch
            {
            }
            return ret;
        }
    }
}
