-- BullUser.sqlite: the portfolio manager's tables and the views its queries read.
-- Dates are stored as the text System.Data.SQLite writes (yyyy-MM-dd HH:mm:ss), so they compare as text.

CREATE TABLE IF NOT EXISTS P_Portfolios (
	Portfolio_ID INTEGER PRIMARY KEY,
	Portfolio_Name TEXT,
	Data_Source TEXT,
	Creation_Date DATETIME,
	Last_Modified DATETIME
);

CREATE TABLE IF NOT EXISTS P_Transactions (
	Transaction_ID INTEGER PRIMARY KEY,
	Portfolio_ID INTEGER,
	Symbol TEXT,
	Transaction_Type_ID INTEGER,
	Position_Type_ID INTEGER,
	Exchange_Type_ID INTEGER,
	Last_Modified_Date DATETIME,
	Comment TEXT
);

-- An exit (Activity_Type_ID 5) points at its entry by Parent_Record_ID; the sold copy of the
-- entry points at the entry and at the exit (Parent_Exit_Record_ID); the entry keeps what is left.
CREATE TABLE IF NOT EXISTS P_Transaction_Activities (
	Record_ID INTEGER PRIMARY KEY,
	Transaction_ID INTEGER,
	Parcel_Number INTEGER,
	Activity_Type_ID INTEGER,
	Activity_Date DATETIME,
	Expiry_Date DATETIME,
	Price DECIMAL,
	Margin_Lending DECIMAL,
	Quantity INTEGER,
	Fees DECIMAL,
	GST DECIMAL,
	Other_Expenses DECIMAL,
	Profit DECIMAL,
	Statement_Number TEXT,
	SRN TEXT,
	HIN TEXT,
	Shares_Multiplier INTEGER,
	Parent_Record_ID INTEGER,
	Parent_Exit_Record_ID INTEGER,
	Last_Modified_Date DATETIME,
	Note TEXT
);

CREATE TABLE IF NOT EXISTS P_Incomes (
	Income_ID INTEGER PRIMARY KEY,
	Transaction_ID INTEGER,
	Payment_Date DATETIME,
	Dividend_Amount DECIMAL
);

CREATE TABLE IF NOT EXISTS P_Activity_Types (P_Activity_Type_ID INTEGER PRIMARY KEY, P_Activity_Type_Desc TEXT);
CREATE TABLE IF NOT EXISTS P_Exchange_Types (P_Exchange_Type_ID INTEGER PRIMARY KEY, P_Exchange_Desc TEXT);
CREATE TABLE IF NOT EXISTS P_Position_Types (P_Position_Type_ID INTEGER PRIMARY KEY, P_Position_Type_Desc TEXT);
CREATE TABLE IF NOT EXISTS P_Transaction_Types (Transaction_Type_ID INTEGER PRIMARY KEY, Transaction_Type_Desc TEXT);

-- Each activity with its holding's position and its signed cash amount: quantity x price x
-- multiplier, plus costs for a long entry or a short exit, minus them for a long exit or a short entry.
CREATE VIEW IF NOT EXISTS P_Transaction_Activities_Vw AS
SELECT a.*, t.Position_Type_ID,
	a.Quantity * a.Price * a.Shares_Multiplier
		+ (CASE WHEN (a.Activity_Type_ID = 5) = (t.Position_Type_ID = 1) THEN -1 ELSE 1 END)
		* (IFNULL(a.Fees, 0) + IFNULL(a.GST, 0) + IFNULL(a.Other_Expenses, 0)) AS Total_Cost
FROM P_Transaction_Activities a
INNER JOIN P_Transactions t ON t.Transaction_ID = a.Transaction_ID;

-- The open parcels: entries that are no copy of a sold part and still hold a quantity.
CREATE VIEW IF NOT EXISTS P_Open_Positions_Vw AS
SELECT t.Portfolio_ID, t.Symbol, t.Transaction_Type_ID, t.Position_Type_ID,
	a.Transaction_ID, a.Record_ID, a.Parcel_Number,
	a.Activity_Date AS Entry_Date,
	CAST(julianday('now') - julianday(a.Activity_Date) AS INTEGER) AS Days_Held,
	a.Quantity,
	a.Total_Cost AS Holding_Cost,
	(strftime('%Y', 'now') - strftime('%Y', a.Activity_Date)) * 12 + strftime('%m', 'now') - strftime('%m', a.Activity_Date)
		- (strftime('%d', 'now') < strftime('%d', a.Activity_Date)) AS Months_Held
FROM P_Transaction_Activities_Vw a
INNER JOIN P_Transactions t ON t.Transaction_ID = a.Transaction_ID
WHERE a.Parent_Record_ID IS NULL AND a.Activity_Type_ID <> 5 AND a.Quantity > 0;

-- Each holding with its quantity and cost still held, and the quantities entered and exited.
CREATE VIEW IF NOT EXISTS P_Transactions_Vw AS
SELECT t.*,
	IFNULL((SELECT SUM(o.Quantity) FROM P_Open_Positions_Vw o WHERE o.Transaction_ID = t.Transaction_ID), 0) AS Quantity,
	IFNULL((SELECT SUM(o.Holding_Cost) FROM P_Open_Positions_Vw o WHERE o.Transaction_ID = t.Transaction_ID), 0) AS Total_Cost,
	IFNULL((SELECT SUM(a.Quantity) FROM P_Transaction_Activities a WHERE a.Transaction_ID = t.Transaction_ID AND a.Activity_Type_ID <> 5), 0) AS Total_Entry,
	IFNULL((SELECT SUM(a.Quantity) FROM P_Transaction_Activities a WHERE a.Transaction_ID = t.Transaction_ID AND a.Activity_Type_ID = 5), 0) AS Total_Exit
FROM P_Transactions t;

CREATE VIEW IF NOT EXISTS P_Incomes_Vw AS
SELECT i.*, t.Portfolio_ID, t.Symbol, t.Transaction_Type_ID, t.Position_Type_ID
FROM P_Incomes i
INNER JOIN P_Transactions t ON t.Transaction_ID = i.Transaction_ID;

-- One row for each exit, matched with the sold copy of its entry.
CREATE VIEW IF NOT EXISTS P_Tax_Report_Vw AS
SELECT t.Portfolio_ID, t.Symbol, t.Transaction_Type_ID, t.Position_Type_ID,
	c.Activity_Date AS Entry_Date,
	x.Activity_Date AS Exit_Date,
	CAST(julianday(x.Activity_Date) - julianday(c.Activity_Date) AS INTEGER) AS Days_Held,
	x.Quantity AS Exit_Quantity,
	c.Total_Cost AS Entry_Value,
	x.Total_Cost AS Exit_Value,
	x.Profit,
	CASE WHEN c.Total_Cost = 0 THEN 0 ELSE x.Profit * 100.0 / c.Total_Cost END AS Return,
	CASE WHEN c.Total_Cost = 0 THEN 0 ELSE x.Profit * 100.0 / c.Total_Cost * 365
		/ MAX(1, CAST(julianday(x.Activity_Date) - julianday(c.Activity_Date) AS INTEGER)) END AS Annual_Return,
	(strftime('%Y', x.Activity_Date) - strftime('%Y', c.Activity_Date)) * 12 + strftime('%m', x.Activity_Date) - strftime('%m', c.Activity_Date)
		- (strftime('%d', x.Activity_Date) < strftime('%d', c.Activity_Date)) AS Months_Held,
	IFNULL(c.Fees, 0) + IFNULL(x.Fees, 0) AS Brokerage,
	IFNULL(c.GST, 0) + IFNULL(x.GST, 0) AS GST
FROM P_Transaction_Activities_Vw x
INNER JOIN P_Transactions t ON t.Transaction_ID = x.Transaction_ID
INNER JOIN P_Transaction_Activities_Vw c ON c.Parent_Exit_Record_ID = x.Record_ID
WHERE x.Activity_Type_ID = 5;
