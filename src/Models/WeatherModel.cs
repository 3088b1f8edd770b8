/*
 * SQLite table row for a weather reading: place name, temperature, humidity and time.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace Sollalin.Models
{
    public class WeatherModel
    {
        /// <summary>
        /// Local key that is excluded from JSON, so only the reading itself is serialized.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string name { get; set; }
        public float temp { get; set; }
        public float humidity { get; set; }
        public DateTime Time { get; set; }
    }
}
