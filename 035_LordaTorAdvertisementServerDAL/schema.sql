CREATE DATABASE IF NOT EXISTS hailiadvertisementserver DEFAULT CHARACTER SET utf8mb4;
USE hailiadvertisementserver;
CREATE TABLE IF NOT EXISTS Advertisement (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Title varchar(30) NOT NULL,
  Content text NULL,
  ContentAbstract varchar(60) NULL,
  Keywords varchar(50) NULL,
  ImageUrl varchar(255) NULL,
  LinkUrl varchar(255) NULL,
  MediaUrl varchar(255) NULL,
  MediaWidth smallint NOT NULL DEFAULT 0,
  MediaHeight smallint NOT NULL DEFAULT 0,
  IsCustom tinyint(1) NOT NULL DEFAULT 0,
  CreateDate datetime NOT NULL,
  ExpirationDate datetime NOT NULL
);
