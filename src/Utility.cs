/*
 * Three small lifetime helpers. AudoDelayDeactive hides its object lifeTime seconds after Start,
 * and Reset restarts that countdown. AutoDeactive hides its object delayTime seconds after each
 * enable, unless delayTime is zero. AutoDestroyObject destroys its object delayTime seconds after
 * Start.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////////
//
// 자동으로 Active = false 시켜주는 클래스
//
////////////////////////////////////////////////////////////////////////////////////
public class AudoDelayDeactive : MonoBehaviour
{
    public float lifeTime;

    void Start()
    {
        Invoke("OnDeactive", lifeTime);
    }

    public void Reset()
    {
        CancelInvoke("OnDeactive");
        Invoke("OnDeactive", lifeTime);
    }

    private void OnDeactive()
    {    
        this.gameObject.SetActive(false);
    }
}



public class AutoDeactive : MonoBehaviour
{    
    public float delayTime;

    private void OnEnable()
    {
        // A delayTime of zero turns the auto-hide off.
        if (delayTime == 0) return;
        Invoke("OnDeactive", delayTime);
    }

    private void OnDeactive()
    {
        this.gameObject.SetActive(false);
    }
}
public class AutoDestroyObject : MonoBehaviour
{
    public float delayTime;

    void Start()
    {
        Destroy(gameObject, delayTime);
    }
}
