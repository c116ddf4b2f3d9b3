/// <summary>
/// One card of a carousel: its kind and what it shows (a Motd for a Motd card, a
/// BestMatchCardDataStruct for a best match card; nothing for the invite and word cards).
/// </summary>
public class CarouselCardDataModel
{
    public CarouselCardType CarouselCardType;
    public object CarouselData;
}
