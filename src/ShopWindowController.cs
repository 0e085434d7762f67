/*
 * Hides the main window behind a loading text until the purchaser reports the shop available, then
 * lists each purchase's title, price and first reward in the logger text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dordevel.Purchasing;
using UnityEngine.UI;

public class ShopWindowController:MonoBehaviour
{
    public GameObject LoadingText;
    public GameObject MainWindow;
    public UnityEngine.UI.Text Logger;
    


    IPurchaser _purchaser;


    static System.Action<PurchaseInfo> afk;

    void Awake()
    {
        _purchaser = Purchaser.Instance;
    

        _purchaser.OnBuyedAction += (info) =>
        {
            Debug.Log("Called callback for " + info.Id);
        };
        StartCoroutine(CheckForShopReady());
    }

    IEnumerator CheckForShopReady()
    {
        LoadingText.SetActive(true);
        MainWindow.SetActive(false);
        // Polls every half second; if the shop never becomes available, the loading text stays up.
        while (!_purchaser.IsShopAvailable())
        {
            yield return new WaitForSeconds(0.5f);
        }
        Logger.text = $"Purchases loaded:";

        LoadingText.SetActive(false);
        MainWindow.SetActive(true);

        var packs = _purchaser.GetPurchasesInfo();

        foreach (var item in packs)
        {
            // Only the first reward is shown, its amount directly followed by its currency.
            Logger.text +=  Environment.NewLine +item.StoreTitle +" / " +item.PriceString + " / " + item.PurchaseReward[0].Amount + item.PurchaseReward[0].RewardCurrency;
        }
    } 

}
