/*
 * Contract for removing a single cached image entry by its key.
 */
namespace FieldServiceApp.Helpers.Interfaces
{
    public interface ICachedImageService
    {
        void RemoveFromCache(string key);
    }
}
