/*
 * Instance wrapper that forwards text to the static Translator.GetText and returns its result.
 */
using Cenovka.Utilities;

namespace ZenbeFen.Services
{
    public class CopyData
    {
        public string GetText(string text)
        {
            return Translator.GetText(text);
        }
    }
}
