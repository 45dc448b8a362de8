// Stand-in for Xamarin.Android's binding attributes and handle ownership.
namespace Android.Runtime;

[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
public class GeneratedEnumAttribute : Attribute;

public enum JniHandleOwnership { DoNotTransfer }
