using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class InGameCellphoneSystem : MonoBehaviour
{
    public static InGameCellphoneSystem instance;


    [SerializeField]
    private GameObject CellphoneRoot;
    [SerializeField]
    InGamePhoneBatteryMgr BatteryMgr;
    [SerializeField]
    PAnimationManager AnimationManager;
    [SerializeField]
    PSignalManager SignalIconManager;

    [SerializeField]
    PDateManager DateManager;

    [SerializeField]
    PPageManager PageManager;

    [SerializeField]
    Button WholePhoneBtn;

    [SerializeField]
    Button PhoneUnderlayBtn;

    /// <summary>
    /// A Cancel-able callback when the phone is clicked when closed, to open it.
    /// It is null-able.
    /// </summary>
    public Func<bool> OnPhoneClicked;

    public event EventHandler<string> OnPhoneAppIconClicked;

    private void Awake()
    {
        if (instance == null)
        {
            WholePhoneBtn.onClick.AddListener(OnPhoneClick);
            PhoneUnderlayBtn.onClick.AddListener(OnOutsideClick);
            instance = this;
        }
        else
            DestroyImmediate(gameObject);
    }


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnAppIconClicked(string appName)
    {
        if (OnPhoneAppIconClicked == null)
        {
            Debug.LogWarning(nameof(OnPhoneAppIconClicked) + " is not set. This could mean " + nameof(GameFunctions) + " is not initialized");
            return;
        }

        if (AnimationManager.IsPhoneOpen) //Do not allow app access if the phone is not open
            OnPhoneAppIconClicked?.Invoke(this, appName);
    }

    /// <summary>
    /// Opens the phone.
    /// </summary>
    public void OpenPhone()
        => AnimationManager.OpenPhone();

    /// <summary>
    /// Closes the phone.
    /// </summary>
    public void ClosePhone()
        => AnimationManager.ClosePhone();


    private void OnOutsideClick()
    {
        AnimationManager.ClosePhone();
    }

    private void OnPhoneClick()
    {
        if (OnPhoneClicked == null)
        {
            AnimationManager.OpenPhone();
        }
        else if (OnPhoneClicked())
        {
            AnimationManager.OpenPhone();
        }
    }

    public void PhoneSwipeLeft()
    {
        if (AnimationManager.IsPhoneOpen && !AnimationManager.IsAnimating)
        {
            PageManager.SwipeLeft();
        }
    }

    public void PhoneSwipeRight()
    {
        if (AnimationManager.IsPhoneOpen && !AnimationManager.IsAnimating)
        {
            PageManager.SwipeRight();
        }
    }

    public void PhoneGoToPage(int Page)
    {
        if (AnimationManager.IsPhoneOpen && !AnimationManager.IsAnimating)
        {
            PageManager.GoToPage(Page);
        }
    }

}
