/*
 * Defines the local Securities table, one row per symbol. The BullStoreTableUpdater keeps it in
 * step with the server table of the same name.
 */
using System;

namespace BelbeNix.DataManager
{
	public class Securities : ITable
	{
		#region ITable Members
		public string SqlTableName
		{
			get
			{
				return "Securities";
			}
		}

		public string ServerTableName
		{
			get
			{
				return "Securities";
			}
		}

		public int SchemaVersion
		{
			get
			{
				// Raising this number makes the updater drop and recreate the table and request
				// data from version 0, because any mismatch with the stored Schema_Version
				// triggers a rebuild.
				return 2;
			}
		}

		public string NiceTableName
		{
			get
			{
				return "Security Info";
			}
		}

		public string[] PrimaryKey
		{
			get
			{
				string[] keys = {"Symbol"};
				return keys;
			}
		}

		public bool SyncDataWithServer
		{
			get
			{
				return true;
			}
		}

		public string DropTableSQL
		{
			get
			{
				return "DROP TABLE " + SqlTableName;
			}
		}

		public string CreateTableSQL
		{
			get
			{
				// For the DATETIME columns, the updater sends values as "yyyy-MM-dd HH:mm:ss" text
				// and empty values as NULL. Empty numeric values are stored as 0.
				return @"
CREATE TABLE `Securities` (
    `Symbol` Varchar(20) NOT NULL,
    `Description` Varchar(50) ,
    `IndustryID` Varchar(5) ,
    `Security_Type` INTEGER ,
    `Price_Precision` INTEGER ,
    `Has_Volume` Varchar(1) ,
    `Total_Class_Issue` Decimal(0,12) ,
    `Asset_Backing` Decimal(2,6),
    `Earnings_Rate_Per_Share` Decimal(4,6) ,
    `Dividend_Rate_Per_Share` Decimal(4,6),
    `Current_Dividend_Amount` Decimal(6,10),
    `Dividend_Type` Varchar(1) ,
    `Dividend_Payable_Date` DATETIME ,
    `Ex_Date` DATETIME ,
    `Franked_Percent` Decimal(2,5) ,
    `Gross_Dividend_Amount` Decimal(4,6) ,
    `Total_Annual_Dividend_Rate_Per_Share` Decimal(4,6) ,
    PRIMARY KEY (`Symbol`)
);
";
			}
		}
		#endregion
	}
}
