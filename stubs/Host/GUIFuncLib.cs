// Stand-in for the host program's library: its shared helpers (texts, skin, logging, preferences,
// profiles). Plain: one language (a text is its own key), no skinning, a log line per entry.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace CyreZo
{
	public enum LogInfoLevel
	{
		InfoMessage,
		InformOnly,
		LogHigh,
		Error,
		ERROR,
	}

	/// <summary>
	/// The host's logger: each entry is one line on Writer (standard error unless the host sets another).
	/// </summary>
	public class BugsHandler
	{
		public static readonly BugsHandler Instance = new BugsHandler();
		public TextWriter Writer = Console.Error;

		public void Log(LogInfoLevel level, string message, string source)
		{
			lock (this)
				Writer.WriteLine("[" + level + "] " + source + ": " + message);
		}

		public void Log(Exception exp, string source)
		{
			Log(LogInfoLevel.ERROR, exp.ToString(), source);
		}

		public void Log(Exception exp, bool showMessage)
		{
			Log(LogInfoLevel.ERROR, exp.ToString(), "");
		}
	}

	public static class ApplicationHelper
	{
		public const string StringQuote = "'";
	}

	/// <summary>
	/// Text keys of the host's language files, volume units and the network kinds of its databases.
	/// </summary>
	public static class Common
	{
		public const string LocationDataBase = "Location Database";
		public const string SelectLocation = "Select Location";
		public const string SelectCountry = "Select Country";
		public const string SelectState = "Select State";
		public const string SelectCity = "Select City";
		public const string Search = "Search";
		public const string SearchResults = "Search Results";
		public const string Ok = "OK";
		public const string Cancel = "Cancel";
		public const string Next = "Next";
		public const string Back = "Back";
		public const string Finish = "Finish";
		public const string FormTitle_LANConnectionWizard = "LAN Connection Wizard";
		public const string FormTitle_UseDialUp = "Use Dial-up";
		public const string Label_ChooseFromYourDialBookmarks = "Choose from your dial-up bookmarks";
		public const string Label_EnterYourLocation = "Enter your location";
		public const string Label_EnterYourLocationToIdentifyDialup = "Enter your location to identify a dial-up number";
		public const string Label_ExampleHilton = "e.g. Hilton";
		public const string Label_IfYourLocationNotListed = "If your location is not listed, go back and search again.";
		public const string Label_IfYourLocationNotListedIPass = "If your location is not listed, choose a location of your provider.";
		public const string Label_InOrderToCompleteLANConnection = "In order to complete the LAN connection, tell us where you are.";
		public const string Label_LocationNotListed = "Location not listed?";
		public const string Label_OR = "OR";
		public const string Label_TellYourLocation = "Tell us your location";
		public const string Label_YourLANbookmarks = "Your bookmarks";
		public const string KB = "KB";
		public const string Packets = "Packets";

		public enum NetworkTypes : int
		{
			Dialup = 0,
			HotspotWifi = 1,
			Broadband = 2,
			Mobile = 3,
			Hotspot = 4,
			Car = 5,
		}
	}

	/// <summary>
	/// The host's shared state and helpers for plug-in forms.
	/// </summary>
	public static class GUIFuncLib
	{
		public static readonly LanguageHandler.Language ActiveLang = new LanguageHandler.Language();
		public static readonly global::GUIFuncLib.Skin ActiveSkin = new global::GUIFuncLib.Skin();
		public static readonly global::DataHandler.DataManager DataHandler = new global::DataHandler.DataManager();

		public static BugsHandler ActiveBugsHandler
		{
			get { return BugsHandler.Instance; }
		}

		public static void initCombo(FlexComboBox combo)
		{
			combo.Font = ActiveSkin.FONTS_DATA;
		}

		public static void initImgButton2(ImgButton button)
		{
			button.Font = ActiveSkin.FONTS_DATA;
		}

		public static void initToolbarImgButton(ImgButton button)
		{
			button.Font = ActiveSkin.FONTS_DATA;
		}

		/// <summary>
		/// The host draws its dialog images here; the stand-in has none.
		/// </summary>
		public static void initDialogImages(RoundForm form, bool withHeader, string caption, int x, int y)
		{
		}

		/// <summary>
		/// Finds the item whose text is the given text; with select, makes it the chosen item.
		/// Returns its index, or -1.
		/// </summary>
		public static int FindByTextInFlexCombo(FlexComboBox combo, string text, bool select)
		{
			for (int i = 0; i < combo.Items.Count; i++)
			{
				if (((FlexListItem)combo.Items[i]).ItemText == text)
				{
					if (select)
						combo.SelectedIndex = i;
					return i;
				}
			}
			return -1;
		}
	}
}

namespace GUIFuncLib
{
	public static class ActiveBugsHandler
	{
		public static void Log(CyreZo.LogInfoLevel level, string message, string source)
		{
			CyreZo.BugsHandler.Instance.Log(level, message, source);
		}

		public static void Log(Exception exp, string source)
		{
			CyreZo.BugsHandler.Instance.Log(exp, source);
		}
	}

	public class Skin
	{
		public Font FONTS_DATA = new Font(FontFamily.GenericSansSerif, 8.25F);
		public Font FONTS_DATA_BOLD = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Bold);
		public Font FONTS_HEADER_BOLD = new Font(FontFamily.GenericSansSerif, 9F, FontStyle.Bold);
		public Color COLORS_FORE_CAPTION_TEXT = Color.Navy;
	}
}

namespace LanguageHandler
{
	public class Language
	{
		/// <summary>
		/// The stand-in has one language, in which each key is its own text.
		/// </summary>
		public string getString(string key)
		{
			return key;
		}
	}
}

namespace DataHandler
{
	public class DataManager
	{
		public AppDataHandler.Preferences ZMPreferences = new AppDataHandler.Preferences();
		public ProfilesManager ProfilesMgr = new ProfilesManager();
	}

	/// <summary>
	/// Profiles are XML files under ProfilesRootPath (UserDefined and PreDefined, then DIALUP or LAN).
	/// </summary>
	public class ProfilesManager
	{
		public string ProfilesRootPath = Path.Combine(Application.StartupPath, "Profiles");

		public object LoadProfile(string path, Type profileType)
		{
			using (StreamReader reader = new StreamReader(path))
				return new XmlSerializer(profileType).Deserialize(reader);
		}
	}
}

namespace AppDataHandler
{
	public class Preferences
	{
		public MelsatiaGUILib.Properties.Settings MelsatiaPreferences = new MelsatiaGUILib.Properties.Settings();
	}
}

namespace MelsatiaGUILib.Properties
{
	public class Settings
	{
		public bool AlwaysOnTop;
	}
}

// The plug-in imports these namespaces of the host's libraries but uses none of their types:
// one empty type each keeps the namespace present.
namespace BugsHandler { public static class NamespaceMarker { } }
namespace CommonInterfaces { public static class NamespaceMarker { } }
namespace Crownwood.DotNetMagic.Docking { public static class NamespaceMarker { } }
namespace Crownwood.DotNetMagic.Common { public static class NamespaceMarker { } }
namespace Crownwood.DotNetMagic.Controls { public static class NamespaceMarker { } }
namespace Crownwood.DotNetMagic.Forms { public static class NamespaceMarker { } }
