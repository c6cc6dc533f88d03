/*
 * Contract for mapping a file name to a full local file path.
 */
namespace FieldServiceApp.Helpers.Interfaces
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
