// Stand-in for CommunityToolkit.Maui (not served here): only the members the app calls.
// A toast is written out as one line, "TOAST <text>", where the device stand-in writes.
namespace CommunityToolkit.Maui.Alerts
{
    public class Toast
    {
        public string Text { get; private set; } = "";

        public static Toast Make(string message)
        {
            return new Toast { Text = message };
        }

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine("TOAST " + Text);
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}
