// Stands in for UnityEngine.AndroidJavaObject/AndroidJavaClass: the Java classes the game names (billing, exit, activity); billing answers unpaid unless a test sets AndroidJavaClass.TestPays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // Static fields per Java class name.
        internal static readonly Dictionary<string, Dictionary<string, object>> statics = new Dictionary<string, Dictionary<string, object>>();
        internal readonly string className;

        internal AndroidJavaObject(string className) { this.className = className; }
        public void Dispose() { }

        /// <summary>
        /// Unity calls the named static Java method. This stub acts only on ILBridge.exit and
        /// MioBillingManager.payNew, and any other call does nothing.
        /// </summary>
        public void CallStatic(string methodName, params object[] args)
        {
            switch (className + "." + methodName)
            {
                case "org.roid.sharp.ILBridge.exit":
                    StandIn.Engine.Log("ILBridge.exit: quitting");
                    StandIn.Engine.QuitRequested = true;
                    break;
                case "org.roid.mio.billing.MioBillingManager.payNew":
                    var productId = args.Length > 0 ? args[0] as string : null;
                    if (!AndroidJavaClass.TestPays) { StandIn.Engine.Log($"MioBillingManager.payNew {productId}: billing unavailable, nothing started"); break; }
                    const string helper = "org.roid.purchase.PurchaseHelper";
                    var target = Get(helper, "purchaseObject") as string;
                    var function = Get(helper, "purchaseFunction") as string;
                    var go = target == null ? null : GameObject.Find(target);
                    if (go == null || function == null) { StandIn.Engine.Log($"MioBillingManager.payNew {productId}: no callback object '{target}'"); break; }
                    go.SendMessage(function, productId);
                    break;
                // "org.roid.purchase.PurchaseHelper.addPurchase" looks for unfinished orders: there are none.
            }
        }

        /// <summary>
        /// Fields come from the statics dictionary, not Java. An unset field gives default, except
        /// UnityPlayer.currentActivity, which is made on first read.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            var v = Get(className, fieldName);
            if (v == null && className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                SetStatic(fieldName, v = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity"));
            return v is T t ? t : default;
        }

        public void SetStatic<T>(string fieldName, T val)
        {
            if (!statics.TryGetValue(className, out var fields)) statics[className] = fields = new Dictionary<string, object>();
            fields[fieldName] = val;
        }

        static object Get(string cls, string field) => statics.TryGetValue(cls, out var f) && f.TryGetValue(field, out var v) ? v : null;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>Set only by a test: payNew then calls back purchaseObject/purchaseFunction with the product id. False by default and after every reset.</summary>
        public static bool TestPays;
        public AndroidJavaClass(string className) : base(className) { }
        internal static void Reset() { TestPays = false; statics.Clear(); }
    }
}
