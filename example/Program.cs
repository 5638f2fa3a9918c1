using System;
using UnityEngine;

var hole = Scenes.Offline();
Scenes.Run(1);
Console.WriteLine($"skin: {Scenes.Get<Transform>(hole, "TF_Skin").GetChild(0).name}, clock {GameController.Instance.timeLeft:F1}");
Scenes.joystick.Direction = new Vector2(0, 1);
Scenes.Run(1);
Console.WriteLine($"hole at {hole.transform.position}");
