-- Tables that Valraria.Model itself adds to the Valraria database (SQL Server).
-- MX_ID_ALLOC numbers new records per file (Valraria.Model.Access.Sql.FileNumber, or a number above
-- 0x10000 for a named counter): AccessBase.AllocateDefaultIdRange, SaveFileRecord, FindFirstMatching,
-- NextIdentifier and NextIdentifierForType take the next SEQUENCE_NUMBER of a row, creating the row
-- at 1 on data machine 1 the first time.
IF OBJECT_ID(N'dbo.MX_ID_ALLOC', N'U') IS NULL
CREATE TABLE dbo.MX_ID_ALLOC
(
    FILE_NUMBER     int    NOT NULL PRIMARY KEY,
    DATA_MACHINE_ID bigint NOT NULL,
    SEQUENCE_NUMBER bigint NOT NULL
);
