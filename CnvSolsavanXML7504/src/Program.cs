/*
 * Reads the command line of a console converter, fills static settings from the -i, -o and -p
 * switches, completes and normalizes the paths, and hands them to Cnv7504, whose Convert call does
 * the conversion. Control runs Main, DoCmdLine, ReadCmdLine, CheckParams, then Cnv7504.Convert.
 * The order matters because ReadCmdLine fills CmdParamsList and CmdParams, and CheckParams then
 * rewrites those settings in place. Each failing stage prints a message and ends the process
 * through Exit with its own ExitCode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CnvSolsavanXML7504
{
    class Program
    {
        /// <summary>
        /// Process exit codes; the numeric values are what the caller of the executable receives,
        /// so renumbering them changes its external behaviour.
        /// </summary>
        public enum ExitCode
        {
            Success = 0,
            UnknownError = 1,
            ArgsError = 2,
            CnvError = 3
        }

        /// <summary>
        /// Switch prefixes recognized by ReadCmdLine; they are matched with StartsWith, so
        /// "-ifile.txt" counts as "-i" followed by its value.
        /// </summary>
        private static readonly List<string> Keys = new List<string>(new string[] { "-i", "-o", "-p" });

        /// <summary>
        /// One parsed switch and the value that followed it, glued or as the next argument; Arg
        /// stays null until a value is seen.
        /// </summary>
        private class KeyArgPair
        {
            public KeyArgPair() { }

            public KeyArgPair(string key) : this()
            {
                // Keys are stored lower-cased with the invariant culture, which is how Keys
                // already lists them.
                Key = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            }

            public string Key { get; set; }

            public string Arg { get; set; }
        }

        /// <summary>
        /// Parsed switches in command-line order; values attach to the last entry, and the lookups
        /// take the first entry per key, so "-i a -i b" keeps "a".
        /// </summary>
        private static readonly List<KeyArgPair> CmdParamsList = new List<KeyArgPair>(10);

        /// <summary>
        /// Settings shared by ReadCmdLine, CheckParams and the Cnv7504 call; being static, they
        /// hold the values of the one run.
        /// </summary>
        private static class CmdParams
        {
            public static string SrcFileName { get; set; }

            public static string DstFileName { get; set; }

            public static bool Validate { get; set; }

            public static string ProtFileName { get; set; }
        }

        [STAThread]
        static void Main(string[] args)
        {
            DoCmdLine(args);

            // Every failure path calls Environment.Exit inside DoCmdLine, which ends the process,
            // so this line is reached only after Convert returned normally.
            Environment.ExitCode = (int)ExitCode.Success;
        }

        private static void DoCmdLine(string[] args)
        {
            PrintVersion();

            // Help is shown only when the sole argument starts with ?, -?, /? or -h, ignoring
            // case; "-help" also matches, and the process exits before any parsing.
            if (1 == args.Length)
            {
                if (args[0].StartsWith("?", StringComparison.InvariantCultureIgnoreCase) ||
                    args[0].StartsWith("-?", StringComparison.InvariantCultureIgnoreCase) ||
                    args[0].StartsWith("/?", StringComparison.InvariantCultureIgnoreCase) ||
                    args[0].StartsWith("-h", StringComparison.InvariantCultureIgnoreCase))
                {
                    Usage();
                    Exit(ExitCode.Success);
                }
            }

            // Exit never returns, so each catch ends the run; the specific exception types must
            // stay ahead of the general Exception catch.
            try
            {
                ReadCmdLine(args);
            }
            catch (CmdLineArgsException expt)
            {
                Console.WriteLine(expt.Message);
                Usage();
                Exit(ExitCode.ArgsError);
            }
            catch (CnvSolsavanXml7504Exception expt)
            {
                Console.WriteLine(expt.Message);
                Exit(ExitCode.CnvError);
            }
            catch (FileNotFoundException expt)
            {
                Console.WriteLine(expt.Message + " " + expt.FileName);
                Exit(ExitCode.ArgsError);
            }
            catch (Exception expt)
            {
                Console.WriteLine(expt);
                Exit(ExitCode.UnknownError);
            }

            // CheckParams returns an empty string on success, otherwise one line per problem.
            var msg = CheckParams();
            if (!string.IsNullOrWhiteSpace(msg))
            {
                Console.WriteLine(msg);
                Usage();
                Exit(ExitCode.ArgsError);
            }

            try
            {
                // Validate is always true here because ReadCmdLine sets it unconditionally.
                var cnv = new Cnv7504(CmdParams.SrcFileName, CmdParams.DstFileName, CmdParams.Validate, 
                        CmdParams.ProtFileName);
                cnv.Convert();
            }
            catch (Exception expt)
            {
                // Every conversion exception maps to CnvError and only its message is printed.
                Console.WriteLine(expt.Message);
                Exit(ExitCode.CnvError);
            }
        }

        private static void PrintVersion()
        {
            Console.WriteLine(Common.GetAssemblyName());
            Console.WriteLine("версия: " + Common.GetAssemblyVersion());
            Console.WriteLine();
        }

        /// <summary>
        /// Printed on help requests and after argument errors.
        /// </summary>
        private static void Usage()
        {
            Console.WriteLine("Использование:");
            Console.WriteLine("CnvSolsavanXML7504.exe -i<входной_файл_клико> -o<выходной_файл_xml>");
            Console.WriteLine("где");
            Console.WriteLine("-i       указывается файл для обработки в формате KLILKO");
            Console.WriteLine("-o       указывается выходной файл XML");
            Console.WriteLine("-p       файл протокола проверки по схеме");
            Console.WriteLine();
        }

        private static void Exit(ExitCode exitCode)
        {
            Environment.Exit((int)exitCode);
        }

        private static void ReadCmdLine(string[] args)
        {
            // First pass: arguments starting with "-" but with none of the Keys are collected;
            // StartsWith here is case-sensitive, so "-I" is rejected. All such arguments are
            // reported in one message, joined with spaces after its prefix.
            var invalidArgs = args.Where(arg => arg.StartsWith("-") && Keys.TrueForAll(key => !arg.StartsWith(key)));
            if (invalidArgs.Any())
            {
                throw new CmdLineArgsException(invalidArgs.Aggregate("Неверный аргумент: ", (workingSentence, next) => workingSentence + " " + next));
            }

            // Second pass splits glued switches: "-ofile.xml" becomes "-o" and "file.xml", while a
            // bare "-o" adds only the key and takes its value from the next argument.
            var freeFormArgs = new List<string>(10);
            foreach (var arg in args)
            {
                bool isKeyArg = false;
                foreach (var key in Keys)
                {
                    if (arg.StartsWith(key))
                    {
                        isKeyArg = true;
                        freeFormArgs.Add(key);
                        // StartsWith already matched, so equality means nothing follows the key
                        // and no empty value is added.
                        if (string.Compare(arg, key, StringComparison.InvariantCultureIgnoreCase) != 0)
                            freeFormArgs.Add(arg.Remove(0, key.Length));
                        break;
                    }
                }
                if (!isKeyArg)
                    freeFormArgs.Add(arg);
            }

            // Third pass pairs values with keys: a value fills the most recent switch if it has
            // none yet; a value with no preceding switch, or a second one for a switch, throws,
            // e.g. "a.txt -i b" fails on "a.txt".
            foreach (var arg in freeFormArgs)
            {
                if (arg.StartsWith("-"))
                {
                    CmdParamsList.Add(new KeyArgPair(arg));
                    continue;
                }

                var lastKey = CmdParamsList.LastOrDefault();
                if (lastKey != null && string.IsNullOrWhiteSpace(lastKey.Arg))
                    lastKey.Arg = arg;
                else
                    throw new CmdLineArgsException("Неверный аргумент:" + arg);
            }

            // Missing switches become empty strings; a switch given without a value leaves Arg
            // null. IsNullOrEmpty in CheckParams treats both the same.
            var cmdParam = CmdParamsList.FirstOrDefault(p => 0 == string.Compare(p.Key, "-i", StringComparison.InvariantCultureIgnoreCase));
            CmdParams.SrcFileName = null == cmdParam ? string.Empty : cmdParam.Arg;

            cmdParam = CmdParamsList.FirstOrDefault(p => 0 == string.Compare(p.Key, "-o", StringComparison.InvariantCultureIgnoreCase));
            CmdParams.DstFileName = null == cmdParam ? string.Empty : cmdParam.Arg;

            CmdParams.Validate = true;
            cmdParam = CmdParamsList.FirstOrDefault(p => 0 == string.Compare(p.Key, "-p", StringComparison.InvariantCultureIgnoreCase));
            CmdParams.ProtFileName = null == cmdParam ? string.Empty : cmdParam.Arg;
        }

        /// <summary>
        /// Validates the input path and fills in output defaults, rewriting CmdParams in place;
        /// only the input file produces messages, the other paths are derived or taken as given.
        /// </summary>
        private static string CheckParams()
        {
            var result = new System.Text.StringBuilder();
            if (string.IsNullOrEmpty(CmdParams.SrcFileName))
            {
                result.AppendLine("Не задан входной файл.");
            }
            else
            {
                // GetFullPath resolves a relative path against the current directory, so the later
                // steps work with absolute paths.
                CmdParams.SrcFileName = Path.GetFullPath(CmdParams.SrcFileName);

                if (!File.Exists(CmdParams.SrcFileName))
                {
                    result.AppendLine("Входной файл не найден.");
                }
                else
                {
                    // The default output is the input path with its extension replaced, e.g.
                    // C:\data\in.txt gives C:\data\in.xml; Path.Combine returns the rooted second
                    // argument unchanged.
                    if (string.IsNullOrEmpty(CmdParams.DstFileName))
                    {
                        CmdParams.DstFileName = Path.Combine(Path.GetDirectoryName(CmdParams.SrcFileName), 
                            Path.ChangeExtension(CmdParams.SrcFileName, ".xml"));
                    }
                    CmdParams.DstFileName = Path.GetFullPath(CmdParams.DstFileName);

                    // The default protocol file goes in the input's directory and is named from
                    // the output file: for output in.xml it is Протокол_проверки_in.txt.
                    if (string.IsNullOrEmpty(CmdParams.ProtFileName))
                    {
                        CmdParams.ProtFileName = Path.Combine(Path.GetDirectoryName(CmdParams.SrcFileName),
                            Path.ChangeExtension(string.Format("Протокол_проверки_{0}", Path.GetFileName(CmdParams.DstFileName)), ".txt"));
                    }
                    CmdParams.ProtFileName = Path.GetFullPath(CmdParams.ProtFileName);
                }
            }

            return result.ToString();
        }
    }
}
