/*
 * Drives the game's managers through an offline round and then an online match in one process,
 * advancing time with Scenes.Run and printing after each step what it changed. The offline part
 * builds its scene with Scenes.Offline, steers the hole through the joystick's Direction field,
 * feeds it items with Scenes.Eat, switches on the boosters and ends the round by cutting the
 * clock. The online part builds a networked scene with Scenes.Online, starts a host, connects
 * clients, scores for both players and disconnects them. Each printout reads state left by the
 * steps before it, and non-public fields are read by name with Scenes.Get, so a renamed field
 * fails only at run time.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The offline round: each job's step, then what it did.
Console.WriteLine("== Offline round ==");
var hole = Scenes.Offline();
var game = GameController.Instance;
var popup = MainCanvas.Instance.popupGameplay;
var skin = Scenes.Get<Transform>(hole, "TF_Skin");
var camera = CameraController.Instance.GetVirtualCam();
Console.WriteLine($"coins saved by earlier runs: {DataSaveManager.playerSaveData.m_coin}");
// Fifty steps of 0.02 s; while the clock counts, GameController takes 0.02 off each step, so 120
// falls to about 119.0.
Scenes.Run(1);
Console.WriteLine($"1. round start: skin {skin.GetChild(0).name} under TF_Skin; clock 120 -> {game.timeLeft:F1} s; tile scale {Scenes.tile.transform.localScale}");

// The joystick stays at (1, 0), pushed right, until the next assignment, so every step in between
// reads it.
Scenes.joystick.Direction = new Vector2(1, 0);
Scenes.Run(1);
Console.WriteLine($"2. move: joystick right 1 s at speed {Scenes.Get<float>(hole, "m_speed")}: hole at {hole.transform.position}, skin faces {skin.rotation * Vector3.forward}");
Scenes.joystick.Direction = new Vector2(0, 0);
Scenes.Run(3);

Console.WriteLine("3./4. eat one item of each type:");
// Items keep the order Scenes.Offline gives them: 0 Food, 1 Coin, 2 Event, 3 Bomb, 4 AddTime, at x
// -6, -3, 0, 3 and 6.
Scenes.Eat(Scenes.items[0]);
Console.WriteLine($"  food: exp {hole.m_currentExp}, score {game.currentScore}, collider on {Scenes.items[0].coll.enabled}");
Scenes.Eat(Scenes.items[1]);
Console.WriteLine($"  coin: popup coins {popup.m_CoinClaim}, saved coins {DataSaveManager.playerSaveData.m_coin}");
Scenes.Eat(Scenes.items[2]);
Scenes.Run(1);
// LoadData replaces both save objects with what the JSON files hold, so the next line shows what
// was written rather than what was in memory.
DataSaveManager.LoadData();
Console.WriteLine($"  event: popup events {popup.m_EventClaim}; read back: coins {DataSaveManager.playerSaveData.m_coin}, events {DataSaveManager.dailyRewardData.m_eventClaim}");
Console.WriteLine($"  grown at 30 exp: {Scenes.Get<TMPro.TextMeshPro>(hole, "txtSize").text}, exp {hole.m_currentExp}, score {game.currentScore}, scale {hole.transform.localScale.x}, "
    + $"speed {Scenes.Get<float>(hole, "m_speed")}, camera {camera.m_Lens.OrthographicSize}, slider max {Scenes.Get<Slider>(hole, "sliderLevel").maxValue}");
Scenes.joystick.Direction = new Vector2(0, 1);
// Taken with the joystick pushed forward, so any movement during the stun shows in the distance
// printed below.
var position = hole.transform.position;
Scenes.Eat(Scenes.items[3]);
Scenes.Run(1);
// listPooling[1] is the VFX_Bomb pool, the second one Scenes adds, and pool[0] is its first
// object.
Console.WriteLine($"  bomb: VFX_Bomb at {ObjectPoolingManager.Instance.listPooling[1].pool[0].transform.position}; stunned 1 s: hole moved {Vector3.Distance(position, hole.transform.position):F2}");
Scenes.Run(4.5f);
// After 1 + 4.5 = 5.5 s the position is taken again, so the next distance covers 5.5 to 6 s after
// the bomb.
position = hole.transform.position;
Scenes.Run(0.5f);
Console.WriteLine($"  bomb: 5 s on, free: hole moved {Vector3.Distance(position, hole.transform.position):F2}");
Scenes.joystick.Direction = new Vector2(0, 0);
Scenes.Eat(Scenes.items[4]);
Console.WriteLine($"  add time: round playing {game.isPlaying}, VFX_AddTime playing {Scenes.Get<ParticleSystem>(hole, "VFX_AddTime").isPlaying}");
Scenes.Run(3);
Console.WriteLine($"  1.5 s after eating, items active: {Scenes.items.Count(item => item.gameObject.activeSelf)}");

hole.Booster_UpSize();
hole.Booster_Magnet();
hole.Booster_Freeze();
hole.Booster_Indicator();
hole.Flash();
// Two items 2 units from the hole: one to the right with a Rigidbody, one ahead with none.
var pulled = Scenes.Item("", hole.transform.position + new Vector3(2, 0, 0));
var noRigidbody = Scenes.Item("", hole.transform.position + new Vector3(0, 0, 2), false);
var clock = game.timeLeft;
Scenes.Run(2);
// Lists the sliders in the order Scenes adds them, UpSize, Indicator, Magnet, Freeze, each rounded
// to whole seconds, or '-' while hidden.
string Bars() => string.Join(", ", popup.ListProgressBooster.Select(bar => bar.gameObject.activeSelf ? $"{bar.name} {bar.value:F0} s" : "-"));
Console.WriteLine($"5. boosters on: scale {hole.transform.localScale.x}, camera {camera.m_Lens.OrthographicSize}, bars [{Bars()}], clock stopped {clock == game.timeLeft}, speed {Scenes.Get<float>(hole, "m_speed")}");
Console.WriteLine($"  magnet: item 2.00 away pulled to {Vector3.Distance(pulled.transform.position, hole.transform.position):F2}; "
    + $"item with no Rigidbody skipped, still {Vector3.Distance(noRigidbody.transform.position, hole.transform.position):F2}");
hole.ReturnTimeBooster(-15);
Scenes.Run(2);
Console.WriteLine($"  15 s on: scale {hole.transform.localScale.x}, bars [{Bars()}], ice shown {popup.listImgIce[0].gameObject.activeSelf}, "
    + $"indicator shown {Scenes.Get<Image>(popup, "imgIndicator").gameObject.activeSelf}, clock running {clock > game.timeLeft}, flash speed {Scenes.Get<float>(hole, "m_speed")}");

var other = new GameObject("OtherHole", true).AddComponent<HoleController>();
// Engine.Send delivers the named message with a Collision whose transform is the second hole.
Engine.Send(hole.gameObject, "OnCollisionEnter", new Collision { transform = other.transform });
Console.Write($"7. two holes: touching {hole.isCollisingWithHole}");
Engine.Send(hole.gameObject, "OnCollisionExit", new Collision { transform = other.transform });
Console.WriteLine($", apart {hole.isCollisingWithHole}");

// With 0.5 s left the clock reaches zero after about 25 of the next 50 steps, when GameController
// clamps it, stops play and calls EndGame; the following second shows whether the hole still
// moves.
game.timeLeft = 0.5f;
Scenes.joystick.Direction = new Vector2(1, 0);
Scenes.Run(1);
position = hole.transform.position;
Scenes.Run(1);
Console.WriteLine($"6. round end: playing {game.isPlaying}, VFX_EndGame playing {Scenes.Get<ParticleSystem>(hole, "VFX_EndGame").isPlaying}, hole moved after {Vector3.Distance(position, hole.transform.position):F2}");

// The online match: the host, its clients and each job's step, then what it did.
Console.WriteLine("== Online match ==");
var net = Scenes.Online();
var ui = UnityEngine.Object.FindFirstObjectByType<UIRender>();
// Scenes.Online builds new managers, so popup and game are fetched again instead of pointing into
// the offline scene.
popup = MainCanvas.Instance.popupGameplay;
game = GameController.Instance;
string Score() => $"{Scenes.Get<TMPro.TextMeshProUGUI>(ui, "txtYourScore").text} - {Scenes.Get<TMPro.TextMeshProUGUI>(ui, "txtEnemyScore").text}";
net.StartHost();
// A copy of the first items, kept so the last line can check they were destroyed.
var firstItems = net.items.ToArray();
var client = net.ConnectClient();
var third = net.ConnectClient();
Console.WriteLine($"1. admission: items spawned at the posList points {string.Join(" ", firstItems.Select(item => item.transform.position))}; "
    + $"third player refused, has a player {third.identity != null}; players {net.numPlayers}");
Scenes.Run(0.1f);
// Single throws unless exactly one player is local and one remote; the host's player is local
// because its connection is NetworkServer.localConnection.
var players = UnityEngine.Object.FindObjectsByType<HoleControllerOn>(FindObjectsSortMode.None);
var local = players.Single(player => player.isLocalPlayer);
var remote = players.Single(player => !player.isLocalPlayer);
Console.WriteLine($"2. player start: exp {local.m_currentExp} and {remote.m_currentExp}; camera follows the local player {CameraController.Instance.GetVirtualCam().Follow == local.transform}; UI {Score()}");
local.CmdClaimExp(local.netIdentity, 10, local.m_scale);
local.CmdClaimExp();
Scenes.Run(0.5f);
var txtExp = ObjectPoolingManager.Instance.listPooling[0].pool.Last(obj => obj.activeSelf);
Console.WriteLine($"3. scoring: exp {local.m_currentExp}, score {local.m_yourScore}, the other's enemy score {remote.m_enemyScore}, UI {Score()}, "
    + $"TxtExp \"{Scenes.Get<TMPro.TextMeshPro>(txtExp.GetComponent<TxtBonusExp>(), "txtExp").text}\" at {txtExp.transform.position}");
local.CmdClaimExp(local.netIdentity, 25, local.m_scale);
local.CmdClaimExp();
Scenes.Run(1);
Console.WriteLine($"4. size up at 30 exp: exp {local.m_currentExp} kept, {Scenes.Get<TMPro.TextMeshPro>(local, "txtSize").text}, scale {local.transform.localScale.x}, "
    + $"speed {Scenes.Get<float>(local, "m_speed")}, slider max {Scenes.Get<Slider>(local, "sliderLevel").maxValue}, camera {CameraController.Instance.GetVirtualCam().m_Lens.OrthographicSize}");
remote.CmdClaimExp(remote.netIdentity, 10, remote.m_scale);
Console.WriteLine($"   the other scores 10: UI {Score()}");
Scenes.joystick.Direction = new Vector2(0, 1);
Scenes.Run(1);
Scenes.joystick.Direction = new Vector2(0, 0);
Console.WriteLine($"5. movement: the local player at {local.transform.position}, skin faces {Scenes.Get<Transform>(local, "TF_Skin").rotation * Vector3.forward}; the other stays at {remote.transform.position}");

local.Booster_UpSize();
local.Booster_Magnet();
local.Booster_Freeze();
local.Booster_Indicator();
local.Flash();
local.StunByBomb();
local.AddTime();
Engine.Send(local.gameObject, "OnCollisionEnter", new Collision { transform = remote.transform });
Scenes.Run(2);
Console.WriteLine($"7. boosters on: scale {local.transform.localScale.x}, bars [{Bars()}], counting time {game.isCountingTime}, speed {Scenes.Get<float>(local, "m_speed")}, "
    + $"stunned {Scenes.Get<bool>(local, "isStun")}, VFX_AddTime playing {Scenes.Get<ParticleSystem>(local, "VFX_AddTime").isPlaying}, touching {local.isCollisingWithHole}");
local.ReturnTimeBooster(-15);
Engine.Send(local.gameObject, "OnCollisionExit", new Collision { transform = remote.transform });
Scenes.Run(5);
local.EndGame();
Console.WriteLine($"   15 s on: scale {local.transform.localScale.x}, bars [{Bars()}], counting time {game.isCountingTime}, stunned {Scenes.Get<bool>(local, "isStun")}, "
    + $"touching {local.isCollisingWithHole}, VFX_EndGame playing {Scenes.Get<ParticleSystem>(local, "VFX_EndGame").isPlaying}");

// Disconnect reaches the manager's OnServerDisconnect for this client; a destroyed Unity object
// converts to false, which the check below relies on.
client.Disconnect();
Console.WriteLine($"6. leaving: the other player left: its object destroyed {!remote.gameObject}, UI {Score()}");
// Leaving on the local connection also raises NetworkClient.OnDisconnectedEvent before the
// server-side cleanup.
Mirror.NetworkServer.localConnection.Disconnect();
Console.WriteLine($"   the local client disconnected: UI {Score()}; players {net.numPlayers}");
// With no players left this connection is the first again, so the check shows whether the old
// items were replaced.
net.ConnectClient();
Console.WriteLine($"   a first player joins again: old items destroyed {firstItems.All(item => !item)}, fresh items {net.items.Count(item => item)}");
