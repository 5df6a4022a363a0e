// Stand-in for Camera.MAUI (not served here), written from the app's calls: a barcode drawn through a pluggable encoder.
namespace Camera.MAUI;

/// <summary>Barcode symbologies (the names ZXing uses, so an encoder can map them by name).</summary>
public enum BarcodeFormat
{
    AZTEC,
    CODABAR,
    CODE_39,
    CODE_93,
    CODE_128,
    DATA_MATRIX,
    EAN_8,
    EAN_13,
    ITF,
    PDF_417,
    QR_CODE,
    UPC_A,
    UPC_E,
}

/// <summary>Turns a code into an image (PNG or BMP bytes) of the given pixel size.</summary>
public interface IBarcodeEncoder
{
    MemoryStream EncodeBarcode(string code, BarcodeFormat format, int width, int height, int margin, Color foreground, Color background);
}

/// <summary>An <see cref="Image"/> showing <see cref="Barcode"/>, re-rendered through <see cref="BarcodeEncoder"/> whenever a setting changes.</summary>
public class BarcodeImage : ContentView
{
    public static readonly BindableProperty BarcodeEncoderProperty = Create(nameof(BarcodeEncoder), typeof(IBarcodeEncoder), null);
    public static readonly BindableProperty BarcodeProperty = Create(nameof(Barcode), typeof(string), string.Empty);
    public static readonly BindableProperty BarcodeWidthProperty = Create(nameof(BarcodeWidth), typeof(int), 200);
    public static readonly BindableProperty BarcodeHeightProperty = Create(nameof(BarcodeHeight), typeof(int), 200);
    public static readonly BindableProperty BarcodeMarginProperty = Create(nameof(BarcodeMargin), typeof(int), 5);
    public static readonly BindableProperty BarcodeForegroundProperty = Create(nameof(BarcodeForeground), typeof(Color), Colors.Black);
    public static readonly BindableProperty BarcodeBackgroundProperty = Create(nameof(BarcodeBackground), typeof(Color), Colors.White);
    public static readonly BindableProperty BarcodeFormatProperty = Create(nameof(BarcodeFormat), typeof(BarcodeFormat), BarcodeFormat.QR_CODE);
    public static readonly BindableProperty AspectProperty = Create(nameof(Aspect), typeof(Aspect), Aspect.AspectFit);

    readonly Image image = new();

    public BarcodeImage()
    {
        image.Aspect = Aspect;
        Content = image;
    }

    public IBarcodeEncoder? BarcodeEncoder { get => (IBarcodeEncoder?)GetValue(BarcodeEncoderProperty); set => SetValue(BarcodeEncoderProperty, value); }
    public string? Barcode { get => (string?)GetValue(BarcodeProperty); set => SetValue(BarcodeProperty, value); }
    public int BarcodeWidth { get => (int)GetValue(BarcodeWidthProperty); set => SetValue(BarcodeWidthProperty, value); }
    public int BarcodeHeight { get => (int)GetValue(BarcodeHeightProperty); set => SetValue(BarcodeHeightProperty, value); }
    public int BarcodeMargin { get => (int)GetValue(BarcodeMarginProperty); set => SetValue(BarcodeMarginProperty, value); }
    public Color BarcodeForeground { get => (Color)GetValue(BarcodeForegroundProperty); set => SetValue(BarcodeForegroundProperty, value); }
    public Color BarcodeBackground { get => (Color)GetValue(BarcodeBackgroundProperty); set => SetValue(BarcodeBackgroundProperty, value); }
    public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }
    public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }

    /// <summary>The encoded image of the current barcode (null when there is nothing to draw).</summary>
    public byte[]? ImageBytes { get; private set; }

    static BindableProperty Create(string name, Type type, object? defaultValue) =>
        BindableProperty.Create(name, type, typeof(BarcodeImage), defaultValue, propertyChanged: (b, _, _) => ((BarcodeImage)b).Render());

    void Render()
    {
        image.Aspect = Aspect;
        ImageBytes = null;
        if (BarcodeEncoder is { } encoder && !string.IsNullOrEmpty(Barcode) && BarcodeWidth > 0 && BarcodeHeight > 0)
        {
            try
            {
                using var stream = encoder.EncodeBarcode(Barcode, BarcodeFormat, BarcodeWidth, BarcodeHeight, BarcodeMargin,
                    BarcodeForeground ?? Colors.Black, BarcodeBackground ?? Colors.White);
                ImageBytes = stream.ToArray();
            }
            catch (Exception e) when (e is ArgumentException or InvalidOperationException or NotSupportedException)
            {
                // A code the format cannot hold draws nothing, as an empty code does.
                System.Diagnostics.Debug.WriteLine($"BarcodeImage: cannot encode '{Barcode}' as {BarcodeFormat}: {e.Message}");
            }
        }

        var bytes = ImageBytes;
        image.Source = bytes is null ? null : ImageSource.FromStream(() => new MemoryStream(bytes));
    }
}
