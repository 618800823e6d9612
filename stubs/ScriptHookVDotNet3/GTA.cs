// Stand-in for the ScriptHookVDotNet v3 hook's API, which only the game loads: the host (the
// example, or a test) raises Tick and answers the natives; unanswered, a call throws.
using System;

namespace GTA
{
    public abstract class Script
    {
        public int Interval { get; set; }
        public event EventHandler Tick;

        public void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
    }
}

namespace GTA.Native
{
    public enum Hash : ulong { }

    public static class Function
    {
        public static Func<Hash, object[], object> Answer;

        public static T Call<T>(Hash hash, params object[] arguments) => (T)Answer(hash, arguments);

        public static void Call(Hash hash, params object[] arguments) => Answer(hash, arguments);
    }
}

namespace GTA.UI
{
    public static class Notification
    {
        public static void Show(string message) => Console.WriteLine(message);
    }
}
