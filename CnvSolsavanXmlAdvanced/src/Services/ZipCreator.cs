/*
 * Packs the Documents folder beside a generated XML file into a zip archive next to that XML.
 * Create does nothing when the folder is absent. Otherwise it copies the XML into the folder as
 * OES.xml, removes any old archive of the same name, and calls CreateArchive, which adds the
 * folder's top-level files except the excluded names. The shortFileName field carries each file's
 * name from CreateArchive into GetNewFileNameForZip, so these must run in that order for every
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace CnvSolsavanXmlAdvanced.Services
{
    namespace ZipService
    {
        sealed class ZipCreator
        {
            private string docDir;
            private string reportDir;
            private string shortFileName;

            internal void Create(string xmlOutPutFileName, string inputSolsavanFileName)
            {
                docDir = Path.Combine(Path.GetDirectoryName(xmlOutPutFileName), "Documents");
                reportDir = Path.GetDirectoryName(xmlOutPutFileName);
                if (Directory.Exists(docDir))
                {
                    // The archive takes the XML file's name, so out.xml gives out.zip, and it is
                    // written to the XML's own folder.
                    string zipFileName = Path.GetFileNameWithoutExtension(xmlOutPutFileName) + ".zip";
                    string xmlFileName = "OES.xml";
                    // Any failure below, including the already wrapped delete failure, is wrapped
                    // again with the archive error text, and the original is kept as the inner
                    // exception.
                    try
                    {
                        //Копирование xml файла в папку с документами
                        File.Copy(xmlOutPutFileName, Path.Combine(docDir, xmlFileName),true);

                        //Создание списка файлов, не включаемых в архив
                        List<string> standardFiles = new List<string>
                        {
                            "Заголовок.xml".ToUpper(),
                            Path.GetFileName(inputSolsavanFileName).ToUpper(),
                            zipFileName.ToUpper()
                        };

                        //Проверяем есть ли имеющийся архив и удаляем его
                        string fullFileName = Path.Combine(reportDir, zipFileName);
                        if (File.Exists(fullFileName))
                        {
                            try
                            {
                                FileDelete(fullFileName);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Не удалось очистить имеющийся файл архива:\r\n" + Path.Combine(reportDir, zipFileName) + "\r\n" + ex.Message, ex);
                            }
                        }

                        //Создание архива 
                        CreateArchive(fullFileName, standardFiles);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Не удалось создать файл архива\r\n" + ex.Message, ex);
                    }
                }
            }

            private void FileDelete(string fullFilePath)
            {
                // Deletes permanently rather than to the recycle bin, showing only error dialogs.
                FileSystem.DeleteFile(fullFilePath, UIOption.OnlyErrorDialogs,RecycleOption.DeletePermanently, UICancelOption.DoNothing);
            }

            private void CreateArchive(string zipFileName, List<string> standardFiles)
            {
                //zipFileName - полный путь до архива
                //standardFiles - набор имен файлов, не включаемых в архив
                using (var zip = ZipStorer.Create(zipFileName, ""))
                {
                    zip.EncodeUTF8 = true;
                    foreach (string fileName in Directory.GetFiles(docDir))
                    {
                        shortFileName = Path.GetFileName(fileName);
                        // Both sides are upper-cased, so exclusions match regardless of case.
                        // OES.xml is not on the list and is therefore archived.
                        if (!standardFiles.Contains(shortFileName.ToUpper()))
                        {
                            zip.AddFile(ZipStorer.Compression.Deflate, Path.Combine(docDir, fileName),
                                        GetNewFileNameForZip(), null);
                        }
                    }
                }
            }

            private string GetNewFileNameForZip()
            {
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\d+-(.*)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Removes the first run of digits and the hyphen after it, so "12-act.pdf" becomes
                // "act.pdf". The pattern is not anchored, so "ab3-c.pdf" becomes "abc.pdf". Names
                // without such a run stay unchanged.
                shortFileName = regex.Replace(shortFileName, "$1");
                return shortFileName;
            }
        }
    }
}
