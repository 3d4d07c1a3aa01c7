namespace LanbeVik.Model
{
    /// <summary>
    /// Acesso do cliente ao facebook
    /// </summary>
    public class AcessoFacebook
    {
    }
}
