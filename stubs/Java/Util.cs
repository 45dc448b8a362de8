// Stand-in for Java's Locale: a language and country.
namespace Java.Util;

/// <summary>
/// The language and country are kept as given, unlike Java, which lowercases the language and
/// uppercases the country.
/// </summary>
public class Locale(string language, string country)
{
    public static Locale Us { get; } = new("en", "US");

    public string Language => language;
    public string Country => country;
}
