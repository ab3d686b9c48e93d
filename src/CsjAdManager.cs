/*
 * Loads and shows a rewarded video ad through the ad SDK and reports each step to Lua as a numeric
 * code through CallBackToLua. LoadRewardAd builds an ad slot and passes a RewardVideoAdListener,
 * whose load callback stores the ad in rewardAd and whose cache callback marks it downloaded and
 * reports code 0. ShowRewardAd plays the ad only after it is downloaded. The interaction listener
 * reports show, completion, error and close, and on close it disposes rewardAd and clears it so
 * that another ad can load.
 */
using ByteDance.Union;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CsjAdManager : MonoBehaviour
{


    /// <summary>
    /// Created on first use through the AdNative property.
    /// </summary>
    private AdNative adNative;
    private RewardVideoAd rewardAd;

    protected static CsjAdManager mInst;



    /// <summary>
    /// Built lazily like AssetManager's singleton, but with no initialisation step.
    /// </summary>
    public static CsjAdManager instance
    {
        get
        {

            if (mInst == null)
            {
                GameObject go = new GameObject("CsjAdManager");
                DontDestroyOnLoad(go);
                Transform tran = go.transform;
                tran.localPosition = Vector3.zero;
                tran.localEulerAngles = Vector3.zero;
                tran.localScale = Vector3.one;
                mInst = go.AddComponent<CsjAdManager>();
            }
            return mInst;

        }
    }



    private AdNative AdNative
    {
        get
        {
            if (adNative == null)
            {
                adNative = SDK.CreateAdNative();
            }
            // The permission request runs on every access to AdNative, not only when it is
            // created.
            SDK.RequestPermissionIfNecessary();
            return adNative;
        }
    }





    /// <summary>
    /// True only after OnRewardVideoCached has marked the stored ad as downloaded.
    /// </summary>
    public bool getRewardedAddIsLoaded()
    {
        if (rewardAd == null)
        {
            return false;
        }
        return rewardAd.IsDownloaded;
    }



    // 加载rewardAd
    public void LoadRewardAd(int slotId)
    {
        // Only one ad is held at a time. A new load is refused until OnAdClose disposes rewardAd
        // and clears it.
        if (rewardAd != null)
        {
            Debug.LogError("广告已经加载");
            return;
        }

        // The numeric slot ID becomes the SDK's string code ID, and the slot requests a vertical
        // 1080x1920 video.
        var adSlot = new AdSlot.Builder()
            .SetCodeId(slotId + string.Empty)
            .SetSupportDeepLink(true)
            .SetImageAcceptedSize(1080, 1920)
            .SetRewardName("金币")
            .SetRewardAmount(3)
            .SetUserID("40426")
            .SetMediaExtra("media_extra")
            .SetOrientation(AdOrientation.Vertical)
            .Build();

        // The result arrives later through the listener, which stores the ad in rewardAd when it
        // loads.
        AdNative.LoadRewardVideoAd(adSlot, new RewardVideoAdListener(this));
    }


    // 显示
    public void ShowRewardAd()
    {
        if (rewardAd == null)
        {
            Debug.LogError("请先加载广告");
            return;
        }
        // An ad that is not cached yet is not shown, and nothing is logged or reported.
        if (rewardAd.IsDownloaded)
        {
            rewardAd.ShowRewardVideoAd();
        }
    }

    /// <summary>
    /// callback :
    /// 0：loadsuccess
    /// 1：loadfail
    /// 2：show
    /// 3：video_error
    /// 4：close
    /// 5：complete
    /// </summary>
    private void CallBackToLua(string code)
    {
        // For code "4" the message is
        // {"method_name":"GoogleCallBack","method_params":"{\"code\":\"4\"}"}, because
        // method_params holds the inner object already serialized to a string.
        JsonData jd = new JsonData();
        jd["method_name"] = "GoogleCallBack";
        JsonData methodParams = new JsonData();
        methodParams["code"] = code;
        jd["method_params"] = methodParams.ToJson();
        LuaClient.Instance.CallLuaFunc("OnExternalMessage", jd.ToJson());
    }
	/// <summary>
	/// Unlike RewardVideoAdListener, this listener reports code 0 as soon as the ad loads and does
	/// not store the ad in rewardAd.
	/// </summary>
	private sealed class ExpressRewardVideoAdListener: IRewardVideoAdListener {
		private CsjAdManager manager;

		public ExpressRewardVideoAdListener(CsjAdManager manager)
		{
			this.manager = manager;
		}

		public void OnError(int code, string message)
		{
			Debug.LogError("OnRewardError: " + message);
			manager.CallBackToLua("1");
		}

		public void OnRewardVideoAdLoad(RewardVideoAd ad)
		{
			Debug.Log("OnRewardVideoAdLoad");
			ad.SetRewardAdInteractionListener(new RewardAdInteractionListener(manager));
			manager.CallBackToLua("0");
		}

		public void OnExpressRewardVideoAdLoad(ExpressRewardVideoAd ad)
		{
		}

		public void OnRewardVideoCached()
		{
			Debug.Log("OnExpressRewardVideoCached");
		}
	}

    private sealed class RewardVideoAdListener : IRewardVideoAdListener
    {
        private CsjAdManager manager;

        public RewardVideoAdListener(CsjAdManager manager)
        {
            this.manager = manager;
        }

        public void OnError(int code, string message)
        {
            Debug.LogError("OnRewardError: " + message);
            manager.CallBackToLua("1");
        }

        public void OnRewardVideoAdLoad(RewardVideoAd ad)
        {
            Debug.Log("OnRewardVideoAdLoad");
            ad.SetRewardAdInteractionListener(new RewardAdInteractionListener(manager));
            // Storing the ad here is what lets ShowRewardAd and getRewardedAddIsLoaded see it;
            // code 0 waits for the cache callback.
            manager.rewardAd = ad;
        }

        public void OnExpressRewardVideoAdLoad(ExpressRewardVideoAd ad)
        {
        }

        public void OnRewardVideoCached()
        {
            Debug.Log("OnRewardVideoCached");
            // If no ad has been stored, code 0 is still reported.
            if (manager.rewardAd != null)
            {
                manager.rewardAd.IsDownloaded = true;
            }
            manager.CallBackToLua("0");
        }
    }

    private sealed class RewardAdInteractionListener : IRewardAdInteractionListener
    {
        private CsjAdManager manager;

        public RewardAdInteractionListener(CsjAdManager manager)
        {
            this.manager = manager;
        }

        public void OnAdShow()
        {
            Debug.Log("rewardVideoAd show");
            manager.CallBackToLua("2");
        }

        public void OnAdVideoBarClick()
        {
            Debug.Log("rewardVideoAd bar click");
        }

        public void OnAdClose()
        {
            Debug.Log("rewardVideoAd close");
            manager.CallBackToLua("4");
            // Cleared so that LoadRewardAd accepts the next request.
            manager.rewardAd.Dispose();
            manager.rewardAd = null;
        }

        public void OnVideoComplete()
        {
            Debug.Log("rewardVideoAd complete");
            manager.CallBackToLua("5");
        }

        public void OnVideoError()
        {

            Debug.LogError("rewardVideoAd error");
            manager.CallBackToLua("3");
        }

        /// <summary>
        /// Reward verification is only logged and is not reported to Lua.
        /// </summary>
        public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
        {
            Debug.Log("verify:" + rewardVerify + " amount:" + rewardAmount +
                     " name:" + rewardName);
        }
    }


}
