-- Sample rows of the example's location database (laid with src/LocationDB.sql as "CTW Test DB.mdb").
INSERT INTO z_Country VALUES (1,'United States','US','1','EFG'), (2,'Germany','DE','49','0FG'), (3,'United Kingdom','UK','44','0FG'), (4,'Sweden','SE','46','0FG');
INSERT INTO z_State VALUES (1,'New York',1), (2,'California',1);
INSERT INTO z_City VALUES (1,'New York City','US',1,1), (2,'Los Angeles','US',2,1), (3,'Berlin','DE',NULL,2), (4,'Munich','DE',NULL,2), (5,'London','UK',NULL,3), (6,'Stockholm','SE',NULL,4);
INSERT INTO z_LocationType VALUES (1,'Hotel'), (2,'Airport'), (3,'Cafe');
INSERT INTO z_Location (pop,strLocationName,intNetworkType,intLocationCountryId,intLocationStateId,intLocationCityId,intLocationType,bitAllCities,strAreaCode,strPhone,strProvider,media,strSSID,strStreetName,strAddress,strUserName,strPassword) VALUES
 (1,'Manhattan',0,1,1,1,NULL,0,'212','5550100','DialCo','MODEM',NULL,'','','dialco','pw'),
 (2,'US Toll-free',0,1,1,1,NULL,1,'800','5550199','DialCo','TOLLFREE',NULL,'','','dialco','pw'),
 (3,'Los Angeles',0,1,2,2,NULL,0,'213','5550142','AirNet','MODEM',NULL,'','','airnet','pw'),
 (4,'Hilton Midtown',1,1,1,1,1,0,'','','AirNet','','AIRNET-NY','Sixth Avenue','1335 Sixth Avenue','airnet','pw'),
 (5,'LAX Terminal 4',1,1,2,2,2,0,'','','AirNet','','AIRNET-LAX','World Way','1 World Way','airnet','pw'),
 (6,'Berlin',0,2,NULL,3,NULL,0,'30','1234567','DialCo','ALL_CITIES',NULL,'','','dialco','pw'),
 (7,'Munich',0,2,NULL,4,NULL,0,'89','7654321','AirNet','MODEM',NULL,'','','airnet','pw'),
 (8,'Cafe Einstein',1,2,NULL,3,3,0,'','','DialCo','','DIALCO-CAFE','Unter den Linden','Unter den Linden 42','dialco','pw'),
 (9,'Hotel Adlon',2,2,NULL,3,1,0,'','','AirNet','',NULL,'Pariser Platz','Unter den Linden 77','airnet','pw'),
 (10,'Marriott Manhattan',2,1,1,1,1,0,'','','DialCo','',NULL,'Broadway','1535 Broadway','dialco','pw'),
 (11,'London',0,3,NULL,5,NULL,0,'20','7946000','DialCo','MODEM',NULL,'','','dialco','pw'),
 (12,'Sheraton Stockholm',2,4,NULL,6,1,0,'','','AirNet','',NULL,'Tegelbacken','Tegelbacken 6','airnet','pw');
INSERT INTO TAPI_State VALUES ('US','212','9,EFG');
