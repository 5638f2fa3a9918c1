/*
 * Runs the round clock: each frame while both flags are set it subtracts the frame time, and at
 * zero it clamps the clock, stops play and has the hole end the game.
 */
using UnityEngine;

public class GameController : Singleton<GameController>
{
    public bool isPlaying;
    public bool isCountingTime;
    public int currentScore;
    public float timeLeft = 120f;
    public HoleController holeController;

    private void Start()
    {
        isPlaying = true;
        isCountingTime = true;
    }

    private void Update()
    {
        if (!isPlaying || !isCountingTime) return;
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
        {
            timeLeft = 0;
            isPlaying = false;
            holeController.EndGame();
        }
    }

    public void OnResume()
    {
        isPlaying = true;
    }
}
