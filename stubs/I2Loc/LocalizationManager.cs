// Replacement for the I2 Localization asset (outside code, not served by a registry): the members
// the game's scripts call, reading its terms from I2Languages.csv shipped beside the library
// (a header "Key,<language>,<language>...", then one term a row).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string> languages;
        static Dictionary<string, string[]> terms;
        static string currentLanguage;

        static void Load()
        {
            if (terms != null) return;
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "I2Languages.csv"));
            languages = lines[0].Split(',').Skip(1).ToList();
            terms = lines.Skip(1).Where(l => l.Length > 0).Select(l => l.Split(',')).ToDictionary(f => f[0], f => f.Skip(1).ToArray());
            currentLanguage = languages[0];
        }

        /// <summary>The term's text in the current language, or null when the term is unknown.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true)
        {
            Load();
            int index = languages.IndexOf(currentLanguage);
            return terms.TryGetValue(Term, out string[] texts) && index < texts.Length ? texts[index] : null;
        }

        public static List<string> GetAllLanguages()
        {
            Load();
            return languages.ToList();
        }

        public static bool HasLanguage(string Language)
        {
            Load();
            return languages.Contains(Language);
        }

        public static string CurrentLanguage
        {
            get { Load(); return currentLanguage; }
            set { Load(); currentLanguage = value; }
        }
    }
}
