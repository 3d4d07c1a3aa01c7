/*
 * Event data for an alert: title, message and cancel-button text.
 */
using System;

namespace LanbeVik.ViewModel
{
	public class AlertaEventArgs : EventArgs
	{
		public string Titulo { get; set; }
		public string Mensagem { get; set; }
		public string Cancelar { get; set; }
	}
}
