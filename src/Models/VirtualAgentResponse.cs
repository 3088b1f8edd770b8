/*
 * Response shapes from the virtual agent: generic reply items and detected intents.
 */
using System.Collections.Generic;

namespace Sollalin.Models
{
    public class VirtualAgentResponse
    {
        public Output output { get; set; }
        /// <summary>
        /// Left untyped, so it can be kept and sent back without interpretation.
        /// </summary>
        public object context { get; set; }
    }

    public class Output
    {
        public List<Generic> generic { get; set; }
        public List<Intent> intents { get; set; }
    }

    public class Generic
    {
        public string response_type { get; set; }
        public string text { get; set; }
    }

    public class Intent
    {
        public string intent { get; set; }
        /// <summary>
        /// Kept as text rather than a number.
        /// </summary>
        public string confidence { get; set; }
    }
}
