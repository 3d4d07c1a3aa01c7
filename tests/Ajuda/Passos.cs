using LanbeVik.Plataforma;
using Xamarin.Forms;
using Xunit;

namespace LanbeVik.Tests
{
    /// <summary>
    /// O que uma pessoa faz no aparelho: ver textos, tocar botões e itens da barra, digitar,
    /// escolher linhas de listas e responder alertas. Tudo na thread principal do app.
    /// </summary>
    public static class Passos
    {
        /// <summary>Espera o texto aparecer na tela (falha com a tela que havia)</summary>
        public static void Ver(string texto, double segundos = 15)
        {
            var viu = Telefone.Esperar(() => Telefone.Tela.Contains(texto), segundos);
            NaoCaiu();
            Assert.True(viu, "Não apareceu \"" + texto + "\" na tela:\n" + Telefone.Tela);
        }

        /// <summary>Espera o texto ter aparecido em alguma tela desde que o aparelho ligou</summary>
        public static void Viu(string texto, double segundos = 15)
        {
            Assert.True(Telefone.Esperar(() => Telefone.Historico.Any(t => t.Contains(texto)), segundos), "Não apareceu \"" + texto + "\" em tela alguma");
        }

        /// <summary>Nenhuma exceção chegou à thread principal sem tratamento</summary>
        public static void NaoCaiu()
        {
            Assert.True(Telefone.Erros.IsEmpty, "O app caiu: " + Telefone.Erros.FirstOrDefault());
        }

        public static void NaoVer(string texto)
        {
            Assert.DoesNotContain(texto, Telefone.Executar(() => Telefone.Tela));
        }

        public static void Esperar(Func<bool> condicao, double segundos = 15)
        {
            var cumpriu = Telefone.Esperar(condicao, segundos);
            NaoCaiu();
            Assert.True(cumpriu, "A condição não se cumpriu. Tela:\n" + Telefone.Tela);
        }

        /// <summary>Espera um alerta com esse título (e o tira da fila)</summary>
        public static string Alerta(string titulo, double segundos = 15)
        {
            string achado = null;
            Esperar(() =>
            {
                achado = Telefone.Alertas.FirstOrDefault(a => a.StartsWith(titulo));
                return achado != null;
            }, segundos);
            var resto = Telefone.Alertas.Where(a => a != achado).ToList();
            while (Telefone.Alertas.TryDequeue(out _)) { }
            foreach (var a in resto) Telefone.Alertas.Enqueue(a);
            return achado;
        }

        public static void Responder(params bool[] respostas)
        {
            foreach (var resposta in respostas) Telefone.Respostas.Enqueue(resposta);
        }

        /// <summary>Todos os elementos das páginas na tela</summary>
        public static List<Element> Elementos()
        {
            var lista = new List<Element>();
            foreach (var pagina in Telefone.PaginasNaTela())
                if (pagina is ContentPage conteudo && conteudo.Content != null) Juntar(conteudo.Content, lista);
            return lista;
        }

        static void Juntar(Element elemento, List<Element> lista)
        {
            if (elemento is VisualElement visual && !visual.IsVisible) return;
            lista.Add(elemento);
            foreach (var filho in ((IElementController)elemento).LogicalChildren) Juntar(filho, lista);
        }

        public static T Achar<T>(Func<T, bool> filtro) where T : Element
        {
            T achado = null;
            Esperar(() => (achado = Elementos().OfType<T>().FirstOrDefault(filtro)) != null);
            return achado;
        }

        public static void Tocar(string texto)
        {
            var botao = Achar<Button>(b => b.Text == texto);
            Telefone.Executar(() => ((IButtonController)botao).SendClicked());
        }

        public static void TocarNaBarra(string texto)
        {
            ToolbarItem item = null;
            Esperar(() => (item = Telefone.PaginasNaTela().SelectMany(p => p.ToolbarItems).FirstOrDefault(i => i.Text == texto)) != null);
            Telefone.Executar(() => ((IMenuItemController)item).Activate());
        }

        /// <summary>Digita numa entrada achada pelo placeholder (ou pelo texto que ela mostra)</summary>
        public static void Digitar(string placeholder, string texto)
        {
            var entrada = Achar<Element>(e => e is Entry en && (en.Placeholder == placeholder) || e is SearchBar s && s.Placeholder == placeholder || e is Editor ed && ed.Placeholder == placeholder);
            Telefone.Executar(() =>
            {
                if (entrada is Entry en) en.Text = texto;
                else if (entrada is SearchBar s) s.Text = texto;
                else ((Editor)entrada).Text = texto;
            });
        }

        /// <summary>Escolhe a primeira linha de uma lista na tela que atende o filtro</summary>
        public static void Escolher<T>(Func<T, bool> filtro)
        {
            ListView lista = null;
            T item = default;
            Esperar(() =>
            {
                foreach (var l in Elementos().OfType<ListView>())
                {
                    var itens = l.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
                    if (l.IsGroupingEnabled) itens = itens.SelectMany(g => ((System.Collections.IEnumerable)g).Cast<object>());
                    var achado = itens.OfType<T>().FirstOrDefault(filtro);
                    if (achado != null) { lista = l; item = achado; return true; }
                }
                return false;
            });
            Telefone.Executar(() => lista.SelectedItem = item);
        }

        /// <summary>Toca numa entrada (foco) ou sai dela</summary>
        public static void Focar(string placeholder, bool foco = true)
        {
            var entrada = Achar<Entry>(e => e.Placeholder == placeholder);
            Telefone.Executar(() => entrada.SetValue(VisualElement.IsFocusedPropertyKey, foco));
        }

        public static void LimparAlertas()
        {
            while (Telefone.Alertas.TryDequeue(out _)) { }
        }

        /// <summary>O botão de voltar do aparelho</summary>
        public static void Voltar()
        {
            Telefone.Executar(() =>
            {
                if (Telefone.App.NavigationProxy.ModalStack.Count > 0) Telefone.App.NavigationProxy.PopModalAsync();
                else Telefone.PaginasNaTela().OfType<NavigationPage>().Last().PopAsync();
            });
        }

        public static void Aba(string titulo)
        {
            Telefone.Executar(() =>
            {
                var abas = Telefone.PaginasNaTela().OfType<TabbedPage>().First();
                abas.CurrentPage = abas.Children.First(p => p.Title == titulo);
            });
        }

        /// <summary>Abre o menu lateral e escolhe uma opção</summary>
        public static void Menu(string opcao)
        {
            AbrirMenu();
            Escolher<string>(s => s == opcao);
        }

        public static void AbrirMenu()
        {
            Telefone.Executar(() => Telefone.PaginasNaTela().OfType<MasterPage>().Single().IsPresented = true);
        }
    }
}
