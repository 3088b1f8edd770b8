/*
 * A Label subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace Sollalin.CustomControls
{
    public class SelectableLabel : Label
    {
        public SelectableLabel()
        {
        }
    }
}
