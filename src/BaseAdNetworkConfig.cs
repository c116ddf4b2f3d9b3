/*
 * An empty type passed to SetupConfig and downcast there to a network's config.
 */
using UnityEngine;

public class BaseAdNetworkConfig
{
}
