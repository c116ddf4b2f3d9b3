/*
 * Provides the top-level, touch-toggled debug menu. Awake sizes a panel covering the left
 * two-thirds of the screen and leaves it hidden. Update watches a corner zone beside the panel and
 * flips visibility when it is touched. OnGUI lists four entries; pressing one hides this list and,
 * for two of them, attaches the matching PSGenericItem screen to this GameObject. The static
 * RenderMain and DisableAllDebug flags are shared with PSGenericItem, whose back button sets
 * RenderMain to bring this list back.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class MainDebugMenu : MonoBehaviour
{
    #region Declarations

    private static bool _renderMain;
    private Vector2 _scrollPosition;
    private int _screenWidth;
    private int _screenHeight;
    private Vector2 _startPos;
    private Rect _screenSpace;
    private const int UI_ELEMENT_SPACE = 10;
    private static bool _disableAllDebug;
    public static bool DisableAllDebug
    {
        get => _disableAllDebug;
        set => _disableAllDebug = value;
    }

    public static bool RenderMain
    {
        get => _renderMain;
        set => _renderMain = value;
    }

    #endregion

    public void Awake()
    {
        _mainDebug = this;
        // Two thirds of the screen width, e.g. 1080 - 1080 / 3 = 720 pixels.
        _screenWidth = Screen.width - (Screen.width / 3);
        inputPos = Vector2.zero;
        _screenHeight = Screen.height;
        _scrollPosition = Vector2.zero;
        _startPos = Vector2.zero;
        _screenSpace = new Rect(_startPos.x, _startPos.y, _screenWidth, _screenHeight);
        // With both set, OnGUI draws nothing, since it needs DisableAllDebug to be false.
        DisableAllDebug = true;
        RenderMain = true;
    }

    Vector2 inputPos = Vector2.zero;
    private static MainDebugMenu _mainDebug;
    void Update()
    {
        if (Input.touchCount > 0)
        {
            var touch = Input.GetTouch(0);
            inputPos = touch.position;
            var pos = inputPos;
            // Touch positions have their origin at the bottom-left, so this zone is the 200 by 200
            // pixel square just right of the panel at the top of the screen. On a 1080 by 1920
            // screen, that is x between 720 and 920 and y between 1720 and 1920.
            if (pos.x > _screenSpace.width && pos.x < _screenSpace.width + 200 && pos.y < _screenHeight && pos.y > _screenHeight - 200)
            {
                inputPos = Vector2.zero;
                // The two flags end up opposite here. From the Awake state, the first hit gives
                // RenderMain false and DisableAllDebug true, so the menu is still hidden; the
                // second gives RenderMain true and DisableAllDebug false, which shows it. The
                // check runs on every frame that touch 0 is in the zone.
                RenderMain = !RenderMain;
                DisableAllDebug = !RenderMain;
            }
        }
    }

    void OnGUI()
    {
        if (DisableAllDebug == false && RenderMain)
        {
            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition, GUILayout.Width(_screenSpace.width), GUILayout.Height(_screenSpace.height));
            AddItem("MultiPlayerGame");
            AddItem("Best Matches");
            AddItem("Login");
            AddItem("Game");
            GUILayout.EndScrollView();
        }
    }

    private void AddItem(string itemName)
    {
        if (GUILayout.Button(itemName, new GUILayoutOption[]
            {
                GUILayout.Width(400),
                GUILayout.Height(100)
            }))
        {
            switch (itemName)
            {
                case "MultiPlayerGame":
                    // Each press attaches a new component, whose Awake sets RenderItem true so
                    // that it draws from its own OnGUI.
                    gameObject.AddComponent<DebugMultiPlayerGame>();
                    break;
                case "Best Matches":
                    gameObject.AddComponent<DebugRandomPlayerManager>();
                    break;
                case "Login":
                    break;
                case "Game":
                    break;
            }
            // Hides this list for every entry, including the ones that attach nothing.
            RenderMain = false;
        }

        GUILayout.Space(UI_ELEMENT_SPACE);
    }
    public static void DestroyDebugMenu()
    {
    }
}
