// Stand-in for the ViSwitch mod's wheel state, which MiroLor finds by name.
namespace ViSwitch
{
    public static class SwitchState
    {
        public static int Selected, Current;
        public static bool[] Available = new bool[5];
        public static float Blend;
    }
}
