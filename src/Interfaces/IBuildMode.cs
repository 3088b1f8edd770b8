namespace Sollalin.Interfaces
{
    /// <summary>
    /// Whether this is a production (release) build.
    /// </summary>
    public interface IBuildMode
    {
        bool IsProd();
    }
}
