/*
 * Holds one exhibitor's profile data for display, with each private field turned into a
 * change-notifying public property by the MVVM Toolkit source generator.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.ViewModels;


namespace OblaDor.Maui.Models;

[ObservableObject]
public partial class ExhibitorTab
{
    [ObservableProperty]
    private string exhibitorDescription;

    /// <summary>
    /// Only assigning a new list raises a change notification; adding to or removing from an
    /// existing List does not.
    /// </summary>
    [ObservableProperty]
    private List<string> productCategories;

    [ObservableProperty]
    private List<string> styles;

    [ObservableProperty]
    private List<string> pricePoints;

    [ObservableProperty]
    private List<string> specialProductOfferings;

    [ObservableProperty]
    private List<string> exhibitorBuyingPreferences;

    [ObservableProperty]
    private string contactName;

    [ObservableProperty]
    private string contactEmail;

    [ObservableProperty]
    private string companyWebsite;

    [ObservableProperty]
    private string contactPhoneNumber;

    [ObservableProperty]
    private string mailingAddress;

    [ObservableProperty]
    private List<ShowSpecial> showSpecials;

    /// <summary>
    /// A plain auto-property, so setting it raises no change notification, unlike the generated
    /// properties above.
    /// </summary>
    public ExhibitorProfilePageModel.ExhibitorTabType ExhibitorTabType { get; set; }
}
