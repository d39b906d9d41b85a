// Stand-in for the SHDocVw COM interop (Interop.SHDocVw): the command ids, options and flags
// that AxSHDocVw.AxWebBrowser.ExecWB, QueryStatusWB and Refresh2 take (values as in docobj.h).
namespace SHDocVw
{
	public enum OLECMDID
	{
		OLECMDID_PRINT = 6,
		OLECMDID_PRINTPREVIEW = 7,
		OLECMDID_PAGESETUP = 8,
		OLECMDID_CUT = 11,
		OLECMDID_COPY = 12,
		OLECMDID_PASTE = 13,
		OLECMDID_SELECTALL = 17,
		OLECMDID_REFRESH = 22,
		OLECMDID_DELETE = 33,
		OLECMDID_HTTPEQUIV = 34
	}

	public enum OLECMDEXECOPT
	{
		OLECMDEXECOPT_DODEFAULT = 0,
		OLECMDEXECOPT_PROMPTUSER = 1
	}

	public enum OLECMDF
	{
		OLECMDF_ENABLED = 2
	}

	public enum RefreshConstants
	{
		REFRESH_COMPLETELY = 3
	}
}
