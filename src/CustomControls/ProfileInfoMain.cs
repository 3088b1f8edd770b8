namespace Sollalin.CustomControls
{
    /// <summary>
    /// The home page's profile info, with a larger name.
    /// </summary>
    public class ProfileInfoMain : ProfileInfo
    {
        public ProfileInfoMain() : base(20)
        {
        }
    }
}
