/*
 * Celebration popup shown after a coin purchase. Initialize takes the package and an optional
 * sprite from the show parameters, PostShow fills the stack image, coin amount and rays and
 * initialises the counter, and the outro fades the canvas group before handing control back. On
 * destruction it may open a more-games popup.
 */
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class IapPurchaseGratificationPopup : PopupScreen
{
	[Space]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField] private WELRERENImage _coinStackImage;
	[SerializeField] private WELRERENText _coinsValueText;
	[SerializeField] private CoinsCounter _coinsCounter;
	[SerializeField] private CanvasGroup _iapGratificationPopupCanvasGroup;
	[SerializeField] private WELRERENImage _rayImage_1;
	[SerializeField] private WELRERENImage _rayImage_2;
	
	[Space]
	[Header("ASSET REFERENCES")]
	[SerializeField] private AssetBundleReference <Sprite> _raysSprite;
	
	private IAPPackage _coinPackge;
	private Sprite _coinStackSprite;

	public override BaseScreen Initialize(params object[] parameters)
	{
		// The package must come first and the sprite, if any, second, matching the ShowPopup calls
		// that pass the package and a sprite.
		if (parameters.Length <= 0 || !(parameters[0] is IAPPackage))
			return base.Initialize(parameters);
		
		_coinPackge = parameters[0] as IAPPackage;

		// The sprite in parameters[1] is optional.
		if (parameters.Length > 1 && parameters[1] != null && parameters[1] is Sprite)
		{
			_coinStackSprite = (Sprite) parameters[1];
		}
            
		return base.Initialize(parameters);
	}
    
	public override void PostShow()
	{
		base.PostShow();
        
		SetupCoinStackImage();
		SetupCoinsValue();
		SetupRays();
        
		_coinsCounter.Init(-1, false);
	}

	private void SetupCoinStackImage()
	{
		_coinStackImage.sprite = _coinStackSprite;
	}

	private void SetupCoinsValue()
	{
		_coinsValueText.text = _coinPackge.totalGrantValue.ToString();
	}

	private void SetupRays()
	{
		_rayImage_1.sprite = _raysSprite.GetAsset();
		_rayImage_2.sprite = _raysSprite.GetAsset();
	}
    
	public override void OutroAnimation(System.Action outroCallback)
	{
		// Fades to zero over 0.2 seconds and only then invokes the callback, which may be null.
		_iapGratificationPopupCanvasGroup.DOFade(0f, 0.2f).OnComplete(() =>
		{
			outroCallback?.Invoke();
		});
	}

	private void OnDestroy()
	{
		// Runs only when the more-games flag is set: it clears the flag so this happens once,
		// opens the popup for the current UI version and raises the mini store closed action.
		if(SoloSeriesUIController.MoreGamesSoloOptsPanelClicked)
		{
			SoloSeriesUIController.MoreGamesSoloOptsPanelClicked = false;
			
			if (Experiments.PopupUi == WELRERENConstants.PopupUi.V1)
			{
				PSScreenManager.ShowPopup<GameboardMoreGamesPopup>(false);
			}
			else
			{
				PSScreenManager.ShowPopup<MoreGamesPopupNew>(false);
			}
			
			GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnMiniStorePopupClosed);
		}
	}
}
