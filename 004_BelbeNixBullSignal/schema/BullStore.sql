-- Tables of a price store (BullStore.sqlite for ASX, <EXCH>.sqlite for other markets),
-- as the requests read them. Dates are SQLite date-time text, "yyyy-MM-dd HH:mm:ss".
CREATE TABLE IF NOT EXISTS [Hist_Daily] ([Symbol] TEXT NOT NULL, [Date] DATETIME NOT NULL, [Open] NUMERIC, [High] NUMERIC, [Low] NUMERIC, [Close] NUMERIC, [Volume] NUMERIC, [Value] NUMERIC, [Trades] NUMERIC, [Open_Interest] NUMERIC DEFAULT 0, [Dilution_Factor] NUMERIC DEFAULT 1, PRIMARY KEY ([Symbol], [Date]));
CREATE TABLE IF NOT EXISTS [Securities] ([Symbol] TEXT NOT NULL PRIMARY KEY, [Description] TEXT, [IndustryID] TEXT, [Security_Type] TEXT, [Price_Precision] INTEGER, [Has_Volume] TEXT, [Total_Class_Issue] NUMERIC, [Asset_Backing] NUMERIC, [Earnings_Rate_Per_Share] NUMERIC, [Dividend_Rate_Per_Share] NUMERIC, [Current_Dividend_Amount] NUMERIC, [Dividend_Type] TEXT, [Dividend_Payable_Date] DATETIME, [Ex_Date] DATETIME, [Franked_Percent] NUMERIC, [Gross_Dividend_Amount] NUMERIC, [Total_Annual_Dividend_Rate_Per_Share] NUMERIC);
CREATE TABLE IF NOT EXISTS [Data_Chains] ([Symbol] TEXT NOT NULL, [Change_Date] DATETIME NOT NULL, [Data_Symbol] TEXT, [Dilution_Factor] NUMERIC DEFAULT 1, [Description] TEXT, PRIMARY KEY ([Symbol], [Change_Date]));
CREATE TABLE IF NOT EXISTS [Industry_Groups] ([IndustryID] TEXT NOT NULL PRIMARY KEY, [Name] TEXT, [Short_Name] TEXT, [Description] TEXT);
CREATE TABLE IF NOT EXISTS [Security_Types] ([Security_Type] TEXT NOT NULL PRIMARY KEY, [Name] TEXT, [Plural] TEXT);
CREATE TABLE IF NOT EXISTS [Index_Composition] ([Index] TEXT NOT NULL, [Symbol] TEXT NOT NULL, PRIMARY KEY ([Index], [Symbol]));
CREATE TABLE IF NOT EXISTS [Holidays] ([Date] DATETIME NOT NULL PRIMARY KEY, [Description] TEXT);
CREATE TABLE IF NOT EXISTS [Live_Snapshot] ([Symbol] TEXT NOT NULL PRIMARY KEY, [AsxDate] DATETIME, [LocalDate] DATETIME, [Open] NUMERIC, [High] NUMERIC, [Low] NUMERIC, [Close] NUMERIC, [Volume] NUMERIC, [Value] NUMERIC, [Trades] NUMERIC, [Open_Interest] NUMERIC DEFAULT 0, [Dilution_Factor] NUMERIC DEFAULT 1);
CREATE TABLE IF NOT EXISTS [Table_Versions] ([Table_Name] TEXT NOT NULL PRIMARY KEY, [Schema_Version] INTEGER, [Data_Version] INTEGER, [Data_Version2] INTEGER);
CREATE TABLE IF NOT EXISTS [Other_Sec_Groups] ([OtherSecID] INTEGER NOT NULL PRIMARY KEY, [Name] TEXT, [ParentID] INTEGER);
CREATE TABLE IF NOT EXISTS [Other_Sec_Composition] ([Symbol] TEXT NOT NULL, [OtherSecID] INTEGER NOT NULL, PRIMARY KEY ([Symbol], [OtherSecID]));
