using GameSparks.Api;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class AroundTests : World
{
    private readonly ITestOutputHelper output;
    public AroundTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Explore()
    {
        ExistingPlayer("bob").Cards.AddRange(new[] { 30, 30, 30, 1, 1 });
        Login("bob");
        Do("press CraftingToggle", "wait 0.5");
        output.WriteLine(Host.Look());
        Do("press RecipeDetailsButton", "wait 0.5");
        output.WriteLine(Host.Look());
        Do("press StartCraftingButton", "wait 0.5");
        output.WriteLine(Host.Look());
        foreach (var d in TrackingServer.Documents) output.WriteLine(d.index + " " + d.type + " " + d.document.ToString(Newtonsoft.Json.Formatting.None));
        foreach (var e in Engine.Exceptions) output.WriteLine(e.ToString());
    }
}
