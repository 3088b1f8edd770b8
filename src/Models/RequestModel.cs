/*
 * Class with no members, so an instance carries no data.
 */
namespace Sollalin.Models
{
    public class RequestModel
    {
    }
}
