/*
 * Reads the input file from the start, one line at a time, decoding it as code page 866.
 * InitSolsavanReader must be called before reading: it opens the file and resets the line counter.
 * The counter only numbers lines in error messages. Read and close failures are rethrown as
 * ForwardSolsavanReaderException.
 */
using System;
using System.IO;
using System.Text;
using CnvSolsavanXmlAdvanced.Exceptions;

namespace CnvSolsavanXmlAdvanced.Services.IOService
{
    internal sealed class ForwardReader : IForwardReader
    {
        private readonly string _inputKlicoFileName;
        private StreamReader streamForwardKlicoReader;
        private int currentLineIndex;   // Текущий индекс считанной строки

        public ForwardReader(string inputKlicoFileName)
        {
            _inputKlicoFileName = inputKlicoFileName;
        }

        public void InitSolsavanReader()
        {
            try
            {
                streamForwardKlicoReader = new StreamReader(_inputKlicoFileName, Encoding.GetEncoding(866));// создаем поток для чтения из файла Solsavan
                currentLineIndex = 0;// Сбрасываем счетчик строк
            }
            catch (Exception e)
            {
                throw new ForwardSolsavanReaderException("Не удалось открыть клико файл для прямого чтения", e);
            }
        }

        // Закрывает потоки
        public void CloseSolsavanReader()
        {
            try
            {
                // The null-conditional makes closing harmless when the reader was never opened.
                streamForwardKlicoReader?.Close();
            }
            catch (Exception e)
            {
                throw new ForwardSolsavanReaderException($"Не удалось закрыть клико файл после прямого чтения", e);
            }
        }


        // Чтение из файла Solsavan
        public string ReadLineFromSolsavanFile()
        {
            string line;
            try
            {
                // Returns null once the end of the file is reached; the counter still increases on
                // that call.
                line = streamForwardKlicoReader.ReadLine();
                currentLineIndex++; // Увеличиваем счетчик строк
            }
            catch(Exception e)
            {
                // The counter has not yet been increased for the failing read, so the number shown
                // is the count of lines read before it.
                throw new ForwardSolsavanReaderException($"Не удалось прочитать строку {currentLineIndex} файла {_inputKlicoFileName} прямым чтением", e);
            }
            return line;
        }
    }
}
