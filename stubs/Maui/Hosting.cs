// Stand-in for MAUI's app builder: makes the app's Application when Android starts it.
using Microsoft.Maui.Controls;

namespace Microsoft.Maui.Hosting;

public class MauiApp(Func<Application> create)
{
    public static MauiAppBuilder CreateBuilder() => new();

    internal Application CreateApplication() => create();
}

public class MauiAppBuilder
{
    Func<Application>? _create;

    public MauiAppBuilder UseMauiApp<TApp>() where TApp : Application, new()
    {
        _create = () => new TApp();
        return this;
    }

    public MauiApp Build() => new(_create!);
}
