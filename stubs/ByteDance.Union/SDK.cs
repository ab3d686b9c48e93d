// Stand-in for the ad SDK (ByteDance.Union): no ad service. A load hands back a rewarded video at
// once and reports it cached on the next frame; showing it plays its whole course at once: show,
// video complete, reward verified with the slot's reward, close.
using UnityEngine;

namespace ByteDance.Union
{
    public enum AdOrientation
    {
        Vertical,
    }

    public static class SDK
    {
        public static AdNative CreateAdNative()
        {
            return new AdNative();
        }

        public static void RequestPermissionIfNecessary()
        {
        }
    }

    public class AdSlot
    {
        internal string mRewardName;
        internal int mRewardAmount;

        public class Builder
        {
            AdSlot mSlot = new AdSlot();

            /// <summary>
            /// The code id is dropped in this stub, unlike the SDK, where it names the ad slot to
            /// request.
            /// </summary>
            public Builder SetCodeId(string codeId)
            {
                return this;
            }

            public Builder SetSupportDeepLink(bool support)
            {
                return this;
            }

            public Builder SetImageAcceptedSize(int width, int height)
            {
                return this;
            }

            public Builder SetRewardName(string name)
            {
                mSlot.mRewardName = name;
                return this;
            }

            public Builder SetRewardAmount(int amount)
            {
                mSlot.mRewardAmount = amount;
                return this;
            }

            public Builder SetUserID(string id)
            {
                return this;
            }

            public Builder SetMediaExtra(string extra)
            {
                return this;
            }

            public Builder SetOrientation(AdOrientation orientation)
            {
                return this;
            }

            public AdSlot Build()
            {
                return mSlot;
            }
        }
    }

    public class AdNative
    {
        public void LoadRewardVideoAd(AdSlot adSlot, IRewardVideoAdListener listener)
        {
            // This stub never calls OnError and answers before returning, whereas the SDK answers
            // later from its request and may report an error.
            listener.OnRewardVideoAdLoad(new RewardVideoAd(adSlot));
            Engine.NextFrame(listener.OnRewardVideoCached);
        }
    }

    public class RewardVideoAd
    {
        AdSlot mSlot;
        IRewardAdInteractionListener mListener;

        internal RewardVideoAd(AdSlot slot)
        {
            mSlot = slot;
        }

        public bool IsDownloaded { get; set; }

        public void SetRewardAdInteractionListener(IRewardAdInteractionListener listener)
        {
            mListener = listener;
        }

        public void ShowRewardVideoAd()
        {
            mListener.OnAdShow();
            mListener.OnVideoComplete();
            mListener.OnRewardVerify(true, mSlot.mRewardAmount, mSlot.mRewardName);
            mListener.OnAdClose();
        }

        public void Dispose()
        {
        }
    }

    public class ExpressRewardVideoAd
    {
    }

    public interface IRewardVideoAdListener
    {
        void OnError(int code, string message);

        void OnRewardVideoAdLoad(RewardVideoAd ad);

        void OnExpressRewardVideoAdLoad(ExpressRewardVideoAd ad);

        void OnRewardVideoCached();
    }

    public interface IRewardAdInteractionListener
    {
        void OnAdShow();

        void OnAdVideoBarClick();

        void OnAdClose();

        void OnVideoComplete();

        void OnVideoError();

        void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName);
    }
}
