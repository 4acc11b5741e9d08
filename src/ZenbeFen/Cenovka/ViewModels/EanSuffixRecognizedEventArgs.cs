/*
 * Event data holding a recognized EAN suffix string, set once through the constructor and
 * read-only afterwards.
 */
using System;

namespace Cenovka.ViewModels
{
    public class EanSuffixRecognizedEventArgs : EventArgs
    {
        public string EanSuffix { get; }

        public EanSuffixRecognizedEventArgs(string eanSuffix)
        {
            EanSuffix = eanSuffix;
        }
    }
}
