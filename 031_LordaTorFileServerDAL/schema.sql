-- File servers not bound to a CMS site (site ID 0, connection hailifileserver), as
-- LordaTor.FileServer.DAL.Server creates the table for MySql. A site's own servers live in
-- FileServer{N} on the site's connection, created by the DAL when the site is added.
CREATE DATABASE IF NOT EXISTS hailifileserver DEFAULT CHARACTER SET utf8mb4;
USE hailifileserver;
CREATE TABLE IF NOT EXISTS FileServer (
  ID int(11) NOT NULL,
  FullName varchar(50) NOT NULL,
  Type tinyint NOT NULL,
  Mode tinyint NOT NULL,
  FtpHost varchar(50) DEFAULT NULL,
  FtpUserName varchar(30) DEFAULT NULL,
  FtpPassword varchar(30) DEFAULT NULL,
  RootPath varchar(50) DEFAULT NULL,
  SaveFormat tinyint DEFAULT NULL,
  Url varchar(255) DEFAULT NULL,
  PRIMARY KEY (ID)
);
