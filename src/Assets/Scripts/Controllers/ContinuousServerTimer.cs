/*
 * Fetches the current time from a time server over HTTP and reports it to a callback in seconds. A
 * lazily found or created singleton that survives scene loads runs each request as a coroutine.
 * The coroutine polls the request each frame until it is done, parses the body as a millisecond
 * count and wraps either the time or an error in a TimeRequestResult. Successful results are also
 * kept in LastRequestResult.
 */
using System.Collections;
using IXTEVIO.Models;
using UnityEngine;

namespace IXTEVIO.Controllers
{
    public class ContinuousServerTimer : ModifiedMono
    {
        private static ContinuousServerTimer _instance;

        public static ContinuousServerTimer Instance
        {
            get
            {
                if (!_instance)
                {
                    // Reuses an existing component in the scene before creating a new GameObject
                    // to hold one.
                    _instance = FindObjectOfType<ContinuousServerTimer>();
                    if (!_instance)
                    {
                        var go = new GameObject("ServerTimer");
                        _instance = go.AddComponent<ContinuousServerTimer>();
                    }
                }
                return _instance;
            }
        }

        public string TimeServerUrl = "http://timeserver.example:3000/";

        public TimeRequestResult LastRequestResult { get; private set; }

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void GetCurrentServerTime(Callback<TimeRequestResult> callback, bool includeRequestTime = true, bool showLoader = false)
        {
            AddRoutine(GetServerTime(callback, includeRequestTime, showLoader));
        }

        IEnumerator GetServerTime(Callback<TimeRequestResult> callback, bool includeRequestTime = true, bool showLoader = false)
        {
            if (showLoader)
                LoadingIndicator.Show();
            var requestTime = RealTime.time;
            var www = new WWW(TimeServerUrl);

            while (!www.isDone)
            {
                yield return null;
            }
            if (showLoader)
                LoadingIndicator.Hide();

            // Parsing happens only when a callback is given, so without one LastRequestResult is
            // not updated.
            if (callback != null)
            {
                TimeRequestResult result;
                double serverMilliseconds;
                if (string.IsNullOrEmpty(www.error) && double.TryParse(www.text, out serverMilliseconds))
                {
                    // Adds the RealTime.time that elapsed over the round trip: a body of 1500 with
                    // 0.2 s elapsed gives 1.5 + 0.2 = 1.7 seconds.
                    var deltaTime = includeRequestTime ? RealTime.time - requestTime : 0;

                    var seconds = serverMilliseconds / 1000d + deltaTime;
                    result = new TimeRequestResult(seconds);
                    LastRequestResult = result;
                }
                else
                {
                    // Failure results carry a TotalSeconds of -1. An empty error with unparsable
                    // text becomes the fixed message.
                    result = new TimeRequestResult(string.IsNullOrEmpty(www.error) ? "Invalid server time" : www.error);
                }

                callback(result);
            }
            www.Dispose();
        }


        public struct TimeRequestResult
        {
            /// <summary>
            /// Chaining this() zero-initialises the struct so its auto-properties can be assigned
            /// inside the constructor.
            /// </summary>
            public TimeRequestResult(string error)
                : this()
            {
                Error = error;
                TotalSeconds = -1;
            }

            public TimeRequestResult(double seconds)
                : this()
            {
                Error = null;
                TotalSeconds = seconds;
            }

            public double TotalSeconds { get; set; }

            public string Error { get; set; }
        }
    }
}
