CREATE DATABASE IF NOT EXISTS easydemo DEFAULT CHARACTER SET utf8mb4;
USE easydemo;
CREATE TABLE IF NOT EXISTS News (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Title varchar(100) NOT NULL,
  Content text NULL,
  CreateDate datetime NOT NULL,
  HitCount int NOT NULL DEFAULT 0,
  Star int NOT NULL DEFAULT 0
);
INSERT IGNORE INTO News (ID, Title, Content, CreateDate, HitCount, Star) VALUES
  (1, '第一条新闻', '新闻内容一', '2026-01-01 08:00:00', 0, 3),
  (2, '第二条新闻', '新闻内容二', '2026-01-02 08:00:00', 0, 4),
  (3, '第三条新闻', '新闻内容三', '2026-01-03 08:00:00', 0, 5);
