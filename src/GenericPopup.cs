/*
 * Base for popup windows. Awake builds an optional title banner and exit button from Resources
 * prefabs, parents them under the target rect (the assigned object or the popup itself) and places
 * them on its top edge; Start places them again from the rect as it is then. OnEnable and
 * OnDisable play the open and close sounds. OnEnable also reports a navigation action when the
 * concrete class carries a NavigationIDAttribute asking for it. The exit button routes through the
 * canvas back-button handling and then fires onClickExit.
 */
using System.Reflection;




using DorvaDex;

using TMPro;



using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;



using Object = UnityEngine.Object;


public class GenericPopup : UIElement
{
    [SerializeField]
    [Header("Behaviour")]
    public bool isOverlay;

    [SerializeField]
    private GameObject _positionRelativeToTarget;
    private RectTransform positionRelativeToTarget
    {
        get
        {
            // 'as RectTransform' yields null for a non-UI transform, and the reposition methods
            // then skip placement.
            return _positionRelativeToTarget != null ? _positionRelativeToTarget.transform as RectTransform : gameObject.transform as RectTransform;
        }
    }

    [SerializeField]
    [Header("UI Elements")]
    private string titleText;
    public string TitleText
    {
        get
        {
            return titleText;
        }
        set
        {
            titleText = value;
            // Creates the banner on the first non-empty title; after that it only updates the
            // banner text.
            CreateTitleBanner();
        }
    }

    [SerializeField]
    private int _popupPriority;
    public int PopupPriority
    {
        get
        {
            return _popupPriority;
        }
    }

    [SerializeField]
    private bool hasFullscreenButton=false;

    protected GameObject widgetTitleInstance;
    protected GameObject widgetExitButtonInstance;

    private TextMeshProUGUI _textTMP;

    protected Button _fullScreenButton;

    private TextMeshProUGUI textTMP
    {
        get
        {
            if(_textTMP == null && widgetTitleInstance != null)
            {
                // Looked up once, including inactive children, then cached.
                _textTMP = widgetTitleInstance.GetComponentInChildren<TextMeshProUGUI>(true);
            }
            return _textTMP;
        }
    }
    [SerializeField]
    public PopupEffectBase AutomaticPopupEffect;

    [SerializeField]
    public bool suppressVisibilityBehind = true;

    [SerializeField]
    public bool requestsBackAndHomeOverlay = true;

    [SerializeField]
    public bool requestsShadow = true;

    [SerializeField]
    private bool	hasExitButton = true;

    [SerializeField]
    public bool HasBackground = false;
    [SerializeField]
    public bool HideHUD = false;

    [SerializeField]
    public bool UseDeafultSounds = true;

    /// <summary>
    /// Protected so subclasses can swap the clips played in OnEnable and OnDisable when
    /// UseDeafultSounds is on.
    /// </summary>
    protected string openSound = "SFX/Spellstone/ui_on";
    protected string closeSound = "SFX/close_menu";


    [HideInInspector]
    [SerializeField]
    public UnityEvent onClickExit;

    private Vector2 originalAnchoredPosition;
    public Vector2 OriginalAnchoredPosition
    {
        get { return originalAnchoredPosition; }
    }

    protected virtual void Awake()
    {
        CreateTitleBanner();
        CreateExitButton();

        var rectTransform = transform as RectTransform;
        if(rectTransform != null)
        {
            // Only recorded when the popup has a RectTransform; otherwise it stays zero.
            originalAnchoredPosition = rectTransform.anchoredPosition;
        }
    }

    protected virtual void Start()
    {
        RepositionTitleBanner();
        RepositionExitButton();
    }

    protected virtual void OnEnable()
    {
        
        // With inherit set to false, only an attribute declared on the concrete subclass counts,
        // and exactly one must be present.
        object[] attrs = GetType().GetCustomAttributes(typeof(NavigationIDAttribute), false);
        if (attrs.Length == 1)
        {
            NavigationIDAttribute navigationID = attrs[0] as NavigationIDAttribute;
            if (navigationID.onEnable)
            {
                Managers.Analytics.KAPI_SendNavAction(navigationID.ID, string.Empty);
            }
        }

        if (UseDeafultSounds)
        {
            Managers.Audio.PlaySound(openSound);
        }

    }

    protected virtual void OnDisable()
    {
        if (UseDeafultSounds)
        {
            Managers.Audio.PlaySound(closeSound);
        }
    }

    private void CreateExitButton()
    {
        if (hasExitButton)
        {
            GameObject widgetExitButtonAsset = Resources.Load<GameObject>("WidgetExitButton");
            if (widgetExitButtonAsset != null)
            {
                widgetExitButtonInstance = Instantiate(widgetExitButtonAsset) as GameObject;
                if (widgetExitButtonInstance != null)
                {
                    widgetExitButtonInstance.gameObject.SetActive(true);
                    // Parented under the target before positioning, since RepositionExitButton
                    // writes local coordinates in that rect's space.
                    widgetExitButtonInstance.transform.SetParent(positionRelativeToTarget);
                    widgetExitButtonInstance.transform.CopyLocals(widgetExitButtonAsset.transform);

                    Button _widgetExitButtonAsset = widgetExitButtonInstance.GetComponentInChildren<Button>();
                    if (_widgetExitButtonAsset)
                    {
                        // If the prefab has no Button in its hierarchy, the exit button is shown
                        // but does nothing.
                        _widgetExitButtonAsset.onClick.AddListener(OnClickExit);
                    }
                    RepositionExitButton();
                }
            }
        }
    }

    [ContextMenu("Reposition exit button")]
    public void RepositionExitButton()
    {
        if (widgetExitButtonInstance != null)
        {
            RectTransform exitButtonRectTransform = widgetExitButtonInstance.GetComponent<RectTransform>();

            if(positionRelativeToTarget != null)
            {
                Rect rect = positionRelativeToTarget.rect;
                // Top-right corner of the target rect at z -1: a rect at x -200, y -150 with size
                // 400x300 gives (200, 150, -1).
                exitButtonRectTransform.localPosition = new Vector3(rect.x + rect.width, rect.min.y + rect.height, -1);
            }
        }
    }

    private void CreateFullScreenButton()
    {
        if(hasFullscreenButton)
        {
        }
    }

    private void CreateTitleBanner()
    {
        // if the title string is not empty and we haven't already made the banner...
        if(!string.IsNullOrEmpty(titleText) && widgetTitleInstance == null)
        {
            // load the widget title asset
            GameObject widgetTitleAsset = Resources.Load<GameObject>("WidgetTitle");
            // if the widget title asset successfully loaded
            if(widgetTitleAsset != null)
            {
                // create a widget title asset instance
                widgetTitleInstance = Instantiate(widgetTitleAsset) as GameObject;

                // if the widget title asset instance successfully instantiated
                if(widgetTitleInstance != null)
                {
                    widgetTitleInstance.gameObject.SetActive(true);
                    widgetTitleInstance.transform.SetParent(positionRelativeToTarget);
                    widgetTitleInstance.transform.CopyLocals(widgetTitleAsset.transform);
                    RepositionTitleBanner();
                }
            }
        }
        // Runs even when no banner was made in this call, so setting TitleText on an existing
        // banner updates its text; textTMP stays null while no banner exists.
        if(textTMP)
        {
            textTMP.text = TitleText;
        }
    }

    [ContextMenu("Reposition title banner")]
    public void RepositionTitleBanner()
    {
        if(widgetTitleInstance != null)
        {
            RectTransform rectTransform = widgetTitleInstance.GetComponent<RectTransform>();

            if(positionRelativeToTarget != null)
            {
                Rect rect = positionRelativeToTarget.rect;
                // Horizontal centre of the top edge: the same 400x300 rect gives (0, 150, -1).
                rectTransform.localPosition = new Vector3(rect.x + rect.width / 2f, rect.min.y + rect.height, -1f);
            }
        }
    }

    /// <summary>
    /// Empty hooks that subclasses can override for back-button hide and show.
    /// </summary>
    public virtual void OnHiddenFromBackButton()
    {
    }

    public virtual void OnShownFromBackButton(object[] inContext)
    {
    }

    public virtual void OnClickExit()
    {
        // Listeners run after the back-button handling. RemoveAllListeners then drops the ones
        // added from code, so those fire once, while persistent inspector listeners stay.
        Managers.Canvas.OnBackButtonPressed();
        onClickExit.Invoke();
        onClickExit.RemoveAllListeners();
    }
    public virtual void OnClickFullscreen()
    {

    }
    
    
}
