// Stand-in for MAUI Essentials' share sheet: prints what the sheet shows.
using Stubs;

namespace Microsoft.Maui.ApplicationModel.DataTransfer;

public class ShareTextRequest
{
    public string? Uri { get; set; }
    public string? Text { get; set; }
    public string? Title { get; set; }
}

public class Share
{
    public static Share Default { get; } = new();

    public Task RequestAsync(ShareTextRequest request)
    {
        StubDevice.Print($"share sheet: {request.Title} | {request.Text} | {request.Uri}");
        return Task.CompletedTask;
    }
}
