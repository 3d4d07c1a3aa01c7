/*
 * Represents a menu product: ids, price, names, type and subtype, plus read-only properties that
 * derive display text and an image URL from those values. Several constructors fill subsets of the
 * fields, and any fields left out keep their defaults.
 */
using Newtonsoft.Json;

    public class Produto
    {
        /* Construtores */
        public Produto(int id_restaurante)
        {
            this.id_rest = id_restaurante;
        }
        /// <summary>
        /// Leaves id_prod at 0; the seven-argument overload sets it as well.
        /// </summary>
        public Produto(int id_r, float v, string n, string d, string t, string st)
        {
             this.id_rest = id_r;
             this.valor = v;
             this.nome = n;
             this.descricao = d;
             this.tipo = t;
             this.subtipo = st;
        }
        public Produto(int id_r, int id_p, float v, string n, string d, string t, string st)
        {
             this.id_rest = id_r;
             this.valor = v;
             this.nome = n;
             this.descricao = d;
             this.tipo = t;
             this.subtipo = st;
             this.id_prod = id_p;
        }

        public Produto()
        {
            //nada
        }

        public Produto(int idR, int idP)
        {
            this.id_prod = idP;
            this.id_rest = idR;
        }

        /* Propriedades */

        public int id_prod { get; set; }
        public int id_rest { get; set; }
        public float valor { get; set; }
        public string nome { get; set; }
        public string descricao { get; set; }
        public string tipo { get; set; }
        public string subtipo { get; set; }
        public int unidades { get; set; }
        public string descricao_subtipo { get; set; }
        public string json { get; set; }
        public int PosicaoLista { get; set; }
        public string UrlImagem
        {
            get
            {
                // A blank image name yields the placeholder URL; otherwise the name is appended to
                // the product image path.
                if (string.IsNullOrWhiteSpace(Imagem)) return "http://cdn.example/produtos_imagem/no-picture.png";
                return string.Format ("http://cdn.example/produtos_imagem/{0}", Imagem);
            }
        }

        public int quantidade_minima { get; set; }
        public int QuantidadeMinima
        {
            get
            {
                // An unset minimum of 0 counts as 1, so at least one unit is required.
                if (quantidade_minima == 0) return 1;
                return quantidade_minima;
            }
        }
        public string DescricaoQuantidadeMinima
        {
            get
            {
                // The text appears only for minimums above 1: 6 gives "Mínimo de 6 unidades",
                // while 0 and 1 give an empty string.
                if (quantidade_minima > 1) return string.Format("Mínimo de {0} unidades", quantidade_minima);
                return "";
            }
        }

        public string Titulo
        {
            get 
            {
                // For example, subtype "Pizza" with "Grande" gives "Pizza - Grande"; without a
                // subtype description it gives just "Pizza".
                if (string.IsNullOrWhiteSpace(descricao_subtipo)) return string.Format("{0}", subtipo);
                return string.Format("{0} - {1}", subtipo, descricao_subtipo);
            }
        }
        public string subtitulo
        {
            get
            {
                if (string.IsNullOrEmpty(descricao))
                {
                    // With no description, a count of 0, 1 or less reads "1 unidade", and 3 reads
                    // "3 unidades".
                    if (this.unidades<=1) return string.Format("{0} unidade", 1);
                    else return string.Format("{0} unidades", unidades);
                }
                else
                    return descricao;
            }
        }
        public string ImagemTipo { get; set; }
        public string IconeTipo { get; set; }
        public string Imagem { get; set; }
        public string urlGroup { get; set; }
        public string infoFull { get; set; }

        public string ValorString
        {
            get
            {
                // Formats the float with the current culture and no fixed decimals, so 12.5 reads
                // "R$12.5" or "R$12,5" depending on the device, and 10 reads "R$10".
                return string.Format("R${0}", valor);  
            }
        }
    }
