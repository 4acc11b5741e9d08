// A stand-in for the app maker's framework (mikonboard.shared.xapps / dalvetec.shared.xapps), written from
// its callers in src/ZenbeFen: reads the claims of a JSON Web Token.
using System.Text;
using mikonboard.shared.xapps;
using Newtonsoft.Json.Linq;

namespace mikonboard.shared.xapps
{
    public interface ITokenUtilities
    {
        /// <summary>The token's payload claims (a missing claim reads as null), or null when it is no JWT.</summary>
        JObject DecodeToken(string token);
    }
}

namespace dalvetec.shared.xapps
{
    public class TokenUtilities : ITokenUtilities
    {
        public JObject DecodeToken(string token)
        {
            var parts = token?.Split('.');
            if (parts == null || parts.Length < 2) return null;
            try
            {
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            }
            catch (Exception ex) when (ex is FormatException || ex is Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }
    }
}
