/*
 * Holds static and instance helpers for HTTP calls, for waiting on the Facebook login state and
 * for stripping accents. HttpGetString and PostHttpPedido each build their own HttpClient on the
 * native message handler. Both turn any exception into a null result, so callers test for null or
 * blank text instead of catching.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TwinTechs.Controls;
using Xamarin.Forms;
using System.Windows;
using LanbeVik.Control.Dados;
using Newtonsoft.Json;

namespace LanbeVik
{
	public class Controle
	{

		public Controle ()
		{
		}



		/// <summary>
		/// Http Get Request 
		/// </summary>
		/// <returns>The http get string.</returns>
		/// <param name="url">URL.</param>
		public async Task<string> HttpGetString(string url)
		{
			using var client = new HttpClient (new ModernHttpClient.NativeMessageHandler ());
			// Any failure, from the connection to reading the body, returns null. An HTTP error
			// status does not throw in GetAsync, so the body of an error reply is returned as
			// text.
			try
			{

				using var response = await client.GetAsync(url);
				return await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				return null;
			}



		}

		public static async Task<string> PostHttpPedido()
		{
			try {
				var trackHandle = Xamarin.Insights.TrackTime("Tempo para enviar pedido");
				trackHandle.Start();

				string pedido = JsonConvert.SerializeObject(new PedidoEnvio ());

				using var client = new HttpClient (new ModernHttpClient.NativeMessageHandler ());
				var values = new List<KeyValuePair<string, string>>();

				values.Add(new KeyValuePair<string, string>("jsonString", pedido));
				// The order goes as form fields: jsonString holds a freshly serialized PedidoEnvio
				// and id_restaurante is fixed at 1.
				values.Add(new KeyValuePair<string, string>("id_restaurante", "1"));

				using var response = await client.PostAsync("https://pedidos.example/jsonwebservice/processapedido.aspx", new FormUrlEncodedContent(values));
				var r = await response.Content.ReadAsStringAsync();

				trackHandle.Stop ();
				return r;
			} catch(Exception e) {
				return null;
			}

		}


		[Obsolete("Use o GraphFacebook.SetCliente e use o retorno para verificar erros em caso de expiração do token.")]
		public static async Task<Info> EsperaGraphFacebook() {
			// Polls every 200 ms until the shared login status leaves Carregando, then returns
			// that same shared Info object.
			while (GraphFacebook.infoSetCliente.Status == EnumStatusLogin.Carregando) {
				await Task.Delay(200);
			}

			return GraphFacebook.infoSetCliente;
		}


		public static string TirarAcento(string palavra) {
			// Starts as null, so an empty input returns null rather than an empty string.
			string resultado = null;


			// The two strings are parallel: the character at index i of comAcentos maps to the one
			// at index i of semAcentos. For example 'ç' sits at index 22 and maps to 'c', so both
			// strings must keep the same order and length.
			string comAcentos = "áàãâäéèêëíìîïóòõôöúùûüçÁÀÃÂÄÉÈÊËÍÌÎÏÓÒÕÖÔÚÙÛÜÇ";
			string semAcentos = "aaaaaeeeeiiiiooooouuuucAAAAAEEEEIIIIOOOOOUUUUC";

			for (int i = 0; i < palavra.Length; i++){
				if (comAcentos.IndexOf(Convert.ToChar(palavra.Substring(i, 1))) >= 0){
					int comAcento = comAcentos.IndexOf(Convert.ToChar(palavra.Substring(i, 1)));
					resultado += semAcentos.Substring(comAcento, 1);
				}
				else
				{
					resultado += palavra.Substring(i, 1);
				}
			}

			return resultado;
		}
	}
}
