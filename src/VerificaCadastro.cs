/*
 * Holds the result of checking a customer's registration: whether there is a phone and its
 * message, the registration status, an ok flag, the id and the email.
 */
namespace LanbeVik
{
    public class VerificaCadastro
    {
        public bool TemTelefone { get; set; }

        public string TelefoneMessage { get; set; }

        public string StatusCadastro { get; set; }

        public bool CadastroOk { get; set; }

        public string IdCliente { get; set; }

        public string Email { get; set; }


    }
}
