/*
 * Builds Участники elements under ПР2.1 from a form where column 14 marks each row as a
 * participant ("1"), a quantitative criterion ("2") or a qualitative criterion ("3"). The
 * participant being built is kept in a field across rows, and criterion rows attach to it. It is
 * added to the tree when the next participant row starts, and once more after the last row.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class R2_BG_1: FormParserBase
    {
        private List<AttributeInfo> participantAttributes;
        /// <summary>
        /// Participant still being filled; it is null until the first participant row.
        /// </summary>
        private XElement participant;

        internal R2_BG_1(CommonService commonService) : base(commonService)
        {

        }

        internal override void ProcessForm(string formName)
        {
            participantAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.1Участники");
            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                SolsavanData = solsavanData;
                if (IsParticipant())
                {
                    // The previous participant is added before a new one replaces it; on the first
                    // participant row the field is still null.
                    XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.1").AddNode(participant);
                    CreateParticipantElement();
                }
                else if (IsAmountCritParticipant())
                {
                    // Criterion rows that come before any participant row are dropped by the
                    // null-conditional call; rows with any other value in column 14 are ignored.
                    participant?.Add(new XElement(ConverterDirect.Ns + "КолКрит",
                        CommonService.XmlCreator.CreateAttributeIfNeed("НомКолКрит", SolsavanData[8]),
                        CommonService.XmlCreator.CreateAttributeIfNeed("ЗначКолКрит", SolsavanData[10])));
                }
                else if (IsQualityCritParticipant())
                {
                    participant?.Add(new XElement(ConverterDirect.Ns + "КачКрит",
                        CommonService.XmlCreator.CreateAttributeIfNeed("НомКачКрит", SolsavanData[11]),
                        CommonService.XmlCreator.CreateAttributeIfNeed("ЗначКачКрит", SolsavanData[13])));
                }
            });
            if (participant != null)
            {
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.1").AddNode(participant);
            }
        }

        private void CreateParticipantElement()
        {
            participant = CommonService.XmlCreator.CreateXElement("Участники", SolsavanData, participantAttributes, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 2, 5, 6, 7));
            // Lowercase "нр" is normalised to "НР"; the null check allows the attribute to be
            // absent.
            if (participant.Attribute(@"Наим")?.Value == "нр")
            {
                participant.Attribute(@"Наим").Value = "НР";
            }
            // When column 1 is "3", column 4 is appended to НомерЮЛ, so "123" and "45" give
            // "12345"; this attribute must exist.
            if (SolsavanData[1] == "3")
            {
                participant.Attribute(@"НомерЮЛ").Value += SolsavanData[4];
            }
        }

        private bool IsParticipant()
        {
            return SolsavanData[14] == "1";
        }

        private bool IsAmountCritParticipant()
        {
            return SolsavanData[14] == "2";
        }

        private bool IsQualityCritParticipant()
        {
            return SolsavanData[14] == "3";
        }

    }
}
