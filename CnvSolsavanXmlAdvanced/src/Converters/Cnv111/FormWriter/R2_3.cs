/*
 * Writes each committee group element of UsedData as one row marked "О" holding НомСтроки, НаимКом
 * and the attributes of its first Функция, ЧленПГ and ЧленПВ children. It then adds "Д" rows built
 * from the group's children. BlockCreator gathers the three kinds of children into parallel blocks
 * for those follow-up rows. FunctionPreparator reworks the Функция values in both the main and
 * follow-up rows. The attribute lists are read from the XSD once, in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Common;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R2_3 : FormWriterBase
    {
        /// <summary>
        /// Attribute lists for the three child kinds, with ПорНом left out so it is never written.
        /// Main and follow-up rows share these lists, so their columns line up.
        /// </summary>
        private readonly List<AttributeInfo> funcAttrs, chpgAttrs, chpvAttrs;
        private readonly BlockCreator blockCreator = new BlockCreator();
        private readonly FunctionPreparator functionPreparator = new FunctionPreparator();
        private string qNumber;

        internal R2_3(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            funcAttrs = xsdService.GetAttrsEndsWithName("Подраздел2_3КомитетФункция").Where(x => x.Name != "ПорНом").ToList();
            chpgAttrs = xsdService.GetAttrsEndsWithName("Подраздел2_3КомитетЧленПГ").Where(x => x.Name != "ПорНом").ToList();
            chpvAttrs = xsdService.GetAttrsEndsWithName("Подраздел2_3КомитетЧленПВ").Where(x => x.Name != "ПорНом").ToList();
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (XElement gruppakomitet in UsedData.Elements())
                {
                    qNumber = gruppakomitet.GetAttrValue("НомСтроки");

                    XElement func = gruppakomitet.Elements().FirstOrDefault(x => x.Name.LocalName == "Функция");
                    XElement chpg = gruppakomitet.Elements().FirstOrDefault(x => x.Name.LocalName == "ЧленПГ");
                    XElement chpv = gruppakomitet.Elements().FirstOrDefault(x => x.Name.LocalName == "ЧленПВ");

                    // The arguments given with each list here (5, 6, 5, and number position 0, 4
                    // for Функция) match those in WriteSubstrings. Change both together or main
                    // and follow-up rows will differ.
                    Writer.WriteLineData(
                        new[] {qNumber, gruppakomitet.GetAttrValue("НаимКом")}, //начало блока
                        functionPreparator.Prepare(func.GetAttrValues(funcAttrs, 5, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4))),
                        chpg.GetAttrValues(chpgAttrs, 6, null),
                        chpv.GetAttrValues(chpvAttrs, 5, null),
                        new[] {"О", "1", "1", ""}
                    );

                    WriteSubstrings(gruppakomitet);
                }
            });
        }

        private void WriteSubstrings(XElement gruppakomitet)
        {
            List<List<string[]>> blockValues = blockCreator.ConcatAndFillBlocks(
                blockCreator.CreateBlock(gruppakomitet, new BlockCreationInfo(funcAttrs, 5, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4)), x => x == "Функция"),
                blockCreator.CreateBlock(gruppakomitet, new BlockCreationInfo(chpgAttrs, 6), x => x == "ЧленПГ"),
                blockCreator.CreateBlock(gruppakomitet, new BlockCreationInfo(chpvAttrs, 5), x => x == "ЧленПВ")
            );

            // The count guard covers an empty result. The loop length follows the Функция block,
            // and blocks 1 and 2 are read at the same index, so ConcatAndFillBlocks must return
            // three blocks of equal length.
            for (int i = 0; blockValues.Count > 0 && i < blockValues[0].Count; i++)
            {
                // Follow-up rows leave the number and name cells empty.
                Writer.WriteLineData(
                    new[] {"", ""},
                    functionPreparator.Prepare(blockValues[0][i]),
                    blockValues[1][i],
                    blockValues[2][i],
                    new[] {"Д", "1", "0", "1"}
                );
            }
        }
    }
}
