/*
 * Defines the client data model, an email variant with a password, and a Facebook variant with a
 * token, pictures and permission flags, plus classes shaped like a Facebook Graph "me" response.
 * GraphFacebook.SetCliente fetches that response with a token and copies its fields into the
 * shared Aplicativo.ClienteFb. It reports progress through one static Info object that every call
 * reuses.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using LanbeVik.Control.Dados;

using Xamarin.Forms;

namespace LanbeVik
{
    public class Cliente
    {
        public string Nome { get; set; }
        public string Sobrenome { get; set; }
        public string Telefone { get; set; }
        public string Email { get; set; }

        public bool IsFacebookUser { get; set; }
        public string IdCliente { get; set; }

        public string Rua { get; set; }
        public string Cidade { get; set; }
        public string Bairro { get; set; }
        public string NumeroRua { get; set; }
        public string Estado { get; set; }
        public string CEP { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string ObsEndereco { get; set; }
        public bool PedidoPendente { get; set; }

        public bool IsEnderecoSet;
        public int EmailValidado { get; set; }
        public bool EstaLogado { get; set; }
    }

    public class ClienteEmail : Cliente
    {

        public string Senha { get; set; }
    }

    public class ClienteFacebook : Cliente
    {
        public string Token { get; set; }
        private string _profilePicture;

        public string Id { get; set; }
        /// <summary>
        /// A null, empty or whitespace picture falls back to a fixed placeholder image URL;
        /// string.Format has no arguments here and returns the text unchanged.
        /// </summary>
        public string ProfilePicture { get { if (string.IsNullOrWhiteSpace(_profilePicture)) return string.Format("http://cdn.example/aplicativos_imagem/user-nopic.png"); else return _profilePicture; } set { _profilePicture = value; }  }
        public string CoverPicture { get; set; }
        public bool PermissaoPerfil { get; set; }
        public bool PermissaoEmail { get; set; }
        public bool PermissaoAmigos { get; set; }

        public string GraphJson { get; set; }
        public LanbeVik.Model.AcessoFacebook AcessoFacebook { get; set; }

    }

    public class GraphFacebook
    {
        public static bool JaBaixou = false;
        public Picture picture { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public Cover cover { get; set; }
        public string id { get; set; }
        public Permissions permissions { get; set; }
        /// <summary>
        /// Shared result object: each SetCliente call mutates and returns this same instance, so a
        /// caller holding an earlier result sees later status changes, and overlapping calls
        /// overwrite each other. Status 0 means not yet run.
        /// </summary>
        public static Info infoSetCliente = new Info() { Status = 0, Message = "Ainda não definido." };

        [Obsolete("Não é recomendado usar 'Cliente Side'. Use o ControleConfiguracaoAutenticacaoApp.AutenticaComFacebook() para fazer a autenticação Server Side")]
        public async static Task<Info> SetCliente(string token)
        {
            try
            {
                // Status moves from Carregando while loading to 1 on success, or to -1 on an empty
                // response or any exception.
                infoSetCliente.Status = EnumStatusLogin.Carregando;
                infoSetCliente.Message = "Carregando...";
                Aplicativo.ClienteFb.Token = token;
                // Times only the Graph request, with Xamarin.Insights.
                var timer = Xamarin.Insights.TrackTime("Tempo para obter Facebook Graph");
                timer.Start();
				// Asks the Graph API, in one request, for the token owner's large picture, email,
				// names, cover and permissions.
				var json = await new Controle().HttpGetString("https://graph.facebook.com/me?fields=picture.type(large),email,first_name,last_name,cover,permissions&access_token=" + Aplicativo.ClienteFb.Token);
                timer.Stop();
                // A null or blank body stops here before deserializing, and Aplicativo.ClienteFb
                // is left unchanged apart from the token set above.
                if (string.IsNullOrWhiteSpace(json))
                {
                    infoSetCliente.Status = -1;
                    infoSetCliente.Message = "Erro ao obter dados do facebook.";
                    return infoSetCliente;
                }
                var graph = JsonConvert.DeserializeObject<GraphFacebook>(json);
                Aplicativo.ClienteFb.Nome = graph.first_name;
                Aplicativo.ClienteFb.Sobrenome = graph.last_name;
                Aplicativo.ClienteFb.Email = graph.email;
                Aplicativo.ClienteFb.IsFacebookUser = true;
                Aplicativo.ClienteFb.GraphJson = json;
                // Assumes the response has picture.data and, later, permissions.data. If either is
                // missing, the NullReferenceException lands in the catch below and the method
                // returns -1, keeping the fields already copied.
                Aplicativo.ClienteFb.ProfilePicture = graph.picture.data.url;
                Aplicativo.ClienteFb.Id = graph.id;
                GASConnect.Track_App_Event("Logado", string.Format("{0} {1} - {2}", Aplicativo.ClienteFb.Nome, Aplicativo.ClienteFb.Sobrenome, Aplicativo.ClienteFb.Email));
                // Permission names are matched case-sensitively, and only "email", "user_friends"
                // and "public_profile" are read. Any status other than "granted" (for example
                // "declined") sets the flag false, and a permission absent from the list leaves
                // its flag at its previous value.
                foreach (var permissao in graph.permissions.data)
                {
                    if (string.Compare("email", permissao.permission) == 0)
                    {
                        if (string.Compare("granted", permissao.status) == 0)
                            Aplicativo.ClienteFb.PermissaoEmail = true;
                        else
                            Aplicativo.ClienteFb.PermissaoEmail = false;
                    }
                    else if (string.Compare("user_friends", permissao.permission) == 0)
                    {
                        if (string.Compare("granted", permissao.status) == 0)
                            Aplicativo.ClienteFb.PermissaoAmigos = true;
                        else
                            Aplicativo.ClienteFb.PermissaoAmigos = false;
                    }
                    else if (string.Compare("public_profile", permissao.permission) == 0)
                    {
                        if (string.Compare("granted", permissao.status) == 0)
                            Aplicativo.ClienteFb.PermissaoPerfil = true;
                        else
                            Aplicativo.ClienteFb.PermissaoPerfil = false;
                    }
                }
                infoSetCliente.Status = 1;
                infoSetCliente.Message = "Dados obtidos com sucesso!";
                return infoSetCliente;
            }
            catch (Exception e)
            {
                infoSetCliente.Status = -1;
                infoSetCliente.Message = "Erro ao obter os dados!\n" + e.Message;
                return infoSetCliente;
            }
        }
    }

    /// <summary>
    /// Mirrors picture.data in the Graph JSON: the image URL and whether it is a default
    /// silhouette.
    /// </summary>
    public class Data
    {
        public bool is_silhouette { get; set; }
        public string url { get; set; }
    }

    public class Picture
    {
        public Data data { get; set; }
    }

    public class Cover
    {
        public string id { get; set; }
        public int offset_y { get; set; }
        public string source { get; set; }
    }

    /// <summary>
    /// One entry of permissions.data: a permission name and its status string.
    /// </summary>
    public class Datum
    {
        public string permission { get; set; }
        public string status { get; set; }
    }

    public class Permissions
    {
        public List<Datum> data { get; set; }
    }

}
