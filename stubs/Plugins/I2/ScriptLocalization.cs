// Stand-in for I2 Localization: ScriptLocalization, a term's translation in the current language for scripts; the term
// itself where the language source has none.
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get(string term)
		{
			return LocalizationManager.GetTermTranslation(term);
		}
	}
}
