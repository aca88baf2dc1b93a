// Stand-in for the licence service: it holds no licence, so every check-out is refused.
namespace License
{
    public static class LicenseServer
    {
        /// <summary>Asks for a licence of the feature for this session; the stand-in has none to give.</summary>
        public static bool CheckOut(string feature) => false;

        /// <summary>Hands back a licence checked out before; with none out there is nothing to do.</summary>
        public static void CheckIn(string feature)
        {
        }
    }
}
