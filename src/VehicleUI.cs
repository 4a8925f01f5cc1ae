using UnityEngine;

/// <summary>
/// Shows the score, the distance and game over; it sits on the scene object named "code".
/// </summary>
public class VehicleUI : MonoBehaviour
{
    public UILabel scoreLabel;
    public UILabel disLabel;
    public GameObject gameOver;
    private int score;

    public void updateScore()
    {
        score++;
        scoreLabel.text = score.ToString();
    }

    public void updateDis(float val)
    {
        disLabel.text = Mathf.Round(val).ToString();
    }

    public void showGameOver()
    {
        GameConstant.gameFinish = true;
        gameOver.SetActive(true);
    }
}
