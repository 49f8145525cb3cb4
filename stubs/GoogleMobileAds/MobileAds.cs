// Stand-in for the Google Mobile Ads (AdMob) plug-in, namespace GoogleMobileAds.Api: no network, every ad loads at once,
// and each ad that shows or goes prints one line of what a player would see.
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class BannerView
    {
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
        }

        public void Show()
        {
            Console.WriteLine("Ad: banner shows at the " + position);
        }

        public void Hide()
        {
            Console.WriteLine("Ad: banner hidden");
        }

        public void Destroy()
        {
            Console.WriteLine("Ad: banner gone");
        }
    }

    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            // The ad counts as loaded at once. The real plug-in loads it from the network and
            // reports later.
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Console.WriteLine("Ad: interstitial shows");
            loaded = false;
        }

        public void Destroy()
        {
            Console.WriteLine("Ad: interstitial gone");
            loaded = false;
        }
    }

    // One for the app
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // The player watches the loaded video to its end
        public void Show()
        {
            Console.WriteLine("Ad: rewarded video plays");
            loaded = false;
            // Here the reward and the close both happen inside Show, reward first. In the real
            // plug-in these events come later, as the player watches and closes the video.
            OnAdRewarded?.Invoke(this, new Reward { Type = "Revive", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
