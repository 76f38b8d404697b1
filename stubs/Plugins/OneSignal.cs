// Stand-in for the OneSignal push-notification SDK, which no registry here serves and which is
// not rebuilt: initialising it does nothing.
namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public OneSignal StartInit(string appId) => this;

        public void EndInit()
        {
        }
    }
}
