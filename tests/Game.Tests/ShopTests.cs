using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		/// <summary>The header's gem button, the age question, a gem purchase, then the package shop and a package purchase.</summary>
		public static readonly string[] ShopTaps =
		{
			"tap Title.OnMain", "wait MainScene", "frames 600", "tap DailyBonusDialog.OnPressClose",
			"tap Header.OnPressGemShop", "wait AgeVerificationDialog", "tap AgeVerificationDialog.OnPressButton3",
			"wait GemUnit", "tap GemUnit.OnPressPurchase", "wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressClose",
			"tap GemShopScene.OnPressPackage", "wait PackageUnit", "tap PackageUnit.OnPressBuyPackage", "wait MessageReceiveDialog",
		};

		[Fact]
		public void ShopListsTheServersProductsAPurchaseEndsUnpaidAndTheAgeChoiceIsSaved()
		{
			var run = new GameRun().AsDefaultPlayer();
			string output = run.Play(ShopTaps);
			string[] requests = run.Requests();
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("payment/android/products", requests);
			Assert.Contains("touch: GemUnit is live", output);
			// Each purchase is checked with the server, refused by the store, aborted; nothing reaches payment/android/purchase.
			Assert.Equal(2, requests.Count(r => r == "payment/android/check"));
			Assert.Equal(2, requests.Count(r => r == "payment/android/abort"));
			Assert.DoesNotContain("payment/android/purchase", requests);
			Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("touch: MessageReceiveDialog is live")));

			JsonElement user = JsonDocument.Parse(run.ServerState()).RootElement.GetProperty("Users")[0];
			Assert.Equal(50, user.GetProperty("TotalGem").GetInt32());
			Assert.Equal(0, user.GetProperty("PaidGem").GetInt32());
			JsonElement free = JsonDocument.Parse(user.GetProperty("FreeData").GetString()).RootElement;
			Assert.Equal((int)UserFreeData.AgeType.AGE_3, free.GetProperty("ageType").GetInt32());
			Assert.True(free.GetProperty("ageDialogCloseDate").GetInt64() > 0);
		}

		/// <summary>The gem shop leaves out the store products that a package sells; the package shop lists the packages on sale.</summary>
		[Theory]
		[InlineData("gem_100", false)]
		[InlineData("package_beginner", true)]
		public void ProductsSoldAsPackagesAreNotGemProducts(string productId, bool package)
		{
			string data = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "data");
			PackageMaster.Initialize(File.ReadAllText(Path.Combine(data, "res_json_v2_packageMaster.json")));
			Assert.Equal(package, PackageMaster.GetIsExistProduct(productId));
			Assert.Equal(package, PackageMaster.GetShowablePackageList(false).Any(p => p.productid == productId));
		}
	}
}
