/*
 * Holds a design-mode flag that starts as true, and App.OnStart clears it at runtime.
 */
using Cenovka.ViewModels;

namespace ZenbeFen
{
    public class DesignInternals
    {
        public static bool InDesignMode { get; internal set; } = true;

        public DesignInternals()
        {

        }
    }
}
