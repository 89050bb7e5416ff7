/*
 * Sets up the application's objects once with Configure, then hands them out by type through
 * Resolve.
 */
namespace Reader
{
    public interface IBootstrapper
    {
        void Configure();
        T Resolve<T>();
    }
}
