-- Cross-process "in use" marks of the price stores.
CREATE TABLE IF NOT EXISTS [BC_DB] ([DB_Type] TEXT NOT NULL PRIMARY KEY, [inUse] INTEGER DEFAULT 0, [Change_Date] DATETIME);
