using UnityEngine.Purchasing;

/// <summary>
/// Receives the store's answers; registered with DalmevanSauce.RegisterPurchaseDelegate.
/// </summary>
public interface IPurchaseDelegate
{
    void OnInitializeSuccess();
    void OnInitializeFailure(InitializationFailureReason reason);
    void OnPurchaseComplete(string productId);
    void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
}
