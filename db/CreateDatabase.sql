-- The settings database of the call recorder security administration tool (T-SQL).
-- The stored procedures CheckPassword, ResetPassword and SEL_PhoneNumInGroup belong to the
-- recorder system; the SQL Server stand-in in stubs/ provides them itself.
CREATE DATABASE [VR-700-Setting];
GO
USE [VR-700-Setting];
GO

-- Users of the recorder system. Password is encrypted by the tool (CCryptography).
CREATE TABLE [t_User] (
    [UserCode] nvarchar(20) NOT NULL PRIMARY KEY,
    [Seq] smallint NOT NULL DEFAULT 0,
    [UserName] nvarchar(30) NOT NULL DEFAULT N'',
    [StartDate] datetime NOT NULL DEFAULT '2000-01-01',
    [EndDate] datetime NOT NULL DEFAULT '2099-12-31',
    [Password] varbinary(256) NULL,
    [PasswordAgeDays] smallint NOT NULL DEFAULT 0,
    [PasswordAge] datetime NOT NULL DEFAULT '2000-01-01',
    [Authority01] nchar(1) NOT NULL DEFAULT N'0',
    [Authority02] nchar(1) NOT NULL DEFAULT N'0',
    [Authority03] nchar(1) NOT NULL DEFAULT N'0',
    [Authority04] nchar(1) NOT NULL DEFAULT N'0',
    [Authority05] nchar(1) NOT NULL DEFAULT N'0',
    [Authority06] nchar(1) NOT NULL DEFAULT N'0',
    [Authority07] nchar(1) NOT NULL DEFAULT N'0',
    [Authority08] nchar(1) NOT NULL DEFAULT N'0',
    [Authority09] nchar(1) NOT NULL DEFAULT N'0',
    [Authority10] nchar(1) NOT NULL DEFAULT N'0',
    [Authority11] nchar(1) NOT NULL DEFAULT N'0',
    [Authority12] nchar(1) NOT NULL DEFAULT N'0',
    [Authority13] nchar(1) NOT NULL DEFAULT N'0',
    [Authority14] nchar(1) NOT NULL DEFAULT N'0',
    [Authority15] nchar(1) NOT NULL DEFAULT N'0',
    [Authority16] nchar(1) NOT NULL DEFAULT N'0',
    [Authority17] nchar(1) NOT NULL DEFAULT N'0',
    [Authority18] nchar(1) NOT NULL DEFAULT N'0',
    [Authority19] nchar(1) NOT NULL DEFAULT N'0',
    [Authority20] nchar(1) NOT NULL DEFAULT N'0',
    [LogoutTime] smallint NOT NULL DEFAULT 0,
    [LastDateTime] datetime NULL
);

-- Recorders are registered by the recorder system; Delete = 0 is in use.
CREATE TABLE [t_Logger] (
    [ID] int NOT NULL PRIMARY KEY,
    [LoggerName] nvarchar(30) NOT NULL,
    [Delete] bit NOT NULL DEFAULT 0
);
CREATE TABLE [t_User_Logger] (
    [UserCode] nvarchar(20) NOT NULL,
    [LoggerCode] int NOT NULL,
    PRIMARY KEY ([UserCode], [LoggerCode])
);
CREATE TABLE [t_User_PhoneGroup] (
    [UserCode] nvarchar(20) NOT NULL,
    [GroupCode] smallint NOT NULL,
    PRIMARY KEY ([UserCode], [GroupCode])
);
CREATE TABLE [t_PhoneGroup] (
    [GroupCode] smallint NOT NULL PRIMARY KEY,
    [GroupName] nvarchar(30) NOT NULL
);
CREATE TABLE [t_PhoneGroup_PhoneNum] (
    [GroupCode] smallint NOT NULL,
    [PhoneNumCode] smallint NOT NULL,
    PRIMARY KEY ([GroupCode], [PhoneNumCode])
);
CREATE TABLE [t_PhoneNum] (
    [PhoneNumCode] smallint NOT NULL PRIMARY KEY,
    [PhoneNum] nvarchar(30) NOT NULL DEFAULT N'',
    [DisplayName] nvarchar(30) NOT NULL DEFAULT N'',
    [OperatorId] nvarchar(32) NOT NULL DEFAULT N'',
    [Note] nvarchar(30) NOT NULL DEFAULT N'',
    [Seq] smallint NOT NULL DEFAULT 0
);
CREATE TYPE [TypeGroupCode] AS TABLE ([GroupCode] smallint NOT NULL);

CREATE TABLE [t_Setting] (
    [Section] nvarchar(20) NOT NULL,
    [KeyName] nvarchar(20) NOT NULL,
    [KeyValue] nvarchar(256) NOT NULL,
    PRIMARY KEY ([Section], [KeyName])
);
INSERT INTO [t_Setting] ([Section], [KeyName], [KeyValue]) VALUES
    (N'Security', N'MaxUserCount', N'1000'),
    (N'Security', N'PhoneGroupCodeMin', N'1'),
    (N'Security', N'PhoneGroupCodeMax', N'300'),
    (N'Security', N'PhoneNumCodeMin', N'1'),
    (N'Security', N'PhoneNumCodeMax', N'3000'),
    (N'Security', N'ChangePassword', N'1'),
    (N'PasswordPolicy', N'ComplexityRequire', N'0'),
    (N'PasswordPolicy', N'MinLength', N'6'),
    (N'PasswordPolicy', N'PasswordGeneration', N'3');

CREATE TABLE [t_Security] (
    [ID] int NOT NULL PRIMARY KEY,
    [Authentication] int NOT NULL
);
INSERT INTO [t_Security] ([ID], [Authentication]) VALUES (0, 0);

CREATE TABLE [t_LoginState] (
    [State] int NOT NULL
);
INSERT INTO [t_LoginState] ([State]) VALUES (0);

-- Column information of the CSV import and export (CSqlView_Table). Columns that share a Seq are
-- checked together; Import = 0 is found by name only (t_User.PasswordAge).
CREATE TABLE [t_TableInfo] (
    [TableName] nvarchar(30) NOT NULL,
    [ColumnNo] smallint NOT NULL,
    [ColumnName] nvarchar(30) NOT NULL,
    [ColumnNotes] nvarchar(30) NOT NULL,
    [Type] nvarchar(20) NOT NULL,
    [Length] smallint NOT NULL,
    [Seq] smallint NOT NULL,
    [Import] bit NOT NULL,
    PRIMARY KEY ([TableName], [ColumnName])
);
INSERT INTO [t_TableInfo] ([TableName], [ColumnNo], [ColumnName], [ColumnNotes], [Type], [Length], [Seq], [Import]) VALUES
    (N't_User', 1, N'UserCode', N'ユーザーID', N'String', 20, 1, 1),
    (N't_User', 2, N'UserName', N'ユーザー名', N'String', 30, 2, 1),
    (N't_User', 3, N'StartDate', N'ユーザー有効期間（開始）', N'DateTime', 0, 3, 1),
    (N't_User', 4, N'EndDate', N'ユーザー有効期間（終了）', N'DateTime', 0, 3, 1),
    (N't_User', 5, N'Password', N'パスワード', N'Binary', 32, 4, 1),
    (N't_User', 6, N'PasswordAgeDays', N'パスワード有効期限日数', N'Int16', 0, 4, 1),
    (N't_User', 7, N'PasswordAge', N'パスワード有効期限', N'DateTime', 0, 4, 0),
    (N't_User', 8, N'Authority01', N'検索・再生', N'String', 1, 5, 1),
    (N't_User', 9, N'Authority02', N'コピー', N'String', 1, 6, 1),
    (N't_User', 10, N'Authority03', N'WAV変換', N'String', 1, 7, 1),
    (N't_User', 11, N'Authority04', N'ファイル削除', N'String', 1, 8, 1),
    (N't_User', 12, N'Authority05', N'システムログイン', N'String', 1, 9, 1),
    (N't_User', 13, N'Authority06', N'再生フラグ', N'String', 1, 10, 1),
    (N't_User', 14, N'Authority07', N'メモ', N'String', 1, 11, 1),
    (N't_User', 15, N'Authority08', N'分類', N'String', 1, 12, 1),
    (N't_User', 16, N'Authority09', N'ダイレクト再生', N'String', 1, 13, 1),
    (N't_User', 17, N'Authority10', N'通話データ保存', N'String', 1, 14, 1),
    (N't_User', 18, N'Authority11', N'権限11', N'String', 1, 15, 1),
    (N't_User', 19, N'Authority12', N'権限12', N'String', 1, 16, 1),
    (N't_User', 20, N'Authority13', N'権限13', N'String', 1, 17, 1),
    (N't_User', 21, N'Authority14', N'権限14', N'String', 1, 18, 1),
    (N't_User', 22, N'Authority15', N'権限15', N'String', 1, 19, 1),
    (N't_User', 23, N'Authority16', N'権限16', N'String', 1, 20, 1),
    (N't_User', 24, N'Authority17', N'権限17', N'String', 1, 21, 1),
    (N't_User', 25, N'Authority18', N'権限18', N'String', 1, 22, 1),
    (N't_User', 26, N'Authority19', N'権限19', N'String', 1, 23, 1),
    (N't_User', 27, N'Authority20', N'権限20', N'String', 1, 24, 1),
    (N't_User', 28, N'LogoutTime', N'自動ログアウト時間', N'Int16', 0, 25, 1),
    (N't_PhoneGroup', 1, N'GroupCode', N'グループID', N'Int16', 0, 1, 1),
    (N't_PhoneGroup', 2, N'GroupName', N'グループ名', N'String', 30, 2, 1),
    (N't_PhoneNum', 1, N'PhoneNumCode', N'電話番号ID', N'Int16', 0, 1, 1),
    (N't_PhoneNum', 2, N'PhoneNum', N'電話番号', N'String', 30, 2, 1),
    (N't_PhoneNum', 3, N'DisplayName', N'表示名', N'String', 30, 3, 1),
    (N't_PhoneNum', 4, N'OperatorId', N'オペレータID', N'String', 32, 4, 1),
    (N't_PhoneNum', 5, N'Note', N'備考', N'String', 30, 5, 1);
GO

-- The tool's logins: the master login resets the default login's password.
USE [master];
GO
CREATE LOGIN [SecurityMaster] WITH PASSWORD = N'Master#2026', DEFAULT_DATABASE = [VR-700-Setting], CHECK_POLICY = OFF;
CREATE LOGIN [SecurityUser] WITH PASSWORD = N'User#2026', DEFAULT_DATABASE = [VR-700-Setting], CHECK_POLICY = OFF;
GRANT ALTER ANY LOGIN TO [SecurityMaster];
GO
USE [VR-700-Setting];
GO
CREATE USER [SecurityMaster] FOR LOGIN [SecurityMaster];
CREATE USER [SecurityUser] FOR LOGIN [SecurityUser];
ALTER ROLE [db_owner] ADD MEMBER [SecurityMaster];
ALTER ROLE [db_owner] ADD MEMBER [SecurityUser];
GO
