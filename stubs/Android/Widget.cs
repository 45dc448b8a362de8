// Stand-in for Android's FrameLayout: keeps the views added to it.
namespace Android.Widget;

public class FrameLayout : Android.Views.View
{
    public List<Android.Views.View> Children { get; } = [];

    /// <summary>
    /// The layout parameters are ignored here, unlike Android, which applies them to the child.
    /// </summary>
    public void AddView(Android.Views.View child, LayoutParams layoutParams) => Children.Add(child);

    public void RemoveView(Android.Views.View child) => Children.Remove(child);

    public class LayoutParams
    {
        public const int MatchParent = -1;

        public LayoutParams(int width, int height) { }
    }
}
