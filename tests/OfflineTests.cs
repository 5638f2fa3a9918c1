using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The offline round, through the example's scene.
public class OfflineTests : SceneTest
{
    readonly HoleController hole;
    readonly GameController game;
    readonly PopupGameplay popup;

    public OfflineTests()
    {
        hole = Scenes.Offline();
        game = GameController.Instance;
        popup = MainCanvas.Instance.popupGameplay;
    }

    [Fact]
    public void RoundStartLoadsTheChosenSkinAndRunsTheClock()
    {
        DataSaveManager.playerSaveData.idChosen_skinhole = 1;
        Scenes.Run(1);

        Assert.Equal("Skin_Galaxy(Clone)", Scenes.Get<Transform>(hole, "TF_Skin").GetChild(0).name);
        Assert.Equal(119f, game.timeLeft, 2);
    }

    [Fact]
    public void JoystickMovesTheHoleAtItsSizesSpeedAndTurnsTheSkin()
    {
        Scenes.joystick.Direction = new Vector2(1, 0);
        Scenes.Run(3);
        var position = hole.transform.position;
        Engine.Step(0.02f);

        Assert.InRange(hole.transform.position.x - position.x, 0.044f, 0.0451f);
        Assert.True(Vector3.Distance(Scenes.Get<Transform>(hole, "TF_Skin").rotation * Vector3.forward, new Vector3(1, 0, 0)) < 0.01f);
    }

    [Fact]
    public void EatingGainsExpAndScoreAndGrowsASizeAtTheThreshold()
    {
        Scenes.Run(0.1f);
        Scenes.Eat(Scenes.items[0]);
        Scenes.Eat(Scenes.items[0]);
        Assert.Equal((20, 20), (hole.m_currentExp, game.currentScore));

        Scenes.Eat(Scenes.items[0]);
        Scenes.Run(1);
        Assert.Equal("Size 1", Scenes.Get<TextMeshPro>(hole, "txtSize").text);
        Assert.Equal((0, 30, 1.5f, 0.05f), (hole.m_currentExp, game.currentScore, hole.transform.localScale.x, Scenes.Get<float>(hole, "m_speed")));
        Assert.Equal((15f, 60f), (CameraController.Instance.GetVirtualCam().m_Lens.OrthographicSize, Scenes.Get<Slider>(hole, "sliderLevel").maxValue));

        Scenes.Set(hole, "m_currentSize", 4);
        hole.m_currentExp = 320;
        Scenes.Eat(Scenes.items[0]);
        Assert.Equal((4, 330), (Scenes.Get<int>(hole, "m_currentSize"), hole.m_currentExp));
    }

    [Fact]
    public void FoodCoinEventAndAddTimeItemsDoTheirWorkAndGoInactive()
    {
        Scenes.Run(0.1f);
        game.isPlaying = false;
        foreach (var item in Scenes.items.Where(item => item.type != "Bomb")) Scenes.Eat(item);

        Assert.False(Scenes.items[0].coll.enabled);
        Assert.Equal((5, 15, 1), (popup.m_CoinClaim, DataSaveManager.playerSaveData.m_coin, popup.m_EventClaim));
        Assert.True(game.isPlaying);
        Assert.True(Scenes.Get<ParticleSystem>(hole, "VFX_AddTime").isPlaying);
        DataSaveManager.LoadData();
        Assert.Equal((15, 1), (DataSaveManager.playerSaveData.m_coin, DataSaveManager.dailyRewardData.m_eventClaim));
        Scenes.Run(1.4f);
        Assert.True(Scenes.items[0].gameObject.activeSelf);
        Scenes.Run(0.2f);
        Assert.DoesNotContain(Scenes.items, item => item.type != "Bomb" && item.gameObject.activeSelf);
    }

    [Fact]
    public void BombStunsTheHoleForFiveSeconds()
    {
        Scenes.Run(0.1f);
        Scenes.joystick.Direction = new Vector2(1, 0);
        Scenes.Eat(Scenes.items[3]);
        var bomb = ObjectPoolingManager.Instance.listPooling[1].pool.Single();
        Assert.Equal(new Vector3(0, 0.5f, 0), bomb.transform.position);

        Scenes.Run(4.9f);
        Assert.Equal(Vector3.zero, hole.transform.position);
        Scenes.Run(0.2f);
        Assert.NotEqual(Vector3.zero, hole.transform.position);
    }

    [Fact]
    public void BoostersRunShowTheirBarsAndEndWhenTheirTimeIsUp()
    {
        var pulled = Scenes.Item("", new Vector3(1.5f, 0, 0));
        var noRigidbody = Scenes.Item("", new Vector3(0, 0, 1.5f), false);
        Scenes.Run(0.1f);
        hole.Booster_UpSize();
        hole.Booster_Magnet();
        hole.Booster_Freeze();
        hole.Booster_Indicator();
        hole.Flash();
        Scenes.Run(2);

        Assert.Equal(1.5f, hole.transform.localScale.x);
        Assert.Equal(new[] { 10, 15, 8, 10 }, popup.ListProgressBooster.Select(bar => (int)Math.Round(bar.value)));
        Assert.True(popup.ListProgressBooster.All(bar => bar.gameObject.activeSelf));
        Assert.Equal(119.9f, game.timeLeft, 3);
        Assert.Equal(0.075f, Scenes.Get<float>(hole, "m_speed"), 4);
        Assert.Equal(1f, pulled.transform.position.x, 1);
        Assert.Equal(1.5f, noRigidbody.transform.position.z);
        Assert.Equal(10f, Scenes.items[2].transform.position.z);

        hole.ReturnTimeBooster(-15);
        Scenes.Set(hole, "dateTimeStart_Flash", DateTime.Now.AddSeconds(-15));
        Scenes.Run(2);
        Assert.Equal(1f, hole.transform.localScale.x);
        Assert.DoesNotContain(popup.ListProgressBooster, bar => bar.gameObject.activeSelf);
        Assert.False(popup.listImgIce[0].gameObject.activeSelf || Scenes.Get<Image>(popup, "imgIndicator").gameObject.activeSelf);
        Assert.True(game.timeLeft < 119.9f);
        Assert.Equal(0.045f, Scenes.Get<float>(hole, "m_speed"));
    }

    [Fact]
    public void RoundEndsWhenTheClockReachesZero()
    {
        game.timeLeft = 0.5f;
        Scenes.Run(0.6f);
        Assert.False(game.isPlaying);
        Assert.True(Scenes.Get<ParticleSystem>(hole, "VFX_EndGame").isPlaying);

        Scenes.joystick.Direction = new Vector2(1, 0);
        Scenes.Run(1);
        Assert.Equal(Vector3.zero, hole.transform.position);
    }

    [Fact]
    public void TouchingAnotherHoleSetsAndClearsTheFlag()
    {
        var other = new Collision { transform = new GameObject("OtherHole").AddComponent<HoleController>().transform };
        Engine.Send(hole.gameObject, "OnCollisionEnter", other);
        Assert.True(hole.isCollisingWithHole);
        Engine.Send(hole.gameObject, "OnCollisionExit", other);
        Assert.False(hole.isCollisingWithHole);
    }
}
