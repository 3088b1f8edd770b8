/*
 * One chat message stored as a SQLite row, grouped by chatId.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace Sollalin.Models
{
    public class ChatMessageModel
    {
        /// <summary>
        /// The auto-incremented key is local to the database and is left out of JSON serialization.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string Message { get; set; }
        public bool isBotMessage { get; set; }
        public DateTime Time { get; set; }
        public Guid chatId { get; set; }
    }
}
