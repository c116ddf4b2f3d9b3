using System;

/// <summary>
/// Shaped to match the SDK's impression JSON so JsonUtility can fill fields by their snake_case
/// names; unknown keys are ignored.
/// </summary>
[Serializable]
public class ImpressionObject
{
    public string adunit_id;

    /*
     * If the ad unit is configured for a specific ad format (banner,
     * interstitial, or rewarded video), the name of that format will
     * be recorded in the adunit_format.
     */
    public string adunit_name;
    /// <summary>
    /// The ad format name described above is kept here.
    /// </summary>
    public string adunit_format;
    public string app_version;

    /*
     * A unique identifier for a single impression.
     * */
    public string id;

    /*
     * The currency type in which the publisher will be paid for
     * the impression.
     * */
    public string currency;

    /*
     * How much money the publisher made from this impression.
     * This is not an int/float, but a String, as supplied by the
     * converted ad network.
     * */
    public string publisher_revenue;

    /*
     * If the impression came through an ad network, the name of that
     * network is provided here.
     * */
    public string network_name;

    /*
     * The network’s opaque placement ID for the impression.
     * */
    public string network_placement_id;

    /*
     * The MoPub ad group id for the impression.
     * */
    public string adgroup_id;

    /// <summary>
    /// Name of the ad group whose id is in adgroup_id.
    /// </summary>
    public string adgroup_name;

    /*
     * The type of MoPub campaign that was associated
     * with this impression.
     * */
    public string adgroup_type;

    /*
     * The MoPub priority of the ad group.
     * */
    public string adgroup_priority;

    /*
     * The country where the impression occurred.
     * ISO Standard ISO 3166-1 alpha-2
     * */
    public string country;

    /*
     * How trustworthy the publisher_revenue figure is.
     * */
    public string precision;
}
