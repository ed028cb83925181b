// Stand-in for Smart Localization 2's LanguageRuntimeData: the Resources paths of the language data.
namespace SmartLocalization
{
    public static class LanguageRuntimeData
    {
        public static string LanguageFilePath(string languageCode) { return "Language." + languageCode; }
        public static string AvailableCulturesFilePath() { return "AvailableCultures"; }
    }
}
