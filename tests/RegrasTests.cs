/*
 * Tests for the pricing and ordering rules, run against the static state that `Restaurante`,
 * `Aplicativo` and `Pedido` share. Helpers replace `Restaurante.PromocaoDia` with a known
 * promotion. Most tests call `Cenario.SemApp` first, then set prices, neighbourhoods and
 * quantities, and then read totals or view-model answers. Because the state is static and later
 * steps build on earlier ones, the order of statements inside each test matters.
 */
using System.Globalization;
using LanbeVik.Model;
using LanbeVik.ViewModel;
using Xunit;

namespace LanbeVik.Tests
{
    /// <summary>Regras em que os trabalhos do app se apoiam, pelo código do app, sem servidor</summary>
    public class RegrasTests
    {
        /// <summary>
        /// The group name goes into `QualquerSubtipo`. Items with the same group share the
        /// `QuantidadeMaxMin` limit for each promotion.
        /// </summary>
        static ItemPromocao Item(int id, string grupo, int maxMin, string subtipo = "Sushi")
        {
            return new ItemPromocao { IdProduto = id, QualquerSubtipo = grupo, QuantidadeMaxMin = maxMin, subtipo = subtipo, nome = "Item " + id };
        }

        /// <summary>
        /// Fixed price of 40 per promotion. There is a Sushi group of two items with a limit of 4,
        /// a Temaki group of two items with a limit of 1, and item 4 with an empty group.
        /// </summary>
        static void PromocaoVariada()
        {
            Restaurante.PromocaoDia = new Promocao
            {
                Tipo = "VARIADA", ValorUnico = "40", DescontoCliente = new Desconto(),
                ListaItemPromocao = new List<ItemPromocao> { Item(1, "Sushi", 4), Item(2, "Sushi", 4), Item(3, "Temaki", 1, "Temaki"), Item(5, "Temaki", 1, "Temaki"), Item(4, "", 1, "Sopa") }
            };
        }

        /// <summary>
        /// Priced at 2 per piece, with at least 10 pieces required before the promotion can be
        /// chosen.
        /// </summary>
        static void PromocaoCombinada()
        {
            Restaurante.PromocaoDia = new Promocao
            {
                Tipo = "COMBINADO", ValorPeca = "2", MinimoPeca = 10, DescontoCliente = new Desconto(),
                ListaItemPromocao = new List<ItemPromocao> { Item(1, "", 0), Item(2, "", 0) }
            };
        }

        [Fact]
        public void TotaisDoPedido()
        {
            Cenario.SemApp();
            PromocaoCombinada();
            Aplicativo.ListPrecoBairro = new List<PrecoBairro> { new PrecoBairro { Nome = "CENTRO", Valor = 5 }, new PrecoBairro { Nome = "SAO CRISTOVAO", Valor = 8 } };

            // Pedido vazio: só a taxa de entrega, sem desconto
            Restaurante.PromocaoDia.DescontoCliente.Valor = 3;
            // Lower case, accents and a trailing space are still expected to match the "SAO
            // CRISTOVAO" fee of 8. With an empty order only that fee counts, and the discount of 3
            // is not subtracted.
            Aplicativo.ClienteFb.Bairro = "são cristóvão ";
            Assert.Equal(8, Pedido.ValorTotal);

            Pedido.AddProduto(new ItemPedido { Item = new Produto { valor = 4 }, Quantidade = 3 });
            Restaurante.PromocaoDia.ListaItemPromocao[0].QuantidadePedida = 10;
            // One product at 4 with quantity 3 gives 12.
            Assert.Equal(12, Pedido.ValorPedido);
            // Pieces are already picked, but the promotion adds nothing until `EscolheuPromocao`
            // is set.
            Assert.Equal(0, Pedido.ValorPromocao);

            Pedido.EscolheuPromocao = true;
            // 10 pieces at 2 each gives 20.
            Assert.Equal(20, Pedido.ValorPromocao);
            Assert.Equal(12 + 20 - 3, Pedido.ValorTotalSemEntrega);
            // Order 12, plus promotion 20, plus fee 8, minus discount 3.
            Assert.Equal(12 + 20 + 8 - 3, Pedido.ValorTotal);

            // Bairro que o restaurante não atende, e retirada no restaurante: sem taxa
            Aplicativo.ClienteFb.Bairro = "Lagoa";
            // A neighbourhood missing from `ListPrecoBairro` is expected to give a fee of 0.
            Assert.Equal(0, Pedido.ValorTaxaEntrega);
            Aplicativo.ClienteFb.Bairro = "Centro";
            Pedido.ReceberEmCasa = false;
            Assert.Equal(0, Pedido.ValorTaxaEntrega);
            // 12 + 20 - 3 with no delivery fee.
            Assert.Equal(29, Pedido.ValorTotal);
        }

        [Fact]
        public void ValorDaPromocaoPorTipo()
        {
            Cenario.SemApp();
            PromocaoCombinada();
            Restaurante.PromocaoDia.ListaItemPromocao[0].QuantidadePedida = 3;
            Restaurante.PromocaoDia.ListaItemPromocao[1].QuantidadePedida = 2;
            // 3 + 2 = 5 pieces at 2 each gives 10. The total is computed even though 5 is below
            // the minimum of 10.
            Assert.Equal(10, Restaurante.PromocaoDia.ValorTotal);

            PromocaoVariada();
            Assert.Equal(40, Restaurante.PromocaoDia.ValorTotal);
            Restaurante.PromocaoDia.QuantidadePromocaoPedida = 3;
            // 3 promotions at 40 each.
            Assert.Equal(120, Restaurante.PromocaoDia.ValorTotal);
            // Item fixo da VARIADA segue o número de promoções
            Assert.Equal(3, Restaurante.PromocaoDia.ListaItemPromocao[4].QuantidadePedida);

            // Preço guardado com ponto, num aparelho que usa vírgula nos decimais
            var cultura = CultureInfo.CurrentCulture;
            // The current culture is switched to one that uses a comma decimal separator. The
            // expected 7.5 (3 × 2.5) shows that "2.5" must be read with a dot in any culture. The
            // `finally` block restores the culture so later tests are not affected.
            CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator = ".";
            Restaurante.PromocaoDia.ValorUnico = "2.5";
            try { Assert.Equal(7.5f, Restaurante.PromocaoDia.ValorTotal); }
            finally { CultureInfo.CurrentCulture = cultura; }
        }

        [Fact]
        public void LimiteDoGrupoNaVariada()
        {
            Cenario.SemApp();
            PromocaoVariada();
            var lista = Restaurante.PromocaoDia.ListaItemPromocao;
            var alertas = new List<AlertaEventArgs>();
            lista[0].DisplayAlerta += (s, e) => alertas.Add((AlertaEventArgs)e);

            // 3 + 1 = 4 fills the Sushi limit exactly, so the value is kept and no alert is
            // raised.
            lista[1].QuantidadePedida = 3;
            lista[0].QuantidadePedida = 1;
            Assert.Equal(1, lista[0].QuantidadePedida);
            Assert.Empty(alertas);

            // 3 + 2 = 5 exceeds the limit by 1. The quantity goes back to 1, and a single alert
            // names the excess.
            lista[0].QuantidadePedida = 2;
            Assert.Equal(1, lista[0].QuantidadePedida);
            Assert.Equal("Quantidade excedida.", Assert.Single(alertas).Titulo);
            Assert.Contains("1 Sushi a mais", alertas[0].Mensagem);

            // Item que é o único do seu grupo: o limite é o dele
            var unico = Item(6, "Uramaki", 2, "Uramaki");
            // Uramaki is the only item in its group, so its own limit of 2 applies.
            lista.Add(unico);
            unico.QuantidadePedida = 2;
            Assert.Equal(2, unico.QuantidadePedida);
        }

        [Fact]
        public void PodeEscolherEReduzirPromocao()
        {
            Cenario.SemApp();
            PromocaoCombinada();
            var combinado = new PromocaoViewModel();
            Restaurante.PromocaoDia.ListaItemPromocao[0].QuantidadePedida = 7;
            // 7 pieces against a minimum of 10, so the explanation asks for 3 more.
            Assert.False(combinado.PodeEscolherPromocao());
            Assert.Contains("adicione mais 3 item(ns)", combinado.Explicacao);
            Restaurante.PromocaoDia.ListaItemPromocao[1].QuantidadePedida = 3;
            Assert.True(combinado.PodeEscolherPromocao());

            PromocaoVariada();
            var variada = new PromocaoViewModel();
            variada.QuantidadePromocaoVariada = 2;
            var lista = Restaurante.PromocaoDia.ListaItemPromocao;
            lista[0].QuantidadePedida = 5;
            lista[1].QuantidadePedida = 3;
            lista[2].QuantidadePedida = 1;
            // Grupos Sushi (4) e Temaki (1) por promoção: 2 promoções pedem 10, há 9
            Assert.False(variada.PodeEscolherPromocao());
            Assert.Contains("adicione mais 1 item(ns)", variada.Explicacao);
            lista[2].QuantidadePedida = 2;
            Assert.True(variada.PodeEscolherPromocao());

            Assert.True(variada.PodeReduzirQuantidadePromocao(10));
            // 2 promoções comportam 2 x (4 Sushi + 1 Temaki) = 10 itens escolhidos
            Assert.True(variada.PodeReduzirQuantidadePromocao(2));
            // A single promotion holds only 4 Sushi and 1 Temaki, fewer than the 10 items chosen,
            // so this call is refused.
            Assert.False(variada.PodeReduzirQuantidadePromocao(1));
        }

        [Fact]
        public void FiltroDoCardapio()
        {
            Cenario.SemApp();
            Aplicativo.Restaurante.ListaProdutos = new List<Produto>
            {
                new Produto { nome = "Hot roll", descricao = "Empanado", subtipo = "Sushi", descricao_subtipo = "Tradicionais" },
                new Produto { nome = "Temaki", descricao = "Cone de frango", subtipo = "Temaki" },
                new Produto { nome = "Refrigerante", descricao = "", subtipo = "Bebidas" }
            };
            // Search is expected to ignore case and to look in the name, the description and
            // `descricao_subtipo`. An empty term returns all three products.
            Assert.Equal(new[] { "Hot roll" }, Restaurante.FiltraListCardapio("hot").Select(p => p.nome));
            Assert.Equal(new[] { "Temaki" }, Restaurante.FiltraListCardapio("FRANGO").Select(p => p.nome));
            Assert.Equal(new[] { "Hot roll" }, Restaurante.FiltraListCardapio("tradicionais").Select(p => p.nome));
            Assert.Equal(3, Restaurante.FiltraListCardapio("").Count);
        }

        [Fact]
        public void TirarAcento()
        {
            Assert.Equal("SAO CRISTOVAO", Controle.TirarAcento("SÃO CRISTÓVÃO"));
            Assert.Equal("Acao e pe", Controle.TirarAcento("Ação é pé"));
            // Empty input gives null, not an empty string.
            Assert.Null(Controle.TirarAcento(""));
        }

        [Fact]
        public void PagamentoEBairroNaConfirmacao()
        {
            Cenario.SemApp();
            Aplicativo.ListPrecoBairro = new List<PrecoBairro> { new PrecoBairro { Nome = "COSTAZUL", Valor = 7 }, new PrecoBairro { Nome = "CENTRO", Valor = 5 }, new PrecoBairro { Nome = "CENTRO NOVO", Valor = 6 } };
            var vm = new ConfirmacaoPedidoViewModel();

            // The setter turns a payment name into a hint text. For a meal voucher it also fills
            // `DescricaoPagamento` with "Ticket".
            vm.PlaceholderDescricaoPagamento = "Dinheiro";
            Assert.Equal("Troco em R$", vm.PlaceholderDescricaoPagamento);
            vm.PlaceholderDescricaoPagamento = "Sodexo Refeição";
            Assert.Equal("Ticket", vm.PlaceholderDescricaoPagamento);
            Assert.Equal("Ticket", vm.DescricaoPagamento);
            vm.PlaceholderDescricaoPagamento = "Cartão Crédito";
            Assert.Equal("Bandeira do Cartão", vm.PlaceholderDescricaoPagamento);

            var sugestoes = new List<string>();
            vm.SugestaoBairroTextChanged += (s, e) => sugestoes.Add(((SugestaoBairroEventArgs)e).SugestaoBairro);
            // "cen" should suggest CENTRO rather than CENTRO NOVO or COSTAZUL. Three assignments
            // produce only two suggestions: CENTRO and then an empty string.
            vm.Bairro = "cen";
            vm.Bairro = "lagoa";
            vm.Bairro = " ";
            Assert.Equal(new[] { "CENTRO", "" }, sugestoes);
        }
    }
}
