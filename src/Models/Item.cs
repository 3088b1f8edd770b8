/*
 * Plain item record holding an identifier, text and description.
 */
namespace Sollalin.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
