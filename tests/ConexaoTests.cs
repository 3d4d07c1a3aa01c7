/*
 * Both tests call Conexao directly, without loading the app. Each call fills json later, so the
 * tests poll that field for up to 10 s and then check the server's answer.
 */
using LanbeVik.Plataforma;
using Xunit;

namespace LanbeVik.Tests
{
    public class ConexaoTests
    {
        [Fact]
        public void DownloadJsonRequestPreencheJson()
        {
            Cenario.Iniciar(carregar: false);
            var conexao = new Conexao();
            conexao.DownloadJsonRequest(Cenario.Servidor.Endereco + "/jsonwebservice/getrestaurantefuncionamento.aspx?restaurante=1&appversion=23.02.2016&cliente=");
            Assert.True(Telefone.Esperar(() => conexao.json != null, 10));
            Assert.Contains("\"EstaAberto\":true", conexao.json);
        }

        [Fact]
        public void SendJsonMailChegaAoServicoDeEmail()
        {
            Cenario.Iniciar(carregar: false);
            var conexao = new Conexao();
            conexao.SendJsonMail();
            Assert.True(Telefone.Esperar(() => conexao.json != null, 10));
            Assert.Equal("Email enviado: NOVO PEDIDO!", conexao.json);
        }
    }
}
