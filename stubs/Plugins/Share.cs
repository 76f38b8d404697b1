// Stand-in for the Plugin.Share plug-in, which no registry here serves: the share sheet prints the
// title and the text it is handed.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public class ShareOptions
    {
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static ShareSheet Current { get; } = new ShareSheet();
    }

    public class ShareSheet
    {
        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            Console.WriteLine($"SHARE {message.Title}: {message.Text}");
            return Task.FromResult(true);
        }
    }
}
