// Stand-in for Java's File: a path.
namespace Java.IO;

public class File(string path)
{
    public string AbsolutePath => Path.GetFullPath(path);
}
