namespace BelbeNix.MetaStock.MSFL
{
    /// <summary>
    /// Limits and sizes used by the native library.
    /// </summary>
    public class Constants
    {
        public const int MSFL_MAX_NAME_LENGTH = 45;
        /// <summary>
        /// The VB sizes are one more than the C sizes, room for a terminating null.
        /// </summary>
        public const int MSFL_MAX_NAME_LENGTH_VB = 46;	//For VB applications
        public const int MSFL_MAX_SYMBOL_LENGTH = 14;
        public const int MSFL_MAX_SYMBOL_LENGTH_VB = 15;	//For VB applications
        public const int MSFL_MAX_USER_NAME_LENGTH = 30;
        public const int MSFL_MAX_APP_NAME_LENGTH = 30;
        public const int MSFL_MAX_USER_ID_LENGTH = 61;  //In Shell32.Dll

        // Data Structure Constants

        public const int MSFL_MIN_DATA_FIELDS = 4;
        public const int MSFL_MAX_DATA_FIELDS = 8;

        public const int MSFL_MIN_DISPLAY_UNITS = 0;
        public const int MSFL_MAX_DISPLAY_UNITS = 128;

        public const int MSFL_MIN_INTERVAL = 0;
        public const int MSFL_MAX_INTERVAL = 60;

        public const int MSFL_DISPLAY_UNITS_DECIMAL = 0;

        /// <summary>
        /// The key string must be exactly this many characters.
        /// </summary>
        public const int MSFL_KEY_LENGTH = 11;	// MSFL_KEY_LENGTH must now equal 11
        public const int MSFL_KEY_LENGTH_VB = 12;	//For VB applications

        /// <summary>
        /// 260 characters plus a terminating null.
        /// </summary>
        public const int MSFL_MAX_PATH = 261;//260+1

        // General Constants
        public const int MSFL_MAX_OPEN_DIRECTORIES = 125;
        public const int MSFL_MAX_NUM_OF_SECURITIES = 2000;
        /// <summary>
        /// Records are counted in 16-bit fields elsewhere, so the 16-bit limit of 65535 caps this.
        /// </summary>
        public const int MSFL_MAX_DATA_RECORDS =       65500;	// Maximum number of records a data file can have
        public const int MSFL_OLD_MAX_DATA_RECORDS =   32766;	// Old MFILE data file can have
        public const int MSFL_MAX_LOCKED_SECURITIES =  24;		// Max number of securities that can be locked at once

        public const int MSFL_MAX_ERR_MSG_LENGTH = 100;
        public const int MSFL_MAX_READ_WRITE_RECORDS = 65500;  //Maximum number of data records MSFL_ReadMultipleRecs/MSFL_ReadMultipleRecsByDates  can read or MSFL_WriteDataRec can write at a time

        /// <summary>
        /// These share values with MSFL_ERR_ALREADY_INITIALIZED, MSFL_ERR_NOT_INITIALIZED and
        /// MSFL_ERR_MSFL_CORRUPT, so one code can be read as either a state or an error.
        /// </summary>
        public const int MSFL_STATE_INITIALIZED = -399;
        public const int MSFL_STATE_UNINITIALIZED = -400;
        public const int MSFL_STATE_CORRUPT = -398;

        /// <summary>
        /// Passed to Initialize; a version the DLL does not accept gives MSFL_ERR_DLL_INCOMPATIBLE.
        /// </summary>
        public const int MSFL_DLL_INTERFACE_VERSION = 8000;
    }//End of class
}
