-- CMS (connection hailicms): the Site table, as LordaTor.CMS.DAL.Site creates it for MySql.
-- The per-site tables Channel{N}, Manager{N}, Editor{N}, Permissions{N}, Article{N}, Quote{N} and
-- FileServer{N} are created by the DAL on the site's connection (Site.ConnectionName) when a site is added.
CREATE DATABASE IF NOT EXISTS hailicms DEFAULT CHARACTER SET utf8mb4;
USE hailicms;
CREATE TABLE IF NOT EXISTS Site (
  ID int(11) NOT NULL,
  ParentID int(11) NOT NULL,
  FullName varchar(50) NOT NULL,
  Mode tinyint(11) NOT NULL,
  NaturalLanguage varchar(30) NOT NULL,
  CopyRight varchar(255) NULL,
  ICP varchar(20) NOT NULL,
  Summary varchar(255) DEFAULT NULL,
  ImageUrl varchar(150) DEFAULT NULL,
  Tags varchar(100) DEFAULT NULL,
  SeoTitle varchar(50) DEFAULT NULL,
  SeoKeywords varchar(255) DEFAULT NULL,
  SeoDescription varchar(255) DEFAULT NULL,
  TrackingCodes longtext DEFAULT NULL,
  TopNumber int(11) NOT NULL,
  ConnectionName varchar(30) NOT NULL,
  HtmlServerID int(11) NOT NULL,
  WapHtmlServerID int(11) NOT NULL,
  ImageServerID int(11) NOT NULL,
  MediaServerID int(11) NOT NULL,
  OtherServerID int(11) NOT NULL,
  IsOpened bit NOT NULL,
  IndexTemplatePath varchar(50) DEFAULT NULL,
  SearchTemplatePath varchar(50) DEFAULT NULL,
  SearchQuoteTemplatePath varchar(50) DEFAULT NULL,
  SearchArticleTemplatePath varchar(50) DEFAULT NULL,
  WapIndexTemplatePath varchar(50) DEFAULT NULL,
  WapSearchTemplatePath varchar(50) DEFAULT NULL,
  WapSearchQuoteTemplatePath varchar(50) DEFAULT NULL,
  WapSearchArticleTemplatePath varchar(50) DEFAULT NULL,
  PRIMARY KEY (ID)
);
