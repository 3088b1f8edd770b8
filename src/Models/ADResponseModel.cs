/*
 * SQLite table row that pairs a code with a token, keyed by an auto-incremented Id.
 */
using System.Net.Http;
using SQLite;

namespace Sollalin.Models
{
    public class ADResponseModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Code { get; set; }
        public string Token { get; set; }
    }
}
