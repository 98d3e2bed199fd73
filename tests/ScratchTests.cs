using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests
{
    ITestOutputHelper output;
    public ScratchTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Level1()
    {
        ZombieGameControl zgc = Play.Start();
        for (int i = 0; i < 5; i++)
        {
            Play.Kill(zgc);
        }
        output.WriteLine(Play.Screen());
        for (int i = 0; i < 6; i++) {
        Play.Do("wait 1");
        output.WriteLine(Play.Screen());
        }
        Play.Kill(zgc);
        output.WriteLine(Play.Screen());
        Play.Kill(zgc);
        output.WriteLine(Play.Screen());
    }
}
