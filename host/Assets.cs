/*
 * Registers with the host every resource the game loads by path: each text file in the Resources
 * folder beside the host, two store products, a card per gallery item, a fade prefab, textures for
 * the gallery atlas, loading screen and tutorial images, a volcano clip and the HUD prefab. The
 * gallery ids come from the English string table, so adding a "Gallery_Title_" key there also adds
 * its card.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// What the game loads from Resources: blank prefabs and images, the store's items and the text files
	/// that ship in src/Resources (copied beside the host).
	/// </summary>
	public static class Assets
	{
		static string TextFolder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		/// <summary>The gallery's entries: every id the string table has a gallery title for.</summary>
		public static IEnumerable<string> GalleryItems
		{
			get
			{
				// ReadLines is lazy, so the file is read again on each enumeration; the id is the
				// key before the first tab, e.g. "Gallery_Title_w1_Patrolling" followed by a tab
				// gives "w1_Patrolling".
				return File.ReadLines(Path.Combine(TextFolder, "Localization", "English.txt"))
					.Where(l => l.StartsWith("Gallery_Title_")).Select(l => l.Split('\t')[0].Substring("Gallery_Title_".Length));
			}
		}

		public static void Register()
		{
			foreach (string file in Directory.GetFiles(TextFolder, "*.txt", SearchOption.AllDirectories))
			{
				// The resource path is relative, without extension and with forward slashes:
				// "Localization\English.txt" becomes "Localization/English".
				string path = Path.ChangeExtension(Path.GetRelativePath(TextFolder, file), null).Replace('\\', '/');
				Host.RegisterResource(path, new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) });
			}

			GameObject unlock = Obj("UnlockRestOfGame");
			unlock.Add<StoreItem>(s =>
			{
				s.productKey = "RestOfGame";
				s.productName = "Unlock the rest of the game";
				s.googleProductId = s.appleProductId = "unlock_rest_of_game";
				s.usesInGameCurrency = false;
			});
			Host.RegisterResource("Products/UnlockRestOfGame", unlock);
			GameObject food = Obj("Buy5SuperFoods");
			food.Add<ConsumableItem>(s =>
			{
				s.productKey = "MegaFood";
				s.productName = "Five super foods";
				s.googleProductId = s.appleProductId = "buy_5_super_foods";
				s.usesInGameCurrency = false;
				s.consumableType = InventoryManager.ComsumableType.MegaFood;
				s.numberOfConsumables = 5;
			});
			Host.RegisterResource("Products/Buy5SuperFoods", food);

			// Each gallery id gets a card registered under "FG Pogs/FG Card_" plus the id.
			foreach (string item in GalleryItems)
				Host.RegisterResource("FG Pogs/FG Card_" + item, Sprite("FG Card_" + item, null).gameObject);

			GameObject fade = Sprite("FadeToBlack", null).gameObject;
			fade.Add<FadeInAlpha>(f =>
			{
				f.FadeTime = 1f;
				f.FadeColor = Color.black;
			});
			Host.RegisterResource("ScreenFX/FadeToBlack", fade);

			Host.RegisterResource("Textures/SpriteAtlases/Gallery Atlas", new Texture2D(1024, 1024) { name = "Gallery Atlas" });
			Host.RegisterResource("Loading/Swim", new Texture2D(256, 256) { name = "Swim" });
			// Distinct registers each display image once, even when several lessons share it.
			foreach (string image in Enum.GetValues(typeof(Squid.Tutorial.Lesson)).Cast<Squid.Tutorial.Lesson>().Select(Squid.Extensions.LessonExtensions.DisplayImage).Distinct())
				Host.RegisterResource("Tutorial/" + image, new Texture2D(256, 256) { name = image });
			Host.RegisterResource("volcano", Clip("volcano", 4f));
			Host.RegisterResource("GameUI/Game UI", Hud.Build());
		}
	}
}
