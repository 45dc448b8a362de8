/*
 * Gives the MAUI application its window, which shows a SiteWebPage.
 */
using Microsoft.Maui.Controls;
using MyChessClub.Mobile.Views;

namespace MyChessClub.Mobile;

public class App : Application
{
    protected override Window CreateWindow(IActivationState? activationState) => new(new SiteWebPage());
}
