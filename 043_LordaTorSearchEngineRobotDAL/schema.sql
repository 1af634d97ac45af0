CREATE DATABASE IF NOT EXISTS hailisearchenginerobot DEFAULT CHARACTER SET utf8mb4;
USE hailisearchenginerobot;
CREATE TABLE IF NOT EXISTS InfoSource (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Author varchar(20) NOT NULL,
  CityID smallint NOT NULL DEFAULT 0,
  ProvinceID tinyint NOT NULL DEFAULT 0,
  LinkUrl varchar(1000) NOT NULL,
  LinkUrlRegex varchar(255) NULL,
  PageCountRegex varchar(255) NULL,
  TitleRegex varchar(255) NULL,
  ContentRegex varchar(255) NULL,
  ImageUrlRegex varchar(255) NULL,
  CreateDateRegex varchar(255) NULL,
  IsOpened tinyint(1) NOT NULL DEFAULT 1,
  MinSearchPageCount int NOT NULL DEFAULT 1,
  MaxSearchPageCount int NOT NULL DEFAULT 1,
  Timeout int NOT NULL DEFAULT 10000,
  ValidityDays int NOT NULL DEFAULT 30
);
