/*
 * Gives StorageFileDisplay and FileContent objects an SVG icon, chosen by ImageSourceManager from
 * their file name; both overloads pass false as the second argument.
 */
using FFImageLoading.Svg.Forms;
using NorbeRio;
using WelsaNia.Tools;
using Xamarin.Forms;

namespace WelsaNia.Extensions
{
    public static class ImageSourceExtension
    {
        public static SvgImageSource IconSource(this NorbeRio.StorageFile.StorageFileDisplay storageFile)
        {
            return ImageSourceManager.Current.FromFileExtesions(storageFile.FileName, false);
        }

        public static SvgImageSource IconSource(this FileContent fileContent)
        {
            return ImageSourceManager.Current.FromFileExtesions(fileContent.FileName, false);
        }
    }
}
