/*
 * Reads or replaces the whole text of the file at FILE_NAME. A missing file reads as an empty
 * string, and writing creates the file or overwrites any existing content.
 */
using System;
using System.IO;

namespace BriraTix.Connection
{
    public class ReadTextFromFile
    {
        public string FILE_NAME { get; set; }

        public string readFile()
        {
            if (File.Exists(FILE_NAME) == false)
            {
                Console.WriteLine("{0} does not exist.", FILE_NAME);
                return "";
            }
            using (StreamReader sr = File.OpenText(FILE_NAME))
            {
                return sr.ReadToEnd();
            }
        }
        public void writeFile(string sb)
        {
            using (StreamWriter outputFile = new StreamWriter(FILE_NAME))
            outputFile.Write(sb);
        }
    }
}
