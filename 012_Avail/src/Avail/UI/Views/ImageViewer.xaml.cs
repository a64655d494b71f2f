/*
 * Sorts an image source into file, URL or invalid.
 */
namespace Avail.UI.Views
{
    public enum ImageSourceType
    {
        File, Url, Invalid
    }
}
