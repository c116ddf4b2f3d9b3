/*
 * Types for the home banner carousel. Each scroll element holds panels tagged through
 * HomeBannerCarouselPage, and Init activates only the panels whose type matches the requested
 * banner. The empty holder and params classes connect the carousel's model to OSA.
 */
using System;
using Com.TheFallenGames.OSA.CustomParams;

public class HomBannerCarouselScrollElement : UnityEngine.MonoBehaviour
{
    [UnityEngine.Space]
    [UnityEngine.Header("GAMEOBJECT REFERENCES")]
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject[] panel;

    public void Init(HomeBannerCarouselType bannerCarouselType)
    {
        for (int i = 0; i < panel.Length; i++)
        {
            var target = panel[i];
            // Every panel must carry a HomeBannerCarouselPage. All panels whose type matches are
            // shown, and if none match, every panel is hidden.
            HomeBannerCarouselType panelCarouseltype = target.GetComponent<HomeBannerCarouselPage>().BannerCarouselType;
            target.SetActive(panelCarouseltype == bannerCarouselType);
        }
    }
}

public class HomeBannerCarouselPage : UnityEngine.MonoBehaviour
{
    public HomeBannerCarouselType BannerCarouselType
    {
        get
        {
            return bannerCarouselType;
        }
    }

    [UnityEngine.Space]
    [UnityEngine.Header("PANEL TYPE")]
    [UnityEngine.SerializeField]
    private HomeBannerCarouselType bannerCarouselType;
}
#region Item

public class HomeBannerCarouselPrefabHolder : Com.TheFallenGames.OSA.Core.BaseItemViewsHolder
{

}

#endregion

#region Param

[Serializable]
public class HomeBannerCarouselParam : BaseParamsWithPrefabAndData<HomeBannerCarouselModel>
{

}
#endregion
