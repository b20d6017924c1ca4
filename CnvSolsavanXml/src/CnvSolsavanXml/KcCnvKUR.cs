using System.Xml;
using System.Windows.Forms;




namespace CnvSolsavanXml
{
    /// <summary>
    /// конвертор КУР
    /// </summary>
    partial class KcCnvKUR : KcConverter
    {
        #region Доставка КУР

        /// <summary>
        /// Xml элемент Root.Файл.Документ
        /// </summary>
        private XmlElement dat;
        /// <summary>
        /// Xml элемент Root.Файл.Документ22
        /// </summary>
        private XmlElement dat22;
        /// <summary>
        /// Xml элемент Root.Файл.Документ.ВелМП
        /// </summary>
        private XmlElement r1_7;

        /// <summary>
        /// Xml элемент Root.Файл.Предписание
        /// </summary>
        private XmlElement r23;

        /// <summary>
        /// Xml элемент Root.Файл.Документ.Признаки
        /// </summary>
        private XmlElement r1_71;

        /// <summary>
        /// Xml элемент Root.Файл.Документ.НомерСтрок
        /// </summary>
        private XmlElement r1_72;

        /// <summary>
        /// Xml элемент Root.Файл.Документ.Сведения
        /// </summary>
        private XmlElement r1_73;

        /// <summary>
        /// Xml элемент Root.Файл.Документ.Содержание
        /// </summary>
        private XmlElement r1_74;

        /// <summary>
        /// Xml элемент Root.Файл.Документ.Заголовок
        /// </summary>
        private XmlElement r1_88;

        /// <summary>
        /// Число документов
        /// </summary>
        private int kol_doc;

        /// <summary>
        /// Число документов "простое предписание"
        /// </summary>
        private int kol_doc3;

        /// <summary>
        /// Счетчик вторых документов
        /// </summary>
        private int k_d;

        /// <summary>
        /// Число остальных документов
        /// </summary>
        private int kol_doc2;

        /// <summary>
        /// Признак заполнения поля "Наименование предписания, доказательства" в документах «Простое предписание»
        /// </summary>
        private int pr_poaysn;

        /// <summary>
        /// Признак заполнения комментария
        /// </summary>
        private int pr_komment;

        /// <summary>
        /// Признак заполнения параметра Содержание модели КУР
        /// </summary>
        private int pr_1_74;

        /// <summary>
        /// Код непредставления
        /// </summary>
        private int kod_nepred;
        #endregion

        /// <summary>
        /// Like the other int fields of KcCnvKUR, npp and npp_1 start at zero when an instance is
        /// created, so code that reads them before any assignment sees zero.
        /// </summary>
        private int npp;
        private int npp_1;
    }
}
