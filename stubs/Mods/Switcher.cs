// Stand-in for the ViExtras mod's switcher, which MiroLor finds by name.
namespace ViExtras
{
    public static class Switcher
    {
        public static bool Drawing;
    }
}
