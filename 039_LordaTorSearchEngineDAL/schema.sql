CREATE DATABASE IF NOT EXISTS hailisearchengine DEFAULT CHARACTER SET utf8mb4;
USE hailisearchengine;
CREATE TABLE IF NOT EXISTS Info (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Additional varchar(255) NULL,
  Author varchar(20) NULL,
  CityID smallint NOT NULL DEFAULT 0,
  ProvinceID tinyint NOT NULL DEFAULT 0,
  Content varchar(255) NULL,
  CreateDate datetime NULL,
  ImageUrl varchar(255) NULL,
  IsPassed tinyint(1) NOT NULL DEFAULT 1,
  LinkUrl varchar(255) NULL,
  Title varchar(100) NULL,
  TopNumber int NOT NULL DEFAULT 2147483647
);
CREATE TABLE IF NOT EXISTS BlackList (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  LinkUrl varchar(255) NOT NULL
);
CREATE TABLE IF NOT EXISTS Setting (
  ID int NOT NULL PRIMARY KEY,
  About text NULL,
  CloseReason varchar(255) NULL,
  Copyright varchar(255) NULL,
  Description varchar(255) NULL,
  FilterKeywords text NULL,
  HotKeywords text NULL,
  ICP varchar(20) NULL,
  IsOpened tinyint(1) NOT NULL DEFAULT 1,
  Keywords varchar(255) NULL,
  Menu text NULL,
  SiteName varchar(30) NULL,
  Title varchar(100) NULL,
  TrackingCodes text NULL
);
INSERT IGNORE INTO Setting (ID, About, CloseReason, Copyright, Description, FilterKeywords, HotKeywords, ICP, IsOpened, Keywords, Menu, SiteName, Title, TrackingCodes)
VALUES (1, '', '', '', '', '', '', '', 1, '', '', '搜索', '搜索', '');
