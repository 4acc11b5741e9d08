/*
 * A Picker subclass that adds no behaviour to its base.
 */
using mikonboard.shared.xapps;
using Microsoft.Maui.Controls;

namespace Cenovka.Controls
{
    public class CustomPicker : Picker
    {
        public CustomPicker()
            :base()
        {
            

        }
    }
}
