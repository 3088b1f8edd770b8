/*
 * Email, device id and device type, all held as plain strings.
 */
namespace Sollalin.Models
{
    public class CloudUser
    {
        public string email { get; set; }
        public string device_id { get; set; }
        public string device_type { get; set; }
    }
}
