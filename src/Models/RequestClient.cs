/*
 * User id, role, and a country given both as numeric id and name.
 */
namespace Sollalin.Models
{
    public class RequestClient
    {
        public string userId { get; set; }
        public int countryId { get; set; }
        public string role { get; set; }
        public string country { get; set; }
    }
}
