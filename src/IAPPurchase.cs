/*
 * Registers itself on Awake as the purchase delegate and turns each completed product id into its
 * in-game reward. The remove-ads product enables premium once and hides the banner and
 * cross-promo. The revive product goes to the end-game state, and the three coin products share
 * one handler that receives the id. Failures are logged.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPPurchase : MonoBehaviour, IPurchaseDelegate {
	public const string productId1 = "com.evtator.colorroad.remove_ads";
    public const string productId2 = "com.evtator.colorroad.buy_revive_life";

	public const string coin1 = "com.evtator.colorroad.coin1";
    public const string coin2 = "com.evtator.colorroad.coin2";
    public const string coin3 = "com.evtator.colorroad.coin3";

	private void Awake() {
		DalmevanSauce.RegisterPurchaseDelegate(this);
	}

	public void OnInitializeSuccess() {
	}

	public void OnInitializeFailure(InitializationFailureReason reason) {
		dcUtil.Log(reason.ToString());
	}

	public void OnPurchaseComplete(string productId) {
		dcUtil.Log(productId);
		if (productId == productId1) {
			// Premium is granted only when it is not already active, so a repeated completion
			// skips these updates.
			if (!DalmevanSauce.IsPremium()) {
				DalmevanSauce.EnablePremium();
				DalmevanSauce.HideBanner();
				DalmevanSauce.HideCrossPromo();
				if (UI.Instance != null) {
					UI.Instance.ready.CheckPremium();
					UI.Instance.ready.OnShop();
					UI.Instance.noticePopup.Show("成功删除广告!");
				}
			}
		} else if (productId == productId2) {
			MonoSingleton<GameController>.Instance.gamestateEnd.OnBuyReviveLifeSuccess();
		} else if (productId == coin1) {
			UI.Instance.ready.OnSuccessBuyCoin(productId);
		} else if( productId == coin2 ) {
			UI.Instance.ready.OnSuccessBuyCoin(productId);
		} else if( productId == coin3 ) {
			UI.Instance.ready.OnSuccessBuyCoin(productId);
		}
	}

	public void OnPurchaseFailure(string productId, PurchaseFailureReason reason) {
		dcUtil.Log(reason.ToString());

		// A duplicate transaction is sent through OnPurchaseComplete so the reward logic runs as
		// for a success; any other failure shows its reason text in the notice popup.
		if( reason == PurchaseFailureReason.DuplicateTransaction ) {
			OnPurchaseComplete(productId);
			return;
		}
		if (UI.Instance != null)
			UI.Instance.noticePopup.Show(reason.ToString());
	}
}
