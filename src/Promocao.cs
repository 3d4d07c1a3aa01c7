/*
 * Models a promotion with its items and computes its total price from Tipo. VARIADA charges a
 * fixed price per promotion taken, and COMBINADO charges a per-piece price for every item piece
 * ordered; both read prices stored as strings. The item-list properties require ListaItemPromocao
 * to be set, since a null list throws when enumerated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LanbeVik;
using LanbeVik.Model;

public class Promocao
{
    private Desconto _descontoCliente;

    #region Propriedades

    public string Id { get; set; }
    public string IdRestaurante { get; set; }
    public string Nome { get; set; }
    public string Descricao { get; set; }
    public string Tipo { get; set; }
    public string ValorPeca { get; set; }
    public string ValorUnico { get; set; }
    public string DiasSemana { get; set; }
    public int MinimoPeca { get; set; }
    public string Imagem { get; set; }

    public string ImagemUrl
    {
        get { return string.Format("http://cdn.example/produtos_imagem/{0}", Imagem); }
    }

    public Desconto DescontoCliente { get; set; }
    public List<ItemPromocao> ListaItemPromocao { get; set; }

    public List<ItemPromocao> ListaItensEscolhidosPromocao
    {
        get
        {
            var retorno = new List<ItemPromocao>();
            // Returns an empty list while LanbeVik.Pedido.EscolheuPromocao is false; otherwise it
            // returns the items whose requested quantity is not zero.
            if (!LanbeVik.Pedido.EscolheuPromocao) return retorno;
            foreach (var itemPromocao in ListaItemPromocao)
            {
                if (itemPromocao.QuantidadePedida != 0)
                {
                    retorno.Add(itemPromocao);
                }
            }
            return retorno;
        }
    }

    public float ValorTotal
    {
        get
        {
            // For example, VARIADA with ValorUnico "12.5" and QuantidadePromocaoPedida 2 gives 25,
            // and COMBINADO with items of 2 and 3 pieces at ValorPeca "4.0" gives 20. Any other
            // Tipo, including null, gives 0.
            switch (Tipo)
            {
                case "VARIADA":
                    // The stored price uses a dot ("2.5") on any device. A null or non-numeric
                    // value throws.
                    return float.Parse(ValorUnico, CultureInfo.InvariantCulture)*quantidadePromocaoPedidaVefificada;
                case "COMBINADO":
                    var quantidadeItens = 0;
                    foreach (var itemPromocao in ListaItemPromocao)
                    {
                        quantidadeItens += itemPromocao.QuantidadePedida;
                    }
                    return quantidadeItens*float.Parse(ValorPeca, CultureInfo.InvariantCulture);
                default:
                    return 0;
            }
        }
    }

    public int QuantidadePromocaoPedida { get; set; }

    public int QuantidadeItensPedidos
    {
        get
        {
            var retorno = 0;
            foreach (var itempromocao in ListaItemPromocao)
            {
                retorno += itempromocao.QuantidadePedida;
            }
            return retorno;
        }
    }

    public int quantidadePromocaoPedidaVefificada
    {
        get
        {
            try
            {
                // An unset quantity of 0 counts as one promotion, so an unset count still charges
                // one promotion.
                if (QuantidadePromocaoPedida == 0) return 1;
                return QuantidadePromocaoPedida;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }

    #endregion

    public Promocao()
    {
    }

    public List<ItemPromocao> GetListaItemPromocao()
    {
        // Returns the list itself, so changes made through it alter this promotion.
        return ListaItemPromocao;
    }
}
