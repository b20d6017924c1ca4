using System;
using System.Linq;
using CnvSolsavanXml;
using Xunit;

namespace CnvSolsavan.Tests
{
    /// <summary>Вызов старого конвертера так, как его вызывают программы 001 и 006</summary>
    internal static class KxRun
    {
        /// <summary>Один входной текст, результат с кодом 0; возвращает первый выходной текст</summary>
        internal static string Conv(string input)
        {
            // The result code arrives as XML in ret.
            KxConverter.Conv(AppDomain.CurrentDomain.BaseDirectory, new[] { input }, 1, out string[] o, out int n, out string ret, "");
            // If the code is not 0, the assertion message shows the whole ret.
            Assert.True(ret.Contains("<Code>0</Code>"), ret);
            return o[0];
        }

        /// <summary>Строки формы отчета (CRLF): поля через "|", без кавычек</summary>
        internal static string[] Rows(string report, string form) => report.Split(new[] { "\r\n" }, StringSplitOptions.None)
            .SkipWhile(l => l != "BEGIN_FORM " + form + " FULL").Skip(1).TakeWhile(l => !l.StartsWith("END_FORM"))
            .Select(l => l.Substring(1, l.Length - 2).Replace("\",\"", "|")).ToArray();
    }
}
