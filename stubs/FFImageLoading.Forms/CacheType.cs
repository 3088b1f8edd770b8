// Stand-in for FFImageLoading.Cache.CacheType: where the image library would cache an image.
// Here it is only a value CachedImage keeps (the XAML writes CacheType="All").
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        None,
        Memory,
        Disk,
        All
    }
}
