// Stand-in for FFImageLoading.Maui (not served here), written from the app's calls: the cached image controls.
using System.Globalization;

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None,
    }
}

namespace FFImageLoading.Maui
{
    using FFImageLoading.Cache;

    /// <summary>
    /// An <see cref="Image"/> (Source, Aspect, gestures and layout are the stock ones). The cache settings are kept;
    /// MAUI's own image loading does the caching.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty CacheDurationProperty =
            BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage));

        public static readonly BindableProperty CacheTypeProperty =
            BindableProperty.Create(nameof(CacheType), typeof(CacheType?), typeof(CachedImage));

        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty ErrorPlaceholderProperty =
            BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public TimeSpan? CacheDuration { get => (TimeSpan?)GetValue(CacheDurationProperty); set => SetValue(CacheDurationProperty, value); }
        public CacheType? CacheType { get => (CacheType?)GetValue(CacheTypeProperty); set => SetValue(CacheTypeProperty, value); }
        public ImageSource? LoadingPlaceholder { get => (ImageSource?)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
        public ImageSource? ErrorPlaceholder { get => (ImageSource?)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }
    }

    public class SvgCachedImage : CachedImage
    {
    }

    /// <summary>string → ImageSource: an absolute URI loads from the web, anything else is a file or app resource.</summary>
    public class SvgImageSourceConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
        {
            ImageSource source => source,
            string text when string.IsNullOrWhiteSpace(text) => null,
            string text when Uri.TryCreate(text, UriKind.Absolute, out var uri) && !uri.IsFile => ImageSource.FromUri(uri),
            string text => ImageSource.FromFile(text),
            _ => null,
        };

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }

    public static class MauiAppBuilderExtensions
    {
        /// <summary>No handlers to add (CachedImage uses the stock image handler); safe to call more than once.</summary>
        public static MauiAppBuilder UseFFImageLoading(this MauiAppBuilder builder) => builder;
    }
}
