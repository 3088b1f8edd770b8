/*
 * Request shapes sent to the virtual agent. A message carries the session, the user's input, the
 * channel, the language and the customer. Context, Global and SollalinSystem nest to expose the
 * conversation's turn count.
 */
namespace Sollalin.Models
{
    public class VirtualAgentModel
    {
        public string session_id { get; set; }
        /// <summary>
        /// Holds the user's turn as a type plus text.
        /// </summary>
        public Input input { get; set; }
        public string channel { get; set; }
        public string language { get; set; }
        public Customer customer { get; set; }
    }

    public class Customer
    {
        public string id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string username { get; set; }
    }

    public class Input
    {
        public string type { get; set; }
        public string text { get; set; }

    }

    public class Context
    {
        /// <summary>
        /// Typed as object, so its contents pass through without being interpreted.
        /// </summary>
        public object skills { get; set; }
        public Global global { get; set; }
    }

    public class Global
    {
        public SollalinSystem system { get; set; }
    }

    /// <summary>
    /// Named SollalinSystem to avoid clashing with the System namespace.
    /// </summary>
    public class SollalinSystem
    {
        /// <summary>
        /// Number of conversation turns, read from context.global.system.
        /// </summary>
        public int turn_count { get; set; }
    }
}
