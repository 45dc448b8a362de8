// Stand-in for Xamarin.Android's Export attribute: the name the page's script calls a method by.
namespace Java.Interop;

[AttributeUsage(AttributeTargets.Method)]
public class ExportAttribute(string name) : Attribute
{
    public string Name => name;
}
