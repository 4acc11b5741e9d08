/*
 * Forwards each lookup unchanged to the static Translator, exposing it through ITranslatorService.
 */
using Cenovka.Utilities;
using dalvetec.shared.xapps;

namespace ZenbeFen.Services
{
    public class TranslatorService : ITranslatorService
    {
        public string GetText(string text)
        {
            return Translator.GetText(text);
        }
    }
}
