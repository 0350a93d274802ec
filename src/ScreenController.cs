/*
 * Manages screen resolution: it builds a sorted list of selectable sizes for the current screen
 * proportion and applies the gamer's saved width, height and fullscreen flag to the screen. When
 * settings load it hands UpdateResolutions to CameraController, picks a default size if the saved
 * one is unusable, then applies the settings. Changes to the physical screen happen only in
 * standalone builds; in the editor and on mobile only the stored settings change. Static members
 * read the instance set in Awake.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ScreenController : MonoBehaviour
{
	private static ScreenController instance = null;

	private void Awake ()
	{
		instance = this;
		DontDestroyOnLoad(this);
		
		GlobalSettingsController.OnSettingsLoaded += OnSettingsLoaded;
	}

	
	private void OnSettingsLoaded() {
		CameraController.UpdateCameraProportion (UpdateResolutions);
		
		// after GlobalSettingsController load settings set default resolution if need
		SetDefaultResolutionIfNeed();
		ApplyCurrentSettings();
	}
	
	public static void ApplyCurrentSettings() {
		if (! Application.isEditor && ! Application.isMobilePlatform) {
			int width = GamerController.gamer.GamerSettings.ScreenWidth;
			int height = GamerController.gamer.GamerSettings.ScreenHeight;
			bool fullscreen = GamerController.gamer.GamerSettings.IsFullscreen;
			
			// Calls Screen.SetResolution only when something differs, avoiding a needless mode
			// switch.
			if ( Screen.width != width ||  Screen.height != height ||  Screen.fullScreen != fullscreen ) {
				Screen.SetResolution(width, height, fullscreen);			
			}			
		}
	}

	public static void SetFullscreen (bool value)
	{
		// Returns early when unchanged, so the editor log appears only on a real toggle.
		if (GamerController.gamer.GamerSettings.IsFullscreen == value) return;
		GamerController.gamer.GamerSettings.IsFullscreen = value;
		
		if (! Application.isEditor && ! Application.isMobilePlatform) {
			Screen.fullScreen = value;
		}

		if (Application.isEditor) {
			Debug.LogWarning(value ? "Fullscreen now ON" : "Fullscreen now OFF");
		}
	}
	
	public static void SetResolution (ScreenSize screenSize)
	{
		if (screenSize == null) return;
		
		SetResolution (screenSize.width, screenSize.height);
	}

	public static void SetResolution (int width, int height)
	{
		// Saves first, then applies, so ApplyCurrentSettings reads the new values.
		GamerController.gamer.GamerSettings.SetResolution(width, height);
		ApplyCurrentSettings();
		
		Debug.Log(string.Format("ScreenController.SetResolution: width={0}, height={1}, fullscreen={2}", 
		                        width, height, GamerController.gamer.GamerSettings.IsFullscreen));
	}
	
	private List <ScreenSize> resolutions = new List<ScreenSize> ();

	private void UpdateResolutions ()
	{
		//generate resolutions
		List <ScreenSize> newResolutions = new List<ScreenSize> ();
		
		switch (CameraController.ScreenProportion) {
		// 16:10 shares the 16:9 list; any proportion not listed here leaves the list empty.
		case EScreenPropotion._16x10:
		case EScreenPropotion._16x9:
			newResolutions.Add(new ScreenSize( 848,  480));
			newResolutions.Add(new ScreenSize( 960,  540));
			newResolutions.Add(new ScreenSize(1280,  720));
			newResolutions.Add(new ScreenSize(1600,  900));
			newResolutions.Add(new ScreenSize(1920, 1080));
			break;
				
		case EScreenPropotion._4x3:
			newResolutions.Add(new ScreenSize(640,  480));
			newResolutions.Add(new ScreenSize(800,  600));
			newResolutions.Add(new ScreenSize(1024, 768));
			newResolutions.Add(new ScreenSize(1152, 864));
			newResolutions.Add(new ScreenSize(1400, 1050));
			break;
				
		case EScreenPropotion._3x2:
			newResolutions.Add(new ScreenSize( 1536, 1024));
			break;				
		}
		
		// sort by increase of width & height
		newResolutions.Sort( (x, y) => {
			// Orders by width, then height, e.g. 848x480 before 960x540 before 1280x720.
			int r = x.width - y.width;
			if ( r != 0 ) return r;
			return x.height - y.height;
		} );
		
		//save data
		resolutions.Clear ();
		resolutions.AddRange (newResolutions);
	}
	
	private void SetDefaultResolutionIfNeed() {
		if (! Application.isEditor && ! Application.isMobilePlatform) {
			if ( GamerController.gamer.GamerSettings == null ) return;
			// A valid saved resolution or one present in the list is kept unchanged.
			if ( GamerController.gamer.GamerSettings.IsScreenResolutionValid ) return;
			if ( IsResolutionExist(GamerController.gamer.GamerSettings.ScreenWidth, GamerController.gamer.GamerSettings.ScreenHeight) ) return;

			ScreenSize defaultScreenSize = GetDefaultScreenSize();
			if ( defaultScreenSize != null )
			{
				GamerController.gamer.GamerSettings.SetResolution(defaultScreenSize.width, defaultScreenSize.height);
				
				Debug.Log(string.Format("ScreenController.SetDefaultResolution: screen={0}", defaultScreenSize));
			}
		}
	}
	
	private bool IsResolutionExist(int width, int height) {
		return resolutions.Exists(x => (x.width == width) && (x.height == height));
	}
	
	private ScreenSize GetDefaultScreenSize()
	{
		// The list is sorted ascending, so this picks the largest size, e.g. 1920x1080 for 16:9 or
		// 1400x1050 for 4:3.
		return resolutions.Last ();
	}

	public static List <ScreenSize> Resolutions { get { return instance.resolutions; }}

	public static ScreenSize GetScreenSizeByIndex(int idx)
	{
		// An index past the end yields null instead of throwing.
		if (Resolutions.Count > idx && Resolutions[idx] != null)
		{
			return Resolutions[idx];
		}
		return null;
	}

	public static int GetCurrentScreenSizeIndex()
	{
		for (int i = 0; i < Resolutions.Count; i++)
		{
			ScreenSize resolution = Resolutions[i];
			if (resolution != null)
			{
				if (GamerController.gamer.GamerSettings.ScreenWidth == resolution.width &&
				    GamerController.gamer.GamerSettings.ScreenHeight == resolution.height)
				{
					return i;
				}
			}
		}
		// When nothing matches, 0 is returned, which looks the same as a match at the first entry.
		return 0;
	}
} 


/// <summary>
/// Width and height are fixed at construction; ToString gives e.g. "1280x720".
/// </summary>
public class ScreenSize
{
	public ScreenSize(int width, int height)
	{
		this.width = width;
		this.height = height;
	}

	public int width { get; private set; }

	public int height { get; private set; }

	public override string ToString()
	{
		return width + "x" + height;
	}
}
