/*
 * Draws a dashed rectangle outline inside a GraphicsView. The view exposes bindable properties,
 * and each one copies its value into a single private drawable and then calls Invalidate, so Draw
 * runs again with the new settings. The dash pattern comes in as a comma-separated string and is
 * parsed into floats before it reaches the drawable. The drawable's initial values match the
 * bindable defaults, so the first draw looks right before any property is set.
 */
using Microsoft.Maui.Graphics;

namespace OblaDor.Maui.Controls;

class DottedRectangleDrawable : IDrawable
{
    public Color StrokeColor { get; set; } = Colors.Yellow;
    public float StrokeThickness { get; set; } = 2;
    public float[] DashPattern { get; set; } = [2, 2];
    public float CornerRadius { get; set; } = 0;

    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        // Saving the state here and restoring it at the end keeps the stroke color, size and dash
        // pattern from carrying over to other drawing on the same canvas.
        canvas.SaveState();
        canvas.StrokeColor = StrokeColor;
        canvas.StrokeSize = StrokeThickness;
        canvas.StrokeDashPattern = DashPattern;

        // The stroke is centred on the path, so the rectangle is inset by half the stroke on every
        // side to keep the outer half from being clipped. With a thickness of 2 on a 100x50 area,
        // the rect is (1, 1, 98, 48). Only the dirtyRect's width and height are used, and the
        // origin is fixed at halfStroke.
        float halfStroke = StrokeThickness / 2;
        var drawRect = new RectF(
            halfStroke,
            halfStroke,
            dirtyRect.Width - (halfStroke * 2),
            dirtyRect.Height - (halfStroke * 2)
        );

        // A zero or negative radius draws square corners.
        if (CornerRadius > 0)
            canvas.DrawRoundedRectangle(drawRect, CornerRadius);
        else
            canvas.DrawRectangle(drawRect);

        canvas.RestoreState();
    }
}

public class DottedRectangleView : GraphicsView
{
    public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(
        nameof(StrokeColor),
        typeof(Color),
        typeof(DottedRectangleView),
        defaultValue: Colors.Yellow,
        propertyChanged: (b, _, _) => ((DottedRectangleView)b).UpdateDrawable()
    );

    public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(
        nameof(StrokeThickness),
        typeof(float),
        typeof(DottedRectangleView),
        defaultValue: 2f,
        propertyChanged: (b, _, _) => ((DottedRectangleView)b).UpdateDrawable()
    );

    public static readonly BindableProperty DashPatternProperty = BindableProperty.Create(
        nameof(DashPattern),
        typeof(string),
        typeof(DottedRectangleView),
        defaultValue: "2,2",
        propertyChanged: (b, _, _) => ((DottedRectangleView)b).UpdateDashPattern()
    );

    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
        nameof(CornerRadius),
        typeof(float),
        typeof(DottedRectangleView),
        defaultValue: 0f,
        propertyChanged: (b, _, _) => ((DottedRectangleView)b).UpdateDrawable()
    );

    /// <summary>
    /// There is one drawable per view. The constructor assigns it to Drawable, and all later
    /// updates change it in place instead of replacing it.
    /// </summary>
    private readonly DottedRectangleDrawable _drawable = new();

    public DottedRectangleView()
    {
        Drawable = _drawable;
        // A transparent background means only the dashed outline is painted.
        BackgroundColor = Colors.Transparent;
        HorizontalOptions = LayoutOptions.Center;
        VerticalOptions = LayoutOptions.Center;
    }

    public Color StrokeColor
    {
        get => (Color)GetValue(StrokeColorProperty);
        set => SetValue(StrokeColorProperty, value);
    }

    public float StrokeThickness
    {
        get => (float)GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    public string DashPattern
    {
        get => (string)GetValue(DashPatternProperty);
        set => SetValue(DashPatternProperty, value);
    }

    public float CornerRadius
    {
        get => (float)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    private void UpdateDashPattern()
    {
        // Entries are trimmed, and empty ones are dropped. An entry that fails to parse becomes 0,
        // and then every non-positive value is filtered out. For example, "4, x, 0, 2" gives [4,
        // 2].
        var parts = DashPattern.Split(
            ',',
            StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries
        );

        // convert into float array
        var pattern = parts
            .Select(p =>
            {
                return float.TryParse(p, out var value) ? value : 0;
            })
            .Where(f => f > 0)
            .ToArray();

        // If fewer than two valid values remain, such as for "5" or "a,b", the previous pattern is
        // kept. Invalidate still runs.
        if (pattern.Length >= 2)
        {
            _drawable.DashPattern = pattern;
        }

        Invalidate();
    }

    /// <summary>
    /// This is shared by the color, thickness and radius callbacks. It copies all three values
    /// whichever one changed, so the drawable always matches the view.
    /// </summary>
    void UpdateDrawable()
    {
        _drawable.StrokeColor = StrokeColor;
        _drawable.StrokeThickness = StrokeThickness;
        _drawable.CornerRadius = CornerRadius;
        Invalidate();
    }
}
