// Stand-in for the phone platform (the Android/iOS head, which doesn't run here) and the program's
// start. It plays the phone for Xamarin.Forms: Device.PlatformServices (Android, or iOS when
// LANBEVIK_PLATAFORMA=iOS), a main thread for the app, the pages of the app's tree made
// platform-enabled as renderers make them, Appearing and Disappearing for the page on screen, each
// DisplayAlert written out and answered (accept by default), the screen's texts written out
// whenever they change, the device's push registration and, in place of the Facebook sign-in
// renderer, a plain sign-in of the Facebook user named by LANBEVIK_FACEBOOK.
using System.Collections.Concurrent;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

[assembly: Dependency(typeof(LanbeVik.Plataforma.PushNotification))]
namespace LanbeVik.Plataforma
{
    public static class Telefone
    {
        static BlockingCollection<Action> fila;
        static Thread principal;
        static List<Page> naTela = new List<Page>();
        static readonly object assinante = new object();

        /// <summary>Respostas dos próximos alertas (sem resposta, o botão de aceitar)</summary>
        public static readonly ConcurrentQueue<bool> Respostas = new ConcurrentQueue<bool>();
        /// <summary>Cada alerta mostrado: "título | mensagem"</summary>
        public static readonly ConcurrentQueue<string> Alertas = new ConcurrentQueue<string>();
        public static string UsuarioFacebook = Environment.GetEnvironmentVariable("LANBEVIK_FACEBOOK") ?? "100001";
        public static bool iOS = Environment.GetEnvironmentVariable("LANBEVIK_PLATAFORMA") == "iOS";
        public static App App { get; private set; }
        public static string Tela { get; private set; } = "";
        /// <summary>Cada tela mostrada desde que o aparelho ligou</summary>
        public static readonly ConcurrentQueue<string> Historico = new ConcurrentQueue<string>();
        /// <summary>Cada exceção que chegou à thread principal sem tratamento (num aparelho, o app fecharia)</summary>
        public static readonly ConcurrentQueue<Exception> Erros = new ConcurrentQueue<Exception>();

        public static void Main(string[] args)
        {
            Ligar();
            Carregar();
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Liga o aparelho: serviços da plataforma e uma nova thread principal</summary>
        public static void Ligar()
        {
            Desligar();
            Device.PlatformServices = new Servicos();
            Device.Info = new Tela360x640();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Recursos>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(assinante, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(assinante, Page.AlertSignalName, MostrarAlerta);
            var minhaFila = fila = new BlockingCollection<Action>();
            naTela = new List<Page>();
            Tela = "";
            Historico.Clear();
            Erros.Clear();
            App = null;
            principal = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new Contexto(minhaFila));
                foreach (var acao in minhaFila.GetConsumingEnumerable())
                {
                    if (minhaFila != fila) break;
                    try { acao(); }
                    catch (Exception e) { Erros.Enqueue(e); Console.WriteLine("[erro] " + e); }
                    if (App != null) Atualizar();
                }
            }) { IsBackground = true, Name = "principal" };
            principal.Start();
        }

        /// <summary>Desliga o aparelho: o que o app deixou pendente na thread principal não roda mais</summary>
        public static void Desligar()
        {
            fila?.CompleteAdding();
            fila = null;
        }

        /// <summary>Carrega new App(true) como o Application atual e mostra a MainPage</summary>
        public static App Carregar()
        {
            return Executar(() =>
            {
                var app = new App(true);
                Application.Current = app;
                App = app;
                return app;
            });
        }

        static void Postar(BlockingCollection<Action> destino, Action acao)
        {
            try { destino?.Add(acao); }
            catch (InvalidOperationException) { }
        }

        static void Postar(Action acao) => Postar(fila, acao);

        public static T Executar<T>(Func<T> funcao)
        {
            if (Thread.CurrentThread == principal) return funcao();
            var resultado = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Postar(() =>
            {
                try { resultado.SetResult(funcao()); }
                catch (Exception e) { resultado.SetException(e); }
            });
            if (!resultado.Task.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("A thread principal não respondeu");
            return resultado.Task.Result;
        }

        public static void Executar(Action acao) => Executar(() => { acao(); return true; });

        /// <summary>Espera, com limite, até a condição (lida na thread principal) ser verdadeira</summary>
        public static bool Esperar(Func<bool> condicao, double segundos = 15)
        {
            var limite = DateTime.Now.AddSeconds(segundos);
            while (DateTime.Now < limite)
            {
                if (Executar(condicao)) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        static void MostrarAlerta(Page pagina, AlertArguments alerta)
        {
            // No dialog is shown. The answer is the next Respostas value; with none queued, it is
            // true when the alert has an accept button and false when it has only cancel.
            var resposta = Respostas.TryDequeue(out var r) ? r : alerta.Accept != null;
            Alertas.Enqueue(alerta.Title + " | " + alerta.Message);
            Console.WriteLine("[alerta] {0} | {1} [{2}{3}] -> {4}", alerta.Title, alerta.Message, alerta.Accept,
                alerta.Cancel == null ? "" : "/" + alerta.Cancel, resposta ? alerta.Accept ?? alerta.Cancel : alerta.Cancel);
            Postar(() => alerta.SetResult(resposta));
        }

        /// <summary>As páginas visíveis, da MainPage até a que está na frente</summary>
        public static List<Page> PaginasNaTela()
        {
            var lista = new List<Page>();
            var modais = App.NavigationProxy.ModalStack;
            var pagina = modais.Count > 0 ? modais[modais.Count - 1] : App.MainPage;
            while (pagina != null)
            {
                lista.Add(pagina);
                if (pagina is NavigationPage navegacao) pagina = navegacao.CurrentPage;
                else if (pagina is MasterDetailPage menu)
                {
                    if (menu.IsPresented) lista.Add(menu.Master);
                    pagina = menu.Detail;
                }
                else if (pagina is TabbedPage abas) pagina = abas.CurrentPage;
                else pagina = null;
            }
            return lista;
        }

        public static Page PaginaAtual => PaginasNaTela().Last();

        static void Habilitar(Element elemento)
        {
            if (elemento is Page pagina) pagina.IsPlatformEnabled = true;
            foreach (var filho in ((IElementController)elemento).LogicalChildren.OfType<Page>())
                Habilitar(filho);
        }

        static void Atualizar()
        {
            // A phone sends Appearing and Disappearing as each navigation happens; here they come
            // after each finished main-thread action, worked out from a diff of the visible pages,
            // and the diff is repeated up to 10 times when handlers navigate again.
            for (int volta = 0; volta < 10; volta++)
            {
                Habilitar(App.MainPage);
                foreach (var modal in App.NavigationProxy.ModalStack) Habilitar(modal);
                var agora = PaginasNaTela();
                if (agora.SequenceEqual(naTela)) break;
                var saiu = naTela.Where(p => !agora.Contains(p)).Reverse().ToList();
                var entrou = agora.Where(p => !naTela.Contains(p)).ToList();
                naTela = agora;
                foreach (var pagina in saiu) ((IPageController)pagina).SendDisappearing();
                foreach (var pagina in entrou)
                {
                    ((IPageController)pagina).SendAppearing();
                    if (pagina is LoginFacebookPage) EntrarComFacebook();
                }
            }
            var tela = string.Join(Environment.NewLine, naTela.Select(Texto).Where(t => t != ""));
            if (tela != Tela)
            {
                Tela = tela;
                Historico.Enqueue(Tela);
                Console.WriteLine("[tela]" + Environment.NewLine + Tela);
            }
        }

        // ---- o que está na tela, em texto

        static string Texto(Page pagina)
        {
            var linhas = new List<string>();
            if (!string.IsNullOrEmpty(pagina.Title)) linhas.Add("== " + pagina.Title + " ==");
            foreach (var item in pagina.ToolbarItems) linhas.Add("[" + item.Text + "]");
            if (pagina is ContentPage conteudo && conteudo.Content != null) Textos(conteudo.Content, linhas);
            return string.Join(Environment.NewLine, linhas);
        }

        static void Textos(Element elemento, List<string> linhas)
        {
            if (elemento is VisualElement visual && !visual.IsVisible) return;
            switch (elemento)
            {
                case Label label when !string.IsNullOrEmpty(label.Text): linhas.Add(label.Text); break;
                case Button botao: linhas.Add("(" + botao.Text + ")"); break;
                case SearchBar busca: linhas.Add("<" + (string.IsNullOrEmpty(busca.Text) ? busca.Placeholder : busca.Text) + ">"); break;
                case InputView entrada: linhas.Add("<" + TextoDaEntrada(entrada) + ">"); break;
                case Picker picker: linhas.Add("<" + (picker.SelectedItem ?? picker.Title) + ">"); break;
                case Stepper stepper: linhas.Add("<- " + stepper.Value + " +>"); break;
                case ListView lista: Linhas(lista, linhas); break;
            }
            foreach (var filho in ((IElementController)elemento).LogicalChildren) Textos(filho, linhas);
        }

        static string TextoDaEntrada(InputView entrada)
        {
            var texto = entrada is Entry e ? (string.IsNullOrEmpty(e.Text) ? e.Placeholder : (e.IsPassword ? "***" : e.Text))
                : ((Editor)entrada).Text ?? ((Editor)entrada).Placeholder;
            return texto ?? "";
        }

        static void Linhas(ListView lista, List<string> linhas)
        {
            if (lista.ItemsSource == null) return;
            foreach (var item in lista.ItemsSource)
            {
                if (lista.IsGroupingEnabled)
                {
                    linhas.Add("# " + Celula(lista.GroupHeaderTemplate, item));
                    foreach (var linha in (System.Collections.IEnumerable)item) linhas.Add("- " + Celula(lista.ItemTemplate, linha));
                }
                else linhas.Add("- " + Celula(lista.ItemTemplate, item));
            }
        }

        static string Celula(DataTemplate modelo, object item)
        {
            if (modelo == null) return Convert.ToString(item);
            var celula = (Cell)modelo.CreateContent();
            celula.BindingContext = item;
            var partes = new List<string>();
            if (celula is TextCell texto) partes.Add(texto.Text + " " + texto.Detail);
            if (celula is ViewCell vista && vista.View != null) Textos(vista.View, partes);
            return string.Join(" | ", partes.Where(p => !string.IsNullOrWhiteSpace(p)));
        }

        // ---- no lugar do renderer do login do Facebook

        static async void EntrarComFacebook()
        {
            var oauth = LanbeVik.App.Instance.OAuthSettings;
            // No login page is shown. The dialog is called directly without following redirects,
            // the user is picked by the usuario parameter, and the token is read from the fragment
            // of the Location header. A refusal is only written out.
            var url = string.Format("{0}?client_id={1}&redirect_uri={2}&scope={3}&response_type=token&usuario={4}", oauth.AuthorizeUrl,
                Uri.EscapeDataString(oauth.ClientId), Uri.EscapeDataString(oauth.RedirectUrl), Uri.EscapeDataString(oauth.Scope), Uri.EscapeDataString(UsuarioFacebook));
            var cliente = new HttpClient(new ModernHttpClient.NativeMessageHandler { AllowAutoRedirect = false });
            var resposta = await cliente.GetAsync(url);
            var destino = resposta.Headers.Location;
            if (destino == null)
            {
                Console.WriteLine("[facebook] login recusado: " + await resposta.Content.ReadAsStringAsync());
                return;
            }
            var campos = HttpUtility.ParseQueryString(destino.OriginalString.Substring(destino.OriginalString.IndexOf('#') + 1));
            var expira = int.Parse(campos["expires_in"]);
            LanbeVik.App.Instance.LogouComFacebookAuth(campos["access_token"], expira, DateTime.Now.AddSeconds(expira));
        }

        // ---- serviços da plataforma

        class Contexto : SynchronizationContext
        {
            readonly BlockingCollection<Action> destino;
            public Contexto(BlockingCollection<Action> destino) { this.destino = destino; }
            public override void Post(SendOrPostCallback d, object state) => Postar(destino, () => d(state));
            public override void Send(SendOrPostCallback d, object state) => Executar(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>
        /// A phone reports its own screen; here it is always 720x1280 pixels at scale 2, so layout
        /// sees 360x640.
        /// </summary>
        class Tela360x640 : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(720, 1280);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 2;
        }

        /// <summary>O cache de imagens do app, numa pasta temporária</summary>
        class Armazenamento : IIsolatedStorageFile
        {
            readonly string pasta = Directory.CreateTempSubdirectory("lanbevik-cache").FullName;
            string Caminho(string path) => Path.Combine(pasta, path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Caminho(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Caminho(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Caminho(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Caminho(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Caminho(path), mode, access, share));
        }

        class Recursos : ISystemResourcesProvider
        {
            /// <summary>
            /// Phones fill this with their system styles for Device.Styles; here it is empty, so
            /// those style keys find nothing.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class Relogio : Ticker
        {
            Timer timer;
            /// <summary>
            /// Ticks come every 16 ms from a thread-pool timer and are queued on the main thread,
            /// rather than following the display's frames.
            /// </summary>
            protected override void EnableTimer() => timer = new Timer(_ => Postar(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }

        class Servicos : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != principal;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => iOS ? Device.iOS : Device.Android;
            public void BeginInvokeOnMainThread(Action action) => Postar(action);
            public Ticker CreateTicker() => new Relogio();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            public string GetMD5Hash(string input) => GetHash(input);
            /// <summary>
            /// This gives 20 for Large and 14 for any other size, for every element type, and
            /// ignores useOldSizes; phones give each size and control its own value.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size == NamedSize.Large ? 20 : 14;
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient(new ModernHttpClient.NativeMessageHandler()).GetStreamAsync(uri, cancellationToken);
            /// <summary>
            /// Each call gets a new temporary folder, so nothing written through one store is found
            /// through another or kept between runs, unlike a phone's storage for the app.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => new Armazenamento();
            public void OpenUriAction(Uri uri) => Console.WriteLine("[abrir] " + uri);
            /// <summary>
            /// A phone would close the app; here the main-thread queue is closed, so pending and
            /// later posted actions are dropped while the process keeps running.
            /// </summary>
            public void QuitApplication() => Desligar();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                // The queue is taken at the call, so after a new Ligar this timer's ticks are
                // dropped and its callback stops, even if it never returned false.
                var destino = fila;
                Timer timer = null;
                timer = new Timer(_ => Postar(destino, () => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }
        }
    }

    /// <summary>O registro de push do aparelho: responde que registrou</summary>
    public class PushNotification : IPushNotification
    {
        public bool Registrar()
        {
            Console.WriteLine("[push] aparelho registrado");
            return true;
        }
    }
}
