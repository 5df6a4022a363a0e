/*
 * Lists, for display, every public constant string field of JuniperGlyphs as a Glyph made from the
 * field's name and the first character of its value. GoBack pops the page.
 */
using System.Reflection;
using CommunityToolkit.Mvvm.Input;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Constants;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

/// <summary>
/// Developer tool: every glyph of <see cref="JuniperGlyphs"/>.
/// </summary>
public partial class GlyphsPageModel : BasePageModel, ITransientViewModel
{
    private readonly IAppNavigation _appNavigation;

    public GlyphsPageModel(ILogger<GlyphsPageModel> logger, IDataSourceManager dataSourceManager,
        IAlertService alertService, IAppNavigation appNavigation)
        : base(logger, dataSourceManager, alertService)
    {
        _appNavigation = appNavigation;
    }

    /// <summary>
    /// Built once per instance by reflection. Only literal string fields count, so a static
    /// readonly field or a constant of another type is skipped. Only the first character of each
    /// value is kept, so a two-character value shows just its first character.
    /// </summary>
    public IList<Glyph> AllGlyphs { get; } = typeof(JuniperGlyphs)
        .GetFields(BindingFlags.Public | BindingFlags.Static)
        .Where(field => field.IsLiteral && field.FieldType == typeof(string))
        .Select(field => new Glyph(field.Name, ((string)field.GetRawConstantValue()!)[0]))
        .ToList();

    [RelayCommand]
    private void GoBack() => _appNavigation.Pop();
}
