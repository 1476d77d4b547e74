/*
 * Reads, writes and deletes text files in the app's persistent data folder. By default the content
 * is stored as Base64 of its UTF-8 bytes, so "hi" is saved as "aGk=". Reads must use the same flag
 * as the write.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class GameFile
{
    public static void WriteFile(string filename, string contents, bool encode = true)
    {
        string path = Path.Combine(Application.persistentDataPath, filename);
        string outContent = contents;
        if (encode)
            outContent = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(contents));
        File.WriteAllText(path, outContent);
    }

    public static string ReadFile(string filename, bool decode = true)
    {
        string path = Path.Combine(Application.persistentDataPath, filename);
        // A missing file reads as an empty string, which callers take to mean there is no saved
        // data.
        if (!File.Exists(path))
            return string.Empty;

        string readContents = File.ReadAllText(path);
        if (decode)
            readContents = Encoding.UTF8.GetString(System.Convert.FromBase64String(readContents));

        return readContents;
    }

    public static void DeleteFIle(string filename)
    {
        string path = Path.Combine(Application.persistentDataPath, filename);
        if (!File.Exists(path))
            return;
        File.Delete(path);
    }
}
