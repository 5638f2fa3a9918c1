using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The online match, hosted through the example's scene: the host's player and one client's.
public class OnlineTests : SceneTest
{
    readonly CustomNetworkMn net;
    readonly NetworkConnectionToClient client;
    readonly HoleControllerOn local, remote;

    public OnlineTests()
    {
        net = Scenes.Online();
        net.StartHost();
        client = net.ConnectClient();
        Scenes.Run(0.1f);
        local = NetworkServer.localConnection.identity.GetComponent<HoleControllerOn>();
        remote = client.identity.GetComponent<HoleControllerOn>();
    }

    string Score()
    {
        var ui = Object.FindFirstObjectByType<UIRender>();
        return Scenes.Get<TextMeshProUGUI>(ui, "txtYourScore").text + " - " + Scenes.Get<TextMeshProUGUI>(ui, "txtEnemyScore").text;
    }

    [Fact]
    public void AdmitsTwoPlayersAndRespawnsTheItemsForAFirstPlayerAgain()
    {
        var items = net.items.ToArray();
        Assert.Equal(net.posList.Select(pos => pos.position), items.Select(item => item.transform.position));

        var third = net.ConnectClient();
        Assert.Null(third.identity);
        Assert.Equal(2, net.numPlayers);

        client.Disconnect();
        NetworkServer.localConnection.Disconnect();
        net.ConnectClient();
        Assert.DoesNotContain(items, item => item);
        Assert.Equal(3, Object.FindObjectsByType<ItemController>(FindObjectsSortMode.None).Length);
    }

    [Fact]
    public void PlayersStartWithNoExpAndTheCameraFollowsTheLocalOne()
    {
        Assert.Equal((0, 0), (local.m_currentExp, remote.m_currentExp));
        Assert.Same(local.transform, CameraController.Instance.GetVirtualCam().Follow);
        Assert.Equal("0 - 0", Score());
    }

    [Fact]
    public void ClaimingExpScoresForThePlayerAndShowsItToBoth()
    {
        local.CmdClaimExp(local.netIdentity, 10, local.m_scale);
        Assert.Equal((10, 10, 10), (local.m_currentExp, local.m_yourScore, remote.m_enemyScore));
        Assert.Equal("10 - 0", Score());
        var txtExp = ObjectPoolingManager.Instance.listPooling[0].pool.Last(obj => obj.activeSelf);
        Assert.Equal("+10", Scenes.Get<TextMeshPro>(txtExp.GetComponent<TxtBonusExp>(), "txtExp").text);

        remote.CmdClaimExp(remote.netIdentity, 5, remote.m_scale);
        Assert.Equal("10 - 5", Score());
        remote.CmdClaimExp(local.netIdentity, 5, remote.m_scale);
        Assert.Equal((10, 10), (local.m_currentExp, remote.m_currentExp));
    }

    [Fact]
    public void ReachingTheThresholdMovesUpASizeAndKeepsTheExpBeyondIt()
    {
        local.CmdClaimExp(local.netIdentity, 35, local.m_scale);
        local.CmdClaimExp();
        Scenes.Run(1);

        Assert.Equal("Size 1", Scenes.Get<TextMeshPro>(local, "txtSize").text);
        Assert.Equal((5, 1.5f, 0.05f, 60f), (local.m_currentExp, local.transform.localScale.x, Scenes.Get<float>(local, "m_speed"), Scenes.Get<Slider>(local, "sliderLevel").maxValue));
        Assert.Equal(15f, CameraController.Instance.GetVirtualCam().m_Lens.OrthographicSize);

        local.CmdUpSize(NetworkServer.localConnection);
        Scenes.Set(remote, "m_currentSize", 4);
        remote.m_currentExp = 320;
        remote.CmdUpSize(client);
        Assert.Equal((1, 4), (Scenes.Get<int>(local, "m_currentSize"), Scenes.Get<int>(remote, "m_currentSize")));
    }

    [Fact]
    public void OnlyTheLocalPlayerMovesWithTheJoystick()
    {
        Scenes.joystick.Direction = new Vector2(0, 1);
        Scenes.Run(1);

        Assert.True(local.transform.position.z > 0.5f);
        Assert.True(Vector3.Distance(Scenes.Get<Transform>(local, "TF_Skin").rotation * Vector3.forward, Vector3.forward) < 0.01f);
        Assert.Equal(Vector3.zero, remote.transform.position);
    }

    [Fact]
    public void LeavingResetsTheScoresAndTheUi()
    {
        local.CmdClaimExp(local.netIdentity, 10, local.m_scale);
        remote.CmdClaimExp(remote.netIdentity, 5, remote.m_scale);

        client.Disconnect();
        Assert.False(remote.gameObject);
        Assert.Equal((10, 0), (local.m_yourScore, local.m_enemyScore));
        Assert.Equal("10 - 0", Score());

        NetworkServer.localConnection.Disconnect();
        Assert.Equal("0 - 0", Score());
    }

    [Fact]
    public void BoostersStunEndAndCollisionWorkOnTheOnlineHole()
    {
        local.Booster_UpSize();
        local.Booster_Magnet();
        local.Booster_Freeze();
        local.Booster_Indicator();
        local.Flash();
        local.StunByBomb();
        local.AddTime();
        local.EndGame();
        Engine.Send(local.gameObject, "OnCollisionEnter", new Collision { transform = remote.transform });
        Scenes.Run(2);
        var popup = MainCanvas.Instance.popupGameplay;
        Assert.Equal(1.5f, local.transform.localScale.x);
        Assert.True(popup.ListProgressBooster.All(bar => bar.gameObject.activeSelf));
        Assert.False(GameController.Instance.isCountingTime);
        Assert.Equal(0.075f, Scenes.Get<float>(local, "m_speed"), 4);
        Assert.True(Scenes.Get<bool>(local, "isStun") && local.isCollisingWithHole);
        Assert.Equal(8f, net.items[1].transform.position.z);
        Assert.True(Scenes.Get<ParticleSystem>(local, "VFX_AddTime").isPlaying && Scenes.Get<ParticleSystem>(local, "VFX_EndGame").isPlaying);

        local.ReturnTimeBooster(-15);
        Engine.Send(local.gameObject, "OnCollisionExit", new Collision { transform = remote.transform });
        Scenes.Run(3.1f);
        Assert.Equal(1f, local.transform.localScale.x);
        Assert.DoesNotContain(popup.ListProgressBooster, bar => bar.gameObject.activeSelf);
        Assert.True(GameController.Instance.isCountingTime);
        Assert.False(Scenes.Get<bool>(local, "isStun") || local.isCollisingWithHole);
    }
}
