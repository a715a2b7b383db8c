-- Tables of the server database (SQL Server in production, the WebAttached service's ConnectionString)
-- and of the local database (Access in production, Portal's ConnectionString), in their plainest
-- SQLite form. Times are kept as text: the code writes them through DateTime.ToString.
CREATE TABLE IF NOT EXISTS UserOfJiQiMa (
    JiQiMa    TEXT,
    Sate      INTEGER,
    KtDate    TEXT,
    LastLogin TEXT,
    NiCheng   TEXT,
    Phone     TEXT,
    name      TEXT,
    Company   TEXT
);
CREATE TABLE IF NOT EXISTS Attached (
    ID           INTEGER PRIMARY KEY AUTOINCREMENT,
    CustomsCode  TEXT,
    PreEntryId   TEXT,
    Type         TEXT,
    Path         TEXT,
    CreatePerson TEXT,
    CreateTime   TEXT,
    State        TEXT,
    CompanyCode  TEXT,
    CreateCode   TEXT,
    FileName     TEXT
);
