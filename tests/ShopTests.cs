using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ShopTests
{
    readonly ITestOutputHelper output;
    public ShopTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Scratch()
    {
        using (Play play = new Play())
        {
            try { GameConsole.Call("MainScreenView.OnPlayEvent"); } catch (Exception e) { output.WriteLine(e.ToString()); }
            play.Do("wait 1");
            output.WriteLine(play.Do("show"));
        }
    }
}
