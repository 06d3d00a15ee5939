/*
 * Tests the INI and profile-XML helpers on files shaped the way the program reads and writes them,
 * each test in its own temporary folder that is deleted afterwards. The INI tests cover lookup by
 * section and key, rewriting a key in place, and keeping a file's UTF-16 encoding. The profile
 * tests load a file written the way the program saves profiles, which is flattened into prefixed
 * keys in a hashtable. They also check number parsing under a comma-decimal culture and refusal of
 * a truncated or missing file.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Meltazo;
using Xunit;

namespace Meltazo.Tests
{
    /// <summary>
    /// The INI and profile-XML helpers on files shaped as the program reads and writes them.
    /// </summary>
    public class UtilTests : IDisposable
    {
        /// <summary>
        /// Used as the key name in the Settings section.
        /// </summary>
        private const string ProductKey = "6B18CF79-E415-44AF-A908-3641FB1A314E";
        private readonly string Folder = Path.Combine(Path.GetTempPath(), "UtilTests-" + Guid.NewGuid().ToString("N"));

        public UtilTests()
        {
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        [Fact]
        public void ProductDat_GivesTheProductGuid_AsLoadProductInfoReadsIt()
        {
            string Dat = Path.Combine(Folder, "Meltazo.dat");
            // The file has a comment line, and its key line has leading spaces and spaces around
            // '='. The lookup below shows both are tolerated.
            File.WriteAllText(Dat, "; product\r\n[General]\r\nSoftwareID=7\r\n[Settings]\r\n  " + ProductKey + " = {MB5-GUID}\r\n");

            Assert.Equal("{MB5-GUID}", Util.GetIniFileString(Dat, "Settings", ProductKey, ""));
            // Section and key names match regardless of case.
            Assert.Equal("7", Util.GetIniFileString(Dat, "general", "softwareid", ""));
            // Absent key, a key of another section and an absent file all give the default.
            Assert.Equal("", Util.GetIniFileString(Dat, "Settings", "SoftwareID", ""));
            Assert.Equal("none", Util.GetIniFileString(Path.Combine(Folder, "missing.dat"), "Settings", ProductKey, "none"));
        }

        [Fact]
        public void WrittenIni_IsReadBack_KeepingOtherLinesAndItsEncoding()
        {
            string Ini = Path.Combine(Folder, "Meltazo.ini");
            Util.WriteIniFileString(Ini, "Settings", "DoNotRunAtSystemTrayWhenClose", "1");
            Util.WriteIniFileString(Ini, "Other", "A", "x");
            Util.WriteIniFileString(Ini, "Settings", "DoNotRunAtSystemTrayWhenClose", "0");
            Util.WriteIniFileString(Ini, "Settings", "B", "y");

            // Rewriting a key replaces its line in place, a new key goes at the end of its own
            // section before the next header, and a new section is added at the end of the file.
            Assert.Equal(new[] { "[Settings]", "DoNotRunAtSystemTrayWhenClose=0", "B=y", "[Other]", "A=x" }, File.ReadAllLines(Ini));

            // The run-once marker file is created empty as UTF-16 before the first write and stays so.
            string Marker = Path.Combine(Folder, "USB_VID_041E_PID_322B.ini");
            // The marker starts as an empty UTF-16 file with only its byte-order mark.
            new StreamWriter(Marker, false, Encoding.Unicode).Close();
            Util.WriteIniFileString(Marker, "DM-1", "{0.0.0.00000000}.{ep}", "1");

            byte[] Bytes = File.ReadAllBytes(Marker);
            // FF FE is the UTF-16 little-endian mark, followed by '[' as two bytes, so the write
            // kept the file's encoding.
            Assert.Equal(new byte[] { 0xFF, 0xFE, (byte)'[', 0 }, new[] { Bytes[0], Bytes[1], Bytes[2], Bytes[3] });
            Assert.Equal("1", Util.GetIniFileString(Marker, "DM-1", "{0.0.0.00000000}.{ep}", ""));
        }

        [Fact]
        public void SavedProfile_IsFlattenedToInfoAndSettingsKeys()
        {
            string Profile = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".xml");
            WriteProfile(Profile);
            Hashtable List = new Hashtable();
            // Neither entry survives the load: the count of 9 below equals the four info keys plus
            // the five settings keys, and '42' is not among them.
            List["settings_color_mode"] = "stale";
            List[42] = "converted key of an earlier load";

            Assert.True(XmlParserUtil.LoadXmlFile(Profile, List));

            // Info children become info_ plus the element name, and each settings attribute
            // becomes settings_, the element name, '_' and the attribute name.
            Assert.Equal("avatar_game.jpg", List["info_avatar"]);
            Assert.Equal("USB\\VID_041E&PID_3237", List["info_device_id"]);
            Assert.Equal("My profile", List["info_profile_name"]);
            Assert.Equal("2.0", List["info_version"]);
            Assert.Equal("true", List["settings_surround_enable"]);
            Assert.Equal("0.25", List["settings_bass_level"]);
            Assert.Equal("80.5", List["settings_bass_cross_freq"]);
            Assert.Equal("ZetaC", List["settings_color_mode"]);
            Assert.Equal("false", List["settings_swf_mgt_gain"]);
            Assert.Equal(9, List.Count);

            // MeltazoProfile reads the levels back culture-invariantly, also where ',' is the separator.
            CultureInfo Saved = CultureInfo.CurrentCulture;
            // de-DE uses ',' as the decimal separator, so culture-bound parsing would misread
            // "80.5".
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(80.5f, Util.ConvertStringToFloat((string)List["settings_bass_cross_freq"]));
            }
            finally
            {
                CultureInfo.CurrentCulture = Saved;
            }
        }

        [Fact]
        public void CorruptOrMissingProfile_IsRefused()
        {
            string Corrupt = Path.Combine(Folder, "corrupt.xml");
            File.WriteAllText(Corrupt, "<profile><info><profile_name>cut off");

            // A truncated file and an absent file both give false.
            Assert.False(XmlParserUtil.LoadXmlFile(Corrupt, new Hashtable()));
            Assert.False(XmlParserUtil.LoadXmlFile(Path.Combine(Folder, "missing.xml"), new Hashtable()));
        }

        /// <summary>
        /// Writes a profile the way MeltazoProfile.SaveProfileToXML does (skeleton, then info and settings).
        /// </summary>
        private static void WriteProfile(string AFilename)
        {
            // Only the declaration and an empty profile root are written at first. The file is
            // then reloaded as a document and filled.
            XmlTextWriter Writer = new XmlTextWriter(AFilename, Encoding.UTF8);
            Writer.Formatting = Formatting.Indented;
            Writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            Writer.WriteStartElement("profile");
            Writer.Close();

            XmlDocument Doc = new XmlDocument();
            Doc.Load(AFilename);
            XmlElement Info = Doc.CreateElement("info");
            Doc.DocumentElement.AppendChild(Info);
            foreach (string[] Item in new[] { new[] { "avatar", "avatar_game.jpg" }, new[] { "device_id", "USB\\VID_041E&PID_3237" },
                new[] { "profile_name", "My profile" }, new[] { "version", "2.0" } })
            {
                XmlElement Element = Doc.CreateElement(Item[0]);
                Element.AppendChild(Doc.CreateTextNode(Item[1]));
                Info.AppendChild(Element);
            }
            XmlElement Settings = Doc.CreateElement("settings");
            Doc.DocumentElement.AppendChild(Settings);
            AddSetting(Doc, Settings, "surround", "enable", "true");
            AddSetting(Doc, Settings, "bass", "level", "0.25", "cross_freq", "80.5");
            AddSetting(Doc, Settings, "color", "mode", "ZetaC");
            AddSetting(Doc, Settings, "swf_mgt", "gain", "false");
            Doc.Save(AFilename);
        }

        private static void AddSetting(XmlDocument ADoc, XmlElement ASettings, string AName, params string[] AAttributes)
        {
            XmlElement Element = ADoc.CreateElement(AName);
            // AAttributes holds name and value pairs, so its length must be even.
            for (int i = 0; i < AAttributes.Length; i += 2) Element.SetAttribute(AAttributes[i], AAttributes[i + 1]);
            ASettings.AppendChild(Element);
        }
    }
}
