// Stand-in for the ModsShop mod: a shop that lists the mods' products; the host, as the buyer
// at the till, buys a listed product, which calls its action.
using System;
using System.Collections.Generic;
using System.Linq;
using MSCLoader;
using UnityEngine;

namespace ModsShop
{
    public enum ShopType
    {
        Teimo
    }

    public class ProductDetails
    {
        public string productName;
        public bool multiplePurchases;
        public string productCategory;
        public Sprite productIcon;
        public float productPrice;
    }

    public class PurchaseInfo
    {
        public int qty;
    }

    public static class TeimoSpawnLocation
    {
        /// <summary>A fixed position on the shop's desk.</summary>
        public static Vector3 desk = new Vector3(-1550.4f, 4.75f, 1183.2f);
    }

    public class ShopItem : MonoBehaviour
    {
        readonly List<(ProductDetails details, Action<PurchaseInfo> action)> products = new List<(ProductDetails, Action<PurchaseInfo>)>();

        public IEnumerable<ProductDetails> Products => products.Select(product => product.details);

        public void Add(Mod mod, ProductDetails product, ShopType shopType, Action<PurchaseInfo> action, GameObject itemPrefab) => products.Add((product, action));

        /// <summary>The buyer at the till takes qty of a listed product.</summary>
        public void Buy(string productName, int qty) => products.First(product => product.details.productName == productName).action(new PurchaseInfo { qty = qty });
    }
}
