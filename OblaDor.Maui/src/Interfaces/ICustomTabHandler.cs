/*
 * Lets a tab handler react to a TabType being selected and report the outcome as a bool.
 */
using OblaDor.Maui.Application.Enums;

namespace OblaDor.Maui.Interfaces;

public interface ICustomTabHandler
{
    #region Methods

    bool OnTabSelected(TabType tabType);

    #endregion
}
