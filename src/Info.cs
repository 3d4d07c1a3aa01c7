/*
 * Carries a numeric status and a message, as returned by Restaurante.GetCardapio.
 */
namespace LanbeVik
{
    /// <summary>
    /// Structure for error message and status
    /// </summary>
    public class Info
    {
        public int Status { get; set; }

        public string Message { get; set; }


    }
}
