/*
 * A base banner that keeps its mediation and ad-unit names and a showing flag, and logs each call
 * through DalmevanLog with both names. Show and Hide only set the flag. Destroy clears the flag
 * and calls UnregisterEvents. The load, fail and click callbacks only log, and the base class
 * never calls RegisterEvents itself.
 */
using System;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
    /// <summary>
    /// Base for banners. Subclasses make the network calls and route SDK events into the protected
    /// callbacks below; _isShowing follows Show and Hide.
    /// </summary>
    public class BannerAd
    {
        private const string TAG = "BannerAd";

        protected string _adUnit;
        protected bool _isShowing;
        private string _mediation;

        public BannerAd(string mediation, string adUnit)
        {
            // This logs before the fields are assigned, so this one message shows empty mediation
            // and ad-unit values.
            DebugLog($"Creating a banner for ad unit {adUnit}");
            _mediation = mediation;
            _adUnit = adUnit;
        }

        public virtual void Show()
        {
            DebugLog("Show");
            _isShowing = true;
        }

        public virtual void Hide()
        {
            DebugLog("Hide");
            _isShowing = false;
        }

        public virtual void Destroy()
        {
            DebugLog("Destroy");
            _isShowing = false;
            UnregisterEvents();
        }

        protected virtual void RegisterEvents()
        {
            DebugLog("RegisterEvents");
        }

        protected virtual void UnregisterEvents()
        {
            DebugLog("UnregisterEvents");
        }

        protected void OnAdLoadedCallback(float height)
        {
            DebugLog("OnAdLoadedCallback, height: " + height);
        }

        protected void OnAdFailedCallback(string errorMsg)
        {
            DebugLog("OnAdFailedCallback, error: " + errorMsg);
        }

        protected void OnAdClickedCallback()
        {
            DebugLog("OnAdClickedCallback");
        }

        protected void DebugLog(string message)
        {
            // A call to Show logs "BannerAd - Mediation: m - AdUnit: u - Show" under the BannerAd
            // tag.
            DalmevanLog.Log(TAG, $"BannerAd - Mediation: {_mediation} - AdUnit: {_adUnit} - {message}");
        }
    }
}
