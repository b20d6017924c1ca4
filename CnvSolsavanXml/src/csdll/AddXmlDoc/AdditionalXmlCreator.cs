/*
 * Builds one XML document in memory under a root element, saves it as nameFile plus ".xml", then
 * re-reads the saved file to validate it against any loaded schemas and writes per-line errors to
 * a companion "_ErrValidation.txt" file. Schemas are found by exact file name anywhere under the
 * current directory. createRoot must run before insAddXmlDoc, which appends to DocumentElement,
 * and LoadXmlSchemas before WriteXmlDoc, or validation is skipped. A static list gathers one
 * message per file that failed validation across all instances, and showFileErrList reports them
 * together in a single message box.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml.Schema;

namespace csdll.AddXmlDoc
{
    class AdditionalXmlCreator
    {
        /// <summary>
        /// Shared by all instances and only appended to in this class, so showFileErrList reports
        /// every failed file since the list was created.
        /// </summary>
        static List<string> fileErrlisr = new List<string>();
        /// <summary>
        /// Each stored message already ends with "\r\n", so plain concatenation gives one line per
        /// file; no box is shown when nothing failed.
        /// </summary>
        public static void showFileErrList()
        {
            String errstr = "";
            if (fileErrlisr.Count > 0)
            {
                foreach (var item in fileErrlisr)
                {
                    errstr += item;
                }

                errstr += "Описание ошибок в файлах ErrValidation";
                MessageBox.Show(errstr);
            }
        }
        

        string nameFile;
        XmlSchemaSet schemas;
        XmlDocument xmlDoc;

        List<String> listXmlErrors;

        public AdditionalXmlCreator(string nameFile)
        {
            this.nameFile = nameFile;

            xmlDoc = new XmlDocument();
            schemas = new XmlSchemaSet();
        }

        public void LoadXmlSchemas(string schemaName)
        {

            try
            {
                DirectoryInfo di = new DirectoryInfo(@Environment.CurrentDirectory);
                
                // SearchFile looks in the current directory first and then recurses depth-first
                // into subdirectories, returning the first file whose name matches exactly.
                schemas.Add(null, SearchFile(schemaName, di));

            }
            catch (Exception)
            {
                throw;
            }
        }

        public void createRoot(String sRootName, String xmlns)
        {
            // The root name is inserted into the markup as is; the windows-1251 declaration is
            // what XmlDocument.Save uses as the file encoding.
            xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"windows-1251\"?><" + sRootName + "></" + sRootName + ">");
            xmlDoc.DocumentElement.SetAttribute("xmlns", xmlns);
        }

        public XmlDocument GetXmlDoc()
        {
            return xmlDoc;
        }

        public String GetNameFile()
        {
            return nameFile;
        }

        public XmlElement CreatXmlElement(String nameElement)
        {
            return xmlDoc.CreateElement(nameElement);

        }

        public XmlElement GetXmlElement(String nameElement)
        {
            // Returns the first element with that tag anywhere in the document, or null when there
            // is none, since the node list indexer yields null past its end.
            return (XmlElement)xmlDoc.GetElementsByTagName(nameElement)[0];
        }

        public void insAddXmlDoc(XmlElement insElement)
        {
            // Requires createRoot first; unlike the two-argument overload this one does not
            // import, so the element must already belong to xmlDoc, for example from
            // CreatXmlElement.
            xmlDoc.DocumentElement.AppendChild(insElement);
        }
        public void insAddXmlDoc(XmlElement parElement, XmlElement insElement)
        {
            // AppendChild rejects a node owned by another XmlDocument, so a foreign element is
            // deep-copied into xmlDoc first; an element already owned is appended itself.
            XmlNode node = insElement.OwnerDocument == xmlDoc ? insElement : xmlDoc.ImportNode(insElement, true);
            parElement.AppendChild(node);
        }

        /// <summary>
        /// Order matters: validation reads the file just saved, and SaveFileErrors then writes and
        /// clears the errors that validation collected.
        /// </summary>
        public void WriteXmlDoc()
        {
            Console.WriteLine("Сохранение файла: " + nameFile + ".xml");
            xmlDoc.Save(nameFile + ".xml");
            ValidationXML(nameFile + ".xml");
            SaveFileErrors(nameFile + "_ErrValidation.txt");
        }

        private String SearchFile(String fileName, DirectoryInfo dir)
        {
            foreach (var fi in dir.GetFiles())
            {
                if (fi.Name == fileName)
                {
                    return fi.FullName;
                }
            }

            foreach (var di in dir.GetDirectories())
            {
                if (SearchFile(fileName, di) != null)
                {
                    return SearchFile(fileName, di);
                }
            }

            // Null means no file of that name exists in the directory tree.
            return null;
        }

        //----Проверка файла КЛИКО-XML по схеме----
        private void ValidationXML(String nameXmlFile)
        {
            // With no schema loaded, validation is skipped; on a fresh instance listXmlErrors then
            // stays null and SaveFileErrors writes nothing.
            if (schemas.Count > 0)
            {
                listXmlErrors = new List<String>();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.Schemas.Add(schemas);
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);

                // Reading to the end is enough: with a handler attached, schema errors are
                // reported to ValidationCallBack instead of being thrown.
                using (XmlReader vreader = XmlReader.Create(nameXmlFile, settings))
                {
                    while (vreader.Read()) ;
                }
                if (listXmlErrors.Count > 0)
                {
                    Console.WriteLine("В файле " + nameXmlFile + " были обнаружены ошибки по XML схеме.");

                    fileErrlisr.Add("В файле " + nameXmlFile + " были обнаружены ошибки по XML схеме. \r\n");
                }
            }

        }
        private void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            // Each entry pairs the line number in the saved file with the validator's message.
            listXmlErrors.Add(args.Exception.LineNumber + " - " + args.Message);
        }
        /// <summary>
        /// Overwrites the file in code page 1251 with a header naming the base file, then clears
        /// the list so a second call writes nothing.
        /// </summary>
        public void SaveFileErrors(string nameFile)
        {
            if (listXmlErrors != null && listXmlErrors.Count > 0)
            {
                using (StreamWriter sw = new StreamWriter(nameFile, false, Encoding.GetEncoding(1251)))
                {
                    sw.WriteLine("Проверка по схеме файла {0}", this.nameFile);
                    foreach (string s in listXmlErrors)
                    {
                        sw.WriteLine(s);
                    }
                }
                listXmlErrors.Clear();
            }
        }
    }
}
