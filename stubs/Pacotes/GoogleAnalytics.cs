// Stand-in for the Google Analytics client that GASConnect uses (the service is not reached):
// each page and event is written to the output.
using System;

namespace LanbeVik
{
    public class GoogleAnalytics
    {
        readonly string trackingId;

        public GoogleAnalytics(string trackingId, string appName, string appVersion, string ptId, string xfId)
        {
            this.trackingId = trackingId;
        }

        public void TrackPage(string idCliente, string pagina)
        {
            Console.WriteLine("[GoogleAnalytics {0}] pagina \"{1}\" cliente {2}", trackingId, pagina, idCliente);
        }

        public void TrackEvent(string idCliente, string categoria, string evento, string rotulo, int valor)
        {
            Console.WriteLine("[GoogleAnalytics {0}] evento {1}: \"{2}\" cliente {3}", trackingId, categoria, evento, idCliente);
        }
    }
}
