// Billing service stand-in: the store connects after a second and lists the products of Services/Catalogue.txt (id, title,
// price, amount, currency per line); nothing is ever paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dordevel.Purchasing
{
    public class PurchaseReward
    {
        public int Amount;
        public string RewardCurrency;
    }

    public class PurchaseInfo
    {
        public string Id;
        public string StoreTitle;
        public string PriceString;
        public List<PurchaseReward> PurchaseReward = new List<PurchaseReward>();
    }

    public interface IPurchaser
    {
        event Action<PurchaseInfo> OnBuyedAction;
        bool IsShopAvailable();
        IEnumerable<PurchaseInfo> GetPurchasesInfo();
    }

    public class Purchaser : IPurchaser
    {
        private readonly float _connectedAt = UnityEngine.Time.unscaledTime + 1;

        /// <summary>Each caller gets its own connection to the store.</summary>
        public static IPurchaser Instance => new Purchaser();

        public event Action<PurchaseInfo> OnBuyedAction;

        public bool IsShopAvailable() => UnityEngine.Time.unscaledTime >= _connectedAt;

        public IEnumerable<PurchaseInfo> GetPurchasesInfo() =>
            File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Services", "Catalogue.txt")).Select(l => l.Split('\t')).Where(f => f.Length == 5)
                .Select(f => new PurchaseInfo
                {
                    Id = f[0], StoreTitle = f[1], PriceString = f[2],
                    PurchaseReward = { new PurchaseReward { Amount = int.Parse(f[3]), RewardCurrency = f[4] } }
                }).ToList();
    }
}
