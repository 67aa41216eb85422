-- Schema of a location database: the tables and columns that DatabaseHelper's SQL, the forms and
-- NetworkParser read and write. Ids, network types and flags are integers; dialing codes and the
-- dialing rule (SDR: E country code, F area code, G phone) are texts.
CREATE TABLE z_Country (
	intCountryId INTEGER PRIMARY KEY,
	strCountryName TEXT,
	strCountry TEXT,
	intTapiCode TEXT,
	SDR TEXT
);

CREATE TABLE z_State (
	intStateId INTEGER PRIMARY KEY,
	strStateName TEXT,
	intStateCountryId INTEGER
);

CREATE TABLE z_City (
	intCityId INTEGER PRIMARY KEY,
	strCityName TEXT,
	strCountryCode TEXT,
	intCityStateId INTEGER,
	intCityCountryId INTEGER
);

CREATE TABLE z_LocationType (
	intLocationTypeId INTEGER PRIMARY KEY,
	strLocationType TEXT
);

CREATE TABLE z_Location (
	pop INTEGER PRIMARY KEY,
	strLocationName TEXT,
	intNetworkType INTEGER,
	intLocationCountryId INTEGER,
	intLocationStateId INTEGER,
	intLocationCityId INTEGER,
	intLocationType INTEGER,
	bitAllCities INTEGER DEFAULT 0,
	strAreaCode TEXT,
	strPhone TEXT,
	strProvider TEXT,
	media TEXT,
	media_acsess_type INTEGER,
	isdn INTEGER,
	strSSID TEXT,
	strStreetName TEXT,
	strAddress TEXT,
	strAdditionalAddress TEXT,
	strZipCode TEXT,
	strUserName TEXT,
	strPassword TEXT,
	strPrefix TEXT,
	strSuffix TEXT
);

CREATE TABLE TAPI_State (
	tapiCountryCode TEXT,
	tapiAreaCode TEXT,
	tapiDialCode TEXT
);

CREATE TABLE tblStandard (
	intLocationId INTEGER,
	strLocationName TEXT,
	intNetworktype INTEGER,
	strStreetName TEXT,
	strAddress TEXT,
	strAdditionalAddress TEXT,
	strCity TEXT,
	strState TEXT,
	strAreaCode TEXT,
	strCountry TEXT,
	strLocationType TEXT,
	SSID TEXT,
	strUserName TEXT,
	strPassword TEXT,
	strPhone TEXT,
	strScript TEXT,
	strPrefix TEXT,
	strSuffix TEXT,
	VPNprofile TEXT,
	strZipCode TEXT,
	strPrice TEXT,
	strCoverage TEXT,
	strProvider TEXT,
	strCountryName TEXT
);
