/*
 * Declares two parameterless methods, Load and FinishedLoading, for loadable types.
 */
namespace Bullet.Interfaces
{
    public interface ILoadable
    {
        void Load();
        void FinishedLoading();
    }
}
