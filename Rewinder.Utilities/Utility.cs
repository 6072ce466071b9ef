/*
 * Saves objects as indented XML with XmlSerializer and loads them back as the type the caller
 * names. It also creates uniquely named temporary files with a chosen extension and records each
 * path in a shared public list.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Rewinder.Utilities
{
    public static class Utility
    {
        public static void Save(object obj, string path)
        {
            // The serializer is built from the object's runtime type, so a derived object writes
            // its own members, and loading it back needs that same type.
            var serializer = new XmlSerializer(obj.GetType());

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            // XmlWriter.Create replaces any existing file at path.
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                serializer.Serialize(writer, obj);
                writer.Close();
            }
        }

        public static object Load(string path, Type type)
        {
            object obj = null;

            var serializer = new XmlSerializer(type);

            using (XmlReader reader = XmlReader.Create(path))
            {
                obj = serializer.Deserialize(reader);
                reader.Close();
            }

            return obj;
        }

        public static T Load<T>(string path)
        {
            return (T) Load(path, typeof(T));
        }

        public static List<string> TemporaryFiles = new List<string>();
        public static string GetTempFileName()
        {
            return GetTempFileName(".tmp");
        }

        public static string GetTempFileName(string extension)
        {
            string tempFileName = Path.GetTempFileName();
            string newFileName = Path.ChangeExtension(tempFileName, extension);

            // Path.GetTempFileName creates an empty .tmp file. While the renamed path is already
            // taken, that file is deleted and a new one is made, for at most ten tries. After
            // that, File.Move throws if the target still exists.
            for (int tries = 0; File.Exists(newFileName) && tries < 10; tries++)
            {
                File.Delete(tempFileName);
                tempFileName = Path.GetTempFileName();
                newFileName = Path.ChangeExtension(tempFileName, extension);
            }

            File.Move(tempFileName, newFileName);
            // Each returned path is appended to the list, and this class never removes entries.
            TemporaryFiles.Add(newFileName);

            return newFileName;
        }
    }
}
