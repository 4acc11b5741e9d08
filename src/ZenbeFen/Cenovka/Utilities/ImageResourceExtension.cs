namespace Cenovka.Utilities
{
    /// <summary>
    /// Extension for setting the image from an embedded resource.
    /// </summary>
    [ContentProperty("Source")]
    public class ImageResourceExtension : Microsoft.Maui.Controls.Xaml.IMarkupExtension
    {
        /// <summary>
        /// Resource image file
        /// </summary>
        public string? Source { get; set; }

        /// <summary>
        /// A null Source yields no image; otherwise Source is treated as an embedded resource name.
        /// </summary>
        public object? ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;

            return ImageSource.FromResource(Source);
        }
    }
}
