// Ads service stand-in: the plugin prints that an ad was shown.
using System;

public class AdsPlugin
{
    public void ShowInterstitial() => Console.WriteLine("Ads: interstitial shown");
    public void ShowRewardedVideoAd() => Console.WriteLine("Ads: rewarded video shown");
}

public static class DordevelLocator
{
    private static readonly AdsPlugin Plugin = new AdsPlugin();
    public static AdsPlugin getPlugin() => Plugin;
}
