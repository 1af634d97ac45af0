CREATE DATABASE IF NOT EXISTS hailitieba DEFAULT CHARACTER SET utf8mb4;
USE hailitieba;
CREATE TABLE IF NOT EXISTS Board (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Author varchar(50) NOT NULL,
  BoardName varchar(30) NOT NULL,
  CreateDate datetime NOT NULL,
  EnableApplyManager tinyint(1) NOT NULL DEFAULT 1,
  EnableGuestAddReply tinyint(1) NOT NULL DEFAULT 1,
  EnableGuestAddTopic tinyint(1) NOT NULL DEFAULT 1,
  EnableGuestUploadFile tinyint(1) NOT NULL DEFAULT 0,
  EnableGuestViewMember tinyint(1) NOT NULL DEFAULT 1,
  EnableGuestViewReply tinyint(1) NOT NULL DEFAULT 1,
  EnableGuestViewTopic tinyint(1) NOT NULL DEFAULT 1,
  EnableMemberAddReply tinyint(1) NOT NULL DEFAULT 1,
  EnableMemberAddTopic tinyint(1) NOT NULL DEFAULT 1,
  EnableMemberUploadFile tinyint(1) NOT NULL DEFAULT 1,
  EnableMemberViewMember tinyint(1) NOT NULL DEFAULT 1,
  EnableMemberViewReply tinyint(1) NOT NULL DEFAULT 1,
  EnableMemberViewTopic tinyint(1) NOT NULL DEFAULT 1,
  EnableUserAddReply tinyint(1) NOT NULL DEFAULT 1,
  EnableUserAddTopic tinyint(1) NOT NULL DEFAULT 1,
  EnableUserUploadFile tinyint(1) NOT NULL DEFAULT 0,
  EnableUserViewMember tinyint(1) NOT NULL DEFAULT 1,
  EnableUserViewReply tinyint(1) NOT NULL DEFAULT 1,
  EnableUserViewTopic tinyint(1) NOT NULL DEFAULT 1,
  IsCheckReply tinyint(1) NOT NULL DEFAULT 0,
  IsCheckTopic tinyint(1) NOT NULL DEFAULT 0,
  IsOpened tinyint(1) NOT NULL DEFAULT 1,
  IsPassed tinyint(1) NOT NULL DEFAULT 0,
  IsRecommended tinyint(1) NOT NULL DEFAULT 0,
  ReplyCount int NOT NULL DEFAULT 0,
  TopicCount int NOT NULL DEFAULT 0,
  UserID int NOT NULL DEFAULT 0,
  UNIQUE KEY BoardName (BoardName)
);
CREATE TABLE IF NOT EXISTS BoardManager (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  BoardID int NOT NULL,
  Content varchar(100) NULL,
  CreateDate datetime NOT NULL,
  IsPassed tinyint(1) NOT NULL DEFAULT 0,
  UserID int NOT NULL,
  UserName varchar(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS BoardMember (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  BoardID int NOT NULL,
  Content varchar(100) NULL,
  CreateDate datetime NOT NULL,
  IsPassed tinyint(1) NOT NULL DEFAULT 0,
  UserID int NOT NULL,
  UserName varchar(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS Topic (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Author varchar(50) NOT NULL,
  BoardID int NOT NULL,
  BoardTopNumber int NOT NULL DEFAULT 2147483647,
  ContainImageUrl tinyint(1) NOT NULL DEFAULT 0,
  ContainLinkUrl tinyint(1) NOT NULL DEFAULT 0,
  ContainMediaUrl tinyint(1) NOT NULL DEFAULT 0,
  CreateDate datetime NOT NULL,
  HitCount int NOT NULL DEFAULT 0,
  ImageUrl varchar(255) NULL,
  IsElite tinyint(1) NOT NULL DEFAULT 0,
  IsOpened tinyint(1) NOT NULL DEFAULT 1,
  IsPassed tinyint(1) NOT NULL DEFAULT 1,
  IsRecommended tinyint(1) NOT NULL DEFAULT 0,
  LastReplyAuthor varchar(50) NULL,
  LastReplyDate datetime NULL,
  LastReplyUserID int NOT NULL DEFAULT 0,
  ReplyCount int NOT NULL DEFAULT 0,
  Title varchar(40) NOT NULL,
  TopNumber int NOT NULL DEFAULT 2147483647,
  UserID int NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS Reply (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Author varchar(50) NOT NULL,
  BoardID int NOT NULL,
  Content text NULL,
  CreateDate datetime NOT NULL,
  Floor int NOT NULL,
  ImageUrl varchar(255) NULL,
  LinkUrl varchar(255) NULL,
  MediaUrl varchar(255) NULL,
  IsOpened tinyint(1) NOT NULL DEFAULT 1,
  IsPassed tinyint(1) NOT NULL DEFAULT 1,
  ShortCreateDate datetime NOT NULL,
  TopicID int NOT NULL,
  UserID int NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS Setting (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  About text NULL,
  BoardUploadSize double NOT NULL DEFAULT 100,
  CloseReason varchar(255) NULL,
  Copyright varchar(255) NULL,
  Description varchar(255) NULL,
  EnableApplyBoardManager tinyint(1) NOT NULL DEFAULT 1,
  EnableCreateBoard tinyint(1) NOT NULL DEFAULT 1,
  ICP varchar(20) NULL,
  IsOpened tinyint(1) NOT NULL DEFAULT 1,
  Keywords varchar(255) NULL,
  MaxUploadImageFileSize double NOT NULL DEFAULT 1024,
  MaxUploadMediaFileSize double NOT NULL DEFAULT 10240,
  MaxUploadOtherFileSize double NOT NULL DEFAULT 1024,
  SiteName varchar(30) NOT NULL,
  Title varchar(100) NULL,
  TrackingCodes text NULL
);
INSERT IGNORE INTO Setting (ID, About, CloseReason, Copyright, Description, ICP, Keywords, SiteName, Title)
  VALUES (1, '', '', '', '', '', '', '示例贴吧', '示例贴吧');
