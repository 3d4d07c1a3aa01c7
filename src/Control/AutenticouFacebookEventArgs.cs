/*
 * Carries a Facebook access token and its expiry, given both as seconds and as a date.
 */
using System;

namespace LanbeVik.Control
{
	public class AutenticouFacebookEventArgs : EventArgs
	{
		public String Token { get; set; } 
		public int ExpireInSec { get; set; } 
		public DateTime DataExpiracao { get; set; }
	}
}
