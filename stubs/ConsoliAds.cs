// Stands in for the ConsoliAds ad SDK: it shows no ad and records what the game asked for.
using System.Collections.Generic;

public class ConsoliAds
{
	public static readonly ConsoliAds Instance = new ConsoliAds();
	public readonly List<string> requests = new List<string>();

	public void showAdmobBanner() => requests.Add("banner shown");
	public void hideAdmobBanner() => requests.Add("banner hidden");
	public void ShowAd(int sceneIndex) => requests.Add("ad " + sceneIndex);
}
