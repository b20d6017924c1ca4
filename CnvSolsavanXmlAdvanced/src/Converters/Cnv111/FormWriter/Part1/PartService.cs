/*
 * Wraps the shared Writer and helps build its rows. It writes continuation rows for leftover text
 * and fills looked-up text into row arrays in place. Each helper returns the same array, so the
 * calls can nest inside a row literal.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using CnvSolsavanXmlAdvanced.Extensions;
    using CnvSolsavanXmlAdvanced.Services.IOService;
    using CnvSolsavanXmlAdvanced.Services.SolsavanService;

    internal sealed class PartService
    {
        internal Writer Writer { get; private set; }

        internal PartService(Writer writer)
        {
            this.Writer = writer;
        }

        internal void WriteCuttedSubstringsIfNeed(ref string explaination, ref string comment, InsertingBlockInfo insertingBlockInfo, bool addSpacesAfterDoc = false)
        {
            // Rows repeat until Cut has emptied both strings, so empty input writes nothing. Each
            // row carries one chunk of each string and ends with the continuation marker Д, 1, 0
            // and the row number.
            while (explaination.Length > 0 || comment.Length > 0)
            {
                this.Writer.WriteLineData(new IEnumerable<string>[]
                {
                        new string[] { insertingBlockInfo.QNumber },
                        new string[insertingBlockInfo.BetweenQuestionAndSouce],
                        new string[] { StringCutter.Cut(ref explaination) },
                        new string[insertingBlockInfo.BetweenSourceAndEnd],
                        new string[] { StringCutter.Cut(ref comment) },
                        new string[6],
                        addSpacesAfterDoc ? new string[2] : new string[0],
                        new string[] { "Д", "1", "0", insertingBlockInfo.RowNumber.ToString() },
                });
            }
        }

        internal string[] InsertExplain(ref string explaination, string[] solsavanData, int addingPos = 0)
        {
            solsavanData[12 + addingPos] = StringCutter.Cut(ref explaination);
            return solsavanData;
        }

        internal string[] InsertOrgDesc(string[] solsavanData)
        {
            // Cell 2 is copied to cell 3 before the lookup overwrites it, so for code ДР the
            // original text is kept.
            if (!string.IsNullOrEmpty(solsavanData[1]) && solsavanData[1].Equals("ДР", StringComparison.OrdinalIgnoreCase))
            {
                solsavanData[3] = solsavanData[2];
            }

            solsavanData[2] = Data.Voc.organizations.GetValue(solsavanData[1]);

            return solsavanData;
        }

        internal string[] InsertDepVo19(string[] solsavanData, int addingSpace = 0)
        {
            // A three-cell row gets the name for the code in cell 0 written to cell 1. A longer
            // row, such as a WriteVo19 continuation row, has its code read at 2 + addingSpace and
            // its name written just after it.
            if (solsavanData.Length == 3)
            {
                solsavanData[1] = Data.Voc.vo19Department.GetValue(solsavanData[0]);
            }
            else
            {
                solsavanData[3 + addingSpace] = Data.Voc.vo19Department.GetValue(solsavanData[2 + addingSpace]);
            }

            return solsavanData;
        }
    }
}
