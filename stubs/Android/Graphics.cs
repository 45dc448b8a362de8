// Stand-in for Android's colour value.
namespace Android.Graphics;

public readonly record struct Color(uint Argb)
{
    public static Color Black => new(0xFF000000);
}
