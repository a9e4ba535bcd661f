// Stand-in for the Stan's Assets billing plug-ins (Ultimate Mobile in-app purchases, iOS StoreKit)
// and the Ultimate Mobile ads events. There is no store on this device: every purchase fails
// unpaid, a restore finds nothing, and no banner event is ever raised.
using System;
using SA.Common.Models;
using SA.Common.Pattern;

public enum InAppPurchaseState
{
    Purchased,
    Failed,
    Deferred,
    Restored
}

public class IOSStoreKitResult : Result
{
    internal IOSStoreKitResult(string productIdentifier, InAppPurchaseState state, Error error) : base(error)
    {
        ProductIdentifier = productIdentifier;
        State = state;
    }

    public string ProductIdentifier { get; }
    public InAppPurchaseState State { get; }
}

public class IOSStoreKitRestoreResult : Result
{
    internal IOSStoreKitRestoreResult(Error error) : base(error) { }
}

public class IOSInAppPurchaseManager : Singleton<IOSInAppPurchaseManager>
{
#pragma warning disable 67 // no store: no transaction ever completes
    public static event Action<IOSStoreKitResult> OnTransactionComplete;
#pragma warning restore 67
    public static event Action<IOSStoreKitRestoreResult> OnRestoreComplete;

    /// <summary>Nothing was ever bought here, so the restore succeeds with nothing restored.</summary>
    public void RestorePurchases() => OnRestoreComplete?.Invoke(new IOSStoreKitRestoreResult(null));
}

public class UM_BillingConnectionResult
{
    internal UM_BillingConnectionResult(bool success) { isSuccess = success; }

    public bool isSuccess { get; }
}

public class UM_PurchaseResult
{
    internal UM_PurchaseResult(bool success, IOSStoreKitResult purchaseInfo)
    {
        isSuccess = success;
        IOS_PurchaseInfo = purchaseInfo;
    }

    public bool isSuccess { get; }
    public IOSStoreKitResult IOS_PurchaseInfo { get; }
}

public class UM_InAppPurchaseManager
{
    /// <summary>StoreKit's "unknown" error code (not 2, which is the user's cancel).</summary>
    internal const int NO_STORE_ERROR = 0;

    static UM_InAppPurchaseManager client;
    public static UM_InAppPurchaseManager Client => client ?? (client = new UM_InAppPurchaseManager());

#pragma warning disable 67 // the game never asks this client to connect
    public event Action<UM_BillingConnectionResult> OnServiceConnected;
#pragma warning restore 67
    public event Action<UM_PurchaseResult> OnPurchaseFinished;

    public void Purchase(string productId)
    {
        Error error = new Error(NO_STORE_ERROR, "no store on this device: " + productId + " not paid");
        IOSStoreKitResult info = new IOSStoreKitResult(productId, InAppPurchaseState.Failed, error);
        OnPurchaseFinished?.Invoke(new UM_PurchaseResult(false, info));
    }
}

public static class UM_AdManager
{
    /// <summary>Never raised: the banners come from the GoogleMobileAds stand-in.</summary>
    public static event Action OnBannerFailedToLoad { add { } remove { } }
}
