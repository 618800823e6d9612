using System;
using System.Reflection;
using System.Reflection.Emit;
using GTA.Native;
using ViExtras;
using ViSwitch;
using Xunit;

public class MiroLorTests
{
    private readonly MiroLor _script = new MiroLor();
    private string _calls = "";
    private int _packed;

    public MiroLorTests()
    {
        // The statics are shared by all tests, so each one starts from a fresh array and the
        // sentinel 7, which shows whether a field was written.
        SwitchState.Available = new bool[5];
        SwitchState.Selected = SwitchState.Current = 7;
        SwitchState.Blend = 7f;
        Switcher.Drawing = false;
        Function.Answer = (hash, arguments) =>
        {
            // Each call adds its arguments joined by commas plus a space, so two calls read as
            // "0,0 1,1 ".
            _calls += string.Join(",", arguments) + " ";
            return _packed;
        };
    }

    private string Tick(int packed)
    {
        _packed = packed;
        _script.RaiseTick();
        // Each slot becomes a digit, so {false,false,false,true,true} gives "00011".
        var available = string.Concat(Array.ConvertAll(SwitchState.Available, a => a ? 1 : 0));
        // The invariant culture keeps the blend as "0.5" whatever the machine's culture.
        return FormattableString.Invariant($"{SwitchState.Blend} {SwitchState.Selected} {SwitchState.Current} {available}");
    }

    [Fact]
    public void ActiveValueShowsTheModes()
    {
        Assert.Equal("0.5 0 1 00011", Tick(0x211F4));
        Assert.Equal("0,0 ", _calls);
    }

    [Fact]
    public void InactiveAfterActiveRestoresTheStockCards()
    {
        Tick(0x211F4);
        Assert.Equal("0 -1 -1 11100", Tick(-1));
        Assert.Equal("0.5 0 1 00011", Tick(0x211F4));
    }

    [Fact]
    public void DrawingSwitcherGetsTheNativeCalledWithOneOne()
    {
        Switcher.Drawing = true;
        Tick(0x211F4);
        Assert.Equal("0,0 1,1 ", _calls);
    }

    [Fact]
    public void WritesNothingInactiveFirstUnchangedOnAThrowingNativeOrIntoShortSlots()
    {
        Assert.Equal("7 7 7 00000", Tick(-1));
        Tick(0x211F4);
        SwitchState.Blend = 7f;
        SwitchState.Available = new bool[4];
        Assert.Equal("7 0 1 0000", Tick(0x211F4));
        Assert.Equal("0.5 1 1 0000", Tick(0x221F4));
        Function.Answer = (hash, arguments) => throw new InvalidOperationException();
        Assert.Equal("0.5 1 1 0000", Tick(-1));
    }

    [Fact]
    public void FailedWriteNotifiesAndLooksTheWheelUpAgain()
    {
        // The separate domain keeps the wheel type built at run time and the redirected console
        // away from this domain.
        var domain = AppDomain.CreateDomain("broken", null, AppDomain.CurrentDomain.SetupInformation);
        domain.DoCallBack(TickBrokenWheel);
        // Splitting on the prefix gives one more piece than there are matches, so 3 means two
        // notifications.
        Assert.Equal(3, ((string)domain.GetData("shown")).Split(new[] { "GTA VI cards: " }, 0).Length);
    }

    // Without the stand-in loaded, a wheel whose fields take no ints.
    private static void TickBrokenWheel()
    {
        var type = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Broken"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("Broken").DefineType("ViSwitch.SwitchState", TypeAttributes.Public);
        foreach (var name in new[] { "Selected", "Available", "Blend" })
            type.DefineField(name, typeof(string), FieldAttributes.Public | FieldAttributes.Static);
        type.CreateType();
        var shown = new System.IO.StringWriter();
        Console.SetOut(shown);
        Function.Answer = (hash, arguments) => 0x211F4;
        var script = new MiroLor();
        // Only the third frame is due to look the dropped wheel up again.
        script.RaiseTick();
        script.RaiseTick();
        // This lets more than two seconds pass before the third frame.
        System.Threading.Thread.Sleep(2100);
        script.RaiseTick();
        AppDomain.CurrentDomain.SetData("shown", shown.ToString());
    }
}
