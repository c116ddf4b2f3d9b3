/*
 * Runs a popup QA menu in which each MenuItem pairs an entry button with a submenu panel and a
 * QAMenuItemsType. Clicking an entry hides the main menu and shows the panel of that type, and
 * each panel's back button hides it and shows the main menu again. Static actions let other code
 * close the dashboard or send every live panel back.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using static PSGameManager;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;

/// <summary>
/// QA dash board main.
/// </summary>
public class QADashBoard : PopupScreen
{
    [Serializable]
    public class MenuItem
    {
        public GameObject SubMenu;
        public Button SubMenuEntry;
        public QAMenuItemsType type;
    }

    public GameObject MainMenu;

    public List<MenuItem> MenuItems;

    public Button CloseButton;

    public static Action OnCloseAction;

    public static void RaiseOnCloseAction() 
    {
        OnCloseAction?.Invoke();
    }


    public override BaseScreen Initialize(params System.Object[] parameters)
    {
        OnCloseAction += OnBackPressed;
        foreach (var menuItem in MenuItems)
        {
            var subMenuButton = menuItem.SubMenuEntry;
            subMenuButton.onClick.RemoveAllListeners();
            // foreach gives each iteration its own menuItem, so each button's listener passes its
            // own type.
            subMenuButton.onClick.AddListener(() =>
                                              {
                                                  OnMenuItemClicked(menuItem.type);
                                              });
            var subMenu = menuItem.SubMenu.GetComponent<QADashBoardMenuItem>();
            // Panels learn the main menu here, and their OnBackPressed relies on it being set.
            subMenu.Initialize(MainMenu, menuItem.type);
        }

        CloseButton.onClick.RemoveAllListeners();
        CloseButton.onClick.AddListener(BackButtonClicked);
        return base.Initialize(parameters);
    }

    void OnDestroy()
    {
        QADashBoard.OnCloseAction -= OnBackPressed;
    }

    private void OnMenuItemClicked(QAMenuItemsType pressedOption)
    {
        MainMenu.SetActive(false);
        GameObject subMenu = null;
        // When several items share a type the last one wins; the pressed type must match an entry,
        // or subMenu stays null.
        foreach(MenuItem item in MenuItems)
        {
            if(item.type.Equals(pressedOption))
            {
                subMenu = item.SubMenu;
            }
        }

        subMenu.SetActive(true);
    }

    private void OnBackPressed()
    {
        PSScreenManager.BackActionOnFocus();
    }

    /// <summary>
    /// Same as OnBackPressed plus the tap sound; closing through the static action skips the sound.
    /// </summary>
    public void BackButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        PSScreenManager.BackActionOnFocus();
    }
}

/// <summary>
/// QA dash board menu item.
/// </summary>
public class QADashBoardMenuItem : MonoBehaviour
{
    public Button BackButton;
    public RectTransform ContentPanelContainer;
    public GameObject panelGameObject;

    private GameObject mainMenu;
    private QAMenuItemsType type;
    public static Action OnBackButtonPressed;

    public static void RaiseOnBackPressed()
    {
        if(OnBackButtonPressed != null)
        {
            OnBackButtonPressed();
        }
    }

    public void Awake()
    {
        BackButton.onClick.RemoveAllListeners();
        BackButton.onClick.AddListener(OnBackPressed);
        // Each instance that ran Awake joins this static action, so RaiseOnBackPressed sends all
        // of them back at once until they are destroyed.
        OnBackButtonPressed += OnBackPressed;
    }

    void OnDestroy()
    {
        OnBackButtonPressed -= OnBackPressed;
    }

    public void Initialize(GameObject mainObj, QAMenuItemsType _type)
    {
        mainMenu = mainObj;
        type = _type;
    }

    protected virtual void SetUpCustomData()
    {
    }

    public void OnBackPressed()
    {
        this.gameObject.SetActive(false);
        mainMenu.SetActive(true);
    }
}
