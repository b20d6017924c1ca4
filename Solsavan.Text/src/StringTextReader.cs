using System;
using System.IO;
using System.Text;

namespace Solsavan.Text
{
    /// <summary>
    /// Построчное чтение текстового файла с точной позицией начала каждой строки.
    /// Файл не загружается целиком: чтение идет из потока через буфер.
    /// </summary>
    public class StringTextReader : IDisposable
    {
        /// <summary>
        /// Поток файла
        /// </summary>
        private FileStream stream;
        /// <summary>
        /// Кодировка файла
        /// </summary>
        private Encoding encoding;
        /// <summary>
        /// Буфер чтения
        /// </summary>
        private readonly byte[] buffer = new byte[65536];
        /// <summary>
        /// Количество байт в буфере, текущая позиция в буфере
        /// </summary>
        private int bufLen, bufPos;
        /// <summary>
        /// Смещение начала буфера в файле
        /// </summary>
        private long bufStart;
        /// <summary>
        /// Конструктор
        /// </summary>
        public StringTextReader() { }
        /// <summary>
        /// Открыть файл для чтения
        /// </summary>
        /// <param name="path">Путь к файлу</param>
        /// <param name="encoding">Кодировка</param>
        public void Open(string path, Encoding encoding)
        {
            // Any previously opened file is closed first, so Open can be called repeatedly.
            Dispose();
            this.stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            this.encoding = encoding;
            Seek(0);
        }
        /// <summary>
        /// Смещение в файле, с которого начнется чтение следующей строки
        /// </summary>
        public long Position => bufStart + bufPos;
        /// <summary>
        /// Достигнут конец файла
        /// </summary>
        public bool EndOfFile => Position >= stream.Length;
        /// <summary>
        /// Перейти к смещению, полученному ранее из Position
        /// </summary>
        /// <param name="offset">Смещение в файле</param>
        public void Seek(long offset)
        {
            // The buffer is discarded and the next byte is read afresh at offset, which keeps
            // Position exact.
            stream.Seek(offset, SeekOrigin.Begin);
            bufStart = offset;
            bufLen = bufPos = 0;
        }
        /// <summary>
        /// Очередной байт файла (-1 в конце файла)
        /// </summary>
        /// <param name="advance">Сдвинуть позицию</param>
        private int NextByte(bool advance)
        {
            if (bufPos >= bufLen)
            {
                // Advancing bufStart by the consumed length keeps Position continuous across
                // refills. After a full buffer, bufStart grows by 65536.
                bufStart += bufLen;
                bufPos = 0;
                bufLen = stream.Read(buffer, 0, buffer.Length);
                if (bufLen <= 0)
                {
                    bufLen = 0;
                    return -1;
                }
            }
            // With advance false, this only peeks.
            return advance ? buffer[bufPos++] : buffer[bufPos];
        }
        /// <summary>
        /// Прочитать строку до CR, LF или CRLF (null в конце файла)
        /// </summary>
        public string ReadLine()
        {
            // A final line without a terminator is still returned. A trailing line break does not
            // yield an extra empty line.
            if (EndOfFile)
            {
                return null;
            }
            var line = new MemoryStream();
            int b;
            // Lines are split on raw bytes before decoding. This works only for encodings where
            // byte values 13 and 10 occur only as line breaks, such as 866 and 1251.
            while ((b = NextByte(true)) >= 0 && b != '\r' && b != '\n')
            {
                line.WriteByte((byte)b);
            }
            // CRLF counts as one terminator. Peeking keeps a lone CR from consuming the next
            // line's first byte.
            if (b == '\r' && NextByte(false) == '\n')
            {
                NextByte(true);
            }
            return encoding.GetString(line.GetBuffer(), 0, (int)line.Length);
        }
        /// <summary>
        /// Закрыть файл
        /// </summary>
        public void Dispose()
        {
            stream?.Dispose();
            stream = null;
        }
    }
}
