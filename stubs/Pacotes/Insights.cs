// Stand-in for Xamarin.Insights (the analytics service is not served): each call is written to the output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin
{
    public static class Insights
    {
        public class TrackHandle
        {
            readonly string nome;
            DateTime inicio;

            public TrackHandle(string nome)
            {
                this.nome = nome;
            }

            public void Start()
            {
                inicio = DateTime.Now;
            }

            public void Stop()
            {
                Console.WriteLine("[Insights] tempo \"{0}\": {1:0} ms", nome, (DateTime.Now - inicio).TotalMilliseconds);
            }
        }

        public static void Track(string trilha, Dictionary<string, string> dados)
        {
            Console.WriteLine("[Insights] track \"{0}\" {1}", trilha, Texto(dados));
        }

        public static TrackHandle TrackTime(string nome)
        {
            return new TrackHandle(nome);
        }

        public static void Identify(string usuario, Dictionary<string, string> dados)
        {
            Console.WriteLine("[Insights] identify \"{0}\" {1}", usuario, Texto(dados));
        }

        static string Texto(Dictionary<string, string> dados)
        {
            return dados == null ? "" : string.Join(", ", dados.Select(par => par.Key + "=" + par.Value));
        }
    }
}
