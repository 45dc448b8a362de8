// Stand-in for Android's views and window: keeps the system-bar flags (and, in Android.Widget, the
// custom views) so that the screen can be printed.
using Stubs;

namespace Android.Views;

public class View
{
    SystemUiFlags _systemUiFlags;

    public Android.Graphics.Color Background { get; private set; }

    public void SetBackgroundColor(Android.Graphics.Color color) => Background = color;

    public SystemUiFlags SystemUiFlags
    {
        get => _systemUiFlags;
        set
        {
            if (value != _systemUiFlags)
                StubDevice.Print("system bars: " + (value.HasFlag(SystemUiFlags.Fullscreen) ? "hidden" : "shown"));
            _systemUiFlags = value;
        }
    }
}

[Flags]
public enum SystemUiFlags
{
    Visible = 0, HideNavigation = 0x2, Fullscreen = 0x4, LayoutStable = 0x100, ImmersiveSticky = 0x1000
}

public class Window
{
    public View DecorView { get; } = new Android.Widget.FrameLayout();

    /// <summary>Android 11 and later only: none on the older Android this build runs as.</summary>
    public IWindowInsetsController? InsetsController => null;
}

public interface IWindowInsetsController
{
    int SystemBarsBehavior { get; set; }
    void Hide(int types);
    void Show(int types);
}

public enum WindowInsetsControllerBehavior { ShowTransientBarsBySwipe = 2 }

public class WindowInsets
{
    public static class Type
    {
        public static int SystemBars() => 0x7;
    }
}
