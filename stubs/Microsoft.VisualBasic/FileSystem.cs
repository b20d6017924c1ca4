// Замена той части Microsoft.VisualBasic.FileIO, что вызывает ZipCreator: в Mono из пакетов Debian нет сборки Microsoft.VisualBasic.
// Файл удаляется насовсем (RecycleOption.DeletePermanently): без корзины и без диалогов.
using System.IO;

namespace Microsoft.VisualBasic.FileIO
{
    internal enum UIOption { OnlyErrorDialogs }

    internal enum RecycleOption { DeletePermanently }

    internal enum UICancelOption { DoNothing }

    internal static class FileSystem
    {
        internal static void DeleteFile(string file, UIOption showUI, RecycleOption recycle, UICancelOption onUserCancel)
        {
            File.Delete(file);
        }
    }
}
