/// <summary>
/// Kind of inventory item, parsed by name from the inventory data: a consumable (such as coins),
/// a group of other items, or a powerup.
/// </summary>
public enum InventoryItemType
{
    CONSUMABLE,
    GROUP,
    POWERUP
}
