/*
 * Builds the MAUI app host with App as its application class.
 */
using Microsoft.Maui.Hosting;

namespace MyChessClub.Mobile;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp() => MauiApp.CreateBuilder().UseMauiApp<App>().Build();
}
