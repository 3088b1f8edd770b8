namespace Sollalin.Models
{
    /// <summary>
    /// The kind of a HomeMenuItem; nothing in the app names a value yet.
    /// </summary>
    public enum MenuItemType
    {
    }
}
