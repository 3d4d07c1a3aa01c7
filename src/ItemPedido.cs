/*
 * Represents one line of the customer's order: a product, its quantity and a note. The display
 * strings are computed from Item on every read, so Item must be set before any of them is read.
 */
namespace LanbeVik
{
    public class ItemPedido
    {
        public int IdPromocao { get; set; }
        public int Quantidade { get; set; }
        public string Observacao { get; set; }
        public Produto Item { get; set; }

        public float Valor
        { 
            // Line total, e.g. Quantidade 3 times Item.valor 12.5 gives 37.5; throws if Item is
            // null.
            get { return this.Quantidade * this.Item.valor; }
            private set { this.Valor = this.Quantidade * this.Item.valor; }
        }

        public string NomeQuantidade
        {
            get
            {
               return string.Format("{0} | {1} Unidade(s)", this.Item.nome, this.Quantidade);
            }
            private set { NomeQuantidade = value; }
        }


        public string Descricao
        {
            get
            {
                // The arguments are swapped by position, so subtipo prints first, as "subtipo -
                // descricao".
                return string.Format("{1} - {0}", this.Item.descricao, this.Item.subtipo);
            }
            private set { this.Descricao = this.Item.descricao; }
        }
        
        public string ValorString
        {
            get
            {                
                    return string.Format("R${0}", this.Valor);                
            }
            private set { this.ValorString = value;  }
        }

    }

}
