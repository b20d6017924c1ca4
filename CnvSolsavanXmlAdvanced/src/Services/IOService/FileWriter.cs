/*
 * Writes output lines to a new Windows-1251 file with CRLF line endings, overwriting any existing
 * file. Each line first passes through the inherited EncodingWin2Dos. Failures in opening, writing
 * or closing are wrapped in WriterSolsavanException.
 */
using System;
using System.IO;
using System.Text;
using CnvSolsavanXmlAdvanced.Exceptions;

namespace CnvSolsavanXmlAdvanced.Services.IOService
{
    internal sealed class FileWriter : Writer
    {
        private readonly StreamWriter streamKlicoWriter;    // создаем поток для записи в файл Solsavan

        internal FileWriter(string outputKlicoFileName)
        {
            try
            {
                streamKlicoWriter = new StreamWriter(outputKlicoFileName, false, Encoding.GetEncoding(1251)) { NewLine = "\r\n" };
            }
            catch(Exception e)
            {
                throw new WriterSolsavanException("Не удалось создать клико файл для записи", e);
            }
        }

        // Закрывает потом записи
        internal void CloseWriteStream()
        {
            try
            {
                // The stream must be closed so that buffered lines reach the file.
                streamKlicoWriter.Close();
            }
            catch(Exception e)
            {
                throw new WriterSolsavanException("Не удалось закрыть клико файл для записи", e);
            }
        }

        // переписываем из строку в файл
        internal override void WriteLine(string line)
        {
            try
            {
                streamKlicoWriter.WriteLine(EncodingWin2Dos(line));
            }
            catch (Exception e)
            {
                throw new WriterSolsavanException("Не удалось записать данные в клико файл", e);
            }
        }
    }
}
