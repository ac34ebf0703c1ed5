// Plain stand-in for the asset-store file dialog library (Crosstales): not the library. A dialog shows
// nothing; it answers the path the player was told to answer (Answer), once, else none.
using System;

namespace Crosstales.Common.Util
{
    public abstract class Singleton<T> where T : new()
    {
        public static readonly T Instance = new T();
    }
}

namespace Crosstales.FB
{
    public class FileBrowser : Crosstales.Common.Util.Singleton<FileBrowser>
    {
        /// <summary>
        /// What the next file dialog answers; the player sets it.
        /// </summary>
        public string Answer = string.Empty;

        public string SaveFile(string title, string directory, string defaultName, string[] extensions)
        {
            return Take(title);
        }

        public string OpenSingleFile(string title, string directory, string defaultName, string[] extensions)
        {
            return Take(title);
        }

        string Take(string title)
        {
            string answer = Answer;
            Answer = string.Empty;
            Console.WriteLine("File dialog: " + title + ": " + answer);
            return answer;
        }
    }
}
