// Stand-in for BarcodeScanning.Native.Maui (not served here), written from the app's calls: the scanning camera view.
using System.Windows.Input;

namespace BarcodeScanning;

public enum CaptureQuality
{
    Lowest,
    Low,
    Medium,
    High,
    Highest,
}

/// <summary>A barcode the camera read. Two results with the same values are equal (results come as a set).</summary>
public sealed record BarcodeResult
{
    public BarcodeResult()
    {
    }

    public BarcodeResult(string displayValue, string? rawValue = null)
    {
        DisplayValue = displayValue;
        RawValue = rawValue ?? displayValue;
    }

    public string DisplayValue { get; init; } = string.Empty;
    public string RawValue { get; init; } = string.Empty;
}

/// <summary>
/// The camera preview that reports barcodes. There is no camera here: a host or test hands it what the camera read
/// through <see cref="RaiseDetection"/>, which runs <see cref="OnDetectionFinishedCommand"/> as the device would.
/// </summary>
public class CameraView : View
{
    public static readonly BindableProperty AimModeProperty =
        BindableProperty.Create(nameof(AimMode), typeof(bool), typeof(CameraView), false);

    public static readonly BindableProperty CameraEnabledProperty =
        BindableProperty.Create(nameof(CameraEnabled), typeof(bool), typeof(CameraView), false);

    public static readonly BindableProperty CaptureQualityProperty =
        BindableProperty.Create(nameof(CaptureQuality), typeof(CaptureQuality), typeof(CameraView), CaptureQuality.Medium);

    public static readonly BindableProperty OnDetectionFinishedCommandProperty =
        BindableProperty.Create(nameof(OnDetectionFinishedCommand), typeof(ICommand), typeof(CameraView));

    public static readonly BindableProperty PauseScanningProperty =
        BindableProperty.Create(nameof(PauseScanning), typeof(bool), typeof(CameraView), false);

    public static readonly BindableProperty PoolingIntervalProperty =
        BindableProperty.Create(nameof(PoolingInterval), typeof(int), typeof(CameraView), 0);

    public static readonly BindableProperty TapToFocusEnabledProperty =
        BindableProperty.Create(nameof(TapToFocusEnabled), typeof(bool), typeof(CameraView), false);

    public static readonly BindableProperty VibrationOnDetectedProperty =
        BindableProperty.Create(nameof(VibrationOnDetected), typeof(bool), typeof(CameraView), false);

    public bool AimMode { get => (bool)GetValue(AimModeProperty); set => SetValue(AimModeProperty, value); }
    public bool CameraEnabled { get => (bool)GetValue(CameraEnabledProperty); set => SetValue(CameraEnabledProperty, value); }
    public CaptureQuality CaptureQuality { get => (CaptureQuality)GetValue(CaptureQualityProperty); set => SetValue(CaptureQualityProperty, value); }
    public ICommand? OnDetectionFinishedCommand { get => (ICommand?)GetValue(OnDetectionFinishedCommandProperty); set => SetValue(OnDetectionFinishedCommandProperty, value); }
    public bool PauseScanning { get => (bool)GetValue(PauseScanningProperty); set => SetValue(PauseScanningProperty, value); }
    public int PoolingInterval { get => (int)GetValue(PoolingIntervalProperty); set => SetValue(PoolingIntervalProperty, value); }
    public bool TapToFocusEnabled { get => (bool)GetValue(TapToFocusEnabledProperty); set => SetValue(TapToFocusEnabledProperty, value); }
    public bool VibrationOnDetected { get => (bool)GetValue(VibrationOnDetectedProperty); set => SetValue(VibrationOnDetectedProperty, value); }

    /// <summary>
    /// The camera read <paramref name="barcodes"/>: unless the camera is off or scanning is paused, runs
    /// <see cref="OnDetectionFinishedCommand"/> with them as a <c>HashSet&lt;BarcodeResult&gt;</c>.
    /// Returns whether the command ran.
    /// </summary>
    public bool RaiseDetection(IEnumerable<BarcodeResult> barcodes)
    {
        if (!CameraEnabled || PauseScanning)
            return false;
        var results = new HashSet<BarcodeResult>(barcodes);
        var command = OnDetectionFinishedCommand;
        if (command is null || !command.CanExecute(results))
            return false;
        command.Execute(results);
        return true;
    }
}

public static class Methods
{
    /// <summary>There is no camera permission to ask for here.</summary>
    public static Task<bool> AskForRequiredPermissionAsync() => Task.FromResult(true);
}

public static class BarcodeScanningExtensions
{
    /// <summary>Registers nothing: CameraView needs no platform handler here.</summary>
    public static MauiAppBuilder UseBarcodeScanning(this MauiAppBuilder builder) => builder;
}
