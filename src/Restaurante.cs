/*
 * Downloads and holds the restaurant's data and searches its menu. GetCardapio fetches one JSON
 * document, reads it as an Aplicativo, stores its restaurante and listPrecoBairro in static
 * Aplicativo fields and records the outcome in the shared InfoGetCardapio. GetListCardapioAsync
 * runs that download until one has succeeded and waits for the menu list, which FiltraListCardapio
 * then searches. The static PromocaoDia and InfoGetCardapio are also read by Pedido and
 * PedidoEnvio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanbeVik
{
    /// <summary>
    /// Classe com informaçoes do restaurante
    /// </summary>
    public class Restaurante
    {

        /// <summary>
        /// Informacao que vem do servidor
        /// </summary>
        public static bool TaBaixando { get; set; }

        /// <summary>
        /// Id do restaurante
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// nome do restaurante
        /// </summary>
       public string nome { get; set; }
        
        /// <summary>
        /// telefone do restaurante
        /// </summary>
        public string telefone { get; set; }
        
        /// <summary>
        /// endereco do restaurante
        /// </summary>
        public string endereco { get; set; }
        
        /// <summary>
        /// valor da taxa para entrega
        /// </summary>
        public float ValorFrete { get; set; }

        public bool EstaAberto;
        
        /// <summary>
        /// informa ao cliente se restaurante está aberto ou fechado
        /// </summary>
        public string DescricaoFuncionamento { get; set; }
        
        /// <summary>
        /// valor mínimo do pedido
        /// </summary>
        public float PedidoValorMinimo { get; set; }
        
        /// <summary>
        /// tempo de espera (minino)
        /// </summary>
        public string TempoEsperaMin { get; set; }

        /// <summary>
        /// tempo de espera (máximo)
        /// </summary>
        public string TempoEsperaMax { get; set; }
        
        /// <summary>
        /// tempo de espera local
        /// </summary>
        public string TempoEsperaLocal { get; set; }

        /// <summary>
        /// Static view of the downloaded menu. It throws while Aplicativo.Restaurante is null and
        /// returns null while that restaurant has no list.
        /// </summary>
        public static List<Produto> ListaProdutosStatic
        {
            get
            {
                return  Aplicativo.Restaurante.ListaProdutos;
            }
        }

        public List<Produto> ListaProdutos { get; set; }

      

        public int MyProperty { get; set; }

        public string TempoEspera
        {

            get
            {
                
                    // The wait text depends on the static Pedido.ReceberEmCasa, not on this
                    // instance, e.g. min "30" and max "45" give "30 ~ 45" for delivery.
                    if (Pedido.ReceberEmCasa)
                    {
                        return string.Format("{0} ~ {1}", TempoEsperaMin, TempoEsperaMax);
                    }
                    else
                    {
                        return TempoEsperaLocal;
                    }
                
                
            }
        }

        public static async Task<Info> GetCardapio()
        {
            TaBaixando = true;

            // Times the download with Xamarin.Insights, from here until just before a successful
            // return.
            var handle = Xamarin.Insights.TrackTime("Tempo para obter informações do restaurante");
            handle.Start();

            string json = await new Controle().HttpGetString(
                                string.Format(
                                "https://orders.example/jsonwebservice/getrestauranteinfo.aspx?id_restaurante=1&mobileos={0}&appversion={1}&cliente={2}"
                                , Aplicativo.MobileOS
                                , Aplicativo.AppVersion
                                , Aplicativo.ClienteFb.IdCliente)
                                );
                  
                                
            // An empty or blank response sets the shared InfoGetCardapio to status -1 and leaves
            // the previous restaurant and fee list in place.
            if (string.IsNullOrWhiteSpace(json))
            {
                InfoGetCardapio.Status = -1;
                InfoGetCardapio.Message = "Erro ao obter cardápio";
                return InfoGetCardapio;
               
            }

            // The response is read as the Aplicativo type, whose restaurante and listPrecoBairro
            // fields feed the static app state.
            var allData = Newtonsoft.Json.JsonConvert.DeserializeObject<Aplicativo>(json);

            Aplicativo.Restaurante = allData.restaurante;
            Aplicativo.ListPrecoBairro = allData.listPrecoBairro;


            // Status 1 marks success. GetListCardapioAsync downloads again while the status is the
            // initial 0 or a failed -1.
            InfoGetCardapio.Status = 1;
            InfoGetCardapio.Message = "Ok";
            handle.Stop();
            return InfoGetCardapio;
        }
        
        public static async Task<List<Produto>> GetListCardapioAsync()
        {
            while(InfoGetCardapio.Status != 1)
            {
                await GetCardapio();
            }
                 
            // Polls every 200 ms until ListaProdutosStatic is non-null, then returns that same
            // shared list.
            while(ListaProdutosStatic == null)
            {
                await Task.Delay(200);
            }
            return ListaProdutosStatic;
            
        }

        public static List<Produto> FiltraListCardapio(string query)
        {
            // Case-insensitive substring search over nome, descricao, subtitulo and Titulo, e.g.
            // "frango" matches a descricao containing "Frango". An empty query matches every
            // product, and all four fields must be non-null.
            query = query.ToUpperInvariant();

            var ret = new List<Produto>();
            foreach (var prod in ListaProdutosStatic)
            {
                if ( prod.nome.ToUpperInvariant().Contains(query) ||
                     prod.descricao.ToUpperInvariant().Contains(query) ||
                     prod.subtitulo.ToUpperInvariant().Contains(query) ||
                     prod.Titulo.ToUpperInvariant().Contains(query))
                {
                    ret.Add(prod);
                }
            }
           
            return ret;
        }

        public string[] FormasPagamento = new string[] { "Dinheiro", "Cartão Crédito", "Cartão Débito", "Ticket Restaurante", "Sodexo Refeição" };

        public static Promocao PromocaoDia = new Promocao();

        
        /// <summary>
        /// Status 0 means no download has been attempted yet; GetCardapio overwrites this same
        /// object in place.
        /// </summary>
        public static Info InfoGetCardapio = new Info() { Status = 0, Message = "Ainda não definido" };
    }
}
