/*
 * Generic base that exposes one lazily created instance of T through Current, built with T's
 * parameterless constructor on first access.
 */
namespace Sollalin.Services
{
    public abstract class Singleton<T> where T : class, new()
    {
        public static T Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new T();
                }

                return _current;
            }
        }
        private static T _current;
    }
}
