/*
 * Writes each child of the form data as one main line followed by sub-lines for its stress tests
 * and documents. WriteForm runs the loop inside Writer.WriteForm and builds the main line from
 * attributes, the first СтрессТест and Документ children and helper cells. WriteSubString then
 * adds the sub-lines, and metaSTNumber numbers both kinds of line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Common;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using static CnvSolsavanXmlAdvanced.CommonData.SolsavanAttributeInfo;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
	internal sealed class R2_13 : FormWriterBase
	{
		/// <summary>
		/// Attribute lists for document and stress-test elements, with ПорНом left out. Main lines
		/// and sub-lines both read their cells through these lists.
		/// </summary>
		private readonly List<AttributeInfo> docAttrs;
		private readonly List<AttributeInfo> stressAttrs;
		private readonly BlockCreator blockCreator = new BlockCreator();
		private int metaSTNumber = 1;
		
		internal R2_13(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
			docAttrs = xsdService.GetAttrsByName("Ф0409111Данные111Раздел2Подраздел2_13МетодологияСТДокумент").Where(x => x.Name != "ПорНом").ToList();
			stressAttrs = xsdService.GetAttrsByName("Ф0409111Данные111Раздел2Подраздел2_13МетодологияСТСтрессТест").Where(x => x.Name != "ПорНом").ToList();
		}

		internal override void WriteForm(string formName)
		{
			Writer.WriteForm(UsedData, formName, () =>
			{
				foreach(var metaST in UsedData.Elements())
				{
					var stressTest = metaST.Elements().Where(x => x.Name.LocalName == "СтрессТест").FirstOrDefault();
					var doc = metaST.Elements().Where(x => x.Name.LocalName == "Документ").FirstOrDefault();
					var goals = metaST.GetAttrValue("ЦелиЗадачи");
					var area = metaST.GetAttrValue("ОбластьПрим");
					var types = metaST.GetAttrValue("ТипыОписание");
					var methodology = metaST.GetAttrValue("Методология");
					var rowNumber = metaST.GetAttrValue("НомСтроки");
					// Each Cut call gets the same string by ref, and array elements are evaluated
					// left to right. So the four calls for a text attribute run in order, any part
					// one call takes off is gone before the next, and together they fill four
					// cells.
					Writer.WriteLineData(new[]
					{
						new[] { GetRiskName(rowNumber), rowNumber, Cnv111_Reverse.otherRisk.GetValue(metaST.GetAttrValue("КодИнРиска")) },
						new[] { StringCutter.Cut(ref goals), StringCutter.Cut(ref goals), StringCutter.Cut(ref goals), StringCutter.Cut(ref goals) },
						new[] { StringCutter.Cut(ref area), StringCutter.Cut(ref area), StringCutter.Cut(ref area), StringCutter.Cut(ref area) },
						new[] { stressTest.GetAttrValue("Тип") },
						new[] { StringCutter.Cut(ref types), StringCutter.Cut(ref types), StringCutter.Cut(ref types), StringCutter.Cut(ref types) },
						GetPeriod(metaST),
						new[] { StringCutter.Cut(ref methodology), StringCutter.Cut(ref methodology), StringCutter.Cut(ref methodology), StringCutter.Cut(ref methodology) },
						GetDocumentInfo(doc.GetAttrValues(docAttrs, 7, Build.NumberSolsavanPos(0, 2, 3, 4, 5, 6))),
						GetSolsavanCodes(metaSTNumber, false)
					});
					WriteSubString(metaST);
					// Raising the counter only after WriteSubString keeps the sub-lines on the
					// same number as their main line.
					++metaSTNumber;
				}
			});
		}

		/// <summary>
		/// Code "1" maps to the fixed name. Any other code must parse as an integer and is looked
		/// up one lower in Voc.risks, so "4" reads key "3".
		/// </summary>
		private string GetRiskName(string code) => code == "1" ? "Капитал" : Voc.risks[(Convert.ToInt32(code) - 1).ToString()];

		private string[] GetPeriod(XElement metaST)
		{
			var peroid = new string[3];
			peroid[0] = metaST.GetAttrValue("Периодичность");
			peroid[1] = Voc.periods.GetValue(peroid[0]);
			peroid[2] = metaST.GetAttrValue("РасшифрПериод");
			return peroid;
		}

		private void WriteSubString(XElement metaST)
		{
			var concatenatedArrays = blockCreator.ConcatAndFillBlocks(
				blockCreator.CreateBlock(metaST, new BlockCreationInfo(stressAttrs, 1), x => x == "СтрессТест"),
				blockCreator.CreateBlock(metaST, new BlockCreationInfo(docAttrs, 7, Build.NumberSolsavanPos(0, 2, 3, 4, 5, 6)), x => x == "Документ"));
			
			// Entry 0 of the joined blocks holds stress-test rows and entry 1 document rows. The
			// Count check skips the loop when no blocks come back, and one sub-line is written per
			// stress-test row.
			for (var i = 0; concatenatedArrays.Count > 0 && i < concatenatedArrays[0].Count; i++)
			{
				Writer.WriteLineData(new[]
				{
					new[] { string.Empty, metaSTNumber.ToString(), },
					new string[9],
					concatenatedArrays[0][i],
					new string[11],
					GetDocumentInfo(concatenatedArrays[1][i]),
					GetSolsavanCodes(metaSTNumber, true)
				});
			}
		}

		private string[] GetDocumentInfo(string[] doc)
		{
			// Replaces cell 1 with the trimmed file name of the ИдентДок child whose NТехнДок
			// equals cell 0. The array is changed in place and then returned.
			doc[1] = ConverterReverse.Data.Element(ConverterReverse.Ns + "ИдентДок")
										.Elements().FirstOrDefault(y => y.GetAttrValue("NТехнДок") == doc[0])
										.GetAttrValue("ИмяФайлаДок").Trim();
			return doc;
		}

		private string[] GetSolsavanCodes(int metaSTNumber, bool isSubRow)
		{
			string[] codes;
			// Above 8, every line shares one fixed code set: main lines get О,2,1 and sub-lines
			// get Д,2,0,1. Up to 8, the number goes in the third cell of a main line (О,1,3 for
			// the third) and in the fourth cell of its sub-lines (Д,1,0,3).
			if(isSubRow)
			{
				codes = metaSTNumber > 8 ? new[] { "Д", "2", "0", "1" } : new[] { "Д", "1", "0", metaSTNumber.ToString() };
			}
			else
			{
				codes = metaSTNumber > 8 ? new[] { "О", "2", "1", string.Empty } : new[] { "О", "1", metaSTNumber.ToString(), string.Empty };
			}

			return codes;
		}
	}
}
