/*
 * Serializable record for one purchasable gun: its price, purchased flag, icon and firing stats,
 * with handgun values by default.
 */
using UnityEngine;

[System.Serializable]
public class GunItem
{
    public string id = "gnitmid";
    public int akceToPurchase = 500;
    public bool isPurchased;
    public Sprite imageSprite;
    //Pistol - handgun
    public float damage = 80f;
    public float range = 30f;
    public float soundRange = 40f;
    public int clipSize = 6;
    public AudioClip fireSound;
}
