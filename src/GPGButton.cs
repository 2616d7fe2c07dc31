/*
 * Shows a sign-in indicator for the Social platform and rechecks it about once a second. Each
 * check also records the auth state in the "GPGStartup" PlayerPrefs key: 1 when not authenticated
 * and 2 when authenticated. A cached copy of that value means the key is written only when the
 * value changes. Tapping opens the achievements UI when signed in, or starts authentication
 * otherwise.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GPGButton : MonoBehaviour
{
    [SerializeField] private Image gpgImage;
    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;

    private float _timer;
    /// <summary>
    /// -1 means the PlayerPrefs value has not been loaded yet.
    /// </summary>
    private int _currPPGPGStartup = -1;


    void Start()
    {
        refreshDisplay();
    }


    void OnEnable()
    {
        refreshDisplay();
    }

    void Update()
    {
        // The timer starts at zero, so the first Update refreshes at once and later refreshes come
        // about every second.
        _timer -= Time.deltaTime;
        if (_timer < 0)
        {
            _timer = 1;
            refreshDisplay();
        }
    }

    private bool isLoggedIn()
    {
        return Social.localUser != null && Social.localUser.authenticated;
    }

    public void refreshDisplay()
    {
        AutoLoginCheck(Social.localUser.authenticated); // to cover resume autologin cases
        if (isLoggedIn())
        {
            gpgImage.sprite = onSprite;
        }
        else
        {
            gpgImage.sprite = offSprite;
        }
        gameObject.SetActive(true);
    }

    public void onTap()
    {
        if (isLoggedIn())
        {
            Debug.Log("GPG OnTap ID=" + Social.localUser.id);
            Social.ShowAchievementsUI();
        }
        else
        {
            // On success, OnAuthCB stores 2. The next refresh shows the new state.
            Social.localUser.Authenticate(OnAuthCB);
        }
    }

    void OnAuthCB(bool result)
    {
        Debug.Log("GPG Got Login Response: " + result + " - ID " + Social.localUser.id);
        if (result)
            PlayerPrefs.SetInt("GPGStartup", 2); //auto login
    }

    public void AutoLoginCheck(bool isAuthenticated)
    {


        // Reads PlayerPrefs only on the first check and keeps the cached value after that.
        if (_currPPGPGStartup < 0) // not initialized yet
        {
            // Load from PP
            _currPPGPGStartup = PlayerPrefs.GetInt("GPGStartup", 0);
            Debug.Log("Request PP -- GPGStartup = " + _currPPGPGStartup);
        }

        // For example, a cached 2 while not authenticated writes 1. A cached 1 while still not
        // authenticated writes nothing.
        if (!isAuthenticated && _currPPGPGStartup != 1)
        {
            _currPPGPGStartup = 1;
            PlayerPrefs.SetInt("GPGStartup", 1); // auto DO NOT connect
            Debug.Log("GPGStartup = 1");
        }
        else if (isAuthenticated && _currPPGPGStartup != 2)
        {
            _currPPGPGStartup = 2;
            PlayerPrefs.SetInt("GPGStartup", 2); // auto connect
            Debug.Log("GPGStartup = 2");
        }
    }
}
