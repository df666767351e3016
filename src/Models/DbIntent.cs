/*
 * Query request shape whose lowercase, underscored names match JSON keys under default
 * System.Text.Json deserialization; filters stay raw JsonElement.
 */
using System.Text.Json;

namespace SchoolUI.Models
{
    internal class DbIntent
    {
        public string intent { get; set; }
        public string table { get; set; }
        public JsonElement filters { get; set; }
        public int? limit { get; set; }
        public string order_by { get; set; }
        public string order_direction { get; set; }
    }
}
