/*
 * Holds app-wide state in static members: the neighborhood price list, the current restaurant,
 * Facebook client, order and pending order, plus flags that other screens read. The lowercase
 * instance properties are separate storage from the static members with similar names, so setting
 * one does not change the other.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LanbeVik.Control;
using LanbeVik.Model;
using Xamarin.Forms;

namespace LanbeVik
{
    public class Aplicativo
    {
        public static List<PrecoBairro> ListPrecoBairro { get; set; }
        /// <summary>
        /// Builds a new list on every read, in ListPrecoBairro order with duplicates kept; a null
        /// source gives an empty list rather than null.
        /// </summary>
        public static List<string> ListBairrosNomes
        {
            get
            {
                if (ListPrecoBairro == null) return new List<string>();
                var lista = new List<string>();
                foreach (var precoBairro in ListPrecoBairro)
                {
                    lista.Add(precoBairro.Nome);
                }
                return lista;
            }
        }

        public static string MobileOS
        {
            get
            {
                // Any platform other than Android is reported as "iOS".
                if (Device.OS == TargetPlatform.Android) return "Android";
                return "iOS";
            }
        }
        public static string AppVersion
        {
            get
            {
                return "23.02.2016";
            }
        }
        public Restaurante restaurante { get; set; }
        public ClienteFacebook clienteFb { get; set; }
        public Pedido pedido { get; set; }
        public PedidoPendente pedidoPendente { get; set; }

        public List<PrecoBairro> listPrecoBairro { get; set; }
        public static bool ExibeInicioPedidosRealizados { get; set;  } = true;

        public static Restaurante Restaurante = new Restaurante();
        public static ClienteFacebook ClienteFb = new ClienteFacebook();
        public static Pedido Pedido = new Pedido();
        public static PedidoPendente PedidoPendente = new PedidoPendente();

        public static bool PedidoFeito { get; set; }
    }
}
