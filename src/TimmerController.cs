/*
 * Countdown label for timed stages. Initialize sets the limit and hides the timer when it is zero
 * or less. Update counts down each frame, formats the time as mm:ss, and fades the text toward red
 * during the last 30% of the time.
 */
using UnityEngine;

public class TimmerController : MonoBehaviour
{
    public UILabel remainTimmerLabel;
    float maxRemainTime;
    public float currentRemainTime;

    public void Initialize(int limitTime)
    {
        maxRemainTime = currentRemainTime = limitTime;
        this.gameObject.SetActive(currentRemainTime > 0);
        remainTimmerLabel.color = Color.white;
    }

    // Update is called once per frame
    void Update()
    {
        if (currentRemainTime < 0)
        {
            remainTimmerLabel.text = "00:00";
            return;
        }

        currentRemainTime -= Time.deltaTime;
        // Adding 1 rounds the display up: 59.2 seconds left gives 60.2, which shows as 01:00.
        remainTimmerLabel.text = ((int)((currentRemainTime + 1) / 60)).ToString("00") + ":" + ((int)(currentRemainTime + 1) % 60).ToString("00");

        // 남은시간이 30%보다 작을 경우 붉은색으로 표시.
        float percent = currentRemainTime / maxRemainTime;
        if (percent < 0.3f)
        {
            float currentMaxRemainTime = maxRemainTime * 0.3f;
            remainTimmerLabel.color = Color.Lerp(Color.red, Color.white, currentRemainTime / currentMaxRemainTime);
        }
    }
}
