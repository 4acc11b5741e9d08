/*
 * Android settings whose ResourceClientId has a fixed default that can still be set.
 */
using ZenbeFen;

namespace Cenovka.Droid
{
    public class DroidZenbeFenSettings : ZenbeFenSettings
    {
        public override string ResourceClientId { get; set; } = "YOUR_CLIENT_ID";
    }
}
