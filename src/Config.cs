/*
 * Reads an INI-style file into named sections of key=value pairs, then copies the required values
 * into public fields through Text. A key that is missing or empty, or a number that does not
 * parse, therefore ends ReadConfig with an exception. The main section gives layer names,
 * attribute names, marker and flash settings. The Vead and Negatsioonid sections map each key of
 * OutFieldNameDict to a field name in the marker class, building ErrFields and NegationFields.
 * Section names and keys match without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Visuaalviga
{
    /// <summary>
    /// One output attribute of a marker class: its name in the class, the kind of value it holds
    /// and, once TestOutClass has found it, its index.
    /// </summary>
    public class FieldDef
    {
        public string Name;
        public FieldType Type;
        public int Index = -1;
    }

    /// <summary>
    /// Settings of the tool, read from visuaalviga.ini (UTF-8, numbers in the invariant culture).
    /// A missing or malformed value throws, so that the tool stays disabled.
    /// </summary>
    public class Config
    {
        private const string MainSection = "Visuaalviga";

        public double Tolerance;
        public string ErrorLayer;
        public string NegationLayer;
        public bool AllLayers;
        public string IDField;
        public string CodeField;
        public string TypeField;
        public string SubTypeField;
        public int FlashDuration;
        public int MarkerStyle;
        public string MarkerColour;
        public double MarkerSize;
        public double MarkerOutlineWidth;
        public string MarkerOutlineColour;
        public string FlashColour;
        public bool Verbose;

        /// <summary>
        /// Keyed by the lower-case keys of OutFieldNameDict, such as "leid", with each Name taken
        /// from the [Vead] section.
        /// </summary>
        public Dictionary<string, FieldDef> ErrFields;
        public Dictionary<string, FieldDef> NegationFields;

        // The kind of value that each output attribute of a marker class must hold
        public Dictionary<string, FieldType> OutFieldNameDict = new Dictionary<string, FieldType>
        {
            { "aeg", FieldType.aeg },
            { "nimi", FieldType.tekst },
            { "klass", FieldType.tekst },
            { "id", FieldType.taisarv },
            { "oid", FieldType.taisarv },
            { "globalid", FieldType.guid },
            { "kood", FieldType.taisarv },
            { "alamliik", FieldType.taisarv_lyh },
            { "tyyp", FieldType.taisarv_lyh },
            { "kirjeldus", FieldType.tekst },
            { "leid", FieldType.loend },
            { "liik", FieldType.loend },
            { "tegevus", FieldType.loend },
        };

        /// <summary>
        /// Maps each section name to its key/value pairs, both case-insensitive; each ReadConfig
        /// rebuilds it.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> Sections;

        public void ReadConfig(string Path)
        {
            // If a later key throws, the fields set before it keep their new values and the rest
            // keep their old ones.
            Sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> Section = null;

            foreach (string RawLine in File.ReadAllLines(Path, Encoding.UTF8))
            {
                string Line = RawLine.Trim();
                // Only whole-line comments are skipped. "Tolerance = 0.5 ; m" keeps "0.5 ; m" as
                // its value, which Number cannot parse.
                if (Line == "" || Line.StartsWith(";") || Line.StartsWith("#"))
                    continue;

                if (Line.StartsWith("[") && Line.EndsWith("]"))
                {
                    Section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    // A section name that appears twice starts over, so only the keys after its
                    // last header remain.
                    Sections[Line.Substring(1, Line.Length - 2).Trim()] = Section;
                    continue;
                }

                int Pos = Line.IndexOf('=');
                // Pos below 1 means no '=' or an empty key, as in "=5". A pair before any section
                // header throws as well.
                if (Pos < 1 || Section == null)
                    throw new FormatException("Vigane rida failis " + Path + ": " + Line);
                // Lines split at the first '=', so a value may itself contain '='. A repeated key
                // keeps its last value.
                Section[Line.Substring(0, Pos).Trim()] = Line.Substring(Pos + 1).Trim();
            }

            Tolerance = Number(MainSection, "Tolerance");
            // Layer names are kept in upper case, so "Vead" becomes "VEAD".
            ErrorLayer = Text(MainSection, "ErrorLayer").ToUpper();
            NegationLayer = Text(MainSection, "NegationLayer").ToUpper();
            // Any non-zero integer means true; a word such as "yes" makes int.Parse throw.
            AllLayers = Integer(MainSection, "AllLayers") != 0;
            IDField = Text(MainSection, "IDField");
            CodeField = Text(MainSection, "CodeField");
            TypeField = Text(MainSection, "TypeField");
            SubTypeField = Text(MainSection, "SubTypeField");
            FlashDuration = Integer(MainSection, "FlashDuration");
            MarkerStyle = Integer(MainSection, "MarkerStyle");
            MarkerColour = Text(MainSection, "MarkerColour");
            MarkerSize = Number(MainSection, "MarkerSize");
            MarkerOutlineWidth = Number(MainSection, "MarkerOutlineWidth");
            MarkerOutlineColour = Text(MainSection, "MarkerOutlineColour");
            FlashColour = Text(MainSection, "FlashColour");
            Verbose = Integer(MainSection, "Verbose") != 0;

            // Each of these two sections must give all thirteen keys of OutFieldNameDict.
            ErrFields = ReadFields("Vead");
            NegationFields = ReadFields("Negatsioonid");
        }

        private Dictionary<string, FieldDef> ReadFields(string SectionName)
        {
            Dictionary<string, FieldDef> Fields = new Dictionary<string, FieldDef>();
            foreach (KeyValuePair<string, FieldType> P in OutFieldNameDict)
                Fields[P.Key] = new FieldDef { Name = Text(SectionName, P.Key), Type = P.Value };
            return Fields;
        }

        private string Text(string SectionName, string Key)
        {
            Dictionary<string, string> Section;
            string Value;
            // An empty value counts as missing.
            if (!Sections.TryGetValue(SectionName, out Section) || !Section.TryGetValue(Key, out Value) || Value == "")
                throw new FormatException(string.Format("Seadetes puudub [{0}] {1}", SectionName, Key));
            return Value;
        }

        private double Number(string SectionName, string Key)
        {
            // Float with the invariant culture accepts a point as decimal separator, a sign and an
            // exponent, but no thousands separator: "1.5e-1" gives 0.15 and "1,5" throws.
            return double.Parse(Text(SectionName, Key), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private int Integer(string SectionName, string Key)
        {
            // A decimal such as "2.0" throws, and a value outside the int range throws
            // OverflowException.
            return int.Parse(Text(SectionName, Key), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
