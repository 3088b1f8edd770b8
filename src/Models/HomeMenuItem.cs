/*
 * Menu entry pairing a MenuItemType identifier with a display title.
 */
namespace Sollalin.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
