/*
 * Writes a protocol form that lists the messages of the held element, skipping three
 * result-information codes and splitting long texts over several lines. Each direct child with
 * local name Сообщение is visited in document order and filtered by IsNotResultInfoMessage. The
 * surviving text is written in chunks of at most 254 characters, with one WriteLineData call per
 * chunk.
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse
{
    internal sealed class PROT : FormWriterBase
    {
        internal PROT(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData,
                             formName,
                             () =>
                             {
                                 // Matching on LocalName alone accepts Сообщение in any namespace.
                                 foreach (var msg in UsedData.Elements().Where(x => x.Name.LocalName == "Сообщение"))
                                 {
                                     // проверка чтобы исключить запись
                                     if (IsNotResultInfoMessage(msg))
                                     {
                                         var value = msg.Value;
                                         // Example: a 600-character text gives lines of 254, 254
                                         // and 92 characters. A text of exactly 254 characters
                                         // gives one line, and an empty message still writes one
                                         // empty line.
                                         while (value.Length > 254)
                                         {
                                             Writer.WriteLineData(new[] { value.Substring(0, 254) });
                                             value = value.Substring(254);
                                         }

                                         Writer.WriteLineData(new[] { value });
                                     }
                                 }
                             });
        }

        /// <summary>
        /// Returns true unless the Код attribute equals "000001", "000002" or "000003"; the
        /// attribute is read again for each of the three comparisons.
        /// </summary>
        private bool IsNotResultInfoMessage(XElement message)
        {
            return message.GetAttrValue("Код") != "000001" &&
                   message.GetAttrValue("Код") != "000002" &&
                   message.GetAttrValue("Код") != "000003";
        }
    }
}
