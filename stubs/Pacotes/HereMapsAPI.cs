// Stand-in for the iOS head's location helper: only its debug text is read by the shared code.
namespace LanbeVik
{
    public static class HereMapsAPI
    {
        public static string ToDebug = "";
    }
}
