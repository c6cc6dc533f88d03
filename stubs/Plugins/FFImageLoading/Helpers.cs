// Stand-in for FFImageLoading: the FFImageLoading.Helpers namespace (LanneviaUpload imports it)
namespace FFImageLoading.Helpers
{
    public interface IMiniLogger
    {
        void Debug(string message);
    }
}
