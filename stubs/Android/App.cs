// Stand-in for Android's app classes: the app context, the activity's lifecycle as Android drives it,
// and the manifest attributes.
using Android.Content;
using Android.OS;
using Android.Runtime;
using Stubs;

namespace Android.App;

public class Application : Context
{
    public Application(IntPtr handle, JniHandleOwnership ownership) { }

    public static Context Context { get; } = new();

    public virtual void OnCreate() { }
}

public class Activity : Context
{
    public Android.Views.Window Window { get; } = new();

    public Intent? Intent { get; private set; }

    public bool IsFinishing { get; private set; }

    protected virtual void OnCreate(Bundle? savedInstanceState) { }

    protected virtual void OnNewIntent(Intent? intent) { }

    public virtual void OnBackPressed() => Finish();

    public void Finish()
    {
        IsFinishing = true;
        StubDevice.Print("activity finished");
    }

    /// <summary>Android starts the activity with the intent that launched it.</summary>
    public void Create(Intent intent)
    {
        Intent = intent;
        OnCreate(null);
    }

    /// <summary>Android hands a single-top activity that is running a new intent.</summary>
    public void NewIntent(Intent intent) => OnNewIntent(intent);
}

[AttributeUsage(AttributeTargets.Class)]
public class ApplicationAttribute : Attribute;

[AttributeUsage(AttributeTargets.Class)]
public class ActivityAttribute : Attribute
{
    public bool MainLauncher { get; set; }
    public Android.Content.PM.LaunchMode LaunchMode { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public class ServiceAttribute : Attribute
{
    public bool Exported { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public class IntentFilterAttribute(string[] actions) : Attribute
{
    public string[] Actions => actions;
}
