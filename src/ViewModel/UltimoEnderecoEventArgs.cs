/*
 * Plain data carriers for address lookups: UltimoEndereco holds address fields as strings, and two
 * EventArgs types carry either a neighbourhood suggestion or a search result with a message, found
 * flag and address.
 */
using System;

namespace LanbeVik.ViewModel
{
	public class UltimoEndereco
	{
		public string Cidade { get; set; }
		public string Bairro { get; set; }
		public string Logradouro { get; set; }
		public string Numero { get; set; }
		public string Observacao { get; set; }
	}

	public class SugestaoBairroEventArgs : EventArgs
	{
		public string SugestaoBairro { get; set; }
	}

	public class BuscaEnderecoEventArgs : EventArgs
	{
		public string Mensagem { get; set; }
		public bool Encontrado { get; set; }
		public UltimoEndereco Endereco { get; set; }
	}
}
