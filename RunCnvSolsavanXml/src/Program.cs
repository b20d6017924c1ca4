/*
 * Checks the command line, resolves the input and output paths against the executable's directory,
 * and sends the conversion to one of two converters. RouteService reads the input file's form
 * code, which is looked up in the correspondence table from HashCorrespondence. A hit runs
 * CnvSolsavanXmlAdvanced.Converter; a miss passes the resolved arguments to
 * OldConverterInitService. Main sets the static path fields before the lookup, because GetFormCode
 * reads inputFileFullName from them. Command-line and missing-file problems are reported both in a
 * message box and on the console.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using RunCnvSolsavanXml.Services;

namespace RunCnvSolsavanXml
{
    internal static class Program
    {
        // Входной файл. Обязательный параметр.
        private static string inputFileFullName;

		// Выходной файл. Обязательный параметр.
		private static string outPutFileName;

        /// <summary>
        ///     The main entry point for the application.
        /// </summary>
        private static void Main(string[] args)
        {
            // Exactly two arguments are accepted, the input flag first and the output flag second,
            // e.g. -idata.txt -oresult.xml; the check looks only at the first two characters, so
            // each argument must have at least two.
            if (args.Length != 2 || !IsCorrectCommandLineArgs(args[0], "i") || !IsCorrectCommandLineArgs(args[1], "o"))
            {
                PrintInputError();
                return;
            }

            // Substring(2) strips the flag; Path.Combine keeps a rooted name as it is and puts a
            // relative one under the executable's directory, not the current directory.
            inputFileFullName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, args[0].Substring(2));
            outPutFileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, args[1].Substring(2));

            if (!System.IO.File.Exists(inputFileFullName))
            {
                PrintNotExistError(inputFileFullName);
                return;
            }

            // Only form codes present as keys in the correspondence table get the new converter;
            // every other input, including one whose code could not be read, takes the old path.
            if (ExistsNewConverter())
            {
                try
                {
                    var input = new CnvSolsavanXmlAdvanced.Converter(inputFileFullName, outPutFileName);
                    input.Convert();
                }
                catch (CnvSolsavanXmlAdvanced.Exceptions.XsdValidationException exception)
                {
                    // A schema validation failure opens the file named by the exception in Notepad
                    // instead of showing a message box.
                    System.Diagnostics.Process.Start("notepad.exe", exception.FileName);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(
                        string.Concat(exception.Message, "\r\n", exception.StackTrace),
                        "Программная ошибка. Обратитесь к разработчику",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                }
            }
            else
            {
                // Для того, чтобы вызывать Старый Converter.
                var appPath = System.IO.Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
                // Each argument is rebuilt from its original two-character flag plus the resolved
                // full path, so the old converter opens the same files that the existence check
                // used.
                var resolvedArgs = new[] { args[0].Substring(0, 2) + inputFileFullName, args[1].Substring(0, 2) + outPutFileName };
                new OldConverterInitService(resolvedArgs, appPath).InitOldConverter();
            }
        }

        /// <summary>
        /// Входные параметры меняются ТА.
        /// </summary>
        /// <param name="argument"> Аргумент командной строки. </param>
        /// <param name="flag"> Флаг. </param>
        /// <returns> Справедливо ли программа запущена? </returns>
        private static bool IsCorrectCommandLineArgs(string argument, string flag)
        {
            // Compares the first two characters with a hyphen plus the flag, ignoring case, so -I
            // and -i both pass; whatever follows is the file name.
            return argument.Substring(0, 2).Equals("-" + flag, StringComparison.OrdinalIgnoreCase);
        }

        private static void PrintInputError()
        {
            MessageBox.Show(
                "Правила применения: CnvSolsavanXml.exe -iВходнойФайл -oВыходнойФайл",
                "Ошибка командной строки !",
                MessageBoxButtons.OK,
                MessageBoxIcon.Hand);
            Console.WriteLine("Solsavan <-> XML converter.WELROREL RF 2019.");
            Console.WriteLine("Using program : CnvSolsavanXml.exe -iInFile -oOutFile ");
        }

        private static void PrintNotExistError(string file)
        {
            MessageBox.Show(
                "Файла " + file + " не существует!", "Ошибка файла!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            Console.WriteLine("Файла " + file + " не существует!");
        }

        /// <summary>
        /// Существует ли новый Converter для кода формы? false - нужно будет запустить старый конвертер.
        /// </summary>
        /// <returns> true - новый Converter, false - старый Converter </returns>
        private static bool ExistsNewConverter()
        {
            var hashtable = GetCorrespondenceTable();
            var formCode = GetFormCode();

            // An empty form code, which RouteService returns when the input is neither format, is
            // looked up like any other key.
            return hashtable.ContainsKey(formCode);
        }

        private static Hashtable GetCorrespondenceTable()
        {
            using (var getCorrespondenceTableService = new CnvSolsavanXmlAdvanced.Services.CorrespoindenceService.HashCorrespondence())
            {
                return getCorrespondenceTableService.GetHashTable();
            }
        }

        private static string GetFormCode()
        {
            using (var getFormCodeFromFileService = new RouteService())
            {
                return getFormCodeFromFileService.LoadFormCode(inputFileFullName);
            }
        }

        private static void WtiteSolsavanDataInWinCode(string inputFileFullName, string outPutFileName)
        {
            if (inputFileFullName.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
            {
                string line;
                var ibmEncoding = System.Text.Encoding.GetEncoding(866);
                var winEncoding = System.Text.Encoding.GetEncoding(1251);
                using (var writer = new System.IO.StreamWriter(
                    System.IO.Path.Combine(System.IO.Path.GetDirectoryName(outPutFileName), "1251Win_" + System.IO.Path.GetFileName(outPutFileName)),
                    false,
                    winEncoding))
                {
                    using (var sr = new System.IO.StreamReader(outPutFileName, ibmEncoding))
                    {
                        while ((line = sr.ReadLine()) != null)
                            writer.WriteLine(winEncoding.GetString(System.Text.Encoding.Convert(ibmEncoding, winEncoding, ibmEncoding.GetBytes(line))));
                    }
                }
            }
        }
    }
}
