-- Stand-in for syvonix's setup screens (information and superLogin), which do not run here:
-- the syvonix4 database as they leave it for the sample account of stubs/sample-data.json.
-- The schema is the text of information.schema_data(); the rows are those superLogin writes
-- when the account is set up on 2026-11-30, the day before the first sample readings.

CREATE DATABASE  IF NOT EXISTS `syvonix4`;
USE `syvonix4`;
DROP TABLE IF EXISTS accountdevice;
CREATE TABLE accountdevice (  `DeviceID` int(11) NOT NULL AUTO_INCREMENT,  `assetCode` varchar(45) DEFAULT NULL,  `timeCorrection` enum('+0530','0000') NOT NULL,  `pollTime` int(5) DEFAULT NULL,  `minTimeToStoppage` int(5) DEFAULT NULL,  `minTimeToUnreachable` int(5) DEFAULT NULL,  `status` enum('ACTIVE','INACTIVE','DELETED') DEFAULT NULL, `assetName` varchar(100) DEFAULT NULL, PRIMARY KEY (`DeviceID`)) ENGINE=InnoDB DEFAULT CHARSET=utf8;
DROP TABLE IF EXISTS db_accountasset;
CREATE TABLE db_accountasset (  `assetID` int(11) NOT NULL AUTO_INCREMENT,  `assetName` varchar(100) DEFAULT NULL,  `assetCode` varchar(20) DEFAULT NULL,  `description` text,  `assetType` enum('VEHICLE','PERSON','PROPERTY') DEFAULT NULL,  `status` enum('ACTIVE','INACTIVE') DEFAULT NULL,  PRIMARY KEY (`assetID`)) ENGINE=InnoDB AUTO_INCREMENT=10 DEFAULT CHARSET=utf8;
DROP TABLE IF EXISTS db_currentlog;
CREATE TABLE db_currentlog (  `logID` int(11) NOT NULL AUTO_INCREMENT,  `assetCode` varchar(32) DEFAULT NULL,  `deviceTime` varchar(45) DEFAULT 'New',  `updatelogTime` varchar(45) DEFAULT 'New', `assetName` varchar(100) DEFAULT NULL, PRIMARY KEY (`logID`)) ENGINE=InnoDB AUTO_INCREMENT=10 DEFAULT CHARSET=utf8;
DROP TABLE IF EXISTS db_olddatalog;
CREATE TABLE db_olddatalog (  `logID` int(11) NOT NULL AUTO_INCREMENT,  `assetCode` varchar(32) DEFAULT NULL,  `deviceTime` varchar(45) DEFAULT 'New',  `startTime` varchar(45) DEFAULT 'New',  `endTime` varchar(45) DEFAULT 'New', `assetName` varchar(100) DEFAULT NULL, PRIMARY KEY (`logID`)) ENGINE=InnoDB AUTO_INCREMENT=10 DEFAULT CHARSET=utf8;
DROP TABLE IF EXISTS db_profileaccount;
CREATE TABLE db_profileaccount (  `profileID` int(11) NOT NULL AUTO_INCREMENT,  `userName` varchar(45) DEFAULT NULL,  `password` varchar(45) DEFAULT NULL,  `host_Name` varchar(45) DEFAULT NULL,  `apiKey` varchar(45) DEFAULT NULL,  `lastlogindate` datetime DEFAULT NULL,  `currentdate` datetime DEFAULT NULL,  `dataSync` enum('ENABLE','DISABLE') DEFAULT NULL,  `status` enum('ACTIVE','INACTIVE') DEFAULT NULL,  PRIMARY KEY (`profileID`)) ENGINE=InnoDB AUTO_INCREMENT=2 DEFAULT CHARSET=utf8;
DROP TABLE IF EXISTS log_devicecurrenteventlog;
CREATE TABLE log_devicecurrenteventlog (  `logID` int(10) NOT NULL AUTO_INCREMENT,  `logTime` datetime NOT NULL,  `assetCode` varchar(45) DEFAULT NULL,  `deviceTime` datetime NOT NULL,  `latitude` double DEFAULT NULL,  `latitudePole` char(1) DEFAULT 'N',  `longitude` double DEFAULT NULL,  `longitudePole` char(1) DEFAULT 'E',  `speedKPH` double DEFAULT NULL,  `heading` double DEFAULT NULL,  `batteryLevel` double DEFAULT NULL,  `mileAge` double NOT NULL DEFAULT '0',  `lastUpdatedAt` datetime NOT NULL, `rawInputs` varchar(45) Default NULL,  PRIMARY KEY (`logID`)) ENGINE=MyISAM AUTO_INCREMENT=10 DEFAULT CHARSET=latin1;
DROP TABLE IF EXISTS log_deviceeventlog;
CREATE TABLE log_deviceeventlog (  `logID` int(20) NOT NULL AUTO_INCREMENT,  `logTime` datetime NOT NULL,  `assetCode` varchar(32) NOT NULL,  `deviceTime` datetime NOT NULL,  `latitude` double DEFAULT NULL,  `latitudePole` char(1) DEFAULT 'N',  `longitude` double DEFAULT NULL,  `longitudePole` char(1) DEFAULT 'E',  `speedKPH` double DEFAULT NULL,  `heading` double DEFAULT NULL,  `batteryLevel` double DEFAULT NULL,  `mileAge` double NOT NULL DEFAULT '0',  `displayName` varchar(32) DEFAULT NULL,  `dataSourcePort` varchar(5) DEFAULT '0',  `serverIP` varchar(32) DEFAULT NULL,  `serverPort` varchar(5) DEFAULT '0',  `protocolID` int(10) DEFAULT '0',  `lastUpdatedAt` datetime NOT NULL, `rawInputs` varchar(45) Default NULL ,PRIMARY KEY (`logID`)) ENGINE=MyISAM AUTO_INCREMENT=86 DEFAULT CHARSET=latin1;

INSERT INTO db_profileaccount(userName,password,host_Name,apiKey,lastlogindate,currentdate,status,dataSync) VALUES('demo','demo123','DEMO-PC','DEMO-KEY-0001','2026-11-30 18:00:00','2026-11-30 18:00:00','ACTIVE','Enable');

INSERT INTO db_accountasset(assetName,assetCode,status) VALUES('Truck 101','1011','ACTIVE');
INSERT INTO accountdevice(assetCode,pollTime,minTimeToStoppage,minTimeToUnreachable,status,assetName) VALUES('1011',10,300,1800,'Active','Truck 101');
INSERT INTO db_currentlog(assetCode,deviceTime,updatelogTime,assetName) VALUES('1011','2026-12-01 08:15:00','2026-11-30 18:00:00','Truck 101');
INSERT INTO db_olddatalog(assetCode,deviceTime,startTime,endTime,assetName) VALUES('1011','1000-01-01 00:00:00','2026-11-30','2026-11-30','Truck 101');
INSERT INTO log_devicecurrenteventlog(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge,lastUpdatedAt,rawInputs) VALUES('2026-12-01 08:15:00','1011','2026-12-01 08:15:00',30.7329,76.7794,42,0,12.4,1035,'2026-11-30 18:00:00','11100000');
INSERT INTO log_deviceeventlog(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge,displayName,lastUpdatedAt,rawInputs) VALUES('2026-12-01 08:15:00','1011','2026-12-01 08:15:00',30.7329,76.7794,42,0,12.4,1035,'','2026-11-30 18:00:00','11100000');

INSERT INTO db_accountasset(assetName,assetCode,status) VALUES('Van 202','2022','ACTIVE');
INSERT INTO accountdevice(assetCode,pollTime,minTimeToStoppage,minTimeToUnreachable,status,assetName) VALUES('2022',10,300,1800,'Active','Van 202');
INSERT INTO db_currentlog(assetCode,deviceTime,updatelogTime,assetName) VALUES('2022','2026-12-01 08:15:00','2026-11-30 18:00:00','Van 202');
INSERT INTO db_olddatalog(assetCode,deviceTime,startTime,endTime,assetName) VALUES('2022','1000-01-01 00:00:00','2026-11-30','2026-11-30','Van 202');
INSERT INTO log_devicecurrenteventlog(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge,lastUpdatedAt,rawInputs) VALUES('2026-12-01 08:15:00','2022','2026-12-01 08:15:00',30.7146,76.7279,42,0,12.4,1035,'2026-11-30 18:00:00','11100000');
INSERT INTO log_deviceeventlog(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge,displayName,lastUpdatedAt,rawInputs) VALUES('2026-12-01 08:15:00','2022','2026-12-01 08:15:00',30.7146,76.7279,42,0,12.4,1035,'','2026-11-30 18:00:00','11100000');
