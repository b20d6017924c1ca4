/*
 * Reads a file backwards, line by line, to fetch the data line that closes the SOD form near the
 * end of the file. InitKlicoReader must run first: it opens the file and puts both the stream and
 * lastCarriagePosition at the end. Each backward read scans toward the start for a carriage
 * return, takes the bytes up to the previous boundary, decodes them as code page 866 and trims
 * CR/LF.
 */
using System;
using System.IO;
using System.Text;
using CnvSolsavanXmlAdvanced.Exceptions;

namespace CnvSolsavanXmlAdvanced.Services.IOService
{
    internal sealed class BackReader : IBackReader
    {
        private readonly string inputKlicoFileName;
        /// <summary>
        /// Offset where the most recently read line starts; bytes from here to the end are already
        /// consumed.
        /// </summary>
        private long lastCarriagePosition;
        private FileStream streamBackKlicoReader;

        public BackReader(string inputKlicoFileName)
        {
            this.inputKlicoFileName = inputKlicoFileName;
        }

        public void InitKlicoReader()
        {
            try
            {
                streamBackKlicoReader = new FileStream(inputKlicoFileName, FileMode.Open);
                streamBackKlicoReader.Seek(0, SeekOrigin.End);
            }
            catch(Exception e)
            {
                throw new BackSolsavanReaderException("Не удалось открыть файл для обратного чтения", e);
            }
            //инициализируем переменную последнего положения каретки в конце файла
            lastCarriagePosition = streamBackKlicoReader.Length;
        }


        // Получаем данные для парсинга поструктурно
        public string GetSODFormData()
        {
            // The line returned is the one just above the "END_FORM SOD_" line, that is, the last
            // row of that form.
            return ExistsSODForm() ? ReadLowerLineFromSolsavanFile() : null;
        }

        // Нахождение формы SOD_
        private bool ExistsSODForm()
        {
            string temp;
            // The scan ends by finding the form end, by meeting BEGIN_REPORT (which throws), or by
            // reaching the file start, where ReadLowerLineFromSolsavanFile throws.
            while ((temp = ReadLowerLineFromSolsavanFile()) !=null)
            {
                if (temp.StartsWith("END_FORM SOD_"))
                    return true;
                if (temp.StartsWith("BEGIN_REPORT"))
                    throw new SODFormException("Не удалось найти форму SOD");
            }
            return false;
        }


        // Чтение строки в обратном порядке
        private string ReadLowerLineFromSolsavanFile()
        {
            if (lastCarriagePosition == 0)  // если достигли начала файла
            {
                throw new BackSolsavanReaderException("Файл пуст или достигнут конец файла");
            }
            FindNewLineFormEnd();
            // Example: for a file ending "A\r\nB\r\n" of length 6, the first call stops at the CR
            // at offset 4 and reads "\r\n", giving an empty string; the next stops at offset 1 and
            // reads "\r\nB", giving "B".
            var rowData = CreateRowData();
            var line = Encoding.GetEncoding(866).GetString(rowData);
            return line.Trim(new char[] { '\r', '\n' });
        }

        // Установка потока чтения в начало последней строки: байт=13 это возврат каретки (\r), а 0 позиция - это начало файла
        private void FindNewLineFormEnd()
        {
            while (true)
            {
                try
                {
                    // Reading a byte moves the position forward, so the stream steps back once
                    // before and once after, leaving it on the byte just examined.
                    streamBackKlicoReader.Seek(-1, SeekOrigin.Current);
                    var temp = streamBackKlicoReader.ReadByte();
                    streamBackKlicoReader.Seek(-1, SeekOrigin.Current);
                    if (temp == 13 || streamBackKlicoReader.Position == 0)
                        break;
                }
                catch (Exception e)
                {
                    throw new BackSolsavanReaderException("Ошибка при поиске новой строки с конца файла", e);
                }
            }
        }

        private byte[] CreateRowData()
        {
            var rowData = new byte[lastCarriagePosition - streamBackKlicoReader.Position];
            lastCarriagePosition = streamBackKlicoReader.Position;
            try
            {
                streamBackKlicoReader.Read(rowData, 0, rowData.Length);
                // A negative offset from the end lands on lastCarriagePosition, undoing the
                // forward move of Read so the next scan starts from this line's beginning.
                streamBackKlicoReader.Seek(lastCarriagePosition - streamBackKlicoReader.Length, SeekOrigin.End); //возвращаем позицию в конец файла, делаем это всегда - после чтения строки.
            }
            catch(Exception e)
            {
                throw new BackSolsavanReaderException("Не удалось считать строку с конца файла", e);
            }
            return rowData;
        }

        public void CloseSolsavanReader()
        {
            try
            {
                streamBackKlicoReader.Close();
            }
            catch(Exception e)
            {
                throw new BackSolsavanReaderException("Не удалось закрыть файл для обратного чтения", e);
            }
        }
    }
}
