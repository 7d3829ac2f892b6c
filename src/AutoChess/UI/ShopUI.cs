/*
 * Manages the fixed row of shop slots. ShowUnits activates and fills slots in order, giving each
 * its position as an index. A click forwards the slot's definition and index to
 * GameUI.instance.BuyUnit, and HideUnit later hides the slot with that index.
 */
using AutoChess.Model;
using System.Collections.Generic;
using UnityEngine;

namespace AutoChess.UI
{
    public class ShopItemInfo
    {
        public UnitDef def;
        public Color color;
        public int price;
    }

    public class ShopUI : MonoBehaviour
    {
        [SerializeField]
        private List<ShopItem> shopItems = new List<ShopItem>();

        public void ShowUnits(List<ShopItemInfo> items)
        {
            // With fewer offers than slots, a warning is logged and the extra slots keep whatever
            // state they had.
            if(items.Count < shopItems.Count)
            {
                Debug.LogWarning("Wrong number of units to roll");
            }

            // The bound is the smaller count, so surplus offers beyond the slot count are ignored.
            for (int i = 0; i < Mathf.Min(items.Count, shopItems.Count); i++)
            {
                shopItems[i].gameObject.SetActive(true);
                shopItems[i].Init(items[i], i);
            }
        }

        public void OnBuyUnit(ShopItem item)
        {
            GameUI.instance.BuyUnit(item.GetDef(), item.GetIndex());
        }

        public void HideUnit(int index)
        {
            shopItems.Find(x => x.GetIndex() == index).gameObject.SetActive(false);
        }

        public void ShowInterstitial()
        {
            APPTUTTiAds.getInstance().interstitialAds(1); 
        }

    }
}
