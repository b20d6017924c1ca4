/*
 * Dispatches the Раздел2 string-data forms of sections 2.6 to 2.9 to StringDataCreator instances
 * keyed by form name. Each creator holds its sub-part name, the row columns that become
 * attributes, and the first amount column.
 */
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class R2_BG_StringData : FormParserBase
    {
        /// <summary>
        /// Filled once in the constructor. Every creator builds its own PlanDate, which reads
        /// ОтчДата from the output document when it is constructed. That document's root must
        /// therefore carry ОтчДата before this parser is created.
        /// </summary>
        private Dictionary<string, StringDataCreator> formParsers;

        internal R2_BG_StringData(CommonService commonService) : base(commonService)
        {
            InitFormParsesForStringDataForms();
        }

        private void InitFormParsesForStringDataForms()
        {
            R2_BG_StringData current = this;
            // Layouts repeat within each section. The first two forms take columns 0 and 7, with
            // amounts from column 1. The middle forms take columns 0, 2 (and 3) and 10, with
            // amounts from column 4. The last form takes seven attribute columns, with amounts
            // from column 7.
            current.formParsers = new Dictionary<string, StringDataCreator>
            {
                {"R2_BG_61", new StringDataCreator("2.6.1", new[] {0, 7}, CommonService)},
                {"R2_BG_62", new StringDataCreator("2.6.2", new[] {0, 7}, CommonService)},
                {"R2_BG_63", new StringDataCreator("2.6.3", new[] {0, 2, 10}, CommonService, 4)},
                {"R2_BG_64", new StringDataCreator("2.6.4", new[] {0, 2, 3, 10}, CommonService, 4)},
                {"R2_BG_65", new StringDataCreator("2.6.5", new[] {0, 3, 2, 5, 6, 13, 14}, CommonService, 7)},
                
                {"R2_BG_71", new StringDataCreator("2.7.1", new[] {0, 7}, CommonService)},
                {"R2_BG_72", new StringDataCreator("2.7.2", new[] {0, 7}, CommonService)},
                {"R2_BG_73", new StringDataCreator("2.7.3", new[] {0, 2, 10}, CommonService, 4)},
                {"R2_BG_74", new StringDataCreator("2.7.4", new[] {0, 2, 10}, CommonService, 4)},
                {"R2_BG_75", new StringDataCreator("2.7.5", new[] {0, 2, 3, 10}, CommonService, 4)},
                {"R2_BG_76", new StringDataCreator("2.7.6", new[] {0, 3, 2, 5, 6, 13, 14}, CommonService, 7)},

                {"R2_BG_81", new StringDataCreator("2.8.1", new[] {0, 7}, CommonService)},
                {"R2_BG_82", new StringDataCreator("2.8.2", new[] {0, 7}, CommonService)},
                {"R2_BG_83", new StringDataCreator("2.8.3", new[] {0, 2, 10}, CommonService, 4)},
                {"R2_BG_84", new StringDataCreator("2.8.4", new[] {0, 2, 3, 10}, CommonService, 4)},
                {"R2_BG_85", new StringDataCreator("2.8.5", new[] {0, 3, 2, 5, 6, 13, 14}, CommonService, 7)},

                {"R2_BG_91", new StringDataCreator("2.9.1", new[] {0, 7}, CommonService)},
                {"R2_BG_92", new StringDataCreator("2.9.2", new[] {0, 7}, CommonService)},
                {"R2_BG_93", new StringDataCreator("2.9.3", new[] {0, 2, 10}, CommonService, 4)},
                {"R2_BG_94", new StringDataCreator("2.9.4", new[] {0, 2, 10}, CommonService, 4)},
                {"R2_BG_95", new StringDataCreator("2.9.5", new[] {0, 2, 3, 10}, CommonService, 4)},
                {"R2_BG_96", new StringDataCreator("2.9.6", new[] {0, 3, 2, 5, 6, 13, 14}, CommonService, 7)},
            };
        }

        internal override void ProcessForm(string formName)
        {
            // A form name with no entry throws KeyNotFoundException.
            formParsers[formName].ProcessForm();
        }
    }
}
