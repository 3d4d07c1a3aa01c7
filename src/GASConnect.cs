/*
 * Reports app usage to analytics. Each static method builds a new GoogleAnalytics client from the
 * shared constants and passes along the current customer's IdCliente, so Aplicativo.ClienteFb must
 * be set before any call.
 */
namespace LanbeVik
{
    //Google analytics personalizado
    public class GASConnect
    {
        private const string TrackingId = "YOUR_TRACKING_ID";           
        private const string AppName = "RenvoTor";
        private const string AppVersion = "3.0.0.0";

        public static void Track_App_Page(string PageNameToTrack)
        {


            var GA = new GoogleAnalytics(TrackingId, AppName, AppVersion, "", "");

            GA.TrackPage(Aplicativo.ClienteFb.IdCliente, PageNameToTrack);

        }



        public static void Track_App_Event(string GAEventCategory, string EventToTrack)
        {
            // Event calls pass "PtId" and "XFId" as the last two constructor arguments, where page
            // tracking passes empty strings.
            var GA = new GoogleAnalytics(TrackingId, AppName, AppVersion, "PtId", "XFId");

            GA.TrackEvent(Aplicativo.ClienteFb.IdCliente, GAEventCategory, EventToTrack, null, int.MinValue);

        }

        public static void Track_App_Exception(string ExceptionMessageToTrack, bool isFatalException)
        {
            var GA = new GoogleAnalytics(TrackingId, AppName, AppVersion, "", "");
         
        }

    }
}
