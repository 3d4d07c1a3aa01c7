/*
 * Fires HTTP GET requests asynchronously and leaves the response body in the json property. Each
 * call clears json to null before starting, so a caller polls json: it stays null until the
 * callback has read the whole body. When two requests overlap, the one that finishes last wins.
 */
using System.Net;
using System.IO;
using Xamarin.Forms;
using Newtonsoft.Json;

public partial class Conexao
{
    #region Constructors

    public string json { get; set; }

    public Conexao()
    {
        this.json = null;
    }

    #endregion

    #region Get

    public void DownloadJsonRequest(string url)
    {
        this.json = null;
        var webRequest = (HttpWebRequest)WebRequest.Create(url);
        webRequest.Method = "GET";
        webRequest.BeginGetResponse(FinishDownloadRequest, webRequest);
    }

    #endregion Get
    #region Post

    public void SendJsonMail()
    {
        this.json = null;
        // The server base comes from the LANBEVIK_SERVIDOR environment variable, with a built-in
        // default when it is unset or blank.
        var servidor = System.Environment.GetEnvironmentVariable("LANBEVIK_SERVIDOR");
        if (string.IsNullOrWhiteSpace(servidor)) servidor = "http://10.0.1.180:8732";
        // TrimEnd drops a trailing slash so that a base ending in '/' does not produce a doubled
        // slash before service1.
        var webRequest = (HttpWebRequest)WebRequest.Create(servidor.TrimEnd('/') + "/service1/EnviaEmail?Json=NOVO PEDIDO!");
        webRequest.Method = "GET";
        webRequest.BeginGetResponse(FinishSendRequest, webRequest);

    }

    #endregion Post

    void FinishDownloadRequest(System.IAsyncResult result)
    {
        this.json = LerResposta(result);
    }

    void FinishSendRequest(System.IAsyncResult result)
    {
        this.json = LerResposta(result);
    }

    /// <summary>
    /// Runs on the callback thread: EndGetResponse completes the request, and both the response and
    /// the reader are disposed after the body is read to the end.
    /// </summary>
    static string LerResposta(System.IAsyncResult result)
    {
        var webRequest = (HttpWebRequest)result.AsyncState;
        using (var response = webRequest.EndGetResponse(result))
        using (var reader = new StreamReader(response.GetResponseStream()))
        {
            return reader.ReadToEnd();
        }
    }
}
