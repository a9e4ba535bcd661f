/*
 * Signs the player in to the game service when needed, showing the loading overlay meanwhile, and
 * then calls the listener back by name, signed in or not (the listeners check the state). With
 * isKeepLoading the overlay stays up for the listener to close.
 */
using UnityEngine;

public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// Lazily resolved by Instance; Unity's overloaded null check also treats a destroyed component
    /// as missing, so a later access looks it up or creates it again.
    /// </summary>
    private static LoginManager _instance;

    public static LoginManager Instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = FindObjectOfType<LoginManager>();
                // When the scene has no LoginManager, one is made on a new GameObject that
                // survives scene loads.
                if (!_instance)
                {
                    GameObject container = new GameObject("LoginManager");
                    _instance = container.AddComponent<LoginManager>();
                    DontDestroyOnLoad(container);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// These four fields hold the arguments of the latest LoginCheck call, and EndLogin reads them,
    /// so a second call made before the first completes replaces the overlay and listener used when
    /// the connection settles.
    /// </summary>
    private GameObject loadingObject;
    private GameObject eventListenerObject;
    private string listenerFuncName = string.Empty;
    private bool isKeepLoading;

    public void LoginCheck(GameObject loadingObject, GameObject eventListenerObject, string listenerFuncName, bool isKeepLoading = false)
    {
        this.loadingObject = loadingObject;
        this.eventListenerObject = eventListenerObject;
        this.listenerFuncName = listenerFuncName;
        this.isKeepLoading = isKeepLoading;

        // Already connected: the overlay is never shown and the listener is called at once.
        if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            EndLogin();
            return;
        }

        if (loadingObject != null)
        {
            loadingObject.SetActive(true);
        }
        // Subscribed before Connect, so a state change raised while Connect runs is still
        // received.
        UM_GameServiceManager.OnConnectionStateChanged += OnConnectionStateChanged;
        UM_GameServiceManager.Instance.Connect();
    }

    private void OnConnectionStateChanged(UM_ConnectionState state)
    {
        // CONNECTING is an in-between state; any other state, connected or failed, completes the
        // login attempt.
        if (state == UM_ConnectionState.CONNECTING)
        {
            return;
        }

        // Unsubscribing here keeps later connection changes from calling the listener again.
        UM_GameServiceManager.OnConnectionStateChanged -= OnConnectionStateChanged;
        EndLogin();
    }

    private void EndLogin()
    {
        if (loadingObject != null && !isKeepLoading)
        {
            loadingObject.SetActive(false);
        }

        if (eventListenerObject != null && !string.IsNullOrEmpty(listenerFuncName))
        {
            // DontRequireReceiver means a listener with no method of that name is skipped without
            // an error.
            eventListenerObject.SendMessage(listenerFuncName, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Calls the listener right after Disconnect without waiting for a state change; loadingObject
    /// is not used, and eventListenerObject must be non-null because it is not checked here.
    /// </summary>
    public void LogOut(GameObject loadingObject, GameObject eventListenerObject, string listenerFuncName)
    {
        UM_GameServiceManager.Instance.Disconnect();
        eventListenerObject.SendMessage(listenerFuncName, SendMessageOptions.DontRequireReceiver);
    }
}
