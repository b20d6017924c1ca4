/*
 * Writes rows like RowAndSubRowWriter, but before each row it asks a predicate about the row
 * number. When the predicate returns true, it raises NextStep so a subscriber can act between
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;

namespace CnvSolsavanXmlAdvanced.CommonReverseConverter
{
    internal sealed class RowAndSubRowSwitchDataWriter : RowAndSubRowWriter
    {
        internal delegate void NextStepHandler();
        internal event NextStepHandler NextStep;
        private readonly Predicate<string> isNextStepInBlock;
        
        internal RowAndSubRowSwitchDataWriter(int countEmptyElements, XElement usingData, Writer writer,
            Action<Tuple<string, RowInfo>, XElement, RowCodesProducer> writeNotEmptyData,
            Predicate<string> isNextStepInBlock, List<Tuple<string, RowInfo>> rowsAndCodes = null, 
            int startRowNumber = 1)
            :base(countEmptyElements, usingData, writer, writeNotEmptyData, rowsAndCodes, startRowNumber)
        {
            this.isNextStepInBlock = isNextStepInBlock;
        }

        internal override void Write()
        {
            RowCodesProducer.RowNumber = startRowNumber;

            foreach (var rowAndNumber in RowsAndCodes)
            {
                // The event fires before the row is processed, so a handler that replaces
                // UsingData or switches the producer's block affects this row itself. With no
                // predicate or no subscriber, nothing is raised.
                if (NeedChangeDataOrDoOther(rowAndNumber))
                    NextStep?.Invoke();

                ProcessRow(rowAndNumber);
            }
        }

        private bool NeedChangeDataOrDoOther(Tuple<string, RowInfo> rowAndNumber) => isNextStepInBlock?.Invoke(rowAndNumber.Item1) ?? false;
    }
}
