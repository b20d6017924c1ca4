/*
 * Keeps a report code and its form name; GetFormNameInSolsavan returns the fixed name "F102D" only
 * for the period "нерегулярная" combined with repType "Сводный по КО (по требованию ТУ)".
 */
namespace csdll.FormsDataTemplate
{
    class ReportInfo
    {
        public string ReportCode;

        private string _formNameInSolsavan;
        public ReportInfo(string reportCode, string formNameInSolsavan)
        {
            ReportCode = reportCode;
            _formNameInSolsavan = formNameInSolsavan;
        }

        public string GetFormNameInSolsavan(string repType, string period)
        {
            // Every other combination of period and repType, including the reorganisation type,
            // falls back to the form name given at construction.
            if (period == "нерегулярная")
            {
                if (repType == "Сводный по КО (по требованию ТУ)")
                {
                    return "F102D";
                }
                else if (repType == "Сводный по реорганизуемой КО")
                {
                    return _formNameInSolsavan;
                }
                else
                {
                    return _formNameInSolsavan;
                }
            }
            else
            {
                return _formNameInSolsavan;
            }
        }

    }
}
