/*
 * Package-tab shop entry; adds nothing to the base item.
 */
using UnityEngine;

public class SAUILobbyShopPackageItem : SAUILobbyShopItem
{
}
