// Stand-in for Java's base object, which the bridges and services derive from.
namespace Java.Lang;

public class Object;
