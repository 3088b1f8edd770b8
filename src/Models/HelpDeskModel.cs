/*
 * Carries a single string property named help and nothing else.
 */
namespace Sollalin.Models
{
    public class HelpDeskModel
    {
        public string help { get; set; }
    }
}
