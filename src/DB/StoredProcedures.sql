-- The stored procedures that DBAccess, DBAccess<T>, CommonHelper<T> and CommonHelperEx<T> call by name.
-- Run once on each database that the library's connection strings name.

IF OBJECT_ID('dbo.proRunSql', 'P') IS NOT NULL DROP PROCEDURE dbo.proRunSql;
GO
-- Runs @SqlString. With @ReturnRowsAffected above 0: one row, ROWS_AFFECTED = the rows that the SQL changed.
CREATE PROCEDURE dbo.proRunSql
    @ReturnRowsAffected int = 0,
    @SqlString nvarchar(max)
AS
BEGIN
    IF @ReturnRowsAffected > 0
    BEGIN
        SET NOCOUNT ON;
        EXEC sp_executesql @SqlString;
        SELECT @@ROWCOUNT AS ROWS_AFFECTED;
    END
    ELSE
        EXEC sp_executesql @SqlString;
END
GO

IF OBJECT_ID('dbo.proGetList', 'P') IS NOT NULL DROP PROCEDURE dbo.proGetList;
GO
-- Rows @RowStart to @RowEnd (from 1, both included) of SELECT * FROM @Table AS T @Condition @OrderBy;
-- with @IsCount above 0, one row: TOTALROWS.
CREATE PROCEDURE dbo.proGetList
    @RowStart int = 1,
    @RowEnd int = 10,
    @Condition nvarchar(max) = N'',
    @Table varchar(256),
    @OrderBy nvarchar(1000) = N'',
    @IsCount int = 0
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @Sql nvarchar(max);
    IF @IsCount > 0
        SET @Sql = N'SELECT COUNT(*) AS TOTALROWS FROM ' + @Table + N' AS T ' + ISNULL(@Condition, N'');
    ELSE
    BEGIN
        IF ISNULL(@OrderBy, N'') = N'' SET @OrderBy = N' ORDER BY (SELECT NULL)';
        SET @Sql = N'SELECT * FROM ' + @Table + N' AS T ' + ISNULL(@Condition, N'') + N' ' + @OrderBy
            + N' OFFSET ' + CAST(@RowStart - 1 AS nvarchar(20)) + N' ROWS FETCH NEXT '
            + CAST(CASE WHEN @RowEnd < @RowStart THEN 0 ELSE @RowEnd - @RowStart + 1 END AS nvarchar(20)) + N' ROWS ONLY';
    END
    EXEC sp_executesql @Sql;
END
GO

IF OBJECT_ID('dbo.proGetOne', 'P') IS NOT NULL DROP PROCEDURE dbo.proGetOne;
GO
-- The first row of SELECT * FROM @Table AS T @Condition @OrderBy; with @IsCount above 0, one row: TOTALROWS.
CREATE PROCEDURE dbo.proGetOne
    @Condition nvarchar(max) = N'',
    @Table varchar(256),
    @OrderBy nvarchar(1000) = N'',
    @IsCount int = 0
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @Sql nvarchar(max);
    IF @IsCount > 0
        SET @Sql = N'SELECT COUNT(*) AS TOTALROWS FROM ' + @Table + N' AS T ' + ISNULL(@Condition, N'');
    ELSE
        SET @Sql = N'SELECT TOP 1 * FROM ' + @Table + N' AS T ' + ISNULL(@Condition, N'') + N' ' + ISNULL(@OrderBy, N'');
    EXEC sp_executesql @Sql;
END
GO
