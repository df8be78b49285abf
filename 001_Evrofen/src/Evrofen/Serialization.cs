/*
 * Writes and reads object graphs as binary data with BinaryFormatter, either to and from a file
 * given by directory and file name or from a TextAsset's bytes. Objects passed to Serialize must
 * be serializable for the formatter, and callers cast the returned object back to the type that
 * was written.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Evrofen
{
    public class Serialization
    {
        public static void Serialize(object data, string path, string fileName)
        {
            BinaryFormatter formatter = new BinaryFormatter();

            // Creates the directory and any missing parents so that the FileStream below can open
            // the file.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // FileMode.Create truncates an existing file, replacing its earlier content.
            using (FileStream fs = new FileStream(Path.Combine(path, fileName), FileMode.Create))
            {
                formatter.Serialize(fs, data);
            }
        }

        public static object Deserialize(string path, string fileName)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // A missing directory or file returns null instead of throwing, so callers treat null
            // as no saved data.
            if (Directory.Exists(path))
            {
                if (File.Exists(Path.Combine(path, fileName)))
                {
                    using (FileStream fs = new FileStream(Path.Combine(path, fileName), FileMode.Open))
                    {
                        return formatter.Deserialize(fs);
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public static object Deserialize(TextAsset textAsset)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream(textAsset.bytes))
            {
                return formatter.Deserialize(ms);
            }
        }
    }

}
