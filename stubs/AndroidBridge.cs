// Android bridge stand-in: the phone, its games service and its ad service are not rebuilt. The
// activity answers the locale (ANDROID_LOCALE, default en) and hands out the games service, which
// prints the calls it gets; the interstitial ad loads, answers isLoaded and counts shows. Every
// call is logged.
using System;
using System.Linq;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        private const string Activity = "com.unity3d.player.UnityPlayerActivity";
        private const string GameServices = "GameServicesController";
        private const string AdRequestBuilder = "com.google.android.gms.ads.AdRequest$Builder";
        private const string InterstitialAd = "com.google.android.gms.ads.InterstitialAd";

        private static AndroidJavaObject currentActivity;
        private static AndroidJavaObject gameServicesController;

        private readonly string className;
        private string adUnitId;
        private bool adLoaded;

        /// <summary>Interstitials shown so far.</summary>
        public static int AdsShown { get; private set; }

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("Android: new " + className + Describe(args));
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            Debug.Log("Android: " + className + "." + fieldName);
            if (className == Activity && fieldName == "locale")
                return (FieldType) (object) (Environment.GetEnvironmentVariable("ANDROID_LOCALE") ?? "en");
            if (className == Activity && fieldName == "gameServicesController")
                return (FieldType) (object) (gameServicesController ?? (gameServicesController = new AndroidJavaObject(GameServices)));
            return default(FieldType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Debug.Log("Android: " + className + "." + fieldName);
            if (fieldName == "currentActivity")
                return (FieldType) (object) (currentActivity ?? (currentActivity = new AndroidJavaObject(Activity)));
            return default(FieldType);
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType) Invoke(methodName, args);
        }

        private object Invoke(string methodName, object[] args)
        {
            Debug.Log("Android: " + className + "." + methodName + Describe(args));
            switch (className + "." + methodName)
            {
                // Runs the runnable at once on the calling thread, whereas on Android
                // runOnUiThread hands it to the UI thread.
                case Activity + ".runOnUiThread":
                    ((AndroidJavaRunnable) args[0])();
                    return null;
                case AdRequestBuilder + ".addTestDevice":
                    return this;
                case AdRequestBuilder + ".build":
                    return new AndroidJavaObject("com.google.android.gms.ads.AdRequest");
                case InterstitialAd + ".setAdUnitId":
                    adUnitId = (string) args[0];
                    return null;
                // Marks the ad loaded at once. The real interstitial loads over the network, and
                // isLoaded stays false until that finishes.
                case InterstitialAd + ".loadAd":
                    adLoaded = true;
                    return null;
                case InterstitialAd + ".isLoaded":
                    return adLoaded;
                case InterstitialAd + ".show":
                    if (adLoaded) AdsShown++;
                    adLoaded = false;
                    return null;
                // Any other method returns null here, while the Java side throws for a method the
                // class lacks.
                default:
                    return null;
            }
        }

        private static string Describe(object[] args)
        {
            return "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject) a).className : Convert.ToString(a))) + ")";
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
