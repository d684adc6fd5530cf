CREATE TABLE pDarkness (date DATE, sunrise TIME, sunset TIME)
GO
CREATE PROCEDURE TruncateTable @year NVARCHAR(4) AS
DELETE FROM pDarkness WHERE YEAR(date) = @year
GO
CREATE PROCEDURE CheckCount @year NVARCHAR(4) AS
SELECT COUNT(*) FROM pDarkness WHERE YEAR(date) = @year
GO
