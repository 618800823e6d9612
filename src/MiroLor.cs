/*
 * Each tick reads a packed integer from a native function called by hash, unpacks it into a blend
 * and two indices, and writes them by reflection into another loaded assembly's SwitchState static
 * fields. Failed lookups are retried only every two seconds. A negative value after a write
 * restores stock values once.
 */
using System;
using System.Reflection;
using GTA;
using GTA.Native;

public sealed class MiroLor : Script
{
    private const ulong Cards = 7881690157432337463UL;
    private const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public;
    private FieldInfo _blend, _selected, _current, _available;
    private FieldInfo _drawing;
    private int _stateLookAt, _drawerLookAt;
    private bool _wrote;
    private int _last = int.MinValue;

    public MiroLor()
    {
        Interval = 0;
        Tick += OnTick;
    }

    /// <summary>
    /// Returns true and restamps lookAt when it is unset (0) or at least 2000 ms old.
    /// </summary>
    private static bool Due(ref int lookAt)
    {
        if (lookAt != 0 && Environment.TickCount - lookAt < 2000) return false;
        lookAt = Environment.TickCount;
        return true;
    }

    private bool FindState()
    {
        if (_blend != null) return true;
        if (!Due(ref _stateLookAt)) return false;
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            var type = assembly.GetType("ViSwitch.SwitchState", false);
            if (type == null) continue;
            _selected = type.GetField("Selected", Statics);
            _current = type.GetField("Current", Statics);
            _available = type.GetField("Available", Statics);
            var blend = type.GetField("Blend", Statics);
            // Without these fields _blend stays null, so the lookup is retried later; Current is
            // optional.
            if (_selected == null || _available == null || blend == null) break;
            _blend = blend;
            break;
        }
        return _blend != null;
    }

    private bool Drawing()
    {
        if (_drawing == null && Due(ref _drawerLookAt))
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType("ViExtras.Switcher", false);
                if (type == null) continue;
                _drawing = type.GetField("Drawing", Statics);
                break;
            }
        // A missing field or non-bool value counts as not drawing.
        try { return _drawing != null && (bool)_drawing.GetValue(null); }
        catch { return false; }
    }

    private void OnTick(object sender, EventArgs e)
    {
        int packed;
        // A throwing native call skips the whole tick.
        try { packed = Function.Call<int>((Hash)Cards, 0, 0); }
        catch { return; }

        if (packed < 0)
        {
            if (_wrote && FindState()) Write(0f, -1, -1, stock: true);
            _wrote = false; _last = int.MinValue; return;
        }
        if (!FindState()) return;
        if (Drawing()) Function.Call((Hash)Cards, 1, 1);
        // Only changed values are written; _last = int.MinValue forces the next write.
        if (packed == _last) return;
        _last = packed;
        // Bits 0-11 give blend in thousandths, and bits 12-15 and 16-19 give selected and current
        // plus one; e.g. 0x21320 gives 0.8, 0 and 1.
        Write((packed & 0xFFF) / 1000f,
            ((packed >> 12) & 0xF) - 1,
            ((packed >> 16) & 0xF) - 1,
            stock: false);
        _wrote = true;
    }

    private void Write(float blend, int selected, int current, bool stock)
    {
        try
        {
            // Game pages remain ordered 0-2 and GTA VI modes occupy 3-4.
            if (_available.GetValue(null) is bool[] available && available.Length >= 5)
                for (var i = 0; i < 5; i++) available[i] = stock ? i < 3 : i >= 3;
            _selected.SetValue(null, selected);
            _current?.SetValue(null, current);
            _blend.SetValue(null, blend);
        }
        catch (Exception exception)
        {
            // Because _blend is cleared, the next attempt waits for the two-second lookup window.
            GTA.UI.Notification.Show("GTA VI cards: " + exception.Message);
            // Clearing the fields makes FindState look the type up and the value be written again.
            _blend = null; _last = int.MinValue;
        }
    }
}
