/*
 * Lists, in a fixed order, the sixteen creators for Part 1 explanation elements whose paths have
 * the element name directly after Подразд. Each entry pairs an element name, a child name, a
 * number, a path and an explanation, found in SpecialQuestionNumberPart1.specialQuestions1_17 by
 * the element name. Eleven entries also carry sub-parts and are built with SubChildCreator; the
 * other five use ChildСreator. Provide returns a new list on every call, built from the services
 * the base class stores, and callers meet the entries in the order they are written.
 */
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part1;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part1
{
    /// <summary>
    /// All eight entries of SubPart15_16CreatorsProvider reappear here with the same element, child
    /// and sub-part names. They differ in their numbers, in paths that lack 1.15_1.16ИнЗнРиск after
    /// Подразд, in explanations found by key rather than by named member, and in a last creator
    /// argument of 0 instead of 2. Eight entries exist only here: ПояснРук, ПояснСцен,
    /// ПоясМетСтрат, ПоясПланФин, ПоясДостСигнЗнач, ПоясДатаПериод, ПоясСтрКом and ПоясНарПрев.
    /// </summary>
    internal sealed class SubPart1_17CreatorsProvider : SubPartCreatorsProvider
    {
        /// <summary>
        /// Only forwards both services to the base constructor. The bGService and commonService
        /// fields it fills are passed unchanged to each of the sixteen creators built in Provide,
        /// so every creator receives the same two values. The parameter named BGService is the one
        /// stored in the field bGService.
        /// </summary>
        internal SubPart1_17CreatorsProvider(BGService BGService, CommonService commonService)
            : base(BGService, commonService)
        {
        }

        /// <summary>
        /// Numbers rise strictly through the list, sub-parts included: 13, 21, 24 with its Подр at
        /// 28, then 31, and so on up to ПоясНарПрев at 99. Each sub-part's number falls between its
        /// parent's and the next entry's; for example, ПоясСтрКом at 80 has Функц 83, СостКомит 85
        /// and ПериодЗасед 90 before ПоясОргУпр at 92. Each path is
        /// ФVPODKBGДанныеVPODKBGРаздел1Подразд, then the element name, NВопроса and the child name.
        /// A sub-part's path is its parent's path with the sub-part's own name appended.
        /// </summary>
        internal override List<BaseCreator> Provide()
        {
            // Each explanation lookup uses the same string as the entry's element name, so a new
            // entry needs a matching key in specialQuestions1_17, and the lookups run every time
            // Provide is called. ПоясСтрПодр appears three times, for ПодрПрин, ПодрУпр and
            // ПодрКонтр; each has a Функц sub-part and all read the same ПоясСтрПодр explanation.
            // ПоясСтрКом has three sub-parts and ПоясОргУпр has two, while the rest have at most
            // one. The five ChildСreator entries, ПояснРук, ПояснСцен, ПоясКоррМер, ПоясПланФин
            // and ПоясНарПрев, carry no sub-part list.
            return new List<BaseCreator>
            {
                new ChildСreator(bGService, commonService,
                    new Part1ElementData( "ПояснРук",
                        "Руководитель",
                        13,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПояснРукNВопросаРуководитель",
                        SpecialQuestionNumberPart1.specialQuestions1_17 ["ПояснРук"]),
                    0),
                new ChildСreator(bGService, commonService,
                    new Part1ElementData( "ПояснСцен",
                        "Сцен",
                        21,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПояснСценNВопросаСцен",
                        SpecialQuestionNumberPart1.specialQuestions1_17 ["ПояснСцен"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData( "ПоясОцЭфф",
                        "ОцЭфф",
                        24,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясОцЭффNВопросаОцЭфф",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Подр",
                                28,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясОцЭффNВопросаОцЭффПодр")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17["ПоясОцЭфф"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясМетСтрат",
                        "ДатаУтв",
                        31,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясМетСтратNВопросаДатаУтв",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("ОргУпр",
                                34,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясМетСтратNВопросаДатаУтвОргУпр")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17["ПоясМетСтрат"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясФормПредОтч",
                        "ДатаФорм",
                        37,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясФормПредОтчNВопросаДатаФорм",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("ОргУпр",
                                40,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясФормПредОтчNВопросаДатаФормОргУпр")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17["ПоясФормПредОтч"]),
                    0),
                new ChildСreator(bGService, commonService,
                    new Part1ElementData("ПоясКоррМер",
                        "КоррМер",
                        43,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясКоррМерNВопросаКоррМер",
                        SpecialQuestionNumberPart1.specialQuestions1_17 ["ПоясКоррМер"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясДатаДок",
                        "Дата",
                        47,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясДатаДокNВопросаДата",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("ОргУпр",
                                50,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясДатаДокNВопросаДатаОргУпр")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17 ["ПоясДатаДок"]),
                    0),
                new ChildСreator(bGService, commonService,
                    new Part1ElementData("ПоясПланФин",
                        "План",
                        53,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясПланФинNВопросаПлан",
                        SpecialQuestionNumberPart1.specialQuestions1_17 ["ПоясПланФин"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясДостСигнЗнач",
                        "ПорДейств",
                        55,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясДостСигнЗначNВопросаПорДейств",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("ТипНесобл",
                                59,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясДостСигнЗначNВопросаПорДействТипНесобл")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17 ["ПоясДостСигнЗнач"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясДатаПериод",
                        "ДатаПериод",
                        60,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясДатаПериодNВопросаДатаПериод",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Периодичность",
                                63,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясДатаПериодNВопросаДатаПериодПериодичность")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17 ["ПоясДатаПериод"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясСтрПодр",
                        "ПодрПрин",
                        65,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясСтрПодрNВопросаПодрПрин",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Функц",
                                68,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясСтрПодрNВопросаПодрПринФункц")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17["ПоясСтрПодр"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясСтрПодр",
                        "ПодрУпр",
                        70,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясСтрПодрNВопросаПодрУпр",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Функц",
                                73,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясСтрПодрNВопросаПодрУпрФункц")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17["ПоясСтрПодр"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясСтрПодр",
                        "ПодрКонтр",
                        75,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясСтрПодрNВопросаПодрКонтр",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Функц",
                                78,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясСтрПодрNВопросаПодрКонтрФункц")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17["ПоясСтрПодр"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясСтрКом",
                        "Комит",
                        80,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясСтрКомNВопросаКомит",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Функц",
                                83,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясСтрКомNВопросаКомитФункц"),
                            new SubChildPart1("СостКомит",
                                85,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясСтрКомNВопросаКомитСостКомит"),
                            new SubChildPart1("ПериодЗасед",
                                90,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясСтрКомNВопросаКомитПериодЗасед")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17["ПоясСтрКом"]),
                    0),
                new SubChildCreator(bGService, commonService,
                    new Part1ElementData("ПоясОргУпр",
                        "ОргУпр",
                        92,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясОргУпрNВопросаОргУпр",
                        new List<SubChildPart1>
                        {
                            new SubChildPart1("Функц",
                                95,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясОргУпрNВопросаОргУпрФункц"),
                            new SubChildPart1("Полож",
                                97,
                                "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясОргУпрNВопросаОргУпрПолож")
                        },
                        SpecialQuestionNumberPart1.specialQuestions1_17["ПоясОргУпр"]),
                    0),
                new ChildСreator(bGService, commonService,
                    new Part1ElementData("ПоясНарПрев",
                        "НарПрев",
                        99,
                        "ФVPODKBGДанныеVPODKBGРаздел1ПодраздПоясНарПревNВопросаНарПрев",
                        SpecialQuestionNumberPart1.specialQuestions1_17 ["ПоясНарПрев"]),
                    0)
            };
        }
    }
}
