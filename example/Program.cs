// Plays the game for MiroLor: a frame a line of standard input, the native's value in hex
// (negative for inactive), optionally followed by "drawing".
using System;
using GTA.Native;
using ViExtras;
using ViSwitch;

public static class Program
{
    public static void Main()
    {
        var packed = 0;
        Function.Answer = (hash, arguments) =>
        {
            if ((int)arguments[0] == 1) Console.WriteLine("native called with (1, 1)");
            return packed;
        };
        var script = new MiroLor();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            var value = line.Split(' ')[0];
            packed = Convert.ToInt32(value.TrimStart('-'), 16) * (value[0] == '-' ? -1 : 1);
            Switcher.Drawing = line.EndsWith(" drawing");
            script.RaiseTick();
            Console.WriteLine("blend {0} selected {1} current {2} available {3}", SwitchState.Blend,
                SwitchState.Selected, SwitchState.Current, string.Join(" ", SwitchState.Available));
        }
    }
}
