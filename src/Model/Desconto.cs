namespace LanbeVik.Model
{
    /// <summary>
    /// Desconto do cliente na promoção do dia
    /// </summary>
    public class Desconto
    {
        public float Valor { get; set; }
    }
}
