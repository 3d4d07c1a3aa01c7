namespace LanbeVik.Control.Dados
{
	/// <summary>
	/// Status do Info de login: 0 carregando, 1 sucesso, -1 falha
	/// </summary>
	public static class EnumStatusLogin
	{
		public const int Carregando = 0;
	}
}
