/*
 * Runs HTTP requests through Unity coroutines and reports each result to a success or error
 * callback. A single Requests component in the scene records itself in Awake. The static Get, Post
 * and PostJson calls then start a doRequest coroutine on it, so nothing is sent until that
 * component has awoken. doRequest builds a JSON POST, a form POST or a GET, adds the headers,
 * waits for the response and disposes the request after the callback. OsDependant removes its
 * GameObject on platforms other than the one it is set to.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;

using System;

using System.Text;

using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Dalmevan.Sauce.Internal.GDPR
{
    public class Requests : MonoBehaviour
    {
        
        void Awake()
        {
            // The last Requests to awake wins, and the static methods use only this reference.
            // While it is null they drop the request without calling either callback.
            _instance = this;
        }
        
        public static void Get(string url, Dictionary<string, string> headers, Action<UnityWebRequest> onSuccess, Action<UnityWebRequest> onError)
        {
            if (_instance != null) _instance.StartCoroutine(doRequest(url, null, null, headers, onSuccess, onError));
        }

        /// <summary>
        /// A null data dictionary here makes doRequest send a GET, since neither body branch is
        /// taken.
        /// </summary>
        public static void Post(string url, Dictionary<string, string> data, Dictionary<string, string> headers, Action<UnityWebRequest> onSuccess, Action<UnityWebRequest> onError)
        {
            if (_instance == null) return;

            _instance.StartCoroutine(doRequest(url, null, data, headers, onSuccess, onError));
        }

        public static void PostJson(string url, string jsonData, Dictionary<string, string> headers, Action<UnityWebRequest> onSuccess, Action<UnityWebRequest> onError)
        {
            if (_instance == null) return;

            _instance.StartCoroutine(doRequest(url, jsonData, null, headers, onSuccess, onError));
        }

        private static IEnumerator doRequest(string url, string jsonData, Dictionary<string, string> data, Dictionary<string, string> headers, Action<UnityWebRequest> onSuccess, Action<UnityWebRequest> onError)
        {
            UnityWebRequest request;
            
            // JSON takes precedence, so if both jsonData and data were set, the form data would be
            // ignored; with neither set the request is a GET.
            if (jsonData != null)
            {
                var bytes = Encoding.UTF8.GetBytes(jsonData);
                request = new UnityWebRequest(url, "POST");
                request.uploadHandler = new UploadHandlerRaw(bytes);
                // A buffer download handler is added by hand because a request built with this
                // constructor has none, unlike those made by UnityWebRequest.Post or Get.
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
            }
            else if (data != null)
            {
                var form = new WWWForm();
                foreach (var pair in data)
                {
                    form.AddField(pair.Key, pair.Value);
                }

                request = UnityWebRequest.Post(url, form);
            }
            else
            {
                request = UnityWebRequest.Get(url);
            }

            // Headers are applied after the body branch, so a Content-Type passed in headers
            // replaces the JSON one set above.
            if (null != headers)
            {
                foreach (var pair in headers)
                {
                    request.SetRequestHeader(pair.Key, pair.Value);
                }
            }
            request.chunkedTransfer = false;
            yield return request.SendWebRequest();
            

            // Success needs an empty error and a status of exactly 200 or 204. Any other code, for
            // example 201, falls through to onError even when error is empty.
            if (String.IsNullOrEmpty(request.error))
            {
                if (request.responseCode == 200 || request.responseCode == 204)
                {
                    if (null != onSuccess)
                    {
                        onSuccess(request);
                    }
                    // The request is disposed right after the callback returns, so callbacks must
                    // read the response text or bytes synchronously and must not keep the request.
                    request.Dispose();
                    yield break;
                }
            }

            if (null != onError)
            {
                onError(request);
            }
            request.Dispose();
        }

        private static Requests _instance;
    }
    
    public class OsDependant : MonoBehaviour
    {
        [SerializeField] private RuntimePlatform _platform;

        private void Start()
        {
            // The object survives in the macOS editor and on the configured platform; everywhere
            // else it is destroyed when Start runs.
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != _platform)
            {
                Object.Destroy(gameObject);
            }
        }
    }
}
