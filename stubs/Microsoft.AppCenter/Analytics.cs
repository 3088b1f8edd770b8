// Stand-in for Microsoft.AppCenter.Analytics: the service type the app passes to AppCenter.Start.
// Here it does nothing.
namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}
