/*
 * Settings for the virtual agent: URL, token and profile picture.
 */
namespace Sollalin.Models
{
    public class VirtualAgentDataModel
    {
        public string Url { get; set; }
        public string Token { get; set; }
        public string ProfilePicture { get; set; }
    }
}
