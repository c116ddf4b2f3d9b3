/*
 * Drives one onboarding dialogue panel. On Start it decides whether the next button shows for swap
 * and last-move dialogues, grants coins on the last-move step, and loads the owl sprite if none is
 * set. Screen taps and the next button both raise the same OnButtonPressed game action, and a
 * shared flag stops a second raise once either path has fired. Each tap or first click also sends
 * an ftue tracking counter. Public setters let other code place and restyle the two texts.
 */
using ZallaVan;
using WELREREN;
using TMPro;
using UnityEngine;

public class FtueDialogue : MonoBehaviour
{

   [SerializeField] private FtueDialogueType dialogueType;
   [SerializeField] private GameObject nextButton;
   [SerializeField] private WELRERENImage owlImage;
   [SerializeField] private WELRERENText text1;
   [SerializeField] private WELRERENText text2;
   [SerializeField] private AssetBundleReference<Sprite> owlSprite;
   [SerializeField] private CanvasGroup owlImageCanvasGroup;
   [SerializeField] private RectTransform owlImageRectTransform;
   [SerializeField] private CanvasGroup dialogueTextCanvasGroup;
   [SerializeField] private RectTransform dialogueTextRectTransform;

   /// <summary>
   /// Shared by OnScreenTap and NextButtonClicked, so whichever advances first blocks the other.
   /// </summary>
   bool _onButtonPressedEventRaised = false;
   public CanvasGroup OwlImageCanvasGroup { get => owlImageCanvasGroup; }
   public RectTransform OwlImageRectTransform { get => owlImageRectTransform; }
   public CanvasGroup DialogueTextCanvasGroup { get => dialogueTextCanvasGroup; }
   public RectTransform DialogueTextRectTransform { get => dialogueTextRectTransform; }


   void Start()
   {
      _onButtonPressedEventRaised = false;
      if (dialogueType == FtueDialogueType.SWAP)
      {
         nextButton.SetActive(OnboardingFtueManager.CanShowFtueSwapPromptCTA());
      }

      if (dialogueType == FtueDialogueType.LAST_MOVE)
      {
         nextButton.SetActive(OnboardingFtueManager.CanShowFtueLastMovePromptCTA());
         // Runs on Start of any LAST_MOVE dialogue, whether or not the button ends up visible.
         OnboardingFtueManager.GrantFreeCoinsOnStep3LastMove();
      }

      // Only an empty sprite is filled, so one assigned in the inspector is kept.
      if (owlImage != null && owlImage.sprite == null)
      {
         owlImage.sprite = owlSprite.GetAsset();
      }
      
   }

   public void OnScreenTap()
   {
      SendTracking("click");
      // A tap advances only when the experiment value is nonzero and no next button is showing;
      // otherwise it just tracks.
      if (Experiments.OnBoardingOpts != 0 && !nextButton.activeSelf)
      {
         if (_onButtonPressedEventRaised)
         {
            return; //dont raise the event anymore
         }
         _onButtonPressedEventRaised = true;
         GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
      }
   }

   void SendTracking(string trackO)
   {
      string step = "";
      string screen = "";
      // Round 2 maps to step_2/screen_6 and round 3 to step_3/screen_11; any other round sends
      // empty step and screen.
      switch (OnboardingFtueManager.GetCurrentRoundNumber())
      {
         case 2:
            step = "step_2";
            screen = "screen_" + 6.ToString();
            break;
         
         case 3:
            step = "step_3";
            screen = "screen_" + 11.ToString();
            break;
      }

      Track.TrackCounter("ftue", step, screen, trackO, "", "", "", "", "");
   }
   
   public void NextButtonClicked()
   {
      // Check if the button pressed event has already been raised
      if (_onButtonPressedEventRaised)
      {
         return; // Exit the method if the event has already been raised
      }

      // Set the flag to true to indicate the button has been pressed
      _onButtonPressedEventRaised = true;

      // Raise the game action completion event
      GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);

      // Placed after the early return, so repeat clicks send no "next" event, while taps are
      // tracked every time.
      SendTracking("next");
   }

   public void SetText1Text(string text)
   {
      text1.text = text;
   }
   
   public void SetText2Color(WELRERENColorInPalette colorInPalette)
   {
      text2.themedColor = colorInPalette;
      text2.OnThemedSetup();
   }
   
   public void SetText2Text(string text)
   {
      text2.text = text;
   }
   
   public void SetText2Position(Vector3 position)
   {
      text2.transform.localPosition = position;
   }
   
   public void SetText1Position(Vector3 position)
   {
      text1.transform.localPosition = position;
   }
}
