/*
 * Holds one controller record parsed from a split row and writes it as a Контролер element. The
 * constructor maps fixed field positions to properties and groups the name, passport and birth
 * fields into Fio, Passport and DateBirthFL objects. ToXml writes the attributes first and then
 * those three objects as nested content.
 */
using System;
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class Controller
    {
        public int ControllerId { get; set; }
        public string TypeComptroller { get; set; }
        public string NameULComptroller { get; set; }
        public string OGRNUL_K { get; set; }
        public string OGRNIP_K { get; set; }
        public string AdressK { get; set; }
        public string CountryK { get; set; }
        public string AdressEIOK { get; set; }
        public string CountryEIOK { get; set; }
        public Fio Fio { get; set; }
        public Passport Passport { get; set; }
        public DateBirthFL DateBirth { get; set; }

        public Controller(string[] s)
        {
            try
            {
                int i;
                // ControllerId stays 0 when field 2 is not an integer; parsing here uses the
                // current culture.
                if (int.TryParse(s[1], out i))
                {
                    ControllerId = i;
                }
                TypeComptroller = s[3];//ВидКонтролера
                NameULComptroller = s[2];//НаимЮЛКонтролера 
                // Field 5 is routed by its length: 13 characters go to OGRNUL_K, 15 go to
                // OGRNIP_K, and any other length fills neither.
                if (!string.IsNullOrEmpty(s[4]))
                {
                    if (s[4].Length == 13)
                    {
                        OGRNUL_K = s[4]; //ОГРНЮЛ_К 
                    }
                    if (s[4].Length == 15)
                    {
                        OGRNIP_K = s[4];// ОГРНИП
                    }
                }
                AdressK = s[5];//АдресК
                CountryK = s[13];//страна к
                AdressEIOK = s[14];//адреес фл к
                CountryEIOK = s[15];// страна фл к

                Fio = new Fio//фамилия
                {
                    Surname = s[6],//ФамилияЕИОК
                    Name = s[7],//ИмяЕИОК 
                    Patronymic = s[8],//ОтчествоЕИОК 
                };

                Passport = new Passport//персональные данные к
                {
                    Series = s[9],//СерияНомерПаспорта
                    Number = s[10],
                    Vydan = s[11],//ВыдачаПаспорта
                    DateVyd = s[12],//ДатаВыдачиЕИОК
                };

                DateBirth = new DateBirthFL//другое к
                {
                    DateBirth = s[16],//ДатаРожденияЕИОК
                    CountryBirth = s[17],//СтранаРожденияЕИОК 
                    Subject = s[18],//СубъектРФЕИОК
                    District = s[19],//РайонЕИОК
                    TypeNP = s[20],//ВидНПЕИОК 
                    NasPunct = s[21]//НПЕИОК 
                };
            }
            catch (IndexOutOfRangeException e)
            {
                // A short record stops the constructor at the first missing index. Fewer than 16
                // fields leaves Fio or Passport null, which raises a FormatException. A record
                // with 16 to 21 fields ends without error but leaves DateBirth null.
                if (Fio == null || Passport == null)
                    throw new FormatException("Недостаточно полей в записи контролера", e);
            }
        }

        public void ToXml(XmlWriter xmlWriter)
        {
            // The attributes are written before Fio, Passport and DateBirth, because an XmlWriter
            // accepts attributes on an element only until its child content starts.
            xmlWriter.WriteStartElement("Контролер");
            //ВидКонтролера		Вид контролера	901
            xmlWriter.WriteAttributeString("ТипКонтролера", TypeComptroller);
            //НаимЮЛКонтролера		19	
            xmlWriter.WriteOptAttr("НаимЮЛКонтролера", NameULComptroller);
            //ОГРНЮЛ_К		ОГРН юр.лица контролера	5	
            xmlWriter.WriteOptAttr("ОГРНЮЛ_К", OGRNUL_K);
            //ОГРНИП_К		ОГРН ИП контролера	6	
            xmlWriter.WriteOptAttr("ОГРНИП_К", OGRNIP_K);
            //АдресК		Адрес место жительства (регистрации) юр.лица контролера	494	
            xmlWriter.WriteOptAttr("АдресК", AdressK);
            //СтранаК		Страна места регистрации контролера	358
            xmlWriter.WriteAttributeString("СтранаК", CountryK);
            //АдресЕИОК		Адрес физ. лица контролера	494	
            xmlWriter.WriteOptAttr("АдресЕИОК", AdressEIOK);
            //СтранаЕИОК		Страна места проживания физ.лица контролера	358	
            xmlWriter.WriteOptAttr("СтранаЕИОК", CountryEIOK);
            //Ctr_FIO
            Fio.ToXml(xmlWriter);
            //Ctr_PersInfo
            Passport.ToXml(xmlWriter);
            //Ctr_DopFL
            DateBirth.ToXml(xmlWriter);

            xmlWriter.WriteEndElement();
        }
    }
}
