// Stand-in for the servers the app talks to and that can't be had here: the restaurant's JSON web
// service (named by the app as pedidos.example, api.restaurante.example, orders.example and
// webservice.example), Facebook's sign-in dialog and graph (/dialog/oauth/, /me) and the mail
// service (/service1/EnviaEmail). Restaurant, menu, bairros, promotions, discounts and Facebook
// users come from a data file (dados.json beside it, or the one named when it starts); customers,
// tokens and orders live in memory while it runs. It binds to 127.0.0.1 only.
// The restaurant's side (its cashier) is played with two plain requests:
//   /caixa/atender?pedido=N&aceitar=true|false&motivo=...   accepts or refuses an order
//   /caixa/funcionamento?aberto=true|false                    opens or closes the restaurant
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

namespace LanbeVik.Servidor
{
    public class Servidor
    {
        class Cliente
        {
            public string IdCliente, Nome, Sobrenome, Email, Telefone, Senha, FacebookId, Token, DataExpiracaoToken, CodigoValidacao;
            public bool EmailValidado, RecebePush;
        }

        class Pedido
        {
            public int IdPedido;
            public string IdCliente, Estado = "PENDENTE", Mensagem = "Pedido recebido! Aguardando o restaurante.", DataRecebimento, DataAtendida = "";
            public JsonObject Envio;
        }

        readonly object trava = new object();
        readonly JsonObject dados;
        readonly List<Cliente> clientes = new List<Cliente>();
        readonly List<Pedido> pedidos = new List<Pedido>();
        readonly Dictionary<string, JsonObject> tokensFacebook = new Dictionary<string, JsonObject>();
        readonly HttpListener listener = new HttpListener();
        bool aberto;
        public string Endereco { get; }
        /// <summary>Onde o servidor escreve o que recebe e os emails que "envia"</summary>
        public TextWriter Saida { get; set; } = Console.Out;

        public Servidor(string endereco, string arquivoDados)
        {
            Endereco = endereco.TrimEnd('/');
            if (new Uri(Endereco).Host != "127.0.0.1")
                throw new ArgumentException("O servidor só atende em 127.0.0.1");
            dados = JsonNode.Parse(File.ReadAllText(arquivoDados)).AsObject();
            aberto = (bool)dados["restaurante"]["EstaAberto"];
            listener.Prefixes.Add(Endereco + "/");
        }

        public static string DadosPadrao => Path.Combine(AppContext.BaseDirectory, "dados.json");

        public static void Main(string[] args)
        {
            var servidor = new Servidor(args.Length > 0 ? args[0] : "http://127.0.0.1:5080", args.Length > 1 ? args[1] : DadosPadrao);
            servidor.Iniciar();
            Console.WriteLine("Servidor em {0} (Ctrl+C para parar)", servidor.Endereco);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Iniciar()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext contexto;
                    try { contexto = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Atender(contexto));
                }
            });
        }

        public void Parar()
        {
            listener.Close();
        }

        void Atender(HttpListenerContext contexto)
        {
            var resposta = contexto.Response;
            try
            {
                var q = HttpUtility.ParseQueryString(contexto.Request.Url.Query);
                if (contexto.Request.HttpMethod == "POST")
                {
                    using var leitor = new StreamReader(contexto.Request.InputStream, Encoding.UTF8);
                    q.Add(HttpUtility.ParseQueryString(leitor.ReadToEnd()));
                }
                string texto;
                lock (trava)
                {
                    texto = Responder(contexto.Request.Url.AbsolutePath.ToLowerInvariant(), q, resposta);
                }
                var bytes = Encoding.UTF8.GetBytes(texto ?? "");
                resposta.ContentType = "application/json; charset=utf-8";
                resposta.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Mostrar("erro: " + e.Message);
                resposta.StatusCode = 500;
            }
            resposta.Close();
        }

        string Responder(string caminho, NameValueCollection q, HttpListenerResponse resposta)
        {
            switch (caminho)
            {
                case "/getpromocaodia.aspx": return PromocaoDoDia(q["cliente"]);
                case "/jsonwebservice/getrestauranteinfo.aspx": return RestauranteInfo();
                case "/jsonwebservice/getrestaurantefuncionamento.aspx": return Json(Funcionamento(q["appversion"]));
                case "/jsonwebservice/verificacadastrofacebook.aspx": return Json(VerificaCadastro(ClienteFacebook(q["facebook"])));
                case "/jsonwebservice/updatefacebooktoken.aspx": return AtualizaToken(q);
                case "/jsonwebservice/getfacebookgraphwithtoken.aspx": return Perfil(BuscaCliente(q["cliente"])?.Token);
                case "/jsonwebservice/completa_cadastro_facebook.php": return CompletaCadastro(q);
                case "/jsonwebservice/registrapush.aspx": return RegistraPush(q["cliente"]);
                case "/jsonwebservice/cadastraemail.aspx": return CadastraEmail(q);
                case "/jsonwebservice/validaemail.aspx": return ValidaEmail(q["codigo"]);
                case "/jsonwebservice/logarusandoemail.aspx": return LogarUsandoEmail(q["email"], q["senha"]);
                case "/jsonwebservice/esquecisenha.aspx": return EsqueciSenha(q["email"]);
                case "/jsonwebservice/verificapedidopendente.aspx": return PedidoPendente(q["cliente"]);
                case "/jsonwebservice/processapedido.aspx": return ProcessaPedido(q["jsonString"]);
                case "/jsonwebservice/verificaandamentopedido.aspx": return Json(Andamento(BuscaPedido(q["pedido"])));
                case "/jsonwebservice/getpedidoscliente.aspx": return PedidosCliente(q["cliente"]);
                case "/jsonwebservice/getenderecoultimopedido.aspx": return UltimoEndereco(q["cliente"]);
                case "/dialog/oauth/": return DialogoFacebook(q, resposta);
                case "/me": return Perfil(q["access_token"]);
                case "/service1/enviaemail": return EnviaEmail(q["Json"]);
                case "/caixa/atender": return Atende(q);
                case "/caixa/funcionamento": return AbreFecha(q["aberto"]);
            }
            resposta.StatusCode = 404;
            return "";
        }

        static string Json(object valor) => JsonSerializer.Serialize(valor);

        Cliente BuscaCliente(string id) => clientes.FirstOrDefault(c => c.IdCliente == id && !string.IsNullOrEmpty(id));

        Cliente BuscaEmail(string email) => clientes.FirstOrDefault(c => string.Equals(c.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        Pedido BuscaPedido(string id) => pedidos.FirstOrDefault(p => p.IdPedido.ToString() == id);

        Cliente NovoCliente()
        {
            var cliente = new Cliente { IdCliente = (clientes.Count + 1).ToString() };
            clientes.Add(cliente);
            return cliente;
        }

        void Mostrar(string texto) => Saida.WriteLine("[servidor] " + texto);

        // ---- restaurante

        string PromocaoDoDia(string idCliente)
        {
            var dia = ((int)DateTime.Now.DayOfWeek).ToString();
            var promocao = dados["Promocoes"].AsArray()
                .FirstOrDefault(p => ((string)p["DiasSemana"]).Split(',').Contains(dia))?.DeepClone().AsObject()
                ?? new JsonObject { ["ListaItemPromocao"] = new JsonArray() };
            var email = BuscaCliente(idCliente)?.Email;
            var descontos = dados["Descontos"].AsObject();
            float valor = email != null && descontos.ContainsKey(email) ? (float)descontos[email] : 0;
            promocao["DescontoCliente"] = new JsonObject { ["Valor"] = valor };
            return promocao.ToJsonString();
        }

        string RestauranteInfo()
        {
            var restaurante = dados["restaurante"].DeepClone().AsObject();
            restaurante["EstaAberto"] = aberto;
            restaurante["DescricaoFuncionamento"] = DescricaoFuncionamento();
            return new JsonObject { ["restaurante"] = restaurante, ["listPrecoBairro"] = dados["listPrecoBairro"].DeepClone() }.ToJsonString();
        }

        string DescricaoFuncionamento() => (string)dados["Funcionamento"][aberto ? "Aberto" : "Fechado"];

        object Funcionamento(string versaoApp)
        {
            var formato = "dd.MM.yyyy";
            var minima = DateTime.ParseExact((string)dados["VersaoMinima"], formato, CultureInfo.InvariantCulture);
            var atualizar = !DateTime.TryParseExact(versaoApp, formato, CultureInfo.InvariantCulture, DateTimeStyles.None, out var versao) || versao < minima;
            return new
            {
                EstaAberto = aberto,
                DescricaoFuncionamento = atualizar ? "Atualize o aplicativo para fazer pedidos." : DescricaoFuncionamento(),
                Hora = DateTime.Now.ToString("HH:mm"),
                AtualizacaoNecessaria = atualizar
            };
        }

        string AbreFecha(string abrir)
        {
            aberto = abrir == "true";
            Mostrar("restaurante " + (aberto ? "aberto" : "fechado"));
            return DescricaoFuncionamento();
        }

        // ---- cadastro e login

        JsonObject UsuarioFacebook(string id) => dados["UsuariosFacebook"].AsArray().FirstOrDefault(u => (string)u["id"] == id)?.AsObject();

        Cliente ClienteFacebook(string idFacebook)
        {
            var cliente = clientes.FirstOrDefault(c => c.FacebookId == idFacebook && !string.IsNullOrEmpty(idFacebook));
            if (cliente == null)
            {
                var usuario = UsuarioFacebook(idFacebook);
                cliente = NovoCliente();
                cliente.FacebookId = idFacebook;
                cliente.Nome = (string)usuario?["first_name"];
                cliente.Sobrenome = (string)usuario?["last_name"];
                cliente.Email = (string)usuario?["email"];
                cliente.EmailValidado = true;
                Mostrar($"novo cliente {cliente.IdCliente} pelo facebook {idFacebook}");
            }
            return cliente;
        }

        static object VerificaCadastro(Cliente cliente)
        {
            var temTelefone = !string.IsNullOrWhiteSpace(cliente.Telefone);
            var ok = temTelefone && !string.IsNullOrWhiteSpace(cliente.Email);
            return new
            {
                TemTelefone = temTelefone,
                TelefoneMessage = temTelefone ? "" : "Cadastre seu celular",
                StatusCadastro = ok ? "Cadastro completo!" : "Cadastro incompleto: informe celular e email.",
                CadastroOk = ok,
                cliente.IdCliente,
                cliente.Email
            };
        }

        string CompletaCadastro(NameValueCollection q)
        {
            var cliente = ClienteFacebook(q["facebook"]);
            if (!string.IsNullOrWhiteSpace(q["telefone"])) cliente.Telefone = q["telefone"];
            if (!string.IsNullOrWhiteSpace(q["email"])) cliente.Email = q["email"];
            Mostrar($"cadastro do cliente {cliente.IdCliente}: {cliente.Telefone} {cliente.Email}");
            return Json(VerificaCadastro(cliente));
        }

        string AtualizaToken(NameValueCollection q)
        {
            var cliente = BuscaCliente(q["cliente"]);
            if (cliente == null) return "Cliente não encontrado";
            cliente.Token = q["token"];
            cliente.DataExpiracaoToken = q["dataexp"];
            return "ok";
        }

        string RegistraPush(string idCliente)
        {
            var cliente = BuscaCliente(idCliente);
            if (cliente == null) return "Cliente não encontrado";
            cliente.RecebePush = true;
            return "ok";
        }

        string CadastraEmail(NameValueCollection q)
        {
            if (BuscaEmail(q["email"]) != null)
                return "Este email já está cadastrado. Entre usando seu email e senha.";
            var cliente = NovoCliente();
            cliente.Email = q["email"].Trim();
            var nome = (q["nome"] ?? "").Trim().Split(' ', 2);
            cliente.Nome = nome[0];
            cliente.Sobrenome = nome.Length > 1 ? nome[1] : "";
            cliente.Telefone = q["telefone"];
            cliente.Senha = q["senha"];
            cliente.CodigoValidacao = Guid.NewGuid().ToString("N");
            Mostrar($"email para {cliente.Email}: valide seu cadastro em {Endereco}/jsonwebservice/validaemail.aspx?codigo={cliente.CodigoValidacao}");
            return $"Cadastro realizado! Enviamos para {cliente.Email} um link para validar seu email.";
        }

        string ValidaEmail(string codigo)
        {
            var cliente = clientes.FirstOrDefault(c => c.CodigoValidacao == codigo && codigo != null);
            if (cliente == null) return "Código inválido.";
            cliente.EmailValidado = true;
            return "Email validado! Entre no aplicativo com seu email e senha.";
        }

        string LogarUsandoEmail(string email, string senha)
        {
            var cliente = BuscaEmail(email);
            if (cliente == null || cliente.Senha == null || !cliente.EmailValidado)
                return Json(new { IdCliente = "", EmailValidado = 0 });
            if (cliente.Senha != senha)
                return Json(new { cliente.IdCliente, EmailValidado = 0 });
            return Json(new { cliente.IdCliente, cliente.Nome, cliente.Sobrenome, cliente.Email, cliente.Telefone, EmailValidado = 1 });
        }

        string EsqueciSenha(string email)
        {
            var cliente = BuscaEmail(email);
            if (cliente == null || cliente.Senha == null) return "Email não cadastrado.";
            Mostrar($"email para {cliente.Email}: sua senha é {cliente.Senha}");
            return $"Enviamos sua senha para {cliente.Email}.";
        }

        // ---- facebook

        string DialogoFacebook(NameValueCollection q, HttpListenerResponse resposta)
        {
            // Facebook's dialog asks the person to log in and accepts only registered redirect
            // addresses. Here no page is shown, the user comes from the usuario parameter,
            // redirect_uri is taken as given, and a valid request redirects at once.
            var usuario = UsuarioFacebook(q["usuario"]);
            if (usuario == null || string.IsNullOrWhiteSpace(q["client_id"]) || q["response_type"] != "token")
            {
                resposta.StatusCode = 400;
                return Json(new { error = new { message = "Usuário ou aplicativo inválido" } });
            }
            // Tokens are new GUIDs held in memory until the server stops; the fixed expires_in is
            // never enforced, so a token keeps working past it.
            var token = Guid.NewGuid().ToString("N");
            tokensFacebook[token] = usuario;
            resposta.StatusCode = 302;
            resposta.RedirectLocation = $"{q["redirect_uri"]}#access_token={token}&expires_in=5183999";
            return "";
        }

        string Perfil(string token)
        {
            if (token == null || !tokensFacebook.TryGetValue(token, out var usuario))
                return Json(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } });
            // Graph's /me gives only id and name unless fields are asked for. Here the same set
            // comes back for any request, with a fixed empty cover and the email permission
            // declined when the user has no email.
            var perfil = new JsonObject
            {
                ["id"] = (string)usuario["id"],
                ["first_name"] = (string)usuario["first_name"],
                ["last_name"] = (string)usuario["last_name"],
                ["picture"] = new JsonObject { ["data"] = new JsonObject { ["is_silhouette"] = string.IsNullOrEmpty((string)usuario["foto"]), ["url"] = (string)usuario["foto"] } },
                ["cover"] = new JsonObject { ["id"] = "0", ["offset_y"] = 0, ["source"] = "" },
                ["permissions"] = new JsonObject
                {
                    ["data"] = new JsonArray(
                        new JsonObject { ["permission"] = "public_profile", ["status"] = "granted" },
                        new JsonObject { ["permission"] = "email", ["status"] = string.IsNullOrEmpty((string)usuario["email"]) ? "declined" : "granted" })
                }
            };
            if (!string.IsNullOrEmpty((string)usuario["email"])) perfil["email"] = (string)usuario["email"];
            return perfil.ToJsonString();
        }

        // ---- pedidos

        string ProcessaPedido(string jsonString)
        {
            var envio = JsonNode.Parse(jsonString).AsObject();
            var pedido = new Pedido { IdPedido = pedidos.Count + 1, IdCliente = (string)envio["IdCliente"], Envio = envio, DataRecebimento = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") };
            pedidos.Add(pedido);
            Mostrar($"pedido #{pedido.IdPedido} do cliente {pedido.IdCliente}: {jsonString}");
            return Json(Andamento(pedido));
        }

        static object Andamento(Pedido pedido) => new
        {
            IdPedido = pedido.IdPedido.ToString(),
            pedido.Mensagem,
            pedido.Estado,
            DataAtendida = pedido.DataAtendida,
            DataRecebimentoPedido = pedido.DataRecebimento,
            PedidoAtendido = pedido.Estado != "PENDENTE"
        };

        string Atende(NameValueCollection q)
        {
            var pedido = BuscaPedido(q["pedido"]);
            if (pedido == null) return "Pedido não encontrado";
            var aceitar = q["aceitar"] == "true";
            pedido.Estado = aceitar ? "APROVADO" : "REJEITADO";
            pedido.Mensagem = aceitar ? "Pedido aceito pelo restaurante!" : (q["motivo"] ?? "");
            pedido.DataAtendida = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            Mostrar($"pedido #{pedido.IdPedido} {pedido.Estado} {pedido.Mensagem}");
            return pedido.Estado;
        }

        string PedidoPendente(string idCliente)
        {
            var pedido = pedidos.LastOrDefault(p => p.IdCliente == idCliente && p.Estado == "PENDENTE");
            return Json(new
            {
                Pendente = pedido != null,
                Estado = pedido?.Estado ?? "",
                TempoEspera = (string)pedido?.Envio["TempoEsperaMaxAtual"] ?? "",
                ValorTotal = (string)pedido?.Envio["ValorTotalPedido"] ?? "",
                DataPedido = pedido?.DataRecebimento ?? "",
                DataAtendido = pedido?.DataAtendida ?? ""
            });
        }

        string PedidosCliente(string idCliente)
        {
            var lista = new JsonArray();
            foreach (var pedido in pedidos.Where(p => p.IdCliente == idCliente))
            {
                var efetuado = pedido.Envio.DeepClone().AsObject();
                efetuado["IdPedido"] = pedido.IdPedido.ToString();
                efetuado["EstadoPedido"] = pedido.Estado;
                efetuado["DescricaoEstadoPedido"] = pedido.Estado == "REJEITADO" ? pedido.Mensagem : "";
                efetuado["DataAtendida"] = pedido.DataAtendida;
                efetuado["DataProcessada"] = pedido.DataRecebimento;
                lista.Add(efetuado);
            }
            return lista.ToJsonString();
        }

        string UltimoEndereco(string idCliente)
        {
            var envio = pedidos.LastOrDefault(p => p.IdCliente == idCliente && (bool)p.Envio["ReceberEmCasa"])?.Envio;
            if (envio == null) return "null";
            return Json(new
            {
                Cidade = (string)envio["Cidade"],
                Bairro = (string)envio["Bairro"],
                Logradouro = (string)envio["Logradouro"],
                Numero = (string)envio["NumeroLogradouro"],
                Observacao = (string)envio["DetalheEndereco"]
            });
        }

        // ---- email

        string EnviaEmail(string mensagem)
        {
            Mostrar("email ao restaurante: " + mensagem);
            return "Email enviado: " + mensagem;
        }
    }
}
