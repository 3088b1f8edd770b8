/*
 * SQLite table row that stores a token under an auto-incremented key.
 */
using SQLite;

namespace Sollalin.Models
{
    public class TokenModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string TokenId { get; set; }
    }
}
