/*
 * Text helpers: reading a TextAsset into a string with its byte order mark removed, wrapping that
 * string in an XML reader, turning values into separator-terminated save fields, and formatting
 * elapsed seconds for the timer.
 */
using System.IO;
using System.Xml;
using UnityEngine;

namespace Helpers
{
    public static class Texts
    {
        public static string GetTextWithoutBOM(TextAsset textAsset)
        {
            MemoryStream memoryStream = new MemoryStream(textAsset.bytes);

            // true lets the reader detect the encoding from a byte order mark and drop it from the
            // text.
            StreamReader sReader = new StreamReader(memoryStream, true);
            string fileText = sReader.ReadToEnd();

            sReader.Close();
            memoryStream.Close();

            return fileText;
        }

        public static XmlTextReader GetReader(TextAsset textAsset)
        {
            XmlTextReader reader = new XmlTextReader(new StringReader(GetTextWithoutBOM(textAsset)));
            // A null resolver keeps the reader from fetching external resources such as DTDs.
            reader.XmlResolver = null;
            return reader;
        }

        /// <summary>
        /// Converts given string data type to Save Format.
        /// </summary>
        /// <param name="s">String to convert.</param>
        /// <returns>String with appended characters for separation.</returns>
        public static string ToSaveFormat(string s)
        {
            // Every field ends with the separator, so a save string is a run of fields each
            // followed by '|'.
            return s + GameConfig.cSplit;
        }

        public static string ToSaveFormat(bool b)
        {
            if (b)
                return ToSaveFormat("1");
            else
                return ToSaveFormat("0");
        }

        public static string ToSaveFormat(char c)
        {
            return ToSaveFormat(c.ToString());
        }

        public static string ToSaveFormat(int i)
        {
            return ToSaveFormat(i.ToString());
        }

        public static string ToSaveFormat(float f)
        {
            return ToSaveFormat(f.ToString());
        }

        public static string ToSaveFormat(Vector2 v)
        {
            return ToSaveFormat(v.x) + ToSaveFormat(v.y);
        }

        public static string ToSaveFormat(Vector3 v)
        {
            return ToSaveFormat(v.x) + ToSaveFormat(v.y) + ToSaveFormat(v.z);
        }

        public static string FormatTime(float timeElapsed)
        {
            int total = (int)timeElapsed;

            int mins = total / 60;
            int secs = total - (60 * mins);

            // For 75.37 seconds: 1 minute, 15 seconds, and 753 tenths reduced to 3, giving
            // 01:15:03.
            int tenths = (int)(timeElapsed * 10);
            tenths -= 10 * (tenths / 10);

            return string.Format("{0:00}:{1:00}:{2:00}", mins, secs, tenths);
        }
    }
}
