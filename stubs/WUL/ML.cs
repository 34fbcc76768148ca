// Stand-in for WUL's translation lookup: no translation is loaded, so the given text comes back.
namespace WUL.Localization
{
    public static class ML
    {
        public static string GetText(string id, string text)
        {
            return text;
        }
    }
}
