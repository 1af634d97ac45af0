CREATE DATABASE IF NOT EXISTS hailiuserserver DEFAULT CHARACTER SET utf8mb4;
USE hailiuserserver;
CREATE TABLE IF NOT EXISTS Account (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  AccountName varchar(10) NOT NULL UNIQUE,
  AccountPassword varchar(255) NULL,
  CreateDate datetime NOT NULL,
  Introduction varchar(255) NULL,
  IsOpened tinyint(1) NOT NULL DEFAULT 1,
  IsPassed tinyint(1) NOT NULL DEFAULT 1,
  IsUpdatePassed tinyint(1) NOT NULL DEFAULT 1,
  IsUpdateProcessed tinyint(1) NOT NULL DEFAULT 1,
  LastLoginDate datetime NULL,
  LastLoginIP varchar(50) NULL,
  LoginCode varchar(10) NULL,
  LoginCount int NOT NULL DEFAULT 0,
  PasswordErrorCount int NOT NULL DEFAULT 0,
  PasswordErrorDate datetime NULL,
  PhotoPath varchar(255) NULL,
  ProtectCode varchar(255) NULL,
  QQ varchar(10) NULL,
  Sex varchar(2) NULL
);
