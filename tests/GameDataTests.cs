using UnityEngine;
using Xunit;

public class GameDataTests : SceneTest
{
    [Fact]
    public void ReadsHoleSizesAndSkinsFromTheShippedCsvFiles()
    {
        Engine.Clear();
        var data = new GameObject("GameData").AddComponent<GameData>();

        Assert.Equal(5, data.cSVHoleDatas.Length);
        Assert.Equal((30, 1f, 0.045f), (data.cSVHoleDatas[0].ExpToUpSize, data.cSVHoleDatas[0].Scale, data.cSVHoleDatas[0].Speed));
        Assert.Equal((60, 1.5f, 0.05f), (data.cSVHoleDatas[1].ExpToUpSize, data.cSVHoleDatas[1].Scale, data.cSVHoleDatas[1].Speed));
        Assert.Equal(1, data.cSVSkinHoles[1].ID);
        Assert.All(data.cSVSkinHoles, skin => Assert.NotNull(Resources.Load<GameObject>(skin.URL_Prefab)));
    }
}
