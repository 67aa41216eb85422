/*
 * Turns location-database rows into Network objects for the search windows.
 * ParseData2DialUpNetwork maps a DataTable straight into dial-up networks. parseLocaterNetwork
 * sends each row of a view's underlying table through fetchRow, which copies columns one at a
 * time, builds a dialable number with DatabaseHelper and ConvertCodeToPhone, and sets the network
 * type. Both give one array slot per row, and problem rows do not stop the batch: a failed row
 * leaves null in the first path and a placeholder network in the second.
 */
using GUIFuncLib;

namespace CyreZo.Locator
{
	using System;
	using System.Data;
    using System.Text.RegularExpressions;
    using System.Text;
	using AppDataHandler;

	#region Parser class
	public class NetworkParser
	{
		#region member variables
		
		/// <summary>
		/// Taken from the DatabaseHelper singleton in the constructor; fetchRow uses it to look up
		/// override dialing codes.
		/// </summary>
		private DatabaseHelper dh;
		#endregion

		#region constructor
		/// <summary>
		/// constructor
		/// </summary>
		public NetworkParser()
		{
			dh = DatabaseHelper.Instance;
		}
		#endregion

		/// <summary>
		/// Sizes the result to the row count and fills each slot in its own try, so a row that
		/// throws leaves null in its slot and the loop carries on; callers must skip null entries.
		/// A null table returns null. Each (string) cast throws unless the value is a string, and
		/// that includes the unguarded strAreaCode and strPhone reads used in the name.
		/// </summary>
		internal Network[] ParseData2DialUpNetwork(DataTable dtProfiles)
		{
			DataRow drDetails = null;
			Network[] retDetails = null;

            try
            {
                if (dtProfiles != null)
                {
                    retDetails = new Network[dtProfiles.Rows.Count];

                    for (int i = 0; i < dtProfiles.Rows.Count; i++)
                    {
                        try
                        {
                            drDetails = dtProfiles.Rows[i];

                            retDetails[i] = new DialupNetwork();
                            retDetails[i].TypeOfNetwork = NetworkType.Dialup;
                            retDetails[i].VolumeUnit = Common.KB;
                            retDetails[i].State = NetworkStateType.NotInNetwork;
                            // The name is "0 ", the area code, a space and the phone, so area 212
                            // with phone 5551234 gives "0 212 5551234"; Domain is always blank.
                            retDetails[i].Extension = new NetworkExtension1();

                            ((NetworkExtension1)retDetails[i].Extension).NetworkName = "0 " + (string)drDetails["strAreaCode"] + " " + (string)drDetails["strPhone"];
                            ((NetworkExtension1)retDetails[i].Extension).Domain = "";
                            ((NetworkExtension1)retDetails[i].Extension).UserName = (drDetails["strUserName"]) != System.DBNull.Value ? (string)drDetails["strUserName"] : "";
                            ((NetworkExtension1)retDetails[i].Extension).PassWord = (drDetails["strPassword"]) != System.DBNull.Value ? (string)drDetails["strPassword"] : "";
                            ((NetworkExtension1)retDetails[i].Extension).ServiceProvider = (drDetails["strProvider"]) != System.DBNull.Value ? (string)drDetails["strProvider"] : "";
                            ((NetworkExtension1)retDetails[i].Extension).Prefix = (drDetails["strPrefix"]) != System.DBNull.Value ? (string)drDetails["strPrefix"] : "";
                            ((NetworkExtension1)retDetails[i].Extension).Suffix = (drDetails["strSuffix"]) != System.DBNull.Value ? (string)drDetails["strSuffix"] : "";
                            ((NetworkExtension1)retDetails[i].Extension).AreaCode = (drDetails["strAreaCode"]) != System.DBNull.Value ? (string)drDetails["strAreaCode"] : "";
                            ((NetworkExtension1)retDetails[i].Extension).CountryCode = (drDetails["intTapiCode"]) != System.DBNull.Value ? (string)drDetails["intTapiCode"] : "";
                        }
                        catch (Exception exp)
                        {
                            GUIFuncLib.ActiveBugsHandler.Log(exp, false);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                GUIFuncLib.ActiveBugsHandler.Log(exp, false);
            }
			return retDetails;
		}
		
        /// <summary>
        /// Walks dvData.Table rather than the view, so the view's filter and sort are ignored and
        /// every table row is converted in table order. Each row goes through fetchRow as dial-up.
        /// A null view returns null.
        /// </summary>
        public Network[] parseLocaterNetwork(DataView dvData)
        {
            Network[] currNetwork = null;
            try
            {
                if (dvData != null)
                {
                    currNetwork = new Network[dvData.Table.Rows.Count];

                    for (int i = 0; i < dvData.Table.Rows.Count; ++i)
                    {
                        DataRow drDetails = dvData.Table.Rows[i];
                        currNetwork[i] = fetchRow(drDetails, NetworkType.Dialup);
                    }
                }
            }
            catch (Exception exp)
            {
                GUIFuncLib.ActiveBugsHandler.Log(exp, "CyreZo");
            }
            return currNetwork;
        }

        /// <summary>
        /// Builds one network from a row. The dial-up family of types gets a DialupNetwork and
        /// every other type a plain Network. Each column is copied in its own try with an empty
        /// catch, so a missing column leaves that property unset without affecting the rest.
        /// </summary>
        private Network fetchRow(DataRow drDetails, NetworkType netType)
        {
            
            Network currNetwork;
            string areaCode = "";
            string strPrefix = "";
            string phone = "";
            string NetType = "";
            try
            {
                switch(netType)
                {
                    case NetworkType.Dialup:
                    case NetworkType.AreaCode:
                    case NetworkType.City:
                    case NetworkType.Country:
                        currNetwork = new DialupNetwork();
                        break;
                    default:
                        currNetwork = new Network();
                        break;
                } 

                // The extension is created before any column is read, so every later cast to
                // NetworkExtension1 has an object to write to.
                currNetwork.Extension = new NetworkExtension1();
                
                try
                {
                    ((NetworkExtension1)currNetwork.Extension).Parm1 = drDetails["strLocationName"].ToString();
                }
                catch{}
                
                try
                {
                    ((NetworkExtension1)currNetwork.Extension).Parm2 = drDetails["strlocationtype"].ToString();
                }
                catch{}

                try
                {
                    ((NetworkExtension1)currNetwork.Extension).Parm3 = drDetails["strStreetName"].ToString();
                }
                catch{}

                try
                {
                    ((NetworkExtension1)currNetwork.Extension).ServiceProvider = drDetails["strProvider"].ToString();
                }
                catch{}
                try
                {
                    ((NetworkExtension1)currNetwork.Extension).CountryCode = drDetails["strCountry"].ToString();
                }
                catch{}
                try
                {
                    ((NetworkExtension1)currNetwork.Extension).AreaCode = drDetails["strAreaCode"].ToString();
                }
                catch{}

                try
                {
                    strPrefix = "IPASS.MDB";
                    phone = "";
                    if (strPrefix.Trim().ToUpper() == "IPASS.MDB")
                    {
                        // Rows whose intNetworktype is "1" or "2" get no phone here, so their
                        // phone stays empty.
                        if ((drDetails["intNetworktype"].ToString() != "2") && (drDetails["intNetworktype"].ToString() != "1")) // Not Wi-fi
                        {
                            string curCountry = drDetails["strCountry"].ToString();
                            areaCode = drDetails["strAreaCode"].ToString();
                            // For TOLLFREE and ALL_CITIES media with an area code, US rows first
                            // ask DatabaseHelper for an override code. If none comes back, the
                            // row's own SDR pattern is expanded instead. Without an area code, the
                            // raw strPhone is used.
                            if ((drDetails["media"].ToString() == "TOLLFREE") || (drDetails["media"].ToString() == "ALL_CITIES"))
                            {
                                if (drDetails["strAreaCode"].ToString() != "")
                                {
                                    string TollFreeCode = "";
                                    if (curCountry == "US")
                                        TollFreeCode = dh.ConvertOverRideDialingRule(strPrefix, curCountry, areaCode);
                    
                                    if (TollFreeCode != "")
                                        phone = ConvertCodeToPhone(TollFreeCode, drDetails["intTapiCode"].ToString(), drDetails["strAreaCode"].ToString(), drDetails["strPhone"].ToString()).Trim();
                                    else
                                        phone = ConvertCodeToPhone(drDetails["SDR"].ToString(), drDetails["intTapiCode"].ToString(), drDetails["strAreaCode"].ToString(), drDetails["strPhone"].ToString()).Trim();
                                }
                                else
                                    phone = drDetails["strPhone"].ToString();
                            }
                            else
                            {
                                // For other media, only US rows with a non-empty override get a
                                // formatted number; every other row keeps the raw strPhone.
                                if (curCountry == "US")
                                {
                                    string TollFreeCode = dh.ConvertOverRideDialingRule(strPrefix, curCountry, areaCode);
                                    if (TollFreeCode != "")
                                        phone = ConvertCodeToPhone(TollFreeCode, drDetails["intTapiCode"].ToString(), drDetails["strAreaCode"].ToString(), drDetails["strPhone"].ToString()).Trim();
                                    else
                                        phone = drDetails["strPhone"].ToString();
                                }
                                else
                                    phone = drDetails["strPhone"].ToString();
                            }
                        }
                    }
                    else // for all other databases
                    {
                        phone = drDetails["strPhone"].ToString();
                    }
                }
                catch
                {
                }

                // The dial-up family is always recorded as Dialup, whatever netType was passed.
                // Other types come from intNetworktype, and a failed read falls back to "0". The
                // finally block parses the text even after that fallback, and non-numeric text
                // makes int.Parse throw into the outer catch, which replaces the whole result.
                try
                {
                    try
                    {
                        switch (netType)
                        {
                            case NetworkType.Dialup:
                            case NetworkType.AreaCode:
                            case NetworkType.City:
                            case NetworkType.Country:
                                NetType = ((int)NetworkType.Dialup).ToString();
                                break;
                            default:
                                NetType = drDetails["intNetworktype"].ToString();
                                break;
                        }
                    }
                    catch
                    {
                        NetType = "0";
                    }
                }
                finally
                {
                    currNetwork.TypeOfNetwork = (NetworkType)int.Parse(NetType);
                }

                try
                {
                    // A Wi-Fi network is named by its SSID column; every other type takes the
                    // phone built above, which may be empty.
                    if (currNetwork.TypeOfNetwork == NetworkType.WiFi)
                        ((NetworkExtension1)currNetwork.Extension).NetworkName = drDetails["strSsid"].ToString();
                    else
                        ((NetworkExtension1)currNetwork.Extension).NetworkName = phone;

                }               
                catch
                {
                }

                try
                {
                    ((NetworkExtension1)currNetwork.Extension).Prefix = drDetails["strPrefix"].ToString();
                }
                catch
                {
                }
                try
                {
                    ((NetworkExtension1)currNetwork.Extension).Suffix = drDetails["strSuffix"].ToString();
                }
                catch
                {
                }
                try
                {
                    ((NetworkExtension1)currNetwork.Extension).UserName = drDetails["strUsername"].ToString();
                }
                catch
                {
                }
                try
                {
                    ((NetworkExtension1)currNetwork.Extension).PassWord = drDetails["strPassword"].ToString();
                }
                catch
                {
                }
            }
            catch
            {
                // Anything that escapes the guarded steps discards the partly filled network and
                // returns an empty one of type None, so this method never returns null.
                currNetwork = new Network();
                currNetwork.TypeOfNetwork = NetworkType.None;
            }

            return currNetwork;
        }

        /// <summary>
        /// Expands a dialing pattern one character at a time; Regex.Split with an empty pattern
        /// yields each character plus empty strings at the ends, which the check below skips. E, F
        /// and G insert the country code, area code and phone, and the listed punctuation and space
        /// are copied as they are. Tracing "9FG" with area 212 and phone 5551234 gives "9 ", then
        /// "9 212 ", then "9 212 5551234"; "91G" gives "9 15551234".
        /// </summary>
        private string ConvertCodeToPhone(string code, string countryCode, string areaCode, string phone)
        {
            string[] parms = Regex.Split(code, "");
            StringBuilder s = new StringBuilder();

            for (int i = 0; i < parms.Length; i++)
            {
                if (parms[i] != "")
                {
                    switch (parms[i])
                    {
                        case "E":
                            s.Append(countryCode).Append(" ");
                            break;
                        case "F":
                            s.Append(areaCode).Append(" ");
                            break;
                        case "G":
                            s.Append(phone);
                            break;
                        case "?":
                        case "$":
                        case "@":
                        case "!":
                        case ",":
                        case " ":
                            s.Append(parms[i]);
                            break;
                        default:
                            // This tests the whole builder, so only the very first character
                            // written gets a space; a leading punctuation mark suppresses it, and
                            // ",9" stays ",9".
                            if (s.ToString().Length == 0)
                                s.Append(parms[i]).Append(" ");
                            else
                                s.Append(parms[i]);
                            break;
                    }

                }
            }
            return s.ToString();
        }
	}
	#endregion
}
