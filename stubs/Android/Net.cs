// Stand-in for Android's Uri: an address kept as written.
namespace Android.Net;

public sealed class Uri
{
    readonly string _text;

    Uri(string text) => _text = text;

    public static Uri Parse(string text) => new(text);

    public override string ToString() => _text;
}
