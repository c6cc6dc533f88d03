/*
 * An interface with one member, CloseApp, which takes no arguments and returns nothing.
 */
namespace FieldServiceApp.Helpers.Interfaces
{
    public interface ICloseApplication
    {
        void CloseApp();
    }
}
