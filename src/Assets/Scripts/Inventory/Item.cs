/*
 * Data asset for one kind of item: id, display name, trade value, stacking flag, icon and
 * category.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Item", menuName = "Item/Create New Item")]
public class Item : ScriptableObject
{
    public int id;
    public string itemName;
    public int value;
    public bool stackable;
    public Sprite icon;
    public ItemType itemType;
}
