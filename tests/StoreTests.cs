/*
 * Opens the PayWall scene after a boot and drives its buy and restore items, or a TKStore
 * directly. It then checks the message shown, the full-version flag, the saved act2 flag and where
 * accepting the box leads. PayWall registers the scenes, builds the PayWall contents each time it
 * loads, and keeps its message box in _box for Accept.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Buying or restoring the second episode from the PayWall scene.</summary>
public class StoreTests : World
{
	const string Episode2 = "com.belvilor.tk.episode2";
	TKMessageBox _box;
	static GlobalGameState Game { get { return GlobalGameState.Instance; } }
	/// <summary>
	/// Reads the label the message box fills; an empty string means no message was shown.
	/// </summary>
	static string Message { get { return GameObject.Find("LblMsg").GetComponent<UILabel>().text; } }

	/// <summary>
	/// Boots the game, then opens the PayWall (Level 8 without the full version): a UI camera, the
	/// message box, buy and restore items, and a TKStore (with or without the box) when asked.
	/// </summary>
	void PayWall(bool items, bool store = false, bool storeBox = true)
	{
		Scenes.Register("Overworld", "Level 8");
		Host.RegisterScene("PayWall", () =>
		{
			var cam = new GameObject("UI Camera").AddComponent<UICamera>();
			foreach (string label in new[] { "LblMsg", "LblButton1", "LblButton2" }) new GameObject(label).AddComponent<UILabel>();
			new GameObject("Button1").AddComponent<UIButton>();
			new GameObject("Button2").AddComponent<UIButton>();
			new GameObject("Input").AddComponent<UIInput>();
			_box = new GameObject("MessageBox").AddComponent<TKMessageBox>();
			_box.GUIToDisable = new[] { cam };
			// The items flag guards the loop, so no items are made when it is false; otherwise
			// index 0 is Buy and index 1 is Restore.
			for (int i = 0; items && i < 2; i++)
			{
				var item = new GameObject(i == 0 ? "Buy" : "Restore").AddComponent<TKStoreItem>();
				item.productId = Episode2;
				item.restore = i == 1;
			}
			// With storeBox false, msgBox stays null, which is the case where the store must go
			// straight to the Overworld.
			if (store) new GameObject("Store").AddComponent<TKStore>().msgBox = storeBox ? _box : null;
		});
		Scenes.Boot();
		TKLevel.LoadLevel(TKLevel.Level.Level8);
		Scenes.Reach("PayWall");
		Host.Frame();
	}

	static int Purchases() { return FlurryAgent.Instance.Events.Count(e => e == "Purchased Episode 2"); }

	[Theory]
	[InlineData(false, "We were unable to complete your purchase!", "PayWall")]
	[InlineData(true, "Thank you for your purchase!", "Level 8")]
	public void BuyingFromThePayWallFailsUnlessTheTestOwnsTheItem(bool owned, string message, string level8)
	{
		// Counted before the boot because the event list can hold purchases from earlier tests.
		int purchases = Purchases();
		PayWall(true);
		if (owned) Unibiller.OwnForTest(Episode2);
		Assert.True(UICamera.Press(GameObject.Find("Buy"), true));
		Assert.Equal(message, Message);
		Assert.Equal(owned, Game.IsFullVersion);
		Assert.Equal(owned, Scenes.Saved()["act2"].Boolean);
		Assert.Equal(owned ? purchases + 1 : purchases, Purchases());
		// Accepting leads to the Overworld after a success and a failure alike; only owning the
		// item lets Level 8 load past the PayWall.
		_box.Accept();
		Assert.Equal("Overworld", Game.CurrentScene);
		Scenes.Reach("Overworld");
		TKLevel.LoadLevel(TKLevel.Level.Level8);
		Assert.Equal(level8, Game.CurrentScene);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RestoringFindsNothingAndTheStoreAlertLeadsToTheOverworld()
	{
		PayWall(true, true);
		// Nothing is owned, yet the box still says the purchases were restored, and the PayWall
		// stays in force.
		Assert.True(UICamera.Press(GameObject.Find("Restore"), true));
		Assert.False(Game.IsFullVersion);
		Assert.Equal("Your purchases have been restored!", Message);
		_box.Accept();
		Assert.Equal("Overworld", Game.CurrentScene);
		TKLevel.LoadLevel(TKLevel.Level.Level8);
		Assert.Equal("PayWall", Game.CurrentScene);
	}

	[Fact]
	public void ItemsLeftBehindOnThePayWallNoLongerAnswer()
	{
		PayWall(true);
		// Once the PayWall scene is gone, restoring must still set the full version.
		TKLevel.LoadLevel(TKLevel.Level.Overworld);
		Scenes.Reach("Overworld");
		Unibiller.OwnForTest(Episode2);
		Game.RestorePurchases();
		Assert.True(Game.IsFullVersion);
	}

	[Theory]
	[InlineData(false, true, "Thank you for your purchase!")]
	[InlineData(true, true, "Your purchases have been restored!")]
	[InlineData(false, false, "")]
	[InlineData(true, false, "")]
	public void StoreUnlocksOnItsOwnMessageBoxOrGoesStraightToTheOverworld(bool restore, bool withBox, string message)
	{
		PayWall(false, true, withBox);
		Unibiller.OwnForTest(Episode2);
		var store = Object.FindObjectOfType<TKStore>();
		if (restore) store.RestorePurchases(); else store.PurchaseItem(Unibiller.GetPurchasableItemById(Episode2));
		Assert.True(Game.IsFullVersion);
		Assert.True(Scenes.Saved()["act2"].Boolean);
		Assert.Equal(message, Message);
		// With a box, the scene waits on the PayWall until Accept; without one, the store has
		// already moved to the Overworld.
		if (withBox)
		{
			Assert.Equal("PayWall", Game.CurrentScene);
			_box.Accept();
		}
		Assert.Equal("Overworld", Game.CurrentScene);
	}
}
