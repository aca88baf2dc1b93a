// Stand-in for the CAD host program: see README.
namespace CadHost
{
    public static class Program
    {
        public static int Main(string[] args) => 0;
    }
}
