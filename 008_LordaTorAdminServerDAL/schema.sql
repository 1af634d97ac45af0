CREATE DATABASE IF NOT EXISTS hailiadminserver DEFAULT CHARACTER SET utf8mb4;
USE hailiadminserver;
CREATE TABLE IF NOT EXISTS Account (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  AccountName varchar(10) NULL,
  AccountPassword varchar(255) NULL,
  FullName varchar(50) NULL,
  Email varchar(50) NULL,
  CreateDate datetime NOT NULL,
  IsOpened tinyint(1) NOT NULL DEFAULT 1,
  LastLoginDate datetime NULL,
  LastLoginIP varchar(50) NULL,
  LoginCode varchar(10) NULL,
  LoginCount int NOT NULL DEFAULT 0,
  PasswordErrorCount int NOT NULL DEFAULT 0,
  PasswordErrorDate datetime NULL
);
-- 超级管理员 10001: 密码为空, 首次登录时 BLL 设为默认密码 melbelio
INSERT IGNORE INTO Account (ID, FullName, AccountPassword, CreateDate, IsOpened) VALUES (10001, '超级管理员', '', NOW(), 1);
