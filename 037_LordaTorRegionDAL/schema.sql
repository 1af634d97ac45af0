CREATE DATABASE IF NOT EXISTS hailiregion DEFAULT CHARACTER SET utf8mb4;
USE hailiregion;
CREATE TABLE IF NOT EXISTS Province (
  ID tinyint NOT NULL PRIMARY KEY,
  Name varchar(20) NOT NULL
);
CREATE TABLE IF NOT EXISTS City (
  ID smallint NOT NULL PRIMARY KEY,
  ProvinceID tinyint NOT NULL,
  Name varchar(20) NOT NULL
);
INSERT IGNORE INTO Province (ID, Name) VALUES (1, '北京'), (2, '上海'), (3, '广东');
INSERT IGNORE INTO City (ID, ProvinceID, Name) VALUES (1, 1, '北京'), (2, 2, '上海'), (3, 3, '广州'), (4, 3, '深圳');
