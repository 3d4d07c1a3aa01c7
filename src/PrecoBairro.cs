/*
 * Holds a name, a float value and a region id; Aplicativo.ListBairrosNomes lists the names.
 */
using Newtonsoft.Json;


namespace LanbeVik
{
    public class PrecoBairro
    {
        public string Nome { get; set; }
        public float Valor { get; set; }
        public string IdRegiao { get; set; }
    }
}
