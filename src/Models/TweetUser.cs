/*
 * Names of a tweet author: the display name and the screen name.
 */
namespace Sollalin.Models
{
    public class TweetUser
    {
        public string name { get; set; }
        public string screen_name { get; set; }
    }
}
