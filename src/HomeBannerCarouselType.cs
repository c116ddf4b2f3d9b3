/*
 * Names the two kinds of page a home banner carousel can hold.
 */
using System;
using DG.Tweening;
using Newtonsoft.Json;
using WELREREN;
using UnityEngine;
using WellaLor;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public enum HomeBannerCarouselType
{
    SpecialIAPPackage,
    InviteFriends
}
