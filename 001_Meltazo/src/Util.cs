using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

namespace Meltazo
{
    /// <summary>
    /// General helpers with no user interface: INI files, registry, file names, number parsing,
    /// process launch and debug output.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Values are the shell's CSIDL numbers, which Environment.SpecialFolder shares.
        /// </summary>
        public enum SpecialFolderCSIDL
        {
            CSIDL_COMMON_DOCUMENTS = 0x002e
        }

        public static void PrintDebug(string AMsg)
        {
            Debug.WriteLine(AMsg);
        }

        /// <summary>
        /// Always reads '.' as the decimal separator, whatever the user's locale.
        /// </summary>
        public static float ConvertStringToFloat(string AValue)
        {
            return float.Parse(AValue, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text ends at the first NUL, as in a fixed-size native buffer.
        /// </summary>
        public static string ConvertToUnicodeString(char[] AValue)
        {
            int Length = Array.IndexOf(AValue, '\0');
            return new string(AValue, 0, Length < 0 ? AValue.Length : Length);
        }

        public static string GetAppExeNameWithoutExt()
        {
            return Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// Returns null when the key or the value does not exist.
        /// </summary>
        public static string GetHKLMRegistryKey(string AKey, string AValueName)
        {
            using (RegistryKey Key = Registry.LocalMachine.OpenSubKey(AKey))
            {
                return Key == null ? null : Key.GetValue(AValueName) as string;
            }
        }

        /// <summary>
        /// Reads "AKey=value" from the [ASection] of an INI file. Section and key names ignore case
        /// and the value is trimmed. ADefault is returned when the file, section or key is missing.
        /// </summary>
        public static string GetIniFileString(string AFile, string ASection, string AKey, string ADefault)
        {
            if (!File.Exists(AFile)) return ADefault;
            string Section = null;
            foreach (string Line in File.ReadAllLines(AFile))
            {
                string Text = Line.Trim();
                if (IsIniSection(Text)) Section = Text.Substring(1, Text.Length - 2).Trim();
                else if (IsIniKey(Text, Section, ASection, AKey)) return Text.Substring(Text.IndexOf('=') + 1).Trim();
            }
            return ADefault;
        }

        /// <summary>
        /// Replaces the key's line, or adds it at the end of its section, or adds the section at the
        /// end of the file. The file keeps the encoding its byte order mark gives (UTF-16 files
        /// stay UTF-16); a new file is written as UTF-8 without a mark.
        /// </summary>
        public static void WriteIniFileString(string AFile, string ASection, string AKey, string AValue)
        {
            Encoding Enc = new UTF8Encoding(false);
            List<string> Lines = new List<string>();
            if (File.Exists(AFile))
            {
                using (StreamReader Reader = new StreamReader(AFile, Enc, true))
                {
                    string Line;
                    while ((Line = Reader.ReadLine()) != null) Lines.Add(Line);
                    Enc = Reader.CurrentEncoding;
                }
            }

            string NewLine = AKey + "=" + AValue;
            string Section = null;
            int SectionEnd = -1;
            for (int i = 0; i < Lines.Count; i++)
            {
                string Text = Lines[i].Trim();
                if (IsIniSection(Text))
                {
                    Section = Text.Substring(1, Text.Length - 2).Trim();
                    if (string.Equals(Section, ASection, StringComparison.OrdinalIgnoreCase)) SectionEnd = i + 1;
                }
                else if (IsIniKey(Text, Section, ASection, AKey))
                {
                    Lines[i] = NewLine;
                    SectionEnd = -2;
                    break;
                }
                else if (Text != "" && string.Equals(Section, ASection, StringComparison.OrdinalIgnoreCase)) SectionEnd = i + 1;
            }

            if (SectionEnd >= 0) Lines.Insert(SectionEnd, NewLine);
            else if (SectionEnd == -1)
            {
                Lines.Add("[" + ASection + "]");
                Lines.Add(NewLine);
            }
            File.WriteAllLines(AFile, Lines, Enc);
        }

        private static bool IsIniSection(string AText)
        {
            return AText.StartsWith("[") && AText.EndsWith("]");
        }

        private static bool IsIniKey(string AText, string ASection, string AWantedSection, string AKey)
        {
            int Pos = AText.IndexOf('=');
            return Pos > 0 && string.Equals(ASection, AWantedSection, StringComparison.OrdinalIgnoreCase)
                && string.Equals(AText.Substring(0, Pos).Trim(), AKey, StringComparison.OrdinalIgnoreCase);
        }

        public static string GetSaveGuidFullName(string AFolder, string AExt)
        {
            return GetSaveGuidFullName(AFolder, AExt, new string[0]);
        }

        /// <summary>
        /// A new "&lt;32 hex digits&gt;&lt;AExt&gt;" path in AFolder that names no existing file and
        /// no name in ABlackList (compared without case).
        /// </summary>
        public static string GetSaveGuidFullName(string AFolder, string AExt, string[] ABlackList)
        {
            while (true)
            {
                string Name = Guid.NewGuid().ToString("N") + AExt;
                string FullName = Path.Combine(AFolder, Name);
                if (!File.Exists(FullName) && Array.FindIndex(ABlackList, x => string.Equals(x, Name, StringComparison.OrdinalIgnoreCase)) < 0)
                    return FullName;
            }
        }

        public static string GetSpecialFolder(SpecialFolderCSIDL ACSIDL)
        {
            return Environment.GetFolderPath((Environment.SpecialFolder)ACSIDL);
        }

        /// <summary>
        /// Starts the program without waiting for it. A program that cannot be started is only
        /// reported to the debug output.
        /// </summary>
        public static void LaunchProcess(string AFile, string AArgs)
        {
            try
            {
                Process.Start(new ProcessStartInfo(AFile, AArgs));
            }
            catch (Exception ex)
            {
                PrintDebug("Cannot start " + AFile + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Splits a command line at spaces outside double quotes and drops the quotes, e.g.
        /// "\"C:\\My App\\a.exe\" /r" gives "C:\My App\a.exe" and "/r".
        /// </summary>
        public static string[] ParseCmdlineStr(string ACmdLine)
        {
            List<string> Args = new List<string>();
            StringBuilder Arg = new StringBuilder();
            bool InQuotes = false, HasArg = false;
            foreach (char c in ACmdLine)
            {
                if (c == '"')
                {
                    InQuotes = !InQuotes;
                    HasArg = true;
                }
                else if (c == ' ' && !InQuotes)
                {
                    if (HasArg) Args.Add(Arg.ToString());
                    Arg.Clear();
                    HasArg = false;
                }
                else
                {
                    Arg.Append(c);
                    HasArg = true;
                }
            }
            if (HasArg) Args.Add(Arg.ToString());
            return Args.ToArray();
        }
    }
}
