/*
 * A second Entry subclass, also adding no behavior of its own.
 */
using Xamarin.Forms;
using Sollalin.General;

namespace Sollalin.CustomControls
{
    public class CustomEntryForm : Entry
    {
        public CustomEntryForm()
        {
            
        }
    }
}
