// Stand-in for the Velrovo Google Play in-app billing plug-in. There is no store on this device:
// set-up succeeds, no prices are known, nothing owned is found to recover, and every purchase
// starts and then fails unpaid (BILLING_RESPONSE_RESULT_ERROR, not the user's cancel). Only tests
// can make a purchase paid, through the internal Store seam.
using System;
using System.Collections.Generic;

public class VelrovoGoogleIAB
{
    public const int BILLING_RESPONSE_RESULT_OK = 0;
    public const int BILLING_RESPONSE_RESULT_ERROR = 6;
    public const int IABHELPER_USER_CANCELLED = -1005;

    /// <summary>What the store answers for one purchase.</summary>
    internal sealed class StoreAnswer
    {
        internal static readonly StoreAnswer Unpaid = new StoreAnswer(false, 0f, string.Empty);

        internal StoreAnswer(bool paid, float price, string currency)
        {
            Paid = paid;
            Price = price;
            Currency = currency;
        }

        internal bool Paid { get; }
        internal float Price { get; }
        internal string Currency { get; }
    }

    /// <summary>The store behind PurchaseItem: by default every sku answers unpaid. Only tests set it.</summary>
    internal static Func<string, StoreAnswer> Store = sku => StoreAnswer.Unpaid;

    public class ItemDetail
    {
        internal ItemDetail(float price, string currency)
        {
            itemPrice = price;
            itemCurrency = currency;
        }

        public float itemPrice { get; }
        public string itemCurrency { get; }
    }

    static VelrovoGoogleIAB instance;
    public static VelrovoGoogleIAB Instance => instance ?? (instance = new VelrovoGoogleIAB());

    /// <summary>Display prices by sku, as the store lists them (none here).</summary>
    public Dictionary<string, string> itemPrices = new Dictionary<string, string>();
    /// <summary>Price and currency of each sku paid for.</summary>
    public Dictionary<string, ItemDetail> itemDetailDatase = new Dictionary<string, ItemDetail>();

    public Action<int> OnSetupFinished;
    public Action<string> OnPurchaseStart;
    public Action<int> OnError;
    public Action<string> OnPurchaseFinished;
    public Action<string> OnMessage;
    public Action<string> OnRecivedSKUPrice;
    public Action<string> OnRecoveryPurchaseStart;
    public Action<string> OnRecivedSKUAmountPrice;

    public void Initialize(int requestCode, bool enableLog, bool testMode, string skuIds, string nonConsumableSkuIds, bool autoConsume)
    {
        OnSetupFinished?.Invoke(BILLING_RESPONSE_RESULT_OK);
    }

    /// <summary>The store lists no prices: the list handed back is empty.</summary>
    public void RequestItemPrice()
    {
        OnRecivedSKUPrice?.Invoke(string.Empty);
    }

    public void PurchaseItem(string sku)
    {
        OnPurchaseStart?.Invoke(sku);
        StoreAnswer answer = Store != null ? Store(sku) : null;
        if (answer == null || !answer.Paid)
        {
            OnError?.Invoke(BILLING_RESPONSE_RESULT_ERROR);
            return;
        }
        itemDetailDatase[sku] = new ItemDetail(answer.Price, answer.Currency);
        OnPurchaseFinished?.Invoke(sku);
    }

    /// <summary>Nothing owned is waiting to be consumed: an empty sku is handed back.</summary>
    public void CheckRecoveryPurchase()
    {
        OnRecoveryPurchaseStart?.Invoke(string.Empty);
    }
}
