using System.Reflection;
using System.Text.Json.Nodes;
using LanbeVik.Plataforma;
using Xamarin.Forms;
using Xunit;

// O app guarda seu estado em estáticos: um teste de cada vez
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanbeVik.Tests
{
    /// <summary>
    /// Põe o app num estado conhecido: servidor novo com os dados escolhidos, pasta pessoal vazia,
    /// estáticos do app zerados e o aparelho ligado como o Main do stubs/Plataforma o liga.
    /// </summary>
    public static class Cenario
    {
        static int porta = 5200;
        public static Servidor.Servidor Servidor { get; private set; }
        static StringWriter saida;
        static string dadosDoServidor;

        /// <summary>O que o servidor escreveu (pedidos recebidos, emails enviados)</summary>
        public static string SaidaDoServidor => saida.ToString();

        /// <summary>Dados do servidor com a promoção do tipo pedido valendo todos os dias</summary>
        public static string Dados(string tipoPromocao = "COMBINADO", Action<JsonObject> mudar = null)
        {
            var dados = JsonNode.Parse(File.ReadAllText(LanbeVik.Servidor.Servidor.DadosPadrao)).AsObject();
            foreach (var promocao in dados["Promocoes"].AsArray())
                promocao["DiasSemana"] = (string)promocao["Tipo"] == tipoPromocao ? "0,1,2,3,4,5,6" : "";
            mudar?.Invoke(dados);
            var arquivo = Path.Combine(Directory.CreateTempSubdirectory("lanbevik-dados").FullName, "dados.json");
            File.WriteAllText(arquivo, dados.ToJsonString());
            return arquivo;
        }

        /// <summary>Liga o servidor e o aparelho; com carregar, abre o app até a tela inicial</summary>
        public static void Iniciar(string tipoPromocao = "COMBINADO", Action<JsonObject> mudar = null, bool carregar = true, bool esperarInicio = true)
        {
            Servidor?.Parar();
            dadosDoServidor = Dados(tipoPromocao, mudar);
            saida = new StringWriter();
            LigarServidor("http://127.0.0.1:" + porta++);
            Environment.SetEnvironmentVariable("LANBEVIK_SERVIDOR", Servidor.Endereco);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("lanbevik-home").FullName);
            Telefone.iOS = false;
            Telefone.UsuarioFacebook = "100001";
            if (carregar) Reiniciar(esperarInicio); else SemApp();
        }

        static void LigarServidor(string endereco)
        {
            Servidor = new Servidor.Servidor(endereco, dadosDoServidor) { Saida = TextWriter.Synchronized(saida) };
            Servidor.Iniciar();
        }

        /// <summary>O servidor volta ao ar no mesmo endereço, com os mesmos dados ou outros (clientes e pedidos novos)</summary>
        public static void ReligarServidor(string dados = null)
        {
            dadosDoServidor = dados ?? dadosDoServidor;
            LigarServidor(Servidor.Endereco);
        }

        /// <summary>Fecha o app e abre de novo, com o mesmo servidor e os mesmos arquivos salvos</summary>
        public static void Reiniciar(bool esperarInicio = true, Action antesDeCarregar = null)
        {
            Telefone.Ligar();
            ZerarEstaticos();
            antesDeCarregar?.Invoke();
            while (Telefone.Respostas.TryDequeue(out _)) { }
            while (Telefone.Alertas.TryDequeue(out _)) { }
            Telefone.Carregar();
            if (esperarInicio)
                Assert.True(Telefone.Esperar(() => Telefone.PaginaAtual is CardapioPage || Telefone.PaginaAtual is PromocaoPage), Telefone.Tela);
        }

        /// <summary>Só a plataforma, sem app, para as regras que usam o Xamarin.Forms</summary>
        public static void SemApp()
        {
            Telefone.Ligar();
            ZerarEstaticos();
        }

        static List<(FieldInfo campo, object valor)> inicio;
        static readonly MethodInfo clonar = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object Copia(object valor)
        {
            if (valor == null || valor is string || valor.GetType().IsValueType) return valor;
            if (valor is BindableObject) return Activator.CreateInstance(valor.GetType());
            return clonar.Invoke(valor, null);
        }

        /// <summary>Os estáticos do app voltam ao valor com que o processo começou</summary>
        public static void ZerarEstaticos()
        {
            if (inicio == null)
            {
                inicio = new List<(FieldInfo, object)>();
                foreach (var tipo in typeof(App).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters && !t.Name.Contains('<')))
                {
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(tipo.TypeHandle);
                    foreach (var campo in tipo.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!campo.IsLiteral && !campo.IsInitOnly) inicio.Add((campo, Copia(campo.GetValue(null))));
                }
            }
            foreach (var (campo, valor) in inicio) campo.SetValue(null, Copia(valor));
        }

        public static void SalvarCadastro(string json)
        {
            new SaveAndLoad().SaveText("configapp.json", json);
        }

        /// <summary>O cadastro de email da Carla salvo no aparelho, como depois de um login</summary>
        public static void SalvarCadastroEmail(string id)
        {
            SalvarCadastro("{\"IdCliente\":\"" + id + "\",\"LoginFacebook\":false,\"Email\":\"carla@exemplo.com\",\"Senha\":\"segredo1\"}");
        }

        /// <summary>Um cliente cadastrado por email e já validado, pelo serviço; devolve o IdCliente</summary>
        public static string CadastrarEmail(string email = "carla@exemplo.com", string senha = "segredo1", string nome = "Carla+Dias")
        {
            Caixa($"/jsonwebservice/cadastraemail.aspx?email={email}&nome={nome}&telefone=22999990000&senha={senha}");
            var link = SaidaDoServidor.Split('\n').Last(l => l.Contains("validaemail.aspx")).Split(' ').Last().Trim();
            new HttpClient().GetStringAsync(link).Wait();
            var cliente = System.Text.Json.Nodes.JsonNode.Parse(Caixa($"/jsonwebservice/logarusandoemail.aspx?email={email}&senha={senha}"));
            return (string)cliente["IdCliente"];
        }

        /// <summary>O app com um cadastro de email salvo (como depois de um login), até o cardápio</summary>
        public static void EntrarComEmailSalvo(string tipoPromocao = "COMBINADO", Action<JsonObject> mudar = null)
        {
            Iniciar(tipoPromocao, mudar, carregar: false);
            var id = CadastrarEmail();
            SalvarCadastroEmail(id);
            Reiniciar();
            Assert.True(Telefone.Esperar(() => Aplicativo.ClienteFb.EstaLogado && Telefone.PaginasNaTela().Any(p => p is MasterPage)), Telefone.Tela);
        }

        /// <summary>Um token do Facebook do servidor para o usuário, como o diálogo de login o dá</summary>
        public static string TokenFacebook(string usuario)
        {
            var resposta = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
                .GetAsync(Servidor.Endereco + "/dialog/oauth/?client_id=x&redirect_uri=http://localhost/&scope=email&response_type=token&usuario=" + usuario).Result;
            return System.Web.HttpUtility.ParseQueryString(resposta.Headers.Location.Fragment.TrimStart('#'))["access_token"];
        }

        /// <summary>Um pedido que chega ao servidor, como o app o envia</summary>
        public static void PostarPedido(string json)
        {
            new HttpClient().PostAsync(Servidor.Endereco + "/jsonwebservice/processapedido.aspx", new FormUrlEncodedContent(
                new Dictionary<string, string> { ["jsonString"] = json, ["id_restaurante"] = "1" })).Wait();
        }

        /// <summary>Um pedido do servidor, como o caixa do restaurante o chama</summary>
        public static string Caixa(string caminhoEConsulta)
        {
            return new HttpClient().GetStringAsync(Servidor.Endereco + caminhoEConsulta).Result;
        }
    }
}
