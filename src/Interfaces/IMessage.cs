namespace Sollalin.Interfaces
{
    /// <summary>
    /// Platform toasts, short and long.
    /// </summary>
    public interface IMessage
    {
        void ShortAlert(string message);
        void LongAlert(string message);
    }
}
