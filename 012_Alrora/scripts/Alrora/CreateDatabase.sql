-- Creates the configuration database. {{DatabaseName}} is filled in by the migration runner;
-- {{DataFilePath}}, {{IndexFilePath}} and {{LogFilePath}} (each ending in a path separator) by
-- DatabaseMigrator before the script is handed over.
IF DB_ID(N'{{DatabaseName}}') IS NULL
CREATE DATABASE [{{DatabaseName}}] ON PRIMARY
(NAME = N'{{DatabaseName}}', FILENAME = N'{{DataFilePath}}{{DatabaseName}}.mdf', SIZE = 50MB, MAXSIZE = UNLIMITED, FILEGROWTH = 100MB),
FILEGROUP [INDEX]
(NAME = N'{{DatabaseName}}_Index', FILENAME = N'{{IndexFilePath}}{{DatabaseName}}_Index.ndf', SIZE = 50MB, MAXSIZE = UNLIMITED, FILEGROWTH = 100MB)
LOG ON
(NAME = N'{{DatabaseName}}_log', FILENAME = N'{{LogFilePath}}{{DatabaseName}}_log.ldf', SIZE = 20MB, MAXSIZE = UNLIMITED, FILEGROWTH = 10%)
GO
ALTER DATABASE [{{DatabaseName}}] SET RECOVERY SIMPLE
GO
