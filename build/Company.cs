// The company and product of the programs that share the install folder beside BullCharts.exe:
// Application.CompanyName and ProductName are read from these, and with them the user's folder
// (BelbeNix.Utils.Path.UserAppDataPath), so that folder is the same for each of them.
[assembly: System.Reflection.AssemblyCompany("CydeTo")]
[assembly: System.Reflection.AssemblyProduct("BullCharts")]
