/*
 * Writes one main row per department element, then sub-rows that place its curator and function
 * blocks side by side. The department number is split on dots into formattedNumber, a field shared
 * by both row writers and GetSolsavanCodes, so it must be set before either runs for a department.
 * Main rows and sub-rows begin with the same number cells. Their trailing code cells depend on the
 * first part of the number and on whether it has a third part.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using System;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Common;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    sealed class R2_1 : FormWriterBase
    {
        /// <summary>
        /// Parts of НомерПодр split on dots; a null at index 2 marks a number with no third part.
        /// </summary>
        List<string> formattedNumber;
        readonly List<AttributeInfo> kuratorAttrs, // Подраздел2_1ПодразделениеКуратор
            funcAttrs; // Подраздел2_1ПодразделениеФункция

        readonly BlockCreator blockCreator = new BlockCreator();
        readonly FunctionPreparator functionPreparator = new FunctionPreparator();

        internal R2_1(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            kuratorAttrs = XsdService.GetAttrsEndsWithName("Подраздел2_1ПодразделениеКуратор")
                .Where(x => x.Name != "ПорНом").ToList();
            funcAttrs = XsdService.GetAttrsEndsWithName("Подраздел2_1ПодразделениеФункция")
                .Where(x => x.Name != "ПорНом").ToList();
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (var department in UsedData.Elements())
                {
                    // GetSolsavanCodes reads index 2, so the split result is padded to three
                    // entries with null for shorter numbers.
                    formattedNumber = department.GetAttrValue("НомерПодр").Split('.').Pad(3, null);
                    var functionElement = department.Elements().Where(x => x.Name.LocalName == "Функция").FirstOrDefault();
                    // The main row shows the first Куратор child only; WriteSubstrings then builds
                    // its blocks from the department's Куратор and Функция children.
                    Writer.WriteLineData(new IEnumerable<string>[]
                    {
                        formattedNumber, department.GetAttrValues(new[] {"НаимПодр", "Фамилия", "Имя", "Отчество", "ДолжРуковод"}),
                        department.Elements().Where(x => x.Name.LocalName == "Куратор").FirstOrDefault()
                            .GetAttrValues(kuratorAttrs, 0),
                        // Пятой ячейкой пойдет информация о функции из основного блока. Может быть null, тогда пишем пустую строку.
                        functionPreparator.Prepare(functionElement.GetAttrValues(funcAttrs, 5,
                            (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4))),
                        new [] { department.GetAttrValueLeft("Примечание", 254) },
                        GetSolsavanCodes(true)
                    });
                    WriteSubstrings(department);
                }
            });
        }

        /// <summary>
        /// Builds one block of curator rows and one of function rows, joined and filled by
        /// BlockCreator, then writes one sub-row for each row index of the first block.
        /// </summary>
        void WriteSubstrings(XElement department)
        {
            // Далее пошел блок первого подраздела.
            var typeBlocks = blockCreator.ConcatAndFillBlocks(new[]
            {
                blockCreator.CreateBlock(department, new BlockCreationInfo(kuratorAttrs, 7),
                    x => x == "Куратор"), // Блок куратора
                blockCreator.CreateBlock(department, new BlockCreationInfo(funcAttrs, 6,
                        (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4)),
                    x => x == "Функция") // Блок функций
            });

            // The Count check avoids indexing an empty list. Each i reads the same index from the
            // function block, so that block must have at least as many rows as the curator block.
            for (int i = 0; typeBlocks.Count > 0 && i < typeBlocks[0].Count; i++)
            {
                // Five empty cells take the places of the department name and head fields, so the
                // curator and function cells fall in the same columns as on the main row.
                Writer.WriteLineData(new IEnumerable<string>[]
                {
                    formattedNumber, new string[5], typeBlocks[0][i],
                    functionPreparator.Prepare(typeBlocks[1][i]),
                    GetSolsavanCodes(false)
                });
            }
        }

        /// <summary>
        /// Main rows: 1.2 gives О1 1 1, 1.2.3 gives О2 2 1, and 2.5 gives О1 3 1. Sub-rows swap О
        /// for Д and end with 0 and 1. Any other number, such as 2.1.1 or one starting with 3,
        /// falls through to group 4.
        /// </summary>
        string[] GetSolsavanCodes(bool mainRow)
        {
            if (formattedNumber[0] == "1" && formattedNumber[2] == null)
            {
                return !mainRow ? new[] { "Д1", "1", "0", "1" } : new[] { "О1", "1", "1", "" };
            }
            if (formattedNumber[0] == "1" && formattedNumber[2] != null)
            {
                return !mainRow ? new[] { "Д2", "2", "0", "1" } : new[] { "О2", "2", "1", "" };
            }
            if (formattedNumber[0] == "2" && formattedNumber[2] == null)
            {
                return !mainRow ? new[] { "Д1", "3", "0", "1" } : new[] { "О1", "3", "1", "" };
            }

            return !mainRow ? new[] { "Д2", "4", "0", "1" } : new[] { "О2", "4", "1", "" };
        }
    }
}
