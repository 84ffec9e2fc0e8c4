/*
 * Connects Unity to an Android plugin's Java classes to share a screenshot, take a camera photo,
 * or pick a gallery image. Each plugin call is given this GameObject's name and the callback
 * method names, so results come back as messages to OnPhotoPicked or
 * HandleScannedLevelDescriptionFromQRCode. Opening the gallery first goes through a permission
 * request, whose result reaches PermissionToOpenGallery while the component is enabled.
 * RequestPhoto and ChosePhoto set takingQRCodePhoto, which picks the failure message shown when no
 * QR code is found.
 */
using UnityEngine;
using System.IO;
using ZXing;
using Fabric.Answers;

public class AndroidActivities : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so the most recently awakened instance wins.
	/// </summary>
	public static AndroidActivities Instance;

	const string qrCodeImageName = "QRcodeImage.jpg";

	const string PLUGIN_PACKAGE_NAME = "com.meldarel.androidplugin";

	const string CAMERA_CLASS_NAME = PLUGIN_PACKAGE_NAME + ".CameraFragment";
	const string CAMERA_METHOD_NAME = "camera";
	const string CAMERA_CALLBACK_METHOD_NAME = "OnPhotoPicked";
	const string CAMERA_CALLBACK_ZXING_METHOD_NAME = "HandleScannedLevelDescriptionFromQRCode";

	const string SHARE_CLASS_NAME = PLUGIN_PACKAGE_NAME + ".ShareFragment";
	const string SHARE_METHOD_NAME = "share";

	const string GALLERY_CLASS_NAME = PLUGIN_PACKAGE_NAME + ".GalleryFragment";
	const string GALLERY_METHOD_NAME = "openGallery";
	const string GALLERY_CALLBACK_METHOD_NAME = "OnPhotoPicked";

	/// <summary>
	/// Holds the bytes of the last picked image after OnPhotoPicked returns.
	/// </summary>
	private byte[] fileData;
	private bool takingQRCodePhoto = false;

	private AndroidJavaClass cameraClass;
	private AndroidJavaClass galleryClass;
	private AndroidJavaClass shareClass;

	private Result result;

	void Awake () {
		Instance = this;

		// Created once here and reused by every later call, so Awake must run before Share,
		// RequestPhoto or PermissionToOpenGallery.
		cameraClass = new AndroidJavaClass (CAMERA_CLASS_NAME);
		galleryClass = new AndroidJavaClass (GALLERY_CLASS_NAME);
		shareClass = new AndroidJavaClass (SHARE_CLASS_NAME);
	}

	void OnEnable () {
		// Subscribing only while enabled means a permission result that arrives while disabled is
		// not handled here.
		NoodlePermissionGranter.PermissionRequestCallback += PermissionToOpenGallery;
	}

	void OnDisable () {
		NoodlePermissionGranter.PermissionRequestCallback -= PermissionToOpenGallery;
	}

	public void Share () {
		int width = Screen.width;
		int height = Screen.height;		
		// RGB24 without mipmaps, sized to the full screen, so the whole current frame is captured.
		Texture2D ss = new Texture2D (width, height, TextureFormat.RGB24, false);
		ss.ReadPixels (new Rect (0, 0, width, height), 0, 0);
		ss.Apply ();
		
		byte[] array = ss.EncodeToJPG (90);
		// The texture is destroyed as soon as it is encoded so it does not stay in memory.
		Destroy (ss);
		
		// A fixed file name, so each share overwrites the previous screenshot.
		string filePath = PlayerPreferences.GetInternalDataPath() + Path.DirectorySeparatorChar + "screenshot.jpg";
		
		System.IO.File.WriteAllBytes(filePath, array);
		
		shareClass.CallStatic (SHARE_METHOD_NAME, filePath);
	}

	public void RequestPhoto () {
		takingQRCodePhoto = true;
		
		// Passes both callbacks, so the plugin can return either an image path or text that is
		// already decoded.
		cameraClass.CallStatic (CAMERA_METHOD_NAME, gameObject.name, qrCodeImageName, CAMERA_CALLBACK_METHOD_NAME, CAMERA_CALLBACK_ZXING_METHOD_NAME);
	}

	public void ChosePhoto () {
		takingQRCodePhoto = false;

		NoodlePermissionGranter.GrantPermission (NoodlePermissionGranter.NoodleAndroidPermission.GalleryOpening);
	}

	public void OnPhotoPicked (string filePath) {
		// A null or empty path returns with no message.
		if (filePath == null || filePath.Length == 0) {
			return;
		}

		try {		
			fileData = File.ReadAllBytes (filePath);
			
			// The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded
			// image.
			Texture2D photoTexture = new Texture2D (2, 2);
			
			photoTexture.LoadImage (fileData);

			Result result = QRCodeUtilities.DecodeQRCode(photoTexture);
			Destroy (photoTexture);
			
			if (result == null) {
				if (takingQRCodePhoto) {
					MainUIManager.Instance.ShowPhotoScanFailedMessage();
				} else {
					MainUIManager.Instance.ShowImageScanFailedMessage();
				}
			} else {
				HandleScannedLevelDescriptionFromQRCode(result.Text);
			}
		} catch (System.UnauthorizedAccessException) {
			MainUIManager.Instance.ShowNoPermissionMessage ();
		}
	}

	public void HandleScannedLevelDescriptionFromQRCode (string qrCodeText) {
		LevelsInfoManager.Instance.HandleScannedLevelDescriptionFromQRCode (qrCodeText);
	}

	public void PermissionToOpenGallery (bool permissionGranted) {
		if (permissionGranted) {
			galleryClass.CallStatic (GALLERY_METHOD_NAME, gameObject.name, GALLERY_CALLBACK_METHOD_NAME);
		} else {
			MainUIManager.Instance.ShowNoPermissionMessage ();
		}
	}
}
