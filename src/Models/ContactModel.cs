/*
 * Contact entry with a name, country, state, city, phone number and description, all strings.
 */
namespace Sollalin.Models
{
    public class ContactModel
    {
        public string name { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public string phoneNumber { get; set; }
        public string description { get; set; }
    }
}
