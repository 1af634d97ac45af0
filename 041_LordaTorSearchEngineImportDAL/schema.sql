CREATE DATABASE IF NOT EXISTS hailisearchengineimport DEFAULT CHARACTER SET utf8mb4;
USE hailisearchengineimport;
CREATE TABLE IF NOT EXISTS Info (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Author varchar(20) NULL,
  CityID smallint NOT NULL DEFAULT 0,
  ProvinceID tinyint NOT NULL DEFAULT 0,
  Title varchar(100) NULL,
  Content varchar(255) NULL,
  CreateDate datetime NOT NULL,
  ImageUrl varchar(255) NULL,
  LinkUrl varchar(255) NULL
);
