// Stand-in for the host program's library: its network and profile types, as far as the plug-in uses them.
using System;

namespace CyreZo
{
	/// <summary>
	/// The host's kinds of network. Values agree with Common.NetworkTypes and with intNetworkType in a
	/// location database.
	/// </summary>
	public enum NetworkType : int
	{
		Dialup = 0,
		WirelessLAN = 1,
		WiFi = 1,
		LAN = 2,
		Broadband = 2,
		Cellular = 3,
		Hotspot = 4,
		Terrestrial = 5,
		None = 6,
		Unknown = 7,
		Invalid = 8,
		AreaCode = 9,
		City = 10,
		Country = 11,
		Phone_FAX_ToFreeCallModem = 12,
		Phone_FAX_ToFreeCallModem_Blocking = 13,
		Phone_FAX_ToFreeCallModem_NonBlocking = 14,
		Phone_FAX_ToFreeCallModem_Promotional = 15,
	}

	public enum NetworkStateType
	{
		NotInNetwork,
		INITIALIZING,
		ACTIVATION,
	}

	public class NetworkExtension
	{
	}

	public class NetworkExtension1 : NetworkExtension
	{
		public string NetworkName = "";
		public string Domain = "";
		public string UserName = "";
		public string PassWord = "";
		public string ServiceProvider = "";
		public string Prefix = "";
		public string Suffix = "";
		public string AreaCode = "";
		public string CountryCode = "";
		public string Parm1 = "";
		public string Parm2 = "";
		public string Parm3 = "";
	}

	public class Network
	{
		public NetworkType TypeOfNetwork;
		public string VolumeUnit = "";
		public NetworkStateType State;
		public NetworkExtension Extension;
	}

	public class DialupNetwork : Network
	{
	}

	public class LANNetwork : Network
	{
	}

	public enum UserAction
	{
		Edit,
	}

	public class ProfileExtension1
	{
		public bool IsBookmarkProfile;
	}

	public class UserCredentials
	{
		public string Domain = "";
		public string UserName = "";
		public string Password = "";
	}

	public class DialupInformation
	{
		public string Phone = "";
	}

	/// <summary>
	/// A connection profile as the profiles manager reads it from its XML file.
	/// </summary>
	public class Profile
	{
		public string Name = "";
		public ProfileExtension1 Extension = new ProfileExtension1();
		public UserCredentials UserCredentials = new UserCredentials();
	}

	public class DialupProfile : Profile
	{
		public string CountryCode = "";
		public string AreaCode = "";
		public DialupInformation DialupInformation = new DialupInformation();
	}

	public class LANProfile : Profile
	{
	}
}
