/*
 * Runs KxConverter over files given as flagged arguments and writes out its results.
 * InitOldConverter first walks the arguments: each -i file is read whole as Windows-1251 text into
 * instr, each -o name is appended to outfs, and -e sets ctxt. All inputs then go to
 * KxConverter.Conv in one call, which returns the converted texts and an XML response. Each result
 * is named by the rules for the GRA and KOH report codes or by position, then written as 1251
 * text. A nonzero Code in the response is shown to the user, and read or write failures end the
 * run.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CnvSolsavanXml;

namespace RunCnvSolsavanXml.Services
{
    public class OldConverterInitService
    {
        private string[] _args;
        private string[] instr = new string[] { };
        private string[] outfs = new string[] { };
        private string indir = "";
        private string _startDir;
        private int incnt;
        private int outcnt;
        private int retcnt;
        private string[] retstr = new string[] { };
        private string retxml = "";
        private string ctxt = "";

        /// <summary>
        /// Report code from the first line of the last -i file read, since each input overwrites
        /// it; non-header input leaves it empty.
        /// </summary>
        private string SolsavanRepCode = "";

        public OldConverterInitService(string[] args, string startDir)
        {
            _startDir = startDir;
            _args = args;
        }

        public void InitOldConverter()
        {
            string[] ss;
            for (var i = 0; i < _args.Length; i++)
            {
                // Every argument is tested against each flag by its first two characters; any -i
                // problem stops the run before conversion.
                if (_args[i].Substring(0, 2).ToLower() == "-i")
                {
                    var st = "";
                    try
                    {
                        GC.Collect();
                        st = _args[i].Substring(2);
                        if (!File.Exists(st))
                        {
                            MessageBox.Show(
                                "Файл не обнаружен: " + st,
                                "Ошибка преобразования файлов !",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
                            Console.WriteLine("File not found: " + st);
                            return;
                        }

                        if (indir == "") indir = Path.GetDirectoryName(st);
                        var sstr = "";
                        using (var fp = new StreamReader(st, Encoding.GetEncoding(1251)))
                        {
                            sstr = fp.ReadToEnd();
                        }

                        GC.Collect();
                        incnt++;
                        Array.Resize(ref instr, incnt);

                        instr[incnt - 1] = sstr;

                        // A first line too short for the header indexes throws inside
                        // GetRepCodeFromLine and is caught below, so the file is reported as
                        // unreadable.
                        SolsavanRepCode = GetRepCodeFromLine(sstr);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Error reading file " + st + " : " + e.Message);
                        MessageBox.Show(
                            "Файл не читается: " + st,
                            "Ошибка преобразования файлов !",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                        return;
                    }
                }

                if (_args[i].Substring(0, 2).ToLower() == "-o")
                {
                    var outf = "";
                    try
                    {
                        outf = _args[i].Substring(2);

                        outcnt++;
                        Array.Resize(ref outfs, outcnt);
                        outfs[outcnt - 1] = outf;
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(
                            "Файл не обработан: " + outf,
                            "Ошибка преобразования файлов !",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                        Console.WriteLine("Error processing file " + outf + " : " + e.Message);
                        return;
                    }
                }

                // Program passes only -i and -o, so on that path ctxt stays empty when it reaches
                // Conv.
                if (_args[i].Substring(0, 2).ToLower() == "-e") ctxt = "E";
            }

            try
            {
                // Conv fills retstr with retcnt result texts and retxml with the status response;
                // if it throws, the error is shown and the method continues with whatever those
                // fields hold.
                KxConverter.Conv(_startDir,
                    instr, incnt,
                    out retstr, out retcnt,
                    out retxml, ctxt);
                GC.Collect();
            }
            catch (Exception e)
            {
                MessageBox.Show(
                    e.Message,
                    "Ошибка преобразования файлов !",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
                Console.WriteLine("Error converting files : " + e.Message);
            }

            // For GRA, each name listed under OutFileNames becomes a prefix to the file name of
            // the first -o path, kept in that path's directory (indir\file0.txt without -o); e.g.
            // -oout\res.txt with names A_ and B_ gives out\A_res.txt and out\B_res.txt.
            ss = GetOfnsFromRetXml(retxml);
            if (SolsavanRepCode == "GRA" && ss.Length > 0)
            {
                var fname = "";
                var fnD = "";
                if (outfs.Length > 0 && outfs[0] != null && outfs[0] != "")
                    fname = outfs[0];
                else
                    fname = Path.Combine(indir, "file0.txt");

                fnD = Path.GetDirectoryName(fname);
                var fnF = Path.GetFileName(fname);

                outfs = ss;
                outcnt = ss.Length;
                for (var i = 0; i < outcnt; i++) outfs[i] = Path.Combine(fnD, outfs[i] + fnF);
            }

            // A name is chosen for each result: for KOH it comes from the result's root element;
            // otherwise the j-th output name is used, then file{j}.txt in indir. For example, two
            // results and one -o give the -o file and indir\file1.txt.
            for (var j = 0; j < retcnt; j++)
            {
                var fname = "";
                try
                {
                    if (SolsavanRepCode == "KOH")
                    {
                        // The KOH root name is joined with the first -o path's file name, or with
                        // .xml when there is none, and is then placed in that path's directory or
                        // in indir.
                        fname = GetKOHFileName(retstr[j]);
                        if (outfs.Length > 0 && outfs[0] != null && outfs[0] != "")
                            fname += Path.GetFileName(outfs[0]);
                        else
                            fname += ".xml";
                    }

                    if (fname != "")
                    {
                        if (outfs.Length > 0 && outfs[0] != null && outfs[0] != "")
                            fname = Path.Combine(Path.GetDirectoryName(outfs[0]), fname);
                        else
                            fname = Path.Combine(indir, fname);
                    }

                    if (fname == "")
                    {
                        if (j < outcnt)
                            fname = outfs[j];
                        else
                            fname = Path.Combine(indir, "file" + j + ".txt");
                    }

                    // Existing files are overwritten; a write failure returns at once, so the
                    // remaining results are not written.
                    var sw = new StreamWriter(fname, false, Encoding.GetEncoding(1251));
                    sw.Write(retstr[j]);
                    sw.Flush();
                    sw.Close();
                    GC.Collect();
                }
                catch (Exception e)
                {
                    MessageBox.Show(
                        e.Message,
                        "Ошибка преобразования файлов !",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    Console.WriteLine("Error writing file " + fname + " : " + e.Message);
                    return;
                }
            }

            Console.WriteLine(retxml);

            // Проверка наличия ошибка в ответе - если 0 значит OK
            try
            {
                var wd = new XmlDocument();
                wd.LoadXml(retxml);
                // The response root needs a Code child holding an integer. Zero means success, and
                // any other value shows the whole response; a missing Code or an unparsable
                // response ends up in the catch.
                if (Convert.ToInt32(wd.DocumentElement["Code"].InnerText) != 0)
                    MessageBox.Show(retxml,
                        "Ошибка преобразования файлов !",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error parsing response : " + e.Message);
                MessageBox.Show(
                    e.Message,
                    "Ошибка преобразования файлов !",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Sizes the array to the attribute count of OutFileNames and stores each value at the
        /// integer found after the first four characters of its attribute name. Suffixes that are
        /// not numbers or fall out of range are skipped. A missing element or unparsable XML gives
        /// an empty array.
        /// </summary>
        private static string[] GetOfnsFromRetXml(string rxml)
        {
            var ofns = new string[] { };
            try
            {
                var wd = new XmlDocument();
                wd.LoadXml(rxml);

                var xofns = wd.DocumentElement["OutFileNames"];
                if (xofns == null) return ofns;

                var ct = xofns.Attributes.Count;
                Array.Resize(ref ofns, ct);
                foreach (XmlAttribute xatr in xofns.Attributes)
                {
                    var ss = xatr.Name.Substring(4);
                    try
                    {
                        var i = Convert.ToInt32(ss);
                        ofns[i] = xatr.Value;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error parsing response : " + e.Message);
                MessageBox.Show(
                    e.Message,
                    "Ошибка преобразования файлов !",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }

            return ofns;
        }

        /// <summary>
        /// The code starts at index 13, after the 12-character keyword and one separator, and runs
        /// to the first space at or after index 14, padded to three characters; e.g. BEGIN_REPORT
        /// AB x gives "AB ". A header with no later space gives three spaces.
        /// </summary>
        private string GetRepCodeFromLine(string sLine)
        {
            var rst = "";
            if (sLine.Substring(0, 12).ToUpper() == "BEGIN_REPORT")
            {
                var p = sLine.IndexOf(" ", 14);
                if (p >= 0) rst = sLine.Substring(13, p - 13);
                if (rst.Length < 3) rst = rst.PadRight(3, ' ');
            }

            return rst;
        }

        /// <summary>
        /// Drops the first five characters of the root name, e.g. ABCDEFGH gives FGH; a name of
        /// five characters or fewer is kept whole.
        /// </summary>
        private string GetKOHFileName(string dat)
        {
            var rst = "";

            rst = GetFormCodeFromXmlLine(dat);
            if (rst == "") return "";
            if (rst.Length > 5) rst = rst.Substring(5);
            return rst;
        }

        /// <summary>
        /// Parses the whole result text as XML; a parse failure is swallowed and yields an empty
        /// string.
        /// </summary>
        private string GetFormCodeFromXmlLine(string sLine)
        {
            var rst = "";
            try
            {
                var fd = new XmlDocument();
                fd.LoadXml(sLine);
                rst = fd.DocumentElement.Name;
            }
            catch
            {
            }

            return rst;
        }
    }
}
