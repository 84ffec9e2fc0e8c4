/*
 * Feeds the host PNG files through its photo command and presses the scan page's buttons. It
 * checks that a level's QR code adds a scanned level that can be played and deleted, and that each
 * kind of failure prints its own message.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Scanning a level's QR code from the gallery or the camera, through the host.
/// </summary>
public class ScanTests
{
	/// <summary>A PNG file of the texture, as a phone's gallery would hold it.</summary>
	static string Png(Texture2D texture)
	{
		Color32[] pixels = texture.GetPixels32();
		// GetPixels32 returns a copy of the pixels, flattened here to four bytes per pixel as
		// WritePng expects for RedGreenBlueAlpha.
		byte[] rgba = pixels.SelectMany(p => new[] { p.r, p.g, p.b, p.a }).ToArray();
		// GetTempFileName creates a file of its own; the PNG goes to that name with .png added,
		// and the photo command is given that path.
		string path = Path.GetTempFileName() + ".png";
		using(FileStream file = File.Create(path))
			new StbImageWriteSharp.ImageWriter().WritePng(rgba, texture.width, texture.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, file);
		return path;
	}

	static GameSession ScanPage()
	{
		var game = new GameSession();
		game.Run("MainUIManager.ScanButtonClicked");
		return game;
	}

	[Fact]
	public void ALevelsQRCodeFromTheGalleryAddsTheLevelToPlay()
	{
		string level = File.ReadLines(Scenes.LevelsFile).First();
		GameSession game = ScanPage();
		string output = game.Run("photo " + Png(QRCodeUtilities.GenerateQRCode(level, 4)), "MainUIManager.ChosePhoto");
		Assert.Contains("ShowScannedLevel = true", output);
		Assert.Contains("[text] Scanned Level Panel Title: FIRST HOPS", output);
		Assert.Equal(level, PlayerDataSaveLoad.Instance.GetLevelsScanned().Single());

		Assert.Contains("Level Start: First Hops by Anonymous", game.Run("MainUIManager.PlayScannedLevel", "wait 1"));
		game.Run("escape", "wait 1");
		Assert.Contains("[text] Level Panel Title: FIRST HOPS", game.Output.Last(l => l.Contains("Level Panel Title")));

		game.Run("LevelPanelUI#6.DeleteButtonClicked", "MainUIManager.LevelDeleteConfirmed");
		Assert.Empty(PlayerDataSaveLoad.Instance.GetLevelsScanned());
	}

	[Fact]
	public void ScanFailuresSayWhatWentWrong()
	{
		GameSession game = ScanPage();
		string gallery = game.Run("photo " + Png(new Texture2D(40, 40)), "MainUIManager.ChosePhoto");
		Assert.Contains("COULDN'T FIND THE QR CODE IN THIS IMAGE", gallery);
		// The gallery must be opened exactly once for one ChosePhoto.
		Assert.Single(gallery.Split('\n'), line => line == "[gallery] opened");
		Assert.Contains("TRY ONE MORE TIME MAYBE!", game.Run("photo " + Png(new Texture2D(40, 40)), "MainUIManager.RequestPhoto"));
		Assert.Contains("THIS QR CODE IS NOT A LEVEL", game.Run("photo " + Png(QRCodeUtilities.GenerateQRCode("hello frog", 4)), "MainUIManager.RequestPhoto"));

		NoodlePermissionGranter.UserRefuses = true;
		// Once the permission is refused, ChosePhoto prints the permission message without opening
		// the gallery, and nothing is saved as scanned.
		string refused = game.Run("MainUIManager.ChosePhoto");
		Assert.Contains("PLEASE ENABLE THE STORAGE PERMISSION", refused);
		Assert.DoesNotContain("[gallery] opened", refused);
		Assert.Empty(PlayerDataSaveLoad.Instance.GetLevelsScanned());
	}
}
