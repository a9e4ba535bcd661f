/*
 * Shows a floating score with an optional colored title that follows a world point on screen, then
 * destroys itself after two seconds; Show sets the text and the anchor, and Update re-projects the
 * anchor every frame.
 */
using UnityEngine;

public class ScorePopupController : MonoBehaviour 
{
    public UILabel socreLabel;
    public UILabel titleLabel;
    public GameObject effect;

    Vector3 pivotPos;

    void Awake()
    {
    }
    
    public void Show(int score, Vector3 position, Color titleColor, string titleStr = "")
    {
        this.socreLabel.text = score.ToString();

        this.titleLabel.color = titleColor;
        this.titleLabel.text = titleStr;

        // The effect shows only when a title is given.
        this.effect.SetActive(this.titleLabel.text.Length > 0);

        this.pivotPos = position;

        Destroy(gameObject, 2f);
    }

    void Update()
    {
        // The point goes from world to screen through the game camera, then into the UI camera's
        // world space; z is zeroed, and the popup is raised 130 local units.
        Vector3 pos3d = InGameManager.Instance.mainCamera.WorldToScreenPoint(pivotPos);
        pos3d = InGameManager.Instance.uiCamera.ScreenToWorldPoint(pos3d);
        pos3d.z = 0;

        this.gameObject.transform.position = pos3d;
        this.gameObject.transform.localPosition += new Vector3(0, 130, 0);
    }
}
