using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// A tower's colour changer follows the tower's shots.
/// </summary>
public class TowerVisualTests : EngineTest
{
    [Fact]
    public void EachShotStopsTheLastReloadFadeAndStartsFromTheIdleColour()
    {
        GameWorld.Build();
        ColorChanger glow = SceneryWorld.GlowTower(Vector3.zero, 0.3f);
        Material material = glow.GetComponent<Renderer>().material;
        Monster prefab = SceneryWorld.Monster(MonsterSound.none);
        prefab.gameObject.AddComponent<Collider>();
        Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);

        // The first shot, its fade to red and most of the reload fade back.
        Engine.Step();
        Assert.Equal(Color.white, material.color);
        Engine.Run(17f / 60f);
        Assert.InRange(material.color.g, 0.5f, 0.7f);

        // The second shot.
        Engine.Step();
        Assert.Equal(Color.white, material.color);
        Engine.Step();
        Assert.Equal(5f / 6f, material.color.g, 3);
    }
}
