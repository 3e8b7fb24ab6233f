namespace taltaTro.Hurricane.Xaml
{
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Loads images that the application assembly holds as WPF resources.
    /// </summary>
    public static class ImageSourceHelper
    {
        /// <summary>
        /// Gets a resource image of the application by its relative path, e.g. "Images/icon.png".
        /// </summary>
        public static ImageSource GetResourceImage(string path)
        {
            return new BitmapImage(new Uri("pack://application:,,,/" + path));
        }
    }
}
