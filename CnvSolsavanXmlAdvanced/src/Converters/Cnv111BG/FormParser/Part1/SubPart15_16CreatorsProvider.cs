/*
 * Lists, in a fixed order, the creators for Part 1 explanation elements whose paths all contain
 * Подразд1.15_1.16ИнЗнРиск. Each entry pairs an element name, a child name, a number, a path
 * string and an explanation, and seven of the eight entries also carry sub-parts. Provide builds
 * the list afresh on every call, using the two services stored by the base class. A caller that
 * walks the list meets the entries in the order they are written.
 */
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part1;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part1
{
    /// <summary>
    /// Holds the same eight element and child combinations as SubPart1_17CreatorsProvider, but with
    /// its own numbers and path prefix. Its explanations come from named members of
    /// SpecialQuestionNumberPart1_15_16 rather than from a keyed lookup, and every creator gets 2
    /// as its last argument where the other provider gives 0.
    /// </summary>
    internal sealed class SubPart15_16CreatorsProvider : SubPartCreatorsProvider
    {
        /// <summary>
        /// Only forwards both services to the base constructor, which stores them in the bGService
        /// and commonService fields that Provide hands to each creator.
        /// </summary>
        internal SubPart15_16CreatorsProvider(BGService BGService, CommonService commonService)
            : base(BGService, commonService)
        {
        }

        /// <summary>
        /// Numbers rise strictly in list order, and each sub-part's number falls between its
        /// parent's and the next entry's. For example, ПоясОцЭфф is 13, its Подр is 17, and
        /// ПоясФормПредОтч follows at 20, so a new entry must fit this sequence. Each path is the
        /// shared prefix, then the element name, NВопроса and the child name. A sub-part's path is
        /// its parent's path with the sub-part name appended.
        /// </summary>
        internal override List<BaseCreator> Provide()
        {
            // ПоясКоррМер alone uses ChildСreator and has no sub-part list; every other entry uses
            // SubChildCreator. ПоясСтрПодр appears three times, with ПодрПрин, ПодрУпр and
            // ПодрКонтр, each having a Функц sub-part and all sharing explainStrPodr. ПоясОргУпр
            // is the only entry with two sub-parts, Функц at 54 and Полож at 56. A new list is
            // returned on each call, so a caller that changes it does not affect later calls.
            return new List<BaseCreator>
            {
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData( "ПоясОцЭфф",
                        "ОцЭфф",
                        13,
                        "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясОцЭффNВопросаОцЭфф",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Подр",
                                17,
                                "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясОцЭффNВопросаОцЭффПодр")
                        },
                         SpecialQuestionNumberPart1_15_16.explainOcEff),
                    2),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясФормПредОтч",
                        "ДатаФорм",
                        20,
                        "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясФормПредОтчNВопросаДатаФорм",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("ОргУпр",
                                23,
                                "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясФормПредОтчNВопросаДатаФормОргУпр")
                        },
                         SpecialQuestionNumberPart1_15_16.explainFormPredOtch),
                    2),
                new ChildСreator(bGService, commonService,
                    new Part1ElementData("ПоясКоррМер",
                        "КоррМер",
                        26,
                        "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясКоррМерNВопросаКоррМер",
                         SpecialQuestionNumberPart1_15_16.explainKorrMer),
                    2),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясДатаДок",
                        "Дата",
                        30,
                        "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясДатаДокNВопросаДата",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("ОргУпр",
                                33,
                                "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясДатаДокNВопросаДатаОргУпр")
                        },
                         SpecialQuestionNumberPart1_15_16.explainDataDok),
                    2),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясСтрПодр",
                        "ПодрПрин",
                        36,
                        "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясСтрПодрNВопросаПодрПрин",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Функц",
                                39,
                                "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясСтрПодрNВопросаПодрПринФункц")
                        },
                         SpecialQuestionNumberPart1_15_16.explainStrPodr),
                    2),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясСтрПодр",
                        "ПодрУпр",
                        41,
                        "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясСтрПодрNВопросаПодрУпр",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Функц",
                                44,
                                "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясСтрПодрNВопросаПодрУпрФункц")
                        },
                         SpecialQuestionNumberPart1_15_16.explainStrPodr),
                    2),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясСтрПодр",
                        "ПодрКонтр",
                        46,
                        "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясСтрПодрNВопросаПодрКонтр",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Функц",
                                49,
                                "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясСтрПодрNВопросаПодрКонтрФункц")
                        },
                         SpecialQuestionNumberPart1_15_16.explainStrPodr),
                    2),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясОргУпр",
                        "ОргУпр",
                        51,
                        "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясОргУпрNВопросаОргУпр",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Функц",
                                54,
                                "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясОргУпрNВопросаОргУпрФункц"),
                            new SubChildPart1("Полож",
                                56,
                                "ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискПоясОргУпрNВопросаОргУпрПолож")
                        },
                         SpecialQuestionNumberPart1_15_16.explainOrgUpr),
                    2)
            };
        }
    }
}
