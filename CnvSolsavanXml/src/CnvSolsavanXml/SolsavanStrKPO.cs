/*
 * Fills the string slots of one output row from the XmlReader's current element. Each handler
 * calls IsStartElement with its own element name and, on a match, copies named attributes into
 * fixed Fields indexes; date attributes go through KcConverter.CnvDisDateToStrDate first. Some
 * handlers also set tag to a SubstrType value. Several handlers share slots, so the last matching
 * call decides what a shared slot holds. The four WriteEnd methods stamp slots 114 to 117, which
 * mark the row as main or sub and as plain or T.
 */
namespace CnvSolsavanXml {
    using System.Xml;

    public class SolsavanStrKPO : SolsavanStr {
        /// <summary>
        /// Only the handlers for ДогПоУсл, Р4Обесп, НеА, Погшн, ИстДог, ИстСум, Р1ГВЗ, Р2Обрем, Р10
        /// and their T forms set this. A handler that does not match leaves it alone, and no method
        /// in this class resets it, so it keeps the last kind seen.
        /// </summary>
        public SubstrType tag;

        /// <summary>
        /// Passes count straight to the base. The indexes written in this class run from 0 up to
        /// 117.
        /// </summary>
        public SolsavanStrKPO(int count): base(count) { }

        /// <summary>
        /// IsStartElement moves to the next content node before it compares names, so any handler
        /// can move a reader that sits on whitespace or a comment. GetAttribute gives null for a
        /// missing attribute, so slot 12 becomes null when Р2_1 is absent.
        /// </summary>
        public void Dogovor(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Договор")) {
                Fields[12] = xmlReader.GetAttribute("Р2_1");
                return;
            }

            return;
        }

        /// <summary>
        /// Copies Р1_1 to Р1_9 plus Р1_5тип into slots 0 to 9. Р1_5тип takes slot 5, so Р1_6 to
        /// Р1_9 land in 6 to 9. Only Р1_4 is converted as a date, and slots 10 and 11 are left for
        /// R1GV3.
        /// </summary>
        public void R1(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р1")) {
                Fields[0] = xmlReader.GetAttribute("Р1_1");
                Fields[1] = xmlReader.GetAttribute("Р1_2");
                Fields[2] = xmlReader.GetAttribute("Р1_3");
                Fields[3] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р1_4"));
                Fields[4] = xmlReader.GetAttribute("Р1_5");
                Fields[5] = xmlReader.GetAttribute("Р1_5тип");
                Fields[6] = xmlReader.GetAttribute("Р1_6");
                Fields[7] = xmlReader.GetAttribute("Р1_7");
                Fields[8] = xmlReader.GetAttribute("Р1_8");
                Fields[9] = xmlReader.GetAttribute("Р1_9");
                return;
            }

            return;
        }

        /// <summary>
        /// Fills 13 to 24 and 32 to 33; the gap 25 to 31 belongs to R2obrem. Р2_3, Р2_5 and Р2_13н
        /// are dates. Every listed slot is overwritten, with null for a missing attribute, so R2
        /// after R2T replaces R2T's three values.
        /// </summary>
        public void R2(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р2")) {
                Fields[13] = xmlReader.GetAttribute("Р2_2");
                Fields[14] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р2_3"));
                Fields[15] = xmlReader.GetAttribute("Р2_4");
                Fields[16] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р2_5"));
                Fields[17] = xmlReader.GetAttribute("Р2_6");
                Fields[18] = xmlReader.GetAttribute("Р2_7");
                Fields[19] = xmlReader.GetAttribute("Р2_8");
                Fields[20] = xmlReader.GetAttribute("Р2_9");
                Fields[21] = xmlReader.GetAttribute("Р2_10");
                Fields[22] = xmlReader.GetAttribute("Р2_11н");
                Fields[23] = xmlReader.GetAttribute("Р2_12н");
                Fields[24] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р2_13н"));
                Fields[32] = xmlReader.GetAttribute("Р2_21");
                Fields[33] = xmlReader.GetAttribute("Р2_22");
                return;
            }

            return;
        }

        /// <summary>
        /// Fills 34 to 47 and 51 to 54. Slot 48 is skipped and filled by NeA, and 49 to 50 are
        /// filled by Usl. Р3_7 and Р3_8 are converted as dates.
        /// </summary>
        public void R3(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р3")) {
                Fields[34] = xmlReader.GetAttribute("Р3_1");
                Fields[35] = xmlReader.GetAttribute("Р3_2");
                Fields[36] = xmlReader.GetAttribute("Р3_3");
                Fields[37] = xmlReader.GetAttribute("Р3_4");
                Fields[38] = xmlReader.GetAttribute("Р3_5");
                Fields[39] = xmlReader.GetAttribute("Р3_6");
                Fields[40] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р3_7"));
                Fields[41] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р3_8"));
                Fields[42] = xmlReader.GetAttribute("Р3_9");
                Fields[43] = xmlReader.GetAttribute("Р3_10");
                Fields[44] = xmlReader.GetAttribute("Р3_11");
                Fields[45] = xmlReader.GetAttribute("Р3_12");
                Fields[46] = xmlReader.GetAttribute("Р3_13н");
                Fields[47] = xmlReader.GetAttribute("Р3_14");
                Fields[51] = xmlReader.GetAttribute("Р3_17");
                Fields[52] = xmlReader.GetAttribute("Р3_18");
                Fields[53] = xmlReader.GetAttribute("Р3_19");
                Fields[54] = xmlReader.GetAttribute("Р3_20");
                return;
            }

            return;
        }

        /// <summary>
        /// Slot 62 is skipped here and filled from Р5_2 by Transh. Р5_1 is converted as a date.
        /// </summary>
        public void R5(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р5")) {
                Fields[61] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р5_1"));
                Fields[63] = xmlReader.GetAttribute("Р5_3");
                Fields[64] = xmlReader.GetAttribute("Р5_4");
                Fields[65] = xmlReader.GetAttribute("Р5_5");
                Fields[66] = xmlReader.GetAttribute("Р5_6");
                Fields[67] = xmlReader.GetAttribute("Р5_7");
                Fields[68] = xmlReader.GetAttribute("Р5_8");
                Fields[69] = xmlReader.GetAttribute("Р5_9");
                return;
            }

            return;
        }

        /// <summary>
        /// Fills 70 to 83 from Р6_1 to Р6_14 in order. NeA and NeAT also write 70 to 74 and 76 to
        /// 78, so whichever of these matches last decides those slots.
        /// </summary>
        public void R6(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р6")) {
                Fields[70] = xmlReader.GetAttribute("Р6_1");
                Fields[71] = xmlReader.GetAttribute("Р6_2");
                Fields[72] = xmlReader.GetAttribute("Р6_3");
                Fields[73] = xmlReader.GetAttribute("Р6_4");
                Fields[74] = xmlReader.GetAttribute("Р6_5");
                Fields[75] = xmlReader.GetAttribute("Р6_6");
                Fields[76] = xmlReader.GetAttribute("Р6_7");
                Fields[77] = xmlReader.GetAttribute("Р6_8");
                Fields[78] = xmlReader.GetAttribute("Р6_9");
                Fields[79] = xmlReader.GetAttribute("Р6_10");
                Fields[80] = xmlReader.GetAttribute("Р6_11");
                Fields[81] = xmlReader.GetAttribute("Р6_12");
                Fields[82] = xmlReader.GetAttribute("Р6_13");
                Fields[83] = xmlReader.GetAttribute("Р6_14");
                return;
            }

            return;
        }

        /// <summary>
        /// Slots 84 to 86. R7T maps the same three attributes for element Р7т.
        /// </summary>
        public void R7(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р7")) {
                Fields[84] = xmlReader.GetAttribute("Р7_1");
                Fields[85] = xmlReader.GetAttribute("Р7_2");
                Fields[86] = xmlReader.GetAttribute("Р7_3н");
                return;
            }


            return;
        }

        /// <summary>
        /// Slots 87 to 90. This class has no T form of this handler.
        /// </summary>
        public void R8(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р8")) {
                Fields[87] = xmlReader.GetAttribute("Р8_1");
                Fields[88] = xmlReader.GetAttribute("Р8_2");
                Fields[89] = xmlReader.GetAttribute("Р8_3");
                Fields[90] = xmlReader.GetAttribute("Р8_4");

                return;
            }

            return;
        }

        /// <summary>
        /// Fills 91 to 99 and 103 to 104, leaving 101 to 102 to IstDog; Р9_8 is a date. Pogshn
        /// later overwrites 98 to 99, and IstSum overwrites 93, 96, 97, 103 and 104.
        /// </summary>
        public void R9(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р9")) {
                Fields[91] = xmlReader.GetAttribute("Р9_1");
                Fields[92] = xmlReader.GetAttribute("Р9_2");
                Fields[93] = xmlReader.GetAttribute("Р9_3");
                Fields[94] = xmlReader.GetAttribute("Р9_4");
                Fields[95] = xmlReader.GetAttribute("Р9_5");
                Fields[96] = xmlReader.GetAttribute("Р9_6");
                Fields[97] = xmlReader.GetAttribute("Р9_7");
                Fields[98] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р9_8"));
                Fields[99] = xmlReader.GetAttribute("Р9_9");
                Fields[103] = xmlReader.GetAttribute("Р9_13");
                Fields[104] = xmlReader.GetAttribute("Р9_14");
                return;
            }

            return;
        }

        /// <summary>
        /// Sets tag to Usl and fills 49 to 50 from Р3_16 and Р3_16рг. UslT tests the same element
        /// name and writes the same slots.
        /// </summary>
        public void Usl(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("ДогПоУсл")) {
                this.tag = SubstrType.Usl;
                Fields[49] = xmlReader.GetAttribute("Р3_16");
                Fields[50] = xmlReader.GetAttribute("Р3_16рг");
            }

            return;
        }

        /// <summary>
        /// Sets tag to R4obesp and fills slots 55 to 60. Р4_3 is converted as a date.
        /// </summary>
        public void R4obesp(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р4Обесп")) {
                this.tag = SubstrType.R4obesp;
                Fields[55] = xmlReader.GetAttribute("Р4_1");
                Fields[56] = xmlReader.GetAttribute("Р4_2");
                Fields[57] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р4_3"));
                Fields[58] = xmlReader.GetAttribute("Р4_4");
                Fields[59] = xmlReader.GetAttribute("Р4_5н");
                Fields[60] = xmlReader.GetAttribute("Р4_6н");
            }

            return;
        }

        /// <summary>
        /// Besides putting Р3_15 into 48, this repeats part of R6's mapping for slots 70 to 74 and
        /// 76 to 78, reading them from this element instead. Slot 75 and slots 79 to 83 keep
        /// whatever R6 or R6T wrote.
        /// </summary>
        public void NeA(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("НеА")) {
                this.tag = SubstrType.NeA;
                Fields[48] = xmlReader.GetAttribute("Р3_15");
                Fields[70] = xmlReader.GetAttribute("Р6_1");
                Fields[71] = xmlReader.GetAttribute("Р6_2");
                Fields[72] = xmlReader.GetAttribute("Р6_3");
                Fields[73] = xmlReader.GetAttribute("Р6_4");
                Fields[74] = xmlReader.GetAttribute("Р6_5");
                Fields[76] = xmlReader.GetAttribute("Р6_7");
                Fields[77] = xmlReader.GetAttribute("Р6_8");
                Fields[78] = xmlReader.GetAttribute("Р6_9");
            }

            return;
        }

        /// <summary>
        /// Writes slots 98 and 99, the same slots R9 and R9T fill, so a later match here replaces
        /// their values. Р9_8 is converted as a date.
        /// </summary>
        public void Pogshn(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Погшн")) {
                this.tag = SubstrType.Pogshn;
                Fields[98] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р9_8"));
                Fields[99] = xmlReader.GetAttribute("Р9_9");
            }

            return;
        }

        /// <summary>
        /// Fills 101 to 102, the two slots R9 skips. It sets the same tag value, Ist, as IstSum, so
        /// tag alone does not show which of the two matched.
        /// </summary>
        public void IstDog(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("ИстДог")) {
                this.tag = SubstrType.Ist;
                Fields[101] = xmlReader.GetAttribute("Р9_11");
                Fields[102] = xmlReader.GetAttribute("Р9_12");
            }

            return;
        }

        /// <summary>
        /// Writes five slots of R9's range: 93, 96, 97, 103 and 104. Slots 91, 92, 94, 95, 98 and
        /// 99 keep their earlier values.
        /// </summary>
        public void IstSum(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("ИстСум")) {
                this.tag = SubstrType.Ist;
                Fields[93] = xmlReader.GetAttribute("Р9_3");
                Fields[96] = xmlReader.GetAttribute("Р9_6");
                Fields[97] = xmlReader.GetAttribute("Р9_7");
                Fields[103] = xmlReader.GetAttribute("Р9_13");
                Fields[104] = xmlReader.GetAttribute("Р9_14");
            }

            return;
        }

        /// <summary>
        /// Sets tag to R1gv3 and fills slots 10 and 11, the two slots just after R1's range.
        /// </summary>
        public void R1GV3(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р1ГВЗ")) {
                this.tag = SubstrType.R1gv3;
                Fields[10] = xmlReader.GetAttribute("Р1_10");
                Fields[11] = xmlReader.GetAttribute("Р1_11");
            }

            return;
        }

        /// <summary>
        /// Fills slots 25 to 31, the gap inside R2's range, and sets tag to R2Obrem. Р2_20н is
        /// converted as a date.
        /// </summary>
        public void R2obrem(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р2Обрем")) {
                this.tag = SubstrType.R2Obrem;
                Fields[25] = xmlReader.GetAttribute("Р2_14н");
                Fields[26] = xmlReader.GetAttribute("Р2_15н");
                Fields[27] = xmlReader.GetAttribute("Р2_16н");
                Fields[28] = xmlReader.GetAttribute("Р2_17н");
                Fields[29] = xmlReader.GetAttribute("Р2_18н");
                Fields[30] = xmlReader.GetAttribute("Р2_19н");
                Fields[31] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р2_20н"));
            }

            return;
        }

        /// <summary>
        /// Fills slots 105 to 113, the last data slots before the end markers at 114 to 117. It
        /// sets tag to R10; this class has no T form of this handler.
        /// </summary>
        public void R10(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р10")) {
                this.tag = SubstrType.R10;
                Fields[105] = xmlReader.GetAttribute("Р10_1");
                Fields[106] = xmlReader.GetAttribute("Р10_2");
                Fields[107] = xmlReader.GetAttribute("Р10_3");
                Fields[108] = xmlReader.GetAttribute("Р10_4");
                Fields[109] = xmlReader.GetAttribute("Р10_5");
                Fields[110] = xmlReader.GetAttribute("Р10_6");
                Fields[111] = xmlReader.GetAttribute("Р10_7");
                Fields[112] = xmlReader.GetAttribute("Р10_8");
                Fields[113] = xmlReader.GetAttribute("Р10_9");
            }
            return;
        }

        /// <summary>
        /// Writes only slot 62 and leaves tag unchanged. R5 and R5T both skip slot 62.
        /// </summary>
        public void Transh(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Транш")) {
                Fields[62] = xmlReader.GetAttribute("Р5_2");
            }

            return;
        }

        /// <summary>
        /// Writes only 21, 24 and 32 with R2's attribute mapping, and Р2_13н is still converted as
        /// a date. The other R2 slots keep what an earlier call left.
        /// </summary>
        public void R2T(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р2т")) {

                Fields[21] = xmlReader.GetAttribute("Р2_10");
                Fields[24] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р2_13н"));
                Fields[32] = xmlReader.GetAttribute("Р2_21");
            }

            return;
        }

        /// <summary>
        /// Same mapping as R3, except slot 34 (Р3_1) is not written, so it keeps any earlier value.
        /// </summary>
        public void R3T(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р3т")) {
                Fields[35] = xmlReader.GetAttribute("Р3_2");
                Fields[36] = xmlReader.GetAttribute("Р3_3");
                Fields[37] = xmlReader.GetAttribute("Р3_4");
                Fields[38] = xmlReader.GetAttribute("Р3_5");
                Fields[39] = xmlReader.GetAttribute("Р3_6");
                Fields[40] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р3_7"));
                Fields[41] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р3_8"));
                Fields[42] = xmlReader.GetAttribute("Р3_9");
                Fields[43] = xmlReader.GetAttribute("Р3_10");
                Fields[44] = xmlReader.GetAttribute("Р3_11");
                Fields[45] = xmlReader.GetAttribute("Р3_12");
                Fields[46] = xmlReader.GetAttribute("Р3_13н");
                Fields[47] = xmlReader.GetAttribute("Р3_14");
                Fields[51] = xmlReader.GetAttribute("Р3_17");
                Fields[52] = xmlReader.GetAttribute("Р3_18");
                Fields[53] = xmlReader.GetAttribute("Р3_19");
                Fields[54] = xmlReader.GetAttribute("Р3_20");
            }

            return;
        }

        /// <summary>
        /// Same slot mapping as R5, including the skipped slot 62, for element Р5т.
        /// </summary>
        public void R5T(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р5т")) {
                Fields[61] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р5_1"));
                Fields[63] = xmlReader.GetAttribute("Р5_3");
                Fields[64] = xmlReader.GetAttribute("Р5_4");
                Fields[65] = xmlReader.GetAttribute("Р5_5");
                Fields[66] = xmlReader.GetAttribute("Р5_6");
                Fields[67] = xmlReader.GetAttribute("Р5_7");
                Fields[68] = xmlReader.GetAttribute("Р5_8");
                Fields[69] = xmlReader.GetAttribute("Р5_9");
            }


            return;
        }

        /// <summary>
        /// Like R6 but without slot 80 (Р6_11). That slot keeps what R6 wrote, or its earlier
        /// value.
        /// </summary>
        public void R6T(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р6т")) {
                Fields[70] = xmlReader.GetAttribute("Р6_1");
                Fields[71] = xmlReader.GetAttribute("Р6_2");
                Fields[72] = xmlReader.GetAttribute("Р6_3");
                Fields[73] = xmlReader.GetAttribute("Р6_4");
                Fields[74] = xmlReader.GetAttribute("Р6_5");
                Fields[75] = xmlReader.GetAttribute("Р6_6");
                Fields[76] = xmlReader.GetAttribute("Р6_7");
                Fields[77] = xmlReader.GetAttribute("Р6_8");
                Fields[78] = xmlReader.GetAttribute("Р6_9");
                Fields[79] = xmlReader.GetAttribute("Р6_10");
                Fields[81] = xmlReader.GetAttribute("Р6_12");
                Fields[82] = xmlReader.GetAttribute("Р6_13");
                Fields[83] = xmlReader.GetAttribute("Р6_14");
            }


            return;
        }

        public void R7T(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р7т")) {
                Fields[84] = xmlReader.GetAttribute("Р7_1");
                Fields[85] = xmlReader.GetAttribute("Р7_2");
                Fields[86] = xmlReader.GetAttribute("Р7_3н");
            }


            return;
        }

        /// <summary>
        /// Same mapping as R9 for element Р9т, so Pogshn, PogshnT, IstSum and IstSumT can overwrite
        /// its slots the same way.
        /// </summary>
        public void R9T(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р9т")) {
                Fields[91] = xmlReader.GetAttribute("Р9_1");
                Fields[92] = xmlReader.GetAttribute("Р9_2");
                Fields[93] = xmlReader.GetAttribute("Р9_3");
                Fields[94] = xmlReader.GetAttribute("Р9_4");
                Fields[95] = xmlReader.GetAttribute("Р9_5");
                Fields[96] = xmlReader.GetAttribute("Р9_6");
                Fields[97] = xmlReader.GetAttribute("Р9_7");
                Fields[98] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р9_8"));
                Fields[99] = xmlReader.GetAttribute("Р9_9");
                Fields[103] = xmlReader.GetAttribute("Р9_13");
                Fields[104] = xmlReader.GetAttribute("Р9_14");
            }


            return;
        }

        /// <summary>
        /// Tests ДогПоУсл, the same name as Usl, not a T-suffixed one. Its effect on tag and slots
        /// 49 to 50 matches Usl exactly.
        /// </summary>
        public void UslT(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("ДогПоУсл")) {
                this.tag = SubstrType.Usl;
                Fields[49] = xmlReader.GetAttribute("Р3_16");
                Fields[50] = xmlReader.GetAttribute("Р3_16рг");
            }
        }

        /// <summary>
        /// Same slots and tag as R4obesp for element Р4ОбеспТ. Because the tag value is shared, tag
        /// does not show which form matched.
        /// </summary>
        public void R4obespT(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("Р4ОбеспТ")) {
                this.tag = SubstrType.R4obesp;
                Fields[55] = xmlReader.GetAttribute("Р4_1");
                Fields[56] = xmlReader.GetAttribute("Р4_2");
                Fields[57] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р4_3"));
                Fields[58] = xmlReader.GetAttribute("Р4_4");
                Fields[59] = xmlReader.GetAttribute("Р4_5н");
                Fields[60] = xmlReader.GetAttribute("Р4_6н");
            }


            return;
        }

        /// <summary>
        /// Mirrors NeA for element НеАТ: slot 48 and slots 70 to 74 and 76 to 78, with 75 left
        /// untouched.
        /// </summary>
        public void NeAT(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("НеАТ")) {
                this.tag = SubstrType.NeA;
                Fields[48] = xmlReader.GetAttribute("Р3_15");
                Fields[70] = xmlReader.GetAttribute("Р6_1");
                Fields[71] = xmlReader.GetAttribute("Р6_2");
                Fields[72] = xmlReader.GetAttribute("Р6_3");
                Fields[73] = xmlReader.GetAttribute("Р6_4");
                Fields[74] = xmlReader.GetAttribute("Р6_5");
                Fields[76] = xmlReader.GetAttribute("Р6_7");
                Fields[77] = xmlReader.GetAttribute("Р6_8");
                Fields[78] = xmlReader.GetAttribute("Р6_9");
            }
        }

        /// <summary>
        /// Mirrors Pogshn for element ПогшнТ: slots 98 to 99 and tag Pogshn.
        /// </summary>
        public void PogshnT(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("ПогшнТ")) {
                this.tag = SubstrType.Pogshn;
                Fields[98] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("Р9_8"));
                Fields[99] = xmlReader.GetAttribute("Р9_9");
            }

            return;
        }

        /// <summary>
        /// Mirrors IstDog for element ИстДогТ: slots 101 to 102 and tag Ist.
        /// </summary>
        public void IstDogT(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("ИстДогТ")) {
                this.tag = SubstrType.Ist;
                Fields[101] = xmlReader.GetAttribute("Р9_11");
                Fields[102] = xmlReader.GetAttribute("Р9_12");
            }

            return;
        }

        /// <summary>
        /// Mirrors IstSum for element ИстСумТ: the same five R9 slots and tag Ist.
        /// </summary>
        public void IstSumT(XmlReader xmlReader) {
            if (xmlReader.IsStartElement("ИстСумТ")) {
                this.tag = SubstrType.Ist;
                Fields[93] = xmlReader.GetAttribute("Р9_3");
                Fields[96] = xmlReader.GetAttribute("Р9_6");
                Fields[97] = xmlReader.GetAttribute("Р9_7");
                Fields[103] = xmlReader.GetAttribute("Р9_13");
                Fields[104] = xmlReader.GetAttribute("Р9_14");
            }

            return;
        }

        /// <summary>
        /// All four WriteEnd methods write the same slots, 114 to 117, so the last one called
        /// before the row is used decides them. This one gives С, then 1 in 115 for the plain form,
        /// 1 in 116 for a main row, and an empty 117.
        /// </summary>
        public void WriteEndStr() {
            Fields[114] = "С";
            Fields[115] = "1";
            Fields[116] = "1";
            Fields[117] = "";
        }

        /// <summary>
        /// Sub-row form of WriteEndStr: the marker becomes -, 116 becomes 0 and 117 becomes 1. Slot
        /// 115 stays 1.
        /// </summary>
        public void WriteEndSubStr() {
            Fields[114] = "-";
            Fields[115] = "1";
            Fields[116] = "0";
            Fields[117] = "1";
        }

        /// <summary>
        /// T form of WriteEndStr: the marker becomes Т and slot 115 becomes 2. Slots 116 and 117
        /// are as in WriteEndStr.
        /// </summary>
        public void WriteEndStrT() {
            Fields[114] = "Т";
            Fields[115] = "2";
            Fields[116] = "1";
            Fields[117] = "";
        }

        /// <summary>
        /// Combines both differences: marker ~, 2 in 115 as in the T form, and 0 in 116 and 1 in
        /// 117 as in the sub-row form.
        /// </summary>
        public void WriteEndSubStrT() {
            Fields[114] = "~";
            Fields[115] = "2";
            Fields[116] = "0";
            Fields[117] = "1";
        }
    }
}
