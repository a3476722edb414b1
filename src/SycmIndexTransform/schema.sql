-- What SycmIndexTransfor.zhishuchachaGetdata expects on SQL Server (not run by the build or tests).
CREATE DATABASE BrivirenOnline;
GO
CREATE DATABASE EB;
GO
USE BrivirenOnline;
GO
-- Trading index to value (indexCode "index").
CREATE TABLE dbo.sycm_index2Value ([index] NVARCHAR(50) NOT NULL PRIMARY KEY, [value] NVARCHAR(50) NULL);
GO
-- Pay-rate index to value (indexCode "rate").
CREATE TABLE dbo.sycm_indexPayRate2Value ([index] NVARCHAR(50) NOT NULL PRIMARY KEY, [value] NVARCHAR(50) NULL);
GO
-- Splits @str on @separator; id numbers the pieces in input order.
CREATE FUNCTION dbo.f_SplitToNvarchar (@str NVARCHAR(MAX), @separator NVARCHAR(10))
RETURNS @result TABLE (id INT IDENTITY(1, 1), col NVARCHAR(4000))
AS
BEGIN
    DECLARE @pos INT = CHARINDEX(@separator, @str);
    WHILE @pos > 0
    BEGIN
        INSERT INTO @result (col) VALUES (LEFT(@str, @pos - 1));
        SET @str = SUBSTRING(@str, @pos + LEN(@separator), LEN(@str));
        SET @pos = CHARINDEX(@separator, @str);
    END
    INSERT INTO @result (col) VALUES (@str);
    RETURN;
END
GO
USE EB;
GO
-- Field key to dictionary text (indexCode "field").
CREATE TABLE dbo.sycm_Dictionary ([key] NVARCHAR(100) NOT NULL PRIMARY KEY, [value] NVARCHAR(200) NULL);
GO
