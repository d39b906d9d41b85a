/*
 * Fixed limits and sizes for the native library: string lengths that size the marshalled structs,
 * counts and value ranges, and the interface version that InitMSFL passes to MSFL1.Initialize.
 */
namespace BelbeNix.MetaStock.MSFL
{
    // Constants are defined according to the API's "msfllimits.h" header file

    public class Constants
    {
        public const int MSFL_MAX_NAME_LENGTH = 45;
        /// <summary>
        /// Each _VB length is one more than its plain limit and serves as the SizeConst of a
        /// ByValTStr field, so a 45-character name still fits with its terminator.
        /// </summary>
        public const int MSFL_MAX_NAME_LENGTH_VB = 46;		// 46 includes padding
        public const int MSFL_MAX_SYMBOL_LENGTH = 14;
        public const int MSFL_MAX_SYMBOL_LENGTH_VB = 15;	// 15 includes padding
        public const int MSFL_MAX_USER_NAME_LENGTH = 30;
        public const int MSFL_MAX_APP_NAME_LENGTH = 30;
        /// <summary>
        /// 30 + 30 + 1 = 61 characters.
        /// </summary>
        public const int MSFL_MAX_USER_ID_LENGTH = MSFL_MAX_USER_NAME_LENGTH +
                                          MSFL_MAX_APP_NAME_LENGTH + 1;
        public const int MSFL_MIN_DATA_FIELDS = 4;
        public const int MSFL_MAX_DATA_FIELDS = 8;
        public const int MSFL_MIN_DISPLAY_UNITS = 0;
        public const int MSFL_MAX_DISPLAY_UNITS = 128;
        public const int MSFL_MIN_INTERVAL = 0;
        public const int MSFL_MAX_INTERVAL = 60;
        public const int MSFL_DISPLAY_UNITS_DECIMAL = 0;
        public const int MSFL_KEY_LENGTH = 11;
        public const int MSFL_KEY_LENGTH_VB = 12;        // 12 includes terminating

        public const int MSFL_MAX_PATH = 261;
        public const int MSFL_MAX_OPEN_DIRECTORIES = 125;
        public const int MSFL_MAX_NUM_OF_SECURITIES = 2000;
        public const int MSFL_MAX_DATA_RECORDS = 65500;
        public const int MSFL_OLD_MAX_DATA_RECORDS = 32766;
        public const int MSFL_MAX_LOCKED_SECURITIES = 24;
        public const int MSFL_MAX_ERR_MSG_LENGTH = 100;
        public const int MSFL_MAX_READ_WRITE_RECORDS = 65500;
        /// <summary>
        /// The state values reuse error codes, so a result of MSFL1.GetMSFLState can be compared
        /// against them directly: -399 initialized, -400 not initialized, -398 corrupt.
        /// </summary>
        public const int MSFL_STATE_INITIALIZED = (int)Errors.MSFL_ERR_ALREADY_INITIALIZED;
        public const int MSFL_STATE_UNINITIALIZED = (int)Errors.MSFL_ERR_NOT_INITIALIZED;
        public const int MSFL_STATE_CORRUPT = (int)Errors.MSFL_ERR_MSFL_CORRUPT;

        public const int MSFL_DLL_INTERFACE_VERSION = 8000;	// used for MSFL1_Initialize
    }

}
