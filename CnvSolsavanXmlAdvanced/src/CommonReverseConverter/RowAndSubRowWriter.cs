/*
 * Writes a list of numbered rows and sub-rows from an XML element to a Writer. Write walks
 * RowsAndCodes in order, and each entry whose number ends with a dot is handled as a sub-row
 * group, the rest as single rows. A matching element is handed to the writeNotEmptyData callback,
 * while a missing one becomes a line of CountEmptyElements empty values. One RowCodesProducer
 * numbers the output lines across the whole pass, shared with the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;

namespace CnvSolsavanXmlAdvanced.CommonReverseConverter
{
    internal class RowAndSubRowWriter
    {
        internal XElement UsingData { get; set; }
        internal int CountEmptyElements { get; set; }
        internal List<Tuple<string, RowInfo>> RowsAndCodes { get; set; }
        /// <summary>
        /// Code array written for the placeholder line of a sub-row group that has no qualifying
        /// element.
        /// </summary>
        internal string[] DefaultSubRowCode { get; set; } = { "" };
        internal RowCodesProducer RowCodesProducer { get; private set; } = new RowCodesProducer();

        protected int startRowNumber;
        private readonly Writer writer;
        private readonly Action<Tuple<string, RowInfo>, XElement, RowCodesProducer> writeNotEmptyData;

        internal RowAndSubRowWriter(int countEmptyElements, XElement usingData, Writer writer,
            Action<Tuple<string, RowInfo>, XElement, RowCodesProducer> writeNotEmptyData, 
            List<Tuple<string, RowInfo>> rowsAndCodes = null, int startRowNumber = 1)
        {
            RowsAndCodes = rowsAndCodes;
            CountEmptyElements = countEmptyElements;
            UsingData = usingData;
            this.writer = writer;
            this.writeNotEmptyData = writeNotEmptyData;
            this.startRowNumber = startRowNumber;
        }

        internal virtual void Write()
        {
            // Restarts numbering on each call to Write. RowsAndCodes must be set before the call,
            // because it defaults to null.
            RowCodesProducer.RowNumber = startRowNumber;

            foreach (var rowAndNumber in RowsAndCodes)
                ProcessRow(rowAndNumber);
        }

        protected void ProcessRow(Tuple<string, RowInfo> rowAndNumber)
        {
            if (IsSubRow(rowAndNumber))
                WriteSubRows(rowAndNumber);
            else
                WriteRow(rowAndNumber);
        }

        private bool IsSubRow(Tuple<string, RowInfo> row) => row.Item1.EndsWith(".");

        private void WriteRow(Tuple<string, RowInfo> rowAndNumber)
        {
            var element = UsingData
                .Elements()
                .FirstOrDefault(x => (x.GetAttrValue("НомСтроки") == rowAndNumber.Item1));

            if (element != null)
                writeNotEmptyData(rowAndNumber, element, RowCodesProducer);
            else
                writer.WriteLineData(new[] { rowAndNumber.Item1, rowAndNumber.Item2.Name }, 
                    new string[CountEmptyElements], RowCodesProducer.ProduceRowCodesInBlock(rowAndNumber));
        }

        private void WriteSubRows(Tuple<string, RowInfo> rowAndNumber)
        {
            // Selects every child whose НомСтроки starts with the prefix and whose
            // NotEmptyAttribute has a non-empty value; for example, "2." matches "2.1" and "2.10".
            var subRows = UsingData.Elements()
                .Where(x => 
                    Extensions.XElementExtension.GetAttrValue(x, "НомСтроки")
                        .StartsWith(rowAndNumber.Item1) && 
                    !string.IsNullOrEmpty(Extensions.XElementExtension.GetAttrValue(x, rowAndNumber.Item2.NotEmptyAttribute)));

            // Each qualifying sub-row goes to the callback. If none qualify, one placeholder line
            // is written with DefaultSubRowCode and sub-row codes.
            if (subRows.Count() > 0)
                foreach (var subRow in subRows)
                    writeNotEmptyData(rowAndNumber, subRow, RowCodesProducer);
            else
                writer.WriteLineData(DefaultSubRowCode, new[] { rowAndNumber.Item2.Name },
                    new string[CountEmptyElements], RowCodesProducer.ProduceSubRowCodesInBlock(rowAndNumber));
        }
    }
}
