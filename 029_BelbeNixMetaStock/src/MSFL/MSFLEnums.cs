/*
 * Names the integer codes the native library takes and returns: status codes, bit masks for data
 * fields and open flags, search and lock modes, and small value sets stored in struct fields. None
 * of the enums carries [Flags], so OR-ed combinations print as numbers, and several members are
 * aliases that share a value with an MSFL_ name. To the runtime, members with equal values are a
 * single value: a switch can list only one of them, and Enum.ToString may return any of their
 * names.
 */
namespace BelbeNix.MetaStock.MSFL
{
    /// <summary>
    /// Compare MSFLDirectoryStatus.wDriveType with ==, not as a mask, because RAM_DISK is 10, which
    /// is 8 | 2, so a bit test for CD_ROM or FIXED would also match it.
    /// </summary>
    public enum DriveTypes
    {
        MSFL_DRIVE_TYPE_UNKNOWN = 0,
        MSFL_DRIVE_TYPE_REMOVABLE = 1,
        MSFL_DRIVE_TYPE_FIXED = 2,
        MSFL_DRIVE_TYPE_REMOTE = 4,
        MSFL_DRIVE_TYPE_CD_ROM = 8,
        MSFL_DRIVE_TYPE_RAM_DISK = 10
    }

    /// <summary>
    /// Two exclusive choices, 0 and 1, not bits.
    /// </summary>
    public enum DuplicateModes
    {
        MSFL_DUPLICATE_KEEP_FIRST = 0,
        MSFL_DUPLICATE_KEEP_LAST = 1
    }

    /// <summary>
    /// Codes fall into bands by subject, each starting at a round value: -400 startup, -375
    /// directories, -355 files and media, -325 locks, -300 file I/O, and so on up to -100 for
    /// invalid calls. Zero means success, and InitMSFL accepts anything at or above zero.
    /// </summary>
    public enum Errors
    {
        MSFL_ERR_NOT_INITIALIZED = -400,
        MSFL_ERR_ALREADY_INITIALIZED = -399,
        MSFL_ERR_MSFL_CORRUPT = -398,
        MSFL_ERR_OS_VER_NOT_SUPPORTED = -397,
        MSFL_ERR_SHARE_NOT_LOADED = -396,
        MSFL_ERR_INSUFFICIENT_FILES = -395,
        MSFL_ERR_INSUFFICIENT_MEM = -394,
        MSFL_ERR_INVALID_USER_ID = -393,
        MSFL_ERR_INVALID_TEMP_DIR = -392,
        MSFL_ERR_DLL_INCOMPATIBLE = -391,

        MSFL_ERR_INVALID_KEY = -380,

        MSFL_ERR_INVALID_DRIVE = -375,
        MSFL_ERR_INVALID_DIR = -374,
        MSFL_ERR_DIR_DOES_NOT_EXIST = -373,
        MSFL_ERR_UNABLE_TO_CREATE_DIR = -372,
        MSFL_ERR_DIR_ALREADY_OPEN = -371,
        MSFL_ERR_DIR_NOT_OPEN = -370,
        MSFL_ERR_TOO_MANY_DIRS_OPEN = -369,
        MSFL_ERR_ALREADY_A_MS_DIR = -368,
        MSFL_ERR_NOT_A_MS_DIR = -367,
        MSFL_ERR_DIR_IS_BUSY = -366,
        MSFL_ERR_USER_ID_ALREADY_IN_DIR = -365,
        MSFL_ERR_TOO_MANY_USERS_IN_DIR = -364,
        MSFL_ERR_INVALID_USER = -363,
        MSFL_ERR_NON_MSFL_USER_IN_DIR = -362,
        MSFL_ERR_DIR_IS_READ_ONLY = -361,
        MSFL_ERR_MAX_FILES_IN_TEMP_DIR = -360,

        MSFL_ERR_INVALID_XMASTER_FILE = -355,
        MSFL_ERR_INVALID_INDEX_FILE = -354,
        MSFL_ERR_INVALID_LOCK_FILE = -353,
        MSFL_ERR_INVALID_SECURITY_FILE = -352,
        MSFL_ERR_INVALID_USERS_FILE = -351,
        MSFL_ERR_CRC_ERROR = -350,
        MSFL_ERR_DRIVE_NOT_READY = -349,
        MSFL_ERR_GENERAL_FAILURE = -348,
        MSFL_ERR_MISC_DISK_ERROR = -347,
        MSFL_ERR_SECTOR_NOT_FOUND = -346,
        MSFL_ERR_SEEK_ERROR = -345,
        MSFL_ERR_UNKNOWN_MEDIA = -344,
        MSFL_ERR_WRITE_PROTECTED = -343,
        MSFL_ERR_DISK_IS_FULL = -342,
        MSFL_ERR_NOT_SAME_DEVICE = -341,
        MSFL_ERR_NETWORK_ERROR = -340,

        MSFL_ERR_LOCK_VIOLATION = -325,
        MSFL_ERR_INVALID_LOCK_TYPE = -324,
        MSFL_ERR_FILE_LOCKED = -323,
        MSFL_ERR_TOO_MANY_SEC_LOCKED = -322,
        MSFL_ERR_SECURITY_LOCKED = -321,
        MSFL_ERR_SECURITY_NOT_LOCKED = -320,
        MSFL_ERR_IMPROPER_LOCK_TYPE = -319,

        MSFL_ERR_END_OF_FILE = -300,
        MSFL_ERR_ERROR_OPENING_FILE = -299,
        MSFL_ERR_ERROR_READING_FILE = -298,
        MSFL_ERR_ERROR_WRITING_FILE = -297,
        MSFL_ERR_FILE_DOESNT_EXIST = -296,
        MSFL_ERR_INVALID_FILE_HANDLE = -295,
        MSFL_ERR_PERMISSION_DENIED = -294,
        MSFL_ERR_SEEK_PAST_EOF = -293,
        MSFL_ERR_MISC_FILE_ERROR = -292,

        MSFL_ERR_UNABLE_TO_READ_ALL = -275,
        MSFL_ERR_UNABLE_TO_WRITE_ALL = -274,

        MSFL_ERR_ALL_SYMB_NOT_LOADED = -250,
        MSFL_ERR_UNABLE_TO_RESYNCH = -249,
        MSFL_ERR_FILES_IN_DIR_CHANGED = -248,
        MSFL_ERR_UNRECOGNIZED_VERSION = -247,

        MSFL_ERR_INVALID_COMP_SYMBOL = -225,
        MSFL_ERR_INVALID_SYMBOL = -224,

        MSFL_ERR_DIFFERENT_DATA_FORMATS = -200,
        MSFL_ERR_DUPLICATE_SECURITIES = -199,
        MSFL_ERR_DUPLICATE_SECURITY = -198,
        MSFL_ERR_PRIMARY_SEC_NOT_FOUND = -197,
        MSFL_ERR_SECONDARY_SEC_NOT_FOUND = -196,
        MSFL_ERR_SECURITY_HAS_COMPOSITES = -195,
        MSFL_ERR_SECURITY_HAS_NO_DATA = -194,
        MSFL_ERR_SECURITY_IS_A_COMPOSITE = -193,
        MSFL_ERR_SECURITY_NOT_COMPOSITE = -192,
        MSFL_ERR_SECURITY_NOT_FOUND = -191,
        MSFL_ERR_TOO_MANY_SECURITIES = -190,
        MSFL_ERR_TOO_MANY_COMPOSITES = -189,
        MSFL_ERR_SECURITIES_ARE_THE_SAME = -188,

        MSFL_ERR_INVALID_DATE = -175,
        MSFL_ERR_INVALID_TIME = -174,
        MSFL_ERR_INVALID_INTERVAL = -173,
        MSFL_ERR_INVALID_PERIODICITY = -172,
        MSFL_ERR_INVALID_OPERATOR = -171,
        MSFL_ERR_INVALID_FIELD_ORDER = -170,
        MSFL_ERR_INVALID_RECORDS = -169,
        MSFL_ERR_INVALID_DISPLAY_UNITS = -168,
        MSFL_ERR_INVALID_SECURITY_HANDLE = -167,

        MSFL_ERR_ADDING_WOULD_OVERFLOW = -150,
        MSFL_ERR_DATA_FILE_IS_FULL = -149,
        MSFL_ERR_DATA_RECORD_NOT_FOUND = -148,
        MSFL_ERR_DATA_NOT_SORTED = -147,
        MSFL_ERR_DATE_AFTER_LAST_REC = -146,
        MSFL_ERR_DATE_BEFORE_FIRST_REC = -145,
        MSFL_ERR_RECORD_IS_A_DUPLICATE = -144,
        MSFL_ERR_RECORD_OUT_OF_RANGE = -143,
        MSFL_ERR_RECORD_NOT_FOUND = -142,

        MSFL_ERR_BUFFER_NOT_ATTACHED = -125,
        MSFL_ERR_INVALID_FUNC_PARMS = -124,
        MSFL_ERR_UNKNOWN_FIELDS_REQ = -123,

        MSFL_ERR_INVALID_FUNCTION_CALL = -100,
        MSFL_ERR_LAST_ERROR = -99,
        MSFL_NO_ERR = 0
    }

    /// <summary>
    /// Each member is a single bit, so a set of fields is an OR: date, close and volume give 0x01 |
    /// 0x02 | 0x04 = 0x07, and all eight give 0xFF.
    /// </summary>
    public enum Fields
    {
        MSFL_DATA_DATE = 0x01,
        MSFL_DATA_CLOSE = 0x02,
        MSFL_DATA_VOLUME = 0x04,
        MSFL_DATA_HIGH = 0x08,
        MSFL_DATA_LOW = 0x10,
        MSFL_DATA_OPEN = 0x20,
        MSFL_DATA_OPENINT = 0x40,
        MSFL_DATA_TIME = 0x80
    }

    /// <summary>
    /// FindDataDate and the MSFL2 multiple-record reads take this type directly, while
    /// ReadBackMultipleRecs and MSFL2 ReadDataRec take its value as an int.
    /// </summary>
    public enum FindModes
    {
        MSFL_FIND_CLOSEST_PREV = 0x00000000,
        MSFL_FIND_CLOSEST_NEXT = 0x00000001,
        MSFL_FIND_EXACT_MATCH = 0x00000002,
        MSFL_FIND_USE_CURRENT_POS = 0x00000003,
        // Names the data downloader uses.
        FIND_NEXT = MSFL_FIND_CLOSEST_NEXT,
        FIND_EXACT = MSFL_FIND_EXACT_MATCH
    }

    /// <summary>
    /// 3 equals 1 | 2, so these are distinct states to compare with ==, not flags.
    /// </summary>
    public enum LockStatus
    {
        MSFL_LOCK_STATUS_UNLOCKED = 0,
        MSFL_LOCK_STATUS_LOCKED_CURRENT = 1,
        MSFL_LOCK_STATUS_LOCKED_OTHER = 2,
        MSFL_LOCK_STATUS_LOCKED_COMP_CUR = 3,
        MSFL_LOCK_STATUS_LOCKED_COMP_OTH = 4
    }

    /// <summary>
    /// Each native value is one bit; READ_ONLY, FILE and MSFL_LOCK_PREV_WRITE_LOCK are all 0x10, so
    /// ToString of 0x10 may return any of these three names.
    /// </summary>
    public enum LockTypes
    {
        MSFL_LOCK_PREV_WRITE_LOCK = 0x10,
        MSFL_LOCK_WRITE_LOCK = 0x20,
        MSFL_LOCK_FULL_LOCK = 0x80,
        // Names the data downloader uses: reading, writing prices, changing the security itself.
        READ_ONLY = MSFL_LOCK_PREV_WRITE_LOCK,
        FILE = MSFL_LOCK_PREV_WRITE_LOCK,
        NORMAL = MSFL_LOCK_WRITE_LOCK,
        STRUCTURE = MSFL_LOCK_FULL_LOCK
    }

    /// <summary>
    /// These are the 0 and 1 values for the b-prefixed int fields of the structs and for int flags
    /// such as bRemoveTrailingSlash; cast with (int)MSFL_Bool.MSFL_TRUE.
    /// </summary>
    public enum MSFL_Bool
    {
        MSFL_FALSE = 0,
        MSFL_TRUE = 1
    }

    /// <summary>
    /// Every value is positive, so none collides with the negative Errors codes, and a positive
    /// code passes the zero-or-more success test in InitMSFL.
    /// </summary>
    public enum Messages
    {
        MSFL_NO_MSG = 0,
        MSFL_MSG_NOT_A_METASTOCK_DIR = 1,
        MSFL_MSG_CREATED_DIR = 2,
        MSFL_MSG_BUILT_METASTOCK_DIR = 3,
        MSFL_MSG_CREATED_N_BUILT_DIR = 4,
        MSFL_MSG_FIRST_SECURITY_IN_DIR = 5,
        MSFL_MSG_LAST_SECURITY_IN_DIR = 6,
        MSFL_MSG_NOT_AN_EXACT_MATCH = 25,
        MSFL_MSG_OVERWROTE_RECORDS = 50,
        MSFL_MSG_LESS_RECORDS_DEL = 51,
        MSFL_MSG_LESS_RECORDS_READ = 52,
        MSFL_MSG_MORE_RECORDS_IN_RANGE = 53
    }

    /// <summary>
    /// Between the MSFL_ names and OPEN_READONLY, each bit from 0x01 to 0x80 appears once, so
    /// combining different bits with OR causes no overlap; OPEN_NORMAL is 0 and leaves any mask
    /// unchanged, and NoCurrentFormat sends the same 0x04 bit as MSFL_DIR_FORCE_USER_IN.
    /// </summary>
    public enum OpenDirFlags
    {
        MSFL_DIR_NO_FLAGS = 0,
        MSFL_DIR_CREATE = 0x01,
        MSFL_DIR_BUILD_MS_FILES = 0x02,
        MSFL_DIR_FORCE_USER_IN = 0x04,
        MSFL_DIR_MERGE_DUP_SECS = 0x08,
        MSFL_DIR_REMOVE_EMPTY_FILES = 0x10,
        MSFL_DIR_CREATE_DOP_FILES = 0x20,
        MSFL_DIR_ALLOW_MULTI_OPEN = 0x40,
        // Names the data downloader uses; a read-only open takes no write locks.
        OPEN_NORMAL = MSFL_DIR_NO_FLAGS,
        OPEN_READONLY = 0x80,
        // Name the chart framework uses to open a directory of another format version.
        NoCurrentFormat = MSFL_DIR_FORCE_USER_IN
    }

    /// <summary>
    /// Sequential values 0 to 2 each choose one behavior; they are not bits.
    /// </summary>
    public enum OverwriteModes
    {
        MSFL_OVERWRITE_USE_SOURCE_IF_DUP = 0, // overwrite target dup with source data 
        MSFL_OVERWRITE_USE_TARGET_IF_DUP = 1, // keep target data if there is a dup
        MSFL_OVERWRITE_KEEP_BOTH_IF_DUP = 2   // keep both targ and sour dup recs
    }

}
