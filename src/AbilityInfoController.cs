/*
 * Shows three ability values (power, spin, accuracy) as filled bars with percentage labels, and
 * previews a changed set of values against the current ones. SetLineGraph records the baseline and
 * draws the front bars. SetBackLine must follow it, because it compares its inputs with that
 * stored baseline to colour the labels and back bars, and it shows a back bar only where a value
 * differs.
 */
using UnityEngine;

public class AbilityInfoController : MonoBehaviour
{
    /// <summary>
    /// Baseline values from the last SetLineGraph call. They stay 0 until that call, so a
    /// SetBackLine made before it compares against 0.
    /// </summary>
    private int oriPower;
    private int oriSpin;
    private int oriAccuracy;

    public UISprite powerLine;
    public UISprite spinLine;
    public UISprite accuracyLine;

    public UISprite backPowerLine;
    public UISprite backSpinLine;
    public UISprite backAccuracyLine;

    public UILabel powerLabel;
    public UILabel spinLabel;
    public UILabel accuracyLabel;

    public void SetLineGraph(int power, int spin, int accuracy)
    {
        oriPower = power;
        oriSpin = spin;
        oriAccuracy = accuracy;

        // Values are read as percentages: 75 gives a fill of 0.75.
        powerLine.fillAmount = (float)oriPower / 100;
        spinLine.fillAmount = (float)oriSpin / 100;
        accuracyLine.fillAmount = (float)oriAccuracy / 100;

        powerLabel.color = accuracyLabel.color = spinLabel.color = powerLabel.color = UnityEngine.Color.white;
        powerLabel.text = power.ToString() + "%";
        spinLabel.text = spin.ToString() + "%";
        accuracyLabel.text = accuracy.ToString() + "%";

        backPowerLine.gameObject.SetActive(false);
        backSpinLine.gameObject.SetActive(false);
        backAccuracyLine.gameObject.SetActive(false);
    }

    public void SetBackLine(int changePower, int changeSpin, int changeAccuracy)
    {
        // First pass: below the baseline is red, equal or above is white. The next block then
        // recolours only the above-baseline case, so the two blocks must stay in this order.
        powerLabel.color = backPowerLine.color = changePower >= oriPower ? UnityEngine.Color.white : UnityEngine.Color.red;
        spinLabel.color = backSpinLine.color =  changeSpin >= oriSpin ? UnityEngine.Color.white : UnityEngine.Color.red;
        accuracyLabel.color = backAccuracyLine.color = changeAccuracy >= oriAccuracy ? UnityEngine.Color.white : UnityEngine.Color.red;

        powerLabel.color = backPowerLine.color = changePower <= oriPower ? powerLabel.color : NGUIMath.HexToColor(0x00C0FFFF);
        spinLabel.color = backSpinLine.color = changeSpin <= oriSpin ? spinLabel.color : NGUIMath.HexToColor(0x00C0FFFF);
        accuracyLabel.color = backAccuracyLine.color = changeAccuracy <= oriAccuracy ? accuracyLabel.color : NGUIMath.HexToColor(0x00C0FFFF);

        backPowerLine.fillAmount = (float)changePower / 100;
        backSpinLine.fillAmount = (float)changeSpin / 100;
        backAccuracyLine.fillAmount = (float)changeAccuracy / 100;

        powerLabel.text = changePower.ToString() + "%";
        spinLabel.text = changeSpin.ToString() + "%";
        accuracyLabel.text = changeAccuracy.ToString() + "%";

        // A back bar is shown only when the value differs from the baseline; for example, 80
        // against 80 hides it.
        backPowerLine.gameObject.SetActive(!(changePower == oriPower));
        backSpinLine.gameObject.SetActive(!(changeSpin == oriSpin));
        backAccuracyLine.gameObject.SetActive(!(changeAccuracy == oriAccuracy));
    }
}
