using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Game Options Class.
/// Changes game-option-settings by device (editor, iPhone, iPhone with device info,
/// iPhone with device info and resolution based font options as well as iPad) or
/// resolution only based font options.
/// </summary>
public class Quality : MonoBehaviour {
	
	/// <summary>
	/// Editor related settings
	/// </summary>
	public PlatformSettings editorSettings;
	
	/// <summary>
	/// Android settings
	/// </summary>
	public PlatformSettings androidSettings;
	
	/// <summary>
	/// Web settings
	/// </summary>
	public PlatformSettings webSettings;
	
	/// <summary>
	/// Device Specific Settings. No entry = Generic iPhone.
	/// If resolutionBasedFont is set to TRUE while using this, it will have no effect
	/// </summary>
	public List<IphoneQuality> iphoneSettings = new List<IphoneQuality>();
	
	/// <summary>
	/// Resolution based font scale mode
	/// </summary>
	public FontScaleMode resFontScaleMode;
	
	/// <summary>
	/// Font scale settings.DO NOT TOUCH THOSE COLLECTIONS! Do only apply values
	/// </summary>
	public List<FontScaleSetting> fontScaleSettings = new List<FontScaleSetting>();
	
	/// <summary>
	/// Enable this only in case you want to override editorSettings with device settings for
	/// debugging purpose etc. Do not forget to disable when debugging is finished!
	/// </summary>
	public bool useEditorOverride = true;
			
	
	/// <summary>
	/// Resolution based font size
	/// </summary>
	public enum FontScaleMode {
		Height, Width
	};
	
	/// <summary>
	/// List of available font sizes.
	/// </summary>
	public enum FontSize {
		Normal, Big
	};
	
	/// <summary>
	/// Gets the quality.
	/// </summary>
	/// <value>
	/// The quality.
	/// </value>
	public QualityPreset quality {
		get {
			return settings.quality;
		}
	}
	
	/// <summary>
	/// Gets the fontsize.
	/// </summary>
	/// <value>
	/// The fontsize.
	/// </value>
	public FontSize fontsize {
		get {
			return settings.fontsize;
		}
	}

	/// <summary>
	/// A generic iphone, a certain iPhone generation or Editor settings
	/// According to current platform
	/// </summary>
	PlatformSettings _settings;
	
	/// <summary>
	/// Backing to <c>settings</c>.
	/// </summary>
	PlatformSettings settings {
		get {
			return _settings;
		}
		
		set {
			_settings = value;
		}
	}
	
	/// <summary>
	/// Iphones/ipods/ipads. Device generation, use UnityEngine.iPhoneGeneration as reference.
	/// </summary>
	public enum iPhoneGen {
		iPhone, //Once iPhone1
		iPhone3G,
		iPhone3GS,
		iPodTouch1Gen,
		iPodTouch2Gen,
		iPodTouch3Gen,
		iPad1Gen,
		iPhone4,
		iPodTouch4Gen,
		iPad2Gen,
		Higher
	}
	
	/// <summary>
	/// Default settings.
	/// </summary>
	[Serializable]
	public class PlatformSettings {
		public QualityPreset quality = QualityPreset.Medium;
		public FontSize fontsize = FontSize.Normal;
		public bool resolutionBasedFont = false;
	
		/// <summary>
		/// Initializes a new instance of the <see cref="Quality+PlatformSettings"/> class.
		/// </summary>
		public PlatformSettings() {
			
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Quality+PlatformSettings"/> class.
		/// </summary>
		/// <param name='quality'>
		/// Quality setting.
		/// </param>
		/// <param name='fontsize'>
		/// Font size setting.
		/// </param>
		/// <param name='resolutionBasedFont'>
		/// Whether to use resolution based font size setting or not.
		/// </param>
		public PlatformSettings (QualityPreset quality, FontSize fontsize, bool resolutionBasedFont) {
			this.quality = quality;
			this.fontsize = fontsize;
			this.resolutionBasedFont = resolutionBasedFont;
		}
	}
	
	/// <summary>
	/// Special settings for a certain iPhone generation
	/// </summary>
	[Serializable]
	public class IphoneQuality{
		public iPhoneGen generation;
		public PlatformSettings settings;
	
		/// <summary>
		/// Initializes a new instance of the <see cref="Quality+IphoneQuality"/> class.
		/// </summary>
		/// <param name='generation'>
		/// iPhone generation.
		/// </param>
		public IphoneQuality (iPhoneGen generation) {
			this.generation = generation;
			settings = new PlatformSettings();
		}
	}
	
	/// <summary>
	/// Font scale settings.
	/// </summary>
	[Serializable]
	public class FontScaleSetting {
		public FontSize fontSize;
		public int threshold;
	
		/// <summary>
		/// Initializes a new instance of the <see cref="Quality+FontScaleSetting"/> class.
		/// </summary>
		/// <param name='fontSize'>
		/// Font size.
		/// </param>
		public FontScaleSetting (FontSize fontSize) {
			this.fontSize = fontSize;
			// The default threshold scales with the enum value: Normal gives 0 and Big gives 100.
			this.threshold = ((int)fontSize) * 100;
		}
	
		/// <summary>
		/// Initializes a new instance of the <see cref="Quality+FontScaleSetting"/> class.
		/// </summary>
		/// <param name='fontSize'>
		/// Font size.
		/// </param>
		/// <param name='threshold'>
		/// Resolution threshold from where on the applied font size will be used for.
		/// </param>
		public FontScaleSetting (FontSize fontSize, int threshold) {
			this.fontSize = fontSize;
			this.threshold = threshold;
		}	
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake () {
		// The platform settings are returned as a shared reference, so the font size written below
		// changes androidSettings itself.
		settings = GetPlatformSettings();
		
		//apply resolution based configuration font size if activated
		if(settings.resolutionBasedFont) {
			settings.fontsize = ResolutionBasedFontSize();
		}
	}
	
	/// <summary>
	/// Gets the fitting game options based on the current platform.
	/// </summary>
	/// <returns>
	/// Platform settings.
	/// </returns>
	PlatformSettings GetPlatformSettings () {
		// Always returns androidSettings whatever the platform; the editor, web and iPhone
		// settings and useEditorOverride are not read.
		return androidSettings;
	}
	
	FontSize ResolutionBasedFontSize () {
		float value = 0;
		//get needed value
		switch(resFontScaleMode) {
		case FontScaleMode.Height:
			value = Screen.height;
			break;
		case FontScaleMode.Width:
			value = Screen.width;
			break;
		}
		
		//decide what font to use
		for (int i = fontScaleSettings.Count-1; i >= 0 ; i--) {
			FontScaleSetting setting = fontScaleSettings[i];
			//apply the font from the setting if its resolution threshold is lower than or equal the current resolution
			//also since list is ordered by threshold from beginning on do not iterate further than here
			if(value >= setting.threshold) {
				return setting.fontSize;
			}
		}
		
		//by default use normal font size
		return FontSize.Normal;
	}
}
