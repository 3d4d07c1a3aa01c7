/*
 * Holds the registration saved on the device: client id, Facebook-login flag, email, password and
 * notification choice.
 */
namespace LanbeVik.Model
{
    /// <summary>
    /// Cadastro salvo no aparelho (configapp.json)
    /// </summary>
    public class ConfiguracaoApp
    {
        public string IdCliente { get; set; }
        public bool LoginFacebook { get; set; }
        public string Email { get; set; }
        public string Senha { get; set; }
        public bool RecebeNotificacoes { get; set; }
    }
}
